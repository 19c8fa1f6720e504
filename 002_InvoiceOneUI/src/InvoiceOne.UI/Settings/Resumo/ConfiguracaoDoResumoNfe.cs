/*
 * Edits two per-company lists for the NF-e summary: e-mail addresses and process statuses. Both
 * lists are loaded once in the constructor and then changed only in memory. Adding appends a new
 * record. Removing drops a record that was never saved, or marks a saved one as deleted. After
 * each change the grids are rebound to show only rows that are not deleted. Any edit moves the Ok
 * button out of OK mode, so the next Ok press saves both lists and returns to OK mode, and a later
 * press closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.Resumo
{
    public class ConfiguracaoDoResumoNfe : Nampula.UI.Form
    {
        /// <summary>
        /// Holds every loaded or added e-mail record, including ones marked Deleted, so that saving
        /// this list also carries the deletions. The grid shows only a filtered copy.
        /// </summary>
        private List<EmailDoResumo> _emails;
        private List<StatusDoResumo> _status;

        /// <summary>
        /// The logged-in company. Its CompanyId is used to filter what is loaded and is stamped on
        /// each new record.
        /// </summary>
        private readonly SettingCompany _empresa;

        private System.ComponentModel.IContainer components = null;
        private Nampula.UI.DataGrid grdStatus;
        private DevExpress.XtraGrid.Views.Grid.GridView viewStatus;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private System.Windows.Forms.Panel panel1;
        private Nampula.UI.SpliContainer spliContainer1;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button removerBtn;
        private Nampula.UI.Button novoBtn;
        private Nampula.UI.DataGrid grdEmail;
        private DevExpress.XtraGrid.Views.Grid.GridView viewEmail;
        private System.Windows.Forms.Panel panel2;
        private Nampula.UI.Button removerStatusBtn;
        private Nampula.UI.Button novoStatusBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        public ConfiguracaoDoResumoNfe(SettingCompany empresaLogada)
        {
            InitializeComponent();
            // Starting in OK mode means that pressing Ok before any edit just closes the dialog
            // without saving.
            UpdateFormMode(cmdOk, BoFormMode.fm_OK_MODE);
            _empresa = empresaLogada;
            // Only records whose CompanyId matches the logged-in company are loaded into the
            // working lists.
            _emails = DBInvOne.GetAll<EmailDoResumo>(new KeyValuePair<string, object>(EmailDoResumo.FieldsName.CompanyId, empresaLogada.CompanyId)).ToList();
            _status = DBInvOne.GetAll<StatusDoResumo>(new KeyValuePair<string, object>(StatusDoResumo.FieldsName.CompanyId, empresaLogada.CompanyId)).ToList();
            FormatarControles();
            ListarEmail();
            ListarStatus();
        }

        private void ListarStatus()
        {
            grdStatus.DataSource = null;
            // The filtered list is a new list that holds the same record objects as _status. Grid
            // cell edits therefore change the records that get saved, while removing an item from
            // the grid's list does not touch _status. The DataSource is cleared first so the old
            // list is unbound before the new one is bound.
            grdStatus.DataSource = _status.Where(c => c.StateRecord != eState.Deleted).ToList();
            viewStatus.BestFitColumns();
        }

        private void ListarEmail()
        {
            grdEmail.DataSource = null;
            grdEmail.DataSource = _emails.Where(c => c.StateRecord != eState.Deleted).ToList();
            viewEmail.BestFitColumns();
        }

        private void FormatarControles()
        {
            FormatarGridEmail();
            FormatarGridStatus();
        }

        private void FormatarGridEmail()
        {
            // Builds the columns from EmailDoResumo, then hides the Id and CompanyId key columns.
            viewEmail.FormatGrid<EmailDoResumo>(new DBInvOne());
            viewEmail.SetVisible(new List<string>
            {
                EmailDoResumo.FieldsName.Id,
                EmailDoResumo.FieldsName.CompanyId,
            }, false);
            viewEmail.SetColors();
            viewEmail.BestFitColumns();
        }

        private void FormatarGridStatus()
        {
            viewStatus.FormatGrid<StatusDoResumo>(new DBInvOne());
            viewStatus.SetVisible(new List<string>
            {
                StatusDoResumo.FieldsName.Id,
                StatusDoResumo.FieldsName.CompanyId,
            }, false);
            // Makes the DestacarNfe column editable. Edits to it are picked up by
            // viewStatus_CellValueChanged, which marks the row as modified.
            viewStatus.SetEditable(new List<string>
            {
                StatusDoResumo.FieldsName.DestacarNfe,
            }, true);
            viewStatus.SetColors();
            viewStatus.BestFitColumns();
            // Row checkboxes are shown, but the remove handler acts only on the focused row.
            viewStatus.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
        }

        /// <summary>
        /// Ok has two roles that depend on FormMode. In OK mode it closes the dialog with OK. In
        /// any other mode it saves e-mails and then statuses and goes back to OK mode, leaving the
        /// dialog open. If either save throws, the mode is not reset and the error is shown.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_OK_MODE)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    DBInvOne.Save(_emails);
                    DBInvOne.Save(_status);
                    UpdateFormMode(cmdOk, BoFormMode.fm_OK_MODE);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void novoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The address entered in InfoEmailForm is read before the dialog is disposed.
                // Cancelling that dialog leaves both the list and the form mode unchanged.
                var email = string.Empty;

                using (var frm = new InfoEmailForm())
                {
                    if (frm.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    email = frm.Email;
                }


                // An empty address raises an error shown through ShowMessageError. No check is
                // made for an address that is already in the list.
                if (string.IsNullOrEmpty(email))
                {
                    throw new Exception("E-mail não informado!");
                }

                var emailResumoNfe = DBInvOne.CreateObject<EmailDoResumo>();
                emailResumoNfe.CompanyId = _empresa.CompanyId;
                emailResumoNfe.Email = email;

                _emails.Add(emailResumoNfe);
                // Switching out of OK mode makes the next Ok press save the new record.
                UpdateFormMode(cmdOk, BoFormMode.fm_FIND_MODE);
                ListarEmail();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void removerBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Two guards apply: no valid focused row (for example an empty grid), or a focused
                // row that is not an EmailDoResumo. Each one shows the same message.
                if (!viewEmail.IsValidRowHandle(viewEmail.FocusedRowHandle))
                {
                    throw new Exception("Não há linha selecionada");
                }

                var row = viewEmail.GetFocusedRow() as EmailDoResumo;

                if (row == null)
                {
                    throw new Exception("Não há linha selecionada");
                }

                if (!this.ConfirmQuertion("Deseja remover o e-mail selecionado?"))
                {
                    return;
                }

                // A New record was never stored, so it is simply dropped. A stored record is
                // marked Deleted so that Save can remove it, and ListarEmail then hides it.
                if (row.StateRecord == eState.New)
                {
                    _emails.Remove(row);
                }
                else
                {
                    row.StateRecord = eState.Deleted;
                }
                UpdateFormMode(cmdOk, BoFormMode.fm_FIND_MODE);
                ListarEmail();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void novoStatusBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Only statuses not yet configured for the company are offered, so the picker
                // cannot add an active duplicate.
                List<ProcessStatus> statusNotIn = ObterStatus();

                using (var form = new ListaDeStatusNfeForm(statusNotIn))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    statusNotIn = form.Status;
                }

                // Confirming the picker with nothing chosen raises an error, and no records are
                // added.
                if (!statusNotIn.Any())
                {
                    throw new Exception("Nenhum status informado!");
                }

                foreach (var i in statusNotIn)
                {
                    var statuDoResumo = DBInvOne.CreateObject<StatusDoResumo>();
                    statuDoResumo.CompanyId = _empresa.CompanyId;
                    // ProcessStatus.ID is converted with To<int> to match StatusDoResumo.StatusId,
                    // the same conversion that ObterStatus uses when it compares them.
                    statuDoResumo.StatusId = i.ID.To<int>();
                    statuDoResumo.Descricao = i.Description;
                    _status.Add(statuDoResumo);
                }
                UpdateFormMode(cmdOk, BoFormMode.fm_FIND_MODE);
                ListarStatus();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }

        }

        private void removerStatusBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (!viewStatus.IsValidRowHandle(viewStatus.FocusedRowHandle))
                {
                    throw new Exception("Não há linha selecionada");
                }

                var row = viewStatus.GetFocusedRow() as StatusDoResumo;

                if (row == null)
                {
                    throw new Exception("Não há linha selecionada");
                }

                if (!this.ConfirmQuertion("Deseja remover o status selecionado?"))
                {
                    return;
                }

                // Same rule as for e-mails: a New record is removed from the list, and any other
                // record is marked Deleted so it is removed on save.
                if (row.StateRecord == eState.New)
                {
                    _status.Remove(row);
                }
                else
                {
                    row.StateRecord = eState.Deleted;
                }
                UpdateFormMode(cmdOk, BoFormMode.fm_FIND_MODE);
                ListarStatus();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Example: the statuses have IDs 1, 2 and 3, _status holds 2 as active and 3 as Deleted.
        /// The result is 1 and 3. A status marked Deleted can be offered again and added as a new
        /// record alongside the deleted one.
        /// </summary>
        private List<ProcessStatus> ObterStatus()
        {
            var status = DBInvOne.GetAll<ProcessStatus>().ToList();
            var statusIds = _status.Where(d => d.StateRecord != eState.Deleted).Select(c => c.StatusId).ToList();
            return status.Where(c => !statusIds.Contains(c.ID.To<int>())).ToList();
        }

        private void viewStatus_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                // The filter matches on the column's Name string, so if that column is renamed,
                // edits to it stop marking rows as modified.
                if (e.Column.Name != "colDestacarNfe") return;

                // The row is taken from the focused row handle rather than e.RowHandle, which
                // assumes that the edited cell belongs to the focused row.
                if (!viewStatus.IsValidRowHandle(viewStatus.FocusedRowHandle))
                {
                    throw new Exception("Não há linha selecionada");
                }

                var row = viewStatus.GetFocusedRow() as StatusDoResumo;

                // Unlike the remove handlers, this one returns quietly when the row is not a
                // StatusDoResumo.
                if (row == null)
                {
                    return;
                }

                // Without this call the record would keep its loaded state, and the DestacarNfe
                // change might not be written on save.
                row.SetModifyState();
                UpdateFormMode(cmdOk, BoFormMode.fm_FIND_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a vertical splitter with the e-mail grid and its buttons on top and the status
        /// grid and its buttons below. It also wires the click handlers and the status grid's
        /// CellValueChanged event.
        /// </summary>
        private void InitializeComponent()
        {
            this.grdStatus = new Nampula.UI.DataGrid();
            this.viewStatus = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.removerBtn = new Nampula.UI.Button();
            this.novoBtn = new Nampula.UI.Button();
            this.spliContainer1 = new Nampula.UI.SpliContainer();
            this.grdEmail = new Nampula.UI.DataGrid();
            this.viewEmail = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.removerStatusBtn = new Nampula.UI.Button();
            this.novoStatusBtn = new Nampula.UI.Button();
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grdStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).BeginInit();
            this.spliContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdEmail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEmail)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grdStatus
            // 
            this.grdStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdStatus.DontSavePosition = false;
            this.grdStatus.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdStatus.Location = new System.Drawing.Point(0, 25);
            this.grdStatus.MainView = this.viewStatus;
            this.grdStatus.Name = "grdStatus";
            this.grdStatus.Size = new System.Drawing.Size(548, 119);
            this.grdStatus.TabIndex = 1;
            this.grdStatus.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewStatus,
            this.gridView1});
            // 
            // viewStatus
            // 
            this.viewStatus.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewStatus.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewStatus.Appearance.FocusedCell.Options.UseBackColor = true;
            this.viewStatus.Appearance.FocusedCell.Options.UseForeColor = true;
            this.viewStatus.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewStatus.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewStatus.Appearance.FocusedRow.Options.UseBackColor = true;
            this.viewStatus.Appearance.FocusedRow.Options.UseForeColor = true;
            this.viewStatus.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewStatus.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewStatus.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.viewStatus.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.viewStatus.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewStatus.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewStatus.Appearance.SelectedRow.Options.UseBackColor = true;
            this.viewStatus.Appearance.SelectedRow.Options.UseForeColor = true;
            this.viewStatus.GridControl = this.grdStatus;
            this.viewStatus.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewStatus.Name = "viewStatus";
            this.viewStatus.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewStatus.OptionsView.AutoCalcPreviewLineCount = true;
            this.viewStatus.OptionsView.ColumnAutoWidth = false;
            this.viewStatus.OptionsView.ShowDetailButtons = false;
            this.viewStatus.OptionsView.ShowGroupPanel = false;
            this.viewStatus.OptionsView.ShowPreview = true;
            this.viewStatus.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewStatus_CellValueChanged);
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.grdStatus;
            this.gridView1.Name = "gridView1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.removerBtn);
            this.panel1.Controls.Add(this.novoBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 87);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(548, 29);
            this.panel1.TabIndex = 2;
            // 
            // removerBtn
            // 
            this.removerBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerBtn.Location = new System.Drawing.Point(470, 3);
            this.removerBtn.Name = "removerBtn";
            this.removerBtn.Size = new System.Drawing.Size(75, 21);
            this.removerBtn.TabIndex = 7;
            this.removerBtn.Text = "Remover";
            this.removerBtn.Click += new System.EventHandler(this.removerBtn_Click);
            // 
            // novoBtn
            // 
            this.novoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novoBtn.Location = new System.Drawing.Point(389, 3);
            this.novoBtn.Name = "novoBtn";
            this.novoBtn.Size = new System.Drawing.Size(75, 21);
            this.novoBtn.TabIndex = 6;
            this.novoBtn.Text = "Novo";
            this.novoBtn.Click += new System.EventHandler(this.novoBtn_Click);
            // 
            // spliContainer1
            // 
            this.spliContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer1.Horizontal = false;
            this.spliContainer1.Location = new System.Drawing.Point(12, 26);
            this.spliContainer1.Name = "spliContainer1";
            this.spliContainer1.Panel1.Controls.Add(this.grdEmail);
            this.spliContainer1.Panel1.Controls.Add(this.panel1);
            this.spliContainer1.Panel1.Text = "Panel1";
            this.spliContainer1.Panel2.Controls.Add(this.label2);
            this.spliContainer1.Panel2.Controls.Add(this.panel2);
            this.spliContainer1.Panel2.Controls.Add(this.grdStatus);
            this.spliContainer1.Panel2.Text = "Panel2";
            this.spliContainer1.Size = new System.Drawing.Size(548, 298);
            this.spliContainer1.SplitterPosition = 116;
            this.spliContainer1.TabIndex = 1;
            this.spliContainer1.Text = "spliContainer1";
            // 
            // grdEmail
            // 
            this.grdEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdEmail.DontSavePosition = false;
            this.grdEmail.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdEmail.Location = new System.Drawing.Point(0, 0);
            this.grdEmail.MainView = this.viewEmail;
            this.grdEmail.Name = "grdEmail";
            this.grdEmail.Size = new System.Drawing.Size(548, 87);
            this.grdEmail.TabIndex = 7;
            this.grdEmail.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewEmail});
            // 
            // viewEmail
            // 
            this.viewEmail.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEmail.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewEmail.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEmail.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewEmail.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEmail.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewEmail.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEmail.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewEmail.GridControl = this.grdEmail;
            this.viewEmail.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewEmail.Name = "viewEmail";
            this.viewEmail.OptionsCustomization.AllowFilter = false;
            this.viewEmail.OptionsCustomization.AllowGroup = false;
            this.viewEmail.OptionsCustomization.AllowSort = false;
            this.viewEmail.OptionsView.ShowDetailButtons = false;
            this.viewEmail.OptionsView.ShowGroupPanel = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.removerStatusBtn);
            this.panel2.Controls.Add(this.novoStatusBtn);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 147);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(548, 29);
            this.panel2.TabIndex = 3;
            // 
            // removerStatusBtn
            // 
            this.removerStatusBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerStatusBtn.Location = new System.Drawing.Point(470, 3);
            this.removerStatusBtn.Name = "removerStatusBtn";
            this.removerStatusBtn.Size = new System.Drawing.Size(75, 21);
            this.removerStatusBtn.TabIndex = 7;
            this.removerStatusBtn.Text = "Remover";
            this.removerStatusBtn.Click += new System.EventHandler(this.removerStatusBtn_Click);
            // 
            // novoStatusBtn
            // 
            this.novoStatusBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novoStatusBtn.Location = new System.Drawing.Point(389, 3);
            this.novoStatusBtn.Name = "novoStatusBtn";
            this.novoStatusBtn.Size = new System.Drawing.Size(75, 21);
            this.novoStatusBtn.TabIndex = 6;
            this.novoStatusBtn.Text = "Novo";
            this.novoStatusBtn.Click += new System.EventHandler(this.novoStatusBtn_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(93, 330);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 21);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(12, 330);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 21);
            this.cmdOk.TabIndex = 4;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 14);
            this.label1.TabIndex = 6;
            this.label1.Text = "Configuração Emails";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(-4, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 14);
            this.label2.TabIndex = 7;
            this.label2.Text = "Configuração Status";
            // 
            // ConfiguracaoDoResumoNfe
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 363);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.spliContainer1);
            this.Name = "ConfiguracaoDoResumoNfe";
            this.Text = "Configurações de Resumo NF-e";
            ((System.ComponentModel.ISupportInitialize)(this.grdStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).EndInit();
            this.spliContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdEmail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEmail)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
