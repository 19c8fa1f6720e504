namespace InvoiceOne.DI.Settings
{
    // Values of the VersaoQrCodeNfce table (VersaoQrCodeNfce.cs seeds them in this order).
    public enum QrCodeNfceEnum
    {
        QrCode3 = 0,
        QrCode2 = 1
    }
}
