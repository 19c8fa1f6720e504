using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    // An NFS-e provider: services taken (notas tomadas: register a query, ask for it, download the XML) and,
    // where the city offers it, services rendered (notas prestadas).
    public interface IApiRestNfse
    {
        RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes);
        RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes);
        RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes);
        CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes);
        RetornoDaRequisicaoDeConsultaNfsp ConsultarServicosPrestados(ParametosDeConsultaNfsp parametros, int pagina);
    }
}
