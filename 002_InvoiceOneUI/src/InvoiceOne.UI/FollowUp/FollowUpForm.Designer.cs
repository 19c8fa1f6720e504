namespace InvoiceOne.UI.FollowUp {
    using System;
    using Nampula.UI;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraEditors.Repository;

    public partial class FollowUpForm : Form {
        private SpliContainer spliContainer1;
        internal DataGrid grdNfe;
        private GridView ViewNfe;
        internal DataGrid grdHist;
        private GridView ViewHist;
        internal System.Windows.Forms.Panel panel1;
        private Button cmdOk;
        private Button cmdList;
        private Button cmdClearFilter;
        private Button cmdClearList;
        private StaticText lblCompany;
        private EditText txtCompanyId;
        private EditTextButton txtCompanyName;
        private EditTextButton txtCardName;
        private EditText txtCardCode;
        private StaticText lblBusinessPartner;
        private StaticText lblDate;
        private StaticText lblDateEnd;
        private StaticText lblDocSerie;
        private StaticText lblBatch;
        private StaticText lblStatus;
        private ComboBox cboStatus;
        private EditText txtDateStart;
        private EditText txtDateEnd;
        private EditText txtDocSerie;
        private EditText txtBatch;
        private Button danfeButton;
        private Button chargeBackButton;
        private Button retransmitButton;
        private Button viewXmlButton;
        private Button cancelButton;
        private Button changeStatusButton;
        private System.ComponentModel.BackgroundWorker sendCancelWorker;
        private System.ComponentModel.BackgroundWorker sendBatchWorker;
        private Button disablingButton;
        private System.ComponentModel.BackgroundWorker sendDisablingWorker;
        private StaticText lblSerieStr;
        private EditText txtSerieStr;
        private CheckBox exigeNfeImpressa;
        private Button emailButton;
        private System.ComponentModel.BackgroundWorker sendXmlWorker;
        private System.ComponentModel.BackgroundWorker sendEmailWorker;
        private System.ComponentModel.BackgroundWorker printPdfWorker;
        private StaticText strRota;
        private EditText rotaEdit;
        private Button button1;
        private System.ComponentModel.BackgroundWorker atualizarImprecaoWorker;
        private Button maisAcoesButton;
        private Button eventosButton;
        private StaticText lblTitular;
        private EditText codTitularEdit;
        private EditTextButton nomeTitularEdit;
        private System.ComponentModel.BackgroundWorker enviarResumoPorEmailWorker;
        private StaticText lblUF;
        private EditText txtUF;
        private StaticText lblChaveAcesso;
        private EditText txtChaveAcesso;
        private StaticText lblValorTotalMin;
        private EditText txtValorTotalMin;
        private StaticText lblValorTotalMax;
        private EditText txtValorTotalMax;
        private StaticText staticText1;
        private ChooseButton cmdUf;
        private System.ComponentModel.BackgroundWorker consultarNfeApiWorker;
        private System.ComponentModel.BackgroundWorker sincronizarWebClientWorker;

        private void InitializeComponent() {
            this.spliContainer1 = new Nampula.UI.SpliContainer();
            this.grdNfe = new Nampula.UI.DataGrid();
            this.ViewNfe = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.maisAcoesButton = new Nampula.UI.Button();
            this.eventosButton = new Nampula.UI.Button();
            this.emailButton = new Nampula.UI.Button();
            this.disablingButton = new Nampula.UI.Button();
            this.danfeButton = new Nampula.UI.Button();
            this.chargeBackButton = new Nampula.UI.Button();
            this.retransmitButton = new Nampula.UI.Button();
            this.viewXmlButton = new Nampula.UI.Button();
            this.cancelButton = new Nampula.UI.Button();
            this.changeStatusButton = new Nampula.UI.Button();
            this.grdHist = new Nampula.UI.DataGrid();
            this.ViewHist = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmdOk = new Nampula.UI.Button();
            this.cmdList = new Nampula.UI.Button();
            this.cmdClearFilter = new Nampula.UI.Button();
            this.cmdClearList = new Nampula.UI.Button();
            this.lblCompany = new Nampula.UI.StaticText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.txtCardName = new Nampula.UI.EditTextButton();
            this.txtCardCode = new Nampula.UI.EditText();
            this.lblBusinessPartner = new Nampula.UI.StaticText();
            this.txtDateStart = new Nampula.UI.EditText();
            this.lblDate = new Nampula.UI.StaticText();
            this.lblDateEnd = new Nampula.UI.StaticText();
            this.txtDateEnd = new Nampula.UI.EditText();
            this.lblDocSerie = new Nampula.UI.StaticText();
            this.txtDocSerie = new Nampula.UI.EditText();
            this.lblBatch = new Nampula.UI.StaticText();
            this.txtBatch = new Nampula.UI.EditText();
            this.lblStatus = new Nampula.UI.StaticText();
            this.cboStatus = new Nampula.UI.ComboBox();
            this.sendCancelWorker = new System.ComponentModel.BackgroundWorker();
            this.sendBatchWorker = new System.ComponentModel.BackgroundWorker();
            this.sendDisablingWorker = new System.ComponentModel.BackgroundWorker();
            this.lblSerieStr = new Nampula.UI.StaticText();
            this.txtSerieStr = new Nampula.UI.EditText();
            this.exigeNfeImpressa = new Nampula.UI.CheckBox();
            this.sendXmlWorker = new System.ComponentModel.BackgroundWorker();
            this.sendEmailWorker = new System.ComponentModel.BackgroundWorker();
            this.printPdfWorker = new System.ComponentModel.BackgroundWorker();
            this.strRota = new Nampula.UI.StaticText();
            this.rotaEdit = new Nampula.UI.EditText();
            this.atualizarImprecaoWorker = new System.ComponentModel.BackgroundWorker();
            this.lblTitular = new Nampula.UI.StaticText();
            this.codTitularEdit = new Nampula.UI.EditText();
            this.nomeTitularEdit = new Nampula.UI.EditTextButton();
            this.enviarResumoPorEmailWorker = new System.ComponentModel.BackgroundWorker();
            this.lblUF = new Nampula.UI.StaticText();
            this.txtUF = new Nampula.UI.EditText();
            this.lblChaveAcesso = new Nampula.UI.StaticText();
            this.txtChaveAcesso = new Nampula.UI.EditText();
            this.lblValorTotalMin = new Nampula.UI.StaticText();
            this.txtValorTotalMin = new Nampula.UI.EditText();
            this.lblValorTotalMax = new Nampula.UI.StaticText();
            this.txtValorTotalMax = new Nampula.UI.EditText();
            this.staticText1 = new Nampula.UI.StaticText();
            this.cmdUf = new Nampula.UI.ChooseButton();
            this.consultarNfeApiWorker = new System.ComponentModel.BackgroundWorker();
            this.sincronizarWebClientWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).BeginInit();
            this.spliContainer1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).BeginInit();
            this.spliContainer1.Panel2.SuspendLayout();
            this.spliContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdNfe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewNfe)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdHist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewHist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocSerie.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerieStr.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rotaEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codTitularEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nomeTitularEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUF.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChaveAcesso.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValorTotalMin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValorTotalMax.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // spliContainer1
            // 
            this.spliContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer1.Horizontal = false;
            this.spliContainer1.Location = new System.Drawing.Point(12, 249);
            this.spliContainer1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.spliContainer1.Name = "spliContainer1";
            this.spliContainer1.Panel1.Controls.Add(this.grdNfe);
            this.spliContainer1.Panel1.Controls.Add(this.panel1);
            this.spliContainer1.Panel1.Text = "Panel1";
            this.spliContainer1.Panel2.Controls.Add(this.grdHist);
            this.spliContainer1.Panel2.Text = "Panel2";
            this.spliContainer1.Size = new System.Drawing.Size(947, 365);
            this.spliContainer1.SplitterPosition = 210;
            this.spliContainer1.TabIndex = 0;
            this.spliContainer1.Text = "spliContainer1";
            // 
            // grdNfe
            // 
            this.grdNfe.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdNfe.DontSavePosition = false;
            this.grdNfe.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grdNfe.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdNfe.Location = new System.Drawing.Point(0, 0);
            this.grdNfe.MainView = this.ViewNfe;
            this.grdNfe.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grdNfe.Name = "grdNfe";
            this.grdNfe.Size = new System.Drawing.Size(947, 171);
            this.grdNfe.TabIndex = 0;
            this.grdNfe.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ViewNfe});
            // 
            // ViewNfe
            // 
            this.ViewNfe.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewNfe.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.ViewNfe.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewNfe.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewNfe.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewNfe.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.ViewNfe.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewNfe.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewNfe.DetailHeight = 467;
            this.ViewNfe.GridControl = this.grdNfe;
            this.ViewNfe.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.ViewNfe.Name = "ViewNfe";
            this.ViewNfe.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.ViewNfe.OptionsSelection.MultiSelect = true;
            this.ViewNfe.OptionsView.ColumnAutoWidth = false;
            this.ViewNfe.OptionsView.ShowFooter = true;
            this.ViewNfe.OptionsView.ShowGroupPanel = false;
            this.ViewNfe.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.ViewNfeFocusedRowChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.maisAcoesButton);
            this.panel1.Controls.Add(this.eventosButton);
            this.panel1.Controls.Add(this.emailButton);
            this.panel1.Controls.Add(this.disablingButton);
            this.panel1.Controls.Add(this.danfeButton);
            this.panel1.Controls.Add(this.chargeBackButton);
            this.panel1.Controls.Add(this.retransmitButton);
            this.panel1.Controls.Add(this.viewXmlButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.changeStatusButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 171);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(947, 39);
            this.panel1.TabIndex = 2;
            // 
            // maisAcoesButton
            // 
            this.maisAcoesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.maisAcoesButton.Location = new System.Drawing.Point(850, 5);
            this.maisAcoesButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.maisAcoesButton.Name = "maisAcoesButton";
            this.maisAcoesButton.Size = new System.Drawing.Size(88, 28);
            this.maisAcoesButton.TabIndex = 32;
            this.maisAcoesButton.Text = "Mais Ações";
            this.maisAcoesButton.Click += new System.EventHandler(this.maisAcoesButton_Click);
            // 
            // eventosButton
            // 
            this.eventosButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.eventosButton.Location = new System.Drawing.Point(760, 5);
            this.eventosButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.eventosButton.Name = "eventosButton";
            this.eventosButton.Size = new System.Drawing.Size(88, 28);
            this.eventosButton.TabIndex = 30;
            this.eventosButton.Text = "Eventos";
            this.eventosButton.Click += new System.EventHandler(this.eventoButton_Click);
            // 
            // emailButton
            // 
            this.emailButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.emailButton.Location = new System.Drawing.Point(665, 5);
            this.emailButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.emailButton.Name = "emailButton";
            this.emailButton.Size = new System.Drawing.Size(88, 28);
            this.emailButton.TabIndex = 28;
            this.emailButton.Text = "E-Mail";
            this.emailButton.Click += new System.EventHandler(this.emailButton_Click);
            // 
            // disablingButton
            // 
            this.disablingButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.disablingButton.Location = new System.Drawing.Point(477, 5);
            this.disablingButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.disablingButton.Name = "disablingButton";
            this.disablingButton.Size = new System.Drawing.Size(88, 28);
            this.disablingButton.TabIndex = 27;
            this.disablingButton.Text = "Inutilizar";
            this.disablingButton.Click += new System.EventHandler(this.DisablingButtonClick);
            // 
            // danfeButton
            // 
            this.danfeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.danfeButton.Location = new System.Drawing.Point(5, 5);
            this.danfeButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.danfeButton.Name = "danfeButton";
            this.danfeButton.Size = new System.Drawing.Size(88, 28);
            this.danfeButton.TabIndex = 26;
            this.danfeButton.Text = "Danfe";
            this.danfeButton.Click += new System.EventHandler(this.DanfeButtonClick);
            // 
            // chargeBackButton
            // 
            this.chargeBackButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chargeBackButton.Location = new System.Drawing.Point(383, 5);
            this.chargeBackButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chargeBackButton.Name = "chargeBackButton";
            this.chargeBackButton.Size = new System.Drawing.Size(88, 28);
            this.chargeBackButton.TabIndex = 25;
            this.chargeBackButton.Text = "Estornar";
            this.chargeBackButton.Click += new System.EventHandler(this.ChargeBackButtonClick);
            // 
            // retransmitButton
            // 
            this.retransmitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.retransmitButton.Location = new System.Drawing.Point(194, 5);
            this.retransmitButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.retransmitButton.Name = "retransmitButton";
            this.retransmitButton.Size = new System.Drawing.Size(88, 28);
            this.retransmitButton.TabIndex = 24;
            this.retransmitButton.Text = "(Re)transmitir";
            this.retransmitButton.Click += new System.EventHandler(this.RetransmitButtonClick);
            // 
            // viewXmlButton
            // 
            this.viewXmlButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.viewXmlButton.Location = new System.Drawing.Point(570, 5);
            this.viewXmlButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.viewXmlButton.Name = "viewXmlButton";
            this.viewXmlButton.Size = new System.Drawing.Size(88, 28);
            this.viewXmlButton.TabIndex = 23;
            this.viewXmlButton.Text = "Visualizar Xml";
            this.viewXmlButton.Click += new System.EventHandler(this.ViewXmlButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.Location = new System.Drawing.Point(288, 5);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(88, 28);
            this.cancelButton.TabIndex = 23;
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // changeStatusButton
            // 
            this.changeStatusButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.changeStatusButton.Location = new System.Drawing.Point(99, 5);
            this.changeStatusButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.changeStatusButton.Name = "changeStatusButton";
            this.changeStatusButton.Size = new System.Drawing.Size(88, 28);
            this.changeStatusButton.TabIndex = 22;
            this.changeStatusButton.Text = "Status";
            this.changeStatusButton.Click += new System.EventHandler(this.ChangeStatusButtonClick);
            // 
            // grdHist
            // 
            this.grdHist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdHist.DontSavePosition = false;
            this.grdHist.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grdHist.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdHist.Location = new System.Drawing.Point(0, 0);
            this.grdHist.MainView = this.ViewHist;
            this.grdHist.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grdHist.Name = "grdHist";
            this.grdHist.Size = new System.Drawing.Size(947, 148);
            this.grdHist.TabIndex = 1;
            this.grdHist.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ViewHist});
            // 
            // ViewHist
            // 
            this.ViewHist.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            this.ViewHist.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.ViewHist.DetailHeight = 467;
            this.ViewHist.GridControl = this.grdHist;
            this.ViewHist.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.ViewHist.Name = "ViewHist";
            this.ViewHist.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.ViewHist.OptionsView.AutoCalcPreviewLineCount = true;
            this.ViewHist.OptionsView.ColumnAutoWidth = false;
            this.ViewHist.OptionsView.ShowGroupPanel = false;
            this.ViewHist.OptionsView.ShowPreview = true;
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(12, 627);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(88, 31);
            this.cmdOk.TabIndex = 1;
            this.cmdOk.Text = "Fechar";
            this.cmdOk.Click += new System.EventHandler(this.CmdOkClick);
            // 
            // cmdList
            // 
            this.cmdList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdList.Location = new System.Drawing.Point(862, 11);
            this.cmdList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmdList.Name = "cmdList";
            this.cmdList.Size = new System.Drawing.Size(97, 31);
            this.cmdList.TabIndex = 2;
            this.cmdList.Text = "Listar";
            this.cmdList.Click += new System.EventHandler(this.CmdListClick);
            // 
            // cmdClearFilter
            // 
            this.cmdClearFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClearFilter.Location = new System.Drawing.Point(862, 45);
            this.cmdClearFilter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmdClearFilter.Name = "cmdClearFilter";
            this.cmdClearFilter.Size = new System.Drawing.Size(97, 31);
            this.cmdClearFilter.TabIndex = 3;
            this.cmdClearFilter.Text = "Limpar Filtros";
            this.cmdClearFilter.Click += new System.EventHandler(this.CmdClearFilterClick);
            // 
            // cmdClearList
            // 
            this.cmdClearList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClearList.Location = new System.Drawing.Point(862, 81);
            this.cmdClearList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmdClearList.Name = "cmdClearList";
            this.cmdClearList.Size = new System.Drawing.Size(97, 31);
            this.cmdClearList.TabIndex = 4;
            this.cmdClearList.Text = "Limpar Lista";
            this.cmdClearList.Click += new System.EventHandler(this.CmdClearListClick);
            // 
            // lblCompany
            // 
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(12, 9);
            this.lblCompany.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(116, 17);
            this.lblCompany.TabIndex = 5;
            this.lblCompany.Text = "Empresa";
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.Location = new System.Drawing.Point(128, 9);
            this.txtCompanyId.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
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
            this.txtCompanyId.Size = new System.Drawing.Size(117, 17);
            this.txtCompanyId.TabIndex = 1;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(305, 9);
            this.txtCompanyName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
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
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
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
            this.txtCompanyName.Size = new System.Drawing.Size(292, 17);
            this.txtCompanyName.TabIndex = 2;
            // 
            // txtCardName
            // 
            this.txtCardName.DataSourceInformation = null;
            this.txtCardName.Location = new System.Drawing.Point(304, 37);
            this.txtCardName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtCardName.Name = "txtCardName";
            this.txtCardName.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCardName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardName.Properties.Appearance.Options.UseBackColor = true;
            this.txtCardName.Properties.Appearance.Options.UseFont = true;
            this.txtCardName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCardName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AutoHeight = false;
            this.txtCardName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtCardName.Properties.DisplayFormat.FormatString = "f0";
            this.txtCardName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardName.Properties.EditFormat.FormatString = "f0";
            this.txtCardName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardName.Size = new System.Drawing.Size(292, 17);
            this.txtCardName.TabIndex = 4;
            // 
            // txtCardCode
            // 
            this.txtCardCode.DataSourceInformation = null;
            this.txtCardCode.Location = new System.Drawing.Point(128, 37);
            this.txtCardCode.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtCardCode.Name = "txtCardCode";
            this.txtCardCode.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtCardCode.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardCode.Properties.Appearance.Options.UseBackColor = true;
            this.txtCardCode.Properties.Appearance.Options.UseFont = true;
            this.txtCardCode.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardCode.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardCode.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCardCode.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCardCode.Properties.AutoHeight = false;
            this.txtCardCode.Properties.DisplayFormat.FormatString = "f0";
            this.txtCardCode.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Properties.EditFormat.FormatString = "f0";
            this.txtCardCode.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Size = new System.Drawing.Size(117, 17);
            this.txtCardCode.TabIndex = 3;
            // 
            // lblBusinessPartner
            // 
            this.lblBusinessPartner.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBusinessPartner.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblBusinessPartner.LinkedTo = this.txtCardCode;
            this.lblBusinessPartner.Location = new System.Drawing.Point(12, 37);
            this.lblBusinessPartner.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBusinessPartner.Name = "lblBusinessPartner";
            this.lblBusinessPartner.Size = new System.Drawing.Size(116, 17);
            this.lblBusinessPartner.TabIndex = 8;
            this.lblBusinessPartner.Text = "Cliente";
            // 
            // txtDateStart
            // 
            this.txtDateStart.DataSourceInformation = null;
            this.txtDateStart.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.txtDateStart.Location = new System.Drawing.Point(128, 68);
            this.txtDateStart.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtDateStart.Name = "txtDateStart";
            this.txtDateStart.Properties.AllowMouseWheel = false;
            this.txtDateStart.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateStart.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDateStart.Properties.Appearance.Options.UseBackColor = true;
            this.txtDateStart.Properties.Appearance.Options.UseFont = true;
            this.txtDateStart.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDateStart.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDateStart.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDateStart.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDateStart.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDateStart.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtDateStart.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDateStart.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDateStart.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDateStart.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDateStart.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDateStart.Properties.AutoHeight = false;
            this.txtDateStart.Properties.DisplayFormat.FormatString = "d";
            this.txtDateStart.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDateStart.Properties.EditFormat.FormatString = "d";
            this.txtDateStart.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDateStart.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.txtDateStart.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.txtDateStart.Properties.Mask.ShowPlaceHolders = false;
            this.txtDateStart.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDateStart.Size = new System.Drawing.Size(117, 17);
            this.txtDateStart.TabIndex = 5;
            // 
            // lblDate
            // 
            this.lblDate.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDate.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDate.LinkedTo = this.txtDateStart;
            this.lblDate.Location = new System.Drawing.Point(12, 68);
            this.lblDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(116, 17);
            this.lblDate.TabIndex = 12;
            this.lblDate.Text = "Data de Inicio";
            // 
            // lblDateEnd
            // 
            this.lblDateEnd.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateEnd.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDateEnd.LinkedTo = this.txtDateEnd;
            this.lblDateEnd.Location = new System.Drawing.Point(387, 68);
            this.lblDateEnd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDateEnd.Name = "lblDateEnd";
            this.lblDateEnd.Size = new System.Drawing.Size(92, 17);
            this.lblDateEnd.TabIndex = 14;
            this.lblDateEnd.Text = "Data de Término";
            // 
            // txtDateEnd
            // 
            this.txtDateEnd.DataSourceInformation = null;
            this.txtDateEnd.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.txtDateEnd.Location = new System.Drawing.Point(479, 68);
            this.txtDateEnd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtDateEnd.Name = "txtDateEnd";
            this.txtDateEnd.Properties.AllowMouseWheel = false;
            this.txtDateEnd.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateEnd.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDateEnd.Properties.Appearance.Options.UseBackColor = true;
            this.txtDateEnd.Properties.Appearance.Options.UseFont = true;
            this.txtDateEnd.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDateEnd.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDateEnd.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDateEnd.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDateEnd.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDateEnd.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtDateEnd.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDateEnd.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDateEnd.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDateEnd.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDateEnd.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDateEnd.Properties.AutoHeight = false;
            this.txtDateEnd.Properties.DisplayFormat.FormatString = "d";
            this.txtDateEnd.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDateEnd.Properties.EditFormat.FormatString = "d";
            this.txtDateEnd.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDateEnd.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.txtDateEnd.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.txtDateEnd.Properties.Mask.ShowPlaceHolders = false;
            this.txtDateEnd.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDateEnd.Size = new System.Drawing.Size(117, 17);
            this.txtDateEnd.TabIndex = 6;
            // 
            // lblDocSerie
            // 
            this.lblDocSerie.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDocSerie.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDocSerie.LinkedTo = this.txtDocSerie;
            this.lblDocSerie.Location = new System.Drawing.Point(12, 128);
            this.lblDocSerie.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDocSerie.Name = "lblDocSerie";
            this.lblDocSerie.Size = new System.Drawing.Size(116, 17);
            this.lblDocSerie.TabIndex = 16;
            this.lblDocSerie.Text = "Documento";
            // 
            // txtDocSerie
            // 
            this.txtDocSerie.DataSourceInformation = null;
            this.txtDocSerie.Location = new System.Drawing.Point(128, 128);
            this.txtDocSerie.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtDocSerie.Name = "txtDocSerie";
            this.txtDocSerie.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtDocSerie.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDocSerie.Properties.Appearance.Options.UseBackColor = true;
            this.txtDocSerie.Properties.Appearance.Options.UseFont = true;
            this.txtDocSerie.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDocSerie.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDocSerie.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDocSerie.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDocSerie.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDocSerie.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtDocSerie.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDocSerie.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDocSerie.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDocSerie.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDocSerie.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDocSerie.Properties.AutoHeight = false;
            this.txtDocSerie.Properties.DisplayFormat.FormatString = "f0";
            this.txtDocSerie.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDocSerie.Properties.EditFormat.FormatString = "f0";
            this.txtDocSerie.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDocSerie.Size = new System.Drawing.Size(117, 17);
            this.txtDocSerie.TabIndex = 9;
            // 
            // lblBatch
            // 
            this.lblBatch.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBatch.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblBatch.LinkedTo = this.txtBatch;
            this.lblBatch.Location = new System.Drawing.Point(387, 128);
            this.lblBatch.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBatch.Name = "lblBatch";
            this.lblBatch.Size = new System.Drawing.Size(92, 17);
            this.lblBatch.TabIndex = 18;
            this.lblBatch.Text = "Lote";
            // 
            // txtBatch
            // 
            this.txtBatch.DataSourceInformation = null;
            this.txtBatch.Location = new System.Drawing.Point(479, 128);
            this.txtBatch.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtBatch.Name = "txtBatch";
            this.txtBatch.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtBatch.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtBatch.Properties.Appearance.Options.UseBackColor = true;
            this.txtBatch.Properties.Appearance.Options.UseFont = true;
            this.txtBatch.Properties.Appearance.Options.UseTextOptions = true;
            this.txtBatch.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatch.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtBatch.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtBatch.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtBatch.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtBatch.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtBatch.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtBatch.Properties.AutoHeight = false;
            this.txtBatch.Properties.DisplayFormat.FormatString = "f0";
            this.txtBatch.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatch.Properties.EditFormat.FormatString = "f0";
            this.txtBatch.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatch.Size = new System.Drawing.Size(117, 17);
            this.txtBatch.TabIndex = 11;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblStatus.LinkedTo = this.cboStatus;
            this.lblStatus.Location = new System.Drawing.Point(12, 219);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(116, 23);
            this.lblStatus.TabIndex = 20;
            this.lblStatus.Text = "Status";
            // 
            // cboStatus
            // 
            this.cboStatus.DataSourceInformation = null;
            this.cboStatus.Location = new System.Drawing.Point(128, 219);
            this.cboStatus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboStatus.Properties.Appearance.Options.UseFont = true;
            this.cboStatus.Properties.AutoHeight = false;
            this.cboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboStatus.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboStatus.Size = new System.Drawing.Size(467, 23);
            this.cboStatus.TabIndex = 15;
            this.cboStatus.ValueAlign = Nampula.UI.eValueAlign.Left;
            // 
            // sendCancelWorker
            // 
            this.sendCancelWorker.WorkerReportsProgress = true;
            this.sendCancelWorker.WorkerSupportsCancellation = true;
            this.sendCancelWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sandCancelWorker_DoWork);
            this.sendCancelWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sandCancelWorker_RunWorkerCompleted);
            // 
            // sendBatchWorker
            // 
            this.sendBatchWorker.WorkerReportsProgress = true;
            this.sendBatchWorker.WorkerSupportsCancellation = true;
            this.sendBatchWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sendBatchWorker_DoWork);
            this.sendBatchWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sendBatchWorker_RunWorkerCompleted);
            // 
            // sendDisablingWorker
            // 
            this.sendDisablingWorker.WorkerReportsProgress = true;
            this.sendDisablingWorker.WorkerSupportsCancellation = true;
            this.sendDisablingWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sendDisablingWorker_DoWork);
            this.sendDisablingWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sendDisablingWorker_RunWorkerCompleted);
            // 
            // lblSerieStr
            // 
            this.lblSerieStr.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSerieStr.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblSerieStr.LinkedTo = this.txtSerieStr;
            this.lblSerieStr.Location = new System.Drawing.Point(260, 128);
            this.lblSerieStr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSerieStr.Name = "lblSerieStr";
            this.lblSerieStr.Size = new System.Drawing.Size(44, 17);
            this.lblSerieStr.TabIndex = 23;
            this.lblSerieStr.Text = "Serie";
            // 
            // txtSerieStr
            // 
            this.txtSerieStr.DataSourceInformation = null;
            this.txtSerieStr.Location = new System.Drawing.Point(304, 128);
            this.txtSerieStr.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtSerieStr.Name = "txtSerieStr";
            this.txtSerieStr.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtSerieStr.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtSerieStr.Properties.Appearance.Options.UseBackColor = true;
            this.txtSerieStr.Properties.Appearance.Options.UseFont = true;
            this.txtSerieStr.Properties.Appearance.Options.UseTextOptions = true;
            this.txtSerieStr.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerieStr.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerieStr.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtSerieStr.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtSerieStr.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtSerieStr.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtSerieStr.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtSerieStr.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerieStr.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtSerieStr.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtSerieStr.Properties.AutoHeight = false;
            this.txtSerieStr.Properties.DisplayFormat.FormatString = "f0";
            this.txtSerieStr.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerieStr.Properties.EditFormat.FormatString = "f0";
            this.txtSerieStr.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerieStr.Size = new System.Drawing.Size(76, 17);
            this.txtSerieStr.TabIndex = 10;
            // 
            // exigeNfeImpressa
            // 
            this.exigeNfeImpressa.AutoSize = true;
            this.exigeNfeImpressa.DataSourceInformation = null;
            this.exigeNfeImpressa.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.exigeNfeImpressa.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.exigeNfeImpressa.Location = new System.Drawing.Point(616, 9);
            this.exigeNfeImpressa.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.exigeNfeImpressa.Name = "exigeNfeImpressa";
            this.exigeNfeImpressa.Size = new System.Drawing.Size(118, 17);
            this.exigeNfeImpressa.TabIndex = 87;
            this.exigeNfeImpressa.Text = "Exige NF Impressa";
            this.exigeNfeImpressa.UseVisualStyleBackColor = true;
            // 
            // sendXmlWorker
            // 
            this.sendXmlWorker.WorkerReportsProgress = true;
            this.sendXmlWorker.WorkerSupportsCancellation = true;
            this.sendXmlWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sendXmlWorker_DoWork);
            this.sendXmlWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sendXmlWorker_RunWorkerCompleted);
            // 
            // sendEmailWorker
            // 
            this.sendEmailWorker.WorkerReportsProgress = true;
            this.sendEmailWorker.WorkerSupportsCancellation = true;
            this.sendEmailWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sendEmailWorker_DoWork);
            this.sendEmailWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sendEmailWorker_RunWorkerCompleted);
            // 
            // printPdfWorker
            // 
            this.printPdfWorker.WorkerReportsProgress = true;
            this.printPdfWorker.WorkerSupportsCancellation = true;
            this.printPdfWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.printPdfWorker_DoWork);
            this.printPdfWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.printPdfWorker_RunWorkerCompleted);
            // 
            // strRota
            // 
            this.strRota.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.strRota.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.strRota.LinkedTo = this.rotaEdit;
            this.strRota.Location = new System.Drawing.Point(579, 159);
            this.strRota.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.strRota.Name = "strRota";
            this.strRota.Size = new System.Drawing.Size(0, 23);
            this.strRota.TabIndex = 89;
            this.strRota.Text = "N° Rota";
            // 
            // rotaEdit
            // 
            this.rotaEdit.DataSourceInformation = null;
            this.rotaEdit.Location = new System.Drawing.Point(479, 189);
            this.rotaEdit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rotaEdit.Name = "rotaEdit";
            this.rotaEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.rotaEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.rotaEdit.Properties.Appearance.Options.UseBackColor = true;
            this.rotaEdit.Properties.Appearance.Options.UseFont = true;
            this.rotaEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.rotaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.rotaEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.rotaEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.rotaEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.rotaEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.rotaEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.rotaEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.rotaEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.rotaEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.rotaEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.rotaEdit.Properties.AutoHeight = false;
            this.rotaEdit.Properties.DisplayFormat.FormatString = "f0";
            this.rotaEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.rotaEdit.Properties.EditFormat.FormatString = "f0";
            this.rotaEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.rotaEdit.Size = new System.Drawing.Size(117, 17);
            this.rotaEdit.TabIndex = 15;
            // 
            // atualizarImprecaoWorker
            // 
            this.atualizarImprecaoWorker.WorkerReportsProgress = true;
            this.atualizarImprecaoWorker.WorkerSupportsCancellation = true;
            this.atualizarImprecaoWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.atualizarImprecaoWorker_DoWork);
            this.atualizarImprecaoWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.atualizarImprecaoWorker_RunWorkerCompleted);
            // 
            // lblTitular
            // 
            this.lblTitular.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitular.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblTitular.LinkedTo = this.codTitularEdit;
            this.lblTitular.Location = new System.Drawing.Point(12, 189);
            this.lblTitular.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTitular.Name = "lblTitular";
            this.lblTitular.Size = new System.Drawing.Size(116, 17);
            this.lblTitular.TabIndex = 5;
            this.lblTitular.Text = "Titular";
            // 
            // codTitularEdit
            // 
            this.codTitularEdit.DataSourceInformation = null;
            this.codTitularEdit.Location = new System.Drawing.Point(128, 189);
            this.codTitularEdit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.codTitularEdit.Name = "codTitularEdit";
            this.codTitularEdit.Properties.AllowMouseWheel = false;
            this.codTitularEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.codTitularEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.codTitularEdit.Properties.Appearance.Options.UseBackColor = true;
            this.codTitularEdit.Properties.Appearance.Options.UseFont = true;
            this.codTitularEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.codTitularEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codTitularEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codTitularEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.codTitularEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.codTitularEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.codTitularEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.codTitularEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.codTitularEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codTitularEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.codTitularEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.codTitularEdit.Properties.AutoHeight = false;
            this.codTitularEdit.Properties.DisplayFormat.FormatString = "d";
            this.codTitularEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.codTitularEdit.Properties.EditFormat.FormatString = "d";
            this.codTitularEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.codTitularEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.codTitularEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            this.codTitularEdit.Properties.Mask.ShowPlaceHolders = false;
            this.codTitularEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.codTitularEdit.Size = new System.Drawing.Size(117, 17);
            this.codTitularEdit.TabIndex = 11;
            // 
            // nomeTitularEdit
            // 
            this.nomeTitularEdit.DataSourceInformation = null;
            this.nomeTitularEdit.Location = new System.Drawing.Point(139, 189);
            this.nomeTitularEdit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.nomeTitularEdit.Name = "nomeTitularEdit";
            this.nomeTitularEdit.Properties.AllowFocused = false;
            this.nomeTitularEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.nomeTitularEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.nomeTitularEdit.Properties.Appearance.Options.UseBackColor = true;
            this.nomeTitularEdit.Properties.Appearance.Options.UseFont = true;
            this.nomeTitularEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.nomeTitularEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.nomeTitularEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.nomeTitularEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.nomeTitularEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.nomeTitularEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.nomeTitularEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.nomeTitularEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.nomeTitularEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.nomeTitularEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.nomeTitularEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.nomeTitularEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.nomeTitularEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.nomeTitularEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.nomeTitularEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.nomeTitularEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.nomeTitularEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.nomeTitularEdit.Properties.AutoHeight = false;
            this.nomeTitularEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.nomeTitularEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.nomeTitularEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.nomeTitularEdit.Size = new System.Drawing.Size(117, 17);
            this.nomeTitularEdit.TabIndex = 13;
            // 
            // enviarResumoPorEmailWorker
            // 
            this.enviarResumoPorEmailWorker.WorkerReportsProgress = true;
            this.enviarResumoPorEmailWorker.WorkerSupportsCancellation = true;
            this.enviarResumoPorEmailWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.enviarResumoPorEmailWorker_DoWork);
            this.enviarResumoPorEmailWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.enviarResumoPorEmailWorker_RunWorkerCompleted);
            // 
            // lblUF
            // 
            this.lblUF.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUF.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblUF.LinkedTo = this.txtUF;
            this.lblUF.Location = new System.Drawing.Point(263, 189);
            this.lblUF.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUF.Name = "lblUF";
            this.lblUF.Size = new System.Drawing.Size(44, 17);
            this.lblUF.TabIndex = 20;
            this.lblUF.Text = "UF";
            // 
            // txtUF
            // 
            this.txtUF.DataSourceInformation = null;
            this.txtUF.Location = new System.Drawing.Point(307, 189);
            this.txtUF.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtUF.Name = "txtUF";
            this.txtUF.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtUF.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtUF.Properties.Appearance.Options.UseBackColor = true;
            this.txtUF.Properties.Appearance.Options.UseFont = true;
            this.txtUF.Properties.Appearance.Options.UseTextOptions = true;
            this.txtUF.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtUF.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtUF.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtUF.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtUF.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtUF.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtUF.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtUF.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtUF.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtUF.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtUF.Properties.AutoHeight = false;
            this.txtUF.Properties.DisplayFormat.FormatString = "f0";
            this.txtUF.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtUF.Properties.EditFormat.FormatString = "f0";
            this.txtUF.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtUF.Size = new System.Drawing.Size(70, 17);
            this.txtUF.TabIndex = 14;
            // 
            // lblChaveAcesso
            // 
            this.lblChaveAcesso.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblChaveAcesso.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblChaveAcesso.LinkedTo = this.txtChaveAcesso;
            this.lblChaveAcesso.Location = new System.Drawing.Point(12, 159);
            this.lblChaveAcesso.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblChaveAcesso.Name = "lblChaveAcesso";
            this.lblChaveAcesso.Size = new System.Drawing.Size(116, 17);
            this.lblChaveAcesso.TabIndex = 20;
            this.lblChaveAcesso.Text = "Chave Acesso";
            // 
            // txtChaveAcesso
            // 
            this.txtChaveAcesso.DataSourceInformation = null;
            this.txtChaveAcesso.Location = new System.Drawing.Point(128, 159);
            this.txtChaveAcesso.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtChaveAcesso.Name = "txtChaveAcesso";
            this.txtChaveAcesso.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtChaveAcesso.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtChaveAcesso.Properties.Appearance.Options.UseBackColor = true;
            this.txtChaveAcesso.Properties.Appearance.Options.UseFont = true;
            this.txtChaveAcesso.Properties.Appearance.Options.UseTextOptions = true;
            this.txtChaveAcesso.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtChaveAcesso.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtChaveAcesso.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtChaveAcesso.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtChaveAcesso.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtChaveAcesso.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtChaveAcesso.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtChaveAcesso.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtChaveAcesso.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtChaveAcesso.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtChaveAcesso.Properties.AutoHeight = false;
            this.txtChaveAcesso.Properties.DisplayFormat.FormatString = "f0";
            this.txtChaveAcesso.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtChaveAcesso.Properties.EditFormat.FormatString = "f0";
            this.txtChaveAcesso.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtChaveAcesso.Size = new System.Drawing.Size(467, 17);
            this.txtChaveAcesso.TabIndex = 12;
            // 
            // lblValorTotalMin
            // 
            this.lblValorTotalMin.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblValorTotalMin.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblValorTotalMin.LinkedTo = this.txtValorTotalMin;
            this.lblValorTotalMin.Location = new System.Drawing.Point(12, 99);
            this.lblValorTotalMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblValorTotalMin.Name = "lblValorTotalMin";
            this.lblValorTotalMin.Size = new System.Drawing.Size(116, 17);
            this.lblValorTotalMin.TabIndex = 20;
            this.lblValorTotalMin.Text = "Valor de";
            // 
            // txtValorTotalMin
            // 
            this.txtValorTotalMin.DataSourceInformation = null;
            this.txtValorTotalMin.DataType = Nampula.UI.BoDataType.dt_SUM;
            this.txtValorTotalMin.Location = new System.Drawing.Point(128, 99);
            this.txtValorTotalMin.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtValorTotalMin.Name = "txtValorTotalMin";
            this.txtValorTotalMin.Properties.AllowMouseWheel = false;
            this.txtValorTotalMin.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtValorTotalMin.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtValorTotalMin.Properties.Appearance.Options.UseBackColor = true;
            this.txtValorTotalMin.Properties.Appearance.Options.UseFont = true;
            this.txtValorTotalMin.Properties.Appearance.Options.UseTextOptions = true;
            this.txtValorTotalMin.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtValorTotalMin.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtValorTotalMin.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtValorTotalMin.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtValorTotalMin.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtValorTotalMin.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtValorTotalMin.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtValorTotalMin.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtValorTotalMin.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtValorTotalMin.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtValorTotalMin.Properties.AutoHeight = false;
            this.txtValorTotalMin.Properties.DisplayFormat.FormatString = "n2";
            this.txtValorTotalMin.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtValorTotalMin.Properties.EditFormat.FormatString = "n2";
            this.txtValorTotalMin.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtValorTotalMin.Properties.Mask.EditMask = "n2";
            this.txtValorTotalMin.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtValorTotalMin.Size = new System.Drawing.Size(117, 17);
            this.txtValorTotalMin.TabIndex = 7;
            // 
            // lblValorTotalMax
            // 
            this.lblValorTotalMax.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblValorTotalMax.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblValorTotalMax.LinkedTo = this.txtValorTotalMax;
            this.lblValorTotalMax.Location = new System.Drawing.Point(390, 99);
            this.lblValorTotalMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblValorTotalMax.Name = "lblValorTotalMax";
            this.lblValorTotalMax.Size = new System.Drawing.Size(89, 17);
            this.lblValorTotalMax.TabIndex = 20;
            this.lblValorTotalMax.Text = "Até";
            // 
            // txtValorTotalMax
            // 
            this.txtValorTotalMax.DataSourceInformation = null;
            this.txtValorTotalMax.DataType = Nampula.UI.BoDataType.dt_SUM;
            this.txtValorTotalMax.Location = new System.Drawing.Point(479, 99);
            this.txtValorTotalMax.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtValorTotalMax.Name = "txtValorTotalMax";
            this.txtValorTotalMax.Properties.AllowMouseWheel = false;
            this.txtValorTotalMax.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtValorTotalMax.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtValorTotalMax.Properties.Appearance.Options.UseBackColor = true;
            this.txtValorTotalMax.Properties.Appearance.Options.UseFont = true;
            this.txtValorTotalMax.Properties.Appearance.Options.UseTextOptions = true;
            this.txtValorTotalMax.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtValorTotalMax.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtValorTotalMax.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtValorTotalMax.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtValorTotalMax.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtValorTotalMax.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtValorTotalMax.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtValorTotalMax.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtValorTotalMax.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtValorTotalMax.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtValorTotalMax.Properties.AutoHeight = false;
            this.txtValorTotalMax.Properties.DisplayFormat.FormatString = "n2";
            this.txtValorTotalMax.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtValorTotalMax.Properties.EditFormat.FormatString = "n2";
            this.txtValorTotalMax.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtValorTotalMax.Properties.Mask.EditMask = "n2";
            this.txtValorTotalMax.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtValorTotalMax.Size = new System.Drawing.Size(117, 17);
            this.txtValorTotalMax.TabIndex = 8;
            // 
            // staticText1
            // 
            this.staticText1.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText1.LinkedTo = this.rotaEdit;
            this.staticText1.Location = new System.Drawing.Point(408, 189);
            this.staticText1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(71, 17);
            this.staticText1.TabIndex = 90;
            this.staticText1.Text = "Rota";
            // 
            // cmdUf
            // 
            this.cmdUf.Location = new System.Drawing.Point(387, 192);
            this.cmdUf.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmdUf.Name = "cmdUf";
            this.cmdUf.Size = new System.Drawing.Size(19, 20);
            this.cmdUf.TabIndex = 91;
            this.cmdUf.Text = "chooseButton1";
            this.cmdUf.Click += new System.EventHandler(this.cmdUf_Click);
            // 
            // consultarNfeApiWorker
            // 
            this.consultarNfeApiWorker.WorkerReportsProgress = true;
            this.consultarNfeApiWorker.WorkerSupportsCancellation = true;
            this.consultarNfeApiWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.consultarNfeApiWorker_DoWork);
            this.consultarNfeApiWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.consultarNfeApiWorker_RunWorkerCompleted);
            // 
            // sincronizarWebClientWorker
            // 
            this.sincronizarWebClientWorker.WorkerReportsProgress = true;
            this.sincronizarWebClientWorker.WorkerSupportsCancellation = true;
            this.sincronizarWebClientWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.sincronizarWebClientWorker_DoWork);
            this.sincronizarWebClientWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.sincronizarWebClientWorker_RunWorkerCompleted);
            // 
            // FollowUpForm
            // 
            this.AcceptButton = this.cmdList;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(968, 661);
            this.Controls.Add(this.cmdUf);
            this.Controls.Add(this.staticText1);
            this.Controls.Add(this.nomeTitularEdit);
            this.Controls.Add(this.strRota);
            this.Controls.Add(this.rotaEdit);
            this.Controls.Add(this.exigeNfeImpressa);
            this.Controls.Add(this.lblSerieStr);
            this.Controls.Add(this.txtSerieStr);
            this.Controls.Add(this.cboStatus);
            this.Controls.Add(this.lblUF);
            this.Controls.Add(this.lblValorTotalMax);
            this.Controls.Add(this.lblValorTotalMin);
            this.Controls.Add(this.lblChaveAcesso);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblBatch);
            this.Controls.Add(this.txtBatch);
            this.Controls.Add(this.lblDocSerie);
            this.Controls.Add(this.txtValorTotalMax);
            this.Controls.Add(this.txtValorTotalMin);
            this.Controls.Add(this.txtChaveAcesso);
            this.Controls.Add(this.txtUF);
            this.Controls.Add(this.txtDocSerie);
            this.Controls.Add(this.lblDateEnd);
            this.Controls.Add(this.txtDateEnd);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.codTitularEdit);
            this.Controls.Add(this.txtDateStart);
            this.Controls.Add(this.txtCardName);
            this.Controls.Add(this.txtCardCode);
            this.Controls.Add(this.lblBusinessPartner);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.lblTitular);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.cmdClearList);
            this.Controls.Add(this.cmdClearFilter);
            this.Controls.Add(this.cmdList);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.spliContainer1);
            this.IconOptions.ShowIcon = false;
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "FollowUpForm";
            this.Text = "Nota Fiscal Eletrônica - FollowUp";
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).EndInit();
            this.spliContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).EndInit();
            this.spliContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).EndInit();
            this.spliContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdNfe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewNfe)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdHist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewHist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocSerie.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerieStr.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rotaEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codTitularEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nomeTitularEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUF.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChaveAcesso.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValorTotalMin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValorTotalMax.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
