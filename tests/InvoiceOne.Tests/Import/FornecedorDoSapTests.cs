using System.IO;
using System.Linq;
using InvoiceOne.DI.Importers;
using InvoiceOne.Tests.Infra;
using SAPbobsCOM;
using TaxOne.DI.Sbo;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // An NF-e received in the import folder (--import_doc_by_xml: ImportService.ProcessXmlFile) from a supplier added in SAP
    // through the DI API: the import finds the supplier by its CNPJ (the partner's fiscal ids, CRD7 without address).
    public class FornecedorDoSapTests : System.IDisposable
    {
        private const string Chave = "52250312345678000195550010000012351000012355";
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-inclusao-" + System.Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeRecebidaEncontraOFornecedorIncluidoPelaDi()
        {
            var empresa = EmpresaDeTeste.Obter();
            var entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(empresa.CompanyId, "Empresa");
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
            configuracao.Add();
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe.xml"), NfeDeTeste.NfeProc().Replace(NfeDeTeste.Chave, Chave).Replace("<nNF>1234</nNF>", "<nNF>1235</nNF>")
                .Replace("<cNF>00001234</cNF>", "<cNF>00001235</cNF>").Replace(NfeDeTeste.CnpjDestinatario, EmpresaDeTeste.Cnpj));

            var indice = 1;
            new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, new DirectoryInfo(_pasta).GetFiles("nfe.xml").Single(), ref indice, "Serviço", true);

            var recebido = InvoiceOne.DI.DBInvOne.GetAll<DocReceived>(new System.Collections.Generic.KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, Chave)).Single();
            Assert.Equal("F900", recebido.CardCode);
            Assert.Equal(DocReceivedStatusEnum.DataFound, recebido.StatusEnum);
        }
    }
}
