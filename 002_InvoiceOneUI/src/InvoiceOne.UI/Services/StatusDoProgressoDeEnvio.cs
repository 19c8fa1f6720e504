/*
 * Mutable holder with no logic of its own: a message, a batch total, current-batch values, two
 * completion flags and an exception, all set by callers.
 */
using System;


namespace InvoiceOne.UI.Services
{
    public class StatusDoProgressoDeEnvio
    {
        public string Mensagem { get; set; }
        public int TotalDeLotes { get; set; }
        public bool FinalizadoComErro { get; set; }
        public bool FinalizadoPorStatusDaPrefeitura { get; set; }
        public long LoteCorrente { get; set; }
        public Exception Excecao { get; set; }
        public int IndiceDoLoteCorrente { get; set; }
    }
}
