namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ProcessEnviroment (ProcessEnviroment.cs os semeia nesta ordem).
    public enum ProcessEnviromentEnum
    {
        None = 0,
        Production = 1,
        Ratification = 2,
        // Outro nome da homologação
        Homologation = Ratification
    }
}
