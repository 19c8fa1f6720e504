namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    partial class NovaAliquotaForm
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
            this.strPadrao = new Nampula.UI.StaticText();
            this.btnCancel = new Nampula.UI.Button();
            this.btnOk = new Nampula.UI.Button();
            this.vigenciaGrupo = new System.Windows.Forms.GroupBox();
            this.fimVigenciaEdit = new Nampula.UI.EditDateTime();
            this.vigenciaFimLbl = new Nampula.UI.StaticText();
            this.inicioVigenciaEdit = new Nampula.UI.EditDateTime();
            this.vigenciaInicioLbl = new Nampula.UI.StaticText();
            this.ativoCheckBox = new Nampula.UI.CheckBox();
            this.aliquotaCbsEdit = new Nampula.UI.EditText();
            this.aliquotaCbs = new Nampula.UI.StaticText();
            this.aliquotaIbsEdit = new Nampula.UI.EditText();
            this.staticText1 = new Nampula.UI.StaticText();
            this.aliquotaDifEdit = new Nampula.UI.EditText();
            this.staticText2 = new Nampula.UI.StaticText();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbsLbl = new Nampula.UI.StaticText();
            this.cbsEdit = new Nampula.UI.EditText();
            this.cbsDescEdit = new Nampula.UI.EditTextButton();
            this.itemLbl = new Nampula.UI.StaticText();
            this.txtCodigoItem = new Nampula.UI.EditText();
            this.descricaoEdit = new Nampula.UI.EditTextButton();
            this.lblNCM = new Nampula.UI.StaticText();
            this.txtNcm = new Nampula.UI.EditText();
            this.ncmEdit = new Nampula.UI.EditTextButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.aliquotaCbsCredPresdit = new Nampula.UI.EditText();
            this.staticText5 = new Nampula.UI.StaticText();
            this.aliquotaCbsMundit = new Nampula.UI.EditText();
            this.staticText4 = new Nampula.UI.StaticText();
            this.aliquotaCbsUFEdit = new Nampula.UI.EditText();
            this.staticText3 = new Nampula.UI.StaticText();
            this.vigenciaGrupo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fimVigenciaEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fimVigenciaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inicioVigenciaEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inicioVigenciaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaIbsEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaDifEdit.Properties)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbsEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbsDescEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.descricaoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNcm.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ncmEdit.Properties)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsCredPresdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsMundit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsUFEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // strPadrao
            // 
            this.strPadrao.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.strPadrao.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.strPadrao.LinkedTo = null;
            this.strPadrao.Location = new System.Drawing.Point(12, 32);
            this.strPadrao.Name = "strPadrao";
            this.strPadrao.Size = new System.Drawing.Size(0, 17);
            this.strPadrao.TabIndex = 70;
            this.strPadrao.Text = "Escala Relevante";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnCancel.Location = new System.Drawing.Point(93, 323);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 67;
            this.btnCancel.Text = "&Cancelar";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOk.Location = new System.Drawing.Point(12, 323);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 68;
            this.btnOk.Text = "&Atualizar";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // vigenciaGrupo
            // 
            this.vigenciaGrupo.Controls.Add(this.fimVigenciaEdit);
            this.vigenciaGrupo.Controls.Add(this.vigenciaFimLbl);
            this.vigenciaGrupo.Controls.Add(this.inicioVigenciaEdit);
            this.vigenciaGrupo.Controls.Add(this.vigenciaInicioLbl);
            this.vigenciaGrupo.Location = new System.Drawing.Point(15, 32);
            this.vigenciaGrupo.Name = "vigenciaGrupo";
            this.vigenciaGrupo.Size = new System.Drawing.Size(490, 57);
            this.vigenciaGrupo.TabIndex = 10100;
            this.vigenciaGrupo.TabStop = false;
            this.vigenciaGrupo.Text = "Vigência";
            // 
            // fimVigenciaEdit
            // 
            this.fimVigenciaEdit.DataSourceInformation = null;
            this.fimVigenciaEdit.EditValue = null;
            this.fimVigenciaEdit.Location = new System.Drawing.Point(274, 16);
            this.fimVigenciaEdit.Name = "fimVigenciaEdit";
            this.fimVigenciaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.fimVigenciaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.fimVigenciaEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.fimVigenciaEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.fimVigenciaEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.fimVigenciaEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.fimVigenciaEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.fimVigenciaEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.fimVigenciaEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.fimVigenciaEdit.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            this.fimVigenciaEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.fimVigenciaEdit.Properties.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.fimVigenciaEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.fimVigenciaEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.fimVigenciaEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.fimVigenciaEdit.Properties.Mask.ShowPlaceHolders = false;
            this.fimVigenciaEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.fimVigenciaEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            this.fimVigenciaEdit.Properties.MaskSettings.Set("allowBlankInput", true);
            this.fimVigenciaEdit.Properties.MaskSettings.Set("mask", "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]");
            this.fimVigenciaEdit.Properties.MaskSettings.Set("showPlaceholders", false);
            this.fimVigenciaEdit.Size = new System.Drawing.Size(89, 20);
            this.fimVigenciaEdit.TabIndex = 10106;
            // 
            // vigenciaFimLbl
            // 
            this.vigenciaFimLbl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.vigenciaFimLbl.LinkedTo = this.fimVigenciaEdit;
            this.vigenciaFimLbl.Location = new System.Drawing.Point(200, 16);
            this.vigenciaFimLbl.Name = "vigenciaFimLbl";
            this.vigenciaFimLbl.Size = new System.Drawing.Size(74, 20);
            this.vigenciaFimLbl.TabIndex = 10105;
            this.vigenciaFimLbl.Text = "Fim";
            // 
            // inicioVigenciaEdit
            // 
            this.inicioVigenciaEdit.DataSourceInformation = null;
            this.inicioVigenciaEdit.EditValue = null;
            this.inicioVigenciaEdit.Location = new System.Drawing.Point(97, 19);
            this.inicioVigenciaEdit.Name = "inicioVigenciaEdit";
            this.inicioVigenciaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.inicioVigenciaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.inicioVigenciaEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.inicioVigenciaEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.inicioVigenciaEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.inicioVigenciaEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.inicioVigenciaEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.inicioVigenciaEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.inicioVigenciaEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.inicioVigenciaEdit.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            this.inicioVigenciaEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.inicioVigenciaEdit.Properties.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.inicioVigenciaEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.inicioVigenciaEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.inicioVigenciaEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.inicioVigenciaEdit.Properties.Mask.ShowPlaceHolders = false;
            this.inicioVigenciaEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.inicioVigenciaEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            this.inicioVigenciaEdit.Properties.MaskSettings.Set("allowBlankInput", true);
            this.inicioVigenciaEdit.Properties.MaskSettings.Set("mask", "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]");
            this.inicioVigenciaEdit.Properties.MaskSettings.Set("showPlaceholders", false);
            this.inicioVigenciaEdit.Size = new System.Drawing.Size(89, 20);
            this.inicioVigenciaEdit.TabIndex = 10104;
            // 
            // vigenciaInicioLbl
            // 
            this.vigenciaInicioLbl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.vigenciaInicioLbl.LinkedTo = this.inicioVigenciaEdit;
            this.vigenciaInicioLbl.Location = new System.Drawing.Point(29, 19);
            this.vigenciaInicioLbl.Name = "vigenciaInicioLbl";
            this.vigenciaInicioLbl.Size = new System.Drawing.Size(68, 20);
            this.vigenciaInicioLbl.TabIndex = 10103;
            this.vigenciaInicioLbl.Text = "Inicio";
            // 
            // ativoCheckBox
            // 
            this.ativoCheckBox.AutoSize = true;
            this.ativoCheckBox.DataSourceInformation = null;
            this.ativoCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.ativoCheckBox.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ativoCheckBox.Location = new System.Drawing.Point(454, 9);
            this.ativoCheckBox.Name = "ativoCheckBox";
            this.ativoCheckBox.Size = new System.Drawing.Size(51, 17);
            this.ativoCheckBox.TabIndex = 10102;
            this.ativoCheckBox.Text = "Ativo";
            this.ativoCheckBox.UseVisualStyleBackColor = true;
            // 
            // aliquotaCbsEdit
            // 
            this.aliquotaCbsEdit.DataSourceInformation = null;
            this.aliquotaCbsEdit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaCbsEdit.Location = new System.Drawing.Point(97, 19);
            this.aliquotaCbsEdit.Name = "aliquotaCbsEdit";
            this.aliquotaCbsEdit.Properties.AllowMouseWheel = false;
            this.aliquotaCbsEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaCbsEdit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaCbsEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaCbsEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaCbsEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaCbsEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaCbsEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaCbsEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaCbsEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaCbsEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaCbsEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaCbsEdit.Properties.AutoHeight = false;
            this.aliquotaCbsEdit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaCbsEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsEdit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaCbsEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsEdit.Properties.Mask.EditMask = "n2";
            this.aliquotaCbsEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaCbsEdit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaCbsEdit.TabIndex = 10102;
            // 
            // aliquotaCbs
            // 
            this.aliquotaCbs.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.aliquotaCbs.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.aliquotaCbs.LinkedTo = this.aliquotaCbsEdit;
            this.aliquotaCbs.Location = new System.Drawing.Point(12, 19);
            this.aliquotaCbs.Name = "aliquotaCbs";
            this.aliquotaCbs.Size = new System.Drawing.Size(85, 17);
            this.aliquotaCbs.TabIndex = 10103;
            this.aliquotaCbs.Text = "CBS";
            // 
            // aliquotaIbsEdit
            // 
            this.aliquotaIbsEdit.DataSourceInformation = null;
            this.aliquotaIbsEdit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaIbsEdit.Location = new System.Drawing.Point(289, 19);
            this.aliquotaIbsEdit.Name = "aliquotaIbsEdit";
            this.aliquotaIbsEdit.Properties.AllowMouseWheel = false;
            this.aliquotaIbsEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaIbsEdit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaIbsEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaIbsEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaIbsEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaIbsEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaIbsEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaIbsEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaIbsEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaIbsEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaIbsEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaIbsEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaIbsEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaIbsEdit.Properties.AutoHeight = false;
            this.aliquotaIbsEdit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaIbsEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaIbsEdit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaIbsEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaIbsEdit.Properties.Mask.EditMask = "n2";
            this.aliquotaIbsEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaIbsEdit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaIbsEdit.TabIndex = 10104;
            // 
            // staticText1
            // 
            this.staticText1.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText1.LinkedTo = this.aliquotaIbsEdit;
            this.staticText1.Location = new System.Drawing.Point(204, 19);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(85, 17);
            this.staticText1.TabIndex = 10105;
            this.staticText1.Text = "IS";
            // 
            // aliquotaDifEdit
            // 
            this.aliquotaDifEdit.DataSourceInformation = null;
            this.aliquotaDifEdit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaDifEdit.Location = new System.Drawing.Point(289, 42);
            this.aliquotaDifEdit.Name = "aliquotaDifEdit";
            this.aliquotaDifEdit.Properties.AllowMouseWheel = false;
            this.aliquotaDifEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaDifEdit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaDifEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaDifEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaDifEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaDifEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaDifEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaDifEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaDifEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaDifEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaDifEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaDifEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaDifEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaDifEdit.Properties.AutoHeight = false;
            this.aliquotaDifEdit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaDifEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaDifEdit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaDifEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaDifEdit.Properties.Mask.EditMask = "n2";
            this.aliquotaDifEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaDifEdit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaDifEdit.TabIndex = 10106;
            // 
            // staticText2
            // 
            this.staticText2.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText2.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText2.LinkedTo = this.aliquotaDifEdit;
            this.staticText2.Location = new System.Drawing.Point(203, 42);
            this.staticText2.Name = "staticText2";
            this.staticText2.Size = new System.Drawing.Size(86, 17);
            this.staticText2.TabIndex = 10107;
            this.staticText2.Text = "Diferimento";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbsLbl);
            this.groupBox1.Controls.Add(this.cbsDescEdit);
            this.groupBox1.Controls.Add(this.cbsEdit);
            this.groupBox1.Controls.Add(this.itemLbl);
            this.groupBox1.Controls.Add(this.descricaoEdit);
            this.groupBox1.Controls.Add(this.txtCodigoItem);
            this.groupBox1.Controls.Add(this.lblNCM);
            this.groupBox1.Controls.Add(this.ncmEdit);
            this.groupBox1.Controls.Add(this.txtNcm);
            this.groupBox1.Location = new System.Drawing.Point(15, 95);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 101);
            this.groupBox1.TabIndex = 10108;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Atributos";
            // 
            // cbsLbl
            // 
            this.cbsLbl.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbsLbl.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.cbsLbl.LinkedTo = this.cbsEdit;
            this.cbsLbl.Location = new System.Drawing.Point(13, 65);
            this.cbsLbl.Name = "cbsLbl";
            this.cbsLbl.Size = new System.Drawing.Size(70, 17);
            this.cbsLbl.TabIndex = 10107;
            this.cbsLbl.Text = "NBS";
            // 
            // cbsEdit
            // 
            this.cbsEdit.DataSourceInformation = null;
            this.cbsEdit.Location = new System.Drawing.Point(83, 65);
            this.cbsEdit.Name = "cbsEdit";
            this.cbsEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cbsEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cbsEdit.Properties.Appearance.Options.UseBackColor = true;
            this.cbsEdit.Properties.Appearance.Options.UseFont = true;
            this.cbsEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cbsEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbsEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cbsEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cbsEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cbsEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.cbsEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cbsEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cbsEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cbsEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cbsEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cbsEdit.Properties.AutoHeight = false;
            this.cbsEdit.Properties.DisplayFormat.FormatString = "n0";
            this.cbsEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cbsEdit.Properties.EditFormat.FormatString = "n0";
            this.cbsEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cbsEdit.Size = new System.Drawing.Size(76, 17);
            this.cbsEdit.TabIndex = 10108;
            // 
            // cbsDescEdit
            // 
            this.cbsDescEdit.DataSourceInformation = null;
            this.cbsDescEdit.Location = new System.Drawing.Point(165, 65);
            this.cbsDescEdit.Name = "cbsDescEdit";
            this.cbsDescEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cbsDescEdit.Properties.Appearance.Options.UseFont = true;
            this.cbsDescEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cbsDescEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbsDescEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cbsDescEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cbsDescEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cbsDescEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.cbsDescEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbsDescEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.cbsDescEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cbsDescEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cbsDescEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.cbsDescEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbsDescEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cbsDescEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cbsDescEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cbsDescEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.cbsDescEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbsDescEdit.Properties.AutoHeight = false;
            this.cbsDescEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cbsDescEdit.Properties.DisplayFormat.FormatString = "n0";
            this.cbsDescEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cbsDescEdit.Properties.EditFormat.FormatString = "n0";
            this.cbsDescEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cbsDescEdit.Size = new System.Drawing.Size(230, 17);
            this.cbsDescEdit.TabIndex = 10106;
            // 
            // itemLbl
            // 
            this.itemLbl.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.itemLbl.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.itemLbl.LinkedTo = this.txtCodigoItem;
            this.itemLbl.Location = new System.Drawing.Point(13, 19);
            this.itemLbl.Name = "itemLbl";
            this.itemLbl.Size = new System.Drawing.Size(70, 17);
            this.itemLbl.TabIndex = 10104;
            this.itemLbl.Text = "Item";
            // 
            // txtCodigoItem
            // 
            this.txtCodigoItem.DataSourceInformation = null;
            this.txtCodigoItem.Location = new System.Drawing.Point(83, 19);
            this.txtCodigoItem.Name = "txtCodigoItem";
            this.txtCodigoItem.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtCodigoItem.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodigoItem.Properties.Appearance.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.Appearance.Options.UseFont = true;
            this.txtCodigoItem.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodigoItem.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCodigoItem.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoItem.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCodigoItem.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoItem.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AutoHeight = false;
            this.txtCodigoItem.Properties.DisplayFormat.FormatString = "n0";
            this.txtCodigoItem.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoItem.Properties.EditFormat.FormatString = "n0";
            this.txtCodigoItem.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoItem.Size = new System.Drawing.Size(76, 17);
            this.txtCodigoItem.TabIndex = 10105;
            // 
            // descricaoEdit
            // 
            this.descricaoEdit.DataSourceInformation = null;
            this.descricaoEdit.Location = new System.Drawing.Point(165, 19);
            this.descricaoEdit.Name = "descricaoEdit";
            this.descricaoEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.descricaoEdit.Properties.Appearance.Options.UseFont = true;
            this.descricaoEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AutoHeight = false;
            this.descricaoEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.descricaoEdit.Properties.DisplayFormat.FormatString = "n0";
            this.descricaoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.descricaoEdit.Properties.EditFormat.FormatString = "n0";
            this.descricaoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.descricaoEdit.Size = new System.Drawing.Size(230, 17);
            this.descricaoEdit.TabIndex = 10103;
            // 
            // lblNCM
            // 
            this.lblNCM.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNCM.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblNCM.LinkedTo = this.txtNcm;
            this.lblNCM.Location = new System.Drawing.Point(13, 42);
            this.lblNCM.Name = "lblNCM";
            this.lblNCM.Size = new System.Drawing.Size(70, 17);
            this.lblNCM.TabIndex = 10101;
            this.lblNCM.Text = "NCM";
            // 
            // txtNcm
            // 
            this.txtNcm.DataSourceInformation = null;
            this.txtNcm.Location = new System.Drawing.Point(83, 42);
            this.txtNcm.Name = "txtNcm";
            this.txtNcm.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtNcm.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtNcm.Properties.Appearance.Options.UseBackColor = true;
            this.txtNcm.Properties.Appearance.Options.UseFont = true;
            this.txtNcm.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNcm.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNcm.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNcm.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtNcm.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtNcm.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtNcm.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNcm.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtNcm.Properties.AutoHeight = false;
            this.txtNcm.Properties.DisplayFormat.FormatString = "n0";
            this.txtNcm.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNcm.Properties.EditFormat.FormatString = "n0";
            this.txtNcm.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNcm.Size = new System.Drawing.Size(76, 17);
            this.txtNcm.TabIndex = 10102;
            // 
            // ncmEdit
            // 
            this.ncmEdit.DataSourceInformation = null;
            this.ncmEdit.Location = new System.Drawing.Point(165, 42);
            this.ncmEdit.Name = "ncmEdit";
            this.ncmEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.ncmEdit.Properties.Appearance.Options.UseFont = true;
            this.ncmEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.ncmEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.ncmEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AutoHeight = false;
            this.ncmEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ncmEdit.Properties.DisplayFormat.FormatString = "n0";
            this.ncmEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ncmEdit.Properties.EditFormat.FormatString = "n0";
            this.ncmEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ncmEdit.Size = new System.Drawing.Size(230, 17);
            this.ncmEdit.TabIndex = 10100;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.aliquotaCbsCredPresdit);
            this.groupBox2.Controls.Add(this.staticText5);
            this.groupBox2.Controls.Add(this.aliquotaCbsMundit);
            this.groupBox2.Controls.Add(this.staticText4);
            this.groupBox2.Controls.Add(this.aliquotaCbsUFEdit);
            this.groupBox2.Controls.Add(this.staticText3);
            this.groupBox2.Controls.Add(this.aliquotaCbsEdit);
            this.groupBox2.Controls.Add(this.aliquotaCbs);
            this.groupBox2.Controls.Add(this.aliquotaIbsEdit);
            this.groupBox2.Controls.Add(this.aliquotaDifEdit);
            this.groupBox2.Controls.Add(this.staticText2);
            this.groupBox2.Controls.Add(this.staticText1);
            this.groupBox2.Location = new System.Drawing.Point(15, 202);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(493, 105);
            this.groupBox2.TabIndex = 10109;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Alíquotas";
            // 
            // aliquotaCbsCredPresdit
            // 
            this.aliquotaCbsCredPresdit.DataSourceInformation = null;
            this.aliquotaCbsCredPresdit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaCbsCredPresdit.Location = new System.Drawing.Point(289, 65);
            this.aliquotaCbsCredPresdit.Name = "aliquotaCbsCredPresdit";
            this.aliquotaCbsCredPresdit.Properties.AllowMouseWheel = false;
            this.aliquotaCbsCredPresdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaCbsCredPresdit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaCbsCredPresdit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaCbsCredPresdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaCbsCredPresdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsCredPresdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaCbsCredPresdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaCbsCredPresdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaCbsCredPresdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaCbsCredPresdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaCbsCredPresdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsCredPresdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaCbsCredPresdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaCbsCredPresdit.Properties.AutoHeight = false;
            this.aliquotaCbsCredPresdit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaCbsCredPresdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsCredPresdit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaCbsCredPresdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsCredPresdit.Properties.Mask.EditMask = "n2";
            this.aliquotaCbsCredPresdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaCbsCredPresdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            this.aliquotaCbsCredPresdit.Properties.MaskSettings.Set("mask", "n2");
            this.aliquotaCbsCredPresdit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaCbsCredPresdit.TabIndex = 10112;
            // 
            // staticText5
            // 
            this.staticText5.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText5.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText5.LinkedTo = this.aliquotaCbsCredPresdit;
            this.staticText5.Location = new System.Drawing.Point(203, 65);
            this.staticText5.Name = "staticText5";
            this.staticText5.Size = new System.Drawing.Size(86, 17);
            this.staticText5.TabIndex = 10113;
            this.staticText5.Text = "Cred. Presumido";
            // 
            // aliquotaCbsMundit
            // 
            this.aliquotaCbsMundit.DataSourceInformation = null;
            this.aliquotaCbsMundit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaCbsMundit.Location = new System.Drawing.Point(97, 65);
            this.aliquotaCbsMundit.Name = "aliquotaCbsMundit";
            this.aliquotaCbsMundit.Properties.AllowMouseWheel = false;
            this.aliquotaCbsMundit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaCbsMundit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaCbsMundit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaCbsMundit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaCbsMundit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsMundit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaCbsMundit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaCbsMundit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaCbsMundit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaCbsMundit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaCbsMundit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsMundit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaCbsMundit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaCbsMundit.Properties.AutoHeight = false;
            this.aliquotaCbsMundit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaCbsMundit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsMundit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaCbsMundit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsMundit.Properties.Mask.EditMask = "n2";
            this.aliquotaCbsMundit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaCbsMundit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            this.aliquotaCbsMundit.Properties.MaskSettings.Set("mask", "n2");
            this.aliquotaCbsMundit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaCbsMundit.TabIndex = 10110;
            // 
            // staticText4
            // 
            this.staticText4.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText4.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText4.LinkedTo = this.aliquotaCbsMundit;
            this.staticText4.Location = new System.Drawing.Point(12, 65);
            this.staticText4.Name = "staticText4";
            this.staticText4.Size = new System.Drawing.Size(85, 17);
            this.staticText4.TabIndex = 10111;
            this.staticText4.Text = "IBS Mun";
            // 
            // aliquotaCbsUFEdit
            // 
            this.aliquotaCbsUFEdit.DataSourceInformation = null;
            this.aliquotaCbsUFEdit.DataType = Nampula.UI.BoDataType.dt_RATE;
            this.aliquotaCbsUFEdit.Location = new System.Drawing.Point(97, 42);
            this.aliquotaCbsUFEdit.Name = "aliquotaCbsUFEdit";
            this.aliquotaCbsUFEdit.Properties.AllowMouseWheel = false;
            this.aliquotaCbsUFEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.aliquotaCbsUFEdit.Properties.Appearance.Options.UseFont = true;
            this.aliquotaCbsUFEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.aliquotaCbsUFEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.aliquotaCbsUFEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsUFEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.aliquotaCbsUFEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.aliquotaCbsUFEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.aliquotaCbsUFEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.aliquotaCbsUFEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.aliquotaCbsUFEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.aliquotaCbsUFEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.aliquotaCbsUFEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.aliquotaCbsUFEdit.Properties.AutoHeight = false;
            this.aliquotaCbsUFEdit.Properties.DisplayFormat.FormatString = "n2";
            this.aliquotaCbsUFEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsUFEdit.Properties.EditFormat.FormatString = "n2";
            this.aliquotaCbsUFEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.aliquotaCbsUFEdit.Properties.Mask.EditMask = "n2";
            this.aliquotaCbsUFEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.aliquotaCbsUFEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            this.aliquotaCbsUFEdit.Properties.MaskSettings.Set("mask", "n2");
            this.aliquotaCbsUFEdit.Size = new System.Drawing.Size(65, 17);
            this.aliquotaCbsUFEdit.TabIndex = 10108;
            // 
            // staticText3
            // 
            this.staticText3.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText3.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText3.LinkedTo = this.aliquotaCbsUFEdit;
            this.staticText3.Location = new System.Drawing.Point(12, 42);
            this.staticText3.Name = "staticText3";
            this.staticText3.Size = new System.Drawing.Size(85, 17);
            this.staticText3.TabIndex = 10109;
            this.staticText3.Text = "IBS UF";
            // 
            // NovaAliquotaForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(517, 358);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ativoCheckBox);
            this.Controls.Add(this.vigenciaGrupo);
            this.Controls.Add(this.strPadrao);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.Name = "NovaAliquotaForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cadastro de Alíquota";
            this.vigenciaGrupo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fimVigenciaEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fimVigenciaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inicioVigenciaEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inicioVigenciaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaIbsEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaDifEdit.Properties)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbsEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbsDescEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.descricaoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNcm.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ncmEdit.Properties)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsCredPresdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsMundit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aliquotaCbsUFEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Nampula.UI.StaticText strPadrao;
        private Nampula.UI.Button btnCancel;
        private Nampula.UI.Button btnOk;
        private System.Windows.Forms.GroupBox vigenciaGrupo;
        private Nampula.UI.CheckBox ativoCheckBox;
        private Nampula.UI.EditDateTime fimVigenciaEdit;
        private Nampula.UI.StaticText vigenciaFimLbl;
        private Nampula.UI.EditDateTime inicioVigenciaEdit;
        private Nampula.UI.StaticText vigenciaInicioLbl;
        private Nampula.UI.EditText aliquotaCbsEdit;
        private Nampula.UI.StaticText aliquotaCbs;
        private Nampula.UI.EditText aliquotaIbsEdit;
        private Nampula.UI.StaticText staticText1;
        private Nampula.UI.EditText aliquotaDifEdit;
        private Nampula.UI.StaticText staticText2;
        private System.Windows.Forms.GroupBox groupBox1;
        private Nampula.UI.StaticText cbsLbl;
        private Nampula.UI.EditText cbsEdit;
        private Nampula.UI.EditTextButton cbsDescEdit;
        private Nampula.UI.StaticText itemLbl;
        private Nampula.UI.EditText txtCodigoItem;
        private Nampula.UI.EditTextButton descricaoEdit;
        private Nampula.UI.StaticText lblNCM;
        private Nampula.UI.EditText txtNcm;
        private Nampula.UI.EditTextButton ncmEdit;
        private System.Windows.Forms.GroupBox groupBox2;
        private Nampula.UI.EditText aliquotaCbsUFEdit;
        private Nampula.UI.StaticText staticText3;
        private Nampula.UI.EditText aliquotaCbsMundit;
        private Nampula.UI.StaticText staticText4;
        private Nampula.UI.EditText aliquotaCbsCredPresdit;
        private Nampula.UI.StaticText staticText5;
    }
}
