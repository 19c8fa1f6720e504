namespace InvoiceOne.DI.Importers.CloudDfe
{
    // Fiscal state of a received document as the DF-e cloud upload sees it (EstadoFiscalParaCloudMapper).
    public enum EstadoFiscalParaCloud
    {
        Indeterminado = 0,
        Autorizado = 1,
        Cancelado = 2,
        Evento = 3,
        Resumido = 4,
        CStatDesconhecido = 5
    }

    // Where the fiscal state came from: the SEFAZ answer kept on the document or the cStat found in its XML.
    public enum FonteDecisaoFiscal
    {
        Sefaz = 0,
        XmlEvidencia = 1
    }

    // Why a document may (Elegivel) or may not go to the cloud (ResultadoElegibilidade).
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
