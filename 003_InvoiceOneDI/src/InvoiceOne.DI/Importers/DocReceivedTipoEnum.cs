namespace InvoiceOne.DI.Importers
{
    // Values of the DocReceivedTipo table (DocReceivedTipo.cs seeds them in this order).
    public enum DocReceivedTipoEnum
    {
        Todos = 0,
        Entrada = 1,
        Saida = 2
    }
}
