using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace InvoiceOne.UI.FollowUp
{
    /// <summary>Escolhe os estados (UF) pelos quais o Follow-Up filtra; Ufs é a lista deles separada por vírgulas.</summary>
    public class SelecaoDeUfForm : Nampula.UI.Form
    {
        private static readonly string[] s_ufs =
        {
            "AC", "AL", "AM", "AP", "BA", "CE", "DF", "ES", "GO", "MA", "MG", "MS", "MT", "PA",
            "PB", "PE", "PI", "PR", "RJ", "RN", "RO", "RR", "RS", "SC", "SE", "SP", "TO", "EX"
        };

        private CheckedListBox lstUfs;
        private Nampula.UI.CheckBox chkTodas;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button cmdCancel;

        public SelecaoDeUfForm()
        {
            InitializeComponent();
        }

        public string Ufs { get; private set; }

        private void InitializeComponent()
        {
            chkTodas = new Nampula.UI.CheckBox { Text = "Todas", Location = new Point(12, 8), Size = new Size(120, 18) };
            lstUfs = new CheckedListBox { Location = new Point(12, 30), Size = new Size(200, 260), CheckOnClick = true, MultiColumn = true, ColumnWidth = 60 };
            lstUfs.Items.AddRange(s_ufs.Cast<object>().ToArray());
            chkTodas.CheckedChanged += (s, e) =>
            {
                for (var i = 0; i < lstUfs.Items.Count; i++)
                    lstUfs.SetItemChecked(i, chkTodas.Checked);
            };
            cmdOk = new Nampula.UI.Button { Text = "OK", Location = new Point(12, 298), Size = new Size(75, 23) };
            cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(93, 298), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            cmdOk.Click += CmdOkClick;
            ClientSize = new Size(224, 331);
            Controls.AddRange(new Control[] { chkTodas, lstUfs, cmdOk, cmdCancel });
            AcceptButton = cmdOk;
            CancelButton = cmdCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Seleção de UF";
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            Ufs = string.Join(",", lstUfs.CheckedItems.Cast<string>());
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
