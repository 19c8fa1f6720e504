using InvoiceOne.DI.ApiRest;

namespace InvoiceOne.DI.Disabling
{
    public partial class DisablingMapper
    {
        // Sends the disabling through the company's SEFAZ channel, which records the reply and the new status:
        // a note's own disabling goes as its process, a number range as its DisablingProcess.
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
