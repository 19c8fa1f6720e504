namespace InvoiceOne.UI.Settings
{
    partial class ReplicarConfiguracaoForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.chkTudo = new Nampula.UI.CheckBox();
            this.chckLogo = new Nampula.UI.CheckBox();
            this.chckDadosWeb = new Nampula.UI.CheckBox();
            this.chckEmail = new Nampula.UI.CheckBox();
            this.chckDanfeCustomizado = new Nampula.UI.CheckBox();
            this.btnOk = new Nampula.UI.Button();
            this.button1 = new Nampula.UI.Button();
            this.lblCompanies = new Nampula.UI.StaticText();
            this.grdEntidades = new Nampula.UI.DataGrid();
            this.viewEntidades = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.definicaoDoProvedorCheckBox = new Nampula.UI.CheckBox();
            this.verificarLicenciamentoCheckBox = new Nampula.UI.CheckBox();
            this.txtCompanyName = new Nampula.UI.EditText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.lblCompany = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)(this.grdEntidades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEntidades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // chkTudo
            // 
            this.chkTudo.AutoSize = true;
            this.chkTudo.DataSourceInformation = null;
            this.chkTudo.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkTudo.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.chkTudo.Location = new System.Drawing.Point(15, 35);
            this.chkTudo.Name = "chkTudo";
            this.chkTudo.Size = new System.Drawing.Size(107, 17);
            this.chkTudo.TabIndex = 10075;
            this.chkTudo.Text = "Selecionar Todos";
            this.chkTudo.UseVisualStyleBackColor = true;
            this.chkTudo.CheckedChanged += new System.EventHandler(this.chkEmpresaNaoContribuinteIcms_CheckedChanged);
            // 
            // chckLogo
            // 
            this.chckLogo.AutoSize = true;
            this.chckLogo.DataSourceInformation = null;
            this.chckLogo.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chckLogo.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.chckLogo.Location = new System.Drawing.Point(15, 58);
            this.chckLogo.Name = "chckLogo";
            this.chckLogo.Size = new System.Drawing.Size(78, 17);
            this.chckLogo.TabIndex = 10075;
            this.chckLogo.Text = "Logomarca";
            this.chckLogo.UseVisualStyleBackColor = true;
            // 
            // chckDadosWeb
            // 
            this.chckDadosWeb.AutoSize = true;
            this.chckDadosWeb.DataSourceInformation = null;
            this.chckDadosWeb.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chckDadosWeb.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.chckDadosWeb.Location = new System.Drawing.Point(15, 81);
            this.chckDadosWeb.Name = "chckDadosWeb";
            this.chckDadosWeb.Size = new System.Drawing.Size(108, 17);
            this.chckDadosWeb.TabIndex = 10075;
            this.chckDadosWeb.Text = "Dados WebClient";
            this.chckDadosWeb.UseVisualStyleBackColor = true;
            // 
            // chckEmail
            // 
            this.chckEmail.AutoSize = true;
            this.chckEmail.DataSourceInformation = null;
            this.chckEmail.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chckEmail.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.chckEmail.Location = new System.Drawing.Point(15, 104);
            this.chckEmail.Name = "chckEmail";
            this.chckEmail.Size = new System.Drawing.Size(141, 17);
            this.chckEmail.TabIndex = 10075;
            this.chckEmail.Text = "Configurações de e-mail";
            this.chckEmail.UseVisualStyleBackColor = true;
            // 
            // chckDanfeCustomizado
            // 
            this.chckDanfeCustomizado.AutoSize = true;
            this.chckDanfeCustomizado.DataSourceInformation = null;
            this.chckDanfeCustomizado.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chckDanfeCustomizado.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.chckDanfeCustomizado.Location = new System.Drawing.Point(253, 81);
            this.chckDanfeCustomizado.Name = "chckDanfeCustomizado";
            this.chckDanfeCustomizado.Size = new System.Drawing.Size(191, 17);
            this.chckDanfeCustomizado.TabIndex = 10075;
            this.chckDanfeCustomizado.Text = "Configurações Danfe Customizado";
            this.chckDanfeCustomizado.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.Location = new System.Drawing.Point(15, 431);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 10076;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(96, 431);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 10076;
            this.button1.Text = "Cancelar";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblCompanies
            // 
            this.lblCompanies.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompanies.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompanies.LinkedTo = null;
            this.lblCompanies.Location = new System.Drawing.Point(15, 124);
            this.lblCompanies.Name = "lblCompanies";
            this.lblCompanies.Size = new System.Drawing.Size(117, 13);
            this.lblCompanies.TabIndex = 10078;
            this.lblCompanies.Text = "Lista de Empresas :";
            // 
            // grdEntidades
            // 
            this.grdEntidades.DontSavePosition = false;
            this.grdEntidades.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdEntidades.Location = new System.Drawing.Point(15, 140);
            this.grdEntidades.MainView = this.viewEntidades;
            this.grdEntidades.Name = "grdEntidades";
            this.grdEntidades.Size = new System.Drawing.Size(698, 285);
            this.grdEntidades.TabIndex = 10079;
            this.grdEntidades.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewEntidades,
            this.gridView2});
            // 
            // viewEntidades
            // 
            this.viewEntidades.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEntidades.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewEntidades.Appearance.FocusedCell.Options.UseBackColor = true;
            this.viewEntidades.Appearance.FocusedCell.Options.UseForeColor = true;
            this.viewEntidades.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEntidades.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewEntidades.Appearance.FocusedRow.Options.UseBackColor = true;
            this.viewEntidades.Appearance.FocusedRow.Options.UseForeColor = true;
            this.viewEntidades.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEntidades.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewEntidades.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.viewEntidades.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.viewEntidades.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.viewEntidades.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewEntidades.Appearance.SelectedRow.Options.UseBackColor = true;
            this.viewEntidades.Appearance.SelectedRow.Options.UseForeColor = true;
            this.viewEntidades.GridControl = this.grdEntidades;
            this.viewEntidades.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewEntidades.Name = "viewEntidades";
            this.viewEntidades.OptionsSelection.CheckBoxSelectorColumnWidth = 20;
            this.viewEntidades.OptionsSelection.MultiSelect = true;
            this.viewEntidades.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.viewEntidades.OptionsView.ColumnAutoWidth = false;
            this.viewEntidades.OptionsView.ShowDetailButtons = false;
            this.viewEntidades.OptionsView.ShowGroupPanel = false;
            // 
            // gridView2
            // 
            this.gridView2.GridControl = this.grdEntidades;
            this.gridView2.Name = "gridView2";
            // 
            // definicaoDoProvedorCheckBox
            // 
            this.definicaoDoProvedorCheckBox.AutoSize = true;
            this.definicaoDoProvedorCheckBox.DataSourceInformation = null;
            this.definicaoDoProvedorCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.definicaoDoProvedorCheckBox.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.definicaoDoProvedorCheckBox.Location = new System.Drawing.Point(253, 35);
            this.definicaoDoProvedorCheckBox.Name = "definicaoDoProvedorCheckBox";
            this.definicaoDoProvedorCheckBox.Size = new System.Drawing.Size(132, 17);
            this.definicaoDoProvedorCheckBox.TabIndex = 10080;
            this.definicaoDoProvedorCheckBox.Text = "Definição do Provedor";
            this.definicaoDoProvedorCheckBox.UseVisualStyleBackColor = true;
            // 
            // verificarLicenciamentoCheckBox
            // 
            this.verificarLicenciamentoCheckBox.AutoSize = true;
            this.verificarLicenciamentoCheckBox.DataSourceInformation = null;
            this.verificarLicenciamentoCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.verificarLicenciamentoCheckBox.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.verificarLicenciamentoCheckBox.Location = new System.Drawing.Point(253, 58);
            this.verificarLicenciamentoCheckBox.Name = "verificarLicenciamentoCheckBox";
            this.verificarLicenciamentoCheckBox.Size = new System.Drawing.Size(135, 17);
            this.verificarLicenciamentoCheckBox.TabIndex = 10081;
            this.verificarLicenciamentoCheckBox.Text = "Verificar Licenciamento";
            this.verificarLicenciamentoCheckBox.UseVisualStyleBackColor = true;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Enabled = false;
            this.txtCompanyName.Location = new System.Drawing.Point(191, 12);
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
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AutoHeight = false;
            this.txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Size = new System.Drawing.Size(250, 17);
            this.txtCompanyName.TabIndex = 10084;
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.Enabled = false;
            this.txtCompanyId.Location = new System.Drawing.Point(110, 12);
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
            this.txtCompanyId.TabIndex = 10083;
            // 
            // lblCompany
            // 
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(12, 12);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(98, 17);
            this.lblCompany.TabIndex = 10082;
            this.lblCompany.Text = "Empresa";
            // 
            // ReplicarConfiguracaoForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(725, 466);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.verificarLicenciamentoCheckBox);
            this.Controls.Add(this.definicaoDoProvedorCheckBox);
            this.Controls.Add(this.grdEntidades);
            this.Controls.Add(this.lblCompanies);
            this.Controls.Add(this.chkTudo);
            this.Controls.Add(this.chckDadosWeb);
            this.Controls.Add(this.chckLogo);
            this.Controls.Add(this.chckEmail);
            this.Controls.Add(this.chckDanfeCustomizado);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnOk);
            this.IconOptions.ShowIcon = false;
            this.Name = "ReplicarConfiguracaoForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Replicar Configurações";
            ((System.ComponentModel.ISupportInitialize)(this.grdEntidades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEntidades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Nampula.UI.CheckBox chkTudo;
        private Nampula.UI.CheckBox chckLogo;
        private Nampula.UI.CheckBox chckDadosWeb;
        private Nampula.UI.CheckBox chckEmail;
        private Nampula.UI.CheckBox chckDanfeCustomizado;
        private Nampula.UI.Button btnOk;
        private Nampula.UI.Button button1;
        private Nampula.UI.StaticText lblCompanies;
        private Nampula.UI.DataGrid grdEntidades;
        private DevExpress.XtraGrid.Views.Grid.GridView viewEntidades;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private Nampula.UI.CheckBox definicaoDoProvedorCheckBox;
        private Nampula.UI.CheckBox verificarLicenciamentoCheckBox;
        private Nampula.UI.EditText txtCompanyName;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.StaticText lblCompany;
    }
}
