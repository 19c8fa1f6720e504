namespace InvoiceOne.Service
{
    partial class TelaDeAdministracaoDosServicos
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelaDeAdministracaoDosServicos));
            this.paginasDeAdminTabControl = new Nampula.UI.TabControl();
            this.paginaDoMonitorDeServicos = new DevExpress.XtraTab.XtraTabPage();
            this.button1 = new Nampula.UI.Button();
            this.arquivoConfigBtn = new Nampula.UI.Button();
            this.staticTextLimiteDeConsumoMb = new Nampula.UI.StaticText();
            this.editTextLimiteDeConsumo = new Nampula.UI.EditText();
            this.usuarioWinButton = new Nampula.UI.Button();
            this.labelDoStatusDoServicosAEsquerda = new Nampula.UI.StaticText();
            this.bancoDoSapButton = new Nampula.UI.Button();
            this.companyDbStatic = new Nampula.UI.StaticText();
            this.companyDbEdit = new Nampula.UI.EditText();
            this.isCccBox = new Nampula.UI.CheckBox();
            this.reiniciarButton = new Nampula.UI.Button();
            this.pararButton = new Nampula.UI.Button();
            this.iniciarButton = new Nampula.UI.Button();
            this.labelDoStatusDoServicos = new Nampula.UI.StaticText();
            this.testarButton = new Nampula.UI.Button();
            this.testarESalvarButton = new Nampula.UI.Button();
            this.senhaStatic = new Nampula.UI.StaticText();
            this.senhaEdit = new Nampula.UI.EditText();
            this.usuarioLabel = new Nampula.UI.StaticText();
            this.usuarioEdit = new Nampula.UI.EditText();
            this.instanciaStatic = new Nampula.UI.StaticText();
            this.instanciaEdit = new Nampula.UI.EditText();
            this.bancoDeDadosCombo = new Nampula.UI.ComboBox();
            this.bancoDeDadosStatic = new Nampula.UI.StaticText();
            this.servidorStatic = new Nampula.UI.StaticText();
            this.servidorEdit = new Nampula.UI.EditText();
            this.entityImagePic = new Nampula.UI.PictureBox();
            this.lblCompanyDb = new Nampula.UI.StaticText();
            this.staticTextLimiteDeConsumo = new Nampula.UI.StaticText();
            this.autorizacoesTabControl = new DevExpress.XtraTab.XtraTabPage();
            this.autorizacoesNfeTabControl = new Nampula.UI.TabControl();
            this.autorizacoesPageControl = new DevExpress.XtraTab.XtraTabPage();
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda = new Nampula.UI.StaticText();
            this.iniciarAutorizacaoButton = new Nampula.UI.Button();
            this.labelDoStatusDoServicosDeAutorizacao = new Nampula.UI.StaticText();
            this.pararAutorizacaoButton = new Nampula.UI.Button();
            this.reiniciarAutorizacaoButton = new Nampula.UI.Button();
            this.statusDoServicoStatic = new Nampula.UI.StaticText();
            this.btnOK = new Nampula.UI.Button();
            this.envioBalanceadoCheckBox = new Nampula.UI.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.paginasDeAdminTabControl)).BeginInit();
            this.paginasDeAdminTabControl.SuspendLayout();
            this.paginaDoMonitorDeServicos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editTextLimiteDeConsumo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyDbEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.senhaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.usuarioEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.instanciaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bancoDeDadosCombo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.servidorEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.entityImagePic.Properties)).BeginInit();
            this.autorizacoesTabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.autorizacoesNfeTabControl)).BeginInit();
            this.autorizacoesNfeTabControl.SuspendLayout();
            this.autorizacoesPageControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // paginasDeAdminTabControl
            // 
            this.paginasDeAdminTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.paginasDeAdminTabControl.AppearancePage.Header.Options.UseTextOptions = true;
            this.paginasDeAdminTabControl.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.paginasDeAdminTabControl.Location = new System.Drawing.Point(12, 12);
            this.paginasDeAdminTabControl.Name = "paginasDeAdminTabControl";
            this.paginasDeAdminTabControl.SelectedTabPage = this.paginaDoMonitorDeServicos;
            this.paginasDeAdminTabControl.Size = new System.Drawing.Size(939, 560);
            this.paginasDeAdminTabControl.TabIndex = 4;
            this.paginasDeAdminTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.paginaDoMonitorDeServicos,
            this.autorizacoesTabControl});
            this.paginasDeAdminTabControl.TabPageWidth = 100;
            // 
            // paginaDoMonitorDeServicos
            // 
            this.paginaDoMonitorDeServicos.Controls.Add(this.envioBalanceadoCheckBox);
            this.paginaDoMonitorDeServicos.Controls.Add(this.button1);
            this.paginaDoMonitorDeServicos.Controls.Add(this.arquivoConfigBtn);
            this.paginaDoMonitorDeServicos.Controls.Add(this.staticTextLimiteDeConsumoMb);
            this.paginaDoMonitorDeServicos.Controls.Add(this.editTextLimiteDeConsumo);
            this.paginaDoMonitorDeServicos.Controls.Add(this.usuarioWinButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.labelDoStatusDoServicosAEsquerda);
            this.paginaDoMonitorDeServicos.Controls.Add(this.bancoDoSapButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.companyDbStatic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.companyDbEdit);
            this.paginaDoMonitorDeServicos.Controls.Add(this.isCccBox);
            this.paginaDoMonitorDeServicos.Controls.Add(this.reiniciarButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.pararButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.iniciarButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.labelDoStatusDoServicos);
            this.paginaDoMonitorDeServicos.Controls.Add(this.testarButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.testarESalvarButton);
            this.paginaDoMonitorDeServicos.Controls.Add(this.senhaStatic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.senhaEdit);
            this.paginaDoMonitorDeServicos.Controls.Add(this.usuarioLabel);
            this.paginaDoMonitorDeServicos.Controls.Add(this.usuarioEdit);
            this.paginaDoMonitorDeServicos.Controls.Add(this.instanciaStatic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.instanciaEdit);
            this.paginaDoMonitorDeServicos.Controls.Add(this.bancoDeDadosCombo);
            this.paginaDoMonitorDeServicos.Controls.Add(this.bancoDeDadosStatic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.servidorStatic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.servidorEdit);
            this.paginaDoMonitorDeServicos.Controls.Add(this.entityImagePic);
            this.paginaDoMonitorDeServicos.Controls.Add(this.lblCompanyDb);
            this.paginaDoMonitorDeServicos.Controls.Add(this.staticTextLimiteDeConsumo);
            this.paginaDoMonitorDeServicos.Name = "paginaDoMonitorDeServicos";
            this.paginaDoMonitorDeServicos.Size = new System.Drawing.Size(932, 533);
            this.paginaDoMonitorDeServicos.TabPageWidth = 100;
            this.paginaDoMonitorDeServicos.Text = "Monitor de Serviço";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(449, 107);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(142, 21);
            this.button1.TabIndex = 10045;
            this.button1.Text = "Impressão";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // arquivoConfigBtn
            // 
            this.arquivoConfigBtn.Location = new System.Drawing.Point(301, 107);
            this.arquivoConfigBtn.Name = "arquivoConfigBtn";
            this.arquivoConfigBtn.Size = new System.Drawing.Size(142, 21);
            this.arquivoConfigBtn.TabIndex = 10044;
            this.arquivoConfigBtn.Text = "Arquivo de Configuração";
            this.arquivoConfigBtn.Click += new System.EventHandler(this.arquivoConfigBtn_Click);
            // 
            // staticTextLimiteDeConsumoMb
            // 
            this.staticTextLimiteDeConsumoMb.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.staticTextLimiteDeConsumoMb.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticTextLimiteDeConsumoMb.LinkedTo = null;
            this.staticTextLimiteDeConsumoMb.Location = new System.Drawing.Point(644, 42);
            this.staticTextLimiteDeConsumoMb.Name = "staticTextLimiteDeConsumoMb";
            this.staticTextLimiteDeConsumoMb.Size = new System.Drawing.Size(23, 17);
            this.staticTextLimiteDeConsumoMb.TabIndex = 10043;
            this.staticTextLimiteDeConsumoMb.Text = "MB";
            this.staticTextLimiteDeConsumoMb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // editTextLimiteDeConsumo
            // 
            this.editTextLimiteDeConsumo.DataSourceInformation = null;
            this.editTextLimiteDeConsumo.Location = new System.Drawing.Point(568, 42);
            this.editTextLimiteDeConsumo.Name = "editTextLimiteDeConsumo";
            this.editTextLimiteDeConsumo.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editTextLimiteDeConsumo.Properties.Appearance.Options.UseFont = true;
            this.editTextLimiteDeConsumo.Properties.Appearance.Options.UseTextOptions = true;
            this.editTextLimiteDeConsumo.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.editTextLimiteDeConsumo.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextLimiteDeConsumo.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editTextLimiteDeConsumo.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editTextLimiteDeConsumo.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.editTextLimiteDeConsumo.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editTextLimiteDeConsumo.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editTextLimiteDeConsumo.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextLimiteDeConsumo.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editTextLimiteDeConsumo.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editTextLimiteDeConsumo.Properties.AutoHeight = false;
            this.editTextLimiteDeConsumo.Size = new System.Drawing.Size(70, 17);
            this.editTextLimiteDeConsumo.TabIndex = 10041;
            // 
            // usuarioWinButton
            // 
            this.usuarioWinButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.usuarioWinButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.usuarioWinButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("usuarioWinButton.ImageOptions.Image")));
            this.usuarioWinButton.Location = new System.Drawing.Point(405, 153);
            this.usuarioWinButton.Name = "usuarioWinButton";
            this.usuarioWinButton.Size = new System.Drawing.Size(120, 23);
            this.usuarioWinButton.TabIndex = 10040;
            this.usuarioWinButton.Text = "Usuário Windows";
            this.usuarioWinButton.Click += new System.EventHandler(this.UsuarioWinButton_Click);
            // 
            // labelDoStatusDoServicosAEsquerda
            // 
            this.labelDoStatusDoServicosAEsquerda.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDoStatusDoServicosAEsquerda.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDoStatusDoServicosAEsquerda.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.labelDoStatusDoServicosAEsquerda.LinkedTo = null;
            this.labelDoStatusDoServicosAEsquerda.Location = new System.Drawing.Point(486, 181);
            this.labelDoStatusDoServicosAEsquerda.Name = "labelDoStatusDoServicosAEsquerda";
            this.labelDoStatusDoServicosAEsquerda.Size = new System.Drawing.Size(443, 20);
            this.labelDoStatusDoServicosAEsquerda.TabIndex = 10039;
            this.labelDoStatusDoServicosAEsquerda.Text = "Nome do Serviço ( Status do Serviço ) [ Consumo de Memória ]";
            // 
            // bancoDoSapButton
            // 
            this.bancoDoSapButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bancoDoSapButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bancoDoSapButton.Location = new System.Drawing.Point(449, 77);
            this.bancoDoSapButton.Name = "bancoDoSapButton";
            this.bancoDoSapButton.Size = new System.Drawing.Size(118, 20);
            this.bancoDoSapButton.TabIndex = 10038;
            this.bancoDoSapButton.Text = "Banco do SAP ...";
            this.bancoDoSapButton.Visible = false;
            this.bancoDoSapButton.Click += new System.EventHandler(this.bancoDoSapButton_Click);
            // 
            // companyDbStatic
            // 
            this.companyDbStatic.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.companyDbStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.companyDbStatic.LinkedTo = this.companyDbEdit;
            this.companyDbStatic.Location = new System.Drawing.Point(298, 86);
            this.companyDbStatic.Name = "companyDbStatic";
            this.companyDbStatic.Size = new System.Drawing.Size(151, 17);
            this.companyDbStatic.TabIndex = 10037;
            this.companyDbStatic.Text = "Banco da Empresa";
            this.companyDbStatic.Visible = false;
            // 
            // companyDbEdit
            // 
            this.companyDbEdit.DataSourceInformation = null;
            this.companyDbEdit.Location = new System.Drawing.Point(449, 86);
            this.companyDbEdit.Name = "companyDbEdit";
            this.companyDbEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.companyDbEdit.Properties.Appearance.Options.UseFont = true;
            this.companyDbEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.companyDbEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.companyDbEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.companyDbEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.companyDbEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.companyDbEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.companyDbEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.companyDbEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.companyDbEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.companyDbEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.companyDbEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.companyDbEdit.Properties.AutoHeight = false;
            this.companyDbEdit.Size = new System.Drawing.Size(142, 17);
            this.companyDbEdit.TabIndex = 10036;
            this.companyDbEdit.Visible = false;
            // 
            // isCccBox
            // 
            this.isCccBox.AutoSize = true;
            this.isCccBox.DataSourceInformation = null;
            this.isCccBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.isCccBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.isCccBox.Location = new System.Drawing.Point(301, 65);
            this.isCccBox.Name = "isCccBox";
            this.isCccBox.Size = new System.Drawing.Size(136, 17);
            this.isCccBox.TabIndex = 10035;
            this.isCccBox.Text = "SAP Business One CCC";
            this.isCccBox.UseVisualStyleBackColor = true;
            this.isCccBox.CheckedChanged += new System.EventHandler(this.isCccBox_CheckedChanged);
            // 
            // reiniciarButton
            // 
            this.reiniciarButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.reiniciarButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.reiniciarButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("reiniciarButton.ImageOptions.Image")));
            this.reiniciarButton.Location = new System.Drawing.Point(711, 153);
            this.reiniciarButton.Name = "reiniciarButton";
            this.reiniciarButton.Size = new System.Drawing.Size(84, 23);
            this.reiniciarButton.TabIndex = 10034;
            this.reiniciarButton.Text = "Reiniciar";
            this.reiniciarButton.Click += new System.EventHandler(this.reiniciarButton_Click);
            // 
            // pararButton
            // 
            this.pararButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pararButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.pararButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("pararButton.ImageOptions.Image")));
            this.pararButton.Location = new System.Drawing.Point(621, 153);
            this.pararButton.Name = "pararButton";
            this.pararButton.Size = new System.Drawing.Size(84, 23);
            this.pararButton.TabIndex = 10033;
            this.pararButton.Text = "Parar";
            this.pararButton.Click += new System.EventHandler(this.pararButton_Click);
            // 
            // iniciarButton
            // 
            this.iniciarButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.iniciarButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.iniciarButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iniciarButton.ImageOptions.Image")));
            this.iniciarButton.Location = new System.Drawing.Point(531, 153);
            this.iniciarButton.Name = "iniciarButton";
            this.iniciarButton.Size = new System.Drawing.Size(84, 23);
            this.iniciarButton.TabIndex = 10031;
            this.iniciarButton.Text = "Iniciar";
            this.iniciarButton.Click += new System.EventHandler(this.iniciarButton_Click);
            // 
            // labelDoStatusDoServicos
            // 
            this.labelDoStatusDoServicos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDoStatusDoServicos.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDoStatusDoServicos.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.labelDoStatusDoServicos.LinkedTo = null;
            this.labelDoStatusDoServicos.Location = new System.Drawing.Point(20, 181);
            this.labelDoStatusDoServicos.Name = "labelDoStatusDoServicos";
            this.labelDoStatusDoServicos.Size = new System.Drawing.Size(447, 20);
            this.labelDoStatusDoServicos.TabIndex = 10030;
            this.labelDoStatusDoServicos.Text = "Nome do Serviço ( Status do Serviço ) [ Consumo de Memória ]";
            // 
            // testarButton
            // 
            this.testarButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.testarButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("testarButton.ImageOptions.Image")));
            this.testarButton.Location = new System.Drawing.Point(242, 153);
            this.testarButton.Name = "testarButton";
            this.testarButton.Size = new System.Drawing.Size(157, 23);
            this.testarButton.TabIndex = 10029;
            this.testarButton.Text = "Testar Conexão";
            this.testarButton.Click += new System.EventHandler(this.testarButton_Click);
            // 
            // testarESalvarButton
            // 
            this.testarESalvarButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.testarESalvarButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("testarESalvarButton.ImageOptions.Image")));
            this.testarESalvarButton.Location = new System.Drawing.Point(20, 153);
            this.testarESalvarButton.Name = "testarESalvarButton";
            this.testarESalvarButton.Size = new System.Drawing.Size(216, 23);
            this.testarESalvarButton.TabIndex = 26;
            this.testarESalvarButton.Text = "Testar Conexão e Salvar Alterações";
            this.testarESalvarButton.Click += new System.EventHandler(this.testarESalvarButton_Click);
            // 
            // senhaStatic
            // 
            this.senhaStatic.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.senhaStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.senhaStatic.LinkedTo = this.senhaEdit;
            this.senhaStatic.Location = new System.Drawing.Point(26, 109);
            this.senhaStatic.Name = "senhaStatic";
            this.senhaStatic.Size = new System.Drawing.Size(90, 17);
            this.senhaStatic.TabIndex = 10027;
            this.senhaStatic.Text = "Senha";
            // 
            // senhaEdit
            // 
            this.senhaEdit.DataSourceInformation = null;
            this.senhaEdit.Location = new System.Drawing.Point(116, 109);
            this.senhaEdit.Name = "senhaEdit";
            this.senhaEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.senhaEdit.Properties.Appearance.Options.UseFont = true;
            this.senhaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.senhaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.senhaEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.senhaEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.senhaEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.senhaEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.senhaEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.senhaEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.senhaEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.senhaEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.senhaEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.senhaEdit.Properties.AutoHeight = false;
            this.senhaEdit.Properties.UseSystemPasswordChar = true;
            this.senhaEdit.Size = new System.Drawing.Size(170, 17);
            this.senhaEdit.TabIndex = 4;
            // 
            // usuarioLabel
            // 
            this.usuarioLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.usuarioLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.usuarioLabel.LinkedTo = this.usuarioEdit;
            this.usuarioLabel.Location = new System.Drawing.Point(26, 86);
            this.usuarioLabel.Name = "usuarioLabel";
            this.usuarioLabel.Size = new System.Drawing.Size(90, 17);
            this.usuarioLabel.TabIndex = 10025;
            this.usuarioLabel.Text = "Usuário";
            // 
            // usuarioEdit
            // 
            this.usuarioEdit.DataSourceInformation = null;
            this.usuarioEdit.Location = new System.Drawing.Point(116, 86);
            this.usuarioEdit.Name = "usuarioEdit";
            this.usuarioEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.usuarioEdit.Properties.Appearance.Options.UseFont = true;
            this.usuarioEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.usuarioEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.usuarioEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.usuarioEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.usuarioEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.usuarioEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.usuarioEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.usuarioEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.usuarioEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.usuarioEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.usuarioEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.usuarioEdit.Properties.AutoHeight = false;
            this.usuarioEdit.Size = new System.Drawing.Size(170, 17);
            this.usuarioEdit.TabIndex = 3;
            // 
            // instanciaStatic
            // 
            this.instanciaStatic.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.instanciaStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.instanciaStatic.LinkedTo = this.instanciaEdit;
            this.instanciaStatic.Location = new System.Drawing.Point(298, 42);
            this.instanciaStatic.Name = "instanciaStatic";
            this.instanciaStatic.Size = new System.Drawing.Size(58, 17);
            this.instanciaStatic.TabIndex = 10023;
            this.instanciaStatic.Text = "Instância";
            // 
            // instanciaEdit
            // 
            this.instanciaEdit.DataSourceInformation = null;
            this.instanciaEdit.Location = new System.Drawing.Point(356, 42);
            this.instanciaEdit.Name = "instanciaEdit";
            this.instanciaEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.instanciaEdit.Properties.Appearance.Options.UseFont = true;
            this.instanciaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.instanciaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.instanciaEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.instanciaEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.instanciaEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.instanciaEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.instanciaEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.instanciaEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.instanciaEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.instanciaEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.instanciaEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.instanciaEdit.Properties.AutoHeight = false;
            this.instanciaEdit.Size = new System.Drawing.Size(78, 17);
            this.instanciaEdit.TabIndex = 2;
            // 
            // bancoDeDadosCombo
            // 
            this.bancoDeDadosCombo.DataSourceInformation = null;
            this.bancoDeDadosCombo.Location = new System.Drawing.Point(116, 40);
            this.bancoDeDadosCombo.Name = "bancoDeDadosCombo";
            this.bancoDeDadosCombo.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.bancoDeDadosCombo.Properties.Appearance.Options.UseFont = true;
            this.bancoDeDadosCombo.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.bancoDeDadosCombo.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.bancoDeDadosCombo.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.bancoDeDadosCombo.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.bancoDeDadosCombo.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.bancoDeDadosCombo.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.bancoDeDadosCombo.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.bancoDeDadosCombo.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.bancoDeDadosCombo.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.bancoDeDadosCombo.Properties.AutoHeight = false;
            this.bancoDeDadosCombo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.bancoDeDadosCombo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.bancoDeDadosCombo.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.bancoDeDadosCombo.Size = new System.Drawing.Size(170, 17);
            this.bancoDeDadosCombo.TabIndex = 0;
            this.bancoDeDadosCombo.ValueAlign = Nampula.UI.eValueAlign.Left;
            this.bancoDeDadosCombo.SelectedValueChanged += new System.EventHandler(this.bancoDeDadosCombo_SelectedValueChanged);
            // 
            // bancoDeDadosStatic
            // 
            this.bancoDeDadosStatic.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.bancoDeDadosStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.bancoDeDadosStatic.LinkedTo = this.bancoDeDadosCombo;
            this.bancoDeDadosStatic.Location = new System.Drawing.Point(26, 40);
            this.bancoDeDadosStatic.Name = "bancoDeDadosStatic";
            this.bancoDeDadosStatic.Size = new System.Drawing.Size(90, 17);
            this.bancoDeDadosStatic.TabIndex = 10021;
            this.bancoDeDadosStatic.Text = "Banco de Dados";
            // 
            // servidorStatic
            // 
            this.servidorStatic.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.servidorStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.servidorStatic.LinkedTo = this.servidorEdit;
            this.servidorStatic.Location = new System.Drawing.Point(26, 63);
            this.servidorStatic.Name = "servidorStatic";
            this.servidorStatic.Size = new System.Drawing.Size(90, 17);
            this.servidorStatic.TabIndex = 10019;
            this.servidorStatic.Text = "Servidor";
            // 
            // servidorEdit
            // 
            this.servidorEdit.DataSourceInformation = null;
            this.servidorEdit.Location = new System.Drawing.Point(116, 63);
            this.servidorEdit.Name = "servidorEdit";
            this.servidorEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.servidorEdit.Properties.Appearance.Options.UseFont = true;
            this.servidorEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.servidorEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.servidorEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.servidorEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.servidorEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.servidorEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.servidorEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.servidorEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.servidorEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.servidorEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.servidorEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.servidorEdit.Properties.AutoHeight = false;
            this.servidorEdit.Size = new System.Drawing.Size(170, 17);
            this.servidorEdit.TabIndex = 1;
            // 
            // entityImagePic
            // 
            this.entityImagePic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.entityImagePic.Cursor = System.Windows.Forms.Cursors.Default;
            this.entityImagePic.EditValue = global::InvoiceOne.Service.Properties.Resources.logo_service_nfe;
            this.entityImagePic.Location = new System.Drawing.Point(711, 6);
            this.entityImagePic.Name = "entityImagePic";
            this.entityImagePic.Properties.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.entityImagePic.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.entityImagePic.Properties.Appearance.Options.UseBackColor = true;
            this.entityImagePic.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.entityImagePic.Properties.ShowMenu = false;
            this.entityImagePic.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Stretch;
            this.entityImagePic.Size = new System.Drawing.Size(218, 123);
            this.entityImagePic.TabIndex = 10018;
            // 
            // lblCompanyDb
            // 
            this.lblCompanyDb.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompanyDb.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCompanyDb.LinkedTo = null;
            this.lblCompanyDb.Location = new System.Drawing.Point(14, 15);
            this.lblCompanyDb.Name = "lblCompanyDb";
            this.lblCompanyDb.Size = new System.Drawing.Size(242, 20);
            this.lblCompanyDb.TabIndex = 16;
            this.lblCompanyDb.Text = "Dados de Conexão do Banco de Dados";
            // 
            // staticTextLimiteDeConsumo
            // 
            this.staticTextLimiteDeConsumo.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.staticTextLimiteDeConsumo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticTextLimiteDeConsumo.LinkedTo = this.editTextLimiteDeConsumo;
            this.staticTextLimiteDeConsumo.Location = new System.Drawing.Point(449, 42);
            this.staticTextLimiteDeConsumo.Name = "staticTextLimiteDeConsumo";
            this.staticTextLimiteDeConsumo.Size = new System.Drawing.Size(119, 17);
            this.staticTextLimiteDeConsumo.TabIndex = 10042;
            this.staticTextLimiteDeConsumo.Text = "Limite de Consumo";
            // 
            // autorizacoesTabControl
            // 
            this.autorizacoesTabControl.Controls.Add(this.autorizacoesNfeTabControl);
            this.autorizacoesTabControl.Name = "autorizacoesTabControl";
            this.autorizacoesTabControl.Size = new System.Drawing.Size(932, 518);
            this.autorizacoesTabControl.Text = "Autorização";
            // 
            // autorizacoesNfeTabControl
            // 
            this.autorizacoesNfeTabControl.AppearancePage.Header.Options.UseTextOptions = true;
            this.autorizacoesNfeTabControl.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.autorizacoesNfeTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.autorizacoesNfeTabControl.Location = new System.Drawing.Point(0, 0);
            this.autorizacoesNfeTabControl.Name = "autorizacoesNfeTabControl";
            this.autorizacoesNfeTabControl.SelectedTabPage = this.autorizacoesPageControl;
            this.autorizacoesNfeTabControl.Size = new System.Drawing.Size(932, 518);
            this.autorizacoesNfeTabControl.TabIndex = 10040;
            this.autorizacoesNfeTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.autorizacoesPageControl});
            this.autorizacoesNfeTabControl.TabPageWidth = 100;
            // 
            // autorizacoesPageControl
            // 
            this.autorizacoesPageControl.Controls.Add(this.labelDoStatusDoServicosDeAutorizacaoAEsquerda);
            this.autorizacoesPageControl.Controls.Add(this.iniciarAutorizacaoButton);
            this.autorizacoesPageControl.Controls.Add(this.labelDoStatusDoServicosDeAutorizacao);
            this.autorizacoesPageControl.Controls.Add(this.pararAutorizacaoButton);
            this.autorizacoesPageControl.Controls.Add(this.reiniciarAutorizacaoButton);
            this.autorizacoesPageControl.Name = "autorizacoesPageControl";
            this.autorizacoesPageControl.Size = new System.Drawing.Size(925, 491);
            this.autorizacoesPageControl.TabPageWidth = 100;
            this.autorizacoesPageControl.Text = "Monitor de Serviço";
            // 
            // labelDoStatusDoServicosDeAutorizacaoAEsquerda
            // 
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.LinkedTo = null;
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Location = new System.Drawing.Point(476, 48);
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Name = "labelDoStatusDoServicosDeAutorizacaoAEsquerda";
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Size = new System.Drawing.Size(446, 20);
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.TabIndex = 10040;
            this.labelDoStatusDoServicosDeAutorizacaoAEsquerda.Text = "Nome do Serviço ( Status do Serviço ) [ Consumo de Memória ]";
            // 
            // iniciarAutorizacaoButton
            // 
            this.iniciarAutorizacaoButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.iniciarAutorizacaoButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iniciarAutorizacaoButton.ImageOptions.Image")));
            this.iniciarAutorizacaoButton.Location = new System.Drawing.Point(8, 12);
            this.iniciarAutorizacaoButton.Name = "iniciarAutorizacaoButton";
            this.iniciarAutorizacaoButton.Size = new System.Drawing.Size(84, 23);
            this.iniciarAutorizacaoButton.TabIndex = 10035;
            this.iniciarAutorizacaoButton.Text = "Iniciar";
            this.iniciarAutorizacaoButton.Click += new System.EventHandler(this.iniciarAutorizacaoButton_Click);
            // 
            // labelDoStatusDoServicosDeAutorizacao
            // 
            this.labelDoStatusDoServicosDeAutorizacao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDoStatusDoServicosDeAutorizacao.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDoStatusDoServicosDeAutorizacao.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.labelDoStatusDoServicosDeAutorizacao.LinkedTo = null;
            this.labelDoStatusDoServicosDeAutorizacao.Location = new System.Drawing.Point(5, 48);
            this.labelDoStatusDoServicosDeAutorizacao.Name = "labelDoStatusDoServicosDeAutorizacao";
            this.labelDoStatusDoServicosDeAutorizacao.Size = new System.Drawing.Size(450, 20);
            this.labelDoStatusDoServicosDeAutorizacao.TabIndex = 10038;
            this.labelDoStatusDoServicosDeAutorizacao.Text = "Nome do Serviço ( Status do Serviço ) [ Consumo de Memória ]";
            // 
            // pararAutorizacaoButton
            // 
            this.pararAutorizacaoButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.pararAutorizacaoButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("pararAutorizacaoButton.ImageOptions.Image")));
            this.pararAutorizacaoButton.Location = new System.Drawing.Point(98, 12);
            this.pararAutorizacaoButton.Name = "pararAutorizacaoButton";
            this.pararAutorizacaoButton.Size = new System.Drawing.Size(84, 23);
            this.pararAutorizacaoButton.TabIndex = 10036;
            this.pararAutorizacaoButton.Text = "Parar";
            this.pararAutorizacaoButton.Click += new System.EventHandler(this.pararAutorizacaoButton_Click);
            // 
            // reiniciarAutorizacaoButton
            // 
            this.reiniciarAutorizacaoButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.reiniciarAutorizacaoButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("reiniciarAutorizacaoButton.ImageOptions.Image")));
            this.reiniciarAutorizacaoButton.Location = new System.Drawing.Point(188, 12);
            this.reiniciarAutorizacaoButton.Name = "reiniciarAutorizacaoButton";
            this.reiniciarAutorizacaoButton.Size = new System.Drawing.Size(84, 23);
            this.reiniciarAutorizacaoButton.TabIndex = 10037;
            this.reiniciarAutorizacaoButton.Text = "Reiniciar";
            this.reiniciarAutorizacaoButton.Click += new System.EventHandler(this.reiniciarAutorizacaoButton_Click);
            // 
            // statusDoServicoStatic
            // 
            this.statusDoServicoStatic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.statusDoServicoStatic.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusDoServicoStatic.ForeColor = System.Drawing.Color.Green;
            this.statusDoServicoStatic.LinkedTo = null;
            this.statusDoServicoStatic.Location = new System.Drawing.Point(694, 580);
            this.statusDoServicoStatic.Name = "statusDoServicoStatic";
            this.statusDoServicoStatic.Size = new System.Drawing.Size(252, 20);
            this.statusDoServicoStatic.TabIndex = 10032;
            this.statusDoServicoStatic.Text = "#Monitor";
            this.statusDoServicoStatic.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(12, 578);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 25;
            this.btnOK.Text = "Fechar";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // envioBalanceadoCheckBox
            // 
            this.envioBalanceadoCheckBox.AutoSize = true;
            this.envioBalanceadoCheckBox.DataSourceInformation = null;
            this.envioBalanceadoCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.envioBalanceadoCheckBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.envioBalanceadoCheckBox.Location = new System.Drawing.Point(26, 131);
            this.envioBalanceadoCheckBox.Name = "envioBalanceadoCheckBox";
            this.envioBalanceadoCheckBox.Size = new System.Drawing.Size(177, 17);
            this.envioBalanceadoCheckBox.TabIndex = 10052;
            this.envioBalanceadoCheckBox.Text = "Balancear Envio de Autorização";
            this.envioBalanceadoCheckBox.UseVisualStyleBackColor = true;
            // 
            // TelaDeAdministracaoDosServicos
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(963, 610);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.paginasDeAdminTabControl);
            this.Controls.Add(this.statusDoServicoStatic);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("TelaDeAdministracaoDosServicos.IconOptions.Icon")));
            this.IconOptions.ShowIcon = false;
            this.Name = "TelaDeAdministracaoDosServicos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[TaxPlus NF-e] Administração dos Serviços";
            this.Load += new System.EventHandler(this.TelaDeAdministracaoDosServicos_Load);
            ((System.ComponentModel.ISupportInitialize)(this.paginasDeAdminTabControl)).EndInit();
            this.paginasDeAdminTabControl.ResumeLayout(false);
            this.paginaDoMonitorDeServicos.ResumeLayout(false);
            this.paginaDoMonitorDeServicos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editTextLimiteDeConsumo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyDbEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.senhaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.usuarioEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.instanciaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bancoDeDadosCombo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.servidorEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.entityImagePic.Properties)).EndInit();
            this.autorizacoesTabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.autorizacoesNfeTabControl)).EndInit();
            this.autorizacoesNfeTabControl.ResumeLayout(false);
            this.autorizacoesPageControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Nampula.UI.TabControl paginasDeAdminTabControl;
        private DevExpress.XtraTab.XtraTabPage paginaDoMonitorDeServicos;
        private Nampula.UI.Button btnOK;
        private Nampula.UI.StaticText lblCompanyDb;
        private Nampula.UI.PictureBox entityImagePic;
        private Nampula.UI.StaticText servidorStatic;
        private Nampula.UI.EditText servidorEdit;
        private Nampula.UI.ComboBox bancoDeDadosCombo;
        private Nampula.UI.StaticText bancoDeDadosStatic;
        private Nampula.UI.StaticText instanciaStatic;
        private Nampula.UI.EditText instanciaEdit;
        private Nampula.UI.Button testarButton;
        private Nampula.UI.Button testarESalvarButton;
        private Nampula.UI.StaticText senhaStatic;
        private Nampula.UI.EditText senhaEdit;
        private Nampula.UI.StaticText usuarioLabel;
        private Nampula.UI.EditText usuarioEdit;
        private Nampula.UI.StaticText labelDoStatusDoServicos;
        private Nampula.UI.Button iniciarButton;
        private Nampula.UI.StaticText statusDoServicoStatic;
        private Nampula.UI.Button reiniciarButton;
        private Nampula.UI.Button pararButton;
        private Nampula.UI.StaticText companyDbStatic;
        private Nampula.UI.EditText companyDbEdit;
        private Nampula.UI.CheckBox isCccBox;
        private Nampula.UI.Button bancoDoSapButton;
        private Nampula.UI.StaticText labelDoStatusDoServicosAEsquerda;
        private Nampula.UI.Button usuarioWinButton;
        private Nampula.UI.StaticText staticTextLimiteDeConsumoMb;
        private Nampula.UI.StaticText staticTextLimiteDeConsumo;
        private Nampula.UI.EditText editTextLimiteDeConsumo;
        private Nampula.UI.Button arquivoConfigBtn;
        private DevExpress.XtraTab.XtraTabPage autorizacoesTabControl;
        private Nampula.UI.TabControl autorizacoesNfeTabControl;
        private DevExpress.XtraTab.XtraTabPage autorizacoesPageControl;
        private Nampula.UI.Button iniciarAutorizacaoButton;
        private Nampula.UI.StaticText labelDoStatusDoServicosDeAutorizacao;
        private Nampula.UI.Button pararAutorizacaoButton;
        private Nampula.UI.Button reiniciarAutorizacaoButton;
        private Nampula.UI.StaticText labelDoStatusDoServicosDeAutorizacaoAEsquerda;
        private Nampula.UI.Button button1;
        private Nampula.UI.CheckBox envioBalanceadoCheckBox;
    }
}
