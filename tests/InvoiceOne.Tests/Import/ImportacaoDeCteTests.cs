/*
 * Writes a CT-e 3.00 cteProc to a temporary file, reads it back through ImportService.GetXml and
 * checks the type it is recognised as and what is taken from the ObsCont entries nested in
 * compl/xObs: the product code from the cProd entry, the field names in document order, and the
 * complementary information built from their texts.
 */
using System;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // Um CT-e 3.00 recebido lido como a importação o lê (ImportService.GetXml -> XmlProcService -> Cte300Xml):
    // as observações do contribuinte podem vir dentro de compl/xObs.
    public class ImportacaoDeCteTests : IDisposable
    {
        /// <summary>
        /// A GUID-named file in the temp folder keeps repeated or parallel runs apart; xUnit makes
        /// one instance per test and calls Dispose after it, which deletes the file.
        /// </summary>
        private readonly string _arquivo = Path.Combine(Path.GetTempPath(), "invoiceone-cte-" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            if (File.Exists(_arquivo)) File.Delete(_arquivo);
        }

        [Fact]
        public void ObservacoesDentroDeXObsDaoOProdutoEAsInformacoesComplementares()
        {
            BancoDeTeste.Iniciar();
            File.WriteAllText(_arquivo,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cteProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"3.00\"><CTe><infCte versao=\"3.00\" Id=\"CTe52250312345678000195570010000000011000000015\">" +
                "<ide><CFOP>5353</CFOP><natOp>FRETE</natOp><mod>57</mod><serie>1</serie><nCT>1</nCT><dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb><tpCTe>0</tpCTe></ide>" +
                "<compl><xObs><ObsCont xCampo=\"cProd\"><xTexto>FRETE01</xTexto></ObsCont><ObsCont xCampo=\"Pedido\"><xTexto>4500</xTexto></ObsCont></xObs></compl>" +
                "</infCte></CTe><protCTe versao=\"3.00\"><infProt><chCTe>52250312345678000195570010000000011000000015</chCTe><cStat>100</cStat></infProt></protCTe></cteProc>");

            var cte = new ImportService().GetXml(_arquivo);

            Assert.Equal(XmlTypeEnum.Cte300, cte.XmlType);
            Assert.Equal("FRETE01", ((IXmlCte)cte).CodigoProdObs);
            Assert.Equal(new[] { "cProd", "Pedido" }, cte.ObsCont.Select(o => o.Item1));
            // Each xTexto is followed by a newline, in document order and without its field name:
            // FRETE01 then 4500 gives "FRETE01\n4500\n".
            Assert.Equal("FRETE01\n4500\n", cte.InfCpl);
        }
    }
}
