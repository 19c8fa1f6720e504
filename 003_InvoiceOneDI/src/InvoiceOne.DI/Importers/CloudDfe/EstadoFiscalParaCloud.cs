namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Estado fiscal de um documento recebido como o envio de DF-e para a nuvem o vê (EstadoFiscalParaCloudMapper).
    public enum EstadoFiscalParaCloud
    {
        Indeterminado = 0,
        Autorizado = 1,
        Cancelado = 2,
        Evento = 3,
        Resumido = 4,
        CStatDesconhecido = 5
    }

    // De onde veio o estado fiscal: a resposta da SEFAZ guardada no documento ou o cStat encontrado no seu XML.
    public enum FonteDecisaoFiscal
    {
        Sefaz = 0,
        XmlEvidencia = 1
    }

    // Por que um documento pode (Elegivel) ou não ir para a nuvem (ResultadoElegibilidade).
    public enum MotivoRejeicaoEnum
    {
        Elegivel = 0,
        ModeloDocumentoNaoSuportado = 1,
        XmlTypeNaoSuportadoParaModelo = 2,
        SemFonteFiscalValida = 3,
        CStatDesconhecido = 4,
        EstadoFiscalIndeterminado = 5,
        EstadoFiscalNaoElegivel = 6
    }
}
