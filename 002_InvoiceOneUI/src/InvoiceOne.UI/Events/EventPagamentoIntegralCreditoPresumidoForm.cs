/*
 * Builds the dialog's layout: two command buttons, a link button and six DevExpress-based edit
 * fields, each label tied to its field through LinkedTo. InitializeComponent also attaches the Ok,
 * Cancel and link click handlers; the constructor calls it before binding, since the binding code
 * uses these controls. Each editor's properties are set between BeginInit and EndInit while layout
 * stays suspended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    partial class EventPagamentoIntegralCreditoPresumidoForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null because InitializeComponent never creates it, so this branch
            // is skipped.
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
            cmdCancel = new Nampula.UI.Button();
            cmdOk = new Nampula.UI.Button();
            txtSerial = new Nampula.UI.EditTextButton();
            lnkDocEntry = new Nampula.UI.LinkedButton();
            lblInvoice = new Nampula.UI.StaticText();
            txtNumSeqEvent = new Nampula.UI.EditText();
            lblSequencial = new Nampula.UI.StaticText();
            txtBatchId = new Nampula.UI.EditText();
            txtProcessBatchId = new Nampula.UI.EditText();
            txtCompanyId = new Nampula.UI.EditText();
            txtCompanyName = new Nampula.UI.EditTextButton();
            lblProcessBatchId = new Nampula.UI.StaticText();
            lblBatchId = new Nampula.UI.StaticText();
            lblCompany = new Nampula.UI.StaticText();
            ((ISupportInitialize)(txtSerial.Properties)).BeginInit();
            ((ISupportInitialize)(txtNumSeqEvent.Properties)).BeginInit();
            ((ISupportInitialize)(txtBatchId.Properties)).BeginInit();
            ((ISupportInitialize)(txtProcessBatchId.Properties)).BeginInit();
            ((ISupportInitialize)(txtCompanyId.Properties)).BeginInit();
            ((ISupportInitialize)(txtCompanyName.Properties)).BeginInit();
            SuspendLayout();
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            cmdCancel.Location = new System.Drawing.Point(108, 98);
            cmdCancel.Margin = new Padding(10, 9, 10, 9);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(80, 23);
            cmdCancel.TabIndex = 9;
            cmdCancel.Text = "Cancelar";
            cmdCancel.Click += new EventHandler(cmdCancel_Click);
            // 
            // cmdOk
            // 
            cmdOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            cmdOk.Location = new System.Drawing.Point(19, 98);
            cmdOk.Margin = new Padding(10, 9, 10, 9);
            cmdOk.Name = "cmdOk";
            cmdOk.Size = new System.Drawing.Size(81, 23);
            cmdOk.TabIndex = 8;
            cmdOk.Text = "Ok";
            cmdOk.Click += new EventHandler(cmdOk_Click);
            // 
            // txtSerial
            // 
            txtSerial.DataSourceInformation = null;
            txtSerial.Location = new System.Drawing.Point(422, 62);
            txtSerial.Margin = new Padding(4);
            txtSerial.Name = "txtSerial";
            txtSerial.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtSerial.Properties.Appearance.Options.UseFont = true;
            txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AutoHeight = false;
            txtSerial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            txtSerial.Properties.DisplayFormat.FormatString = "f0";
            txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Properties.EditFormat.FormatString = "f0";
            txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Size = new System.Drawing.Size(171, 17);
            txtSerial.TabIndex = 10073;
            // 
            // lnkDocEntry
            // 
            lnkDocEntry.LinkedTo = null;
            lnkDocEntry.Location = new System.Drawing.Point(395, 65);
            lnkDocEntry.Margin = new Padding(4);
            lnkDocEntry.Name = "lnkDocEntry";
            lnkDocEntry.Size = new System.Drawing.Size(19, 12);
            lnkDocEntry.TabIndex = 10072;
            lnkDocEntry.Text = "linkedButton1";
            lnkDocEntry.Click += lnkDocEntry_Click;
            // 
            // lblInvoice
            // 
            lblInvoice.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            lblInvoice.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblInvoice.LinkedTo = txtSerial;
            lblInvoice.Location = new System.Drawing.Point(288, 62);
            lblInvoice.Margin = new Padding(4, 0, 4, 0);
            lblInvoice.Name = "lblInvoice";
            lblInvoice.Size = new System.Drawing.Size(134, 17);
            lblInvoice.TabIndex = 10069;
            lblInvoice.Text = "Número da Nota";
            // 
            // txtNumSeqEvent
            // 
            txtNumSeqEvent.DataSourceInformation = null;
            txtNumSeqEvent.Enabled = false;
            txtNumSeqEvent.Location = new System.Drawing.Point(422, 34);
            txtNumSeqEvent.Margin = new Padding(4);
            txtNumSeqEvent.Name = "txtNumSeqEvent";
            txtNumSeqEvent.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AutoHeight = false;
            txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Size = new System.Drawing.Size(171, 17);
            txtNumSeqEvent.TabIndex = 10061;
            // 
            // lblSequencial
            // 
            lblSequencial.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            lblSequencial.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblSequencial.LinkedTo = txtNumSeqEvent;
            lblSequencial.Location = new System.Drawing.Point(285, 34);
            lblSequencial.Margin = new Padding(4, 0, 4, 0);
            lblSequencial.Name = "lblSequencial";
            lblSequencial.Size = new System.Drawing.Size(137, 17);
            lblSequencial.TabIndex = 10068;
            lblSequencial.Text = "N° Sequencial";
            // 
            // txtBatchId
            // 
            txtBatchId.DataSourceInformation = null;
            txtBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_TEXT;
            txtBatchId.Enabled = false;
            txtBatchId.Location = new System.Drawing.Point(129, 35);
            txtBatchId.Margin = new Padding(4);
            txtBatchId.Name = "txtBatchId";
            txtBatchId.Properties.AllowMouseWheel = false;
            txtBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtBatchId.Properties.Appearance.Options.UseFont = true;
            txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtBatchId.Properties.AutoHeight = false;
            txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Properties.EditFormat.FormatString = "f0";
            txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Size = new System.Drawing.Size(147, 17);
            txtBatchId.TabIndex = 10059;
            // 
            // txtProcessBatchId
            // 
            txtProcessBatchId.DataSourceInformation = null;
            txtProcessBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_TEXT;
            txtProcessBatchId.Location = new System.Drawing.Point(129, 62);
            txtProcessBatchId.Margin = new Padding(4);
            txtProcessBatchId.Name = "txtProcessBatchId";
            txtProcessBatchId.Properties.AllowMouseWheel = false;
            txtProcessBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtProcessBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AutoHeight = false;
            txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Size = new System.Drawing.Size(149, 17);
            txtProcessBatchId.TabIndex = 10066;
            // 
            // txtCompanyId
            // 
            txtCompanyId.DataSourceInformation = null;
            txtCompanyId.DataType = Nampula.UI.BoDataType.dt_LONG_TEXT;
            txtCompanyId.Location = new System.Drawing.Point(129, 8);
            txtCompanyId.Margin = new Padding(4);
            txtCompanyId.Name = "txtCompanyId";
            txtCompanyId.Properties.AllowMouseWheel = false;
            txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyId.Properties.Appearance.Options.UseFont = true;
            txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyId.Properties.AutoHeight = false;
            txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Properties.EditFormat.FormatString = "f0";
            txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Size = new System.Drawing.Size(147, 17);
            txtCompanyId.TabIndex = 10064;
            // 
            // txtCompanyName
            // 
            txtCompanyName.DataSourceInformation = null;
            txtCompanyName.Location = new System.Drawing.Point(286, 8);
            txtCompanyName.Margin = new Padding(4);
            txtCompanyName.Name = "txtCompanyName";
            txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyName.Properties.Appearance.Options.UseFont = true;
            txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AutoHeight = false;
            txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Properties.EditFormat.FormatString = "f0";
            txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Size = new System.Drawing.Size(307, 17);
            txtCompanyName.TabIndex = 10065;
            // 
            // lblProcessBatchId
            // 
            lblProcessBatchId.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            lblProcessBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblProcessBatchId.LinkedTo = txtBatchId;
            lblProcessBatchId.Location = new System.Drawing.Point(17, 35);
            lblProcessBatchId.Margin = new Padding(4, 0, 4, 0);
            lblProcessBatchId.Name = "lblProcessBatchId";
            lblProcessBatchId.Size = new System.Drawing.Size(112, 17);
            lblProcessBatchId.TabIndex = 10062;
            lblProcessBatchId.Text = "Lote do Evento";
            // 
            // lblBatchId
            // 
            lblBatchId.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            lblBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblBatchId.LinkedTo = txtProcessBatchId;
            lblBatchId.Location = new System.Drawing.Point(16, 62);
            lblBatchId.Margin = new Padding(4, 0, 4, 0);
            lblBatchId.Name = "lblBatchId";
            lblBatchId.Size = new System.Drawing.Size(113, 17);
            lblBatchId.TabIndex = 10063;
            lblBatchId.Text = "Número do Lote";
            // 
            // lblCompany
            // 
            lblCompany.Font = new System.Drawing.Font("Tahoma", 6.8592F);
            lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblCompany.LinkedTo = txtCompanyId;
            lblCompany.Location = new System.Drawing.Point(17, 8);
            lblCompany.Margin = new Padding(4, 0, 4, 0);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(112, 17);
            lblCompany.TabIndex = 10060;
            lblCompany.Text = "Empresa";
            // 
            // EventPagamentoIntegralCreditoPresumidoForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(610, 133);
            Controls.Add(txtSerial);
            Controls.Add(lnkDocEntry);
            Controls.Add(lblInvoice);
            Controls.Add(txtNumSeqEvent);
            Controls.Add(lblSequencial);
            Controls.Add(txtBatchId);
            Controls.Add(txtProcessBatchId);
            Controls.Add(txtCompanyId);
            Controls.Add(txtCompanyName);
            Controls.Add(lblProcessBatchId);
            Controls.Add(lblBatchId);
            Controls.Add(lblCompany);
            Controls.Add(cmdCancel);
            Controls.Add(cmdOk);
            Font = new System.Drawing.Font("Tahoma", 6.8592F);
            IconOptions.ShowIcon = false;
            Location = new System.Drawing.Point(15, 15);
            Margin = new Padding(5, 4, 5, 4);
            MaximumSize = new System.Drawing.Size(612, 166);
            MinimumSize = new System.Drawing.Size(612, 165);
            Name = "EventPagamentoIntegralCreditoPresumidoForm";
            Text = "Pagamento Integral Crédito Presumido";
            ((ISupportInitialize)(txtSerial.Properties)).EndInit();
            ((ISupportInitialize)(txtNumSeqEvent.Properties)).EndInit();
            ((ISupportInitialize)(txtBatchId.Properties)).EndInit();
            ((ISupportInitialize)(txtProcessBatchId.Properties)).EndInit();
            ((ISupportInitialize)(txtCompanyId.Properties)).EndInit();
            ((ISupportInitialize)(txtCompanyName.Properties)).EndInit();
            ResumeLayout(false);

        }

        #endregion

        private global::Nampula.UI.Button cmdCancel;
        private global::Nampula.UI.Button cmdOk;
        /// <summary>
        /// txtSerial and txtCompanyName are button editors that serve as the choose-from-list
        /// display fields.
        /// </summary>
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
    }
}
