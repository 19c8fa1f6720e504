using InvoiceOne.DI.Importers.Infra;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe.Integracoes
{
    // Uma integração que recebe os documentos importados (4Unity, ...): o que o ServicoDistribuicaoDfePorIntegracao pede a ela.
    public interface IFabricaDeIntegracoes
    {
        bool TestarConexao();
        RequisicaoIntegracaoRetorno ObterDocumentos(ReceiptSetting receiptSetting);
        void EnviarEntidade();
        void EnviarNota(DocReceived docReceived, Entidade entidade);
        void ConsultarStatus(DocReceived docReceived, Entidade entidade);
    }
}
