namespace InvoiceOne.DI.Settings
{
    // Values of the LayoutVersionCte table (LayoutVersionCte.cs seeds them in this order).
    public enum LayoutVersionCteEnum
    {
        vNenhum = 0,
        v300 = 1,
        v400 = 2
    }
}
