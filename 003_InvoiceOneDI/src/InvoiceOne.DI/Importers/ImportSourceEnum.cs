namespace InvoiceOne.DI.Importers
{
    // Valores da tabela ImportSource (ImportSource.cs os semeia nesta ordem).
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
