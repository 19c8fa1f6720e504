using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService
    {
        // The cancel event is answered at once by the SEFAZ (EmitirEventoDeCancelamentoDaNotaNaSefaz); a cancel
        // still waiting here lost that answer: the situation of the NF-e by its key tells whether it is cancelled.
        private void LerORetornoDoCancelamento(Process lote, SettingCompany setting)
        {
            var historico = LerORetornoProtocolo(lote, setting);

            lote = DBInvOne.GetByKey<Process>(lote.BatchId, "Processo");
            if (lote.StatusIdEnum == ProcessStatusEnum.Canceled && !_processService.DocWasCanceled(historico))
            {
                _processService.CancelSboDocument(historico, true);
            }
        }

        // The disabling is answered at once too (cStat 102): use that answer when it was kept, else ask again;
        // a number already disabled comes back homologated as well.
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
