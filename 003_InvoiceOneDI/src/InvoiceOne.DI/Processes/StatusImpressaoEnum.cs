namespace InvoiceOne.DI.Processes
{
    // Values of the ImpressaoStatus table (ImpressaoStatus.cs seeds them in this order).
    public enum StatusImpressaoEnum
    {
        None = 0,
        AguardandoImpressao = 1,
        NaFilaParaImpressao = 2,
        Impresso = 3,
        ErroImpressao = 4
    }
}
