namespace InvoiceOne.DI.Importers
{
    // Valores da tabela StatusUploadDfeCloud (StatusUploadDfeCloud.cs os semeia nesta ordem).
    public enum StatusUploadDfeCloudEnum
    {
        Pendente = 0,
        Enviado = 1,
        Erro = 2,
        Todos = 3
    }
}
