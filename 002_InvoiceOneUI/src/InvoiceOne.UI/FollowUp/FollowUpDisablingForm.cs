/*
 * Edits a single NF-e numbering disablement held in a DisablingProcess passed in by the caller.
 * The constructor fills the company combo from every SettingCompany row. In add mode it then
 * prepares a blank entry with the current year and the first company. In any other mode it loads
 * the record's fields and locks the company, and when the caller flags the record as already
 * disabled it disables every editor and switches to OK mode. Clicking OK outside OK mode copies
 * the fields back onto the same object, adds or updates it under one ConnTrans, and closes the
 * form with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using Button = Nampula.UI.Button;
using ComboBox = Nampula.UI.ComboBox;

namespace InvoiceOne.UI.FollowUp
{
    /// <summary>
    /// Uma inutilização de numeração de NF-e: incluída aqui com status "Enviar Inutilização" para o serviço
    /// enviar, ou editada enquanto ainda não inutilizada (depois, só leitura).
    /// </summary>
    public class FollowUpDisablingForm : Nampula.UI.Form
    {
        private readonly DisablingProcess _disabling;
        private readonly bool _disabled;
        private ComboBox cboCompany;
        private EditText txtModel;
        private EditText txtYear;
        private EditText txtSerie;
        private EditText txtFrom;
        private EditText txtTo;
        private EditMemo txtReason;
        private Button cmdOk;
        private Button cmdCancel;

        public FollowUpDisablingForm(DisablingProcess disabling, BoFormMode mode, bool disabled)
        {
            _disabling = disabling;
            _disabled = disabled;
            InitializeComponent();
            foreach (var setting in DBInvOne.GetAll<SettingCompany>())
                cboCompany.ValidValues.Add(setting.CompanyId, setting.CompanyId + " - " + setting.CompanyName);
            // Every mode other than add is treated as update, so the OK button starts in one of
            // these two modes and only the disabled case below moves it to OK mode.
            UpdateFormMode(cmdOk, mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE);
            if (mode == BoFormMode.fm_ADD_MODE)
            {
                txtYear.EditValue = DateTime.Today.Year;
                // With no company settings nothing is selected, and Save then stores company 0.
                if (cboCompany.ValidValues.Count > 0)
                    cboCompany.Select(cboCompany.ValidValues[0].Value);
                return;
            }
            cboCompany.Select(disabling.CompanyId);
            txtModel.EditValue = disabling.ModelId;
            txtYear.EditValue = disabling.Year;
            txtSerie.EditValue = disabling.SerieStr;
            txtFrom.EditValue = disabling.SerialFrom;
            txtTo.EditValue = disabling.SerialTo;
            txtReason.EditValue = disabling.Reason;
            // The company is fixed once the record exists; only the remaining fields can be
            // changed.
            cboCompany.Enabled = false;
            if (_disabled)
            {
                // Only DevExpress editors are disabled, so the buttons stay usable and OK can
                // still close the read-only form.
                foreach (Control control in Controls)
                    if (control is DevExpress.XtraEditors.BaseEdit)
                        control.Enabled = false;
                UpdateFormMode(cmdOk, BoFormMode.fm_OK_MODE);
            }
        }

        private void InitializeComponent()
        {
            cboCompany = new ComboBox();
            txtModel = new EditText { DataType = BoDataType.dt_SHORT_NUMBER };
            txtYear = new EditText { DataType = BoDataType.dt_SHORT_NUMBER };
            txtSerie = new EditText();
            txtFrom = new EditText { DataType = BoDataType.dt_LONG_NUMBER };
            txtTo = new EditText { DataType = BoDataType.dt_LONG_NUMBER };
            txtReason = new EditMemo();
            var campos = new Control[] { cboCompany, txtModel, txtYear, txtSerie, txtFrom, txtTo, txtReason };
            var rotulos = new[] { "Empresa", "Modelo (Seq. Code)", "Ano", "Série", "Número De", "Número Até", "Justificativa" };
            for (var i = 0; i < campos.Length; i++)
            {
                var y = 12 + i * 26;
                campos[i].Location = new Point(130, y);
                campos[i].Size = new Size(i == 0 ? 300 : 120, 20);
                Controls.Add(new StaticText { Text = rotulos[i], Location = new Point(12, y + 3), Size = new Size(115, 14), LinkedTo = campos[i] });
                Controls.Add(campos[i]);
            }
            txtReason.Size = new Size(300, 60);
            cmdOk = new Button { Location = new Point(12, 240), Size = new Size(75, 23) };
            cmdCancel = new Button { Text = "Cancelar", Location = new Point(93, 240), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            cmdOk.Click += CmdOkClick;
            Controls.Add(cmdOk);
            Controls.Add(cmdCancel);
            CancelButton = cmdCancel;
            ClientSize = new Size(444, 275);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Text = "Inutilização de Numeração";
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                // In OK mode nothing is written; the click only closes the form with OK.
                if (FormMode != BoFormMode.fm_OK_MODE)
                    Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // On failure the form stays open with the typed values, so the user can correct
                // them and press OK again.
                ShowMessageError(ex);
            }
        }

        private void Save()
        {
            // o que foi digitado vai para a inutilização; ela mesma (Validar, ao incluir e ao alterar) recusa o que não serve
            _disabling.CompanyId = cboCompany.Selected?.Value.To<int>() ?? 0;
            _disabling.ModelId = txtModel.EditValue.To<int>();
            _disabling.Year = txtYear.EditValue.To<int>();
            _disabling.SerieStr = txtSerie.Text.Trim();
            _disabling.SerialFrom = txtFrom.EditValue.To<int>();
            _disabling.SerialTo = txtTo.EditValue.To<int>();
            _disabling.Reason = txtReason.Text;
            _disabling.UserName = Program.GetUserName();

            // Commit is reached only after Add and UpdateStatus, or Update, return without
            // throwing.
            using (var transaction = new ConnTrans())
            {
                if (FormMode == BoFormMode.fm_ADD_MODE)
                {
                    // The status is set on the object before Add. UpdateStatus is then called with
                    // that same status and the manual-inclusion text.
                    _disabling.StatusEnum = ProcessStatusEnum.SendDisabling;
                    _disabling.Add();
                    _disabling.UpdateStatus(ProcessStatusEnum.SendDisabling, "Inutilização incluída manualmente");
                }
                else
                {
                    _disabling.Update();
                }
                transaction.Commit();
            }
        }
    }
}
