namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    // Values of the TipoDocumentoEnum table (TipoDocumentoEnum.cs seeds them in this order).
    public enum TipoDocumentoEnumEnum
    {
        Entrada = 0,
        Saida = 1,
        Evento = 2
    }
}
