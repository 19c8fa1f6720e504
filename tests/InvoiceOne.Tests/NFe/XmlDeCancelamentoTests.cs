/*
 * Authorises a test lot, queues its cancel with SendToCancel, and then has InvoiceMapperCancel
 * write the cancel request into a per-test temp folder. The test checks the file name and the
 * event type, key and protocol in the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // "Xml de Cancelamento" do Follow-Up e da pasta NF-e do documento: enquanto o cancelamento não tem o procEvento da SEFAZ,
    // as telas gravam na pasta escolhida o pedido de cancelamento (InvoiceMapperCancel.CreateXml) e o abrem.
    public class XmlDeCancelamentoTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps each test instance's folder separate, and Dispose deletes the folder only
        /// if it was created.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-canc-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void PedidoDeCancelamentoEhGravadoNaPasta()
        {
            SefazDeTeste.Garantir();
            var empresa = new SettingService().GetSettingByCompanyId(EmpresaDeTeste.Obter().CompanyId);
            empresa.EnvioViaServico = true;
            var lote = NotaDeTeste.Nova();
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(lote.BatchId, empresa);
            lote = DBInvOne.GetByKey<Process>(lote.BatchId);
            new ProcessService().SendToCancel(new List<Process> { lote }, empresa, "Erro de digitacao no pedido do cliente", lote.ProtocolNumber, false);
            // The lot is read again after SendToCancel, so the mapper works from the stored row
            // with its key and protocol.
            lote = DBInvOne.GetByKey<Process>(lote.BatchId);
            Directory.CreateDirectory(_pasta);

            var arquivo = new InvoiceMapperCancel(lote).CreateXml(_pasta);

            // CreateXml returns the path it wrote, loteCancelamento-<BatchId>.xml inside the given
            // folder.
            Assert.Equal(Path.Combine(_pasta, $"loteCancelamento-{lote.BatchId}.xml"), arquivo);
            var xml = File.ReadAllText(arquivo);
            Assert.Contains("<tpEvento>110111</tpEvento>", xml);
            Assert.Contains("<chNFe>" + lote.KeyNfe + "</chNFe>", xml);
            Assert.Contains("<nProt>" + lote.ProtocolNumber + "</nProt>", xml);
        }
    }
}
