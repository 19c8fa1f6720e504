namespace InvoiceOne.UI.Settings
{
    partial class CargaTributariaIbptForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cargatribGrid = new Nampula.UI.DataGrid();
            this.cargaTribView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.btnExcel = new Nampula.UI.Button();
            this.importExelWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.cargatribGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cargaTribView)).BeginInit();
            this.SuspendLayout();
            // 
            // cargatribGrid
            // 
            this.cargatribGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cargatribGrid.DontSavePosition = false;
            this.cargatribGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cargatribGrid.Location = new System.Drawing.Point(-1, 0);
            this.cargatribGrid.MainView = this.cargaTribView;
            this.cargatribGrid.Name = "cargatribGrid";
            this.cargatribGrid.Size = new System.Drawing.Size(847, 412);
            this.cargatribGrid.TabIndex = 2;
            this.cargatribGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.cargaTribView});
            // 
            // cargaTribView
            // 
            this.cargaTribView.GridControl = this.cargatribGrid;
            this.cargaTribView.Name = "cargaTribView";
            this.cargaTribView.OptionsView.ColumnAutoWidth = false;
            this.cargaTribView.OptionsView.ShowDetailButtons = false;
            this.cargaTribView.OptionsView.ShowGroupPanel = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(93, 421);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(12, 421);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 10;
            this.cmdOk.Text = "Atualizar";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // btnExcel
            // 
            this.btnExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExcel.Location = new System.Drawing.Point(771, 421);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(75, 23);
            this.btnExcel.TabIndex = 846;
            this.btnExcel.Text = "Excel";
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            // 
            // importExelWorker
            // 
            this.importExelWorker.WorkerReportsProgress = true;
            this.importExelWorker.WorkerSupportsCancellation = true;
            this.importExelWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importExelWorker_DoWork);
            this.importExelWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.importExelWorker_RunWorkerCompleted);
            // 
            // CargaTributariaIbptForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(847, 456);
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cargatribGrid);
            this.IconOptions.ShowIcon = false;
            this.Name = "CargaTributariaIbptForm";
            this.Text = "Carga Tributária IBPT";
            this.Shown += new System.EventHandler(this.CargaTributariaIbptForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.cargatribGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cargaTribView)).EndInit();
            this.ResumeLayout(false);
        }

        private Nampula.UI.DataGrid cargatribGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView cargaTribView;
        private Nampula.UI.Button btnCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button btnExcel;
        private System.ComponentModel.BackgroundWorker importExelWorker;
    }
}
