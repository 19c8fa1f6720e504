/*
 * Checks that the "view XML" and DANFE actions on the follow-up screen and on the SAP invoice form
 * pass the right file to xdg-open. NotaAutorizada stores an authorized note, and each test starts
 * from one. ArquivoAberto puts a recording xdg-open script first on PATH, runs the screen action
 * and returns the arguments the script received. The tests then check that path, or the text of
 * the file it names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using TaxOne.Tipos;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // "Visualizar XML" › XML da SEFAZ, no acompanhamento de documentos e na nota fiscal do SAP, e DANFE › Visualizar: o
    // arquivo vai ao programa da área de trabalho que abre arquivos (xdg-open), aqui um xdg-open de teste, à frente no
    // PATH, que anota o que recebeu.
    public class VisualizacaoDeXmlTests
    {
        /// <summary>
        /// Sets Authorized status, the test access key and the zipped nfeProc as the SEFAZ XML,
        /// then saves with Update so the screens can load the note.
        /// </summary>
        private static Process NotaAutorizada()
        {
            var nota = NotaDeTeste.Nova();
            nota.StatusIdEnum = ProcessStatusEnum.Authorized;
            nota.KeyNfe = NfeDeTeste.Chave;
            nota.XmlSefaz = NfeDeTeste.NfeProc().ZipStr();
            nota.Update();
            return nota;
        }

        // O arquivo que o xdg-open recebeu enquanto a ação corria na tela.
        private static string ArquivoAberto(Action acao)
        {
            // The Guid gives each call its own folder, so runs never share a script or a record
            // file.
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "invoiceone-abridor-" + Guid.NewGuid().ToString("N"))).FullName;
            var recebido = Path.Combine(pasta, "recebido.txt");
            // The script echoes all its arguments, space-joined, into recebido.txt and ends the
            // line with a newline.
            File.WriteAllText(Path.Combine(pasta, "xdg-open"), "#!/bin/sh\necho \"$@\" > " + recebido + "\n");
            // Without the execute bit, the lookup on PATH would not run this script.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "+x " + Path.Combine(pasta, "xdg-open")) { UseShellExecute = false }).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the folder makes this xdg-open the first one found, and the change is
            // process-wide, so finally restores the saved value.
            Environment.SetEnvironmentVariable("PATH", pasta + ":" + path);
            try
            {
                Na(acao);
                // Polls for the record file instead of reading at once, and Trim drops the
                // trailing newline echo wrote.
                Esperar(() => File.Exists(recebido), 20);
                return File.ReadAllText(recebido).Trim();
            }
            finally
            {
                // Runs even when the action or the wait throws, restoring PATH before the folder
                // and script are removed.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(pasta, true);
            }
        }

        // No acompanhamento de documentos, a nota listada e escolhida, a opção do menu do botão.
        private static string ArquivoAbertoPeloAcompanhamento(long batchId, string botao, int opcao)
        {
            Menu("TaxPlus NF-e / NFC-e", "Acompanhamento de Documentos (Follow-Up)");
            var tela = Tela<InvoiceOne.UI.FollowUp.FollowUpForm>();
            return ArquivoAberto(() =>
            {
                Clicar(tela, "cmdList");
                var lista = Campo<GridView>(tela, "ViewNfe");
                // Focuses the row whose BatchId equals batchId; Single throws on zero or several
                // matches. For example, with rows holding 7 and 9 and batchId 9, the handle
                // becomes 1.
                lista.FocusedRowHandle = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == batchId);
                // Clicks the item at index opcao in the button's context menu.
                Campo<System.Windows.Forms.Control>(tela, botao).ContextMenuStrip.Items[opcao].PerformClick();
            });
        }

        [Fact]
        public void XmlDaSefazDoAcompanhamentoVaiAoProgramaQueAbreArquivos()
        {
            var nota = NotaAutorizada();
            var arquivo = ArquivoAbertoPeloAcompanhamento(nota.BatchId, "viewXmlButton", 3);
            Assert.EndsWith(".xml", arquivo);
            // Compares against the uncompressed nfeProc, so the opened file must hold the unzipped
            // XML, not the stored zip string.
            Assert.Equal(NfeDeTeste.NfeProc(), File.ReadAllText(arquivo));
        }

        [Fact]
        public void DanfeDoAcompanhamentoVaiAoProgramaQueAbreArquivos()
        {
            var nota = NotaAutorizada();
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "invoiceone-danfe-" + Guid.NewGuid().ToString("N"))).FullName;
            // Points the company's DANFE folder at the new folder; the minimal PDF below is named
            // after the access key, and the test expects exactly that path.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"SettingCompany\" SET \"PathToDanfe\" = '{pasta}' WHERE \"CompanyId\" = {nota.CompanyId}");
            File.WriteAllText(Path.Combine(pasta, NfeDeTeste.Chave + ".pdf"), "%PDF-1.4\n%%EOF\n");
            var arquivo = ArquivoAbertoPeloAcompanhamento(nota.BatchId, "danfeButton", 0);
            Assert.Equal(Path.Combine(pasta, NfeDeTeste.Chave + ".pdf"), arquivo);
        }

        [Fact]
        public void XmlDaSefazDaNotaFiscalDoSapVaiAoProgramaQueAbreArquivos()
        {
            var nota = NotaAutorizada();
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "invoiceone-xml-" + Guid.NewGuid().ToString("N"))).FullName;
            BancoDeTeste.Sql($"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry};" +
                $"UPDATE \"DBInvOne\".\"SettingCompany\" SET \"PathToViewXml\" = '{pasta}' WHERE \"CompanyId\" = {nota.CompanyId};" +
                "INSERT INTO \"SBO_TaxOne\".\"ModeloFiscalReferencia\" (\"ModeloFiscal\", \"Referencia\") VALUES ('55', 39)");
            var arquivo = ArquivoAberto(() =>
            {
                // Opens the invoice form by DocEntry, then clicks the Inv_Nfe item.
                var nf = Nampula.UI.ApplicationSAP.GetInstance().SAPApp.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", nota.DocEntry.ToString());
                nf.Items.Item("Inv_Nfe").Click();
                // "Visualizar XML" › "XML da SEFAZ", escolhido na lista do botão como o usuário o escolhe na janela
                var item = nf.Items.Item("cmdViewXml");
                var visualizar = (SAPbouiCOM.ButtonCombo)item.Specific;
                // Reads the form's non-public Window property and invokes its non-public
                // SelectButtonCombo with the item, the combo and its "Xml de SEFAZ" value; if
                // either member is missing, the null result throws.
                var janela = typeof(SAPbouiCOM.Form).GetProperty("Window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(nf);
                janela.GetType().GetMethod("SelectButtonCombo", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(janela, new object[] { item, visualizar, visualizar.ValidValues.Item("Xml de SEFAZ") });
            });
            // Only the file's text is checked here, against the uncompressed nfeProc.
            Assert.Equal(NfeDeTeste.NfeProc(), File.ReadAllText(arquivo));
        }
    }
}
