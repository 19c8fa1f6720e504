namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    partial class ExportacaoIndiretaForm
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
            this.tblCompanyEdit = new Nampula.UI.TabControl();
            this.exportacaoPag = new DevExpress.XtraTab.XtraTabPage();
            this.grdExportacao = new Nampula.UI.DataGrid();
            this.viewExportacao = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnLog = new Nampula.UI.Button();
            this.btnEditar = new Nampula.UI.Button();
            this.removerBtn = new Nampula.UI.Button();
            this.novoBtn = new Nampula.UI.Button();
            this.utilizacoesPag = new DevExpress.XtraTab.XtraTabPage();
            this.grdUtilizacao = new Nampula.UI.DataGrid();
            this.viewUtilizacao = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.removerUtilizacaoBtn = new Nampula.UI.Button();
            this.novaUtilizacaoBtn = new Nampula.UI.Button();
            this.tblParametros = new DevExpress.XtraTab.XtraTabPage();
            this.logParamBtn = new Nampula.UI.Button();
            this.considerarUnidadeDeMedidaCheck = new Nampula.UI.CheckBox();
            this.cmdOk = new Nampula.UI.Button();
            this.cancelarBtn = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tblCompanyEdit)).BeginInit();
            this.tblCompanyEdit.SuspendLayout();
            this.exportacaoPag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdExportacao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewExportacao)).BeginInit();
            this.panel1.SuspendLayout();
            this.utilizacoesPag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdUtilizacao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewUtilizacao)).BeginInit();
            this.panel2.SuspendLayout();
            this.tblParametros.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblCompanyEdit
            // 
            this.tblCompanyEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tblCompanyEdit.AppearancePage.Header.Options.UseTextOptions = true;
            this.tblCompanyEdit.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tblCompanyEdit.Location = new System.Drawing.Point(12, 12);
            this.tblCompanyEdit.Name = "tblCompanyEdit";
            this.tblCompanyEdit.SelectedTabPage = this.exportacaoPag;
            this.tblCompanyEdit.Size = new System.Drawing.Size(569, 330);
            this.tblCompanyEdit.TabIndex = 18;
            this.tblCompanyEdit.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.exportacaoPag,
            this.utilizacoesPag,
            this.tblParametros});
            this.tblCompanyEdit.TabPageWidth = 110;
            // 
            // exportacaoPag
            // 
            this.exportacaoPag.Controls.Add(this.grdExportacao);
            this.exportacaoPag.Controls.Add(this.panel1);
            this.exportacaoPag.Name = "exportacaoPag";
            this.exportacaoPag.Size = new System.Drawing.Size(562, 303);
            this.exportacaoPag.Text = "Exportação Indireta";
            // 
            // grdExportacao
            // 
            this.grdExportacao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdExportacao.DontSavePosition = false;
            this.grdExportacao.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdExportacao.Location = new System.Drawing.Point(0, 0);
            this.grdExportacao.MainView = this.viewExportacao;
            this.grdExportacao.Name = "grdExportacao";
            this.grdExportacao.Size = new System.Drawing.Size(562, 274);
            this.grdExportacao.TabIndex = 5;
            this.grdExportacao.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewExportacao});
            // 
            // viewExportacao
            // 
            this.viewExportacao.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewExportacao.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewExportacao.Appearance.FocusedCell.Options.UseBackColor = true;
            this.viewExportacao.Appearance.FocusedCell.Options.UseForeColor = true;
            this.viewExportacao.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewExportacao.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewExportacao.Appearance.FocusedRow.Options.UseBackColor = true;
            this.viewExportacao.Appearance.FocusedRow.Options.UseForeColor = true;
            this.viewExportacao.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewExportacao.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewExportacao.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.viewExportacao.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.viewExportacao.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewExportacao.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewExportacao.Appearance.SelectedRow.Options.UseBackColor = true;
            this.viewExportacao.Appearance.SelectedRow.Options.UseForeColor = true;
            this.viewExportacao.GridControl = this.grdExportacao;
            this.viewExportacao.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewExportacao.Name = "viewExportacao";
            this.viewExportacao.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewExportacao.OptionsSelection.MultiSelect = true;
            this.viewExportacao.OptionsView.ColumnAutoWidth = false;
            this.viewExportacao.OptionsView.ShowDetailButtons = false;
            this.viewExportacao.OptionsView.ShowFooter = true;
            this.viewExportacao.OptionsView.ShowGroupPanel = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnLog);
            this.panel1.Controls.Add(this.btnEditar);
            this.panel1.Controls.Add(this.removerBtn);
            this.panel1.Controls.Add(this.novoBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 274);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(562, 29);
            this.panel1.TabIndex = 4;
            // 
            // btnLog
            // 
            this.btnLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnLog.Location = new System.Drawing.Point(484, 3);
            this.btnLog.Name = "btnLog";
            this.btnLog.Size = new System.Drawing.Size(75, 23);
            this.btnLog.TabIndex = 20;
            this.btnLog.Text = "Log";
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // btnEditar
            // 
            this.btnEditar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEditar.Location = new System.Drawing.Point(322, 4);
            this.btnEditar.Name = "btnEditar";
            this.btnEditar.Size = new System.Drawing.Size(75, 21);
            this.btnEditar.TabIndex = 32;
            this.btnEditar.Text = "Editar";
            this.btnEditar.Click += new System.EventHandler(this.btnEditar_Click);
            // 
            // removerBtn
            // 
            this.removerBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerBtn.Location = new System.Drawing.Point(403, 4);
            this.removerBtn.Name = "removerBtn";
            this.removerBtn.Size = new System.Drawing.Size(75, 21);
            this.removerBtn.TabIndex = 28;
            this.removerBtn.Text = "Remover";
            this.removerBtn.Click += new System.EventHandler(this.removerBtn_Click);
            // 
            // novoBtn
            // 
            this.novoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novoBtn.Location = new System.Drawing.Point(241, 4);
            this.novoBtn.Name = "novoBtn";
            this.novoBtn.Size = new System.Drawing.Size(75, 21);
            this.novoBtn.TabIndex = 23;
            this.novoBtn.Text = "Novo";
            this.novoBtn.Click += new System.EventHandler(this.novoBtn_Click);
            // 
            // utilizacoesPag
            // 
            this.utilizacoesPag.Controls.Add(this.grdUtilizacao);
            this.utilizacoesPag.Controls.Add(this.panel2);
            this.utilizacoesPag.Name = "utilizacoesPag";
            this.utilizacoesPag.Size = new System.Drawing.Size(562, 303);
            this.utilizacoesPag.Text = "Utilização";
            // 
            // grdUtilizacao
            // 
            this.grdUtilizacao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdUtilizacao.DontSavePosition = false;
            this.grdUtilizacao.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdUtilizacao.Location = new System.Drawing.Point(0, 0);
            this.grdUtilizacao.MainView = this.viewUtilizacao;
            this.grdUtilizacao.Name = "grdUtilizacao";
            this.grdUtilizacao.Size = new System.Drawing.Size(562, 274);
            this.grdUtilizacao.TabIndex = 6;
            this.grdUtilizacao.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewUtilizacao});
            // 
            // viewUtilizacao
            // 
            this.viewUtilizacao.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewUtilizacao.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewUtilizacao.Appearance.FocusedCell.Options.UseBackColor = true;
            this.viewUtilizacao.Appearance.FocusedCell.Options.UseForeColor = true;
            this.viewUtilizacao.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewUtilizacao.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewUtilizacao.Appearance.FocusedRow.Options.UseBackColor = true;
            this.viewUtilizacao.Appearance.FocusedRow.Options.UseForeColor = true;
            this.viewUtilizacao.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewUtilizacao.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewUtilizacao.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.viewUtilizacao.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.viewUtilizacao.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewUtilizacao.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewUtilizacao.Appearance.SelectedRow.Options.UseBackColor = true;
            this.viewUtilizacao.Appearance.SelectedRow.Options.UseForeColor = true;
            this.viewUtilizacao.GridControl = this.grdUtilizacao;
            this.viewUtilizacao.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewUtilizacao.Name = "viewUtilizacao";
            this.viewUtilizacao.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewUtilizacao.OptionsSelection.MultiSelect = true;
            this.viewUtilizacao.OptionsView.ColumnAutoWidth = false;
            this.viewUtilizacao.OptionsView.ShowDetailButtons = false;
            this.viewUtilizacao.OptionsView.ShowFooter = true;
            this.viewUtilizacao.OptionsView.ShowGroupPanel = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.removerUtilizacaoBtn);
            this.panel2.Controls.Add(this.novaUtilizacaoBtn);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 274);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(562, 29);
            this.panel2.TabIndex = 5;
            // 
            // removerUtilizacaoBtn
            // 
            this.removerUtilizacaoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerUtilizacaoBtn.Location = new System.Drawing.Point(484, 3);
            this.removerUtilizacaoBtn.Name = "removerUtilizacaoBtn";
            this.removerUtilizacaoBtn.Size = new System.Drawing.Size(75, 21);
            this.removerUtilizacaoBtn.TabIndex = 28;
            this.removerUtilizacaoBtn.Text = "Remover";
            this.removerUtilizacaoBtn.Click += new System.EventHandler(this.removerUtilizacaoBtn_Click);
            // 
            // novaUtilizacaoBtn
            // 
            this.novaUtilizacaoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novaUtilizacaoBtn.Location = new System.Drawing.Point(403, 3);
            this.novaUtilizacaoBtn.Name = "novaUtilizacaoBtn";
            this.novaUtilizacaoBtn.Size = new System.Drawing.Size(75, 21);
            this.novaUtilizacaoBtn.TabIndex = 23;
            this.novaUtilizacaoBtn.Text = "Novo";
            this.novaUtilizacaoBtn.Click += new System.EventHandler(this.novaUtilizacaoBtn_Click);
            // 
            // tblParametros
            // 
            this.tblParametros.Controls.Add(this.logParamBtn);
            this.tblParametros.Controls.Add(this.considerarUnidadeDeMedidaCheck);
            this.tblParametros.Name = "tblParametros";
            this.tblParametros.Size = new System.Drawing.Size(562, 303);
            this.tblParametros.Text = "Parâmetros";
            // 
            // logParamBtn
            // 
            this.logParamBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.logParamBtn.Location = new System.Drawing.Point(484, 277);
            this.logParamBtn.Name = "logParamBtn";
            this.logParamBtn.Size = new System.Drawing.Size(75, 23);
            this.logParamBtn.TabIndex = 21;
            this.logParamBtn.Text = "Log";
            this.logParamBtn.Click += new System.EventHandler(this.logParamBtn_Click);
            // 
            // considerarUnidadeDeMedidaCheck
            // 
            this.considerarUnidadeDeMedidaCheck.AutoSize = true;
            this.considerarUnidadeDeMedidaCheck.DataSourceInformation = null;
            this.considerarUnidadeDeMedidaCheck.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.considerarUnidadeDeMedidaCheck.Location = new System.Drawing.Point(3, 12);
            this.considerarUnidadeDeMedidaCheck.Name = "considerarUnidadeDeMedidaCheck";
            this.considerarUnidadeDeMedidaCheck.Size = new System.Drawing.Size(378, 17);
            this.considerarUnidadeDeMedidaCheck.TabIndex = 9;
            this.considerarUnidadeDeMedidaCheck.Text = "Considerar unidade do estoque (Quantidade compra x Itens por unidade)";
            this.considerarUnidadeDeMedidaCheck.UseVisualStyleBackColor = true;
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(12, 348);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 1;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cancelarBtn
            // 
            this.cancelarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelarBtn.Location = new System.Drawing.Point(93, 348);
            this.cancelarBtn.Name = "cancelarBtn";
            this.cancelarBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelarBtn.TabIndex = 19;
            this.cancelarBtn.Text = "Cancelar";
            this.cancelarBtn.Click += new System.EventHandler(this.cancelarBtn_Click);
            // 
            // ExportacaoIndiretaForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(593, 383);
            this.Controls.Add(this.cancelarBtn);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.tblCompanyEdit);
            this.Name = "ExportacaoIndiretaForm";
            this.Text = "Cadastro de Exportação Indireta";
            ((System.ComponentModel.ISupportInitialize)(this.tblCompanyEdit)).EndInit();
            this.tblCompanyEdit.ResumeLayout(false);
            this.exportacaoPag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdExportacao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewExportacao)).EndInit();
            this.panel1.ResumeLayout(false);
            this.utilizacoesPag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdUtilizacao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewUtilizacao)).EndInit();
            this.panel2.ResumeLayout(false);
            this.tblParametros.ResumeLayout(false);
            this.tblParametros.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Nampula.UI.TabControl tblCompanyEdit;
        private DevExpress.XtraTab.XtraTabPage exportacaoPag;
        private DevExpress.XtraTab.XtraTabPage utilizacoesPag;
        private Nampula.UI.Button cmdOk;
        private System.Windows.Forms.Panel panel1;
        private Nampula.UI.Button removerBtn;
        private Nampula.UI.Button novoBtn;
        private System.Windows.Forms.Panel panel2;
        private Nampula.UI.Button removerUtilizacaoBtn;
        private Nampula.UI.Button novaUtilizacaoBtn;
        private Nampula.UI.DataGrid grdExportacao;
        private DevExpress.XtraGrid.Views.Grid.GridView viewExportacao;
        private Nampula.UI.DataGrid grdUtilizacao;
        private DevExpress.XtraGrid.Views.Grid.GridView viewUtilizacao;
        private Nampula.UI.Button btnEditar;
        private DevExpress.XtraTab.XtraTabPage tblParametros;
        private Nampula.UI.CheckBox considerarUnidadeDeMedidaCheck;
        private Nampula.UI.Button cancelarBtn;
        private Nampula.UI.Button btnLog;
        private Nampula.UI.Button logParamBtn;
    }
}
