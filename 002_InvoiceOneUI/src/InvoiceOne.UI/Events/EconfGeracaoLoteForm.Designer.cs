namespace InvoiceOne.UI.Events
{
    partial class EconfGeracaoLoteForm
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
            this.ImportarExcelBtn = new Nampula.UI.Button();
            this.BaixarModeloBtn = new Nampula.UI.Button();
            this.GerarEconfBtn = new Nampula.UI.Button();
            this.RemoverSelecionadosBtn = new Nampula.UI.Button();
            this.FecharBtn = new Nampula.UI.Button();
            this.lblCompany = new Nampula.UI.StaticText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.LoteEconfGrid = new Nampula.UI.DataGrid();
            this.LoteEconfView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoteEconfGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoteEconfView)).BeginInit();
            this.SuspendLayout();
            // 
            // ImportarExcelBtn
            // 
            this.ImportarExcelBtn.Location = new System.Drawing.Point(12, 41);
            this.ImportarExcelBtn.Name = "ImportarExcelBtn";
            this.ImportarExcelBtn.Size = new System.Drawing.Size(110, 21);
            this.ImportarExcelBtn.TabIndex = 10;
            this.ImportarExcelBtn.Text = "Importar";
            this.ImportarExcelBtn.Click += new System.EventHandler(this.ImportarExcelBtn_Click);
            // 
            // BaixarModeloBtn
            // 
            this.BaixarModeloBtn.Location = new System.Drawing.Point(127, 41);
            this.BaixarModeloBtn.Name = "BaixarModeloBtn";
            this.BaixarModeloBtn.Size = new System.Drawing.Size(110, 21);
            this.BaixarModeloBtn.TabIndex = 15;
            this.BaixarModeloBtn.Text = "Modelo Planilha";
            this.BaixarModeloBtn.Click += new System.EventHandler(this.BaixarModeloBtn_Click);
            // 
            // GerarEconfBtn
            // 
            this.GerarEconfBtn.Location = new System.Drawing.Point(677, 418);
            this.GerarEconfBtn.Name = "GerarEconfBtn";
            this.GerarEconfBtn.Size = new System.Drawing.Size(110, 21);
            this.GerarEconfBtn.TabIndex = 12;
            this.GerarEconfBtn.Text = "Gerar ECONF";
            this.GerarEconfBtn.Click += new System.EventHandler(this.GerarEconfBtn_Click);
            // 
            // RemoverSelecionadosBtn
            // 
            this.RemoverSelecionadosBtn.Location = new System.Drawing.Point(242, 41);
            this.RemoverSelecionadosBtn.Name = "RemoverSelecionadosBtn";
            this.RemoverSelecionadosBtn.Size = new System.Drawing.Size(110, 21);
            this.RemoverSelecionadosBtn.TabIndex = 11;
            this.RemoverSelecionadosBtn.Text = "Remover";
            this.RemoverSelecionadosBtn.Click += new System.EventHandler(this.RemoverSelecionadosBtn_Click);
            // 
            // FecharBtn
            // 
            this.FecharBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.FecharBtn.Location = new System.Drawing.Point(12, 418);
            this.FecharBtn.Name = "FecharBtn";
            this.FecharBtn.Size = new System.Drawing.Size(85, 23);
            this.FecharBtn.TabIndex = 14;
            this.FecharBtn.Text = "Fechar";
            this.FecharBtn.Click += new System.EventHandler(this.FecharBtn_Click);
            // 
            // lblCompany
            // 
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(12, 12);
            this.lblCompany.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(112, 17);
            this.lblCompany.TabIndex = 10060;
            this.lblCompany.Text = "Empresa";
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtCompanyId.Location = new System.Drawing.Point(124, 12);
            this.txtCompanyId.Margin = new System.Windows.Forms.Padding(4);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Properties.AllowMouseWheel = false;
            this.txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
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
            this.txtCompanyId.Size = new System.Drawing.Size(120, 17);
            this.txtCompanyId.TabIndex = 1;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(245, 12);
            this.txtCompanyName.Margin = new System.Windows.Forms.Padding(4);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyName.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AutoHeight = false;
            this.txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtCompanyName.Size = new System.Drawing.Size(542, 17);
            this.txtCompanyName.TabIndex = 2;
            // 
            // LoteEconfGrid
            // 
            this.LoteEconfGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LoteEconfGrid.DontSavePosition = false;
            this.LoteEconfGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.LoteEconfGrid.Location = new System.Drawing.Point(12, 68);
            this.LoteEconfGrid.MainView = this.LoteEconfView;
            this.LoteEconfGrid.Name = "LoteEconfGrid";
            this.LoteEconfGrid.Size = new System.Drawing.Size(775, 344);
            this.LoteEconfGrid.TabIndex = 13;
            this.LoteEconfGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.LoteEconfView});
            // 
            // LoteEconfView
            // 
            this.LoteEconfView.GridControl = this.LoteEconfGrid;
            this.LoteEconfView.Name = "LoteEconfView";
            this.LoteEconfView.OptionsFind.AlwaysVisible = true;
            this.LoteEconfView.OptionsView.ColumnAutoWidth = false;
            this.LoteEconfView.OptionsView.RowAutoHeight = true;
            this.LoteEconfView.OptionsView.ShowGroupPanel = false;
            // 
            // EconfGeracaoLoteForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(799, 453);
            this.Controls.Add(this.LoteEconfGrid);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.ImportarExcelBtn);
            this.Controls.Add(this.BaixarModeloBtn);
            this.Controls.Add(this.RemoverSelecionadosBtn);
            this.Controls.Add(this.GerarEconfBtn);
            this.Controls.Add(this.FecharBtn);
            this.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.IconOptions.ShowIcon = false;
            this.MaximumSize = new System.Drawing.Size(801, 486);
            this.MinimumSize = new System.Drawing.Size(801, 486);
            this.Name = "EconfGeracaoLoteForm";
            this.Text = "ECONF - Geração";
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoteEconfGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoteEconfView)).EndInit();
            this.ResumeLayout(false);
        }

        private Nampula.UI.Button ImportarExcelBtn;
        private Nampula.UI.Button BaixarModeloBtn;
        private Nampula.UI.Button GerarEconfBtn;
        private Nampula.UI.Button RemoverSelecionadosBtn;
        private Nampula.UI.Button FecharBtn;
        private Nampula.UI.StaticText lblCompany;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.DataGrid LoteEconfGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView LoteEconfView;
    }
}
