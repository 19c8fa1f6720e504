namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ImporterIntermediationType (ImporterIntermediationType.cs os semeia nesta ordem).
    public enum TipoDeIntermedioEnum
    {
        PorContaPropria = 0,
        PorContaEOrdem = 1,
        PorEncomenda = 2
    }
}
