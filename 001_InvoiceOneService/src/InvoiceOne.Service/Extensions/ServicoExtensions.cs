using System;
using System.ComponentModel;

namespace InvoiceOne.Service.Extensions
{
    public static class ServicoExtensions
    {
        /// <summary>
        /// ProcessoDoServico.ExecutarInfinitamente on this worker; intervaloEmMilisegundos replaces the service's own wait.
        /// </summary>
        public static void ExecutarInfinitamente(this BackgroundWorker backgroundWorker, DefinicaoDeServico definicaoDeServico, Action action, int? intervaloEmMilisegundos = null)
        {
            ProcessoDoServico.ExecutarInfinitamente(backgroundWorker, definicaoDeServico, action, intervaloEmMilisegundos);
        }
    }
}
