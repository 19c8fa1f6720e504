namespace InvoiceOne.DI.Importers
{
    // Valores da tabela EntityBy (EntityBy.cs os semeia nesta ordem).
    public enum EntityByEnum
    {
        none = 0,
        receiver = 1,
        emitter = 2
    }
}
