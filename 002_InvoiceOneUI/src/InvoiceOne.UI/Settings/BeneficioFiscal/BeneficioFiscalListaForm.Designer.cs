namespace InvoiceOne.UI.Settings.BeneficioFiscal
{
    partial class BeneficioFiscalListaForm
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
            this.btnExcel = new Nampula.UI.Button();
            this.editarBtn = new Nampula.UI.Button();
            this.btnRemover = new Nampula.UI.Button();
            this.cmdNovo = new Nampula.UI.Button();
            this.grdBeneficio = new Nampula.UI.DataGrid();
            this.viewBeneficio = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmdOK = new Nampula.UI.Button();
            this.importExelWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.grdBeneficio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewBeneficio)).BeginInit();
            this.SuspendLayout();
            // 
            // btnExcel
            // 
            this.btnExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExcel.CausesValidation = false;
            this.btnExcel.Location = new System.Drawing.Point(552, 325);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(75, 23);
            this.btnExcel.TabIndex = 86;
            this.btnExcel.Text = "&Excel";
            this.btnExcel.WantFocus = false;
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            // 
            // editarBtn
            // 
            this.editarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editarBtn.CausesValidation = false;
            this.editarBtn.Location = new System.Drawing.Point(387, 325);
            this.editarBtn.Name = "editarBtn";
            this.editarBtn.Size = new System.Drawing.Size(79, 23);
            this.editarBtn.TabIndex = 85;
            this.editarBtn.Text = "&Editar";
            this.editarBtn.WantFocus = false;
            this.editarBtn.Click += new System.EventHandler(this.editarBtn_Click);
            // 
            // btnRemover
            // 
            this.btnRemover.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemover.CausesValidation = false;
            this.btnRemover.Location = new System.Drawing.Point(472, 325);
            this.btnRemover.Name = "btnRemover";
            this.btnRemover.Size = new System.Drawing.Size(75, 23);
            this.btnRemover.TabIndex = 84;
            this.btnRemover.Text = "&Remover";
            this.btnRemover.WantFocus = false;
            this.btnRemover.Click += new System.EventHandler(this.btnRemover_Click);
            // 
            // cmdNovo
            // 
            this.cmdNovo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNovo.CausesValidation = false;
            this.cmdNovo.Location = new System.Drawing.Point(302, 325);
            this.cmdNovo.Name = "cmdNovo";
            this.cmdNovo.Size = new System.Drawing.Size(79, 23);
            this.cmdNovo.TabIndex = 83;
            this.cmdNovo.Text = "&Novo";
            this.cmdNovo.WantFocus = false;
            this.cmdNovo.Click += new System.EventHandler(this.cmdNovo_Click);
            // 
            // grdBeneficio
            // 
            this.grdBeneficio.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grdBeneficio.DontSavePosition = false;
            this.grdBeneficio.Font = new System.Drawing.Font("Tahoma", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grdBeneficio.Location = new System.Drawing.Point(12, 12);
            this.grdBeneficio.MainView = this.viewBeneficio;
            this.grdBeneficio.Name = "grdBeneficio";
            this.grdBeneficio.Size = new System.Drawing.Size(615, 305);
            this.grdBeneficio.TabIndex = 79;
            this.grdBeneficio.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewBeneficio});
            // 
            // viewBeneficio
            // 
            this.viewBeneficio.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewBeneficio.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewBeneficio.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewBeneficio.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewBeneficio.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewBeneficio.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewBeneficio.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewBeneficio.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewBeneficio.GridControl = this.grdBeneficio;
            this.viewBeneficio.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewBeneficio.Name = "viewBeneficio";
            this.viewBeneficio.OptionsCustomization.AllowFilter = false;
            this.viewBeneficio.OptionsDetail.AllowZoomDetail = false;
            this.viewBeneficio.OptionsDetail.EnableMasterViewMode = false;
            this.viewBeneficio.OptionsDetail.ShowDetailTabs = false;
            this.viewBeneficio.OptionsDetail.SmartDetailExpand = false;
            this.viewBeneficio.OptionsView.ShowDetailButtons = false;
            this.viewBeneficio.OptionsView.ShowGroupPanel = false;
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdOK.Location = new System.Drawing.Point(12, 325);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 22);
            this.cmdOK.TabIndex = 78;
            this.cmdOK.Text = "&OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // importExelWorker
            // 
            this.importExelWorker.WorkerReportsProgress = true;
            this.importExelWorker.WorkerSupportsCancellation = true;
            this.importExelWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importExelWorker_DoWork);
            this.importExelWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.importExelWorker_RunWorkerCompleted);
            // 
            // BeneficioFiscalListaForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(639, 358);
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.editarBtn);
            this.Controls.Add(this.btnRemover);
            this.Controls.Add(this.cmdNovo);
            this.Controls.Add(this.grdBeneficio);
            this.Controls.Add(this.cmdOK);
            this.IconOptions.ShowIcon = false;
            this.Name = "BeneficioFiscalListaForm";
            this.Text = "Código do Benefício Fiscal por UF";
            ((System.ComponentModel.ISupportInitialize)(this.grdBeneficio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewBeneficio)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Nampula.UI.Button btnExcel;
        private Nampula.UI.Button editarBtn;
        private Nampula.UI.Button btnRemover;
        private Nampula.UI.Button cmdNovo;
        private Nampula.UI.DataGrid grdBeneficio;
        private DevExpress.XtraGrid.Views.Grid.GridView viewBeneficio;
        private Nampula.UI.Button cmdOK;
        private System.ComponentModel.BackgroundWorker importExelWorker;
    }
}
