using InvoiceOne.DI.Processes;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    /// <summary>Statuses of the authorisation requests the return queues read from SEFAZ.</summary>
    internal static class ConfiguracaoDeAprovacaoSefaz
    {
        /// <summary>Sent to SEFAZ, its answer not read yet.</summary>
        public static readonly ProcessStatusEnum[] StatusEnumEmProcessamento = { ProcessStatusEnum.AwaintingReturn };
    }
}
