using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    // Um provedor de NFS-e: serviços tomados (notas tomadas: registrar uma consulta, pedi-la, baixar o XML) e,
    // onde a cidade oferece, serviços prestados (notas prestadas).
    public interface IApiRestNfse
    {
        RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes);
        RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes);
        RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes);
        CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes);
        RetornoDaRequisicaoDeConsultaNfsp ConsultarServicosPrestados(ParametosDeConsultaNfsp parametros, int pagina);
    }
}
