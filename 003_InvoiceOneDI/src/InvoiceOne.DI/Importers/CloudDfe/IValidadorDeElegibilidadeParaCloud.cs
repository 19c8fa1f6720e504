using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    // The pieces ServicoDeUploadDfeParaCloud is built from (defaults: ValidadorDeElegibilidadeParaCloudPadrao,
    // DocReceivedRepository, StatusTecnicoFiscalPolicy, XmlFiscalStatusResolver).
    public interface IValidadorDeElegibilidadeParaCloud
    {
        ResultadoElegibilidade Avaliar(DocReceived doc);
    }

    public interface IDocReceivedRepository
    {
        IList<DocReceived> ObterCandidatosParaSincronizacao(ReceiptSetting empresa);

        void AtualizarStatusUpload(DocReceived doc, StatusUploadDfeCloudEnum status);

        void GravarHistorico(DocReceived doc, string mensagem);
    }

    public interface IStatusTecnicoFiscalPolicy
    {
        IReadOnlyList<DocReceivedStatusEnum> StatusElegiveisParaPipeline { get; }

        bool PodeParticiparDoPipeline(DocReceivedStatusEnum status);
    }

    public interface IXmlFiscalStatusResolver
    {
        EstadoFiscalResolvido ResolverPorXml(DocReceived doc);
    }

    // Sends a received document's XML to the DF-e cloud (ApiRestCloudDfe), one per company (ApiRestCloudDfeFactory).
    public interface IDocumentPublisher
    {
        void EnviarDocumento(string xml, string chaveDeAcesso);
    }

    public interface IDocumentPublisherFactory
    {
        IDocumentPublisher Criar(ReceiptSetting empresa);
    }
}
