namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Família de um documento recebido para as regras de elegibilidade da nuvem.
    public enum TipoDocumentoFiscal
    {
        Desconhecido = 0,
        NFe = 1,
        CTe = 2,
        NFSe = 3
    }
}
