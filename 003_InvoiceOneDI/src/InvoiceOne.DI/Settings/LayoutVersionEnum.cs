namespace InvoiceOne.DI.Settings
{
    // Values of the LayoutVersion table (LayoutVersion.cs seeds them in this order).
    public enum LayoutVersionEnum
    {
        v310 = 0,
        v400 = 1,
        // Layout of the motor-software integration (the add-on's SettingForm turns product traceability off for it).
        MotorSoftware = 2
    }
}
