namespace InvoiceOne.DI.Settings
{
    // Values of the TipoDocumentoImportacao table (TipoDocumentoImportacao.cs seeds them in this order).
    public enum TipoDocumentoImportacaoEnum
    {
        DeclaracaoImportacao = 0,
        DeclaracaoSimplificadaImportacao = 1,
        DeclaracaoDeclaracaoUnicaImportacaoDUIMP = 2
    }
}
