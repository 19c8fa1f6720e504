namespace InvoiceOne.DI.Importers
{
    // Valores da tabela DocReceivedStatusIntegracao (DocReceivedStatusIntegracao.cs os semeia nesta ordem).
    public enum DocReceivedStatusIntegracaoEnum
    {
        Nenhum = 0,
        AguardandoConfirmacaoDaIntegracao = 1,
        ConfirmadaIntegracao = 2,
        ErroAoConfirmarOperacao = 3
    }
}
