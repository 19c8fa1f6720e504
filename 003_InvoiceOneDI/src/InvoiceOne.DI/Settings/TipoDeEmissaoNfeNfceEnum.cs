namespace InvoiceOne.DI.Settings
{
    // Valores da tabela TipoDeEmissaoNfeNfce (TipoDeEmissaoNfeNfce.cs os semeia nesta ordem).
    public enum TipoDeEmissaoNfeNfceEnum
    {
        Normal = 0,
        ContingenciaFSIA = 1,
        ContingenciaDPEC = 2,
        ContingenciaFSDA = 3,
        ContingenciaSVCAN = 4,
        ContingenciaSVCRS = 5
    }
}
