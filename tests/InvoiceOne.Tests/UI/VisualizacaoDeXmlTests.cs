using System;
using System.IO;
using System.Linq;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using TaxOne.Tipos;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // "Visualizar XML" › XML Sefaz do acompanhamento de documentos: o arquivo vai ao programa da área de trabalho que
    // abre arquivos (xdg-open), aqui um xdg-open de teste, à frente no PATH, que anota o que recebeu.
    public class VisualizacaoDeXmlTests
    {
        [Fact]
        public void XmlDaSefazVaiAoProgramaQueAbreArquivos()
        {
            var nota = NotaDeTeste.Nova();
            nota.StatusIdEnum = ProcessStatusEnum.Authorized;
            nota.KeyNfe = NfeDeTeste.Chave;
            nota.XmlSefaz = NfeDeTeste.NfeProc().ZipStr();
            nota.Update();
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "invoiceone-abridor-" + Guid.NewGuid().ToString("N"))).FullName;
            var recebido = Path.Combine(pasta, "recebido.txt");
            File.WriteAllText(Path.Combine(pasta, "xdg-open"), "#!/bin/sh\necho \"$@\" > " + recebido + "\n");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "+x " + Path.Combine(pasta, "xdg-open")) { UseShellExecute = false }).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", pasta + ":" + path);
            try
            {
                Menu("TaxPlus NF-e / NFC-e", "Acompanhamento de Documentos (Follow-Up)");
                var tela = Tela<InvoiceOne.UI.FollowUp.FollowUpForm>();
                Na(() =>
                {
                    Clicar(tela, "cmdList");
                    var lista = Campo<GridView>(tela, "ViewNfe");
                    lista.FocusedRowHandle = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == nota.BatchId);
                    Campo<System.Windows.Forms.Control>(tela, "viewXmlButton").ContextMenuStrip.Items[3].PerformClick();
                });
                Esperar(() => File.Exists(recebido), 20);
                var arquivo = File.ReadAllText(recebido).Trim();
                Assert.EndsWith("procNFe" + NfeDeTeste.Chave + ".xml", arquivo);
                Assert.Equal(NfeDeTeste.NfeProc(), File.ReadAllText(arquivo));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(pasta, true);
            }
        }
    }
}
