namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Por que o envio de um documento recebido para a nuvem falhou (ServicoDeUploadDfeParaCloud registra no log e guarda no histórico).
    public enum MotivoFalhaOperacionalEnum
    {
        RejeicaoFiscal = 0,
        XmlAusente = 1,
        FalhaTransitoriaDeEnvio = 2,
        FalhaDefinitivaDeEnvio = 3
    }
}
