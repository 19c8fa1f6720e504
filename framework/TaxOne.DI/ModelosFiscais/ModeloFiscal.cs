namespace TaxOne.DI.ModelosFiscais
{
    // Códigos de modelo fiscal dos documentos (mod do leiaute da NF-e).
    public static class ModeloFiscal
    {
        public const string ModelFiscalForNFe = "55";
    }
}
