namespace InvoiceOne.DI.Settings
{
    // Values of the ImporterIntermediationType table (ImporterIntermediationType.cs seeds them in this order).
    public enum TipoDeIntermedioEnum
    {
        PorContaPropria = 0,
        PorContaEOrdem = 1,
        PorEncomenda = 2
    }
}
