namespace InvoiceOne.DI.Importers
{
    // Valores da tabela FoundBy (FoundBy.cs os semeia nesta ordem).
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
