namespace TaxOne.DI.Nfse.NFST
{
    // Which fiscal id of the service provider the city's web service is queried by.
    public enum IdFiscalPrestadorEnum
    {
        CNPJ = 1,
        IM = 2
    }
}
