namespace InvoiceOne.DI.Settings
{
    // Values of the ProvedorSefaz table (ProvedorSefaz.cs seeds them in this order).
    public enum ProvedorSefazEnum
    {
        ApiRest = 0,
        Sefaz = 1,
        ApiRestPersonalizado = 2,
        CloudFiori = 3
    }
}
