namespace InvoiceOne.UI.Settings
{
    partial class RelevanceIndicatorForm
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


        private Nampula.UI.DataGrid grdIndRelevance;
        private DevExpress.XtraGrid.Views.Grid.GridView viewIndRelevance;
        private Nampula.UI.Button cmdOK;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.StaticText lblCompany;
        private Nampula.UI.Button ordeByUpInFoundByButton;
        private Nampula.UI.Button ordeByDownInFoundByButton;
        private Nampula.UI.Button cmdNovo;
        private Nampula.UI.Button btnRemover;
        private Nampula.UI.Button editarBtn;
        private Nampula.UI.Button btnExcel;
        private Nampula.UI.Button foundByInResetButton;
        private Nampula.UI.Button listarBtn;
        private System.ComponentModel.BackgroundWorker importExelWorker;
        private Nampula.UI.Button cancelBtn;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelevanceIndicatorForm));
            this.grdIndRelevance = new Nampula.UI.DataGrid();
            this.viewIndRelevance = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmdOK = new Nampula.UI.Button();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.lblCompany = new Nampula.UI.StaticText();
            this.ordeByUpInFoundByButton = new Nampula.UI.Button();
            this.ordeByDownInFoundByButton = new Nampula.UI.Button();
            this.cmdNovo = new Nampula.UI.Button();
            this.btnRemover = new Nampula.UI.Button();
            this.editarBtn = new Nampula.UI.Button();
            this.btnExcel = new Nampula.UI.Button();
            this.foundByInResetButton = new Nampula.UI.Button();
            this.listarBtn = new Nampula.UI.Button();
            this.importExelWorker = new System.ComponentModel.BackgroundWorker();
            this.cancelBtn = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdIndRelevance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewIndRelevance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grdIndRelevance
            // 
            this.grdIndRelevance.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdIndRelevance.DontSavePosition = false;
            this.grdIndRelevance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdIndRelevance.Location = new System.Drawing.Point(10, 35);
            this.grdIndRelevance.MainView = this.viewIndRelevance;
            this.grdIndRelevance.Name = "grdIndRelevance";
            this.grdIndRelevance.Size = new System.Drawing.Size(619, 282);
            this.grdIndRelevance.TabIndex = 27;
            this.grdIndRelevance.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewIndRelevance});
            // 
            // viewIndRelevance
            // 
            this.viewIndRelevance.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewIndRelevance.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewIndRelevance.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewIndRelevance.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewIndRelevance.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewIndRelevance.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewIndRelevance.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewIndRelevance.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewIndRelevance.GridControl = this.grdIndRelevance;
            this.viewIndRelevance.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewIndRelevance.Name = "viewIndRelevance";
            this.viewIndRelevance.OptionsCustomization.AllowFilter = false;
            this.viewIndRelevance.OptionsDetail.AllowZoomDetail = false;
            this.viewIndRelevance.OptionsDetail.EnableMasterViewMode = false;
            this.viewIndRelevance.OptionsDetail.ShowDetailTabs = false;
            this.viewIndRelevance.OptionsDetail.SmartDetailExpand = false;
            this.viewIndRelevance.OptionsView.ShowDetailButtons = false;
            this.viewIndRelevance.OptionsView.ShowGroupPanel = false;
            this.viewIndRelevance.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewIndRelevance_CellValueChanged);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdOK.Location = new System.Drawing.Point(10, 325);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 22);
            this.cmdOK.TabIndex = 23;
            this.cmdOK.Text = "&OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(205, 12);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyName.Properties.Appearance.Options.UseBackColor = true;
            this.txtCompanyName.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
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
            this.txtCompanyName.Size = new System.Drawing.Size(250, 17);
            this.txtCompanyName.TabIndex = 30;
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.Enabled = false;
            this.txtCompanyId.Location = new System.Drawing.Point(124, 12);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyId.Properties.Appearance.Options.UseBackColor = true;
            this.txtCompanyId.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AutoHeight = false;
            this.txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Size = new System.Drawing.Size(75, 17);
            this.txtCompanyId.TabIndex = 29;
            this.txtCompanyId.EditValueChanged += new System.EventHandler(this.txtCompanyId_EditValueChanged);
            // 
            // lblCompany
            // 
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(10, 12);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(114, 17);
            this.lblCompany.TabIndex = 28;
            this.lblCompany.Text = "Empresa";
            // 
            // ordeByUpInFoundByButton
            // 
            this.ordeByUpInFoundByButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ordeByUpInFoundByButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ordeByUpInFoundByButton.ImageOptions.Image")));
            this.ordeByUpInFoundByButton.Location = new System.Drawing.Point(635, 35);
            this.ordeByUpInFoundByButton.Name = "ordeByUpInFoundByButton";
            this.ordeByUpInFoundByButton.Size = new System.Drawing.Size(25, 28);
            this.ordeByUpInFoundByButton.TabIndex = 31;
            this.ordeByUpInFoundByButton.Click += new System.EventHandler(this.ordeByUpInFoundByButton_Click);
            // 
            // ordeByDownInFoundByButton
            // 
            this.ordeByDownInFoundByButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ordeByDownInFoundByButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ordeByDownInFoundByButton.ImageOptions.Image")));
            this.ordeByDownInFoundByButton.Location = new System.Drawing.Point(635, 69);
            this.ordeByDownInFoundByButton.Name = "ordeByDownInFoundByButton";
            this.ordeByDownInFoundByButton.Size = new System.Drawing.Size(25, 28);
            this.ordeByDownInFoundByButton.TabIndex = 32;
            this.ordeByDownInFoundByButton.Click += new System.EventHandler(this.ordeByDownInFoundByButton_Click);
            // 
            // cmdNovo
            // 
            this.cmdNovo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNovo.Location = new System.Drawing.Point(304, 325);
            this.cmdNovo.Name = "cmdNovo";
            this.cmdNovo.Size = new System.Drawing.Size(79, 23);
            this.cmdNovo.TabIndex = 69;
            this.cmdNovo.Text = "&Novo";
            this.cmdNovo.Click += new System.EventHandler(this.cmdNovo_Click);
            // 
            // btnRemover
            // 
            this.btnRemover.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemover.Location = new System.Drawing.Point(474, 325);
            this.btnRemover.Name = "btnRemover";
            this.btnRemover.Size = new System.Drawing.Size(75, 23);
            this.btnRemover.TabIndex = 70;
            this.btnRemover.Text = "&Remover";
            this.btnRemover.Click += new System.EventHandler(this.btnRemover_Click);
            // 
            // editarBtn
            // 
            this.editarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editarBtn.Location = new System.Drawing.Point(389, 325);
            this.editarBtn.Name = "editarBtn";
            this.editarBtn.Size = new System.Drawing.Size(79, 23);
            this.editarBtn.TabIndex = 72;
            this.editarBtn.Text = "&Editar";
            this.editarBtn.Click += new System.EventHandler(this.editarBtn_Click);
            // 
            // btnExcel
            // 
            this.btnExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExcel.Location = new System.Drawing.Point(554, 325);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(75, 23);
            this.btnExcel.TabIndex = 73;
            this.btnExcel.Text = "&Excel";
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            // 
            // foundByInResetButton
            // 
            this.foundByInResetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.foundByInResetButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("foundByInResetButton.ImageOptions.Image")));
            this.foundByInResetButton.Location = new System.Drawing.Point(635, 103);
            this.foundByInResetButton.Name = "foundByInResetButton";
            this.foundByInResetButton.Size = new System.Drawing.Size(25, 28);
            this.foundByInResetButton.TabIndex = 75;
            this.foundByInResetButton.Click += new System.EventHandler(this.foundByInResetButton_Click);
            // 
            // listarBtn
            // 
            this.listarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.listarBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.listarBtn.Location = new System.Drawing.Point(554, 7);
            this.listarBtn.Name = "listarBtn";
            this.listarBtn.Size = new System.Drawing.Size(75, 22);
            this.listarBtn.TabIndex = 76;
            this.listarBtn.Text = "Listar";
            this.listarBtn.Click += new System.EventHandler(this.listarBtn_Click);
            // 
            // importExelWorker
            // 
            this.importExelWorker.WorkerReportsProgress = true;
            this.importExelWorker.WorkerSupportsCancellation = true;
            this.importExelWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importExelWorker_DoWork);
            this.importExelWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.importExelWorker_RunWorkerCompleted);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(91, 325);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 22);
            this.cancelBtn.TabIndex = 77;
            this.cancelBtn.Text = "&Cancelar";
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // RelevanceIndicatorForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 359);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.listarBtn);
            this.Controls.Add(this.foundByInResetButton);
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.editarBtn);
            this.Controls.Add(this.btnRemover);
            this.Controls.Add(this.cmdNovo);
            this.Controls.Add(this.ordeByDownInFoundByButton);
            this.Controls.Add(this.ordeByUpInFoundByButton);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.grdIndRelevance);
            this.Controls.Add(this.cmdOK);
            this.Name = "RelevanceIndicatorForm";
            this.Text = "Código de Benefício Fiscal / Indicador de Escala Relevante";
            ((System.ComponentModel.ISupportInitialize)(this.grdIndRelevance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewIndRelevance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
