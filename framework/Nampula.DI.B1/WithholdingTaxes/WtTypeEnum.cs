namespace Nampula.DI.B1.WithholdingTaxes
{
    // tipo de um imposto retido (WTTypeId); a tabela TypeOfTax do InvoiceOne semeia suas linhas com estes valores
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
        // categorias de tipo de imposto que o TaxAmountStore separa (os valores seguem os de cima: não vêm da semente do SAP)
        FederalTax = 9,
        StateTax = 10,
        CityTax = 11,
        RetailOperations = 12,
        Deferral = 13,
        FreightRetention = 14,
    }
}
