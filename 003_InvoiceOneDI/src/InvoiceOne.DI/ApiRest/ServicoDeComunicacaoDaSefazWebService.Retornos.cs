using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService
    {
        // O evento de cancelamento é respondido na hora pela SEFAZ (EmitirEventoDeCancelamentoDaNotaNaSefaz); um cancelamento
        // ainda aguardando aqui perdeu essa resposta: a situação da NF-e pela chave diz se está cancelada.
        private void LerORetornoDoCancelamento(Process lote, SettingCompany setting)
        {
            var historico = LerORetornoProtocolo(lote, setting);

            lote = DBInvOne.GetByKey<Process>(lote.BatchId, "Processo");
            if (lote.StatusIdEnum == ProcessStatusEnum.Canceled && !_processService.DocWasCanceled(historico))
            {
                _processService.CancelSboDocument(historico, true);
            }
        }

        // A inutilização também é respondida na hora (cStat 102): usa essa resposta quando foi guardada, senão pergunta de novo;
        // um número já inutilizado também volta homologado.
        private void LerORetornoDaInutilizacao(Process lote, SettingCompany setting)
        {
            var historico = ObterHistInutAutorizada(lote.BatchId, out var histInut);
            if (historico != null)
            {
                AtualizarInutAutorizada(histInut, lote.BatchId, setting);
                return;
            }

            EmitirEventoDeInutilizacaoDaNotaNaSefaz(lote.BatchId, lote, setting);
        }
    }
}
