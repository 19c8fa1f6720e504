/*
 * Generates the DANFE PDF for a test NF-e into a temporary folder. It then sends the PDF to the
 * printer named PDF with two copies, through the same ServicoDeImpressora calls the print service
 * makes. Finally it waits for a new, non-empty PDF in the user's PDF folder. The check compares
 * page counts: the printed file must have twice as many pages as the generated one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Servicos.Impressao;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // A DANFE de uma NF-e autorizada impressa como o serviço --impressao_danfe a imprime (ServicoDeImpressora), na
    // impressora PDF do CUPS (cups-pdf, posta por .ci/run), que grava o PDF em ~/PDF.
    public class ImpressaoDaDanfeTests
    {
        /// <summary>
        /// Counts page objects by scanning the raw bytes as ASCII for /Type /Page followed by any
        /// character but 's', which leaves out /Pages tree nodes.
        /// </summary>
        private static int Paginas(string pdf) => Regex.Matches(Encoding.ASCII.GetString(File.ReadAllBytes(pdf)), @"/Type\s*/Page[^s]").Count;

        [Fact]
        public void DanfeAutorizadaSaiNaImpressoraPdfComAsCopiasPedidas()
        {
            BancoDeTeste.Iniciar();
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "invoiceone-impressao-" + Guid.NewGuid().ToString("N"))).FullName;
            var nota = DBInvOne.CreateObject<Process>();
            nota.KeyNfe = NfeDeTeste.Chave;
            nota.ModelId = "55";
            var danfe = new ServicoDeImpressaoPdf().ObterArquivoPdfProcess(nota, DBInvOne.CreateObject<SettingCompany>(), NfeDeTeste.NfeProc(),
                "PL_009k_NT2023_001_v120", false, pasta, NfeDeTeste.Chave, false);
            var saida = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Set one second back, so a file stamped in the same second the job starts still
            // passes the LastWriteTime >= inicio filter.
            var inicio = DateTime.Now.AddSeconds(-1);

            var impressora = new ServicoDeImpressora();
            impressora.ImprimirDocumento(impressora.CriarTrabalhoParaImpressao(
                new DanfeParaImpressao { CaminhoArquivo = danfe, NomeImpressora = "PDF", Copias = 2 }, false));

            // o cups-pdf grava o PDF quando termina o trabalho
            string impresso = null;
            // Up to 60 tries, 500 ms apart; among the new, non-empty PDFs, the one with the
            // earliest write time is taken.
            for (var i = 0; i < 60 && impresso == null; i++, Thread.Sleep(500))
                impresso = Directory.Exists(saida) ? new DirectoryInfo(saida).GetFiles("*.pdf").Where(f => f.LastWriteTime >= inicio && f.Length > 0)
                    .OrderBy(f => f.LastWriteTime).Select(f => f.FullName).FirstOrDefault() : null;
            // Gives the file another half second after it appears before its pages are counted.
            Thread.Sleep(500);
            Assert.NotNull(impresso);
            // With Copias = 2, a 3-page DANFE must come out as a 6-page file.
            Assert.Equal(2 * Paginas(danfe), Paginas(impresso));
            Directory.Delete(pasta, true);
        }
    }
}
