/*
 * Shows and manages three lists of rates (default, per item and per NCM) for the one
 * TipoDeAliquota given to the constructor, each on its own tab with its own grid and view.
 * Construction builds the controls, formats the three grids, loads them through
 * ServicoTributacaoCclass, and then fills the disabled header fields with the type's Id and
 * Descricao. The New, Edit and Remove buttons act on whichever tab is selected, matching the tab
 * page's Name to a per-kind helper. After that helper returns, all three grids are reloaded and a
 * success message is shown, and any exception is caught and shown as an error.
 */
#region usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using log4net;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using DevExpress.XtraTab;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;

#endregion

namespace InvoiceOne.UI.Settings.DeterminacaoCclass {
    public class AliquotasForm : Nampula.UI.Form {
        #region Private Member variables

        /// <summary>
        /// One service instance serves every reload. Each query is filtered by the Id of
        /// _tipoAliquota.
        /// </summary>
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass =
            new ServicoTributacaoCclass();

        /// <summary>
        /// Set once in the constructor. Its Id filters all three listings, and the object itself is
        /// handed to every NovaAliquotaForm opened from here.
        /// </summary>
        private TipoDeAliquota _tipoAliquota;

        private System.ComponentModel.IContainer components;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.TabControl aliquotaTab;
        private DevExpress.XtraTab.XtraTabPage aliquotaPadraoPag;
        private Nampula.UI.DataGrid grdPadrao;
        private DevExpress.XtraGrid.Views.Grid.GridView viewPadrao;
        private DevExpress.XtraTab.XtraTabPage aliquotaItemPag;
        private Nampula.UI.DataGrid grdItem;
        private DevExpress.XtraGrid.Views.Grid.GridView viewItem;
        private DevExpress.XtraTab.XtraTabPage aliquotaNcmPag;
        private Nampula.UI.DataGrid grdNcm;
        private DevExpress.XtraGrid.Views.Grid.GridView viewNcm;
        private Nampula.UI.Button novoBtn;
        private Nampula.UI.Button removerBtn;
        private Nampula.UI.Button editarBtn;
        private Nampula.UI.EditTextButton cstDescEdit;
        private Nampula.UI.EditText cstIdEdit;
        private Nampula.UI.StaticText cstLbl;

        #endregion

        #region [Constructor]

        /// <summary>
        /// InitializeComponent must run first because the format and load steps use the views it
        /// creates. Formatting runs before loading, so hidden columns and count summaries are in
        /// place when rows are first bound.
        /// </summary>
        public AliquotasForm(TipoDeAliquota tipoAliquota) {
            _tipoAliquota = tipoAliquota;
            this.InitializeComponent();

            FormatarControles();
            CarregarControles();

            cstIdEdit.EditValue = _tipoAliquota.Id;
            cstDescEdit.EditValue = _tipoAliquota.Descricao;
        }
        #endregion

        /// <summary>
        /// Reloads every grid, not just the one on the selected tab, so each button handler can
        /// refresh without knowing which list changed.
        /// </summary>
        private void CarregarControles() {
            ListarAliquotaPadrao();
            ListarAliquotaItem();
            ListarAliquotaNcm();
        }

        /// <summary>
        /// The grid is unbound before the new list is assigned so it rebinds to the fresh result
        /// rather than keeping the old binding. Columns are then refit to the loaded contents.
        /// </summary>
        private void ListarAliquotaPadrao()
        {
            var aliquotas = _servicoTributacaoCclass.ObterAliquotaPadrao(_tipoAliquota.Id);
            grdPadrao.DataSource = null;
            grdPadrao.DataSource = aliquotas;
            viewPadrao.BestFitColumns();
        }

        private void ListarAliquotaItem()
        {
            var aliquotas = _servicoTributacaoCclass.ObterAliquotaItem(_tipoAliquota.Id, "");
            grdItem.DataSource = null;
            grdItem.DataSource = aliquotas;
            viewItem.BestFitColumns();
        }

        private void ListarAliquotaNcm()
        {
            var aliquotas = _servicoTributacaoCclass.ObterAliquotaNcm(_tipoAliquota.Id, "");
            grdNcm.DataSource = null;
            grdNcm.DataSource = aliquotas;
            viewNcm.BestFitColumns();
        }

        #region [ Formatar ]

        /// <summary>
        /// A single DBInvOne instance is shared by the three grid formatters.
        /// </summary>
        private void FormatarControles()
        {
            var dbInvOne = new DBInvOne();
            FormatarGridAliquotaPadrao(dbInvOne);
            FormatarGridAliquotaItem(dbInvOne);
            FormatarGridAliquotaNcm(dbInvOne);
        }

        /// <summary>
        /// The default grid also hides AliquotaIBS, which the item and NCM grids keep visible. Only
        /// Id and TipoAliquotaId are hidden in all three.
        /// </summary>
        private void FormatarGridAliquotaPadrao(DBInvOne dbInvOne)
        {
            viewPadrao.FormatGrid<AliquotaPadrao>(dbInvOne);

            viewPadrao.Columns[AliquotaPadrao.FieldsName.Id].Visible = false;
            viewPadrao.Columns[AliquotaPadrao.FieldsName.AliquotaIBS].Visible = false;
            viewPadrao.Columns[AliquotaPadrao.FieldsName.TipoAliquotaId].Visible = false;

            viewPadrao.BestFitColumns();
            AddCountSummary(viewPadrao, AliquotaPadrao.FieldsName.Id);
        }

        private void FormatarGridAliquotaItem(DBInvOne dbInvOne)
        {
            viewItem.FormatGrid<AliquotaItem>(dbInvOne);

            viewItem.Columns[AliquotaItem.FieldsName.Id].Visible = false;
            viewItem.Columns[AliquotaItem.FieldsName.TipoAliquotaId].Visible = false;

            viewItem.BestFitColumns();
            AddCountSummary(viewItem, AliquotaItem.FieldsName.Id);
        }

        private void FormatarGridAliquotaNcm(DBInvOne dbInvOne)
        {
            viewNcm.FormatGrid<AliquotaNcm>(dbInvOne);

            viewNcm.Columns[AliquotaNcm.FieldsName.Id].Visible = false;
            viewNcm.Columns[AliquotaNcm.FieldsName.TipoAliquotaId].Visible = false;

            viewNcm.BestFitColumns();
            AddCountSummary(viewNcm, AliquotaNcm.FieldsName.Id);
        }

        /// <summary>
        /// Puts a row count on the given column's footer. The hidden Id column is used in every
        /// grid. With 1234 rows it shows "Linhas 1,234", the separator following the current
        /// culture.
        /// </summary>
        private void AddCountSummary(GridView pGridView, String pFieldName){
            var gridSummaryItem = pGridView.Columns[pFieldName].SummaryItem;
            gridSummaryItem.SummaryType = SummaryItemType.Count;
            gridSummaryItem.DisplayFormat = "Linhas {0:N0}";
        }

        #endregion

        #region [Events]

        /// <summary>
        /// Opens the add dialog for the selected tab. The reload and message run only after that
        /// modal dialog closes.
        /// </summary>
        private void novoBtn_Click(object sender, EventArgs e)
        {
            try {
                var paginaAtual = aliquotaTab.SelectedTabPage;
                ConfigurarAliquota(paginaAtual);
                CarregarControles();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            } catch (Exception ex) {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Neither Ok nor Cancel saves anything in this form; they differ only in the DialogResult
        /// returned to the caller.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try {
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Same flow as New, but in update mode on the focused row of the selected tab.
        /// </summary>
        private void editarBtn_Click(object sender, EventArgs e)
        {
            try {
                var paginaAtual = aliquotaTab.SelectedTabPage;
                ConfigurarAliquota(paginaAtual, true);
                CarregarControles();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Matches on the designer's page Name strings, so renaming a page in InitializeComponent
        /// silently turns its branch off. An unmatched page does nothing, and the caller still
        /// reports success.
        /// </summary>
        private void ConfigurarAliquota(XtraTabPage paginaAtual, bool edicao = false) {
            switch (paginaAtual.Name) {
                case "aliquotaPadraoPag":
                    ConfiguraAliquotaPadrao(edicao);
                    break;
                case "aliquotaItemPag":
                    ConfigurarAliquotaPorItem(edicao);
                    break;
                case "aliquotaNcmPag":
                    ConfigurarAliquotaPorNcm(edicao);
                    break;
            }
        }

        /// <summary>
        /// In add mode a new object from DBInvOne.CreateObject goes to the dialog. In edit mode the
        /// focused row object replaces it. A row with Id 0 is rejected the same way as no focused
        /// row. The dialog's result is not checked; grids reload either way.
        /// </summary>
        private void ConfiguraAliquotaPadrao(bool edicao = false)
        {
            var aliquotaPorItem = DBInvOne.CreateObject<AliquotaPadrao>();
            var mode = edicao ? BoFormMode.fm_UPDATE_MODE : BoFormMode.fm_ADD_MODE;
            if (edicao) {
                var aliquota = viewPadrao.GetFocusedRow() as AliquotaPadrao;
                if (aliquota == null || aliquota.Id == 0)
                    throw new Exception("Nenhuma linha seleciona!");

                aliquotaPorItem = aliquota;
            }

            var aliquotasForm = new NovaAliquotaForm(mode, _tipoAliquota, aliquotaPorItem);
            aliquotasForm.ShowDialog(this);
        }

        /// <summary>
        /// Same pattern as the default case, reading the focused row of the item grid.
        /// </summary>
        private void ConfigurarAliquotaPorItem(bool edicao = false)
        {
            var aliquotaPorItem = DBInvOne.CreateObject<AliquotaItem>();
            var mode = edicao ? BoFormMode.fm_UPDATE_MODE : BoFormMode.fm_ADD_MODE;
            if (edicao)
            {
                var aliquota = viewItem.GetFocusedRow() as AliquotaItem;
                if (aliquota == null || aliquota.Id == 0)
                    throw new Exception("Nenhuma linha seleciona!");

                aliquotaPorItem = aliquota;
            }

            var aliquotasForm = new NovaAliquotaForm(mode, _tipoAliquota, aliquotaPorItem);
            aliquotasForm.ShowDialog(this);
        }

        /// <summary>
        /// Same pattern, reading the focused row of the NCM grid.
        /// </summary>
        private void ConfigurarAliquotaPorNcm(bool edicao = false)
        {
            var aliquotaPorItem = DBInvOne.CreateObject<AliquotaNcm>();
            var mode = edicao ? BoFormMode.fm_UPDATE_MODE : BoFormMode.fm_ADD_MODE;
            if (edicao)
            {
                var aliquota = viewNcm.GetFocusedRow() as AliquotaNcm;
                if (aliquota == null || aliquota.Id == 0)
                    throw new Exception("Nenhuma linha seleciona!");

                aliquotaPorItem = aliquota;
            }

            var aliquotasForm = new NovaAliquotaForm(mode, _tipoAliquota, aliquotaPorItem);
            aliquotasForm.ShowDialog(this);
        }

        /// <summary>
        /// The reload and success message follow whether or not the user confirmed the removal.
        /// </summary>
        private void removerBtn_Click(object sender, EventArgs e)
        {
            try {
                var paginaAtual = aliquotaTab.SelectedTabPage;
                RemoverConfiguracao(paginaAtual);
                CarregarControles();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Confirmation comes before the focused row is read. Answering No returns with nothing
        /// removed. Unlike editing, only a missing row is rejected; a row with Id 0 still reaches
        /// Remove.
        /// </summary>
        private void RemoverConfiguracao(XtraTabPage paginaAtual) {
            var message = base.MessageBox("Deseja remover a configuração selecionada?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (message != DialogResult.Yes)
                return;

            switch (paginaAtual.Name) {
                case "aliquotaPadraoPag":
                    var aliquotaPadrao = viewPadrao.GetFocusedRow() as AliquotaPadrao;
                    
                    if (aliquotaPadrao == null)
                        throw new Exception("Nenhuma linha selecionada!");

                    aliquotaPadrao.Remove();
                    break;
                case "aliquotaItemPag":
                    var aliquotaPorItem = viewItem.GetFocusedRow() as AliquotaItem;
                    
                    if (aliquotaPorItem == null)
                        throw new Exception("Nenhuma linha selecionada!");

                    aliquotaPorItem.Remove();
                    break;
                case "aliquotaNcmPag":
                    var aliquotaNcm = viewNcm.GetFocusedRow() as AliquotaNcm;

                    if (aliquotaNcm == null)
                        throw new Exception("Nenhuma linha selecionada!");

                    aliquotaNcm.Remove();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer's component container, if one was created, before the base form's
        /// own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The NCM page is added first and selected at start, so New, Edit and
        /// Remove act on NCM until the user switches tabs. The page Names set here are the strings
        /// matched in ConfigurarAliquota and RemoverConfiguracao. The type's id and description
        /// editors are disabled and only display values.
        /// </summary>
        private void InitializeComponent() {
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.aliquotaTab = new Nampula.UI.TabControl();
            this.aliquotaNcmPag = new DevExpress.XtraTab.XtraTabPage();
            this.grdNcm = new Nampula.UI.DataGrid();
            this.viewNcm = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.aliquotaItemPag = new DevExpress.XtraTab.XtraTabPage();
            this.grdItem = new Nampula.UI.DataGrid();
            this.viewItem = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.aliquotaPadraoPag = new DevExpress.XtraTab.XtraTabPage();
            this.grdPadrao = new Nampula.UI.DataGrid();
            this.viewPadrao = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.novoBtn = new Nampula.UI.Button();
            this.removerBtn = new Nampula.UI.Button();
            this.editarBtn = new Nampula.UI.Button();
            this.cstDescEdit = new Nampula.UI.EditTextButton();
            this.cstIdEdit = new Nampula.UI.EditText();
            this.cstLbl = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaTab)).BeginInit();
            this.aliquotaTab.SuspendLayout();
            this.aliquotaNcmPag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdNcm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewNcm)).BeginInit();
            this.aliquotaItemPag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewItem)).BeginInit();
            this.aliquotaPadraoPag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdPadrao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewPadrao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstDescEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstIdEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(89, 435);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 22;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(9, 435);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 21;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // aliquotaTab
            // 
            this.aliquotaTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.aliquotaTab.AppearancePage.Header.Options.UseTextOptions = true;
            this.aliquotaTab.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.aliquotaTab.Location = new System.Drawing.Point(9, 35);
            this.aliquotaTab.Name = "aliquotaTab";
            this.aliquotaTab.SelectedTabPage = this.aliquotaNcmPag;
            this.aliquotaTab.Size = new System.Drawing.Size(665, 394);
            this.aliquotaTab.TabIndex = 23;
            this.aliquotaTab.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.aliquotaNcmPag,
            this.aliquotaItemPag,
            this.aliquotaPadraoPag});
            this.aliquotaTab.TabPageWidth = 110;
            // 
            // aliquotaNcmPag
            // 
            this.aliquotaNcmPag.Controls.Add(this.grdNcm);
            this.aliquotaNcmPag.Name = "aliquotaNcmPag";
            this.aliquotaNcmPag.Size = new System.Drawing.Size(658, 367);
            this.aliquotaNcmPag.Text = "NCM";
            // 
            // grdNcm
            // 
            this.grdNcm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdNcm.DontSavePosition = false;
            this.grdNcm.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdNcm.Location = new System.Drawing.Point(3, 3);
            this.grdNcm.MainView = this.viewNcm;
            this.grdNcm.Name = "grdNcm";
            this.grdNcm.Size = new System.Drawing.Size(652, 361);
            this.grdNcm.TabIndex = 4;
            this.grdNcm.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewNcm});
            // 
            // viewNcm
            // 
            this.viewNcm.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewNcm.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewNcm.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewNcm.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewNcm.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewNcm.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewNcm.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewNcm.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewNcm.GridControl = this.grdNcm;
            this.viewNcm.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewNcm.Name = "viewNcm";
            this.viewNcm.OptionsView.ShowDetailButtons = false;
            this.viewNcm.OptionsView.ShowGroupPanel = false;
            // 
            // aliquotaItemPag
            // 
            this.aliquotaItemPag.Controls.Add(this.grdItem);
            this.aliquotaItemPag.Name = "aliquotaItemPag";
            this.aliquotaItemPag.Size = new System.Drawing.Size(658, 367);
            this.aliquotaItemPag.Text = "Item";
            // 
            // grdItem
            // 
            this.grdItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdItem.DontSavePosition = false;
            this.grdItem.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdItem.Location = new System.Drawing.Point(0, 0);
            this.grdItem.MainView = this.viewItem;
            this.grdItem.Name = "grdItem";
            this.grdItem.Size = new System.Drawing.Size(658, 367);
            this.grdItem.TabIndex = 4;
            this.grdItem.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewItem});
            // 
            // viewItem
            // 
            this.viewItem.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewItem.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewItem.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewItem.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewItem.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewItem.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewItem.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewItem.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewItem.GridControl = this.grdItem;
            this.viewItem.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewItem.Name = "viewItem";
            this.viewItem.OptionsView.ShowDetailButtons = false;
            this.viewItem.OptionsView.ShowGroupPanel = false;
            // 
            // aliquotaPadraoPag
            // 
            this.aliquotaPadraoPag.Controls.Add(this.grdPadrao);
            this.aliquotaPadraoPag.Name = "aliquotaPadraoPag";
            this.aliquotaPadraoPag.Size = new System.Drawing.Size(658, 367);
            this.aliquotaPadraoPag.Text = "Padrão";
            // 
            // grdPadrao
            // 
            this.grdPadrao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdPadrao.DontSavePosition = false;
            this.grdPadrao.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdPadrao.Location = new System.Drawing.Point(0, 0);
            this.grdPadrao.MainView = this.viewPadrao;
            this.grdPadrao.Name = "grdPadrao";
            this.grdPadrao.Size = new System.Drawing.Size(658, 367);
            this.grdPadrao.TabIndex = 3;
            this.grdPadrao.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewPadrao});
            // 
            // viewPadrao
            // 
            this.viewPadrao.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewPadrao.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewPadrao.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewPadrao.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewPadrao.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewPadrao.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewPadrao.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewPadrao.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewPadrao.GridControl = this.grdPadrao;
            this.viewPadrao.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewPadrao.Name = "viewPadrao";
            this.viewPadrao.OptionsView.ShowDetailButtons = false;
            this.viewPadrao.OptionsView.ShowGroupPanel = false;
            // 
            // novoBtn
            // 
            this.novoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novoBtn.Location = new System.Drawing.Point(432, 435);
            this.novoBtn.Name = "novoBtn";
            this.novoBtn.Size = new System.Drawing.Size(75, 23);
            this.novoBtn.TabIndex = 26;
            this.novoBtn.Text = "Novo";
            this.novoBtn.Click += new System.EventHandler(this.novoBtn_Click);
            // 
            // removerBtn
            // 
            this.removerBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerBtn.Location = new System.Drawing.Point(594, 435);
            this.removerBtn.Name = "removerBtn";
            this.removerBtn.Size = new System.Drawing.Size(75, 23);
            this.removerBtn.TabIndex = 25;
            this.removerBtn.Text = "Remover";
            this.removerBtn.Click += new System.EventHandler(this.removerBtn_Click);
            // 
            // editarBtn
            // 
            this.editarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editarBtn.Location = new System.Drawing.Point(513, 435);
            this.editarBtn.Name = "editarBtn";
            this.editarBtn.Size = new System.Drawing.Size(75, 23);
            this.editarBtn.TabIndex = 24;
            this.editarBtn.Text = "Editar";
            this.editarBtn.Click += new System.EventHandler(this.editarBtn_Click);
            // 
            // cstDescEdit
            // 
            this.cstDescEdit.DataSourceInformation = null;
            this.cstDescEdit.Enabled = false;
            this.cstDescEdit.Location = new System.Drawing.Point(217, 12);
            this.cstDescEdit.Name = "cstDescEdit";
            this.cstDescEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.cstDescEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstDescEdit.Properties.Appearance.Options.UseBackColor = true;
            this.cstDescEdit.Properties.Appearance.Options.UseFont = true;
            this.cstDescEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstDescEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cstDescEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cstDescEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AutoHeight = false;
            this.cstDescEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cstDescEdit.Properties.DisplayFormat.FormatString = "f0";
            this.cstDescEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstDescEdit.Properties.EditFormat.FormatString = "f0";
            this.cstDescEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstDescEdit.Size = new System.Drawing.Size(250, 17);
            this.cstDescEdit.TabIndex = 28;
            // 
            // cstIdEdit
            // 
            this.cstIdEdit.DataSourceInformation = null;
            this.cstIdEdit.Enabled = false;
            this.cstIdEdit.Location = new System.Drawing.Point(111, 12);
            this.cstIdEdit.Name = "cstIdEdit";
            this.cstIdEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.cstIdEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstIdEdit.Properties.Appearance.Options.UseBackColor = true;
            this.cstIdEdit.Properties.Appearance.Options.UseFont = true;
            this.cstIdEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstIdEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstIdEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstIdEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.cstIdEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstIdEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AutoHeight = false;
            this.cstIdEdit.Properties.DisplayFormat.FormatString = "f0";
            this.cstIdEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstIdEdit.Properties.EditFormat.FormatString = "f0";
            this.cstIdEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstIdEdit.Size = new System.Drawing.Size(100, 17);
            this.cstIdEdit.TabIndex = 27;
            // 
            // cstLbl
            // 
            this.cstLbl.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cstLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.cstLbl.LinkedTo = this.cstIdEdit;
            this.cstLbl.Location = new System.Drawing.Point(9, 12);
            this.cstLbl.Name = "cstLbl";
            this.cstLbl.Size = new System.Drawing.Size(102, 17);
            this.cstLbl.TabIndex = 29;
            this.cstLbl.Text = "Tipo Alíquota";
            // 
            // AliquotasForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 463);
            this.Controls.Add(this.cstDescEdit);
            this.Controls.Add(this.cstIdEdit);
            this.Controls.Add(this.cstLbl);
            this.Controls.Add(this.novoBtn);
            this.Controls.Add(this.removerBtn);
            this.Controls.Add(this.editarBtn);
            this.Controls.Add(this.aliquotaTab);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.IconOptions.ShowIcon = false;
            this.Name = "AliquotasForm";
            this.Text = "Configurações de Alíquotas";
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaTab)).EndInit();
            this.aliquotaTab.ResumeLayout(false);
            this.aliquotaNcmPag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdNcm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewNcm)).EndInit();
            this.aliquotaItemPag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewItem)).EndInit();
            this.aliquotaPadraoPag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdPadrao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewPadrao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstDescEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstIdEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
