namespace InvoiceOne.DI.Importers
{
    // Values of the FoundBy table (FoundBy.cs seeds them in this order).
    public enum FoundByEnum
    {
        None = 0,
        ByCodeBar = 1,
        ByPartnerCatalog = 2,
        BySuppCatNum = 3,
        ByItemCode = 4,
        ByItensChaveAcesso = 5,
        ByItemName = 6,
        ByCodeBarTrib = 7
    }
}
