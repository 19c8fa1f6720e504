/*
 * Tests of the folder imports for NF-e, NFS-e and NF3e. Some tests call ImportService directly:
 * ProcessXmlFile handles one file, and GetXml reads one file into its typed form. The NFS-e tests
 * start the whole service through ServidoresExternos.ServidorLocal.ExecutarServico with a command
 * line and a condition to wait for, then query DocReceived rows and the SAP company database.
 * NovaEmpresa copies the test company under a new CNPJ and saves its ReceiptSetting pointing at
 * the per-test temporary folder. Dispose deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.Xmls;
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
        /// <summary>
        /// Unique per test instance, so files left by one test are never picked up by another.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-import-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeRecebidaViraDocumentoRecebidoEXmlInvalidoEhSeparado()
        {
            BancoDeTeste.Iniciar();
            // The address type is saved first because the new company stores its Id in
            // TipoEndereco.
            var logradouro = DBTaxOne.CreateObject<AddressType>();
            logradouro.Name = "Rua";
            logradouro.Add();
            var entidade = DBTaxOne.CreateObject<Entidade>();
            entidade.TipoEndereco = logradouro.Id;
            entidade.RazaoSocial = "EMPRESA DE TESTE SA";
            entidade.NomeFantasia = "TESTE";
            // The company gets the destination CNPJ and IE of the test NF-e, which makes the
            // import attribute the NF-e to it, as the CompanyId check below shows.
            entidade.CNPJ = NfeDeTeste.CnpjDestinatario;
            entidade.IE = "202020202";
            entidade.UF = "GO";
            entidade.CompanyDb = BancoDeTeste.CompanyDb;
            entidade.Add();
            // Only the folder import is switched on, with no document inclusion, so the expected
            // result is just a received document.
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.FolderEnabled = true;
            configuracao.FolderXmlPath = _pasta;
            configuracao.Add();
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe.xml"), NfeDeTeste.NfeProc());
            // Well-formed XML that is not a fiscal document, used to check that the import sets it
            // aside.
            File.WriteAllText(Path.Combine(_pasta, "pedido.xml"), "<pedido><numero>1</numero></pedido>");

            var indice = 1;
            // The file list is taken before processing. The same indice counter is passed by ref
            // to every call.
            foreach (var arquivo in new DirectoryInfo(_pasta).GetFiles("*.xml"))
                new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, arquivo, ref indice, "Serviço", true);

            // Single also fails if the same key was stored twice.
            var recebido = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, NfeDeTeste.Chave)).Single();
            Assert.Equal(entidade.ID, recebido.CompanyId);
            Assert.Equal(100m, recebido.DocTotal);
            // Serial matches the nNF 1234 of the test NF-e.
            Assert.Equal("1234", recebido.Serial.ToString());
            // After import, the processed NF-e is gone from the folder, and the invalid file has
            // moved to the XmlInvalido subfolder.
            Assert.False(File.Exists(Path.Combine(_pasta, "nfe.xml")));
            Assert.True(File.Exists(Path.Combine(_pasta, "XmlInvalido", "pedido.xml")));
        }

        // Uma NF-e de dois itens, cada um com o seu frete (10,00 e 15,00): o frete do documento recebido é o do total (25,00).
        [Fact]
        public void NfeComFreteNosItensGuardaOFreteDoTotal()
        {
            BancoDeTeste.Iniciar();
            var (entidade, configuracao) = NovaEmpresa("11444777000161", c =>
            {
                c.FolderEnabled = true;
                c.FolderXmlPath = _pasta;
            });
            // A new key and nNF 1235 keep this row apart from one stored with the NfeDeTeste key.
            // The destination CNPJ is swapped so the NF-e belongs to the new company.
            const string chave = "52250312345678000195550010000012351000012347";
            var nfe = NfeDeTeste.NfeProc().Replace(NfeDeTeste.Chave, chave).Replace("<nNF>1234</nNF>", "<nNF>1235</nNF>")
                .Replace(NfeDeTeste.CnpjDestinatario, entidade.CNPJ);
            // Cuts out the text from the first "<det " up to "<total>", which is the single item
            // block of the test NF-e.
            var item = nfe.Substring(nfe.IndexOf("<det "), nfe.IndexOf("<total>") - nfe.IndexOf("<det "));
            // Replaces that block with two copies: item 1 gets vFrete 10.00 and item 2,
            // renumbered, gets 15.00, each inserted before indTot. The totals are then raised to
            // match: vBC 200, vICMS 34, vProd 200, vFrete 25, and vNF and vPag 225 (200 + 25).
            nfe = nfe.Replace(item, item.Replace("<indTot>", "<vFrete>10.00</vFrete><indTot>") +
                                    item.Replace("nItem=\"1\"", "nItem=\"2\"").Replace("<indTot>", "<vFrete>15.00</vFrete><indTot>"))
                .Replace("<vBC>100.00</vBC><vICMS>17.00</vICMS><vICMSDeson>", "<vBC>200.00</vBC><vICMS>34.00</vICMS><vICMSDeson>")
                .Replace("<vProd>100.00</vProd><vFrete>0.00</vFrete>", "<vProd>200.00</vProd><vFrete>25.00</vFrete>")
                .Replace("<vNF>100.00</vNF>", "<vNF>225.00</vNF>").Replace("<vPag>100.00</vPag>", "<vPag>225.00</vPag>");
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "nfe-frete.xml"), nfe);

            var indice = 1;
            new ImportService().ProcessXmlFile(InOrOutEnum.Entrada, configuracao, new FileInfo(Path.Combine(_pasta, "nfe-frete.xml")), ref indice, "Serviço", true);

            var recebido = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)).Single();
            // 225 is the vNF total, which already includes the 25 of freight.
            Assert.Equal(225m, recebido.DocTotal);
            Assert.Equal(25m, recebido.ValorFrete);
        }

        // The NFS-e folder import service (--import_doc_nfse_by_xml) started as Program starts it: an NFS-e whose service
        // has no item in SAP stays among the received documents with the program's message, and the next one is imported.
        // A seguinte, cujo serviço é um item sem NCM (incluído pela DI API) de um fornecedor do SAP, vira o documento do SAP
        // configurado (OPCH) com a sua chave de acesso e o seu valor.
        [Fact]
        public void NfseSemItemNoSapFicaGuardadaEAProximaEhImportada()
        {
            // Enables both the NFS-e input folder and document inclusion. Type 18 is the one whose
            // document is then read from OPCH.
            var entidade = NovaEmpresa("77888999000181", c =>
            {
                c.FolderNfseInputEnabled = true;
                c.FolderXmlNfsePathEntry = _pasta;
                c.DocNfseInputEnabled = true;
                c.DocInputDocTypeNfseId = 18;
            }).entidade;
            Directory.CreateDirectory(_pasta);
            File.WriteAllText(Path.Combine(_pasta, "1.xml"), Nfse(11, entidade.CNPJ));
            // Replace swaps every occurrence of 010101, so the second NFS-e names service 010102.
            // Only that code is added as a SAP item below; the first NFS-e's 010101 is not.
            File.WriteAllText(Path.Combine(_pasta, "2.xml"), Nfse(12, entidade.CNPJ).Replace("010101", "010102"));
            // AddCompany must come before the indexer so the SAP connection for CompanyDb can be
            // fetched.
            TaxOne.DI.Sbo.SboCompanyService.Instance.AddCompany(entidade);
            var sap = TaxOne.DI.Sbo.SboCompanyService.Instance[entidade.CompanyDb];
            var fornecedor = (SAPbobsCOM.BusinessPartners)sap.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oBusinessPartners);
            fornecedor.CardCode = "F998";
            fornecedor.CardName = "PRESTADOR DE SERVICOS LTDA";
            fornecedor.CardType = SAPbobsCOM.BoCardTypes.cSupplier;
            fornecedor.FiscalTaxID.TaxId0 = "99888777000166";
            Assert.Equal(0, fornecedor.Add());
            var servico = (SAPbobsCOM.Items)sap.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            servico.ItemCode = "010102";
            servico.ItemName = "CONSULTORIA";
            Assert.Equal(0, servico.Add());
            // Set before every ExecutarServico call in these tests.
            InvoiceOne.Service.Configuration.ServiceConfig.LimiteDeConsumo = "100000";

            // Runs until at least one received NFS-e has a DocEntry, i.e. has become a SAP
            // document.
            ServidoresExternos.ServidorLocal.ExecutarServico("--import_doc_nfse_by_xml", () => Recebidos(entidade.ID).Any(r => r.DocEntry > 0));

            // Ordering by Serial makes index 0 the NFS-e 11 (no item in SAP) and index 1 the NFS-e
            // 12 (imported).
            var recebidos = Recebidos(entidade.ID).OrderBy(r => r.Serial).ToList();
            Assert.Equal(new[] { "11", "12" }, recebidos.Select(r => r.Serial.ToString()));
            Assert.Contains(DBInvOne.GetAll<DocReceivedHist>(new KeyValuePair<string, object>(DocReceivedHist.FieldsName.DocReceivedId, recebidos[0].Id)),
                            h => h.Hist == "O documento não pode ser inserido pois não foram encontrado todos os itens.");
            // The OPCH row stores the received document's key in U_ChaveAcesso.
            Assert.Equal(recebidos[1].KeyNfe, BancoDeTeste.Sql($"SELECT \"U_ChaveAcesso\" FROM \"{entidade.CompanyDb}\".\"OPCH\" WHERE \"DocEntry\" = {recebidos[1].DocEntry}"));
            Assert.Equal(150m, BancoDeTeste.Sql($"SELECT \"DocTotal\" FROM \"{entidade.CompanyDb}\".\"OPCH\" WHERE \"DocEntry\" = {recebidos[1].DocEntry}"));
        }

        // Uma empresa cuja pasta de NFS-e configurada não existe (ainda não criada, ou apagada) não impede o --import_doc_nfse_by_xml
        // de importar a pasta da empresa seguinte.
        [Fact]
        public void PastaDeNfseInexistenteNaoImpedeAImportacaoDaEmpresaSeguinte()
        {
            // Two companies: the first points at a subfolder that is never created, the second at
            // _pasta itself.
            var entidades = new[] { "22333444000181", "88999000000198" }.Select(cnpj => NovaEmpresa(cnpj, c =>
            {
                c.FolderNfseInputEnabled = true;
                // Only _pasta is created below; "inexistente" stays missing for the whole test.
                c.FolderXmlNfsePathEntry = cnpj == "22333444000181" ? Path.Combine(_pasta, "inexistente") : _pasta;
            }).entidade).ToList();
            Directory.CreateDirectory(_pasta);
            // The only NFS-e names the second company's CNPJ as tomador.
            File.WriteAllText(Path.Combine(_pasta, "1.xml"), Nfse(13, entidades[1].CNPJ));
            InvoiceOne.Service.Configuration.ServiceConfig.LimiteDeConsumo = "100000";

            // Waits only on the second company; any received row there means the missing folder
            // did not stop the run.
            ServidoresExternos.ServidorLocal.ExecutarServico("--import_doc_nfse_by_xml", () => Recebidos(entidades[1].ID).Any());

            // Exactly one document, number 13.
            Assert.Equal(new[] { "13" }, Recebidos(entidades[1].ID).Select(r => r.Serial.ToString()));
        }

        // Uma NF3e com dois grupos NFdet (um item em cada) e um terceiro só com um item de nota anterior (detItemAnt):
        // a importação lê os itens dos dois grupos, e o CFOP é o do primeiro item.
        [Fact]
        public void Nf3eComDoisGruposNFdetDaOsItensDeTodos()
        {
            BancoDeTeste.Iniciar();
            // Builds one NFdet holding one detItem with the given product code, CFOP 5258 and
            // vProd 50.00.
            Func<string, string> grupo = c => "<NFdet><det nItem=\"1\"><detItem><prod><cProd>" + c + "</cProd><xProd>ENERGIA</xProd><CFOP>5258</CFOP>" +
                "<qFaturada>100</qFaturada><vItem>0.50</vItem><vProd>50.00</vProd></prod><imposto><ICMS40><CST>40</CST></ICMS40></imposto></detItem></det></NFdet>";
            Directory.CreateDirectory(_pasta);
            var arquivo = Path.Combine(_pasta, "nf3e.xml");
            // Groups E001 and E002, then a third NFdet that has chNF3eAnt and only a detItemAnt
            // with no prod. vNF 100.00 is 2 × 50.00.
            File.WriteAllText(arquivo, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><nf3eProc xmlns=\"http://www.portalfiscal.inf.br/nf3e\" versao=\"1.00\"><NF3e>" +
                "<infNF3e versao=\"1.00\" Id=\"NF3e52250312345678000195660010000000011000000011\"><ide><tpAmb>2</tpAmb><mod>66</mod><serie>1</serie><nNF>1</nNF>" +
                "<dhEmi>2025-03-14T10:00:00-03:00</dhEmi></ide><emit><CNPJ>12345678000195</CNPJ><xNome>DISTRIBUIDORA</xNome></emit>" +
                grupo("E001") + grupo("E002") + "<NFdet chNF3eAnt=\"52250212345678000195660010000000011000000011\"><det nItem=\"1\"><detItemAnt nItemAnt=\"1\">" +
                "<vItem>0.50</vItem><qFaturada>100</qFaturada><vProd>50.00</vProd><cClass>0100101</cClass></detItemAnt></det></NFdet><total><vNF>100.00</vNF></total></infNF3e></NF3e></nf3eProc>");

            var nf3e = new ImportService().GetXml(arquivo);

            Assert.Equal(XmlTypeEnum.Nf3e100, nf3e.XmlType);
            // The detItemAnt group adds no Det entry, leaving exactly the two detItem products.
            Assert.Equal(new[] { "E001", "E002" }, nf3e.Det.Select(d => d.cProd));
            // Both groups use 5258, so this check does not tell the first item's CFOP from the
            // second's.
            Assert.Equal("5258", nf3e.Cfop);
        }

        // Uma empresa só do teste (a empresa de teste com outro CNPJ) com a sua configuração de recebimento.
        private static (Entidade entidade, ReceiptSetting configuracao) NovaEmpresa(string cnpj, Action<ReceiptSetting> configurar)
        {
            // Setting ID to 0 makes Add save the loaded company as a new row with the new CNPJ.
            // The ID it gets there becomes EntityId.
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.ID = 0;
            entidade.CNPJ = cnpj;
            entidade.Add();
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            // configurar runs before Add so its settings are saved with the row.
            configurar(configuracao);
            configuracao.Add();
            return (entidade, configuracao);
        }

        private static List<DocReceived> Recebidos(int entidadeId)
        {
            // Every received document of the company, in no guaranteed order; callers sort or
            // filter as they need.
            return DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.CompanyId, entidadeId));
        }

        // A national NFS-e of the ADN's (DownloadNfseAdnTests, whose numbers go to 3) as a folder holds it, with its DFS-e number.
        private static string Nfse(int numero, string tomador)
        {
            // The number goes into a nDFSe element inserted just before dhProc. It comes back as
            // the received document's Serial, as the "11", "12" and "13" checks show.
            var chave = ServidoresExternos.DownloadNfseAdnTests.Chave(numero);
            return ServidoresExternos.DownloadNfseAdnTests.Nfse(chave, tomador).Replace("<dhProc>", "<nDFSe>" + numero + "</nDFSe><dhProc>");
        }
    }
}
