namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Why the upload of a received document to the cloud failed (ServicoDeUploadDfeParaCloud logs and keeps it in the history).
    public enum MotivoFalhaOperacionalEnum
    {
        RejeicaoFiscal = 0,
        XmlAusente = 1,
        FalhaTransitoriaDeEnvio = 2,
        FalhaDefinitivaDeEnvio = 3
    }
}
