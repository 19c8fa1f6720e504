/*
 * Renders PDFs through ServicoDeImpressaoPdf into a temporary folder owned by the test instance,
 * and Dispose deletes that folder. Each test checks that the file is a PDF and that it carries the
 * name of the report template used. xUnit builds a new instance for each test, so the two tests
 * never share a folder.
 */
using System;
using System.IO;
using System.Text;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The DANFE of an authorised NF-e: ServicoDeImpressaoPdf.ObterArquivoPdfProcess as the SEFAZ return writes it
    // beside the procNFe (standard portrait layout, the 2023 release package).
    public class DanfeTests : IDisposable
    {
        /// <summary>
        /// The name is unique per instance. The folder itself is created inside each test, not
        /// here.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-danfe-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check covers a test that failed before creating the folder.
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeAutorizadaGeraOPdfDaDanfe()
        {
            BancoDeTeste.Iniciar();
            Directory.CreateDirectory(_pasta);
            // Only the fields the renderer is given here are set: batch, model 55 and the access
            // key.
            var processo = DBInvOne.CreateObject<Process>();
            processo.BatchId = 1;
            processo.ModelId = "55";
            processo.KeyNfe = NfeDeTeste.Chave;
            var configuracao = DBInvOne.CreateObject<SettingCompany>();

            // Passes the layout package name, the output folder and the key. The expected path
            // below is folder plus key plus ".pdf".
            var caminho = new ServicoDeImpressaoPdf().ObterArquivoPdfProcess(processo, configuracao, NfeDeTeste.NfeProc(),
                "PL_009k_NT2023_001_v120", false, _pasta, NfeDeTeste.Chave, false);

            Assert.Equal(Path.Combine(_pasta, NfeDeTeste.Chave + ".pdf"), caminho);
            // ASCII decoding is enough to find the %PDF header and the template name embedded as
            // text.
            var pdf = Encoding.ASCII.GetString(File.ReadAllBytes(caminho));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("danfe_nfe400_retrato_simples_v001", pdf);
        }

        // O DANFSe de uma NFS-e importada (ServicoDeImpressaoPdf.ObterArquivoPdf) cujo documento do SAP é a fatura do cliente
        // C001, que tem o endereço de cobrança COBRANCA e o de entrega ENTREGA.
        [Fact]
        public void NfseDeParceiroComEnderecosDeCobrancaEEntregaGeraOPdfDoDanfse()
        {
            Directory.CreateDirectory(_pasta);
            var fatura = NotaDeTeste.Nova();
            var nfse = DBInvOne.CreateObject<DocReceived>();
            nfse.CompanyId = fatura.CompanyId;
            nfse.IsOutput = true;
            nfse.Modelo = "99";
            nfse.DocTypeId = fatura.DocType;
            nfse.DocEntry = fatura.DocEntry;
            nfse.StatusEnum = DocReceivedStatusEnum.Imported;
            nfse.KeyNfe = "35503082025031411222333000181000000000000001";
            // XmlFile is stored zipped, so the minimal CompNfse with number 1 goes through ZipStr.
            nfse.XmlFile = "<CompNfse><Nfse><InfNfse><Numero>1</Numero></InfNfse></Nfse></CompNfse>".ZipStr();

            // Here the caller picks the output path, and the returned path is used.
            var caminho = new ServicoDeImpressaoPdf().ObterArquivoPdf(nfse, false, Path.Combine(_pasta, "nfse.pdf"));

            var pdf = Encoding.ASCII.GetString(File.ReadAllBytes(caminho));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("danfse_retrato_v001", pdf);
        }
    }
}
