/*
 * Lists every StatusConfigNfe record in a grid where only the Color and NaoListar columns can be
 * edited, and saves the list when the user confirms. The constructor formats the grid, lets
 * FormatColor install an integer-backed color picker and the grid event handlers, then binds the
 * records from DBInvOne.GetAll. Any cell edit marks the selected record as Modified, and the row
 * style handler paints each color cell in its stored color. cmdOK hands the bound list to
 * DBInvOne.Save and closes with OK, while cmdCancel only closes.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using TaxOne.Tipos;
using System.Drawing;
using System.Collections.Generic;
using InvoiceOne.DI.Importers;

namespace InvoiceOne.UI.Settings
{
    public class StatusConfigForm : Nampula.UI.Form
    {
        #region Designer

        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOK;
        private Nampula.UI.DataGrid grdColorConfig;
        private DevExpress.XtraGrid.Views.Grid.GridView viewColorConfig;
        private GridView gridView1;
        private IContainer components;
        public StatusConfigForm()
        {
            InitializeComponent();
            var dbInvOne = new DBInvOne();
            var gridParam = dbInvOne.CreateFormatGridParam<StatusConfigNfe>(StatusConfigNfe.FieldsName.StatusId
                    , StatusConfigNfe.FieldsName.StatusId
                    , StatusConfigNfe.FieldsName.Description
                );

            viewColorConfig.FormatGrid<StatusConfig>(dbInvOne, gridParam);

            // Every other column stays read-only, so these are the only values a user can change.
            viewColorConfig.SetEditable(new List<string> { StatusConfigNfe.FieldsName.Color, StatusConfigNfe.FieldsName.NaoListar }, true);
            viewColorConfig.SetVisible(new List<string> { StatusConfigNfe.FieldsName.Id }, false);

            // FormatColor has to run after FormatGrid because it looks up the Color column on the
            // formatted view.
            FormatColor();

            // cmdOK reads this back with an "as List<StatusConfigNfe>" cast, so if GetAll returns
            // any other collection type, saving silently does nothing.
            grdColorConfig.DataSource = DBInvOne.GetAll<StatusConfigNfe>();
            viewColorConfig.BestFitColumns();
            viewColorConfig.ExpandAllGroups();
            // These fixed widths are set after BestFitColumns so that they replace the fitted
            // widths for the two editable columns.
            viewColorConfig.Columns[StatusConfigNfe.FieldsName.Color].Width = 100;
            viewColorConfig.Columns[StatusConfigNfe.FieldsName.NaoListar].Width = 90;
        }

        private void FormatColor()
        {
            var cl = viewColorConfig.Columns[StatusConfigNfe.FieldsName.Color];
            // The picker stores the color as an int, which is the form RowCellStyle converts back
            // with Color.FromArgb; typing into the text box is disabled, so only the picker sets a
            // value.
            var colorEdit = new RepositoryItemColorEdit() { TextEditStyle =DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor, StoreColorAsInteger = true };
            colorEdit.ColorChanged += colorEdit_ColorChanged;
            cl.ColumnEdit = colorEdit;
            viewColorConfig.CellValueChanged += gridViewColorConf_CellValueChanged;
            viewColorConfig.RowCellStyle += gridViewColorConf_RowCellStyle;
            // White text, together with RowCellStyle setting the text color equal to the
            // background, keeps the numeric color value from showing in the cell.
            cl.AppearanceCell.ForeColor = Color.White;
            cl.ColumnEdit.Appearance.ForeColor = Color.White;
            cl.ColumnEdit.AppearanceDisabled.ForeColor = Color.White;
            cl.ColumnEdit.AppearanceDisabled.BackColor = Color.White;
            cl.ColumnEdit.AppearanceFocused.ForeColor = Color.White;
            cl.ColumnEdit.AppearanceFocused.BackColor = Color.White;
            cl.ColumnEdit.AppearanceReadOnly.ForeColor = Color.White;
            cl.ColumnEdit.AppearanceReadOnly.BackColor = Color.White;
            cl.ColumnEdit.AppearanceReadOnly.BackColor = Color.White;
        }
        private void gridViewColorConf_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // The handler acts on the selected row, not on the row handle in the event args.
                var conf = viewColorConfig.GetSelected<StatusConfigNfe>();
                if (conf == null)
                    return;

                // Only Unchanged records move to Modified; a record already in another state keeps
                // that state.
                if ((int)conf.StateRecord == (int)Nampula.DI.eState.Unchanged )
                {
                    conf.StateRecord = Nampula.DI.eState.Modified;
                }

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void colorEdit_ColorChanged(object sender, EventArgs e)
        {
            // Moving focus to Description closes the open color editor, so the picked color is
            // posted to the row.
            viewColorConfig.FocusedColumn = viewColorConfig.Columns[StatusConfigNfe.FieldsName.Description];
        }

        static void gridViewColorConf_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // The exact type check skips any column whose editor is not exactly
            // RepositoryItemColorEdit, including subclasses.
            if (e.Column.RealColumnEdit.GetType() != typeof(RepositoryItemColorEdit))
                return;
            var rgb = e.CellValue;
            // A value of 0 keeps the default style, so a cell with no stored color stays
            // unpainted.
            if (rgb.To<int>() == 0)
                return;
            // The integer is read as ARGB, so a stored -65536 (0xFFFF0000) paints the cell opaque
            // red.
            var color = Color.FromArgb(rgb.To<int>());

            e.Appearance.BackColor = color;
            e.Appearance.ForeColor = color;

        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                var list  = grdColorConfig.DataSource as List<StatusConfigNfe>;
                if (list == null)
                    return;
                DBInvOne.Save<StatusConfigNfe>(list);
                // If Save throws, the catch below runs instead, and the form stays open without an
                // OK result.
                this.DialogResult = DialogResult.OK;
                ShowSucessfullMessage("Operação realizada com sucesso.");
                this.Close();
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
                // Nothing is saved on cancel.
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            cmdCancel = new Nampula.UI.Button();
            cmdOK = new Nampula.UI.Button();
            grdColorConfig = new Nampula.UI.DataGrid();
            viewColorConfig = new DevExpress.XtraGrid.Views.Grid.GridView();
            gridView1 = new GridView();
            ((System.ComponentModel.ISupportInitialize)grdColorConfig).BeginInit();
            ((System.ComponentModel.ISupportInitialize)viewColorConfig).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
            SuspendLayout();
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdCancel.Location = new System.Drawing.Point(93, 415);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(75, 23);
            cmdCancel.TabIndex = 7;
            cmdCancel.Text = "Cancelar";
            cmdCancel.Click += new EventHandler(cmdCancel_Click);
            // 
            // cmdOK
            // 
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdOK.Location = new System.Drawing.Point(12, 415);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(75, 23);
            cmdOK.TabIndex = 6;
            cmdOK.Text = "Atualizar";
            cmdOK.Click += new EventHandler(cmdOK_Click);
            // 
            // grdColorConfig
            // 
            grdColorConfig.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grdColorConfig.DontSavePosition = false;
            grdColorConfig.Font = new System.Drawing.Font("Tahoma", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            grdColorConfig.Location = new System.Drawing.Point(12, 6);
            grdColorConfig.MainView = viewColorConfig;
            grdColorConfig.Name = "grdColorConfig";
            grdColorConfig.Size = new System.Drawing.Size(618, 403);
            grdColorConfig.TabIndex = 9;
            grdColorConfig.ViewCollection.AddRange(new BaseView[] {
            viewColorConfig,
            gridView1});
            // 
            // viewColorConfig
            // 
            viewColorConfig.GridControl = grdColorConfig;
            viewColorConfig.Name = "viewColorConfig";
            viewColorConfig.OptionsDetail.EnableMasterViewMode = false;
            viewColorConfig.OptionsView.RowAutoHeight = true;
            viewColorConfig.OptionsView.ShowDetailButtons = false;
            viewColorConfig.OptionsView.ShowGroupPanel = false;
            // 
            // gridView1
            // 
            gridView1.GridControl = grdColorConfig;
            gridView1.Name = "gridView1";
            // 
            // StatusConfigForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(642, 450);
            Controls.Add(grdColorConfig);
            Controls.Add(cmdCancel);
            Controls.Add(cmdOK);
            IconOptions.ShowIcon = false;
            Name = "StatusConfigForm";
            Text = "Configuração Status do Documento";
            ((System.ComponentModel.ISupportInitialize)grdColorConfig).EndInit();
            ((System.ComponentModel.ISupportInitialize)viewColorConfig).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
            ResumeLayout(false);
        }



        #endregion
    }
}
