/*
 * Request outcome with an error flag, message, protocol, integration status, note count, note
 * list, and flags for synchronous sending and no movement.
 */
using InvoiceOne.DI.Importers.Modelo;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class RetornoDaSolicitacao
    {
        /// <summary>
        /// Starts with an empty note list so callers can add to it directly. Erro and semMovimento
        /// keep the bool default of false.
        /// </summary>
        public RetornoDaSolicitacao()
        {
          notas = new List<Nota>();
            envioSincrono = false;
        }


        public bool Erro { get; set; }
        public string Mensagem { get; set; }
        public string Protocolo { get; set; }
        public IntegracaoNfstStatusEnum Status { get; set; }
        public int totalDeNotas { get; set; }
        public List<Nota> notas { get; set; }
        public bool envioSincrono { get; set; }
        public bool semMovimento { get; set; }

    }
}
