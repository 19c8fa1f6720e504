namespace InvoiceOne.DI.Settings
{
    // Valores da tabela LayoutVersion (LayoutVersion.cs os semeia nesta ordem).
    public enum LayoutVersionEnum
    {
        v310 = 0,
        v400 = 1,
        // Leiaute da integração com software de motores (a SettingForm do add-on desliga para ele a rastreabilidade de produtos).
        MotorSoftware = 2
    }
}
