namespace TaxOne.DI.Nfse.NFST
{
    // Por qual identificador fiscal do prestador o web service da cidade é consultado.
    public enum IdFiscalPrestadorEnum
    {
        CNPJ = 1,
        IM = 2
    }
}
