using InvoiceOne.DI.Processes;
using Nampula.UI;

namespace InvoiceOne.UI.Events
{
    public partial class EventoEconfForm : Nampula.UI.Form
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
        /// Método necessário para suporte ao designer - não modifique
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.cboStatus = new Nampula.UI.ComboBox();
            this.lblStatus = new Nampula.UI.StaticText();
            this.txtSerial = new Nampula.UI.EditTextButton();
            this.lnkDocEntry = new Nampula.UI.LinkedButton();
            this.lblInvoice = new Nampula.UI.StaticText();
            this.txtNumSeqEvent = new Nampula.UI.EditText();
            this.lblSequencial = new Nampula.UI.StaticText();
            this.txtBatchId = new Nampula.UI.EditText();
            this.txtProcessBatchId = new Nampula.UI.EditText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.lblProcessBatchId = new Nampula.UI.StaticText();
            this.lblBatchId = new Nampula.UI.StaticText();
            this.lblCompany = new Nampula.UI.StaticText();
            this.EconfPagGrid = new Nampula.UI.DataGrid();
            this.EconfPagView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.AdicionarParcelaBtn = new Nampula.UI.Button();
            this.RemoveParcelaBtn = new Nampula.UI.Button();
            this.editarEconfBtn = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumSeqEvent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProcessBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EconfPagGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EconfPagView)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(108, 364);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(80, 23);
            this.cmdCancel.TabIndex = 9;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(19, 364);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(81, 23);
            this.cmdOk.TabIndex = 8;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cboStatus
            // 
            this.cboStatus.DataSourceInformation = null;
            this.cboStatus.Location = new System.Drawing.Point(209, 28);
            this.cboStatus.Margin = new System.Windows.Forms.Padding(4);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboStatus.Properties.Appearance.Options.UseFont = true;
            this.cboStatus.Properties.AutoHeight = false;
            this.cboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboStatus.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboStatus.Size = new System.Drawing.Size(339, 21);
            this.cboStatus.TabIndex = 10;
            this.cboStatus.ValueAlign = Nampula.UI.eValueAlign.Left;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 5.024F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblStatus.LinkedTo = this.cboStatus;
            this.lblStatus.Location = new System.Drawing.Point(16, 28);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(193, 21);
            this.lblStatus.TabIndex = 11;
            this.lblStatus.Text = "Status";
            // 
            // txtSerial
            // 
            this.txtSerial.DataSourceInformation = null;
            this.txtSerial.Location = new System.Drawing.Point(422, 62);
            this.txtSerial.Margin = new System.Windows.Forms.Padding(4);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtSerial.Properties.Appearance.Options.UseFont = true;
            this.txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            this.txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AutoHeight = false;
            this.txtSerial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtSerial.Properties.DisplayFormat.FormatString = "f0";
            this.txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerial.Properties.EditFormat.FormatString = "f0";
            this.txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerial.Size = new System.Drawing.Size(171, 17);
            this.txtSerial.TabIndex = 10073;
            // 
            // lnkDocEntry
            // 
            this.lnkDocEntry.LinkedTo = null;
            this.lnkDocEntry.Location = new System.Drawing.Point(395, 65);
            this.lnkDocEntry.Margin = new System.Windows.Forms.Padding(4);
            this.lnkDocEntry.Name = "lnkDocEntry";
            this.lnkDocEntry.Size = new System.Drawing.Size(19, 12);
            this.lnkDocEntry.TabIndex = 10072;
            this.lnkDocEntry.Text = "linkedButton1";
            this.lnkDocEntry.Click += new System.EventHandler(this.lnkDocEntry_Click);
            // 
            // lblInvoice
            // 
            this.lblInvoice.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblInvoice.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblInvoice.LinkedTo = this.txtSerial;
            this.lblInvoice.Location = new System.Drawing.Point(288, 62);
            this.lblInvoice.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInvoice.Name = "lblInvoice";
            this.lblInvoice.Size = new System.Drawing.Size(134, 17);
            this.lblInvoice.TabIndex = 10069;
            this.lblInvoice.Text = "Número da Nota";
            // 
            // txtNumSeqEvent
            // 
            this.txtNumSeqEvent.DataSourceInformation = null;
            this.txtNumSeqEvent.Enabled = false;
            this.txtNumSeqEvent.Location = new System.Drawing.Point(422, 34);
            this.txtNumSeqEvent.Margin = new System.Windows.Forms.Padding(4);
            this.txtNumSeqEvent.Name = "txtNumSeqEvent";
            this.txtNumSeqEvent.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            this.txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AutoHeight = false;
            this.txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            this.txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            this.txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumSeqEvent.Size = new System.Drawing.Size(171, 17);
            this.txtNumSeqEvent.TabIndex = 10061;
            // 
            // lblSequencial
            // 
            this.lblSequencial.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblSequencial.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblSequencial.LinkedTo = this.txtNumSeqEvent;
            this.lblSequencial.Location = new System.Drawing.Point(285, 34);
            this.lblSequencial.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSequencial.Name = "lblSequencial";
            this.lblSequencial.Size = new System.Drawing.Size(137, 17);
            this.lblSequencial.TabIndex = 10068;
            this.lblSequencial.Text = "N° Sequencial";
            // 
            // txtBatchId
            // 
            this.txtBatchId.DataSourceInformation = null;
            this.txtBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtBatchId.Enabled = false;
            this.txtBatchId.Location = new System.Drawing.Point(129, 35);
            this.txtBatchId.Margin = new System.Windows.Forms.Padding(4);
            this.txtBatchId.Name = "txtBatchId";
            this.txtBatchId.Properties.AllowMouseWheel = false;
            this.txtBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtBatchId.Properties.Appearance.Options.UseFont = true;
            this.txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtBatchId.Properties.AutoHeight = false;
            this.txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            this.txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatchId.Properties.EditFormat.FormatString = "f0";
            this.txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatchId.Size = new System.Drawing.Size(147, 17);
            this.txtBatchId.TabIndex = 10059;
            // 
            // txtProcessBatchId
            // 
            this.txtProcessBatchId.DataSourceInformation = null;
            this.txtProcessBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtProcessBatchId.Location = new System.Drawing.Point(129, 62);
            this.txtProcessBatchId.Margin = new System.Windows.Forms.Padding(4);
            this.txtProcessBatchId.Name = "txtProcessBatchId";
            this.txtProcessBatchId.Properties.AllowMouseWheel = false;
            this.txtProcessBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            this.txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtProcessBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AutoHeight = false;
            this.txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            this.txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            this.txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProcessBatchId.Size = new System.Drawing.Size(149, 17);
            this.txtProcessBatchId.TabIndex = 10066;
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtCompanyId.Location = new System.Drawing.Point(129, 8);
            this.txtCompanyId.Margin = new System.Windows.Forms.Padding(4);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Properties.AllowMouseWheel = false;
            this.txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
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
            this.txtCompanyId.Size = new System.Drawing.Size(147, 17);
            this.txtCompanyId.TabIndex = 10064;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(286, 8);
            this.txtCompanyName.Margin = new System.Windows.Forms.Padding(4);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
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
            this.txtCompanyName.Size = new System.Drawing.Size(307, 17);
            this.txtCompanyName.TabIndex = 10065;
            // 
            // lblProcessBatchId
            // 
            this.lblProcessBatchId.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblProcessBatchId.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblProcessBatchId.LinkedTo = this.txtBatchId;
            this.lblProcessBatchId.Location = new System.Drawing.Point(17, 35);
            this.lblProcessBatchId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProcessBatchId.Name = "lblProcessBatchId";
            this.lblProcessBatchId.Size = new System.Drawing.Size(112, 17);
            this.lblProcessBatchId.TabIndex = 10062;
            this.lblProcessBatchId.Text = "Lote do Evento";
            // 
            // lblBatchId
            // 
            this.lblBatchId.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblBatchId.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblBatchId.LinkedTo = this.txtProcessBatchId;
            this.lblBatchId.Location = new System.Drawing.Point(16, 62);
            this.lblBatchId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBatchId.Name = "lblBatchId";
            this.lblBatchId.Size = new System.Drawing.Size(113, 17);
            this.lblBatchId.TabIndex = 10063;
            this.lblBatchId.Text = "Número do Lote";
            // 
            // lblCompany
            // 
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(17, 8);
            this.lblCompany.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(112, 17);
            this.lblCompany.TabIndex = 10060;
            this.lblCompany.Text = "Empresa";
            // 
            // EconfPagGrid
            // 
            this.EconfPagGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EconfPagGrid.DontSavePosition = false;
            this.EconfPagGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EconfPagGrid.Location = new System.Drawing.Point(19, 144);
            this.EconfPagGrid.MainView = this.EconfPagView;
            this.EconfPagGrid.Name = "EconfPagGrid";
            this.EconfPagGrid.Size = new System.Drawing.Size(574, 210);
            this.EconfPagGrid.TabIndex = 10078;
            this.EconfPagGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EconfPagView});
            // 
            // EconfPagView
            // 
            this.EconfPagView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EconfPagView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EconfPagView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EconfPagView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EconfPagView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EconfPagView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EconfPagView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EconfPagView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EconfPagView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EconfPagView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EconfPagView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EconfPagView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EconfPagView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EconfPagView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EconfPagView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EconfPagView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EconfPagView.GridControl = this.EconfPagGrid;
            this.EconfPagView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EconfPagView.Name = "EconfPagView";
            this.EconfPagView.OptionsDetail.AllowZoomDetail = false;
            this.EconfPagView.OptionsDetail.EnableMasterViewMode = false;
            this.EconfPagView.OptionsDetail.ShowDetailTabs = false;
            this.EconfPagView.OptionsDetail.SmartDetailExpand = false;
            this.EconfPagView.OptionsSelection.MultiSelect = true;
            this.EconfPagView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EconfPagView.OptionsView.ColumnAutoWidth = false;
            this.EconfPagView.OptionsView.RowAutoHeight = true;
            this.EconfPagView.OptionsView.ShowDetailButtons = false;
            this.EconfPagView.OptionsView.ShowGroupPanel = false;
            // 
            // AdicionarParcelaBtn
            // 
            this.AdicionarParcelaBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AdicionarParcelaBtn.Location = new System.Drawing.Point(19, 121);
            this.AdicionarParcelaBtn.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.AdicionarParcelaBtn.Name = "AdicionarParcelaBtn";
            this.AdicionarParcelaBtn.Size = new System.Drawing.Size(91, 17);
            this.AdicionarParcelaBtn.TabIndex = 10079;
            this.AdicionarParcelaBtn.Text = "Adicionar Parcela";
            this.AdicionarParcelaBtn.Click += new System.EventHandler(this.AdicionarParcelaBtn_Click);
            // 
            // RemoveParcelaBtn
            // 
            this.RemoveParcelaBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RemoveParcelaBtn.Location = new System.Drawing.Point(117, 121);
            this.RemoveParcelaBtn.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.RemoveParcelaBtn.Name = "RemoveParcelaBtn";
            this.RemoveParcelaBtn.Size = new System.Drawing.Size(89, 17);
            this.RemoveParcelaBtn.TabIndex = 10080;
            this.RemoveParcelaBtn.Text = "Remover parcela";
            this.RemoveParcelaBtn.Click += new System.EventHandler(this.RemoveParcelaBtn_Click);
            // 
            // editarEconfBtn
            // 
            this.editarEconfBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.editarEconfBtn.Location = new System.Drawing.Point(213, 121);
            this.editarEconfBtn.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.editarEconfBtn.Name = "editarEconfBtn";
            this.editarEconfBtn.Size = new System.Drawing.Size(89, 17);
            this.editarEconfBtn.TabIndex = 10081;
            this.editarEconfBtn.Text = "Editar parcela";
            this.editarEconfBtn.Click += new System.EventHandler(this.editarEconfBtn_Click);
            // 
            // EventoEconfForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(610, 395);
            this.Controls.Add(this.editarEconfBtn);
            this.Controls.Add(this.RemoveParcelaBtn);
            this.Controls.Add(this.AdicionarParcelaBtn);
            this.Controls.Add(this.EconfPagGrid);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lnkDocEntry);
            this.Controls.Add(this.lblInvoice);
            this.Controls.Add(this.txtNumSeqEvent);
            this.Controls.Add(this.lblSequencial);
            this.Controls.Add(this.txtBatchId);
            this.Controls.Add(this.txtProcessBatchId);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.lblProcessBatchId);
            this.Controls.Add(this.lblBatchId);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            this.IconOptions.ShowIcon = false;
            this.Location = new System.Drawing.Point(15, 15);
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MaximumSize = new System.Drawing.Size(612, 429);
            this.MinimumSize = new System.Drawing.Size(612, 428);
            this.Name = "EventoEconfForm";
            this.Text = "Conciliação Financeira";
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumSeqEvent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProcessBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EconfPagGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EconfPagView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Nampula.UI.DataGrid EconfPagGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView EconfPagView;
        private Nampula.UI.ComboBox cboStatus;
        private Nampula.UI.StaticText lblStatus;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.EditTextButton txtSerial;
        private Nampula.UI.LinkedButton lnkDocEntry;
        private Nampula.UI.StaticText lblInvoice;
        private Nampula.UI.EditText txtNumSeqEvent;
        private Nampula.UI.StaticText lblSequencial;
        private Nampula.UI.EditText txtBatchId;
        private Nampula.UI.EditText txtProcessBatchId;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.StaticText lblProcessBatchId;
        private Nampula.UI.StaticText lblBatchId;
        private Nampula.UI.StaticText lblCompany;
        private Nampula.UI.Button AdicionarParcelaBtn;
        private Nampula.UI.Button RemoveParcelaBtn;
        private Nampula.UI.Button editarEconfBtn;
    }
}
