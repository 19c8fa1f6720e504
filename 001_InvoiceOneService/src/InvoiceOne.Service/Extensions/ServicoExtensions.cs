using System;
using System.ComponentModel;

namespace InvoiceOne.Service.Extensions
{
    public static class ServicoExtensions
    {
        /// <summary>
        /// ProcessoDoServico.ExecutarInfinitamente neste worker; intervaloEmMilisegundos substitui a espera do próprio serviço.
        /// </summary>
        public static void ExecutarInfinitamente(this BackgroundWorker backgroundWorker, DefinicaoDeServico definicaoDeServico, Action action, int? intervaloEmMilisegundos = null)
        {
            ProcessoDoServico.ExecutarInfinitamente(backgroundWorker, definicaoDeServico, action, intervaloEmMilisegundos);
        }
    }
}
