namespace InvoiceOne.DI.Settings
{
    // Valores da tabela TipoDocumentoImportacao (TipoDocumentoImportacao.cs os semeia nesta ordem).
    public enum TipoDocumentoImportacaoEnum
    {
        DeclaracaoImportacao = 0,
        DeclaracaoSimplificadaImportacao = 1,
        DeclaracaoDeclaracaoUnicaImportacaoDUIMP = 2
    }
}
