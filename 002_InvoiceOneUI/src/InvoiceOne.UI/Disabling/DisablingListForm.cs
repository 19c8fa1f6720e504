/*
 * Lists manual number-disabling processes for fiscal documents and lets the user filter, create,
 * edit, change the status of, retransmit and export them as XML. On construction the form checks
 * permission, formats both grids, wires a company picker and loads the list using the filter
 * fields. Focusing a row in the upper grid loads that process's history into the lower grid and
 * turns the retransmit button on or off. Retransmission runs on a BackgroundWorker. Its DoWork
 * reads the selection on the UI thread and hands the ids to the disabling service, and its
 * completion handler reloads the list and reports the outcome.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using InvoiceOne.UI.FollowUp;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;

namespace InvoiceOne.UI.Disabling
{
    /// <summary>
    /// Screen that filters, lists and acts on disabling processes. The upper grid holds the
    /// processes and the lower grid holds the history of the focused one.
    /// </summary>
    public class DisablingListForm : Nampula.UI.Form
    {
        /// <summary>
        /// Progress window created on each retransmission request for the shared worker, and
        /// dropped again in the worker's completion handler.
        /// </summary>
        private StatusDoProgressoForm _formularioStatusDoProgresso;
        /// <summary>
        /// Disabling service bound to sendDisablingWorker. DoWork passes it the selected process
        /// ids.
        /// </summary>
        private readonly ServicoDeInutilizacaoManualDaNfe _controleDeInutilizacao;

        private System.ComponentModel.IContainer components;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.DataGrid grdDis;
        private DevExpress.XtraGrid.Views.Grid.GridView viewDis;
        private Nampula.UI.Button cmdNew;
        private Nampula.UI.Button cmdEdit;
        private Nampula.UI.SpliContainer splitDis;
        private Nampula.UI.DataGrid grdHist;
        private DevExpress.XtraGrid.Views.Grid.GridView ViewHist;
        private Nampula.UI.Button cmdList;
        private Nampula.UI.StaticText lblCompany;
        private Nampula.UI.StaticText lblStatus;
        private Nampula.UI.StaticText lblYear;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.ComboBox cboStatus;
        private Nampula.UI.EditText txtYear;
        private Nampula.UI.Button cmdClearFilter;
        private Nampula.UI.Button cmdClearList;
        private System.Windows.Forms.Panel panel1;
        private Nampula.UI.Button changeStatusButton;
        /// <summary>
        /// Worker shared by both retransmit entry points. Starting it again while it is still busy
        /// is not guarded here.
        /// </summary>
        private System.ComponentModel.BackgroundWorker sendDisablingWorker;
        private Nampula.UI.Button retransmitButton;
        private Nampula.UI.Button viewXmlButton;

        #region Construtor
        /// <summary>
        /// The permission check runs before any control is built. The service is created only after
        /// InitializeComponent, because sendDisablingWorker does not exist before then.
        /// </summary>
        public DisablingListForm()
        {
            Permission.HasPermission(PermissoesNfe.Disabling, PermissionType.ReadAndWrite, true);
            InitializeComponent();
            InitializeForm();
            _controleDeInutilizacao = new ServicoDeInutilizacaoManualDaNfe(sendDisablingWorker);
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Order matters: the status combo is filled inside FormatControls, and
        /// FillDisablingProcess reads its selected value through GetParams.
        /// </summary>
        private void InitializeForm()
        {
            FormatControls();
            FormatCompany();
            FillDisablingProcess();
        }

        private void FormatControls()
        {
            FormatDisabling();
            FormatHist();
        }

        /// <summary>
        /// Lookup parameters make the company, model and status id columns show descriptions.
        /// Sequence names come from the company database, while the others come from the InvoiceOne
        /// database. Id, Reason and UserName are hidden but stay in the bound table, where the
        /// handlers read Id.
        /// </summary>
        private void FormatDisabling()
        {
            var objDBInvOne = new DBInvOne();
            var parCompany = GridViewExtension.CreateFormatGridParam<SettingCompany>(objDBInvOne, DisablingProcess.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName);
            var parSequence = GridViewExtension.CreateFormatGridParam<NotaFiscalSequence>(Program.GetCompanyDb(), DisablingProcess.FieldsName.ModelId, NotaFiscalSequence.FieldsName.SeqCode, NotaFiscalSequence.FieldsName.SeqName);
            var parStatus = GridViewExtension.CreateFormatGridParam<ProcessStatus>(objDBInvOne, DisablingProcess.FieldsName.StatusId, ProcessStatus.FieldsName.ID, ProcessStatus.FieldsName.Description);
            
            viewDis.FormatGrid<DisablingProcess>(objDBInvOne, parCompany, parSequence, parStatus);
            viewDis.SetVisible(new List<string> { DisablingProcess.FieldsName.Id, DisablingProcess.FieldsName.Reason, DisablingProcess.FieldsName.UserName }, false);
        }

        /// <summary>
        /// Fills the status filter with None as the default entry and formats the history grid. The
        /// Hist text column is hidden from the column list and shown instead as the preview line
        /// under each row.
        /// </summary>
        private void FormatHist()
        {
            var objDBInvOne = new DBInvOne();
            
            cboStatus.FillValues<ProcessStatus, ProcessStatusEnum>(objDBInvOne, ProcessStatusEnum.None);
            var parStatus = GridViewExtension.CreateFormatGridParam<ProcessStatus>(objDBInvOne, DisablingProcessHist.FieldsName.StatusId, ProcessStatus.FieldsName.ID, ProcessStatus.FieldsName.Description);
            var parEnviroment = GridViewExtension.CreateFormatGridParam<ProcessEnviroment>(objDBInvOne, DisablingProcessHist.FieldsName.EnviromentId, ProcessEnviroment.FieldsName.ID, ProcessEnviroment.FieldsName.Description);
            
            ViewHist.FormatGrid<DisablingProcessHist>(objDBInvOne, parStatus, parEnviroment);
            ViewHist.SetVisible(new List<string> { DisablingProcessHist.FieldsName.Hist }, false);

            ViewHist.PreviewFieldName = DisablingProcessHist.FieldsName.Hist;

            // Both date columns show seconds, so history entries from the same minute can still be
            // told apart.
            ViewHist.Columns[DisablingProcessHist.FieldsName.DateAdd].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            ViewHist.Columns[DisablingProcessHist.FieldsName.DateReturn].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// The new-process form is shown modelessly. Its FormClosed handler reloads the list
        /// however that form is closed.
        /// </summary>
        private void cmdNew_Click(object sender, EventArgs e)
        {
            try
            {
                var disabling = DBInvOne.CreateObject<DisablingProcess>();
                var frmDis = new FollowUpDisablingForm(disabling, BoFormMode.fm_ADD_MODE, false);

                frmDis.FormClosed += (c, e1) => FillDisablingProcess();
                frmDis.Show();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        private void CreateMenu()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("Retransmitir", null, mnuResend_Click);
            menu.Items.Add("Visualizar Xml", null, mnuViewXml_Click);

            grdDis.ContextMenuStrip = menu;
        }

        /// <summary>
        /// Requires the view-XML permission, then asks for a folder. Cancelling the dialog ends the
        /// action without a message. Each selected row is then reloaded by Id and written to that
        /// folder as XML.
        /// </summary>
        public void mnuViewXml_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml, PermissionType.ReadAndWrite, true);
                var values = viewDis.GetSelectedData();

                if (values.IsEmpty())
                    throw new Exception("Não há linhas selecionadas.");

                string dir;

                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    dir = dialog.SelectedPath;
                }

                foreach (var row in values)
                {
                    var disabling = DBInvOne.GetByKey<DisablingProcess>(row.Field<int>(DisablingProcess.FieldsName.Id), "Inutilização");

                    var maper = new DisablingMapper(disabling);

                    maper.CreateXml(dir);
                }      

                ShowSucessfullMessage(@"Operação realizada com sucesso.");
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// Only creates the progress window and starts the worker. Selection checks and
        /// confirmation happen inside DoWork.
        /// </summary>
        public void mnuResend_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpRetransmission, PermissionType.ReadAndWrite, true);
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendDisablingWorker);
                sendDisablingWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// An invalid handle, for example when the grid is empty or has just been cleared, empties
        /// the history grid and returns. The retransmit button stays in whatever state it had
        /// before.
        /// </summary>
        private void viewDis_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                if (!viewDis.IsValidRowHandle(e.FocusedRowHandle))
                {
                    grdHist.DataSource = null;
                    return;
                }

                var row = viewDis.GetDataRow(e.FocusedRowHandle);

                var id = row.Field<int>(DisablingProcess.FieldsName.Id);

                // Retransmit is enabled for every status except Disabled.
                var status = row.Field<int>(DisablingProcess.FieldsName.StatusId).To<ProcessStatusEnum>();

                retransmitButton.Enabled = (status != ProcessStatusEnum.Disabled);

                FillHist(id);
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// Fetches the history table for the given process id. Clearing DataSource before assigning
        /// the new table makes the grid rebind even when it already held a table.
        /// </summary>
        private void FillHist(int id)
        {
            var disabling = DBInvOne.CreateObject<DisablingProcessHist>();

            var table = disabling.GetDocHist(id);

            grdHist.DataSource = null;
            grdHist.DataSource = table;
            ViewHist.BestFitColumns();
        }

        private void cmdList_Click(object sender, EventArgs e)
        {
            try
            {
                FillDisablingProcess();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// Queries with the current filters and rebinds the list. It then calls the focus handler
        /// directly, because rebinding may leave the same row handle focused without raising
        /// FocusedRowChanged. The handler reads only the second argument, the current focused
        /// handle.
        /// </summary>
        private void FillDisablingProcess()
        {
            var par = GetParams().ToArray();

            var table = DBInvOne.GetData<DisablingProcess>(par);

            grdDis.DataSource = null;
            grdDis.DataSource = table;
            viewDis.BestFitColumns();
            
            viewDis_FocusedRowChanged(viewDis, new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(-3300, viewDis.FocusedRowHandle));
        }

        /// <summary>
        /// Each filter is added only when it is set, so empty filters return every process.
        /// Example: company 5, status None and a blank year produce one pair, CompanyId = 5. A
        /// blank year or company converts to 0 and is skipped.
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> GetParams()
        {
            var par = new List<KeyValuePair<string, object>>();
            var companyId = txtCompanyId.EditValue.To<int>();
            var year = txtYear.Text.To<int>();

            if (companyId != 0)
                par.Add(new KeyValuePair<string, object>(DisablingProcess.FieldsName.CompanyId, txtCompanyId.EditValue.To<int>()));

            // Choosing None in the status combo means no status filter.
            if (cboStatus.Selected.Value.To<int>() != ProcessStatusEnum.None.To<int>())
                par.Add(new KeyValuePair<string, object>(DisablingProcess.FieldsName.StatusId, cboStatus.Selected.Value.To<int>()));

            if (year != 0)
                par.Add(new KeyValuePair<string, object>(DisablingProcess.FieldsName.Year, year));

            return par;
        }

        /// <summary>
        /// Links the company id and name fields to a chooser listing SettingCompany rows, showing
        /// only the id and name columns.
        /// </summary>
        private void FormatCompany()
        {
            var settingCompany = DBInvOne.CreateObject<SettingCompany>();
            var query = new TableQuery(settingCompany, false);
            var helper = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, @"Empresas");
            helper.VisbleColumns.Add(SettingCompany.FieldsName.CompanyId);
            helper.VisbleColumns.Add(SettingCompany.FieldsName.CompanyName);
        }

        /// <summary>
        /// Resets the filters to their "everything" values. The status is restored by selecting the
        /// index equal to None's numeric value.
        /// </summary>
        private void ClearFilter()
        {
            txtCompanyId.Text = string.Empty;
            txtCompanyName.Text = string.Empty;
            txtYear.Text = string.Empty;

            cboStatus.Select(ProcessStatusEnum.None.To<int>(), BoSearchKey.psk_Index);
        }

        /// <summary>
        /// Clears both grids without querying. The list is loaded again by cmdList or by a later
        /// reload.
        /// </summary>
        private void ClearList()
        {
            grdDis.DataSource = null;
            grdHist.DataSource = null;
        }

        private void cmdClearFilter_Click(object sender, EventArgs e)
        {
            try
            {
                ClearFilter();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        private void cmdClearList_Click(object sender, EventArgs e)
        {
            try
            {
                ClearList();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// The selection is read, and fails if empty, before the status dialog opens. The
        /// confirmation comes after a status is chosen. Each selected process is then reloaded by
        /// key and updated, with a fixed note marking the change as manual.
        /// </summary>
        private void changeStatusButton_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.DisablingChangeStatus, PermissionType.ReadAndWrite, true);
                var batches = GetBatchesSelecteds();

                var status = ProcessStatusEnum.None;
                using (var form = new FollowUpStatusForm())
                {
                    if (form.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    status = form.NfeStatus;
                }


                if (!Confirm(@"Deseja realmente alterar o status selecionado? "))
                    return;

                foreach (var batch in batches)
                {
                    var inut = DBInvOne.GetByKey<DisablingProcess>(batch);
                    inut.UpdateStatus(status, @"Alteração de Status Manualmente");
                }
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        private bool Confirm(string message)
        {
            return (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
        }

        /// <summary>
        /// Throws when nothing is selected. ToList takes the ids at once, so the grid can change
        /// afterwards without affecting the batch.
        /// </summary>
        private IEnumerable<int> GetBatchesSelecteds()
        {
            var values = viewDis.GetSelectedData();

            if (values.IsEmpty())
                throw new Exception("Não há linhas selecionadas.");

            return values.AsEnumerable().Select(c => c.Field<int>(DisablingProcess.FieldsName.Id)).ToList();
        }

        /// <summary>
        /// Uses the focused row rather than the selection. The edit form gets a flag set when the
        /// process is already Disabled. Only an OK result clears and reloads the list.
        /// </summary>
        private void cmdEdit_Click(object sender, EventArgs e)
        {
            try
            {
                var row = viewDis.GetFocusedDataRow();

                if (row == null)
                    throw new Exception(@"Não há linhas selecionadas.");

                var disabling = DBInvOne.GetByKey<DisablingProcess>(row[DisablingProcess.FieldsName.Id]);

                if (disabling == null)
                    throw new Exception(@"Não há linhas selecionadas.");

                var isDiasbled = (disabling.StatusEnum == ProcessStatusEnum.Disabled);
                using (var frmDis = new FollowUpDisablingForm(disabling, BoFormMode.fm_EDIT_MODE, isDiasbled))
                {
                    if (frmDis.ShowDialog(this) != DialogResult.OK) 
                        return;

                    ClearList();
                    FillDisablingProcess();
                    ShowSucessfullMessage(@"Operação realizada com sucesso.");
                }
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        #endregion

        /// <summary>
        /// Runs on the worker thread. Grid access and the confirmation box are marshalled to the UI
        /// thread through Invoke. An exception thrown inside the delegate reaches this thread and
        /// ends up in RunWorkerCompleted's e.Error.
        /// </summary>
        private void sendDisablingWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            List<int> inutilizacoes = null;

            Invoke((MethodInvoker)delegate
            {
                var values = viewDis.GetSelectedData();

                if (values.IsEmpty())
                    throw new Exception(@"Não há linhas selecionadas.");

                if (MessageBox(@"Deseja realmente retransmitir a(s) intulização(ões) selecionadas? ", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                inutilizacoes = values.AsEnumerable().Select(c => c.Field<int>(DisablingProcess.FieldsName.Id)).ToList();
            });

            // Still null when the user answered No, so no service call is made.
            if (inutilizacoes == null)
                return;

            _controleDeInutilizacao.IniciaInutilizacao(inutilizacoes);
        }

        /// <summary>
        /// Runs after every worker run. The list is reloaded before the outcome is checked, so the
        /// grid shows current statuses even after cancellation or an error. Cancellation is
        /// reported before any error.
        /// </summary>
        private void sendDisablingWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                    _formularioStatusDoProgresso = null;

                ClearList();
                FillDisablingProcess();
                if (e.Cancelled)
                {
                    MessageBox(@"O pedido de retransmissão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                    return;
                }

                ShowSucessfullMessage(@"Processo de retransmissão foi finalizado");
            }
            catch(Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Same start sequence as the context-menu entry: permission check, progress window, then
        /// the worker.
        /// </summary>
        private void retransmitButton_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpRetransmission, PermissionType.ReadAndWrite, true);
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendDisablingWorker);
                sendDisablingWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            { ShowMessageError(ex); }

        }

        /// <summary>
        /// Same flow as mnuViewXml_Click: permission check, non-empty selection, folder choice,
        /// then one XML per selected process. Cancelling the folder dialog returns silently.
        /// </summary>
        private void viewXmlButton_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml, PermissionType.ReadAndWrite, true);
                var values = viewDis.GetSelectedData();

                if (values.IsEmpty())
                    throw new Exception("Não há linhas selecionadas.");

                string dir;

                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    dir = dialog.SelectedPath;
                }

                foreach (var row in values)
                {
                    var disabling = DBInvOne.GetByKey<DisablingProcess>(row.Field<int>(DisablingProcess.FieldsName.Id), "Inutilização");

                    var maper = new DisablingMapper(disabling);

                    maper.CreateXml(dir);
                }

                ShowSucessfullMessage(@"Operação realizada com sucesso.");
            }
            catch (Exception ex)
            { ShowMessageError(ex); }
        }

        /// <summary>
        /// Releases the components container when disposing, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls. The worker is set to report progress and accept
        /// cancellation, which the progress window relies on. DoWork and RunWorkerCompleted are
        /// wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdOk = new Nampula.UI.Button();
            this.grdDis = new Nampula.UI.DataGrid();
            this.viewDis = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmdEdit = new Nampula.UI.Button();
            this.cmdNew = new Nampula.UI.Button();
            this.splitDis = new Nampula.UI.SpliContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.changeStatusButton = new Nampula.UI.Button();
            this.grdHist = new Nampula.UI.DataGrid();
            this.ViewHist = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmdList = new Nampula.UI.Button();
            this.lblCompany = new Nampula.UI.StaticText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.lblStatus = new Nampula.UI.StaticText();
            this.cboStatus = new Nampula.UI.ComboBox();
            this.lblYear = new Nampula.UI.StaticText();
            this.txtYear = new Nampula.UI.EditText();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.cmdClearFilter = new Nampula.UI.Button();
            this.cmdClearList = new Nampula.UI.Button();
            this.sendDisablingWorker = new System.ComponentModel.BackgroundWorker();
            this.retransmitButton = new Nampula.UI.Button();
            this.viewXmlButton = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdDis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitDis)).BeginInit();
            this.splitDis.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdHist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewHist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtYear.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cmdOk.Location = new System.Drawing.Point(7, 405);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 1;
            this.cmdOk.Text = "Fechar";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // grdDis
            // 
            this.grdDis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdDis.DontSavePosition = false;
            this.grdDis.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdDis.Location = new System.Drawing.Point(0, 0);
            this.grdDis.MainView = this.viewDis;
            this.grdDis.Name = "grdDis";
            this.grdDis.Size = new System.Drawing.Size(761, 124);
            this.grdDis.TabIndex = 3;
            this.grdDis.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewDis});
            // 
            // viewDis
            // 
            this.viewDis.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewDis.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewDis.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewDis.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewDis.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewDis.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewDis.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewDis.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewDis.GridControl = this.grdDis;
            this.viewDis.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewDis.Name = "viewDis";
            this.viewDis.OptionsDetail.AllowZoomDetail = false;
            this.viewDis.OptionsDetail.EnableMasterViewMode = false;
            this.viewDis.OptionsDetail.ShowDetailTabs = false;
            this.viewDis.OptionsDetail.SmartDetailExpand = false;
            this.viewDis.OptionsView.AnimationType = DevExpress.XtraGrid.Views.Base.GridAnimationType.AnimateAllContent;
            this.viewDis.OptionsView.ColumnAutoWidth = false;
            this.viewDis.OptionsView.ShowDetailButtons = false;
            this.viewDis.OptionsView.ShowGroupPanel = false;
            this.viewDis.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewDis_FocusedRowChanged);
            // 
            // cmdEdit
            // 
            this.cmdEdit.Location = new System.Drawing.Point(335, 3);
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(75, 23);
            this.cmdEdit.TabIndex = 2;
            this.cmdEdit.Text = "Editar";
            this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
            // 
            // cmdNew
            // 
            this.cmdNew.Location = new System.Drawing.Point(173, 3);
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.Size = new System.Drawing.Size(75, 23);
            this.cmdNew.TabIndex = 2;
            this.cmdNew.Text = "Novo";
            this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
            // 
            // splitDis
            // 
            this.splitDis.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitDis.Horizontal = false;
            this.splitDis.Location = new System.Drawing.Point(8, 87);
            this.splitDis.Name = "splitDis";
            this.splitDis.Panel1.Controls.Add(this.grdDis);
            this.splitDis.Panel1.Controls.Add(this.panel1);
            this.splitDis.Panel1.Text = "Panel1";
            this.splitDis.Panel2.Controls.Add(this.grdHist);
            this.splitDis.Panel2.Text = "Panel2";
            this.splitDis.Size = new System.Drawing.Size(761, 309);
            this.splitDis.SplitterPosition = 153;
            this.splitDis.TabIndex = 4;
            this.splitDis.Text = "spliContainer1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.retransmitButton);
            this.panel1.Controls.Add(this.viewXmlButton);
            this.panel1.Controls.Add(this.changeStatusButton);
            this.panel1.Controls.Add(this.cmdNew);
            this.panel1.Controls.Add(this.cmdEdit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 124);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(761, 29);
            this.panel1.TabIndex = 4;
            // 
            // changeStatusButton
            // 
            this.changeStatusButton.Location = new System.Drawing.Point(254, 3);
            this.changeStatusButton.Name = "changeStatusButton";
            this.changeStatusButton.Size = new System.Drawing.Size(75, 23);
            this.changeStatusButton.TabIndex = 3;
            this.changeStatusButton.Text = "Status";
            this.changeStatusButton.Click += new System.EventHandler(this.changeStatusButton_Click);
            // 
            // grdHist
            // 
            this.grdHist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdHist.DontSavePosition = false;
            this.grdHist.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdHist.Location = new System.Drawing.Point(0, 0);
            this.grdHist.MainView = this.ViewHist;
            this.grdHist.Name = "grdHist";
            this.grdHist.Size = new System.Drawing.Size(761, 150);
            this.grdHist.TabIndex = 2;
            this.grdHist.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ViewHist});
            // 
            // ViewHist
            // 
            this.ViewHist.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.GridControl = this.grdHist;
            this.ViewHist.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.ViewHist.Name = "ViewHist";
            this.ViewHist.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.ViewHist.OptionsView.AutoCalcPreviewLineCount = true;
            this.ViewHist.OptionsView.ColumnAutoWidth = false;
            this.ViewHist.OptionsView.ShowGroupPanel = false;
            this.ViewHist.OptionsView.ShowPreview = true;
            // 
            // cmdList
            // 
            this.cmdList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdList.Location = new System.Drawing.Point(694, 6);
            this.cmdList.Name = "cmdList";
            this.cmdList.Size = new System.Drawing.Size(75, 23);
            this.cmdList.TabIndex = 5;
            this.cmdList.Text = "Listar";
            this.cmdList.Click += new System.EventHandler(this.cmdList_Click);
            // 
            // lblCompany
            // 
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(7, 8);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(88, 17);
            this.lblCompany.TabIndex = 6;
            this.lblCompany.Text = "Empresa";
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.Location = new System.Drawing.Point(95, 8);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyId.Properties.Appearance.Options.UseBackColor = true;
            this.txtCompanyId.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AutoHeight = false;
            this.txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Size = new System.Drawing.Size(75, 17);
            this.txtCompanyId.TabIndex = 10;
            // 
            // lblStatus
            // 
            this.lblStatus.LinkedTo = this.cboStatus;
            this.lblStatus.Location = new System.Drawing.Point(7, 29);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(88, 17);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Status";
            // 
            // cboStatus
            // 
            this.cboStatus.DataSourceInformation = null;
            this.cboStatus.Location = new System.Drawing.Point(95, 29);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboStatus.Properties.Appearance.Options.UseFont = true;
            this.cboStatus.Properties.AutoHeight = false;
            this.cboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cboStatus.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboStatus.Size = new System.Drawing.Size(335, 17);
            this.cboStatus.TabIndex = 22;
            this.cboStatus.ValueAlign = Nampula.UI.eValueAlign.Left;
            // 
            // lblYear
            // 
            this.lblYear.LinkedTo = this.txtYear;
            this.lblYear.Location = new System.Drawing.Point(7, 50);
            this.lblYear.Name = "lblYear";
            this.lblYear.Size = new System.Drawing.Size(88, 17);
            this.lblYear.TabIndex = 8;
            this.lblYear.Text = "Ano";
            // 
            // txtYear
            // 
            this.txtYear.DataSourceInformation = null;
            this.txtYear.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtYear.DecimalPlaces = 0;
            this.txtYear.Location = new System.Drawing.Point(95, 50);
            this.txtYear.Name = "txtYear";
            this.txtYear.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtYear.Properties.Appearance.Options.UseFont = true;
            this.txtYear.Properties.Appearance.Options.UseTextOptions = true;
            this.txtYear.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtYear.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtYear.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtYear.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtYear.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtYear.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtYear.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtYear.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtYear.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtYear.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtYear.Properties.AutoHeight = false;
            this.txtYear.Properties.DisplayFormat.FormatString = "f0";
            this.txtYear.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtYear.Properties.EditFormat.FormatString = "f0";
            this.txtYear.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtYear.Properties.Mask.EditMask = "f0";
            this.txtYear.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtYear.Properties.MaxLength = 4;
            this.txtYear.Size = new System.Drawing.Size(75, 17);
            this.txtYear.TabIndex = 23;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(176, 8);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyName.Properties.Appearance.Options.UseBackColor = true;
            this.txtCompanyName.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AutoHeight = false;
            this.txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Size = new System.Drawing.Size(254, 17);
            this.txtCompanyName.TabIndex = 9;
            // 
            // cmdClearFilter
            // 
            this.cmdClearFilter.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdClearFilter.Location = new System.Drawing.Point(694, 32);
            this.cmdClearFilter.Name = "cmdClearFilter";
            this.cmdClearFilter.Size = new System.Drawing.Size(75, 23);
            this.cmdClearFilter.TabIndex = 24;
            this.cmdClearFilter.Text = "Limpar Filtros";
            this.cmdClearFilter.Click += new System.EventHandler(this.cmdClearFilter_Click);
            // 
            // cmdClearList
            // 
            this.cmdClearList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdClearList.Location = new System.Drawing.Point(694, 58);
            this.cmdClearList.Name = "cmdClearList";
            this.cmdClearList.Size = new System.Drawing.Size(75, 23);
            this.cmdClearList.TabIndex = 25;
            this.cmdClearList.Text = "Limpar Lista";
            this.cmdClearList.Click += new System.EventHandler(this.cmdClearList_Click);
            // 
            // sendDisablingWorker
            // 
            this.sendDisablingWorker.WorkerReportsProgress = true;
            this.sendDisablingWorker.WorkerSupportsCancellation = true;
            this.sendDisablingWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sendDisablingWorker_DoWork);
            this.sendDisablingWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sendDisablingWorker_RunWorkerCompleted);
            // 
            // retransmitButton
            // 
            this.retransmitButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.retransmitButton.Location = new System.Drawing.Point(1, 4);
            this.retransmitButton.Name = "retransmitButton";
            this.retransmitButton.Size = new System.Drawing.Size(75, 21);
            this.retransmitButton.TabIndex = 29;
            this.retransmitButton.Text = "(Re)transmitir";
            this.retransmitButton.Click += new System.EventHandler(this.retransmitButton_Click);
            // 
            // viewXmlButton
            // 
            this.viewXmlButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.viewXmlButton.Location = new System.Drawing.Point(82, 4);
            this.viewXmlButton.Name = "viewXmlButton";
            this.viewXmlButton.Size = new System.Drawing.Size(85, 21);
            this.viewXmlButton.TabIndex = 28;
            this.viewXmlButton.Text = "Visualizar XML";
            this.viewXmlButton.Click += new System.EventHandler(this.viewXmlButton_Click);
            // 
            // DisablingListForm
            // 
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(778, 440);
            this.Controls.Add(this.cmdClearList);
            this.Controls.Add(this.cmdClearFilter);
            this.Controls.Add(this.txtYear);
            this.Controls.Add(this.cboStatus);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.lblYear);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.cmdList);
            this.Controls.Add(this.splitDis);
            this.Controls.Add(this.cmdOk);
            this.Name = "DisablingListForm";
            this.Text = "Inutilização de Numeração de Documento Fiscal";
            ((System.ComponentModel.ISupportInitialize)(this.grdDis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitDis)).EndInit();
            this.splitDis.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdHist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewHist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtYear.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
