using InvoiceOne.DI.ApiRest;

namespace InvoiceOne.DI.Disabling
{
    public partial class DisablingMapper
    {
        // Envia a inutilização pelo canal da SEFAZ da empresa, que registra a resposta e o novo status:
        // a inutilização de uma nota vai como o seu processo, uma faixa de números como o seu DisablingProcess.
        public void CreateXmlAndUpdateStatus()
        {
            var servico = new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(_settingCompany);
            if (_batchId != 0)
            {
                servico.EnvioParaSefaz(_batchId, _settingCompany);
                return;
            }

            servico.EnvioInutilizacaoParaSefaz(_processDisabled, _settingCompany);
        }
    }
}
