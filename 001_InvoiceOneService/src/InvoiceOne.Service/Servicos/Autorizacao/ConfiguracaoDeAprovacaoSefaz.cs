using InvoiceOne.DI.Processes;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    /// <summary>Estados dos pedidos de autorização cujo retorno as filas de retorno leem da SEFAZ.</summary>
    internal static class ConfiguracaoDeAprovacaoSefaz
    {
        /// <summary>Enviado à SEFAZ, resposta ainda não lida.</summary>
        public static readonly ProcessStatusEnum[] StatusEnumEmProcessamento = { ProcessStatusEnum.AwaintingReturn };
    }
}
