namespace InvoiceOne.DI.Importers
{
    // Values of the StatusUploadDfeCloud table (StatusUploadDfeCloud.cs seeds them in this order).
    public enum StatusUploadDfeCloudEnum
    {
        Pendente = 0,
        Enviado = 1,
        Erro = 2,
        Todos = 3
    }
}
