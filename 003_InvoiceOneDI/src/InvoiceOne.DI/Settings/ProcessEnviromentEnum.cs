namespace InvoiceOne.DI.Settings
{
    // Values of the ProcessEnviroment table (ProcessEnviroment.cs seeds them in this order).
    public enum ProcessEnviromentEnum
    {
        None = 0,
        Production = 1,
        Ratification = 2
    }
}
