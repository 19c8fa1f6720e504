using System;

namespace InvoiceOne.Service
{
    internal partial class InvoiceOneServiceMonitor
    {
        /// <summary>
        /// True quando tempoEmMilisegundos (TempoMinimoExecucaoServico quando não informado) já passaram desde ultimaExecucao.
        /// </summary>
        public static bool EhHoraDeExecutar(int? tempoEmMilisegundos, DateTime ultimaExecucao)
        {
            var tempo = tempoEmMilisegundos.GetValueOrDefault(TempoMinimoExecucaoServico);
            return (DateTime.Now - ultimaExecucao).TotalMilliseconds >= tempo;
        }
    }
}
