/*
 * Builds the NF-e XML of a new test invoice through the mapper factory, then checks the emitter,
 * recipient, item, total and environment fields against the test data.
 */
using System.Linq;
using System.Xml.Linq;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // SAP invoice -> NF-e 4.00 XML (InvoiceMapperFactory, as the SEFAZ services and the XML view call it).
    public class MapeamentoDaNotaTests
    {
        [Fact]
        public void NotaDoSapViraXmlDaNfe400ComOsDadosDoDocumento()
        {
            var process = NotaDeTeste.Nova();

            var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

            // Valor finds the first element anywhere named pai and returns its first child named
            // nome. Matching by local name ignores the NF-e namespace, and a missing element makes
            // First throw, which fails the test.
            string Valor(string pai, string nome) => xml.Descendants().First(e => e.Name.LocalName == pai).Elements().First(e => e.Name.LocalName == nome).Value;
            Assert.Equal(EmpresaDeTeste.Cnpj, Valor("emit", "CNPJ"));
            Assert.Equal("33444555000172", Valor("dest", "CNPJ"));
            Assert.Equal(new[] { "I001", "84713012", "6102" }, new[] { Valor("prod", "cProd"), Valor("prod", "NCM"), Valor("prod", "CFOP") });
            Assert.Equal("100.00", Valor("ICMSTot", "vNF"));
            Assert.Equal("2", Valor("enviNFe", "tpAmb"));
        }
    }
}
