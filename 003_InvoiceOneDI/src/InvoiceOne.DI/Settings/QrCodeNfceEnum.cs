namespace InvoiceOne.DI.Settings
{
    // Valores da tabela VersaoQrCodeNfce (VersaoQrCodeNfce.cs os semeia nesta ordem).
    public enum QrCodeNfceEnum
    {
        QrCode3 = 0,
        QrCode2 = 1
    }
}
