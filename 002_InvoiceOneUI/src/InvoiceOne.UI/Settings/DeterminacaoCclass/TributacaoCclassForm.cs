/*
 * A master-detail screen over tax classification data. The top grid lists TributacaoCclass records
 * that ServicoTributacaoCclass returns for the CST entered or picked in the filter editors. The
 * bottom grid shows the TributacaoCclassLinha rows of whichever top record has focus. Listar
 * reloads the top grid and then runs the focus handler itself, so the bottom grid always follows
 * the new data. The import button asks for confirmation and an entity, has the service fetch data
 * for that entity, then reloads. Handlers catch exceptions and show them with ShowMessageError
 * instead of rethrowing.
 */
using System;
using System.Windows.Forms;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using System.Collections.Generic;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    public class TributacaoCclassForm : Nampula.UI.Form
    {
        private System.ComponentModel.IContainer components;
        private Nampula.UI.SpliContainer spliContainer1;
        private Nampula.UI.DataGrid grdCst;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCst;
        private System.Windows.Forms.Panel panel1;
        private Nampula.UI.Button importarJsonBtn;
        private Nampula.UI.DataGrid grdCclassTrib;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCclassTrib;
        private Nampula.UI.EditTextButton cstDescEdit;
        private Nampula.UI.EditText cstIdEdit;
        private Nampula.UI.StaticText cstLbl;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button listarBtn;
        private Nampula.UI.Button linparFiltrosBtn;

        /// <summary>
        /// One service instance per form, used by the listing, the line loading and the import.
        /// </summary>
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass = new ServicoTributacaoCclass();
        public TributacaoCclassForm()
        {
            // Controls must exist before they are formatted, and the grids must be formatted
            // before Listar binds data to them.
            InitializeComponent();

            FormatControls();
            FormatTributacao();

            Listar();
        }
        private void FormatControls()
        {
            var db = new DBInvOne();
            viewCst.FormatGrid<TributacaoCclass>(db, new KeyValuePair<string, Dictionary<object, string>>[] { });
            viewCst.Columns[TributacaoCclass.FieldsName.Id].Visible = false;
            viewCst.BestFitColumns();
            // The footer count is attached to the hidden Id column; ShowFooter is set on viewCst
            // in InitializeComponent.
            AddCountSummary(viewCst, TributacaoCclass.FieldsName.Id);

            viewCclassTrib.FormatGrid<TributacaoCclassLinha>(db, new KeyValuePair<string, Dictionary<object, string>>[] { });
            viewCclassTrib.Columns[TributacaoCclassLinha.FieldsName.Id].Visible = false;
            viewCclassTrib.Columns[TributacaoCclassLinha.FieldsName.TributacaoId].Visible = false;
            viewCclassTrib.BestFitColumns();
        }
        private void FormatTributacao()
        {
            var query = new TableQuery(DBInvOne.CreateObject<TributacaoCclass>(), true, "T1");
            // Links the CST code editor and the description editor to a lookup over
            // TributacaoCclass; only the CST and description columns are made visible in it.
            var helper = new ChooseFromListHelper(cstIdEdit, cstDescEdit, query, TributacaoCclass.FieldsName.CST, TributacaoCclass.FieldsName.DescricaoCST, "Tributação");
            helper.VisbleColumns.Add(TributacaoCclass.FieldsName.CST);
            helper.VisbleColumns.Add(TributacaoCclass.FieldsName.DescricaoCST);
        }
        private void AddCountSummary(GridView pGridView, string pFieldName)
        {
            GridSummaryItem summaryItem = pGridView.Columns[pFieldName].SummaryItem;
            summaryItem.SummaryType = SummaryItemType.Count;
            // N0 groups digits with no decimals, so 1234 rows display as "Linhas 1,234", with the
            // separator depending on the culture.
            summaryItem.DisplayFormat = "Linhas {0:N0}";
        }
        private void importarJsonBtn_Click(object sender, EventArgs e)
        {
            try
            {
                int empresa = 0;

                // Answering No or cancelling the entity dialog returns silently, so the service is
                // only called with an entity the user actually chose.
                if (MessageBox("Deseja realmente atualizar o arquivo?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                using (var form = new SelecaoDeEntidadeForm())
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    empresa = form.EntidadeId;
                }

                _servicoTributacaoCclass.ObterArquivo(empresa);
                Listar();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void listarBtn_Click(object sender, EventArgs e)
        {
            Listar();
        }
        private void Listar()
        {
            try
            {
                // After Limpar this is an empty string, which is then passed to the service as the
                // filter.
                var cstId = ((BaseEdit)cstIdEdit).EditValue.To<string>();
                var obj = _servicoTributacaoCclass.ObterTributacaoCclass(cstId);

                // Clearing first makes the grid rebind even if the service returns the same
                // collection instance.
                grdCst.DataSource = null;
                grdCst.DataSource = obj;

                viewCst.BestFitColumns();
                // Assigning a DataSource does not necessarily raise FocusedRowChanged, so the
                // handler is run by hand. It checks the handle passed here against viewCst but
                // loads lines for viewCst's own focused row.
                ViewCstFocusedRowChanged(viewCst, new FocusedRowChangedEventArgs(-3300, viewCclassTrib.FocusedRowHandle));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void ViewCstFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                // An invalid handle, as with an empty top grid, clears the detail grid. A focused
                // row that is not a TributacaoCclass leaves the current lines in place.
                if (viewCst.IsValidRowHandle(e.FocusedRowHandle))
                {
                    var objSelected = viewCst.GetFocusedRow() as TributacaoCclass;

                    if (objSelected == null)
                    {
                        return;
                    }

                    ListarLinhas(objSelected.Id);
                }
                else
                {
                    grdCclassTrib.DataSource = null;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        /// <summary>
        /// Exceptions are not caught here; they reach the catch of the calling handler.
        /// </summary>
        private void ListarLinhas(int cstId)
        {
            var obj = _servicoTributacaoCclass.ObterTributacaoCclassLinha(cstId, "");
            grdCclassTrib.DataSource = null;
            grdCclassTrib.DataSource = obj;
            viewCclassTrib.BestFitColumns();
        }
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void linparFiltrosBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Both editors are cleared so Listar reads an empty CST filter.
                cstIdEdit.EditValue = string.Empty;
                cstDescEdit.EditValue = string.Empty;

                Listar();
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
        /// Designer layout: the split container stacks grdCst, with the import button panel docked
        /// below it, above grdCclassTrib. FocusedRowChanged on viewCst is wired here, which drives
        /// the detail grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.spliContainer1 = new Nampula.UI.SpliContainer();
            this.grdCst = new Nampula.UI.DataGrid();
            this.viewCst = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.importarJsonBtn = new Nampula.UI.Button();
            this.grdCclassTrib = new Nampula.UI.DataGrid();
            this.viewCclassTrib = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.listarBtn = new Nampula.UI.Button();
            this.cstDescEdit = new Nampula.UI.EditTextButton();
            this.cstIdEdit = new Nampula.UI.EditText();
            this.cstLbl = new Nampula.UI.StaticText();
            this.cmdOk = new Nampula.UI.Button();
            this.linparFiltrosBtn = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).BeginInit();
            this.spliContainer1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).BeginInit();
            this.spliContainer1.Panel2.SuspendLayout();
            this.spliContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdCst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCst)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdCclassTrib)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCclassTrib)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstDescEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstIdEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // spliContainer1
            // 
            this.spliContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer1.Horizontal = false;
            this.spliContainer1.Location = new System.Drawing.Point(14, 64);
            this.spliContainer1.Name = "spliContainer1";
            // 
            // spliContainer1.Panel1
            // 
            this.spliContainer1.Panel1.Controls.Add(this.grdCst);
            this.spliContainer1.Panel1.Controls.Add(this.panel1);
            this.spliContainer1.Panel1.Text = "Panel1";
            // 
            // spliContainer1.Panel2
            // 
            this.spliContainer1.Panel2.Controls.Add(this.grdCclassTrib);
            this.spliContainer1.Panel2.Text = "Panel2";
            this.spliContainer1.Size = new System.Drawing.Size(746, 360);
            this.spliContainer1.SplitterPosition = 222;
            this.spliContainer1.TabIndex = 1;
            this.spliContainer1.Text = "spliContainer1";
            // 
            // grdCst
            // 
            this.grdCst.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdCst.DontSavePosition = false;
            this.grdCst.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdCst.Location = new System.Drawing.Point(0, 0);
            this.grdCst.MainView = this.viewCst;
            this.grdCst.Name = "grdCst";
            this.grdCst.Size = new System.Drawing.Size(746, 193);
            this.grdCst.TabIndex = 0;
            this.grdCst.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewCst});
            // 
            // viewCst
            // 
            this.viewCst.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCst.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewCst.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCst.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCst.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCst.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewCst.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCst.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCst.GridControl = this.grdCst;
            this.viewCst.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewCst.Name = "viewCst";
            this.viewCst.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewCst.OptionsSelection.MultiSelect = true;
            this.viewCst.OptionsView.ShowDetailButtons = false;
            this.viewCst.OptionsView.ShowFooter = true;
            this.viewCst.OptionsView.ShowGroupPanel = false;
            this.viewCst.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.ViewCstFocusedRowChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.importarJsonBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 193);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(746, 29);
            this.panel1.TabIndex = 2;
            // 
            // importarJsonBtn
            // 
            this.importarJsonBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.importarJsonBtn.Location = new System.Drawing.Point(623, 5);
            this.importarJsonBtn.Name = "importarJsonBtn";
            this.importarJsonBtn.Size = new System.Drawing.Size(120, 21);
            this.importarJsonBtn.TabIndex = 32;
            this.importarJsonBtn.Text = "Consultar API";
            this.importarJsonBtn.Click += new System.EventHandler(this.importarJsonBtn_Click);
            // 
            // grdCclassTrib
            // 
            this.grdCclassTrib.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdCclassTrib.DontSavePosition = false;
            this.grdCclassTrib.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdCclassTrib.Location = new System.Drawing.Point(0, 0);
            this.grdCclassTrib.MainView = this.viewCclassTrib;
            this.grdCclassTrib.Name = "grdCclassTrib";
            this.grdCclassTrib.Size = new System.Drawing.Size(746, 132);
            this.grdCclassTrib.TabIndex = 1;
            this.grdCclassTrib.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewCclassTrib});
            // 
            // viewCclassTrib
            // 
            this.viewCclassTrib.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCclassTrib.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewCclassTrib.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCclassTrib.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCclassTrib.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCclassTrib.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewCclassTrib.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewCclassTrib.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCclassTrib.GridControl = this.grdCclassTrib;
            this.viewCclassTrib.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewCclassTrib.Name = "viewCclassTrib";
            this.viewCclassTrib.OptionsDetail.SmartDetailExpand = false;
            this.viewCclassTrib.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewCclassTrib.OptionsView.AutoCalcPreviewLineCount = true;
            this.viewCclassTrib.OptionsView.ColumnAutoWidth = false;
            this.viewCclassTrib.OptionsView.ShowDetailButtons = false;
            this.viewCclassTrib.OptionsView.ShowGroupPanel = false;
            this.viewCclassTrib.OptionsView.ShowPreview = true;
            // 
            // listarBtn
            // 
            this.listarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.listarBtn.Location = new System.Drawing.Point(685, 10);
            this.listarBtn.Name = "listarBtn";
            this.listarBtn.Size = new System.Drawing.Size(75, 21);
            this.listarBtn.TabIndex = 33;
            this.listarBtn.Text = "Listar";
            this.listarBtn.Click += new System.EventHandler(this.listarBtn_Click);
            // 
            // cstDescEdit
            // 
            this.cstDescEdit.DataSourceInformation = null;
            this.cstDescEdit.Location = new System.Drawing.Point(219, 12);
            this.cstDescEdit.Name = "cstDescEdit";
            this.cstDescEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.cstDescEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstDescEdit.Properties.Appearance.Options.UseBackColor = true;
            this.cstDescEdit.Properties.Appearance.Options.UseFont = true;
            this.cstDescEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstDescEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstDescEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.cstDescEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstDescEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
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
            this.cstDescEdit.TabIndex = 10;
            // 
            // cstIdEdit
            // 
            this.cstIdEdit.DataSourceInformation = null;
            this.cstIdEdit.Location = new System.Drawing.Point(113, 12);
            this.cstIdEdit.Name = "cstIdEdit";
            this.cstIdEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.cstIdEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstIdEdit.Properties.Appearance.Options.UseBackColor = true;
            this.cstIdEdit.Properties.Appearance.Options.UseFont = true;
            this.cstIdEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstIdEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstIdEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cstIdEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.cstIdEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cstIdEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cstIdEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cstIdEdit.Properties.AutoHeight = false;
            this.cstIdEdit.Properties.DisplayFormat.FormatString = "f0";
            this.cstIdEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstIdEdit.Properties.EditFormat.FormatString = "f0";
            this.cstIdEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstIdEdit.Size = new System.Drawing.Size(100, 17);
            this.cstIdEdit.TabIndex = 9;
            // 
            // cstLbl
            // 
            this.cstLbl.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cstLbl.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.cstLbl.LinkedTo = this.cstIdEdit;
            this.cstLbl.Location = new System.Drawing.Point(12, 12);
            this.cstLbl.Name = "cstLbl";
            this.cstLbl.Size = new System.Drawing.Size(101, 17);
            this.cstLbl.TabIndex = 11;
            this.cstLbl.Text = "CST";
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(14, 430);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 12;
            this.cmdOk.Text = "Fechar";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // linparFiltrosBtn
            // 
            this.linparFiltrosBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linparFiltrosBtn.Location = new System.Drawing.Point(685, 37);
            this.linparFiltrosBtn.Name = "linparFiltrosBtn";
            this.linparFiltrosBtn.Size = new System.Drawing.Size(75, 21);
            this.linparFiltrosBtn.TabIndex = 34;
            this.linparFiltrosBtn.Text = "Limpar";
            this.linparFiltrosBtn.Click += new System.EventHandler(this.linparFiltrosBtn_Click);
            // 
            // TributacaoCclassForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(772, 465);
            this.Controls.Add(this.linparFiltrosBtn);
            this.Controls.Add(this.listarBtn);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.cstDescEdit);
            this.Controls.Add(this.cstIdEdit);
            this.Controls.Add(this.cstLbl);
            this.Controls.Add(this.spliContainer1);
            this.IconOptions.ShowIcon = false;
            this.Name = "TributacaoCclassForm";
            this.Text = "Classificação Tributária";
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).EndInit();
            this.spliContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).EndInit();
            this.spliContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).EndInit();
            this.spliContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdCst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCst)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdCclassTrib)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCclassTrib)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstDescEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstIdEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
