/*
 * Edits, company by company, which NCM code goes with each usage record, and saves the pairs. The
 * company combo drives the form: changing it filters one cached list into the editable grid. Two
 * lookup helpers point their queries at the selected company's database before searching, then
 * write the chosen values into the focused row. `_usages` holds every loaded, added or removed row
 * for all companies, and OK saves that whole list before clearing and reloading it.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.Usages;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;

namespace InvoiceOne.UI.Settings
{
    public class UsageNCMCodeForm : Nampula.UI.Form
    {
        /// <summary>
        /// Cache of rows for every company. `FillAll` reads the database only while this list is
        /// empty; the grid shows a filtered copy of it. Rows removed from the grid stay here with a
        /// remove state, so the save still receives them.
        /// </summary>
        private List<SettingUsageNCMCode> _usages = new List<SettingUsageNCMCode>();
        private readonly SettingService settService = new SettingService();
        private GridViewEditable<SettingUsageNCMCode> gridViewEdit;
        private System.ComponentModel.IContainer components;
        private Nampula.UI.ComboBox cboCompanySource;
        private Nampula.UI.StaticText lblCompanySource;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOK;
        private Nampula.UI.DataGrid grdUsage;
        private GridView viewUsage;

        public UsageNCMCodeForm()
        {
            // The view permission is checked before any control is built.
            Permission
                .HasPermission(PermissoesNfe.SettingUsage, Nampula.DI.B1.UserPermissions.PermissionType.View, true);
            this.InitializeComponent();
            // Runs after `InitializeComponent` because it uses `viewUsage` and `cboCompanySource`,
            // which are created there.
            InitializeForm();
        }

        private void InitializeForm()
        {
            DBInvOne db = new DBInvOne();

            // The grid wrapper is built before the combo is filled. If filling selects a value and
            // raises `SelectedValueChanged`, `FillAll` already has `gridViewEdit` to use.
            FormatUsage();
            this.cboCompanySource.FillValues<SettingCompany>(
                db, 
                SettingCompany.FieldsName.CompanyId,
                SettingCompany.FieldsName.CompanyName);
        }

        private void FormatUsage()
        {
            this.gridViewEdit = 
                new GridViewEditable<SettingUsageNCMCode>(this.viewUsage,
                                                          this._usages);
            this.gridViewEdit.OnAddList +=
                gridViewEdit_OnAddList;
            this.gridViewEdit.OnRemoveList +=
                gridViewEdit_OnRemoveList;
            this.gridViewEdit.OnChangeList +=
                gridViewEdit_OnChangeList;
            // Only the usage id and NCM code are typed or looked up. `Id` and `CompanyId` are
            // hidden because `CompanyId` comes from the combo, not the user.
            this.viewUsage.SetEditable(new List<string>
            {
                SettingUsageNCMCode.FieldsName.UsageId,
                SettingUsageNCMCode.FieldsName.NcmCode }, true);
            this.viewUsage.SetVisible(new List<string>
            {
                SettingUsageNCMCode.FieldsName.Id,
                SettingUsageNCMCode.FieldsName.CompanyId }, false);
            // The query starts on `Program.GetCompanyDb()`, but `BeforeTryGetRecord` points
            // `usage.DBName` at the selected company's database before each search.
            var usage = new Usage(Program.GetCompanyDb());
            var queryUsage = new TableQuery(usage, false);
            var usageHelper = new ChooseFromListHelper(
                this.viewUsage.Columns[SettingUsageNCMCode.FieldsName.UsageId],
                this.viewUsage.Columns[SettingUsageNCMCode.FieldsName.UsageName],
                queryUsage,
                Usage.FieldsName.ID,
                Usage.FieldsName.Usage,
                "Procurando Utilizações")
            {
                VisbleColumns =
                {
                    Usage.FieldsName.ID,
                    Usage.FieldsName.Usage,
                }
            };
            usageHelper.BeforeTryGetRecord +=
                (object s, ChooseFromListEventArgs e) =>
                {
                    SettingCompany companyInLine =
                        settService.GetSettingByCompanyId(
                            cboCompanySource.Selected.Value.To<int>());
                    usage.DBName = companyInLine.CompanyDb;
                };
            usageHelper.AfterTryGetRecord +=
                (object s, ChooseFromListEventArgs e) =>
                {
                    // The lookup writes into the grid's selected row. If no row is selected, the
                    // picked record is discarded.
                    SettingUsageNCMCode settingUsageNCMCode = 
                        viewUsage.GetSelected<SettingUsageNCMCode>();
                    if (settingUsageNCMCode == null) return;
                    settingUsageNCMCode.UsageId =
                        e.Record[Usage.FieldsName.ID].To<int>();
                    settingUsageNCMCode.UsageName =
                        e.Record[Usage.FieldsName.Usage].ToString();
                    // A row that is new to the grid may not be cached yet. It gets the current
                    // company id and joins `_usages`, so `DBInvOne.Save` includes it.
                    if (!_usages.Contains(settingUsageNCMCode))
                    {
                        settingUsageNCMCode.CompanyId =
                            this.cboCompanySource.Selected.Value.To<int>();
                        this._usages.Add(settingUsageNCMCode);
                    }
                    
                    // After the row is in the grid's lines, `FillAll` repaints and `OnChangeList`
                    // switches the form to update mode, so OK will save.
                    if (!this.gridViewEdit.Lines.Contains(settingUsageNCMCode))
                    {
                        this.gridViewEdit.Lines.Add(settingUsageNCMCode);
                    }
                    this.gridViewEdit.FillAll();
                    this.viewUsage.BestFitColumns();
                    this.gridViewEdit_OnChangeList(s, e);
                };
            // Same redirect as the usage lookup: `ncmCode.DBName` is reset to the selected
            // company's database before each search.
            var ncmCode = new NCMCode(Program.GetCompanyDb());
            var queryNcmCode = new TableQuery(ncmCode, true, "T0");
            var ncmcodeHelper = new ChooseFromListHelper(
                this.viewUsage.Columns[SettingUsageNCMCode.FieldsName.NcmCode],
                null,
                queryNcmCode,
                NCMCode.FieldsName.NcmCode,
                NCMCode.FieldsName.Descrip,
                "Procurar por Códigos NCM's")
            {
                VisbleColumns =
                {
                    NCMCode.FieldsName.NcmCode,
                    NCMCode.FieldsName.Descrip,
                }
            };
            ncmcodeHelper.BeforeTryGetRecord +=
                (object s, ChooseFromListEventArgs e) =>
                {
                    SettingCompany companyInLine =
                        settService.GetSettingByCompanyId(
                            cboCompanySource.Selected.Value.To<int>());
                    ncmCode.DBName = companyInLine.CompanyDb;
                };
            // Only the NCM code is written here. The company id and the row's place in the cache
            // come from the add handler or the usage lookup.
            ncmcodeHelper.AfterTryGetRecord +=
                (object s, ChooseFromListEventArgs e) =>
                {
                    SettingUsageNCMCode settingUsageNCMCode =
                        viewUsage.GetSelected<SettingUsageNCMCode>();
                    if (settingUsageNCMCode == null) return;
                    settingUsageNCMCode.NcmCode =
                        e.Record[NCMCode.FieldsName.NcmCode].ToString();
                    if (!this.gridViewEdit.Lines.Contains(settingUsageNCMCode))
                    {
                        this.gridViewEdit.Lines.Add(settingUsageNCMCode);
                    }
                    this.gridViewEdit.FillAll();
                    this.viewUsage.BestFitColumns();
                    this.gridViewEdit_OnChangeList(s, e);
                };
        }

        /// <summary>
        /// Update mode makes OK ask to save instead of just closing, and makes Cancel ask before
        /// discarding.
        /// </summary>
        private void gridViewEdit_OnChangeList(object sender, EventArgs e)
        {
            this.UpdateFormMode(this.cmdOK, BoFormMode.fm_UPDATE_MODE);
        }

        private void gridViewEdit_OnRemoveList(
            object sender, 
            GridViewEditableEventArgs e)
        {
            // Items of another type are ignored. The removed row stays in `_usages` with state
            // `Remove` and a modified flag, and goes to `DBInvOne.Save` that way.
            SettingUsageNCMCode usage = e.item as SettingUsageNCMCode;
            if (usage == null) return;
            usage.StateRecord = eState.Remove;
            usage.SetModifyState();
        }

        private void gridViewEdit_OnAddList(
            object sender, 
            GridViewEditableEventArgs e)
        {
            // New grid rows take the combo's company and are added to the cache, so they are saved
            // even before a lookup touches them.
            SettingUsageNCMCode usage = e.item as SettingUsageNCMCode;
            usage.CompanyId =
                this.cboCompanySource.Selected.Value.To<int>();
            this._usages.Add(usage);
        }

        private void cboCompanySource_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                FillAll();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private void FillAll()
        {
            // All companies' rows are loaded once. Later company switches only filter the cache,
            // so unsaved edits for one company survive switching to another and back. For example,
            // with cached rows for companies 1 and 2, selecting 2 shows only the rows whose
            // `CompanyId` is 2.
            if (this._usages.IsEmpty())
            {
                this._usages = 
                    DBInvOne.GetAll<SettingUsageNCMCode>();
            }
            // The filter re-reads the combo on each comparison and builds a new list, but the row
            // objects are shared with `_usages`, so edits in the grid land in the cache.
            this.gridViewEdit.Lines =
                this._usages
                .Where(c => 
                    c.CompanyId == 
                    this.cboCompanySource.Selected.Value.To<int>())
                .ToList();
            this.gridViewEdit.FillAll();
        }

        private void ViewUsage_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Any cell edit puts the form into update mode, just as list changes do.
                this.UpdateFormMode(this.cmdOK, BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // In find mode nothing is pending, so the form closes without asking. Otherwise
                // the user must confirm losing unsaved rows.
                if (this.FormMode != BoFormMode.fm_FIND_MODE &&
                    this.MessageBox("Se continuar irá perder os dados não salvos, deseja continuar?",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Outside find mode, OK asks for confirmation, then saves the whole cache across
                // all companies.
                if (this.FormMode != BoFormMode.fm_FIND_MODE)
                {
                    if (this.MessageBox("Deseja salvar as alterações ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.No)
                    {
                        return;
                    }
                    DBInvOne.Save(this._usages);
                    this.ShowSucessfullMessage("Operação realizada com sucesso.");
                    // After saving, the form returns to find mode.
                    this.UpdateFormMode(this.cmdOK, BoFormMode.fm_FIND_MODE);
                    // Emptying the cache makes `FillAll` reload from the database, so the grid
                    // shows the saved state.
                    this._usages = new List<SettingUsageNCMCode>();
                    FillAll();
                    return;
                }
                // In find mode there is nothing to save, and OK just closes the dialog with a
                // Cancel result.
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Releases designer components, then the base form.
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
        /// Builds and lays out the combo, the buttons and the grid. It wires
        /// `SelectedValueChanged`, both button clicks and `CellValueChanged` to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.cboCompanySource = new Nampula.UI.ComboBox();
            this.lblCompanySource = new Nampula.UI.StaticText();
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOK = new Nampula.UI.Button();
            this.grdUsage = new Nampula.UI.DataGrid();
            this.viewUsage = new GridView();
            ((System.ComponentModel.ISupportInitialize)(this.cboCompanySource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewUsage)).BeginInit();
            this.SuspendLayout();
            // 
            // cboCompanySource
            // 
            this.cboCompanySource.DataSourceInformation = null;
            this.cboCompanySource.Location = new System.Drawing.Point(163, 10);
            this.cboCompanySource.Name = "cboCompanySource";
            this.cboCompanySource.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboCompanySource.Properties.Appearance.Options.UseFont = true;
            this.cboCompanySource.Properties.AutoHeight = false;
            this.cboCompanySource.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboCompanySource.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cboCompanySource.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboCompanySource.Size = new System.Drawing.Size(293, 17);
            this.cboCompanySource.TabIndex = 21;
            this.cboCompanySource.ValueAlign = Nampula.UI.eValueAlign.Left;
            this.cboCompanySource.SelectedValueChanged += new System.EventHandler(this.cboCompanySource_SelectedValueChanged);
            // 
            // lblCompanySource
            // 
            this.lblCompanySource.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompanySource.LinkedTo = this.cboCompanySource;
            this.lblCompanySource.Location = new System.Drawing.Point(10, 10);
            this.lblCompanySource.Name = "lblCompanySource";
            this.lblCompanySource.Size = new System.Drawing.Size(153, 17);
            this.lblCompanySource.TabIndex = 20;
            this.lblCompanySource.Text = "Empresa";
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(89, 329);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 22);
            this.cmdCancel.TabIndex = 18;
            this.cmdCancel.Text = "&Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdOK.Location = new System.Drawing.Point(8, 329);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 22);
            this.cmdOK.TabIndex = 17;
            this.cmdOK.Text = "&OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // grdUsage
            // 
            this.grdUsage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdUsage.DontSavePosition = false;
            this.grdUsage.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdUsage.Location = new System.Drawing.Point(8, 36);
            this.grdUsage.MainView = this.viewUsage;
            this.grdUsage.Name = "grdUsage";
            this.grdUsage.Size = new System.Drawing.Size(652, 285);
            this.grdUsage.TabIndex = 22;
            this.grdUsage.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewUsage});
            // 
            // viewUsage
            // 
            this.viewUsage.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewUsage.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewUsage.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewUsage.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewUsage.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewUsage.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewUsage.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewUsage.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewUsage.GridControl = this.grdUsage;
            this.viewUsage.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewUsage.Name = "viewUsage";
            this.viewUsage.OptionsCustomization.AllowFilter = false;
            this.viewUsage.OptionsDetail.AllowZoomDetail = false;
            this.viewUsage.OptionsDetail.EnableMasterViewMode = false;
            this.viewUsage.OptionsDetail.ShowDetailTabs = false;
            this.viewUsage.OptionsDetail.SmartDetailExpand = false;
            this.viewUsage.OptionsView.ShowDetailButtons = false;
            this.viewUsage.OptionsView.ShowGroupPanel = false;
            this.viewUsage.CellValueChanged += new CellValueChangedEventHandler(this.ViewUsage_CellValueChanged);
            // 
            // UsageNCMCodeForm
            // 
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 359);
            this.Controls.Add(this.grdUsage);
            this.Controls.Add(this.cboCompanySource);
            this.Controls.Add(this.lblCompanySource);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Name = "UsageNCMCodeForm";
            this.Text = "Código de NCM por Utilização";
            ((System.ComponentModel.ISupportInitialize)(this.cboCompanySource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewUsage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
