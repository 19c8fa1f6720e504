/*
 * Plain data holder pairing an entity's identity, logo and date range with a list of items that
 * starts empty rather than null.
 */
namespace InvoiceOne.DI.ResumoNfe
{
    using System;
    using System.Collections.Generic;
    using InvoiceOne.DI.Processes;

    public class NotaDoResumo
    {
        public int IdEntidade { get; set; }

        public string NomeEntidade { get; set; }

        public string CnpjEntidade { get; set; }

        public string LogoEmpresa { get; set; }

        public DateTime DataInicial { get; set; }

        public DateTime DataFinal { get; set; }

        public List<NotaDoResumoItem> ItensNotaDoResumo { get; set; }

        public NotaDoResumo()
        {
            // Callers can add items at once without a null check, though the public setter can
            // still replace the list.
            ItensNotaDoResumo = new List<NotaDoResumoItem>();
        }
    }
}
