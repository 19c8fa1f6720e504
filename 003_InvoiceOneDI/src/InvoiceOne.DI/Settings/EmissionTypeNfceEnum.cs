namespace InvoiceOne.DI.Settings
{
    // Values of the EmissionTypeNfce table (EmissionTypeNfce.cs seeds them in this order).
    public enum EmissionTypeNfceEnum
    {
        Normal = 0,
        ContigenciaEpec = 1,
        ContingenciaFSDA = 2,
        ContingenciaSVCAN = 3,
        ContingenciaOfflineNFCe = 4
    }
}
