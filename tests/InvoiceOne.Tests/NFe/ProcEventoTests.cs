using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // The cancel of an authorised NF-e of an invoice added through the DI API: the cancel finds the invoice open with nothing
    // returned, and the procEventoNFe kept in its history (the event and the SEFAZ answer) follows the official layout.
    public class ProcEventoTests
    {
        [Fact]
        public void CancelamentoGuardaProcEventoNoLeiauteOficial()
        {
            var lote = TransmissaoTests.Enviar(NotaDeTeste.Nova());
            new ProcessService().SendToCancel(new List<Process> { lote }, EmpresaDeTeste.Obter(), "Erro de digitacao no pedido do cliente", lote.ProtocolNumber, false);
            Assert.Equal(ProcessStatusEnum.Canceled, TransmissaoTests.Enviar(lote).StatusIdEnum);

            var historico = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(Process.FieldsName.BatchId, lote.BatchId))
                .Single(h => h.StatusIdEnum == ProcessStatusEnum.Canceled && h.XmlProcEvento != null && h.XmlProcEvento.Length > 0);
            Assert.Equal("", TransmissaoTests.ErrosDoEsquema(historico.XmlProcEvento.UnZipStr(), "procEventoCancNFe_v1.00.xsd"));
        }
    }
}
