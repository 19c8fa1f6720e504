using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // Authorisation, cancel and disabling at the SEFAZ (the local stand-in), the way the send queues (ServicoDoWindowsDeEnvioDeNfe1..10,
    // cancel and disabling services) and the manual screens hand a queued Process to the SEFAZ communication service.
    public class TransmissaoTests
    {
        private const string Justificativa = "Erro de digitacao no pedido do cliente";

        internal static Process Enviar(Process process)
        {
            SefazDeTeste.Garantir();
            var empresa = new SettingService().GetSettingByCompanyId(process.CompanyId);
            empresa.EnvioViaServico = true;
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(process.BatchId, empresa);
            return DBInvOne.GetByKey<Process>(process.BatchId);
        }

        [Fact]
        public void NotaDaFilaEhAutorizadaComProtocolo()
        {
            var lote = Enviar(NotaDeTeste.Nova());

            Assert.Equal(ProcessStatusEnum.Authorized, lote.StatusIdEnum);
            Assert.Matches("^[0-9]{15}$", lote.ProtocolNumber);
            Assert.Matches("^[0-9]{44}$", lote.KeyNfe);
            // the lot as it went to the SEFAZ follows the official layout
            Assert.Equal("", ErrosDoEsquema(lote.XmlEnvAssinado.UnZipStr(), "enviNFe_v4.00.xsd"));
        }

        // Os erros do XML contra o esquema oficial (../shared/schemas/nfe/PL_009_V4).
        internal static string ErrosDoEsquema(string xml, string esquema)
        {
            var esquemas = new XmlSchemaSet();
            esquemas.Add(null, Path.Combine(BancoDeTeste.Schemas, "nfe", "PL_009_V4", esquema));
            var erros = new List<string>();
            XDocument.Parse(xml).Validate(esquemas, (s, e) => erros.Add(e.Message));
            return string.Join("\n", erros);
        }

        [Fact]
        public void NotaAutorizadaEhCancelada()
        {
            var lote = Enviar(NotaDeTeste.Nova());
            new ProcessService().SendToCancel(new List<Process> { lote }, EmpresaDeTeste.Obter(), Justificativa, lote.ProtocolNumber, false);

            Assert.Equal(ProcessStatusEnum.Canceled, Enviar(lote).StatusIdEnum);
        }

        [Fact]
        public void NotaAssincronaEhAutorizadaNoRetornoComOProtocoloECancelada()
        {
            var empresa = EmpresaDeTeste.Obter();
            empresa.IndSinc = true;
            empresa.Update();
            try
            {
                // the send gets the receipt (103); the return service (ServicoDoWindowsDeRetornoDeNfe1..) reads the protocol by it
                var lote = Enviar(NotaDeTeste.Nova());
                Assert.Equal(ProcessStatusEnum.AwaintingReturn, lote.StatusIdEnum);
                new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).LeiaORetornoDaSefaz(lote.BatchId, empresa);
                lote = DBInvOne.GetByKey<Process>(lote.BatchId);
                Assert.Equal(ProcessStatusEnum.Authorized, lote.StatusIdEnum);
                Assert.Contains("<nProt>" + lote.ProtocolNumber + "</nProt>", lote.XmlSefaz.UnZipStr());
                new ProcessService().SendToCancel(new List<Process> { lote }, empresa, Justificativa, lote.ProtocolNumber, false);
                Assert.Equal(ProcessStatusEnum.Canceled, Enviar(lote).StatusIdEnum);
            }
            finally
            {
                empresa.IndSinc = false;
                empresa.Update();
            }
        }

        [Fact]
        public void NotaAlteradaDepoisDeAssinadaEhRejeitada()
        {
            SefazDeTeste.Garantir();
            var process = NotaDeTeste.Nova();
            var empresa = EmpresaDeTeste.Obter();
            // the lot as the send path signs it (the XML view of the add-on shows the same), then its total changed
            var xml = new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false);
            var lote = new XmlDocument();
            lote.LoadXml(new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).VisualizarXmlDeEnvio(process, xml, empresa, null, true)
                .Replace("<vNF>100.00</vNF>", "<vNF>10.00</vNF>"));

            var resposta = new ComunicadorBaseDaSefaz(new UrlDoServicos()).Enviar("NFeAutorizacao4", 35, 2, lote, new ServicoDoCertificado().CarregarCertificadoMais(process.CompanyId));

            Assert.Equal("297", XmlDaSefaz.Valor(XmlDaSefaz.Elemento(resposta.Retorno, "protNFe"), "cStat"));
        }
    }
}
