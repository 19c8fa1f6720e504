/*
 * Resposta pairs a message with a protocol. RespostaConsulta adds a situation, a total note count
 * and a list of Nota items.
 */
using InvoiceOne.DI.Importers.Modelo;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class Resposta
    {
        public string mensagem { get; set; }
        public string protocolo { get; set; }
    }

    public class RespostaConsulta
    {
        public string protocolo { get; set; }
        public string situacao { get; set; }
        public string mensagem { get; set; }
        /// <summary>
        /// Stored separately, so it is not derived from the size of notas.
        /// </summary>
        public int totalDeNotas { get; set; }
        public List<Nota> notas { get; set; }
    }
}
