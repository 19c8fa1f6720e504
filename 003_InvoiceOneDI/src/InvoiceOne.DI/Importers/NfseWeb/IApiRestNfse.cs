using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    // Provedor de NFS-e dos serviços tomados: registra a consulta, pede-a, baixa o XML e cadastra o certificado.
    public interface IApiRestNfse
    {
        RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes);
        RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes);
        RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes);
        CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes);
    }
}
