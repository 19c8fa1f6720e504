namespace InvoiceOne.DI.Settings
{
    // Valores da tabela EmissionTypeNfce (EmissionTypeNfce.cs os semeia): 0 emissão normal, os demais o tpEmis da SEFAZ
    // (9 off-line, como o serviço de manutenção de arquivos o lê).
    public enum EmissionTypeNfceEnum
    {
        Normal = 0,
        ContigenciaEpec = 4,
        ContingenciaFSDA = 5,
        ContingenciaSVCAN = 6,
        ContingenciaOfflineNFCe = 9
    }
}
