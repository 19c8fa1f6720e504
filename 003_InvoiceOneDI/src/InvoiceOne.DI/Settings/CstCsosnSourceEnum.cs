namespace InvoiceOne.DI.Settings
{
    // Values of the CstCsosnSource table (CstCsosnSource.cs seeds them in this order).
    public enum CstCsosnSourceEnum
    {
        Nacional = 0,
        Import = 1,
        Export = 2
    }
}
