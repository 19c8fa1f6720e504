using System.Drawing;
using DevExpress.Utils;

namespace InvoiceOne.UI.Settings
{
    partial class TemplatesEmail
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
            gridTemplate = new Nampula.UI.DataGrid();
            viewTemplate = new DevExpress.XtraGrid.Views.Grid.GridView();
            cancelButton = new Nampula.UI.Button();
            okButton = new Nampula.UI.Button();
            listarButton = new Nampula.UI.Button();
            editMemoMensagemPersonalizada = new System.Windows.Forms.WebBrowser();
            NovoButton = new Nampula.UI.Button();
            lblCompany = new Nampula.UI.StaticText();
            txtCompanyId = new Nampula.UI.EditText();
            txtCompanyName = new Nampula.UI.EditTextButton();
            EditBtn = new Nampula.UI.Button();
            SetLayoutBtn = new Nampula.UI.Button();
            editMemoTabControl = new Nampula.UI.TabControl();
            autorizacaoPage = new DevExpress.XtraTab.XtraTabPage();
            eventoPage = new DevExpress.XtraTab.XtraTabPage();
            editMemoMensagemPersonalizadaEvento = new System.Windows.Forms.WebBrowser();
            cartaCorrecaoPage = new DevExpress.XtraTab.XtraTabPage();
            editMemoMensagemPersonalizadaCce = new System.Windows.Forms.WebBrowser();
            RemoveBtn = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)gridTemplate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)viewTemplate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtCompanyId.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtCompanyName.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)editMemoTabControl).BeginInit();
            editMemoTabControl.SuspendLayout();
            autorizacaoPage.SuspendLayout();
            eventoPage.SuspendLayout();
            cartaCorrecaoPage.SuspendLayout();
            SuspendLayout();
            // 
            // gridTemplate
            // 
            gridTemplate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            gridTemplate.DontSavePosition = false;
            gridTemplate.Font = new System.Drawing.Font("Tahoma", 7.25F);
            gridTemplate.Location = new System.Drawing.Point(12, 75);
            gridTemplate.MainView = viewTemplate;
            gridTemplate.Name = "gridTemplate";
            gridTemplate.Size = new System.Drawing.Size(697, 170);
            gridTemplate.TabIndex = 1;
            gridTemplate.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { viewTemplate });
            // 
            // viewTemplate
            // 
            viewTemplate.Appearance.FocusedCell.BackColor = Color.FromArgb(244, 231, 156);
            viewTemplate.Appearance.FocusedCell.ForeColor = Color.Black;
            viewTemplate.Appearance.FocusedRow.BackColor = Color.FromArgb(244, 231, 156);
            viewTemplate.Appearance.FocusedRow.ForeColor = Color.Black;
            viewTemplate.Appearance.HideSelectionRow.BackColor = Color.FromArgb(244, 231, 156);
            viewTemplate.Appearance.HideSelectionRow.ForeColor = Color.Black;
            viewTemplate.Appearance.SelectedRow.BackColor = Color.FromArgb(244, 231, 156);
            viewTemplate.Appearance.SelectedRow.ForeColor = Color.Black;
            viewTemplate.GridControl = gridTemplate;
            viewTemplate.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            viewTemplate.Name = "viewTemplate";
            viewTemplate.OptionsDetail.EnableMasterViewMode = false;
            viewTemplate.OptionsView.ColumnAutoWidth = false;
            viewTemplate.OptionsView.ShowGroupPanel = false;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cancelButton.Location = new System.Drawing.Point(93, 578);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 21);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancelar";
            cancelButton.Click += CancelButton_Click;
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            okButton.Location = new System.Drawing.Point(12, 578);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 21);
            okButton.TabIndex = 3;
            okButton.Text = "Ok";
            okButton.Click += okButton_Click;
            // 
            // listarButton
            // 
            listarButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            listarButton.Location = new System.Drawing.Point(621, 9);
            listarButton.Name = "listarButton";
            listarButton.Size = new System.Drawing.Size(87, 21);
            listarButton.TabIndex = 2;
            listarButton.Text = "Listar";
            listarButton.Click += ListarButton_Click;
            // 
            // editMemoMensagemPersonalizada
            // 
            editMemoMensagemPersonalizada.Dock = System.Windows.Forms.DockStyle.Fill;
            editMemoMensagemPersonalizada.Location = new System.Drawing.Point(0, 0);
            editMemoMensagemPersonalizada.MinimumSize = new System.Drawing.Size(20, 20);
            editMemoMensagemPersonalizada.Name = "editMemoMensagemPersonalizada";
            editMemoMensagemPersonalizada.Size = new System.Drawing.Size(685, 294);
            editMemoMensagemPersonalizada.TabIndex = 63;
            // 
            // NovoButton
            // 
            NovoButton.Location = new System.Drawing.Point(14, 48);
            NovoButton.Name = "NovoButton";
            NovoButton.Size = new System.Drawing.Size(75, 21);
            NovoButton.TabIndex = 64;
            NovoButton.Text = "Novo";
            NovoButton.Click += NovoButton_Click;
            // 
            // lblCompany
            // 
            lblCompany.Font = new System.Drawing.Font("Tahoma", 7.199999F);
            lblCompany.ForeColor = Color.FromArgb(40, 40, 40);
            lblCompany.LinkedTo = txtCompanyId;
            lblCompany.Location = new System.Drawing.Point(9, 12);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(100, 17);
            lblCompany.TabIndex = 67;
            lblCompany.Text = "Empresa";
            // 
            // txtCompanyId
            // 
            txtCompanyId.DataSourceInformation = null;
            txtCompanyId.Location = new System.Drawing.Point(109, 12);
            txtCompanyId.Name = "txtCompanyId";
            txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyId.Properties.Appearance.Options.UseFont = true;
            txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyId.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyId.Properties.AutoHeight = false;
            txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Properties.EditFormat.FormatString = "f0";
            txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Size = new System.Drawing.Size(99, 17);
            txtCompanyId.TabIndex = 65;
            // 
            // txtCompanyName
            // 
            txtCompanyName.DataSourceInformation = null;
            txtCompanyName.Location = new System.Drawing.Point(214, 12);
            txtCompanyName.Name = "txtCompanyName";
            txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyName.Properties.Appearance.Options.UseFont = true;
            txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyName.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AutoHeight = false;
            txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Properties.EditFormat.FormatString = "f0";
            txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Size = new System.Drawing.Size(225, 17);
            txtCompanyName.TabIndex = 66;
            // 
            // EditBtn
            // 
            EditBtn.Location = new System.Drawing.Point(95, 48);
            EditBtn.Name = "EditBtn";
            EditBtn.Size = new System.Drawing.Size(75, 21);
            EditBtn.TabIndex = 68;
            EditBtn.Text = "Editar";
            EditBtn.Click += EditBtn_Click;
            // 
            // SetLayoutBtn
            // 
            SetLayoutBtn.Location = new System.Drawing.Point(285, 48);
            SetLayoutBtn.Name = "SetLayoutBtn";
            SetLayoutBtn.Size = new System.Drawing.Size(115, 21);
            SetLayoutBtn.TabIndex = 69;
            SetLayoutBtn.Text = "Definir Layout Padrão";
            SetLayoutBtn.Click += SetLayoutBtn_Click;
            // 
            // editMemoTabControl
            // 
            editMemoTabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            editMemoTabControl.AppearancePage.Header.Options.UseTextOptions = true;
            editMemoTabControl.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            editMemoTabControl.Location = new System.Drawing.Point(12, 251);
            editMemoTabControl.Name = "editMemoTabControl";
            editMemoTabControl.SelectedTabPage = autorizacaoPage;
            editMemoTabControl.Size = new System.Drawing.Size(692, 321);
            editMemoTabControl.TabIndex = 70;
            editMemoTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { autorizacaoPage, eventoPage, cartaCorrecaoPage });
            editMemoTabControl.TabPageWidth = 110;
            // 
            // autorizacaoPage
            // 
            autorizacaoPage.Controls.Add(editMemoMensagemPersonalizada);
            autorizacaoPage.Name = "autorizacaoPage";
            autorizacaoPage.Size = new System.Drawing.Size(685, 294);
            autorizacaoPage.Text = "Autorização";
            // 
            // eventoPage
            // 
            eventoPage.Controls.Add(editMemoMensagemPersonalizadaEvento);
            eventoPage.Name = "eventoPage";
            eventoPage.Size = new System.Drawing.Size(685, 294);
            eventoPage.Text = "Eventos";
            // 
            // editMemoMensagemPersonalizadaEvento
            // 
            editMemoMensagemPersonalizadaEvento.Dock = System.Windows.Forms.DockStyle.Fill;
            editMemoMensagemPersonalizadaEvento.Location = new System.Drawing.Point(0, 0);
            editMemoMensagemPersonalizadaEvento.MinimumSize = new System.Drawing.Size(20, 20);
            editMemoMensagemPersonalizadaEvento.Name = "editMemoMensagemPersonalizadaEvento";
            editMemoMensagemPersonalizadaEvento.Size = new System.Drawing.Size(685, 294);
            editMemoMensagemPersonalizadaEvento.TabIndex = 64;
            // 
            // cartaCorrecaoPage
            // 
            cartaCorrecaoPage.Controls.Add(editMemoMensagemPersonalizadaCce);
            cartaCorrecaoPage.Name = "cartaCorrecaoPage";
            cartaCorrecaoPage.Size = new System.Drawing.Size(685, 294);
            cartaCorrecaoPage.Text = "Carta de Correção";
            // 
            // editMemoMensagemPersonalizadaCce
            // 
            editMemoMensagemPersonalizadaCce.Dock = System.Windows.Forms.DockStyle.Fill;
            editMemoMensagemPersonalizadaCce.Location = new System.Drawing.Point(0, 0);
            editMemoMensagemPersonalizadaCce.MinimumSize = new System.Drawing.Size(20, 20);
            editMemoMensagemPersonalizadaCce.Name = "editMemoMensagemPersonalizadaCce";
            editMemoMensagemPersonalizadaCce.Size = new System.Drawing.Size(685, 294);
            editMemoMensagemPersonalizadaCce.TabIndex = 65;
            // 
            // RemoveBtn
            // 
            RemoveBtn.Location = new System.Drawing.Point(176, 48);
            RemoveBtn.Name = "RemoveBtn";
            RemoveBtn.Size = new System.Drawing.Size(75, 21);
            RemoveBtn.TabIndex = 71;
            RemoveBtn.Text = "Remover";
            RemoveBtn.Click += RemoveBtn_Click;
            // 
            // TemplatesEmail
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(721, 611);
            Controls.Add(RemoveBtn);
            Controls.Add(editMemoTabControl);
            Controls.Add(SetLayoutBtn);
            Controls.Add(EditBtn);
            Controls.Add(lblCompany);
            Controls.Add(txtCompanyName);
            Controls.Add(txtCompanyId);
            Controls.Add(NovoButton);
            Controls.Add(listarButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(gridTemplate);
            IconOptions.ShowIcon = false;
            Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            MinimumSize = new System.Drawing.Size(557, 411);
            Name = "TemplatesEmail";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Layouts de Email";
            ((System.ComponentModel.ISupportInitialize)gridTemplate).EndInit();
            ((System.ComponentModel.ISupportInitialize)viewTemplate).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtCompanyId.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtCompanyName.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)editMemoTabControl).EndInit();
            editMemoTabControl.ResumeLayout(false);
            autorizacaoPage.ResumeLayout(false);
            eventoPage.ResumeLayout(false);
            cartaCorrecaoPage.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private Nampula.UI.DataGrid gridTemplate;
        private DevExpress.XtraGrid.Views.Grid.GridView viewTemplate;
        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        private Nampula.UI.Button listarButton;
        private System.Windows.Forms.WebBrowser editMemoMensagemPersonalizada;
        private Nampula.UI.Button NovoButton;
        private Nampula.UI.StaticText lblCompany;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.Button EditBtn;
        private Nampula.UI.Button SetLayoutBtn;
        private Nampula.UI.TabControl editMemoTabControl;
        private DevExpress.XtraTab.XtraTabPage autorizacaoPage;
        private DevExpress.XtraTab.XtraTabPage eventoPage;
        private System.Windows.Forms.WebBrowser editMemoMensagemPersonalizadaEvento;
        private DevExpress.XtraTab.XtraTabPage cartaCorrecaoPage;
        private System.Windows.Forms.WebBrowser editMemoMensagemPersonalizadaCce;
        private Nampula.UI.Button RemoveBtn;
    }
}
