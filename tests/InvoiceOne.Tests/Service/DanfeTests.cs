/*
 * Builds a minimal model 55 Process with the test key and asks ServicoDeImpressaoPdf for its DANFE
 * PDF in a per-test temp folder. It checks the returned path, the PDF header, and that the layout
 * name appears in the file. Dispose removes the folder.
 */
using System;
using System.IO;
using System.Text;
using InvoiceOne.DI;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The DANFE of an authorised NF-e: ServicoDeImpressaoPdf.ObterArquivoPdfProcess as the SEFAZ return writes it
    // beside the procNFe (standard portrait layout, the 2023 release package).
    public class DanfeTests : IDisposable
    {
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "invoiceone-danfe-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_pasta)) Directory.Delete(_pasta, true);
        }

        [Fact]
        public void NfeAutorizadaGeraOPdfDaDanfe()
        {
            BancoDeTeste.Iniciar();
            Directory.CreateDirectory(_pasta);
            var processo = DBInvOne.CreateObject<Process>();
            processo.BatchId = 1;
            processo.ModelId = "55";
            processo.KeyNfe = NfeDeTeste.Chave;
            var configuracao = DBInvOne.CreateObject<SettingCompany>();

            var caminho = new ServicoDeImpressaoPdf().ObterArquivoPdfProcess(processo, configuracao, NfeDeTeste.NfeProc(),
                "PL_009k_NT2023_001_v120", false, _pasta, NfeDeTeste.Chave, false);

            Assert.Equal(Path.Combine(_pasta, NfeDeTeste.Chave + ".pdf"), caminho);
            // Decoding the bytes as ASCII is enough to find the %PDF header and the layout name,
            // which the test expects to appear as plain text in the file.
            var pdf = Encoding.ASCII.GetString(File.ReadAllBytes(caminho));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("danfe_nfe400_retrato_simples_v001", pdf);
        }
    }
}
