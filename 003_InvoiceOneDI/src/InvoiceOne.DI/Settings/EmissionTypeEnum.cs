namespace InvoiceOne.DI.Settings
{
    // Valores da tabela EmissionType (EmissionType.cs os semeia nesta ordem).
    public enum EmissionTypeEnum
    {
        Normal = 0,
        ContingenciaFSIA = 1,
        ContingenciaDPEC = 2,
        ContingenciaFSDA = 3,
        ContingenciaSVCAN = 4,
        ContingenciaSVCRS = 5
    }
}
