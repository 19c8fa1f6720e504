namespace InvoiceOne.UI.Settings.BeneficioFiscal
{
    partial class BeneficioFiscalPorGrupoForm
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtCodigoBenFiscalUf = new Nampula.UI.EditText();
            this.codigoBeneficioStr = new Nampula.UI.StaticText();
            this.btnCancel = new Nampula.UI.Button();
            this.btnOk = new Nampula.UI.Button();
            this.vigenciaStatic = new Nampula.UI.StaticText();
            this.vigenciaEdit = new Nampula.UI.EditText();
            this.staticText4 = new Nampula.UI.StaticText();
            this.cstEdit = new Nampula.UI.EditTextButton();
            this.txtCST = new Nampula.UI.EditText();
            this.staticText1 = new Nampula.UI.StaticText();
            this.ufEditName = new Nampula.UI.EditTextButton();
            this.ufEdit = new Nampula.UI.EditText();
            this.staticText2 = new Nampula.UI.StaticText();
            this.grupoItemNomeEdit = new Nampula.UI.EditTextButton();
            this.grupoItemEdit = new Nampula.UI.EditText();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoBenFiscalUf.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vigenciaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCST.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ufEditName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ufEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grupoItemNomeEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grupoItemEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // txtCodigoBenFiscalUf
            // 
            this.txtCodigoBenFiscalUf.DataSourceInformation = null;
            this.txtCodigoBenFiscalUf.Location = new System.Drawing.Point(151, 35);
            this.txtCodigoBenFiscalUf.Name = "txtCodigoBenFiscalUf";
            this.txtCodigoBenFiscalUf.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodigoBenFiscalUf.Properties.Appearance.Options.UseFont = true;
            this.txtCodigoBenFiscalUf.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodigoBenFiscalUf.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AutoHeight = false;
            this.txtCodigoBenFiscalUf.Properties.DisplayFormat.FormatString = "n0";
            this.txtCodigoBenFiscalUf.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoBenFiscalUf.Properties.EditFormat.FormatString = "n0";
            this.txtCodigoBenFiscalUf.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoBenFiscalUf.Size = new System.Drawing.Size(141, 17);
            this.txtCodigoBenFiscalUf.TabIndex = 2;
            // 
            // codigoBeneficioStr
            // 
            this.codigoBeneficioStr.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.codigoBeneficioStr.LinkedTo = this.txtCodigoBenFiscalUf;
            this.codigoBeneficioStr.Location = new System.Drawing.Point(12, 35);
            this.codigoBeneficioStr.Name = "codigoBeneficioStr";
            this.codigoBeneficioStr.Size = new System.Drawing.Size(139, 17);
            this.codigoBeneficioStr.TabIndex = 10096;
            this.codigoBeneficioStr.Text = "Codigo do Beneficio Fiscal";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(93, 142);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10103;
            this.btnCancel.Text = "&Cancelar";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.Location = new System.Drawing.Point(12, 142);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 10104;
            this.btnOk.Text = "&Atualizar";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // vigenciaStatic
            // 
            this.vigenciaStatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.vigenciaStatic.LinkedTo = this.vigenciaEdit;
            this.vigenciaStatic.Location = new System.Drawing.Point(12, 104);
            this.vigenciaStatic.Name = "vigenciaStatic";
            this.vigenciaStatic.Size = new System.Drawing.Size(139, 17);
            this.vigenciaStatic.TabIndex = 10106;
            this.vigenciaStatic.Text = "Vigência";
            // 
            // vigenciaEdit
            // 
            this.vigenciaEdit.DataSourceInformation = null;
            this.vigenciaEdit.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.vigenciaEdit.Location = new System.Drawing.Point(151, 104);
            this.vigenciaEdit.Name = "vigenciaEdit";
            this.vigenciaEdit.Properties.AllowMouseWheel = false;
            this.vigenciaEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.vigenciaEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.vigenciaEdit.Properties.Appearance.Options.UseBackColor = true;
            this.vigenciaEdit.Properties.Appearance.Options.UseFont = true;
            this.vigenciaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.vigenciaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.vigenciaEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.vigenciaEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.vigenciaEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.vigenciaEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.vigenciaEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.vigenciaEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.vigenciaEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.vigenciaEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.vigenciaEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.vigenciaEdit.Properties.AutoHeight = false;
            this.vigenciaEdit.Properties.DisplayFormat.FormatString = "d";
            this.vigenciaEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.vigenciaEdit.Properties.EditFormat.FormatString = "d";
            this.vigenciaEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.vigenciaEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.vigenciaEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.vigenciaEdit.Properties.Mask.ShowPlaceHolders = false;
            this.vigenciaEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.vigenciaEdit.Size = new System.Drawing.Size(141, 17);
            this.vigenciaEdit.TabIndex = 5;
            // 
            // staticText4
            // 
            this.staticText4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticText4.LinkedTo = this.cstEdit;
            this.staticText4.Location = new System.Drawing.Point(12, 58);
            this.staticText4.Name = "staticText4";
            this.staticText4.Size = new System.Drawing.Size(139, 17);
            this.staticText4.TabIndex = 10109;
            this.staticText4.Text = "CST";
            // 
            // cstEdit
            // 
            this.cstEdit.DataSourceInformation = null;
            this.cstEdit.Location = new System.Drawing.Point(151, 58);
            this.cstEdit.Name = "cstEdit";
            this.cstEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstEdit.Properties.Appearance.Options.UseFont = true;
            this.cstEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.cstEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AutoHeight = false;
            this.cstEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cstEdit.Properties.DisplayFormat.FormatString = "n0";
            this.cstEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstEdit.Properties.EditFormat.FormatString = "n0";
            this.cstEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstEdit.Size = new System.Drawing.Size(141, 17);
            this.cstEdit.TabIndex = 3;
            // 
            // txtCST
            // 
            this.txtCST.DataSourceInformation = null;
            this.txtCST.Location = new System.Drawing.Point(151, 58);
            this.txtCST.Name = "txtCST";
            this.txtCST.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtCST.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCST.Properties.Appearance.Options.UseBackColor = true;
            this.txtCST.Properties.Appearance.Options.UseFont = true;
            this.txtCST.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCST.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCST.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCST.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCST.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCST.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCST.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCST.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCST.Properties.AutoHeight = false;
            this.txtCST.Properties.DisplayFormat.FormatString = "n0";
            this.txtCST.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCST.Properties.EditFormat.FormatString = "n0";
            this.txtCST.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCST.Size = new System.Drawing.Size(114, 17);
            this.txtCST.TabIndex = 10108;
            // 
            // staticText1
            // 
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticText1.LinkedTo = this.ufEditName;
            this.staticText1.Location = new System.Drawing.Point(12, 81);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(139, 17);
            this.staticText1.TabIndex = 10112;
            this.staticText1.Text = "UF";
            // 
            // ufEditName
            // 
            this.ufEditName.DataSourceInformation = null;
            this.ufEditName.Location = new System.Drawing.Point(151, 81);
            this.ufEditName.Name = "ufEditName";
            this.ufEditName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.ufEditName.Properties.Appearance.Options.UseFont = true;
            this.ufEditName.Properties.Appearance.Options.UseTextOptions = true;
            this.ufEditName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ufEditName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.ufEditName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.ufEditName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.ufEditName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.ufEditName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ufEditName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.ufEditName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.ufEditName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.ufEditName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.ufEditName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ufEditName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.ufEditName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.ufEditName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.ufEditName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.ufEditName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ufEditName.Properties.AutoHeight = false;
            this.ufEditName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ufEditName.Properties.DisplayFormat.FormatString = "n0";
            this.ufEditName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ufEditName.Properties.EditFormat.FormatString = "n0";
            this.ufEditName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ufEditName.Size = new System.Drawing.Size(141, 17);
            this.ufEditName.TabIndex = 4;
            // 
            // ufEdit
            // 
            this.ufEdit.DataSourceInformation = null;
            this.ufEdit.Location = new System.Drawing.Point(151, 81);
            this.ufEdit.Name = "ufEdit";
            this.ufEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ufEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.ufEdit.Properties.Appearance.Options.UseBackColor = true;
            this.ufEdit.Properties.Appearance.Options.UseFont = true;
            this.ufEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.ufEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ufEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.ufEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.ufEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.ufEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.ufEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.ufEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.ufEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.ufEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.ufEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.ufEdit.Properties.AutoHeight = false;
            this.ufEdit.Properties.DisplayFormat.FormatString = "n0";
            this.ufEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ufEdit.Properties.EditFormat.FormatString = "n0";
            this.ufEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ufEdit.Size = new System.Drawing.Size(57, 17);
            this.ufEdit.TabIndex = 10111;
            // 
            // staticText2
            // 
            this.staticText2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticText2.LinkedTo = this.grupoItemNomeEdit;
            this.staticText2.Location = new System.Drawing.Point(12, 12);
            this.staticText2.Name = "staticText2";
            this.staticText2.Size = new System.Drawing.Size(139, 17);
            this.staticText2.TabIndex = 10115;
            this.staticText2.Text = "Grupo de Itens";
            // 
            // grupoItemNomeEdit
            // 
            this.grupoItemNomeEdit.DataSourceInformation = null;
            this.grupoItemNomeEdit.Location = new System.Drawing.Point(151, 12);
            this.grupoItemNomeEdit.Name = "grupoItemNomeEdit";
            this.grupoItemNomeEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grupoItemNomeEdit.Properties.Appearance.Options.UseFont = true;
            this.grupoItemNomeEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.grupoItemNomeEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.grupoItemNomeEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.grupoItemNomeEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.grupoItemNomeEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.grupoItemNomeEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.grupoItemNomeEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.grupoItemNomeEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.grupoItemNomeEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.grupoItemNomeEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.grupoItemNomeEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.grupoItemNomeEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.grupoItemNomeEdit.Properties.AutoHeight = false;
            this.grupoItemNomeEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.grupoItemNomeEdit.Properties.DisplayFormat.FormatString = "n0";
            this.grupoItemNomeEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grupoItemNomeEdit.Properties.EditFormat.FormatString = "n0";
            this.grupoItemNomeEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grupoItemNomeEdit.Size = new System.Drawing.Size(141, 17);
            this.grupoItemNomeEdit.TabIndex = 1;
            // 
            // grupoItemEdit
            // 
            this.grupoItemEdit.DataSourceInformation = null;
            this.grupoItemEdit.Location = new System.Drawing.Point(151, 12);
            this.grupoItemEdit.Name = "grupoItemEdit";
            this.grupoItemEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grupoItemEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grupoItemEdit.Properties.Appearance.Options.UseBackColor = true;
            this.grupoItemEdit.Properties.Appearance.Options.UseFont = true;
            this.grupoItemEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.grupoItemEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.grupoItemEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.grupoItemEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.grupoItemEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.grupoItemEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.grupoItemEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.grupoItemEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.grupoItemEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.grupoItemEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.grupoItemEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.grupoItemEdit.Properties.AutoHeight = false;
            this.grupoItemEdit.Properties.DisplayFormat.FormatString = "n0";
            this.grupoItemEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grupoItemEdit.Properties.EditFormat.FormatString = "n0";
            this.grupoItemEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grupoItemEdit.Size = new System.Drawing.Size(57, 17);
            this.grupoItemEdit.TabIndex = 10114;
            // 
            // BeneficioFiscalPorGrupoForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(356, 177);
            this.Controls.Add(this.staticText2);
            this.Controls.Add(this.grupoItemNomeEdit);
            this.Controls.Add(this.grupoItemEdit);
            this.Controls.Add(this.staticText1);
            this.Controls.Add(this.ufEditName);
            this.Controls.Add(this.ufEdit);
            this.Controls.Add(this.staticText4);
            this.Controls.Add(this.cstEdit);
            this.Controls.Add(this.txtCST);
            this.Controls.Add(this.vigenciaStatic);
            this.Controls.Add(this.vigenciaEdit);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtCodigoBenFiscalUf);
            this.Controls.Add(this.codigoBeneficioStr);
            this.Name = "BeneficioFiscalPorGrupoForm";
            this.Text = "Benefício Fiscal";
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoBenFiscalUf.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vigenciaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCST.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ufEditName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ufEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grupoItemNomeEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grupoItemEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Nampula.UI.EditText txtCodigoBenFiscalUf;
        private Nampula.UI.StaticText codigoBeneficioStr;
        private Nampula.UI.Button btnCancel;
        private Nampula.UI.Button btnOk;
        private Nampula.UI.StaticText vigenciaStatic;
        private Nampula.UI.EditText vigenciaEdit;
        private Nampula.UI.StaticText staticText4;
        private Nampula.UI.EditTextButton cstEdit;
        private Nampula.UI.EditText txtCST;
        private Nampula.UI.StaticText staticText1;
        private Nampula.UI.EditTextButton ufEditName;
        private Nampula.UI.EditText ufEdit;
        private Nampula.UI.StaticText staticText2;
        private Nampula.UI.EditTextButton grupoItemNomeEdit;
        private Nampula.UI.EditText grupoItemEdit;
    }
}
