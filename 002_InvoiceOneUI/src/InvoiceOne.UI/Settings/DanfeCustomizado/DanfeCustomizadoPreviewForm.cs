using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FastReport;
using FastReport.Export.Pdf;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;

namespace InvoiceOne.UI.Settings.DanfeCustomizado
{
    /// <summary>
    /// Um leiaute de DANFE customizado (FastReport .frx): ViewReport o gera com dados de exemplo em PDF e o abre;
    /// DesignReport edita a definição do leiaute (seu XML) e diz se foi alterada (File passa a guardá-la).
    /// </summary>
    public class DanfeCustomizadoPreviewForm : Nampula.UI.Form
    {
        private readonly TextBox txtLayout;
        private readonly Nampula.UI.Button cmdPreview;

        public DanfeCustomizadoPreviewForm()
        {
            txtLayout = new TextBox
            {
                Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true,
                Font = new Font(FontFamily.GenericMonospace, 9F),
                Location = new Point(12, 12), Size = new Size(860, 500), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            var cmdOk = new Nampula.UI.Button { Text = "Salvar", Location = new Point(12, 520), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            cmdPreview = new Nampula.UI.Button { Text = "Visualizar", Location = new Point(93, 520), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(174, 520), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, DialogResult = DialogResult.Cancel };
            cmdOk.Click += (s, e) =>
            {
                File = Encoding.UTF8.GetBytes(txtLayout.Text);
                DialogResult = DialogResult.OK;
                Close();
            };
            cmdPreview.Click += (s, e) =>
            {
                try
                {
                    Visualizar(Encoding.UTF8.GetBytes(txtLayout.Text));
                }
                catch (Exception ex)
                {
                    ShowMessageError(ex);
                }
            };
            Controls.AddRange(new Control[] { txtLayout, cmdOk, cmdPreview, cmdCancel });
            CancelButton = cmdCancel;
            ClientSize = new Size(884, 553);
        }

        public byte[] File { get; set; }

        public ParametrosDeImpressao ParametrosDeImpressao { get; set; }

        public string ReportName { get; set; }

        public bool DesignReport()
        {
            Text = "DANFE Customizado - " + ReportName;
            txtLayout.Text = File == null ? string.Empty : Encoding.UTF8.GetString(File);
            return ShowDialog() == DialogResult.OK;
        }

        public void ViewReport()
        {
            Visualizar(File);
        }

        private void Visualizar(byte[] layout)
        {
            if (layout == null || layout.Length == 0)
                throw new Exception("O layout do DANFE está vazio.");
            var arquivo = Path.Combine(Path.GetTempPath(), (ReportName ?? "Danfe") + "_" + Guid.NewGuid().ToString("N") + ".pdf");
            using (var report = new Report())
            using (var stream = new MemoryStream(layout))
            {
                report.Load(stream);
                report.RegisterData(new[] { ParametrosDeImpressao }, "ParametrosDeImpressao");
                report.RegisterData(new[] { ParametrosDeImpressao?.NotaFiscalEletronica }, "NotaFiscalEletronica");
                report.Prepare();
                report.Export(new PDFExport(), arquivo);
            }
            Process.Start(arquivo);
        }
    }
}
