using System;
using System.Xml.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.NFe;
using SAPbobsCOM;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.DI
{
    // A document added through the DI API with only what a SAP user enters (customer, date, sequence, lines of item,
    // quantity and price): the send queue maps it from its line table and its totals.
    public class DocumentoIncluidoPelaDiTests
    {
        private static Company Sap()
        {
            var empresa = EmpresaDeTeste.Obter();
            // Parâmetros Gerais: "Preencher Incoterm se vazio" (a nota sem modalidade de frete vai sem frete)
            empresa.PreencherIncotermSeVazio = true;
            empresa.Update();
            NotaDeTeste.Cadastrar();
            SboCompanyService.Instance.AddCompany(DBTaxOne.GetByKey<Entidade>(empresa.CompanyId, "Empresa"));
            return SboCompanyService.Instance[empresa.CompanyDb];
        }

        private static int Fatura(Company sap, int numero, params double[] quantidadeEPreco)
        {
            var fatura = (Documents)sap.GetBusinessObject(BoObjectTypes.oInvoices);
            fatura.CardCode = "C001";
            fatura.DocDate = DateTime.Today;
            fatura.SequenceSerial = numero;
            fatura.SeriesString = "1";
            fatura.SequenceModel = "39";
            for (var i = 0; i < quantidadeEPreco.Length; i += 2)
            {
                if (i > 0)
                    fatura.Lines.Add();
                fatura.Lines.ItemCode = "I001";
                fatura.Lines.Quantity = quantidadeEPreco[i];
                fatura.Lines.UnitPrice = quantidadeEPreco[i + 1];
                fatura.Lines.CSTCode = "0.00";
                fatura.Lines.CSTforIPI = "53";
                fatura.Lines.CSTforPIS = "07";
                fatura.Lines.CSTforCOFINS = "07";
            }
            Assert.Equal(0, fatura.Add());
            return int.Parse(sap.GetNewObjectKey());
        }

        private static string Total(Process lote, string campo)
        {
            XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";
            return XDocument.Parse(lote.XmlEnvAssinado.UnZipStr()).Root.Element(nfe + "NFe").Element(nfe + "infNFe")
                .Element(nfe + "total").Element(nfe + "ICMSTot").Element(nfe + campo).Value;
        }

        [Fact]
        public void FaturasIncluidasPelaDiSaoAutorizadasComOsTotaisDasLinhas()
        {
            var sap = Sap();
            var numero = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100 + 90;
            var primeira = TransmissaoTests.Enviar(NotaDeTeste.Nova(Fatura(sap, numero, 2, 35.5)));
            var segunda = TransmissaoTests.Enviar(NotaDeTeste.Nova(Fatura(sap, numero + 1, 3, 10, 1, 0.25)));

            Assert.Equal(ProcessStatusEnum.Authorized, primeira.StatusIdEnum);
            Assert.Equal(ProcessStatusEnum.Authorized, segunda.StatusIdEnum);
            Assert.Equal(new[] { "71.00", "71.00" }, new[] { Total(primeira, "vProd"), Total(primeira, "vNF") });
            Assert.Equal(new[] { "30.25", "30.25" }, new[] { Total(segunda, "vProd"), Total(segunda, "vNF") });
            // a descrição da linha e o nome do cliente, que o SAP preenche: o procNFe segue o leiaute oficial
            Assert.Equal("CLIENTE TESTE LTDA", BancoDeTeste.Sql($"SELECT \"CardName\" FROM \"{BancoDeTeste.CompanyDb}\".\"OINV\" WHERE \"DocEntry\" = {primeira.DocEntry}"));
            Assert.Contains("<xProd>PRODUTO TESTE</xProd>", primeira.XmlSefaz.UnZipStr());
            Assert.Equal("", TransmissaoTests.ErrosDoEsquema(primeira.XmlSefaz.UnZipStr(), "procNFe_v4.00.xsd"));
        }

        // A devolução feita a partir da fatura (linhas com BaseType, BaseEntry e BaseLine, sem preço), como o cancelamento
        // por devolução a faz, leva o preço e a quantidade em aberto da linha da fatura.
        [Fact]
        public void DevolucaoBaseadaNaFaturaLevaPrecoEQuantidadeDaFatura()
        {
            var sap = Sap();
            var fatura = Fatura(sap, (int)DateTime.Now.TimeOfDay.TotalSeconds * 100 + 92, 2, 35.5);
            var devolucao = (Documents)sap.GetBusinessObject(BoObjectTypes.oCreditNotes);
            devolucao.CardCode = "C001";
            devolucao.DocDate = DateTime.Today;
            devolucao.Lines.BaseType = (int)BoObjectTypes.oInvoices;
            devolucao.Lines.BaseEntry = fatura;
            devolucao.Lines.BaseLine = 0;
            devolucao.Lines.ItemCode = "I001";
            Assert.Equal(0, devolucao.Add());

            Assert.True(devolucao.GetByKey(int.Parse(sap.GetNewObjectKey())));
            Assert.Equal(new[] { 2, 35.5, 71 }, new[] { devolucao.Lines.Quantity, devolucao.Lines.UnitPrice, devolucao.Lines.LineTotal });
        }
    }
}
