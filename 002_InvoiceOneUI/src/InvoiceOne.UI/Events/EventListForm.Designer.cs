namespace InvoiceOne.UI.Events
{
    public partial class EventListForm : Nampula.UI.Form
    {

        #region Form Initialize Methods

        private void InitializeComponent()
        {

            this.EventTabControl = new Nampula.UI.TabControl();
            this.LetterCorrectionTab = new DevExpress.XtraTab.XtraTabPage();
            this.spliContainer1 = new Nampula.UI.SpliContainer();
            this.btnDacce = new Nampula.UI.Button();
            this.retransmitButton = new Nampula.UI.Button();
            this.viewXmlButton = new Nampula.UI.Button();
            this.EventCCeGrid = new Nampula.UI.DataGrid();
            this.EventCCeView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EventCCehistGrid = new Nampula.UI.DataGrid();
            this.EventCCehistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnClose = new Nampula.UI.Button();
            this.EditCceBtn = new Nampula.UI.Button();
            this.changeStatusButton = new Nampula.UI.Button();
            this.novoCceBtn = new Nampula.UI.Button();
            this.ExtensionIcmsEventTabPage = new DevExpress.XtraTab.XtraTabPage();
            this.btnStatusIcms = new Nampula.UI.Button();
            this.NovoSuspIcmsBtn = new Nampula.UI.Button();
            this.spliContainer2 = new Nampula.UI.SpliContainer();
            this.eventIcmsGrid = new Nampula.UI.DataGrid();
            this.eventIcmsView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.painel2 = new System.Windows.Forms.Panel();
            this.ViewXmlSuspIcmsBtn = new Nampula.UI.Button();
            this.TransmitirSuspIcmsBtn = new Nampula.UI.Button();
            this.ConsultarSuspIcmsBtn = new Nampula.UI.Button();
            this.CancelarSuspIcmsBtn = new Nampula.UI.Button();
            this.btnStatus = new Nampula.UI.Button();
            this.spliContainer3 = new Nampula.UI.SpliContainer();
            this.eventHistIcmsGrid = new Nampula.UI.DataGrid();
            this.eventHistIcmsView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.itensGrid = new Nampula.UI.DataGrid();
            this.itemHistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.staticText4 = new Nampula.UI.StaticText();
            this.button1 = new Nampula.UI.Button();
            this.EditSuspIcmsBtn = new Nampula.UI.Button();
            this.actorInterestedIcmsEventTab = new DevExpress.XtraTab.XtraTabPage();
            this.NovoAtorBtn = new Nampula.UI.Button();
            this.EditarAtorBtn = new Nampula.UI.Button();
            this.StatusAtorBtn = new Nampula.UI.Button();
            this.spliContainer4 = new Nampula.UI.SpliContainer();
            this.TransmitirAtorBtn = new Nampula.UI.Button();
            this.ViewXmlAtorBtn = new Nampula.UI.Button();
            this.EventAtorGrid = new Nampula.UI.DataGrid();
            this.EventAtorView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EventAtorHistGrid = new Nampula.UI.DataGrid();
            this.EventAtorHistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.DeliveryFailureEventTab = new DevExpress.XtraTab.XtraTabPage();
            this.NewFailureDeliveryBtn = new Nampula.UI.Button();
            this.EditFailureDeliveryBtn = new Nampula.UI.Button();
            this.StatusFailureDeliveryBtn = new Nampula.UI.Button();
            this.spliContainer5 = new Nampula.UI.SpliContainer();
            this.CancelDeliveryFailrueBtn = new Nampula.UI.Button();
            this.TransmitirDeliveryFailrueBtn = new Nampula.UI.Button();
            this.ViewXmlDeliveryFailrueBtn = new Nampula.UI.Button();
            this.EventDeliveryGrid = new Nampula.UI.DataGrid();
            this.EventDeliveryView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EventDeliveryHistGrid = new Nampula.UI.DataGrid();
            this.EventDeliveryHistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.ProofDeliveryEventTab = new DevExpress.XtraTab.XtraTabPage();
            this.spliContainer6 = new Nampula.UI.SpliContainer();
            this.CancelProofDeliveryBtn = new Nampula.UI.Button();
            this.SendProofDeliveryBtn = new Nampula.UI.Button();
            this.ViewXmlProofDeliveryBtn = new Nampula.UI.Button();
            this.EventProofDeliveryProcessGrid = new Nampula.UI.DataGrid();
            this.EventProofDeliveryProcessView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EventProofDeliveryHistGrid = new Nampula.UI.DataGrid();
            this.EventProofDeliveryHistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NewProofDeliveryBtn = new Nampula.UI.Button();
            this.EditProofDeliveryBtn = new Nampula.UI.Button();
            this.StatusProofDeliveryBtn = new Nampula.UI.Button();
            this.EconfTabPage = new DevExpress.XtraTab.XtraTabPage();
            this.spliContainer7 = new Nampula.UI.SpliContainer();
            this.CancelEconfBtn = new Nampula.UI.Button();
            this.RetransmitirEconfBtn = new Nampula.UI.Button();
            this.ViewXmlEconfBtn = new Nampula.UI.Button();
            this.EventEconfGrid = new Nampula.UI.DataGrid();
            this.EventEconfView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EventEconfHistGrid = new Nampula.UI.DataGrid();
            this.EventEconfHistView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.button5 = new Nampula.UI.Button();
            this.button6 = new Nampula.UI.Button();
            this.button7 = new Nampula.UI.Button();
            this.GeracaoLoteEconfBtn = new Nampula.UI.Button();
            this.cboStatus = new Nampula.UI.ComboBox();
            this.lblStatus = new Nampula.UI.StaticText();
            this.linkedButton1 = new Nampula.UI.LinkedButton();
            this.txtCardCode = new Nampula.UI.EditText();
            this.lblCardCode = new Nampula.UI.StaticText();
            this.lblCompany = new Nampula.UI.StaticText();
            this.txtCompanyId = new Nampula.UI.EditText();
            this.cmdClearList = new Nampula.UI.Button();
            this.cmdClearFilter = new Nampula.UI.Button();
            this.cmdList = new Nampula.UI.Button();
            this.lblDateEnd = new Nampula.UI.StaticText();
            this.txtDateEnd = new Nampula.UI.EditText();
            this.lblDate = new Nampula.UI.StaticText();
            this.txtDateStart = new Nampula.UI.EditText();
            this.txtCardName = new Nampula.UI.EditTextButton();
            this.txtCompanyName = new Nampula.UI.EditTextButton();
            this.sendCccWorker = new System.ComponentModel.BackgroundWorker();
            this.xmlSefazWorker = new System.ComponentModel.BackgroundWorker();
            this.tranSefazWorker = new System.ComponentModel.BackgroundWorker();
            this.cancelWorker = new System.ComponentModel.BackgroundWorker();
            this.consultaWorker = new System.ComponentModel.BackgroundWorker();
            this.linkedButton2 = new Nampula.UI.LinkedButton();
            this.TxtDocEntry = new Nampula.UI.EditText();
            this.DocumentText = new Nampula.UI.StaticText();
            this.batchText = new Nampula.UI.StaticText();
            this.txtBatch = new Nampula.UI.EditTextButton();
            this.LinkedButtonProcess = new Nampula.UI.LinkedButton();
            this.SendAtorInteressadoWorker = new System.ComponentModel.BackgroundWorker();
            this.SendFailureDeliveryWorker = new System.ComponentModel.BackgroundWorker();
            this.SendProofDeliveryWorker = new System.ComponentModel.BackgroundWorker();
            this.SendEconfWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.EventTabControl)).BeginInit();
            this.EventTabControl.SuspendLayout();
            this.LetterCorrectionTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).BeginInit();
            this.spliContainer1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).BeginInit();
            this.spliContainer1.Panel2.SuspendLayout();
            this.spliContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCeGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCehistGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCehistView)).BeginInit();
            this.ExtensionIcmsEventTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2.Panel1)).BeginInit();
            this.spliContainer2.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2.Panel2)).BeginInit();
            this.spliContainer2.Panel2.SuspendLayout();
            this.spliContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventIcmsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventIcmsView)).BeginInit();
            this.painel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3.Panel1)).BeginInit();
            this.spliContainer3.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3.Panel2)).BeginInit();
            this.spliContainer3.Panel2.SuspendLayout();
            this.spliContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventHistIcmsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventHistIcmsView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itensGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemHistView)).BeginInit();
            this.panel2.SuspendLayout();
            this.actorInterestedIcmsEventTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4.Panel1)).BeginInit();
            this.spliContainer4.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4.Panel2)).BeginInit();
            this.spliContainer4.Panel2.SuspendLayout();
            this.spliContainer4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorHistGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorHistView)).BeginInit();
            this.DeliveryFailureEventTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5.Panel1)).BeginInit();
            this.spliContainer5.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5.Panel2)).BeginInit();
            this.spliContainer5.Panel2.SuspendLayout();
            this.spliContainer5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryHistGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryHistView)).BeginInit();
            this.ProofDeliveryEventTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6.Panel1)).BeginInit();
            this.spliContainer6.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6.Panel2)).BeginInit();
            this.spliContainer6.Panel2.SuspendLayout();
            this.spliContainer6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryProcessGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryProcessView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryHistGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryHistView)).BeginInit();
            this.EconfTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7.Panel1)).BeginInit();
            this.spliContainer7.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7.Panel2)).BeginInit();
            this.spliContainer7.Panel2.SuspendLayout();
            this.spliContainer7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfHistGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfHistView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TxtDocEntry.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatch.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // EventTabControl
            // 
            this.EventTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventTabControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.EventTabControl.Appearance.BorderColor = System.Drawing.Color.Transparent;
            this.EventTabControl.Appearance.Options.UseBackColor = true;
            this.EventTabControl.Appearance.Options.UseBorderColor = true;
            this.EventTabControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.EventTabControl.BorderStylePage = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.EventTabControl.Location = new System.Drawing.Point(-2, 81);
            this.EventTabControl.Margin = new System.Windows.Forms.Padding(0);
            this.EventTabControl.MultiLine = DevExpress.Utils.DefaultBoolean.True;
            this.EventTabControl.Name = "EventTabControl";
            this.EventTabControl.SelectedTabPage = this.LetterCorrectionTab;
            this.EventTabControl.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
            this.EventTabControl.Size = new System.Drawing.Size(961, 483);
            this.EventTabControl.TabIndex = 3;
            this.EventTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                this.LetterCorrectionTab,
            this.ExtensionIcmsEventTabPage,
            this.actorInterestedIcmsEventTab,
            this.DeliveryFailureEventTab,
            this.ProofDeliveryEventTab,
            this.EconfTabPage});
            // 
            // LetterCorrectionTab
            // 
            this.LetterCorrectionTab.Appearance.Header.Options.UseTextOptions = true;
            this.LetterCorrectionTab.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.LetterCorrectionTab.Controls.Add(this.spliContainer1);
            this.LetterCorrectionTab.Controls.Add(this.btnClose);
            this.LetterCorrectionTab.Controls.Add(this.EditCceBtn);
            this.LetterCorrectionTab.Controls.Add(this.changeStatusButton);
            this.LetterCorrectionTab.Controls.Add(this.novoCceBtn);
            this.LetterCorrectionTab.Name = "LetterCorrectionTab";
            this.LetterCorrectionTab.Size = new System.Drawing.Size(954, 436);
            this.LetterCorrectionTab.Text = "CC-e - Carta de Correção Eletronica ";
            // 
            // spliContainer1
            // 
            this.spliContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer1.Horizontal = false;
            this.spliContainer1.Location = new System.Drawing.Point(13, 37);
            this.spliContainer1.Name = "spliContainer1";
            // 
            // spliContainer1.Panel1
            // 
            this.spliContainer1.Panel1.Controls.Add(this.btnDacce);
            this.spliContainer1.Panel1.Controls.Add(this.retransmitButton);
            this.spliContainer1.Panel1.Controls.Add(this.viewXmlButton);
            this.spliContainer1.Panel1.Controls.Add(this.EventCCeGrid);
            this.spliContainer1.Panel1.Text = "Panel1";
            // 
            // spliContainer1.Panel2
            // 
            this.spliContainer1.Panel2.Controls.Add(this.EventCCehistGrid);
            this.spliContainer1.Panel2.Text = "Panel2";
            this.spliContainer1.Size = new System.Drawing.Size(908, 363);
            this.spliContainer1.SplitterPosition = 194;
            this.spliContainer1.TabIndex = 51;
            this.spliContainer1.Text = "spliContainer1";
            // 
            // btnDacce
            // 
            this.btnDacce.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDacce.Location = new System.Drawing.Point(175, 166);
            this.btnDacce.Name = "btnDacce";
            this.btnDacce.Size = new System.Drawing.Size(75, 21);
            this.btnDacce.TabIndex = 28;
            this.btnDacce.Text = "DACCe";
            this.btnDacce.Click += new System.EventHandler(this.btnDacce_Click);
            // 
            // retransmitButton
            // 
            this.retransmitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.retransmitButton.Location = new System.Drawing.Point(3, 166);
            this.retransmitButton.Name = "retransmitButton";
            this.retransmitButton.Size = new System.Drawing.Size(75, 21);
            this.retransmitButton.TabIndex = 27;
            this.retransmitButton.Text = "(Re)transmitir";
            this.retransmitButton.Click += new System.EventHandler(this.RetransmitirCCeBtn_Click);

            // 
            // viewXmlButton
            // 
            this.viewXmlButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.viewXmlButton.Location = new System.Drawing.Point(84, 166);
            this.viewXmlButton.Name = "viewXmlButton";
            this.viewXmlButton.Size = new System.Drawing.Size(85, 21);
            this.viewXmlButton.TabIndex = 26;
            this.viewXmlButton.Text = "Visualizar XML";
            this.viewXmlButton.Click += new System.EventHandler(this.BtnViewXml_Click);

            // 
            // EventCCeGrid
            // 
            this.EventCCeGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.EventCCeGrid.DontSavePosition = false;
            this.EventCCeGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventCCeGrid.Location = new System.Drawing.Point(0, 3);
            this.EventCCeGrid.MainView = this.EventCCeView;
            this.EventCCeGrid.Name = "EventCCeGrid";
            this.EventCCeGrid.Size = new System.Drawing.Size(905, 160);
            this.EventCCeGrid.TabIndex = 0;
            this.EventCCeGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventCCeView});
            // 
            // EventCCeView
            // 
            this.EventCCeView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCeView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventCCeView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventCCeView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventCCeView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCeView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCeView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventCCeView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventCCeView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCeView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCeView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventCCeView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventCCeView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCeView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCeView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventCCeView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventCCeView.GridControl = this.EventCCeGrid;
            this.EventCCeView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventCCeView.Name = "EventCCeView";
            this.EventCCeView.OptionsSelection.CheckBoxSelectorColumnWidth = 20;
            this.EventCCeView.OptionsSelection.MultiSelect = true;
            this.EventCCeView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EventCCeView.OptionsView.ColumnAutoWidth = false;
            this.EventCCeView.OptionsView.ShowFooter = true;
            this.EventCCeView.OptionsView.ShowGroupPanel = false;
            this.EventCCeView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.EventViewCCe_FocusedRowChanged);
            // 
            // EventCCehistGrid
            // 
            this.EventCCehistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventCCehistGrid.DontSavePosition = false;
            this.EventCCehistGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventCCehistGrid.Location = new System.Drawing.Point(0, 0);
            this.EventCCehistGrid.MainView = this.EventCCehistView;
            this.EventCCehistGrid.Name = "EventCCehistGrid";
            this.EventCCehistGrid.Size = new System.Drawing.Size(908, 163);
            this.EventCCehistGrid.TabIndex = 0;
            this.EventCCehistGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventCCehistView});
            // 
            // EventCCehistView
            // 
            this.EventCCehistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCehistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventCCehistView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventCCehistView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventCCehistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCehistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCehistView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventCCehistView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventCCehistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCehistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCehistView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventCCehistView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventCCehistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventCCehistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventCCehistView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventCCehistView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventCCehistView.GridControl = this.EventCCehistGrid;
            this.EventCCehistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventCCehistView.Name = "EventCCehistView";
            this.EventCCehistView.OptionsDetail.EnableMasterViewMode = false;
            this.EventCCehistView.OptionsDetail.SmartDetailExpand = false;
            this.EventCCehistView.OptionsView.ColumnAutoWidth = false;
            this.EventCCehistView.OptionsView.ShowGroupPanel = false;
            this.EventCCehistView.OptionsView.ShowPreview = true;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClose.Location = new System.Drawing.Point(16, 406);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(76, 19);
            this.btnClose.TabIndex = 50;
            this.btnClose.Text = "Fechar";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // EditCceBtn
            // 
            this.EditCceBtn.Location = new System.Drawing.Point(99, 10);
            this.EditCceBtn.Name = "EditCceBtn";
            this.EditCceBtn.Size = new System.Drawing.Size(78, 19);
            this.EditCceBtn.TabIndex = 49;
            this.EditCceBtn.Text = "Editar";
            // 
            // changeStatusButton
            // 
            this.changeStatusButton.Location = new System.Drawing.Point(183, 10);
            this.changeStatusButton.Name = "changeStatusButton";
            this.changeStatusButton.Size = new System.Drawing.Size(78, 19);
            this.changeStatusButton.TabIndex = 25;
            this.changeStatusButton.Text = "Status";
            this.changeStatusButton.Click += new System.EventHandler(this.ChangeStatusButton_Click);
            // 
            // novoCceBtn
            // 
            this.novoCceBtn.Location = new System.Drawing.Point(15, 10);
            this.novoCceBtn.Name = "novoCceBtn";
            this.novoCceBtn.Size = new System.Drawing.Size(78, 19);
            this.novoCceBtn.TabIndex = 48;
            this.novoCceBtn.Text = "Novo";
            this.novoCceBtn.Click += new System.EventHandler(this.cmdNovo_Click);
            // 
            // ExtensionIcmsEventTabPage
            // 
            this.ExtensionIcmsEventTabPage.Controls.Add(this.btnStatusIcms);
            this.ExtensionIcmsEventTabPage.Controls.Add(this.NovoSuspIcmsBtn);
            this.ExtensionIcmsEventTabPage.Controls.Add(this.spliContainer2);
            this.ExtensionIcmsEventTabPage.Controls.Add(this.button1);
            this.ExtensionIcmsEventTabPage.Controls.Add(this.EditSuspIcmsBtn);
            this.ExtensionIcmsEventTabPage.Name = "ExtensionIcmsEventTabPage";
            this.ExtensionIcmsEventTabPage.Size = new System.Drawing.Size(954, 436);
            this.ExtensionIcmsEventTabPage.Text = "Prorrogação da Suspensão do ICMS";
            // 
            // btnStatusIcms
            // 
            this.btnStatusIcms.Location = new System.Drawing.Point(183, 10);
            this.btnStatusIcms.Name = "btnStatusIcms";
            this.btnStatusIcms.Size = new System.Drawing.Size(78, 19);
            this.btnStatusIcms.TabIndex = 49;
            this.btnStatusIcms.Text = "Status";
            this.btnStatusIcms.Click += new System.EventHandler(this.btnStatusIcms_Click);
            // 
            // NovoSuspIcmsBtn
            // 
            this.NovoSuspIcmsBtn.Location = new System.Drawing.Point(15, 10);
            this.NovoSuspIcmsBtn.Name = "NovoSuspIcmsBtn";
            this.NovoSuspIcmsBtn.Size = new System.Drawing.Size(78, 19);
            this.NovoSuspIcmsBtn.TabIndex = 48;
            this.NovoSuspIcmsBtn.Text = "Novo";
            this.NovoSuspIcmsBtn.Click += new System.EventHandler(this.NovoButton_Click);
            // 
            // spliContainer2
            // 
            this.spliContainer2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer2.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer2.Horizontal = false;
            this.spliContainer2.Location = new System.Drawing.Point(12, 38);
            this.spliContainer2.Name = "spliContainer2";
            // 
            // spliContainer2.Panel1
            // 
            this.spliContainer2.Panel1.Controls.Add(this.eventIcmsGrid);
            this.spliContainer2.Panel1.Controls.Add(this.painel2);
            this.spliContainer2.Panel1.Controls.Add(this.btnStatus);
            this.spliContainer2.Panel1.Text = "Panel1";
            // 
            // spliContainer2.Panel2
            // 
            this.spliContainer2.Panel2.Controls.Add(this.spliContainer3);
            this.spliContainer2.Panel2.Text = "Panel2";
            this.spliContainer2.Size = new System.Drawing.Size(924, 364);
            this.spliContainer2.SplitterPosition = 196;
            this.spliContainer2.TabIndex = 65;
            this.spliContainer2.Text = "spliContainer2";
            // 
            // eventIcmsGrid
            // 
            this.eventIcmsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eventIcmsGrid.DontSavePosition = false;
            this.eventIcmsGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.eventIcmsGrid.Location = new System.Drawing.Point(0, 3);
            this.eventIcmsGrid.MainView = this.eventIcmsView;
            this.eventIcmsGrid.Name = "eventIcmsGrid";
            this.eventIcmsGrid.Size = new System.Drawing.Size(924, 155);
            this.eventIcmsGrid.TabIndex = 51;
            this.eventIcmsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.eventIcmsView});
            // 
            // eventIcmsView
            // 
            this.eventIcmsView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventIcmsView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.eventIcmsView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.eventIcmsView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.eventIcmsView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventIcmsView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.eventIcmsView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.eventIcmsView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.eventIcmsView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventIcmsView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.eventIcmsView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.eventIcmsView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.eventIcmsView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventIcmsView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.eventIcmsView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.eventIcmsView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.eventIcmsView.GridControl = this.eventIcmsGrid;
            this.eventIcmsView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.eventIcmsView.Name = "eventIcmsView";
            this.eventIcmsView.OptionsSelection.CheckBoxSelectorColumnWidth = 20;
            this.eventIcmsView.OptionsSelection.MultiSelect = true;
            this.eventIcmsView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.eventIcmsView.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DevExpress.Utils.DefaultBoolean.True;
            this.eventIcmsView.OptionsView.ColumnAutoWidth = false;
            this.eventIcmsView.OptionsView.ShowDetailButtons = false;
            this.eventIcmsView.OptionsView.ShowFooter = true;
            this.eventIcmsView.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.eventIcmsView.OptionsView.ShowGroupPanel = false;
            this.eventIcmsView.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // painel2
            // 
            this.painel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.painel2.Controls.Add(this.ViewXmlSuspIcmsBtn);
            this.painel2.Controls.Add(this.TransmitirSuspIcmsBtn);
            this.painel2.Controls.Add(this.ConsultarSuspIcmsBtn);
            this.painel2.Controls.Add(this.CancelarSuspIcmsBtn);
            this.painel2.Location = new System.Drawing.Point(0, 161);
            this.painel2.Name = "painel2";
            this.painel2.Size = new System.Drawing.Size(924, 27);
            this.painel2.TabIndex = 50;
            // 
            // ViewXmlSuspIcmsBtn
            // 
            this.ViewXmlSuspIcmsBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ViewXmlSuspIcmsBtn.Location = new System.Drawing.Point(244, 6);
            this.ViewXmlSuspIcmsBtn.Name = "ViewXmlSuspIcmsBtn";
            this.ViewXmlSuspIcmsBtn.Size = new System.Drawing.Size(75, 21);
            this.ViewXmlSuspIcmsBtn.TabIndex = 48;
            this.ViewXmlSuspIcmsBtn.Text = "Visualizar XML";
            this.ViewXmlSuspIcmsBtn.Click += new System.EventHandler(this.ViewXmlSuspBtn_Click);
            // 
            // TransmitirSuspIcmsBtn
            // 
            this.TransmitirSuspIcmsBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TransmitirSuspIcmsBtn.Location = new System.Drawing.Point(3, 6);
            this.TransmitirSuspIcmsBtn.Name = "TransmitirSuspIcmsBtn";
            this.TransmitirSuspIcmsBtn.Size = new System.Drawing.Size(75, 21);
            this.TransmitirSuspIcmsBtn.TabIndex = 48;
            this.TransmitirSuspIcmsBtn.Text = "(Re)Transmitir";
            this.TransmitirSuspIcmsBtn.Click += new System.EventHandler(this.TransimitrIcmsExtensionButton_Click);
            // 
            // ConsultarSuspIcmsBtn
            // 
            this.ConsultarSuspIcmsBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ConsultarSuspIcmsBtn.Location = new System.Drawing.Point(163, 6);
            this.ConsultarSuspIcmsBtn.Name = "ConsultarSuspIcmsBtn";
            this.ConsultarSuspIcmsBtn.Size = new System.Drawing.Size(75, 21);
            this.ConsultarSuspIcmsBtn.TabIndex = 48;
            this.ConsultarSuspIcmsBtn.Text = "Consultar";
            this.ConsultarSuspIcmsBtn.Click += new System.EventHandler(this.BtnConsultarSuspIcms_Click);
            // 
            // CancelarSuspIcmsBtn
            // 
            this.CancelarSuspIcmsBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CancelarSuspIcmsBtn.Location = new System.Drawing.Point(82, 6);
            this.CancelarSuspIcmsBtn.Name = "CancelarSuspIcmsBtn";
            this.CancelarSuspIcmsBtn.Size = new System.Drawing.Size(75, 21);
            this.CancelarSuspIcmsBtn.TabIndex = 48;
            this.CancelarSuspIcmsBtn.Text = "Cancelar";
            this.CancelarSuspIcmsBtn.Click += new System.EventHandler(this.CancelarButton_Click);
            // 
            // btnStatus
            // 
            this.btnStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStatus.Location = new System.Drawing.Point(247, -33);
            this.btnStatus.Name = "btnStatus";
            this.btnStatus.Size = new System.Drawing.Size(75, 21);
            this.btnStatus.TabIndex = 48;
            this.btnStatus.Text = "Status";
            this.btnStatus.Click += new System.EventHandler(this.BtnStatus_Click);
            // 
            // spliContainer3
            // 
            this.spliContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spliContainer3.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer3.Location = new System.Drawing.Point(0, 0);
            this.spliContainer3.Name = "spliContainer3";
            // 
            // spliContainer3.Panel1
            // 
            this.spliContainer3.Panel1.Controls.Add(this.eventHistIcmsGrid);
            this.spliContainer3.Panel1.Text = "Panel1";
            // 
            // spliContainer3.Panel2
            // 
            this.spliContainer3.Panel2.Controls.Add(this.itensGrid);
            this.spliContainer3.Panel2.Controls.Add(this.panel2);
            this.spliContainer3.Panel2.Text = "Panel2";
            this.spliContainer3.Size = new System.Drawing.Size(924, 162);
            this.spliContainer3.SplitterPosition = 478;
            this.spliContainer3.TabIndex = 65;
            this.spliContainer3.Text = "infNfeUnidTranspSpliter";
            // 
            // eventHistIcmsGrid
            // 
            this.eventHistIcmsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eventHistIcmsGrid.DontSavePosition = false;
            this.eventHistIcmsGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.eventHistIcmsGrid.Location = new System.Drawing.Point(0, 0);
            this.eventHistIcmsGrid.MainView = this.eventHistIcmsView;
            this.eventHistIcmsGrid.Name = "eventHistIcmsGrid";
            this.eventHistIcmsGrid.Size = new System.Drawing.Size(478, 163);
            this.eventHistIcmsGrid.TabIndex = 58;
            this.eventHistIcmsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.eventHistIcmsView,
            this.gridView2});
            // 
            // eventHistIcmsView
            // 
            this.eventHistIcmsView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventHistIcmsView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.eventHistIcmsView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.eventHistIcmsView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.eventHistIcmsView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventHistIcmsView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.eventHistIcmsView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.eventHistIcmsView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.eventHistIcmsView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventHistIcmsView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.eventHistIcmsView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.eventHistIcmsView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.eventHistIcmsView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.eventHistIcmsView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.eventHistIcmsView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.eventHistIcmsView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.eventHistIcmsView.GridControl = this.eventHistIcmsGrid;
            this.eventHistIcmsView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.eventHistIcmsView.Name = "eventHistIcmsView";
            this.eventHistIcmsView.OptionsView.ColumnAutoWidth = false;
            this.eventHistIcmsView.OptionsView.ShowDetailButtons = false;
            this.eventHistIcmsView.OptionsView.ShowGroupPanel = false;
            this.eventHistIcmsView.OptionsView.ShowPreview = true;
            // 
            // gridView2
            // 
            this.gridView2.GridControl = this.eventHistIcmsGrid;
            this.gridView2.Name = "gridView2";
            // 
            // itensGrid
            // 
            this.itensGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.itensGrid.DontSavePosition = false;
            this.itensGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.itensGrid.Location = new System.Drawing.Point(0, 26);
            this.itensGrid.MainView = this.itemHistView;
            this.itensGrid.Name = "itensGrid";
            this.itensGrid.Size = new System.Drawing.Size(444, 137);
            this.itensGrid.TabIndex = 65;
            this.itensGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.itemHistView});
            // 
            // itemHistView
            // 
            this.itemHistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.itemHistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.itemHistView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.itemHistView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.itemHistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.itemHistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.itemHistView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.itemHistView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.itemHistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.itemHistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.itemHistView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.itemHistView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.itemHistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.itemHistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.itemHistView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.itemHistView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.itemHistView.GridControl = this.itensGrid;
            this.itemHistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.itemHistView.Name = "itemHistView";
            this.itemHistView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.itemHistView.OptionsSelection.MultiSelect = true;
            this.itemHistView.OptionsView.ColumnAutoWidth = false;
            this.itemHistView.OptionsView.ShowDetailButtons = false;
            this.itemHistView.OptionsView.ShowGroupPanel = false;
            this.itemHistView.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.staticText4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(440, 26);
            this.panel2.TabIndex = 64;
            // 
            // staticText4
            // 
            this.staticText4.Font = new System.Drawing.Font("Tahoma", 6.28F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticText4.LinkedTo = null;
            this.staticText4.Location = new System.Drawing.Point(3, 7);
            this.staticText4.Name = "staticText4";
            this.staticText4.Size = new System.Drawing.Size(100, 15);
            this.staticText4.TabIndex = 56;
            this.staticText4.Text = "Detalhes do item";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(13, 408);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(89, 21);
            this.button1.TabIndex = 11;
            this.button1.Text = "Fechar";
            this.button1.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // EditSuspIcmsBtn
            // 
            this.EditSuspIcmsBtn.Location = new System.Drawing.Point(99, 10);
            this.EditSuspIcmsBtn.Name = "EditSuspIcmsBtn";
            this.EditSuspIcmsBtn.Size = new System.Drawing.Size(78, 19);
            this.EditSuspIcmsBtn.TabIndex = 48;
            this.EditSuspIcmsBtn.Text = "Editar";
            this.EditSuspIcmsBtn.Click += new System.EventHandler(this.EditButtonExtensionIcms_Click);
            // 
            // actorInterestedIcmsEventTab
            // 
            this.actorInterestedIcmsEventTab.Appearance.Header.Options.UseTextOptions = true;
            this.actorInterestedIcmsEventTab.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.actorInterestedIcmsEventTab.Controls.Add(this.NovoAtorBtn);
            this.actorInterestedIcmsEventTab.Controls.Add(this.EditarAtorBtn);
            this.actorInterestedIcmsEventTab.Controls.Add(this.StatusAtorBtn);
            this.actorInterestedIcmsEventTab.Controls.Add(this.spliContainer4);
            this.actorInterestedIcmsEventTab.Name = "actorInterestedIcmsEventTab";
            this.actorInterestedIcmsEventTab.Size = new System.Drawing.Size(954, 436);
            this.actorInterestedIcmsEventTab.Text = "Ator Interessado NFe";
            // 
            // NovoAtorBtn
            // 
            this.NovoAtorBtn.Location = new System.Drawing.Point(15, 10);
            this.NovoAtorBtn.Name = "NovoAtorBtn";
            this.NovoAtorBtn.Size = new System.Drawing.Size(78, 19);
            this.NovoAtorBtn.TabIndex = 53;
            this.NovoAtorBtn.Text = "Novo";
            this.NovoAtorBtn.Click += new System.EventHandler(this.NovoAtorBtn_Click);
            // 
            // EditarAtorBtn
            // 
            this.EditarAtorBtn.Location = new System.Drawing.Point(99, 10);
            this.EditarAtorBtn.Name = "EditarAtorBtn";
            this.EditarAtorBtn.Size = new System.Drawing.Size(78, 19);
            this.EditarAtorBtn.TabIndex = 55;
            this.EditarAtorBtn.Text = "Editar";
            this.EditarAtorBtn.Click += new System.EventHandler(this.EditarAtorBtn_Click);
            // 
            // StatusAtorBtn
            // 
            this.StatusAtorBtn.Location = new System.Drawing.Point(183, 10);
            this.StatusAtorBtn.Name = "StatusAtorBtn";
            this.StatusAtorBtn.Size = new System.Drawing.Size(78, 19);
            this.StatusAtorBtn.TabIndex = 25;
            this.StatusAtorBtn.Text = "Status";
            this.StatusAtorBtn.Click += new System.EventHandler(this.StatusAtorBtn_Click);
            // 
            // spliContainer4
            // 
            this.spliContainer4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)

            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer4.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer4.Horizontal = false;
            this.spliContainer4.Location = new System.Drawing.Point(13, 37);
            this.spliContainer4.Name = "spliContainer4";
            // 
            // spliContainer4.Panel1
            // 
            this.spliContainer4.Panel1.Controls.Add(this.TransmitirAtorBtn);
            this.spliContainer4.Panel1.Controls.Add(this.ViewXmlAtorBtn);
            this.spliContainer4.Panel1.Controls.Add(this.EventAtorGrid);
            this.spliContainer4.Panel1.Text = "Panel1";
            // 
            // spliContainer4.Panel2
            // 
            this.spliContainer4.Panel2.Controls.Add(this.EventAtorHistGrid);
            this.spliContainer4.Panel2.Text = "Panel2";
            this.spliContainer4.Size = new System.Drawing.Size(913, 378);
            this.spliContainer4.SplitterPosition = 200;
            this.spliContainer4.TabIndex = 52;
            this.spliContainer4.Text = "spliContainer4";
            // 
            // TransmitirAtorBtn
            // 
            this.TransmitirAtorBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TransmitirAtorBtn.Location = new System.Drawing.Point(3, 173);
            this.TransmitirAtorBtn.Name = "TransmitirAtorBtn";
            this.TransmitirAtorBtn.Size = new System.Drawing.Size(75, 21);
            this.TransmitirAtorBtn.TabIndex = 27;
            this.TransmitirAtorBtn.Text = "(Re)transmitir";
            this.TransmitirAtorBtn.Click += new System.EventHandler(this.TransmitirAtorBtn_Click);
            // 
            // ViewXmlAtorBtn
            // 
            this.ViewXmlAtorBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ViewXmlAtorBtn.Location = new System.Drawing.Point(84, 173);
            this.ViewXmlAtorBtn.Name = "ViewXmlAtorBtn";
            this.ViewXmlAtorBtn.Size = new System.Drawing.Size(85, 21);
            this.ViewXmlAtorBtn.TabIndex = 26;
            this.ViewXmlAtorBtn.Text = "Visualizar XML";
            this.ViewXmlAtorBtn.Click += new System.EventHandler(this.ViewXmlAtorBtn_Click);
            // 
            // EventAtorGrid
            // 
            this.EventAtorGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventAtorGrid.DontSavePosition = false;
            this.EventAtorGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventAtorGrid.Location = new System.Drawing.Point(0, 3);
            this.EventAtorGrid.MainView = this.EventAtorView;
            this.EventAtorGrid.Name = "EventAtorGrid";
            this.EventAtorGrid.Size = new System.Drawing.Size(910, 164);
            this.EventAtorGrid.TabIndex = 0;
            this.EventAtorGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventAtorView});
            // 
            // EventAtorView
            // 
            this.EventAtorView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventAtorView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorView.GridControl = this.EventAtorGrid;
            this.EventAtorView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventAtorView.Name = "EventAtorView";
            this.EventAtorView.OptionsSelection.CheckBoxSelectorColumnWidth = 20;
            this.EventAtorView.OptionsSelection.MultiSelect = true;
            this.EventAtorView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EventAtorView.OptionsView.ColumnAutoWidth = false;
            this.EventAtorView.OptionsView.ShowFooter = true;
            this.EventAtorView.OptionsView.ShowGroupPanel = false;
            // 
            // EventAtorHistGrid
            // 
            this.EventAtorHistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventAtorHistGrid.DontSavePosition = false;
            this.EventAtorHistGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventAtorHistGrid.Location = new System.Drawing.Point(0, 0);
            this.EventAtorHistGrid.MainView = this.EventAtorHistView;
            this.EventAtorHistGrid.Name = "EventAtorHistGrid";
            this.EventAtorHistGrid.Size = new System.Drawing.Size(913, 172);
            this.EventAtorHistGrid.TabIndex = 0;
            this.EventAtorHistGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventAtorHistView});
            // 
            // EventAtorHistView
            // 
            this.EventAtorHistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorHistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventAtorHistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorHistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorHistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorHistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorHistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventAtorHistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventAtorHistView.GridControl = this.EventAtorHistGrid;
            this.EventAtorHistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventAtorHistView.Name = "EventAtorHistView";
            this.EventAtorHistView.OptionsView.ColumnAutoWidth = false;
            this.EventAtorHistView.OptionsView.ShowGroupPanel = false;
            this.EventAtorHistView.OptionsView.ShowPreview = true;
            // 
            // DeliveryFailureEventTab
            // 
            this.DeliveryFailureEventTab.Appearance.Header.Options.UseTextOptions = true;
            this.DeliveryFailureEventTab.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.DeliveryFailureEventTab.Controls.Add(this.NewFailureDeliveryBtn);
            this.DeliveryFailureEventTab.Controls.Add(this.EditFailureDeliveryBtn);
            this.DeliveryFailureEventTab.Controls.Add(this.StatusFailureDeliveryBtn);
            this.DeliveryFailureEventTab.Controls.Add(this.spliContainer5);
            this.DeliveryFailureEventTab.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DeliveryFailureEventTab.Name = "DeliveryFailureEventTab";
            this.DeliveryFailureEventTab.Size = new System.Drawing.Size(954, 436);
            this.DeliveryFailureEventTab.Text = "Insucesso na Entrega";
            // 
            // NewFailureDeliveryBtn
            // 
            this.NewFailureDeliveryBtn.Location = new System.Drawing.Point(15, 10);
            this.NewFailureDeliveryBtn.Name = "NewFailureDeliveryBtn";
            this.NewFailureDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.NewFailureDeliveryBtn.TabIndex = 58;
            this.NewFailureDeliveryBtn.Text = "Novo";
            this.NewFailureDeliveryBtn.Click += new System.EventHandler(this.NewFailureDeliveryBtn_Click);
            // 
            // EditFailureDeliveryBtn
            // 
            this.EditFailureDeliveryBtn.Location = new System.Drawing.Point(99, 10);
            this.EditFailureDeliveryBtn.Name = "EditFailureDeliveryBtn";
            this.EditFailureDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.EditFailureDeliveryBtn.TabIndex = 59;
            this.EditFailureDeliveryBtn.Text = "Editar";
            this.EditFailureDeliveryBtn.Click += new System.EventHandler(this.EditFailureDeliveryBtn_Click);
            // 
            // StatusFailureDeliveryBtn
            // 
            this.StatusFailureDeliveryBtn.Location = new System.Drawing.Point(183, 10);
            this.StatusFailureDeliveryBtn.Name = "StatusFailureDeliveryBtn";
            this.StatusFailureDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.StatusFailureDeliveryBtn.TabIndex = 56;
            this.StatusFailureDeliveryBtn.Text = "Status";
            this.StatusFailureDeliveryBtn.Click += new System.EventHandler(this.StatusFailureDeliveryBtn_Click);
            // 
            // spliContainer5
            // 
            this.spliContainer5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.spliContainer5.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer5.Horizontal = false;
            this.spliContainer5.Location = new System.Drawing.Point(13, 37);
            this.spliContainer5.Name = "spliContainer5";
            // 
            // spliContainer5.Panel1
            // 
            this.spliContainer5.Panel1.Controls.Add(this.CancelDeliveryFailrueBtn);
            this.spliContainer5.Panel1.Controls.Add(this.TransmitirDeliveryFailrueBtn);
            this.spliContainer5.Panel1.Controls.Add(this.ViewXmlDeliveryFailrueBtn);
            this.spliContainer5.Panel1.Controls.Add(this.EventDeliveryGrid);
            this.spliContainer5.Panel1.Text = "Panel1";
            // 
            // spliContainer5.Panel2
            // 
            this.spliContainer5.Panel2.Controls.Add(this.EventDeliveryHistGrid);
            this.spliContainer5.Panel2.Text = "Panel2";
            this.spliContainer5.Size = new System.Drawing.Size(913, 384);
            this.spliContainer5.SplitterPosition = 204;
            this.spliContainer5.TabIndex = 57;
            this.spliContainer5.Text = "spliContainer5";
            // 
            // CancelDeliveryFailrueBtn
            // 
            this.CancelDeliveryFailrueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.CancelDeliveryFailrueBtn.Location = new System.Drawing.Point(93, 179);
            this.CancelDeliveryFailrueBtn.Name = "CancelDeliveryFailrueBtn";
            this.CancelDeliveryFailrueBtn.Size = new System.Drawing.Size(85, 21);
            this.CancelDeliveryFailrueBtn.TabIndex = 49;
            this.CancelDeliveryFailrueBtn.Text = "Cancelar";
            this.CancelDeliveryFailrueBtn.Click += new System.EventHandler(this.CancelDeliveryFailureBtn_Click);
            // 
            // TransmitirDeliveryFailrueBtn
            // 
            this.TransmitirDeliveryFailrueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.TransmitirDeliveryFailrueBtn.Location = new System.Drawing.Point(2, 179);
            this.TransmitirDeliveryFailrueBtn.Name = "TransmitirDeliveryFailrueBtn";
            this.TransmitirDeliveryFailrueBtn.Size = new System.Drawing.Size(85, 21);
            this.TransmitirDeliveryFailrueBtn.TabIndex = 27;
            this.TransmitirDeliveryFailrueBtn.Text = "(Re)transmitir";
            this.TransmitirDeliveryFailrueBtn.Click += new System.EventHandler(this.TransmitirDeliveryFailrueBtn_Click);
            // 
            // ViewXmlDeliveryFailrueBtn
            // 
            this.ViewXmlDeliveryFailrueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.ViewXmlDeliveryFailrueBtn.Location = new System.Drawing.Point(184, 179);
            this.ViewXmlDeliveryFailrueBtn.Name = "ViewXmlDeliveryFailrueBtn";
            this.ViewXmlDeliveryFailrueBtn.Size = new System.Drawing.Size(85, 21);
            this.ViewXmlDeliveryFailrueBtn.TabIndex = 26;
            this.ViewXmlDeliveryFailrueBtn.Text = "Visualizar XML";
            this.ViewXmlDeliveryFailrueBtn.Click += new System.EventHandler(this.ViewXmlDeliveryFailureBtn_Click);
            // 
            // EventDeliveryGrid
            // 
            this.EventDeliveryGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventDeliveryGrid.DontSavePosition = false;
            this.EventDeliveryGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventDeliveryGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventDeliveryGrid.Location = new System.Drawing.Point(0, 3);
            this.EventDeliveryGrid.MainView = this.EventDeliveryView;
            this.EventDeliveryGrid.Name = "EventDeliveryGrid";
            this.EventDeliveryGrid.Size = new System.Drawing.Size(910, 172);
            this.EventDeliveryGrid.TabIndex = 0;
            this.EventDeliveryGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventDeliveryView});
            // 
            // EventDeliveryView
            // 
            this.EventDeliveryView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventDeliveryView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventDeliveryView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventDeliveryView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventDeliveryView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventDeliveryView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventDeliveryView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventDeliveryView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventDeliveryView.DetailHeight = 262;
            this.EventDeliveryView.GridControl = this.EventDeliveryGrid;
            this.EventDeliveryView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventDeliveryView.Name = "EventDeliveryView";
            this.EventDeliveryView.OptionsSelection.CheckBoxSelectorColumnWidth = 17;
            this.EventDeliveryView.OptionsSelection.MultiSelect = true;
            this.EventDeliveryView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EventDeliveryView.OptionsView.ColumnAutoWidth = false;
            this.EventDeliveryView.OptionsView.ShowFooter = true;
            this.EventDeliveryView.OptionsView.ShowGroupPanel = false;
            // 
            // EventDeliveryHistGrid
            // 
            this.EventDeliveryHistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventDeliveryHistGrid.DontSavePosition = false;
            this.EventDeliveryHistGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventDeliveryHistGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventDeliveryHistGrid.Location = new System.Drawing.Point(0, 0);
            this.EventDeliveryHistGrid.MainView = this.EventDeliveryHistView;
            this.EventDeliveryHistGrid.Name = "EventDeliveryHistGrid";
            this.EventDeliveryHistGrid.Size = new System.Drawing.Size(913, 174);
            this.EventDeliveryHistGrid.TabIndex = 0;
            this.EventDeliveryHistGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventDeliveryHistView});
            // 
            // EventDeliveryHistView
            // 
            this.EventDeliveryHistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryHistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryHistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryHistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryHistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryHistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryHistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventDeliveryHistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventDeliveryHistView.DetailHeight = 262;
            this.EventDeliveryHistView.GridControl = this.EventDeliveryHistGrid;
            this.EventDeliveryHistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventDeliveryHistView.Name = "EventDeliveryHistView";
            this.EventDeliveryHistView.OptionsView.ColumnAutoWidth = false;
            this.EventDeliveryHistView.OptionsView.ShowGroupPanel = false;
            this.EventDeliveryHistView.OptionsView.ShowPreview = true;
            // 
            // ProofDeliveryEventTab
            // 
            this.ProofDeliveryEventTab.Appearance.Header.Options.UseTextOptions = true;
            this.ProofDeliveryEventTab.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.ProofDeliveryEventTab.Controls.Add(this.spliContainer6);
            this.ProofDeliveryEventTab.Controls.Add(this.NewProofDeliveryBtn);
            this.ProofDeliveryEventTab.Controls.Add(this.EditProofDeliveryBtn);
            this.ProofDeliveryEventTab.Controls.Add(this.StatusProofDeliveryBtn);
            this.ProofDeliveryEventTab.Name = "ProofDeliveryEventTab";
            this.ProofDeliveryEventTab.Size = new System.Drawing.Size(954, 436);
            this.ProofDeliveryEventTab.Text = "Comprovante de Entrega / Canhoto digital";
            // 
            // spliContainer6
            // 
            this.spliContainer6.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)

            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer6.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer6.Horizontal = false;
            this.spliContainer6.Location = new System.Drawing.Point(15, 35);
            this.spliContainer6.Name = "spliContainer6";
            // 
            // spliContainer6.Panel1
            // 
            this.spliContainer6.Panel1.Controls.Add(this.CancelProofDeliveryBtn);
            this.spliContainer6.Panel1.Controls.Add(this.SendProofDeliveryBtn);
            this.spliContainer6.Panel1.Controls.Add(this.ViewXmlProofDeliveryBtn);
            this.spliContainer6.Panel1.Controls.Add(this.EventProofDeliveryProcessGrid);
            this.spliContainer6.Panel1.Text = "Panel1";
            // 
            // spliContainer6.Panel2
            // 
            this.spliContainer6.Panel2.Controls.Add(this.EventProofDeliveryHistGrid);
            this.spliContainer6.Panel2.Text = "Panel2";
            this.spliContainer6.Size = new System.Drawing.Size(913, 378);
            this.spliContainer6.SplitterPosition = 202;
            this.spliContainer6.TabIndex = 64;
            this.spliContainer6.Text = "spliContainer6";
            // 
            // CancelProofDeliveryBtn
            // 
            this.CancelProofDeliveryBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.CancelProofDeliveryBtn.Location = new System.Drawing.Point(93, 177);
            this.CancelProofDeliveryBtn.Name = "CancelProofDeliveryBtn";
            this.CancelProofDeliveryBtn.Size = new System.Drawing.Size(85, 21);
            this.CancelProofDeliveryBtn.TabIndex = 49;
            this.CancelProofDeliveryBtn.Text = "Cancelar";
            this.CancelProofDeliveryBtn.Click += new System.EventHandler(this.CancelProofDeliveryBtn_Click);
            // 
            // SendProofDeliveryBtn
            // 
            this.SendProofDeliveryBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.SendProofDeliveryBtn.Location = new System.Drawing.Point(2, 177);
            this.SendProofDeliveryBtn.Name = "SendProofDeliveryBtn";
            this.SendProofDeliveryBtn.Size = new System.Drawing.Size(85, 21);
            this.SendProofDeliveryBtn.TabIndex = 27;
            this.SendProofDeliveryBtn.Text = "(Re)transmitir";
            this.SendProofDeliveryBtn.Click += new System.EventHandler(this.SendProofDeliveryBtn_Click);
            // 
            // ViewXmlProofDeliveryBtn
            // 
            this.ViewXmlProofDeliveryBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.ViewXmlProofDeliveryBtn.Location = new System.Drawing.Point(184, 177);
            this.ViewXmlProofDeliveryBtn.Name = "ViewXmlProofDeliveryBtn";
            this.ViewXmlProofDeliveryBtn.Size = new System.Drawing.Size(85, 21);
            this.ViewXmlProofDeliveryBtn.TabIndex = 26;
            this.ViewXmlProofDeliveryBtn.Text = "Visualizar XML";
            this.ViewXmlProofDeliveryBtn.Click += new System.EventHandler(this.ViewXmlProofDeliveryBtn_Click);
            // 
            // EventProofDeliveryProcessGrid
            // 
            this.EventProofDeliveryProcessGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventProofDeliveryProcessGrid.DontSavePosition = false;
            this.EventProofDeliveryProcessGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventProofDeliveryProcessGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventProofDeliveryProcessGrid.Location = new System.Drawing.Point(0, 3);
            this.EventProofDeliveryProcessGrid.MainView = this.EventProofDeliveryProcessView;
            this.EventProofDeliveryProcessGrid.Name = "EventProofDeliveryProcessGrid";
            this.EventProofDeliveryProcessGrid.Size = new System.Drawing.Size(910, 170);
            this.EventProofDeliveryProcessGrid.TabIndex = 0;
            this.EventProofDeliveryProcessGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventProofDeliveryProcessView});
            // 
            // EventProofDeliveryProcessView
            // 
            this.EventProofDeliveryProcessView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryProcessView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryProcessView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventProofDeliveryProcessView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventProofDeliveryProcessView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryProcessView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryProcessView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventProofDeliveryProcessView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventProofDeliveryProcessView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryProcessView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryProcessView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventProofDeliveryProcessView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventProofDeliveryProcessView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryProcessView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryProcessView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventProofDeliveryProcessView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventProofDeliveryProcessView.DetailHeight = 262;
            this.EventProofDeliveryProcessView.GridControl = this.EventProofDeliveryProcessGrid;
            this.EventProofDeliveryProcessView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventProofDeliveryProcessView.Name = "EventProofDeliveryProcessView";
            this.EventProofDeliveryProcessView.OptionsSelection.CheckBoxSelectorColumnWidth = 17;
            this.EventProofDeliveryProcessView.OptionsSelection.MultiSelect = true;
            this.EventProofDeliveryProcessView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EventProofDeliveryProcessView.OptionsView.ColumnAutoWidth = false;
            this.EventProofDeliveryProcessView.OptionsView.ShowFooter = true;
            this.EventProofDeliveryProcessView.OptionsView.ShowGroupPanel = false;
            // 
            // EventProofDeliveryHistGrid
            // 
            this.EventProofDeliveryHistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventProofDeliveryHistGrid.DontSavePosition = false;
            this.EventProofDeliveryHistGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventProofDeliveryHistGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventProofDeliveryHistGrid.Location = new System.Drawing.Point(0, 0);
            this.EventProofDeliveryHistGrid.MainView = this.EventProofDeliveryHistView;
            this.EventProofDeliveryHistGrid.Name = "EventProofDeliveryHistGrid";
            this.EventProofDeliveryHistGrid.Size = new System.Drawing.Size(913, 170);
            this.EventProofDeliveryHistGrid.TabIndex = 0;
            this.EventProofDeliveryHistGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventProofDeliveryHistView});
            // 
            // EventProofDeliveryHistView
            // 
            this.EventProofDeliveryHistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryHistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryHistView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventProofDeliveryHistView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventProofDeliveryHistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryHistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryHistView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventProofDeliveryHistView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventProofDeliveryHistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryHistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryHistView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventProofDeliveryHistView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventProofDeliveryHistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventProofDeliveryHistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventProofDeliveryHistView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventProofDeliveryHistView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventProofDeliveryHistView.DetailHeight = 262;
            this.EventProofDeliveryHistView.GridControl = this.EventProofDeliveryHistGrid;
            this.EventProofDeliveryHistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventProofDeliveryHistView.Name = "EventProofDeliveryHistView";
            this.EventProofDeliveryHistView.OptionsView.ColumnAutoWidth = false;
            this.EventProofDeliveryHistView.OptionsView.ShowGroupPanel = false;
            this.EventProofDeliveryHistView.OptionsView.ShowPreview = true;
            // 
            // NewProofDeliveryBtn
            // 
            this.NewProofDeliveryBtn.Location = new System.Drawing.Point(15, 10);
            this.NewProofDeliveryBtn.Name = "NewProofDeliveryBtn";
            this.NewProofDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.NewProofDeliveryBtn.TabIndex = 62;
            this.NewProofDeliveryBtn.Text = "Novo";
            this.NewProofDeliveryBtn.Click += new System.EventHandler(this.NewProofDeliveryBtn_Click);
            // 
            // EditProofDeliveryBtn
            // 
            this.EditProofDeliveryBtn.Location = new System.Drawing.Point(99, 10);
            this.EditProofDeliveryBtn.Name = "EditProofDeliveryBtn";
            this.EditProofDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.EditProofDeliveryBtn.TabIndex = 63;
            this.EditProofDeliveryBtn.Text = "Editar";
            this.EditProofDeliveryBtn.Click += new System.EventHandler(this.EditProofDeliveryBtn_Click);
            // 
            // StatusProofDeliveryBtn
            // 
            this.StatusProofDeliveryBtn.Location = new System.Drawing.Point(183, 10);
            this.StatusProofDeliveryBtn.Name = "StatusProofDeliveryBtn";
            this.StatusProofDeliveryBtn.Size = new System.Drawing.Size(78, 19);
            this.StatusProofDeliveryBtn.TabIndex = 60;
            this.StatusProofDeliveryBtn.Text = "Status";
            this.StatusProofDeliveryBtn.Click += new System.EventHandler(this.StatusProofDeliveryBtn_Click);
            // 
            // EconfTabPage
            // 
            this.EconfTabPage.Appearance.Header.Options.UseTextOptions = true;
            this.EconfTabPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.EconfTabPage.Controls.Add(this.spliContainer7);
            this.EconfTabPage.Controls.Add(this.button5);
            this.EconfTabPage.Controls.Add(this.button6);
            this.EconfTabPage.Controls.Add(this.button7);
            this.EconfTabPage.Controls.Add(this.GeracaoLoteEconfBtn);
            this.EconfTabPage.Name = "EconfTabPage";
            this.EconfTabPage.Size = new System.Drawing.Size(954, 436);
            this.EconfTabPage.Text = " ECONF - Conciliação Financeira";
            // 
            // spliContainer7
            // 
            this.spliContainer7.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spliContainer7.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.spliContainer7.Horizontal = false;
            this.spliContainer7.Location = new System.Drawing.Point(13, 37);
            this.spliContainer7.Name = "spliContainer7";
            // 
            // spliContainer7.Panel1
            // 
            this.spliContainer7.Panel1.Controls.Add(this.CancelEconfBtn);
            this.spliContainer7.Panel1.Controls.Add(this.RetransmitirEconfBtn);
            this.spliContainer7.Panel1.Controls.Add(this.ViewXmlEconfBtn);
            this.spliContainer7.Panel1.Controls.Add(this.EventEconfGrid);
            this.spliContainer7.Panel1.Text = "Panel1";
            // 
            // spliContainer7.Panel2
            // 
            this.spliContainer7.Panel2.Controls.Add(this.EventEconfHistGrid);
            this.spliContainer7.Panel2.Text = "Panel2";
            this.spliContainer7.Size = new System.Drawing.Size(913, 378);
            this.spliContainer7.SplitterPosition = 202;
            this.spliContainer7.TabIndex = 68;
            this.spliContainer7.Text = "spliContainer7";
            // 
            // CancelEconfBtn
            // 
            this.CancelEconfBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.CancelEconfBtn.Location = new System.Drawing.Point(93, 177);
            this.CancelEconfBtn.Name = "CancelEconfBtn";
            this.CancelEconfBtn.Size = new System.Drawing.Size(85, 21);
            this.CancelEconfBtn.TabIndex = 49;
            this.CancelEconfBtn.Text = "Cancelar";
            this.CancelEconfBtn.Click += new System.EventHandler(this.CancelEconfBtn_Click_1);
            // 
            // RetransmitirEconfBtn
            // 
            this.RetransmitirEconfBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.RetransmitirEconfBtn.Location = new System.Drawing.Point(2, 177);
            this.RetransmitirEconfBtn.Name = "RetransmitirEconfBtn";
            this.RetransmitirEconfBtn.Size = new System.Drawing.Size(85, 21);
            this.RetransmitirEconfBtn.TabIndex = 27;
            this.RetransmitirEconfBtn.Text = "(Re)transmitir";
            this.RetransmitirEconfBtn.Click += new System.EventHandler(this.RetransmitirEconfBtn_Click);
            // 
            // ViewXmlEconfBtn
            // 
            this.ViewXmlEconfBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom |
            System.Windows.Forms.AnchorStyles.Left)));
            this.ViewXmlEconfBtn.Location = new System.Drawing.Point(184, 177);
            this.ViewXmlEconfBtn.Name = "ViewXmlEconfBtn";
            this.ViewXmlEconfBtn.Size = new System.Drawing.Size(85, 21);
            this.ViewXmlEconfBtn.TabIndex = 26;
            this.ViewXmlEconfBtn.Text = "Visualizar XML";
            this.ViewXmlEconfBtn.Click += new System.EventHandler(this.ViewXmlEconfBtn_Click_1);
            // 
            // EventEconfGrid
            // 
            this.EventEconfGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventEconfGrid.DontSavePosition = false;
            this.EventEconfGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventEconfGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventEconfGrid.Location = new System.Drawing.Point(0, 3);
            this.EventEconfGrid.MainView = this.EventEconfView;
            this.EventEconfGrid.Name = "EventEconfGrid";
            this.EventEconfGrid.Size = new System.Drawing.Size(910, 170);
            this.EventEconfGrid.TabIndex = 0;
            this.EventEconfGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventEconfView});
            // 
            // EventEconfView
            // 
            this.EventEconfView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventEconfView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventEconfView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventEconfView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventEconfView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventEconfView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventEconfView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventEconfView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventEconfView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventEconfView.DetailHeight = 262;
            this.EventEconfView.GridControl = this.EventEconfGrid;
            this.EventEconfView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventEconfView.Name = "EventEconfView";
            this.EventEconfView.OptionsSelection.CheckBoxSelectorColumnWidth = 17;
            this.EventEconfView.OptionsSelection.MultiSelect = true;
            this.EventEconfView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.EventEconfView.OptionsView.ColumnAutoWidth = false;
            this.EventEconfView.OptionsView.ShowFooter = true;
            this.EventEconfView.OptionsView.ShowGroupPanel = false;
            // 
            // EventEconfHistGrid
            // 
            this.EventEconfHistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventEconfHistGrid.DontSavePosition = false;
            this.EventEconfHistGrid.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EventEconfHistGrid.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.EventEconfHistGrid.Location = new System.Drawing.Point(0, 0);
            this.EventEconfHistGrid.MainView = this.EventEconfHistView;
            this.EventEconfHistGrid.Name = "EventEconfHistGrid";
            this.EventEconfHistGrid.Size = new System.Drawing.Size(913, 170);
            this.EventEconfHistGrid.TabIndex = 0;
            this.EventEconfHistGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.EventEconfHistView});
            // 
            // EventEconfHistView
            // 
            this.EventEconfHistView.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfHistView.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.EventEconfHistView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.EventEconfHistView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.EventEconfHistView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfHistView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfHistView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.EventEconfHistView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.EventEconfHistView.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfHistView.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfHistView.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.EventEconfHistView.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.EventEconfHistView.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.EventEconfHistView.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.EventEconfHistView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.EventEconfHistView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.EventEconfHistView.DetailHeight = 262;
            this.EventEconfHistView.GridControl = this.EventEconfHistGrid;
            this.EventEconfHistView.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.EventEconfHistView.Name = "EventEconfHistView";
            this.EventEconfHistView.OptionsView.ColumnAutoWidth = false;
            this.EventEconfHistView.OptionsView.ShowGroupPanel = false;
            this.EventEconfHistView.OptionsView.ShowPreview = true;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(15, 12);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(78, 19);
            this.button5.TabIndex = 66;
            this.button5.Text = "Novo";
            this.button5.Click += new System.EventHandler(this.NewEconfBtn_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(99, 12);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(78, 19);
            this.button6.TabIndex = 67;
            this.button6.Text = "Editar";
            this.button6.Click += new System.EventHandler(this.EditEconfBtn_Click);
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(183, 12);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(78, 19);
            this.button7.TabIndex = 65;
            this.button7.Text = "Status";
            this.button7.Click += new System.EventHandler(this.StatusEconfBtn_Click);
            // 
            // GeracaoLoteEconfBtn
            // 
            this.GeracaoLoteEconfBtn.Location = new System.Drawing.Point(267, 12);
            this.GeracaoLoteEconfBtn.Name = "GeracaoLoteEconfBtn";
            this.GeracaoLoteEconfBtn.Size = new System.Drawing.Size(110, 19);
            this.GeracaoLoteEconfBtn.TabIndex = 200;
            this.GeracaoLoteEconfBtn.Text = "Geração em lote";
            this.GeracaoLoteEconfBtn.Click += new System.EventHandler(this.GeracaoLoteEconfBtn_Click);
            // 
            // cboStatus
            // 
            this.cboStatus.DataSourceInformation = null;
            this.cboStatus.Location = new System.Drawing.Point(480, 35);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboStatus.Properties.Appearance.Options.UseFont = true;
            this.cboStatus.Properties.AutoHeight = false;
            this.cboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboStatus.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboStatus.Size = new System.Drawing.Size(268, 16);
            this.cboStatus.TabIndex = 46;
            this.cboStatus.ValueAlign = Nampula.UI.eValueAlign.Left;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblStatus.LinkedTo = this.cboStatus;
            this.lblStatus.Location = new System.Drawing.Point(404, 35);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(76, 16);
            this.lblStatus.TabIndex = 45;
            this.lblStatus.Text = "Status";
            // 
            // linkedButton1
            // 
            this.linkedButton1.LinkedObjectType = Nampula.UI.BoLinkedObject.lf_BusinessPartner;
            this.linkedButton1.LinkedTo = this.txtCardCode;
            this.linkedButton1.Location = new System.Drawing.Point(94, 34);
            this.linkedButton1.Name = "linkedButton1";
            this.linkedButton1.Size = new System.Drawing.Size(20, 14);
            this.linkedButton1.TabIndex = 54;
            this.linkedButton1.Text = "linkedButton1";
            // 
            // txtCardCode
            // 
            this.txtCardCode.DataSourceInformation = null;
            this.txtCardCode.Location = new System.Drawing.Point(116, 34);
            this.txtCardCode.Name = "txtCardCode";
            this.txtCardCode.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardCode.Properties.Appearance.Options.UseFont = true;
            this.txtCardCode.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardCode.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardCode.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCardCode.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCardCode.Properties.AutoHeight = false;
            this.txtCardCode.Properties.DisplayFormat.FormatString = "f0";
            this.txtCardCode.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Properties.EditFormat.FormatString = "f0";
            this.txtCardCode.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Size = new System.Drawing.Size(69, 17);
            this.txtCardCode.TabIndex = 44;
            // 
            // lblCardCode
            // 
            this.lblCardCode.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.lblCardCode.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCardCode.LinkedTo = this.txtCardCode;
            this.lblCardCode.Location = new System.Drawing.Point(10, 34);
            this.lblCardCode.Name = "lblCardCode";
            this.lblCardCode.Size = new System.Drawing.Size(106, 17);
            this.lblCardCode.TabIndex = 53;
            this.lblCardCode.Text = "Parceiro";
            // 
            // lblCompany
            // 
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(10, 12);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(106, 17);
            this.lblCompany.TabIndex = 52;
            this.lblCompany.Text = "Empresa";
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.Location = new System.Drawing.Point(116, 12);
            this.txtCompanyId.Name = "txtCompanyId";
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
            this.txtCompanyId.Size = new System.Drawing.Size(69, 17);
            this.txtCompanyId.TabIndex = 41;
            // 
            // cmdClearList
            // 
            this.cmdClearList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClearList.Location = new System.Drawing.Point(862, 52);
            this.cmdClearList.Name = "cmdClearList";
            this.cmdClearList.Size = new System.Drawing.Size(79, 19);
            this.cmdClearList.TabIndex = 51;
            this.cmdClearList.Text = "Limpar Lista";
            this.cmdClearList.Click += new System.EventHandler(this.cmdClearList_Click);
            // 
            // cmdClearFilter
            // 
            this.cmdClearFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClearFilter.Location = new System.Drawing.Point(862, 30);
            this.cmdClearFilter.Name = "cmdClearFilter";
            this.cmdClearFilter.Size = new System.Drawing.Size(79, 19);
            this.cmdClearFilter.TabIndex = 50;
            this.cmdClearFilter.Text = "Limpar Filtros";
            this.cmdClearFilter.Click += new System.EventHandler(this.cmdClearFilter_Click);
            // 
            // cmdList
            // 
            this.cmdList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdList.Location = new System.Drawing.Point(862, 8);
            this.cmdList.Name = "cmdList";
            this.cmdList.Size = new System.Drawing.Size(79, 19);
            this.cmdList.TabIndex = 49;
            this.cmdList.Text = "Listar";
            this.cmdList.Click += new System.EventHandler(this.CmdList_Click);
            // 
            // lblDateEnd
            // 
            this.lblDateEnd.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.lblDateEnd.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblDateEnd.LinkedTo = this.txtDateEnd;
            this.lblDateEnd.Location = new System.Drawing.Point(574, 12);
            this.lblDateEnd.Name = "lblDateEnd";
            this.lblDateEnd.Size = new System.Drawing.Size(86, 17);
            this.lblDateEnd.TabIndex = 48;
            this.lblDateEnd.Text = "Data de Término";
            // 
            // txtDateEnd
            // 
            this.txtDateEnd.DataSourceInformation = null;
            this.txtDateEnd.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.txtDateEnd.Location = new System.Drawing.Point(660, 12);
            this.txtDateEnd.Name = "txtDateEnd";
            this.txtDateEnd.Properties.AllowMouseWheel = false;
            this.txtDateEnd.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtDateEnd.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDateEnd.Properties.Appearance.Options.UseBackColor = true;
            this.txtDateEnd.Properties.Appearance.Options.UseFont = true;
            this.txtDateEnd.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDateEnd.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDateEnd.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtDateEnd.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDateEnd.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDateEnd.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtDateEnd.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDateEnd.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDateEnd.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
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
            this.txtDateEnd.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            this.txtDateEnd.Properties.MaskSettings.Set("allowBlankInput", true);
            this.txtDateEnd.Properties.MaskSettings.Set("mask", "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]");
            this.txtDateEnd.Properties.MaskSettings.Set("showPlaceholders", false);
            this.txtDateEnd.Size = new System.Drawing.Size(88, 17);
            this.txtDateEnd.TabIndex = 47;
            // 
            // lblDate
            // 
            this.lblDate.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.lblDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblDate.LinkedTo = this.txtDateStart;
            this.lblDate.Location = new System.Drawing.Point(404, 12);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(76, 17);
            this.lblDate.TabIndex = 46;
            this.lblDate.Text = "Data de Inicio";
            // 
            // txtDateStart
            // 
            this.txtDateStart.DataSourceInformation = null;
            this.txtDateStart.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.txtDateStart.Location = new System.Drawing.Point(480, 12);
            this.txtDateStart.Name = "txtDateStart";
            this.txtDateStart.Properties.AllowMouseWheel = false;
            this.txtDateStart.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtDateStart.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDateStart.Properties.Appearance.Options.UseBackColor = true;
            this.txtDateStart.Properties.Appearance.Options.UseFont = true;
            this.txtDateStart.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDateStart.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDateStart.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtDateStart.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDateStart.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDateStart.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtDateStart.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDateStart.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDateStart.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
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
            this.txtDateStart.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            this.txtDateStart.Properties.MaskSettings.Set("allowBlankInput", true);
            this.txtDateStart.Properties.MaskSettings.Set("mask", "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]");
            this.txtDateStart.Properties.MaskSettings.Set("showPlaceholders", false);
            this.txtDateStart.Size = new System.Drawing.Size(88, 17);
            this.txtDateStart.TabIndex = 45;
            // 
            // txtCardName
            // 
            this.txtCardName.DataSourceInformation = null;
            this.txtCardName.Location = new System.Drawing.Point(191, 34);
            this.txtCardName.Name = "txtCardName";
            this.txtCardName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardName.Properties.Appearance.Options.UseFont = true;
            this.txtCardName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCardName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCardName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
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
            this.txtCardName.Size = new System.Drawing.Size(205, 17);
            this.txtCardName.TabIndex = 43;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(191, 12);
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
            this.txtCompanyName.Size = new System.Drawing.Size(205, 17);
            this.txtCompanyName.TabIndex = 42;
            // 
            // sendCccWorker
            // 
            this.sendCccWorker.WorkerReportsProgress = true;
            this.sendCccWorker.WorkerSupportsCancellation = true;
            this.sendCccWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SendCccWorker_DoWork);
            this.sendCccWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SendCccWorker_RunWorkerCompleted);
            // 
            // xmlSefazWorker
            // 
            this.xmlSefazWorker.WorkerReportsProgress = true;
            this.xmlSefazWorker.WorkerSupportsCancellation = true;
            this.xmlSefazWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.XmlSefazWorker_DoWork);
            this.xmlSefazWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.XmlSefazWorker_RunWorkerCompleted);
            // 
            // tranSefazWorker
            // 
            this.tranSefazWorker.WorkerReportsProgress = true;
            this.tranSefazWorker.WorkerSupportsCancellation = true;
            this.tranSefazWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.TranSefazWorker_DoWork);
            this.tranSefazWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.TranSefazWorker_RunWorkerCompleted);
            // 
            // cancelWorker
            // 
            this.cancelWorker.WorkerReportsProgress = true;
            this.cancelWorker.WorkerSupportsCancellation = true;
            this.cancelWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CancelWorker_DoWork);
            this.cancelWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.cancelWorker_RunWorkerCompleted);
            // 
            // consultaWorker
            // 
            this.consultaWorker.WorkerReportsProgress = true;
            this.consultaWorker.WorkerSupportsCancellation = true;
            this.consultaWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ConsultaSuspIcmsWorker_DoWork);
            this.consultaWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.consultaWorker_RunWorkerCompleted);
            // 
            // linkedButton2
            // 
            this.linkedButton2.LinkedTo = this.TxtDocEntry;
            this.linkedButton2.Location = new System.Drawing.Point(94, 57);
            this.linkedButton2.Name = "linkedButton2";
            this.linkedButton2.Size = new System.Drawing.Size(20, 14);
            this.linkedButton2.TabIndex = 58;
            this.linkedButton2.Text = "LinkedButtonDoc";
            this.linkedButton2.Click += new System.EventHandler(this.LinkedDocBtn_Click);
            // 
            // TxtDocEntry
            // 
            this.TxtDocEntry.DataSourceInformation = null;
            this.TxtDocEntry.Location = new System.Drawing.Point(116, 57);
            this.TxtDocEntry.Name = "TxtDocEntry";
            this.TxtDocEntry.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.TxtDocEntry.Properties.Appearance.Options.UseFont = true;
            this.TxtDocEntry.Properties.Appearance.Options.UseTextOptions = true;
            this.TxtDocEntry.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.TxtDocEntry.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.TxtDocEntry.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.TxtDocEntry.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.TxtDocEntry.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.TxtDocEntry.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.TxtDocEntry.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.TxtDocEntry.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.TxtDocEntry.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.TxtDocEntry.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.TxtDocEntry.Properties.AutoHeight = false;
            this.TxtDocEntry.Properties.DisplayFormat.FormatString = "f0";
            this.TxtDocEntry.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.TxtDocEntry.Properties.EditFormat.FormatString = "f0";
            this.TxtDocEntry.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.TxtDocEntry.Size = new System.Drawing.Size(69, 17);
            this.TxtDocEntry.TabIndex = 56;
            // 
            // DocumentText
            // 
            this.DocumentText.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.DocumentText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.DocumentText.LinkedTo = this.TxtDocEntry;
            this.DocumentText.Location = new System.Drawing.Point(10, 57);
            this.DocumentText.Name = "DocumentText";
            this.DocumentText.Size = new System.Drawing.Size(106, 17);
            this.DocumentText.TabIndex = 57;
            this.DocumentText.Text = "Documento (DocNum)";
            // 
            // batchText
            // 
            this.batchText.Font = new System.Drawing.Font("Tahoma", 7.85F);
            this.batchText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.batchText.LinkedTo = null;
            this.batchText.Location = new System.Drawing.Point(191, 56);
            this.batchText.Name = "batchText";
            this.batchText.Size = new System.Drawing.Size(106, 17);
            this.batchText.TabIndex = 60;
            this.batchText.Text = "Lote";
            // 
            // txtBatch
            // 
            this.txtBatch.DataSourceInformation = null;
            this.txtBatch.Location = new System.Drawing.Point(256, 57);
            this.txtBatch.Name = "txtBatch";
            this.txtBatch.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtBatch.Properties.Appearance.Options.UseFont = true;
            this.txtBatch.Properties.Appearance.Options.UseTextOptions = true;
            this.txtBatch.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatch.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtBatch.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtBatch.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtBatch.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatch.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtBatch.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtBatch.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtBatch.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatch.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtBatch.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtBatch.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtBatch.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtBatch.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatch.Properties.AutoHeight = false;
            this.txtBatch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtBatch.Properties.DisplayFormat.FormatString = "f0";
            this.txtBatch.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatch.Properties.EditFormat.FormatString = "f0";
            this.txtBatch.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatch.Size = new System.Drawing.Size(140, 17);
            this.txtBatch.TabIndex = 61;
            // 
            // LinkedButtonProcess
            // 
            this.LinkedButtonProcess.LinkedObjectType = Nampula.UI.BoLinkedObject.lf_BusinessPartner;
            this.LinkedButtonProcess.LinkedTo = this.TxtDocEntry;
            this.LinkedButtonProcess.Location = new System.Drawing.Point(230, 56);
            this.LinkedButtonProcess.Name = "LinkedButtonProcess";
            this.LinkedButtonProcess.Size = new System.Drawing.Size(20, 14);
            this.LinkedButtonProcess.TabIndex = 62;
            this.LinkedButtonProcess.Text = "linkedButton3";
            // 
            // SendAtorInteressadoWorker
            // 
            this.SendAtorInteressadoWorker.WorkerReportsProgress = true;
            this.SendAtorInteressadoWorker.WorkerSupportsCancellation = true;
            this.SendAtorInteressadoWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SendAtorInteressadoWorker_DoWork);
            this.SendAtorInteressadoWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SendAtorInteressadoWorker_RunWorkerCompleted);
            // 
            // SendFailureDeliveryWorker
            // 
            this.SendFailureDeliveryWorker.WorkerReportsProgress = true;
            this.SendFailureDeliveryWorker.WorkerSupportsCancellation = true;
            this.SendFailureDeliveryWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SendFailureDeliveryWorker_DoWork);
            this.SendFailureDeliveryWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SendFailureDeliveryWorker_RunWorkerCompleted);
            // 
            // SendProofDeliveryWorker
            // 
            this.SendProofDeliveryWorker.WorkerReportsProgress = true;
            this.SendProofDeliveryWorker.WorkerSupportsCancellation = true;
            this.SendProofDeliveryWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SendProofDeliveryWorker_DoWork);
            this.SendProofDeliveryWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SendProofDeliveryWorker_RunWorkerCompleted);
            // 
            // SendEconfWorker
            // 
            this.SendEconfWorker.WorkerReportsProgress = true;
            this.SendEconfWorker.WorkerSupportsCancellation = true;
            this.SendEconfWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SendEconfWorker_DoWork);
            this.SendEconfWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SendEconfWorker_RunWorkerCompleted);
            // 
            // EventListForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.ClientSize = new System.Drawing.Size(953, 560);
            this.Controls.Add(this.LinkedButtonProcess);
            this.Controls.Add(this.txtBatch);
            this.Controls.Add(this.batchText);
            this.Controls.Add(this.linkedButton2);
            this.Controls.Add(this.DocumentText);
            this.Controls.Add(this.TxtDocEntry);
            this.Controls.Add(this.cboStatus);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.linkedButton1);
            this.Controls.Add(this.lblCardCode);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.cmdClearList);
            this.Controls.Add(this.cmdClearFilter);
            this.Controls.Add(this.cmdList);
            this.Controls.Add(this.lblDateEnd);
            this.Controls.Add(this.txtDateEnd);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.txtDateStart);
            this.Controls.Add(this.txtCardCode);
            this.Controls.Add(this.txtCardName);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.EventTabControl);
            this.IconOptions.ShowIcon = false;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "EventListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Eventos ";
            ((System.ComponentModel.ISupportInitialize)(this.EventTabControl)).EndInit();
            this.EventTabControl.ResumeLayout(false);
            this.LetterCorrectionTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel1)).EndInit();
            this.spliContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1.Panel2)).EndInit();
            this.spliContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer1)).EndInit();
            this.spliContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventCCeGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCehistGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCCehistView)).EndInit();
            this.ExtensionIcmsEventTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2.Panel1)).EndInit();
            this.spliContainer2.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2.Panel2)).EndInit();
            this.spliContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer2)).EndInit();
            this.spliContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.eventIcmsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventIcmsView)).EndInit();
            this.painel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3.Panel1)).EndInit();
            this.spliContainer3.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3.Panel2)).EndInit();
            this.spliContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer3)).EndInit();
            this.spliContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.eventHistIcmsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventHistIcmsView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itensGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemHistView)).EndInit();
            this.panel2.ResumeLayout(false);
            this.actorInterestedIcmsEventTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4.Panel1)).EndInit();
            this.spliContainer4.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4.Panel2)).EndInit();
            this.spliContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer4)).EndInit();
            this.spliContainer4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorHistGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventAtorHistView)).EndInit();
            this.DeliveryFailureEventTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5.Panel1)).EndInit();
            this.spliContainer5.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5.Panel2)).EndInit();
            this.spliContainer5.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer5)).EndInit();
            this.spliContainer5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryHistGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDeliveryHistView)).EndInit();
            this.ProofDeliveryEventTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6.Panel1)).EndInit();
            this.spliContainer6.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6.Panel2)).EndInit();
            this.spliContainer6.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer6)).EndInit();
            this.spliContainer6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryProcessGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryProcessView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryHistGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventProofDeliveryHistView)).EndInit();
            this.EconfTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7.Panel1)).EndInit();
            this.spliContainer7.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7.Panel2)).EndInit();
            this.spliContainer7.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spliContainer7)).EndInit();
            this.spliContainer7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfHistGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventEconfHistView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TxtDocEntry.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatch.Properties)).EndInit();
            this.ResumeLayout(false);

           
        }

        #endregion Form Initialize Methods

    }
}
