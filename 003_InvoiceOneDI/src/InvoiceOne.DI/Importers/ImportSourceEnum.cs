namespace InvoiceOne.DI.Importers
{
    // Values of the ImportSource table (ImportSource.cs seeds them in this order).
    public enum ImportSourceEnum
    {
        Pasta = 0,
        Sefaz = 1,
        Email = 2,
        Api = 3,
        ApiNfse = 4,
        PastaExcel = 5,
        ADN = 6,
        Integracao = 7
    }
}
