using System.Drawing;
using System.Windows.Forms;

namespace InvoiceOne.UI.Settings
{
    /// <summary>Edita o HTML de um modelo de e-mail, a partir do informado; html é o texto confirmado.</summary>
    public class HtmlEmailForm : Nampula.UI.Form
    {
        public string html;

        public HtmlEmailForm(string htmlInicial)
        {
            html = htmlInicial;
            var texto = new TextBox
            {
                Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true, Text = htmlInicial,
                Font = new Font(FontFamily.GenericMonospace, 9F),
                Location = new Point(12, 12), Size = new Size(760, 480), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            var cmdOk = new Nampula.UI.Button { Text = "OK", Location = new Point(12, 500), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(93, 500), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, DialogResult = DialogResult.Cancel };
            cmdOk.Click += (s, e) =>
            {
                html = texto.Text;
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.AddRange(new Control[] { texto, cmdOk, cmdCancel });
            CancelButton = cmdCancel;
            ClientSize = new Size(784, 533);
            Text = "HTML do E-mail";
        }
    }
}
