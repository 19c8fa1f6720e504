namespace InvoiceOne.DI.Importers
{
    // Values of the DocReceivedStatusIntegracao table (DocReceivedStatusIntegracao.cs seeds them in this order).
    public enum DocReceivedStatusIntegracaoEnum
    {
        Nenhum = 0,
        AguardandoConfirmacaoDaIntegracao = 1,
        ConfirmadaIntegracao = 2,
        ErroAoConfirmarOperacao = 3
    }
}
