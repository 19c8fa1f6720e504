/*
 * Shows, in a small dialog, the FCI record for the item on one document line and lets the user
 * swap it for another. The constructor builds an FciServiceData from the company, item code and
 * document date, then loads the item's last record into ArquivoFciSelecionado and copies it into
 * three disabled text boxes. A picker dialog that uses the same service can replace that record,
 * and Ok must then be confirmed again. The caller reads ArquivoFciSelecionado once the dialog
 * returns OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TaxOne.DI.FCI;

using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

using Nampula.UI;

using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class frmFci : Nampula.UI.Form
    {
        #region Controles do form
        private EditText txtCodMercadoria;
        private StaticText lblCodMercadoria;
        private EditText txtDescItem;
        private StaticText lblDescItem;
        private EditText txtFci;
        private ChooseButton cmdGetArquivoFciItem;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private StaticText lblNumFCI;
        private IContainer components;
        #endregion

        #region Campos
        private SettingCompany _company;
        /// <summary>
        /// Built once in the constructor and handed to frmFciAllLines, so the picker queries the
        /// same company, item and date.
        /// </summary>
        private FciServiceData fciService;
        private Nampula.DI.B1.Documents.Line _line;
        #endregion

        #region Propriedades
        /// <summary>
        /// Set by LoadArquivoItem and replaced by the picker; it must be non-null before
        /// FillControls runs, because that method reads it without a check.
        /// </summary>
        public ArquivoFciItem ArquivoFciSelecionado { get; set; }
        #endregion

        #region Construtor
        public frmFci(Nampula.DI.B1.Documents.Line line, SettingCompany company)
        {
            InitializeComponent();
            _company = company;
            _line = line;
            fciService = new FciServiceData(_company.CompanyId, _line.ItemCode, _line.DocDate);

            // Order matters: the record must be loaded before FillControls reads it, and update
            // mode is set last so the Ok caption matches.
            LoadArquivoItem();
            FillControls();
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
        }
        #endregion

        #region Métodos
        private void SetFormMode(BoFormMode pMode)
        {
            // Passing the current mode does nothing; otherwise the Ok caption is set for the new
            // mode before FormMode changes.
            if (pMode != FormMode)
            {
                SetTextButton(cmdOk, pMode);
                FormMode = pMode;
            }
        }
        #endregion

        #region Métodos de apoio
        /// <summary>Método para preenche os controles do formulário.</summary>
        private void FillControls()
        {
            txtCodMercadoria.Text = ArquivoFciSelecionado.CodigoMercadoria;
            txtDescItem.Text = ArquivoFciSelecionado.DescricaoItem;
            txtFci.Text = ArquivoFciSelecionado.CodigoFci;
        }
        #endregion

        #region Métodos de carregamento
        /// <summary>Método que carrega o último ArquivoFciItem do item selecionado - ativo da empresa - última FCI informada no sistema.</summary>
        private void LoadArquivoItem()
        {
            // ExisteCampoFci runs before the lookup, with the same line and company; the lookup
            // then takes the last record for the item code.
            fciService.ExisteCampoFci(_line, _company);
            ArquivoFciSelecionado = fciService.GetLastArquivoFciItem(_company, _line.ItemCode);
        }
        #endregion

        #region Eventos

        #region cmdCancel
        /// <summary>Evento que trata o click do botão cmdCancel.</summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        #endregion

        #region cmdOk
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Ok works in two steps: in update mode a click only asks for confirmation and
                // switches to OK mode, and a second click in OK mode closes with DialogResult.OK.
                if(FormMode == BoFormMode.fm_OK_MODE)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                // Any answer but Yes leaves the form in update mode, so the next click asks again.
                if (MessageBox("Deseja realmente alterar o código da FCI?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                SetFormMode(BoFormMode.fm_OK_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        #endregion

        #region cmdArquivoFciItem
        /// <summary>Evento que trata o Click do botão "cmdGetArquivoFciItem".</summary>
        private void cmdGetArquivoFciItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The picker shares fciService and is disposed when the block ends; cancelling it
                // keeps the current record unchanged.
                using (frmFciAllLines frm = new frmFciAllLines(fciService))
                {
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    ArquivoFciSelecionado = frm.ArquivoFciItemSelecionado;

                    FillControls();
                    // Going back to update mode forces a new confirmation on Ok after every new
                    // choice.
                    SetFormMode(BoFormMode.fm_UPDATE_MODE);                    
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        #endregion
       
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

        #region Designer
        /// <summary>
        /// Designer layout; the three edit boxes are disabled, so their text changes only through
        /// FillControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtCodMercadoria = new Nampula.UI.EditText();
            this.lblCodMercadoria = new Nampula.UI.StaticText();
            this.txtDescItem = new Nampula.UI.EditText();
            this.lblDescItem = new Nampula.UI.StaticText();
            this.txtFci = new Nampula.UI.EditText();
            this.cmdGetArquivoFciItem = new Nampula.UI.ChooseButton();
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.lblNumFCI = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodMercadoria.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFci.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // txtCodMercadoria
            // 
            this.txtCodMercadoria.DataSourceInformation = null;
            this.txtCodMercadoria.Enabled = false;
            this.txtCodMercadoria.Location = new System.Drawing.Point(12, 26);
            this.txtCodMercadoria.Name = "txtCodMercadoria";
            // 
            // txtCodMercadoria.Properties
            // 
            this.txtCodMercadoria.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodMercadoria.Properties.Appearance.Options.UseFont = true;
            this.txtCodMercadoria.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodMercadoria.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.txtCodMercadoria.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCodMercadoria.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodMercadoria.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodMercadoria.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtCodMercadoria.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodMercadoria.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodMercadoria.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtCodMercadoria.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodMercadoria.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodMercadoria.Properties.AutoHeight = false;
            this.txtCodMercadoria.Properties.DisplayFormat.FormatString = "f0";
            this.txtCodMercadoria.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodMercadoria.Properties.EditFormat.FormatString = "f0";
            this.txtCodMercadoria.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodMercadoria.Size = new System.Drawing.Size(114, 17);
            this.txtCodMercadoria.TabIndex = 6;
            // 
            // lblCodMercadoria
            // 
            this.lblCodMercadoria.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblCodMercadoria.LinkedTo = null;
            this.lblCodMercadoria.Location = new System.Drawing.Point(12, 6);
            this.lblCodMercadoria.Name = "lblCodMercadoria";
            this.lblCodMercadoria.Size = new System.Drawing.Size(91, 17);
            this.lblCodMercadoria.TabIndex = 36;
            this.lblCodMercadoria.Text = "Cód. Mercadoria";
            // 
            // txtDescItem
            // 
            this.txtDescItem.DataSourceInformation = null;
            this.txtDescItem.Enabled = false;
            this.txtDescItem.Location = new System.Drawing.Point(132, 26);
            this.txtDescItem.Name = "txtDescItem";
            // 
            // txtDescItem.Properties
            // 
            this.txtDescItem.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDescItem.Properties.Appearance.Options.UseFont = true;
            this.txtDescItem.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDescItem.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.txtDescItem.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtDescItem.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDescItem.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDescItem.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtDescItem.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDescItem.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDescItem.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtDescItem.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDescItem.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDescItem.Properties.AutoHeight = false;
            this.txtDescItem.Properties.DisplayFormat.FormatString = "f0";
            this.txtDescItem.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDescItem.Properties.EditFormat.FormatString = "f0";
            this.txtDescItem.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDescItem.Size = new System.Drawing.Size(152, 17);
            this.txtDescItem.TabIndex = 37;
            // 
            // lblDescItem
            // 
            this.lblDescItem.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblDescItem.LinkedTo = null;
            this.lblDescItem.Location = new System.Drawing.Point(132, 9);
            this.lblDescItem.Name = "lblDescItem";
            this.lblDescItem.Size = new System.Drawing.Size(91, 17);
            this.lblDescItem.TabIndex = 38;
            this.lblDescItem.Text = "Desc. Item";
            // 
            // txtFci
            // 
            this.txtFci.DataSourceInformation = null;
            this.txtFci.Enabled = false;
            this.txtFci.Location = new System.Drawing.Point(290, 26);
            this.txtFci.Name = "txtFci";
            // 
            // txtFci.Properties
            // 
            this.txtFci.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtFci.Properties.Appearance.Options.UseFont = true;
            this.txtFci.Properties.Appearance.Options.UseTextOptions = true;
            this.txtFci.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.txtFci.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtFci.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtFci.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtFci.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtFci.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtFci.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtFci.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtFci.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtFci.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtFci.Properties.AutoHeight = false;
            this.txtFci.Properties.DisplayFormat.FormatString = "f0";
            this.txtFci.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtFci.Properties.EditFormat.FormatString = "f0";
            this.txtFci.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtFci.Size = new System.Drawing.Size(259, 17);
            this.txtFci.TabIndex = 39;
            // 
            // cmdGetArquivoFciItem
            // 
            this.cmdGetArquivoFciItem.Location = new System.Drawing.Point(555, 27);
            this.cmdGetArquivoFciItem.Name = "cmdGetArquivoFciItem";
            this.cmdGetArquivoFciItem.Size = new System.Drawing.Size(16, 15);
            this.cmdGetArquivoFciItem.SupportTextSource.AllowPrePopulate = false;
            this.cmdGetArquivoFciItem.SupportTextSource.KeyDataColumnIndex = 0;
            this.cmdGetArquivoFciItem.SupportTextSource.KeyDataSourceFormID = "";
            this.cmdGetArquivoFciItem.SupportTextSource.KeyDataSourceFormUniqueID = "";
            this.cmdGetArquivoFciItem.SupportTextSource.PopulationMode = Nampula.UI.TextModificationPopulationModeEnum.tmpm_Manual;
            this.cmdGetArquivoFciItem.TabIndex = 40;
            this.cmdGetArquivoFciItem.Click += new System.EventHandler(this.cmdGetArquivoFciItem_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(93, 59);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 19);
            this.cmdCancel.SupportTextSource.AllowPrePopulate = false;
            this.cmdCancel.SupportTextSource.KeyDataColumnIndex = 0;
            this.cmdCancel.SupportTextSource.KeyDataSourceFormID = "";
            this.cmdCancel.SupportTextSource.KeyDataSourceFormUniqueID = "";
            this.cmdCancel.SupportTextSource.PopulationMode = Nampula.UI.TextModificationPopulationModeEnum.tmpm_Manual;
            this.cmdCancel.TabIndex = 42;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(12, 59);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 19);
            this.cmdOk.SupportTextSource.AllowPrePopulate = false;
            this.cmdOk.SupportTextSource.KeyDataColumnIndex = 0;
            this.cmdOk.SupportTextSource.KeyDataSourceFormID = "";
            this.cmdOk.SupportTextSource.KeyDataSourceFormUniqueID = "";
            this.cmdOk.SupportTextSource.PopulationMode = Nampula.UI.TextModificationPopulationModeEnum.tmpm_Manual;
            this.cmdOk.TabIndex = 41;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // lblNumFCI
            // 
            this.lblNumFCI.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblNumFCI.LinkedTo = null;
            this.lblNumFCI.Location = new System.Drawing.Point(290, 9);
            this.lblNumFCI.Name = "lblNumFCI";
            this.lblNumFCI.Size = new System.Drawing.Size(91, 17);
            this.lblNumFCI.TabIndex = 43;
            this.lblNumFCI.Text = "Número FCI";
            // 
            // frmFci
            // 
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(578, 90);
            this.Controls.Add(this.lblNumFCI);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.cmdGetArquivoFciItem);
            this.Controls.Add(this.txtFci);
            this.Controls.Add(this.lblDescItem);
            this.Controls.Add(this.txtDescItem);
            this.Controls.Add(this.lblCodMercadoria);
            this.Controls.Add(this.txtCodMercadoria);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFci";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ficha de Conteúdo de Importação (FCI)";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.txtCodMercadoria.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFci.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
