using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    // As peças de que o ServicoDeUploadDfeParaCloud é feito (padrões: ValidadorDeElegibilidadeParaCloudPadrao,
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

    // Envia o XML de um documento recebido para a nuvem de DF-e (ApiRestCloudDfe), uma por empresa (ApiRestCloudDfeFactory).
    public interface IDocumentPublisher
    {
        void EnviarDocumento(string xml, string chaveDeAcesso);
    }

    public interface IDocumentPublisherFactory
    {
        IDocumentPublisher Criar(ReceiptSetting empresa);
    }
}
