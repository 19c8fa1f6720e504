/*
 * Tests that hand-written CT-e XML is read by the import into the expected fields. Each test
 * resets the test database with BancoDeTeste.Iniciar, writes one XML string to the instance's
 * temporary file and reads it back through ImportService.GetXml, then checks the typed result. The
 * last test instead passes the XML text to ObterDadosEmpresa, so that test writes no file. Dispose
 * deletes the file after each test.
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
        /// The GUID gives every test instance its own path, since xUnit builds a new instance for
        /// each test.
        /// </summary>
        private readonly string _arquivo = Path.Combine(Path.GetTempPath(), "invoiceone-cte-" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            // The check is needed because the CPF test never writes the file.
            if (File.Exists(_arquivo)) File.Delete(_arquivo);
        }

        [Fact]
        public void ObservacoesDentroDeXObsDaoOProdutoEAsInformacoesComplementares()
        {
            BancoDeTeste.Iniciar();
            // The two ObsCont entries sit inside compl/xObs, not directly under compl; only the
            // first has xCampo cProd.
            File.WriteAllText(_arquivo,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cteProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"3.00\"><CTe><infCte versao=\"3.00\" Id=\"CTe52250312345678000195570010000000011000000015\">" +
                "<ide><CFOP>5353</CFOP><natOp>FRETE</natOp><mod>57</mod><serie>1</serie><nCT>1</nCT><dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb><tpCTe>0</tpCTe></ide>" +
                "<compl><xObs><ObsCont xCampo=\"cProd\"><xTexto>FRETE01</xTexto></ObsCont><ObsCont xCampo=\"Pedido\"><xTexto>4500</xTexto></ObsCont></xObs></compl>" +
                "</infCte></CTe><protCTe versao=\"3.00\"><infProt><chCTe>52250312345678000195570010000000011000000015</chCTe><cStat>100</cStat></infProt></protCTe></cteProc>");

            var cte = new ImportService().GetXml(_arquivo);

            Assert.Equal(XmlTypeEnum.Cte300, cte.XmlType);
            // The cast is needed because CodigoProdObs is on IXmlCte. The expected FRETE01 is the
            // xTexto of the cProd entry, not the 4500 of the Pedido entry.
            Assert.Equal("FRETE01", ((IXmlCte)cte).CodigoProdObs);
            // Item1 of each ObsCont tuple is its xCampo, in the order the entries appear in the
            // XML.
            Assert.Equal(new[] { "cProd", "Pedido" }, cte.ObsCont.Select(o => o.Item1));
            // Every xTexto is followed by a newline, including the last: "FRETE01" + "\n" + "4500"
            // + "\n".
            Assert.Equal("FRETE01\n4500\n", cte.InfCpl);
        }

        // O CT-e simplificado 4.00 guardado como a SEFAZ o devolve, com a raiz cteProcSimp do procCTeSimp_v4.00.xsd.
        [Fact]
        public void CteSimplificadoComRaizCteProcSimpEhLido()
        {
            BancoDeTeste.Iniciar();
            // The root is cteProcSimp with a CTeSimp child, instead of cteProc with CTe, and
            // vTPrest and vTRec are both 150.00.
            File.WriteAllText(_arquivo,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cteProcSimp xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"4.00\"><CTeSimp><infCte versao=\"4.00\" Id=\"CTe52250312345678000195570010000000021000000021\">" +
                "<ide><CFOP>5353</CFOP><natOp>FRETE</natOp><mod>57</mod><serie>1</serie><nCT>2</nCT><dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb></ide>" +
                "<emit><CNPJ>12345678000195</CNPJ><IE>101010101</IE></emit><total><vTPrest>150.00</vTPrest><vTRec>150.00</vTRec></total>" +
                "</infCte></CTeSimp><protCTe versao=\"4.00\"><infProt><chCTe>52250312345678000195570010000000021000000021</chCTe><cStat>100</cStat></infProt></protCTe></cteProcSimp>");

            var cte = new ImportService().GetXml(_arquivo);

            Assert.Equal(XmlTypeEnum.CteSimp, cte.XmlType);
            // ChNFe holds the CT-e key even though it is named for an NF-e.
            Assert.Equal("52250312345678000195570010000000021000000021", cte.ChNFe);
            // vTPrest and vTRec are both 150.00, so this check can't tell which of the two fills
            // TotalNf.
            Assert.Equal(150m, cte.TotalNf);
        }

        // Um CT-e OS 4.00 normal lista em infCTeNorm/infDocRef os documentos a que se refere; a importação guarda um
        // documento referenciado por infDocRef (ImportService.SaveDocReferenced).
        [Fact]
        public void CteOsNormalDaOsDocumentosReferenciados()
        {
            BancoDeTeste.Iniciar();
            // A CT-e OS (mod 67, root cteOSProc) whose infCTeNorm lists two infDocRef entries,
            // nDoc 123 and 456.
            File.WriteAllText(_arquivo,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cteOSProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"4.00\"><CTeOS versao=\"4.00\"><infCte versao=\"4.00\" Id=\"CTe52250312345678000195670010000000031000000031\">" +
                "<ide><CFOP>5353</CFOP><natOp>TRANSPORTE DE PESSOAS</natOp><mod>67</mod><serie>1</serie><nCT>3</nCT><dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb></ide>" +
                "<infCTeNorm><infServico><xDescServ>FRETAMENTO</xDescServ></infServico>" +
                "<infDocRef><nDoc>123</nDoc><serie>1</serie><dEmi>2025-03-01</dEmi><vDoc>10.00</vDoc></infDocRef>" +
                "<infDocRef><nDoc>456</nDoc><serie>1</serie><dEmi>2025-03-02</dEmi><vDoc>20.00</vDoc></infDocRef></infCTeNorm>" +
                "</infCte></CTeOS><protCTe versao=\"4.00\"><infProt><chCTe>52250312345678000195670010000000031000000031</chCTe><cStat>100</cStat></infProt></protCTe></cteOSProc>");

            var cte = new ImportService().GetXml(_arquivo);

            Assert.Equal(XmlTypeEnum.CteOs400, cte.XmlType);
            // KeyDocReferenced is each infDocRef's nDoc, in document order.
            Assert.Equal(new[] { "123", "456" }, cte.InfDocRef.Select(d => d.KeyDocReferenced));
        }

        // O tomador de um CT-e OS de entrada identificado só pelo CPF é a empresa que a importação procura por esse CPF.
        [Fact]
        public void CteOsDeTomadorComCpfEhProcuradoPeloCpf()
        {
            BancoDeTeste.Iniciar();
            // The toma group has a CPF and no CNPJ.
            var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cteOSProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"4.00\"><CTeOS versao=\"4.00\"><infCte versao=\"4.00\" Id=\"CTe52250312345678000195670010000000041000000041\">" +
                "<ide><CFOP>5353</CFOP><natOp>TRANSPORTE DE PESSOAS</natOp><mod>67</mod><serie>1</serie><nCT>4</nCT><dhEmi>2025-03-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb></ide>" +
                "<toma><CPF>12345678909</CPF><xNome>TOMADOR PESSOA FISICA</xNome><enderToma><xLgr>RUA B</xLgr><nro>2</nro><xBairro>CENTRO</xBairro>" +
                "<cMun>5208707</cMun><xMun>GOIANIA</xMun><UF>GO</UF></enderToma></toma>" +
                "</infCte></CTeOS><protCTe versao=\"4.00\"><infProt><chCTe>52250312345678000195670010000000041000000041</chCTe><cStat>100</cStat></infProt></protCTe></cteOSProc>";

            // ObterDadosEmpresa takes the XML text and the direction, not a path, so _arquivo is
            // never written in this test.
            var parametros = new ImportService().ObterDadosEmpresa(xml, InOrOutEnum.Entrada);

            // CpfCnpj holds the eleven CPF digits exactly as they appear in the XML.
            Assert.Equal("12345678909", parametros.CpfCnpj);
        }
    }
}
