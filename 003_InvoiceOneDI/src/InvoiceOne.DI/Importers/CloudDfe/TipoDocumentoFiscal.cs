namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Family of a received document for the cloud eligibility rules.
    public enum TipoDocumentoFiscal
    {
        Desconhecido = 0,
        NFe = 1,
        CTe = 2,
        NFSe = 3
    }
}
