/*
 * Sets up a receiving entity and a folder-enabled receipt setting aimed at a temp folder, drops
 * one valid NF-e and one XML that is no fiscal document there, runs every file through
 * ProcessXmlFile, then checks the DocReceived row and where each file ended up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.General;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // The folder import service (--import_doc_by_xml): each *.xml of the configured folder goes through
    // ImportService.ProcessXmlFile as ServicoDoWindowsDeImportacaoDeXml.AddBy calls it.
    public class ImportacaoDeXmlTests : IDisposable
    {
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-import-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeRecebidaViraDocumentoRecebidoEXmlInvalidoEhSeparado()
        {
            BancoDeTeste.Iniciar();
            var logradouro = DBTaxOne.CreateObject<AddressType>();
            logradouro.Name = "Rua";
            logradouro.Add();
            var entidade = DBTaxOne.CreateObject<Entidade>();
            entidade.TipoEndereco = logradouro.Id;
            entidade.RazaoSocial = "EMPRESA DE TESTE SA";
            entidade.NomeFantasia = "TESTE";
            // The entity's CNPJ must equal the dest CNPJ of NfeDeTeste's XML, because the test
            // expects the received document to carry this entity's ID as CompanyId.
            entidade.CNPJ = NfeDeTeste.CnpjDestinatario;
            entidade.IE = "202020202";
            entidade.UF = "GO";
            entidade.CompanyDb = BancoDeTeste.CompanyDb;
            entidade.Add();
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.FolderEnabled = true;
            configuracao.FolderXmlPath = _pasta;
            configuracao.Add();
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe.xml"), NfeDeTeste.NfeProc());
            // Well-formed XML that is not a fiscal document; the test expects it moved into the
            // XmlInvalido subfolder, not deleted.
            File.WriteAllText(Path.Combine(_pasta, "pedido.xml"), "<pedido><numero>1</numero></pedido>");

            // indice goes by ref and is shared by the calls of the loop; GetFiles gives no fixed
            // order, and the asserts below hold whichever file is processed first.
            var indice = 1;
            foreach (var arquivo in new DirectoryInfo(_pasta).GetFiles("*.xml"))
                new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, arquivo, ref indice, "Serviço", true);

            var recebido = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, NfeDeTeste.Chave)).Single();
            Assert.Equal(entidade.ID, recebido.CompanyId);
            // 100 and 1234 are the vNF and nNF of NfeDeTeste's XML.
            Assert.Equal(100m, recebido.DocTotal);
            Assert.Equal("1234", recebido.Serial.ToString());
            // A successfully imported NF-e no longer stays in the folder.
            Assert.False(File.Exists(Path.Combine(_pasta, "nfe.xml")));
            Assert.True(File.Exists(Path.Combine(_pasta, "XmlInvalido", "pedido.xml")));
        }
    }
}
