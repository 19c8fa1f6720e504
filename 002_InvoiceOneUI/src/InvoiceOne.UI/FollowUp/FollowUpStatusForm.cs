using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.FollowUp
{
    /// <summary>Pede o novo status dos processos de NF-e selecionados (ou eventos, ou inutilizações).</summary>
    public class FollowUpStatusForm : Nampula.UI.Form
    {
        private Nampula.UI.StaticText lblStatus;
        private Nampula.UI.ComboBox cboStatus;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button cmdCancel;

        public FollowUpStatusForm()
        {
            InitializeComponent();
            cboStatus.FillValues<ProcessStatus, ProcessStatusEnum>(new DBInvOne(), ProcessStatusEnum.None);
        }

        public FollowUpStatusForm(List<KeyValuePair<object, string>> status, ProcessStatusEnum currentStatus)
        {
            InitializeComponent();
            foreach (var item in status)
                cboStatus.ValidValues.Add(item.Key, item.Value);
            cboStatus.Select((int)currentStatus);
        }

        public ProcessStatusEnum NfeStatus { get; private set; }

        private void InitializeComponent()
        {
            lblStatus = new Nampula.UI.StaticText { Text = "Novo Status", Location = new Point(12, 15), Size = new Size(80, 14) };
            cboStatus = new Nampula.UI.ComboBox { Location = new Point(96, 12), Size = new Size(260, 20) };
            lblStatus.LinkedTo = cboStatus;
            cmdOk = new Nampula.UI.Button { Text = "OK", Location = new Point(12, 48), Size = new Size(75, 23) };
            cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(93, 48), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            cmdOk.Click += CmdOkClick;
            ClientSize = new Size(368, 83);
            Controls.AddRange(new Control[] { lblStatus, cboStatus, cmdOk, cmdCancel });
            AcceptButton = cmdOk;
            CancelButton = cmdCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Alterar Status";
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                if (cboStatus.Selected == null)
                    throw new Exception("Selecione o status.");
                NfeStatus = (ProcessStatusEnum)cboStatus.Selected.Value.To<int>();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
