namespace Nampula.DI.B1.WithholdingTaxes
{
    // kind of a withheld tax (WTTypeId); InvoiceOne's TypeOfTax table seeds its rows from these values
    public enum WtTypeEnum
    {
        Pis = 1,
        Cofins = 2,
        Irrf = 3,
        Csll = 4,
        Inss = 5,
        Iss = 6,
        Csrf = 7,
        IssSubstituto = 8,
        // tax-type categories that TaxAmountStore filters apart (values follow the ones above: not from SAP's seed)
        FederalTax = 9,
        StateTax = 10,
        CityTax = 11,
        RetailOperations = 12,
        Deferral = 13,
        FreightRetention = 14,
    }
}
