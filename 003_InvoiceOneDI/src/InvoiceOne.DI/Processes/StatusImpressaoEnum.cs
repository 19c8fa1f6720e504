namespace InvoiceOne.DI.Processes
{
    // Valores da tabela ImpressaoStatus (ImpressaoStatus.cs os semeia nesta ordem).
    public enum StatusImpressaoEnum
    {
        None = 0,
        AguardandoImpressao = 1,
        NaFilaParaImpressao = 2,
        Impresso = 3,
        ErroImpressao = 4
    }
}
