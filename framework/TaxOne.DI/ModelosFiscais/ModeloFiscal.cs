namespace TaxOne.DI.ModelosFiscais
{
    // Fiscal model codes of the documents (mod of the NF-e layout).
    public static class ModeloFiscal
    {
        public const string ModelFiscalForNFe = "55";
    }
}
