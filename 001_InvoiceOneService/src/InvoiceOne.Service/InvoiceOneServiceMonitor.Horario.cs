using System;

namespace InvoiceOne.Service
{
    internal partial class InvoiceOneServiceMonitor
    {
        /// <summary>
        /// True when tempoEmMilisegundos (TempoMinimoExecucaoServico when not set) have passed since ultimaExecucao.
        /// </summary>
        public static bool EhHoraDeExecutar(int? tempoEmMilisegundos, DateTime ultimaExecucao)
        {
            var tempo = tempoEmMilisegundos.GetValueOrDefault(TempoMinimoExecucaoServico);
            return (DateTime.Now - ultimaExecucao).TotalMilliseconds >= tempo;
        }
    }
}
