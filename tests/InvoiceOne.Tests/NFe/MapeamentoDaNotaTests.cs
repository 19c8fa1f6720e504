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

            string Valor(string pai, string nome) => xml.Descendants().First(e => e.Name.LocalName == pai).Elements().First(e => e.Name.LocalName == nome).Value;
            Assert.Equal(EmpresaDeTeste.Cnpj, Valor("emit", "CNPJ"));
            Assert.Equal("33444555000172", Valor("dest", "CNPJ"));
            Assert.Equal(new[] { "I001", "84713012", "6102" }, new[] { Valor("prod", "cProd"), Valor("prod", "NCM"), Valor("prod", "CFOP") });
            Assert.Equal("100.00", Valor("ICMSTot", "vNF"));
            Assert.Equal("2", Valor("enviNFe", "tpAmb"));
        }

        // A hora do SAP (DocTime, HHMM) antes da 01:00 tem um ou dois dígitos: os minutos vão para o dhEmi.
        [Fact]
        public void NotaLancadaAntesDaUmaHoraLevaOsMinutosNoDhEmi()
        {
            var process = NotaDeTeste.Nova();
            BancoDeTeste.Sql($"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"DocTime\" = 5 WHERE \"DocEntry\" = {process.DocEntry}");

            var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

            Assert.Contains("T00:05:", xml.Descendants().First(e => e.Name.LocalName == "dhEmi").Value);
        }

        // Leiaute 3.10: PIS e COFINS com CST 05 (não tributados) vão nos grupos PISNT e COFINSNT.
        [Fact]
        public void PisECofinsComCst05VaoNosGruposNaoTributadosDoLeiaute310()
        {
            var process = NotaDeTeste.Nova();
            process.LayoutVersion = "3.10";
            process.Update();
            BancoDeTeste.Sql($"UPDATE \"{BancoDeTeste.CompanyDb}\".\"INV1\" SET \"CSTfPIS\" = '05', \"CSTfCOFINS\" = '05' WHERE \"DocEntry\" = {process.DocEntry}");

            var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

            Assert.Equal("05", xml.Descendants().First(e => e.Name.LocalName == "PISNT").Elements().First(e => e.Name.LocalName == "CST").Value);
            Assert.Equal("05", xml.Descendants().First(e => e.Name.LocalName == "COFINSNT").Elements().First(e => e.Name.LocalName == "CST").Value);
        }

        // O ICMS que o SAP calculou para a linha (INV4 com RelateType 1, numa categoria ligada ao ICMS da empresa) vai para o ICMS00 do item.
        [Fact]
        public void IcmsCalculadoPeloSapParaALinhaVaiParaOXml()
        {
            var process = NotaDeTeste.Nova();
            var s = "\"" + BancoDeTeste.CompanyDb + "\".";
            BancoDeTeste.Sql($"INSERT INTO \"SBO_TaxOne\".\"EntidadeCategoriaImposto\" (\"EntidadeId\",\"TipoImpostoId\",\"CategoriaImpostoId\") VALUES ({EmpresaDeTeste.Obter().CompanyId},1,901);" +
                $"INSERT INTO {s}\"OSTT\" (\"AbsId\",\"NfTaxId\") VALUES (901,'901');" +
                $"INSERT INTO {s}\"INV4\" (\"DocEntry\",\"LineNum\",\"staType\",\"RelateType\",\"TaxRate\",\"TaxSum\",\"BaseSum\",\"TaxInPrice\",\"Exempt\") VALUES ({process.DocEntry},0,901,1,18,18,100,'N','N')");
            try
            {
                var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

                Assert.Equal("18.00", xml.Descendants().First(e => e.Name.LocalName == "ICMS00").Elements().First(e => e.Name.LocalName == "vICMS").Value);
            }
            finally
            {
                // a categoria vale para a empresa toda: as outras notas dos testes seguem sem ela
                BancoDeTeste.Sql("DELETE FROM \"SBO_TaxOne\".\"EntidadeCategoriaImposto\" WHERE \"CategoriaImpostoId\" = 901");
            }
        }

        // Uma retenção de um tipo que não é PIS, COFINS, CSLL, IR, INSS nem ISS (INV5 com código de tipo federal no OWHT) vai para as outras retenções.
        [Fact]
        public void RetencaoDeOutroTipoVaiParaAsOutrasRetencoes()
        {
            var process = NotaDeTeste.Nova();
            var s = "\"" + BancoDeTeste.CompanyDb + "\".";
            BancoDeTeste.Sql($"INSERT INTO {s}\"OWHT\" (\"WTCode\",\"WTTypeId\") VALUES ('RF9',9);" +
                $"INSERT INTO {s}\"INV5\" (\"AbsEntry\",\"LineNum\",\"WTCode\",\"Rate\",\"TaxbleAmnt\",\"WTAmnt\",\"Category\",\"Doc1LineNo\") VALUES ({process.DocEntry},0,'RF9',1.5,100,1.5,'P',0)");

            Assert.Equal(1.5m, new NotaFiscalMapper(process).GetNotaFiscal().ValorOutrasRetencoes);
        }

        // Nota paga no contas a receber com um cartão de modalidade crédito (cadastro de cartões): o detPag vai com tPag 03.
        [Fact]
        public void PagamentoComCartaoDeCreditoVaiComTPag03()
        {
            var process = NotaDeTeste.Nova();
            var s = "\"" + BancoDeTeste.CompanyDb + "\".";
            BancoDeTeste.Sql($"INSERT INTO {s}\"ORCT\" (\"DocEntry\",\"DocNum\",\"CashSum\",\"CheckSum\",\"CreditSum\",\"TrsfrSum\",\"BoeSum\",\"Canceled\") VALUES ({process.DocEntry},{process.DocEntry},0,0,100,0,0,'N');" +
                $"INSERT INTO {s}\"RCT2\" (\"DocNum\",\"InvoiceId\",\"DocEntry\",\"InvType\",\"SumApplied\") VALUES ({process.DocEntry},0,{process.DocEntry},13,100);" +
                $"INSERT INTO {s}\"RCT3\" (\"DocNum\",\"LineID\",\"CreditCard\",\"CreditSum\",\"VoucherNum\") VALUES ({process.DocEntry},0,901,100,'123456');" +
                $"INSERT INTO \"SBO_TaxOne\".\"CartoesCredito\" (\"EntidadeId\",\"CreditCardId\",\"BandeiraOperadoraId\",\"ModalidadeId\",\"TipoOperacaoId\",\"TipoIntegracaoId\",\"Cnpj\") " +
                $"SELECT {EmpresaDeTeste.Obter().CompanyId},901,1,1,0,2,'11222333000181' WHERE NOT EXISTS (SELECT 1 FROM \"SBO_TaxOne\".\"CartoesCredito\" WHERE \"CreditCardId\" = 901)");

            var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

            Assert.Equal("03", xml.Descendants().First(e => e.Name.LocalName == "detPag").Elements().First(e => e.Name.LocalName == "tPag").Value);
        }

        // Leiaute da reforma (schemas da SEFAZ): nota sem pagamento lançado leva só o detPag 99 com o total, sem o 91 (pagamento posterior).
        [Fact]
        public void NotaSemPagamentoNoLeiauteDaReformaNaoLevaPagamentoPosterior()
        {
            var process = NotaDeTeste.Nova();
            var empresa = EmpresaDeTeste.Obter();
            empresa.ConsiderarSchemasSefaz = true;
            empresa.Update();
            try
            {
                var xml = XDocument.Parse(new InvoiceMapperFactory().CreatInvoiceMapper(process).GetCreatedXml(process, false));

                Assert.Equal(new[] { "99" }, xml.Descendants().Where(e => e.Name.LocalName == "tPag").Select(e => e.Value).ToArray());
            }
            finally
            {
                empresa.ConsiderarSchemasSefaz = false;
                empresa.Update();
            }
        }
    }
}
