/*
 * Groups a message, an error flag, a list of DocReceived and a single DocReceived; the constructor
 * starts the list empty so callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe
{
    public class RetornoDaConsultaDfe
    {
        public RetornoDaConsultaDfe()
        {
            DocReceiveds = new List<DocReceived>();
        }

        public string Menssagem { get; set; }
        public bool Erro { get; set; }
        public List<DocReceived> DocReceiveds { get; set; }
        public DocReceived DocReceived { get; set; }
    }
}
