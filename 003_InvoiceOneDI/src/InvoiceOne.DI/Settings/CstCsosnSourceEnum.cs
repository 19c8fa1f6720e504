namespace InvoiceOne.DI.Settings
{
    // Valores da tabela CstCsosnSource (CstCsosnSource.cs os semeia nesta ordem).
    public enum CstCsosnSourceEnum
    {
        Nacional = 0,
        Import = 1,
        Export = 2
    }
}
