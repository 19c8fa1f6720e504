/*
 * Bundles an EventProcessNfe with its EventProcessHistNfe history row so both travel together.
 */
using InvoiceOne.DI.Events;

namespace InvoiceOne.DI.Events.ReformaTributaria
{
    public class ResultadoEnvioEventoReformaTributaria
    {
        public EventProcessNfe EventProcess { get; set; }
        public EventProcessHistNfe Historico { get; set; }
    }

}
