namespace InvoiceOne.DI.Importers
{
    // Values of the EntityBy table (EntityBy.cs seeds them in this order).
    public enum EntityByEnum
    {
        none = 0,
        receiver = 1,
        emitter = 2
    }
}
