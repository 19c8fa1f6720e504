namespace InvoiceOne.DI.Settings
{
    // Valores da tabela EmissionTypeNfce (EmissionTypeNfce.cs os semeia nesta ordem).
    public enum EmissionTypeNfceEnum
    {
        Normal = 0,
        ContigenciaEpec = 1,
        ContingenciaFSDA = 2,
        ContingenciaSVCAN = 3,
        ContingenciaOfflineNFCe = 4
    }
}
