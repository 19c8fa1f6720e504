namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ProvedorSefaz (ProvedorSefaz.cs os semeia nesta ordem).
    public enum ProvedorSefazEnum
    {
        ApiRest = 0,
        Sefaz = 1,
        ApiRestPersonalizado = 2,
        CloudFiori = 3,
        SefazEmMassaSoap = 4
    }
}
