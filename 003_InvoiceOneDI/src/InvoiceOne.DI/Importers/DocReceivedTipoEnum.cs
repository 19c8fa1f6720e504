namespace InvoiceOne.DI.Importers
{
    // Valores da tabela DocReceivedTipo (DocReceivedTipo.cs os semeia nesta ordem).
    public enum DocReceivedTipoEnum
    {
        Todos = 0,
        Entrada = 1,
        Saida = 2
    }
}
