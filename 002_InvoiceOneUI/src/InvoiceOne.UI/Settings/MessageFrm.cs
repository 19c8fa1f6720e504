using System.Drawing;
using System.Windows.Forms;

namespace InvoiceOne.UI.Settings
{
    /// <summary>Mostra um texto informativo longo.</summary>
    public class MessageFrm : Nampula.UI.Form
    {
        public MessageFrm(string mensagem)
        {
            var texto = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = mensagem,
                Location = new Point(12, 12), Size = new Size(460, 200), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            var cmdOk = new Nampula.UI.Button { Text = "OK", Location = new Point(12, 220), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            cmdOk.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { texto, cmdOk });
            ClientSize = new Size(484, 255);
            Text = "Informação";
        }
    }
}
