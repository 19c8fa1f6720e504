using InvoiceOne.DI.Importers.Infra;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe.Integracoes
{
    // An integration that receives the imported documents (4Unity, ...): what ServicoDistribuicaoDfePorIntegracao asks of it.
    public interface IFabricaDeIntegracoes
    {
        bool TestarConexao();
        RequisicaoIntegracaoRetorno ObterDocumentos(ReceiptSetting receiptSetting);
        void EnviarEntidade();
        void EnviarNota(DocReceived docReceived, Entidade entidade);
        void ConsultarStatus(DocReceived docReceived, Entidade entidade);
    }
}
