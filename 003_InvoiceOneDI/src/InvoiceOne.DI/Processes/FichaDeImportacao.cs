/*
 * Carries two boolean flags and a list of FciItem entries, with no logic of its own.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Processes
{
    public class FichaDeImportacao
    {
        public bool ImpPorCampoDeUsuario { get; set; }
        public bool TemValor { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<FciItem> FciItens { get; set; }
    }
}
