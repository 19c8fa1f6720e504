using System.IO;
using System.Linq;
using InvoiceOne.DI.Importers;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using SAPbobsCOM;
using TaxOne.DI.Sbo;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // An NF-e received in the import folder (--import_doc_by_xml: ImportService.ProcessXmlFile) from a supplier added in SAP
    // through the DI API: the import finds the supplier by its CNPJ (the partner's fiscal ids, CRD7 without address).
    // Com a inclusão de documentos habilitada, o --incl_nfe_cte faz dela uma nota fiscal de entrada no SAP quando o seu item
    // passa a existir no SAP (achado pelo código).
    public class FornecedorDoSapTests : System.IDisposable
    {
        private const string Chave = "52250312345678000195550010000012351000012355";
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-inclusao-" + System.Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeRecebidaDeFornecedorIncluidoPelaDiViraDocumentoDeCompra()
        {
            var empresa = EmpresaDeTeste.Obter();
            var entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(empresa.CompanyId, "Empresa");
            // uma empresa própria (a mesma empresa do SAP), com a sua configuração de recebimento
            entidade.ID = 0;
            entidade.CNPJ = "66222777000109";
            entidade.Add();
            SboCompanyService.Instance.AddCompany(entidade);
            var fornecedor = (BusinessPartners)SboCompanyService.Instance[entidade.CompanyDb].GetBusinessObject(BoObjectTypes.oBusinessPartners);
            fornecedor.CardCode = "F900";
            fornecedor.CardName = "FORNECEDOR DE TESTE LTDA";
            fornecedor.CardType = BoCardTypes.cSupplier;
            fornecedor.FiscalTaxID.TaxId0 = "12.345.678/0001-95";
            Assert.Equal(0, fornecedor.Add());
            var configuracao = InvoiceOne.DI.DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.FolderEnabled = true;
            configuracao.FolderXmlPath = _pasta;
            configuracao.DocInEnabled = true;
            configuracao.DocInDocTypeId = 18; // nota fiscal de entrada (OPCH)
            configuracao.IncluirNoSapAposRecebimentoApi = true;
            configuracao.IncluirDocAposCiencia = true;
            configuracao.Add();
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe.xml"), NfeDeTeste.NfeProc().Replace(NfeDeTeste.Chave, Chave).Replace("<nNF>1234</nNF>", "<nNF>1235</nNF>")
                .Replace("<cNF>00001234</cNF>", "<cNF>00001235</cNF>").Replace(NfeDeTeste.CnpjDestinatario, entidade.CNPJ));

            var indice = 1;
            new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, new DirectoryInfo(_pasta).GetFiles("nfe.xml").Single(), ref indice, "Serviço", true);

            Assert.Equal("F900", Recebido().CardCode);
            Assert.Equal(DocReceivedStatusEnum.DataFound, Recebido().StatusEnum); // o item ainda não existe no SAP
            var item = (Items)SboCompanyService.Instance[entidade.CompanyDb].GetBusinessObject(BoObjectTypes.oItems);
            item.ItemCode = "P001";
            item.ItemName = "PRODUTO DE TESTE";
            Assert.Equal(0, item.Add());
            ServiceConfig.LimiteDeConsumo = "100000";
            ServidoresExternos.ServidorLocal.ExecutarServico("--incl_nfe_cte", () => Recebido().StatusEnum != DocReceivedStatusEnum.DataFound);

            var documento = Recebido();
            Assert.Equal(DocReceivedStatusEnum.Imported, documento.StatusEnum);
            Assert.Equal("F900", BancoDeTeste.Sql($"SELECT \"CardCode\" FROM \"{entidade.CompanyDb}\".\"OPCH\" WHERE \"DocEntry\" = {documento.DocEntry}"));
        }

        // Com o calendário de feriados do SAP considerado, a parcela que vence num feriado de um dia (o do fornecedor, HLD1)
        // passa para o dia útil seguinte, e o vencimento do documento com ela.
        [Fact]
        public void VencimentoNumFeriadoDoFornecedorPassaParaODiaUtilSeguinte()
        {
            var chave = "52250311444777000161550010000012361000012366";
            var configuracao = ImportarNoSap("34028316000103", "F901", "11444777000161", "P003", chave, c => c.ConsiderarConfigFeriadoSap = true,
                xml => xml.Replace("<pag>", "<cobr><dup><nDup>001</nDup><dVenc>2025-04-21</dVenc><vDup>100.00</vDup></dup></cobr><pag>"));
            var banco = BancoDeTeste.CompanyDb;
            BancoDeTeste.Sql($"UPDATE \"{banco}\".\"OCRD\" SET \"HldCode\" = 'FERIADOS' WHERE \"CardCode\" = 'F901';" +
                             $"INSERT INTO \"{banco}\".\"HLD1\" VALUES ('FERIADOS', '2025-04-21', '2025-04-21')");

            var indice = 1;
            new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, new DirectoryInfo(_pasta).GetFiles("nfe.xml").Single(), ref indice, "Serviço", true);

            var documento = Recebido(chave);
            Assert.Equal(DocReceivedStatusEnum.Imported, documento.StatusEnum);
            Assert.Equal(new System.DateTime(2025, 4, 22), BancoDeTeste.Sql($"SELECT \"DocDueDate\" FROM \"{banco}\".\"OPCH\" WHERE \"DocEntry\" = {documento.DocEntry}"));
        }

        // Com o XML anexado ao documento recebido, a nota fiscal de entrada é incluída no SAP com ele entre os seus anexos.
        [Fact]
        public void XmlAnexadoVaiComANotaFiscalDeEntradaParaOsAnexosDoSap()
        {
            var chave = "52250355443322000105550010000012371000012377";
            var configuracao = ImportarNoSap("66778899000186", "F902", "55443322000105", "P004", chave, c => c.AttachAuthorizedXml = true, xml => xml);
            var banco = BancoDeTeste.CompanyDb;

            var indice = 1;
            new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, new DirectoryInfo(_pasta).GetFiles("nfe.xml").Single(), ref indice, "Serviço", true);

            var documento = Recebido(chave);
            Assert.Equal(DocReceivedStatusEnum.Imported, documento.StatusEnum);
            Assert.Equal("nfe", BancoDeTeste.Sql($"SELECT \"FileName\" FROM \"{banco}\".\"ATC1\" WHERE \"FileExt\" = 'xml'"));
        }

        // Uma NF-e recebida pela API REST (ServicoApiDfe.AddByApi, como o ModuloApi a chama) numa empresa configurada para incluir no
        // SAP após o recebimento pela API, e só isso: o --incl_nfe_cte a inclui no SAP.
        [Fact]
        public void NfeRecebidaPelaApiEhIncluidaNoSap()
        {
            var chave = "52250312123123000107550010000012381000012388";
            // a IE da empresa no destinatário: a API acha a empresa pelo CNPJ e pela IE
            ImportarNoSap("66555444000100", "F910", "12123123000107", "P910", chave, c => c.IncluirNoSapAposRecebimentoApi = true,
                xml => xml.Replace("<IE>202020202</IE>", "<IE>111111111119</IE>"));
            var resposta = new InvoiceOne.DI.ApiRestDfe.ServicoApiDfe().AddByApi(File.ReadAllText(Path.Combine(_pasta, "nfe.xml")), InOrOutEnum.Entrada);
            Assert.Contains("recebido com sucesso", resposta);
            Assert.Equal(DocReceivedStatusEnum.DocReceivedApi, Recebido(chave).StatusEnum);
            ServiceConfig.LimiteDeConsumo = "100000";
            ServidoresExternos.ServidorLocal.ExecutarServico("--incl_nfe_cte", () => Recebido(chave).StatusEnum != DocReceivedStatusEnum.DocReceivedApi);

            var documento = Recebido(chave);
            Assert.Equal(DocReceivedStatusEnum.Imported, documento.StatusEnum);
            Assert.Equal("F910", BancoDeTeste.Sql($"SELECT \"CardCode\" FROM \"{BancoDeTeste.CompanyDb}\".\"OPCH\" WHERE \"DocEntry\" = {documento.DocEntry}"));
        }

        // Uma empresa própria com a sua configuração de recebimento (inclusão na nota fiscal de entrada), um fornecedor e um item
        // do SAP incluídos pela DI e a NF-e deles na pasta de importação.
        private ReceiptSetting ImportarNoSap(string cnpj, string cardCode, string cnpjFornecedor, string itemCode, string chave,
            System.Action<ReceiptSetting> configurar, System.Func<string, string> alterarXml)
        {
            var entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(EmpresaDeTeste.Obter().CompanyId, "Empresa");
            entidade.ID = 0;
            entidade.CNPJ = cnpj;
            entidade.Add();
            SboCompanyService.Instance.AddCompany(entidade);
            var sap = SboCompanyService.Instance[entidade.CompanyDb];
            var fornecedor = (BusinessPartners)sap.GetBusinessObject(BoObjectTypes.oBusinessPartners);
            fornecedor.CardCode = cardCode;
            fornecedor.CardName = "FORNECEDOR DE TESTE LTDA";
            fornecedor.CardType = BoCardTypes.cSupplier;
            fornecedor.FiscalTaxID.TaxId0 = cnpjFornecedor;
            Assert.Equal(0, fornecedor.Add());
            var item = (Items)sap.GetBusinessObject(BoObjectTypes.oItems);
            item.ItemCode = itemCode;
            item.ItemName = "PRODUTO " + itemCode;
            Assert.Equal(0, item.Add());
            var configuracao = InvoiceOne.DI.DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.FolderEnabled = true;
            configuracao.FolderXmlPath = _pasta;
            configuracao.DocInEnabled = true;
            configuracao.DocInDocTypeId = 18;
            configurar(configuracao);
            configuracao.Add();
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe.xml"), alterarXml(NfeDeTeste.NfeProc().Replace(NfeDeTeste.Chave, chave)
                .Replace(NfeDeTeste.CnpjEmitente, cnpjFornecedor).Replace(NfeDeTeste.CnpjDestinatario, cnpj).Replace("<cProd>P001</cProd>", "<cProd>" + itemCode + "</cProd>")
                .Replace("<nNF>1234</nNF>", "<nNF>" + chave.Substring(25, 9).TrimStart('0') + "</nNF>").Replace("<cNF>00001234</cNF>", "<cNF>" + chave.Substring(35, 8) + "</cNF>")));
            return configuracao;
        }

        private static DocReceived Recebido(string chave)
        {
            return InvoiceOne.DI.DBInvOne.GetAll<DocReceived>(new System.Collections.Generic.KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)).Single();
        }

        private static DocReceived Recebido()
        {
            return Recebido(Chave);
        }
    }
}
