namespace InvoiceOne.UI.SboForms
{
    partial class frmImporter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.spliContainer1 = new Nampula.UI.SpliContainer();
            this.txtLineNum = new Nampula.UI.EditText();
            this.txtItemName = new Nampula.UI.EditText();
            this.lblItem = new Nampula.UI.StaticText();
            this.txtItemCode = new Nampula.UI.EditText();
            this.cmdOk = new Nampula.UI.Button();
            this.cmdCancel = new Nampula.UI.Button();
            this.grdAdd = new Nampula.UI.DataGrid();
            this.viewAdd = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.grdImp = new Nampula.UI.DataGrid();
            this.viewImp = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).BeginInit();
            this.spliContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtLineNum.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItemName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItemCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdImp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewImp)).BeginInit();
            this.SuspendLayout();
            // 
            // spliContainer1
            // 
            this.spliContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer1.Horizontal = false;
            this.spliContainer1.Location = new System.Drawing.Point(8, 30);
            this.spliContainer1.Name = "spliContainer1";
            // 
            // spliContainer1.Panel1
            // 
            this.spliContainer1.Panel1.Controls.Add(this.grdImp);
            this.spliContainer1.Panel1.Text = "Panel1";
            // 
            // spliContainer1.Panel2
            // 
            this.spliContainer1.Panel2.Controls.Add(this.grdAdd);
            this.spliContainer1.Panel2.Text = "Panel2";
            this.spliContainer1.Size = new System.Drawing.Size(586, 302);
            this.spliContainer1.SplitterPosition = 148;
            this.spliContainer1.TabIndex = 0;
            this.spliContainer1.Text = "spliContainer1";
            // 
            // txtLineNum
            // 
            this.txtLineNum.DataSourceInformation = null;
            this.txtLineNum.Enabled = false;
            this.txtLineNum.Location = new System.Drawing.Point(133, 7);
            this.txtLineNum.Name = "txtLineNum";
            this.txtLineNum.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtLineNum.Properties.Appearance.Options.UseFont = true;
            this.txtLineNum.Properties.Appearance.Options.UseTextOptions = true;
            this.txtLineNum.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtLineNum.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtLineNum.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtLineNum.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtLineNum.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtLineNum.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtLineNum.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtLineNum.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtLineNum.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtLineNum.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtLineNum.Properties.AutoHeight = false;
            this.txtLineNum.Properties.DisplayFormat.FormatString = "f0";
            this.txtLineNum.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtLineNum.Properties.EditFormat.FormatString = "f0";
            this.txtLineNum.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtLineNum.Size = new System.Drawing.Size(41, 17);
            this.txtLineNum.TabIndex = 1;
            // 
            // txtItemName
            // 
            this.txtItemName.DataSourceInformation = null;
            this.txtItemName.Enabled = false;
            this.txtItemName.Location = new System.Drawing.Point(261, 7);
            this.txtItemName.Name = "txtItemName";
            this.txtItemName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtItemName.Properties.Appearance.Options.UseFont = true;
            this.txtItemName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtItemName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtItemName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtItemName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtItemName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtItemName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtItemName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtItemName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtItemName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtItemName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtItemName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtItemName.Properties.AutoHeight = false;
            this.txtItemName.Properties.DisplayFormat.FormatString = "f0";
            this.txtItemName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtItemName.Properties.EditFormat.FormatString = "f0";
            this.txtItemName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtItemName.Size = new System.Drawing.Size(333, 17);
            this.txtItemName.TabIndex = 2;
            // 
            // lblItem
            // 
            this.lblItem.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblItem.LinkedTo = this.txtItemName;
            this.lblItem.Location = new System.Drawing.Point(9, 7);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(252, 17);
            this.lblItem.TabIndex = 3;
            this.lblItem.Text = "Linha do Documento";
            // 
            // txtItemCode
            // 
            this.txtItemCode.DataSourceInformation = null;
            this.txtItemCode.Enabled = false;
            this.txtItemCode.Location = new System.Drawing.Point(178, 7);
            this.txtItemCode.Name = "txtItemCode";
            this.txtItemCode.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtItemCode.Properties.Appearance.Options.UseFont = true;
            this.txtItemCode.Properties.Appearance.Options.UseTextOptions = true;
            this.txtItemCode.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtItemCode.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtItemCode.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtItemCode.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtItemCode.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtItemCode.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtItemCode.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtItemCode.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtItemCode.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtItemCode.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtItemCode.Properties.AutoHeight = false;
            this.txtItemCode.Properties.DisplayFormat.FormatString = "f0";
            this.txtItemCode.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtItemCode.Properties.EditFormat.FormatString = "f0";
            this.txtItemCode.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtItemCode.Size = new System.Drawing.Size(79, 17);
            this.txtItemCode.TabIndex = 4;
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(8, 338);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 19);
            this.cmdOk.TabIndex = 5;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(89, 338);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 19);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // grdAdd
            // 
            this.grdAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdAdd.DontSavePosition = false;
            this.grdAdd.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdAdd.Location = new System.Drawing.Point(0, 0);
            this.grdAdd.MainView = this.viewAdd;
            this.grdAdd.Name = "grdAdd";
            this.grdAdd.Size = new System.Drawing.Size(586, 148);
            this.grdAdd.TabIndex = 2;
            this.grdAdd.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewAdd});
            // 
            // viewAdd
            // 
            this.viewAdd.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewAdd.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewAdd.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewAdd.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewAdd.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewAdd.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewAdd.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewAdd.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewAdd.GridControl = this.grdAdd;
            this.viewAdd.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewAdd.Name = "viewAdd";
            this.viewAdd.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewAdd.OptionsSelection.MultiSelect = true;
            this.viewAdd.OptionsView.ColumnAutoWidth = false;
            this.viewAdd.OptionsView.ShowFooter = true;
            this.viewAdd.OptionsView.ShowGroupPanel = false;
            this.viewAdd.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.viewAdd_ShowingEditor);
            this.viewAdd.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewAdd_CellValueChanged);
            // 
            // grdImp
            // 
            this.grdImp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdImp.DontSavePosition = false;
            this.grdImp.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdImp.Location = new System.Drawing.Point(0, 0);
            this.grdImp.MainView = this.viewImp;
            this.grdImp.Name = "grdImp";
            this.grdImp.Size = new System.Drawing.Size(586, 148);
            this.grdImp.TabIndex = 2;
            this.grdImp.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewImp});
            // 
            // viewImp
            // 
            this.viewImp.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewImp.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewImp.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewImp.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewImp.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewImp.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewImp.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewImp.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewImp.GridControl = this.grdImp;
            this.viewImp.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewImp.Name = "viewImp";
            this.viewImp.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewImp.OptionsSelection.MultiSelect = true;
            this.viewImp.OptionsView.ColumnAutoWidth = false;
            this.viewImp.OptionsView.ShowFooter = true;
            this.viewImp.OptionsView.ShowGroupPanel = false;
            this.viewImp.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewImp_FocusedRowChanged);
            this.viewImp.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewImp_CellValueChanging);
            // 
            // frmImporter
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(610, 363);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.txtItemCode);
            this.Controls.Add(this.txtItemName);
            this.Controls.Add(this.txtLineNum);
            this.Controls.Add(this.spliContainer1);
            this.Controls.Add(this.lblItem);
            this.Name = "frmImporter";
            this.Text = "Despesas de Importação";
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).EndInit();
            this.spliContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtLineNum.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItemName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItemCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdImp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewImp)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private Nampula.UI.SpliContainer spliContainer1;
        private Nampula.UI.EditText txtItemName;
        private Nampula.UI.EditText txtLineNum;
        private Nampula.UI.EditText txtItemCode;
        private Nampula.UI.StaticText lblItem;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.DataGrid grdAdd;
        private DevExpress.XtraGrid.Views.Grid.GridView viewAdd;
        private Nampula.UI.DataGrid grdImp;
        private DevExpress.XtraGrid.Views.Grid.GridView viewImp;
        private Nampula.DI.B1.Documents.Line line;
        private int companyId;
    }
}
