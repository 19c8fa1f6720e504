namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    // Valores da tabela TipoDocumentoEnum (TipoDocumentoEnum.cs os semeia nesta ordem).
    public enum TipoDocumentoEnumEnum
    {
        Entrada = 0,
        Saida = 1,
        Evento = 2
    }
}
