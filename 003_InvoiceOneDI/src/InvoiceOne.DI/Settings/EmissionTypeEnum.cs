namespace InvoiceOne.DI.Settings
{
    // Values of the EmissionType table (EmissionType.cs seeds them in this order).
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
