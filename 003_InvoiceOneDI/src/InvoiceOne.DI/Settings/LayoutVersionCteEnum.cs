namespace InvoiceOne.DI.Settings
{
    // Valores da tabela LayoutVersionCte (LayoutVersionCte.cs os semeia nesta ordem).
    public enum LayoutVersionCteEnum
    {
        vNenhum = 0,
        v300 = 1,
        v400 = 2
    }
}
