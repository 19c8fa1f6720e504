namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    public partial class UtilizacaoDeExportacaoForm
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            btnCancel = new Nampula.UI.Button();
            btnOk = new Nampula.UI.Button();
            utilizacaoDescEdit = new Nampula.UI.EditTextButton();
            utilizacaoEdit = new Nampula.UI.EditText();
            lblUtilizacao = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)utilizacaoDescEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)utilizacaoEdit.Properties).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnCancel.Location = new System.Drawing.Point(93, 69);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 71;
            btnCancel.Text = "Cancelar";
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnOk.Location = new System.Drawing.Point(12, 69);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 72;
            btnOk.Text = "Ok";
            btnOk.Click += btnOk_Click;
            // 
            // utilizacaoDescEdit
            // 
            utilizacaoDescEdit.DataSourceInformation = null;
            utilizacaoDescEdit.Location = new System.Drawing.Point(121, 22);
            utilizacaoDescEdit.Name = "utilizacaoDescEdit";
            utilizacaoDescEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            utilizacaoDescEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            utilizacaoDescEdit.Properties.Appearance.Options.UseBackColor = true;
            utilizacaoDescEdit.Properties.Appearance.Options.UseFont = true;
            utilizacaoDescEdit.Properties.Appearance.Options.UseTextOptions = true;
            utilizacaoDescEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            utilizacaoDescEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            utilizacaoDescEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            utilizacaoDescEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            utilizacaoDescEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            utilizacaoDescEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            utilizacaoDescEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            utilizacaoDescEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            utilizacaoDescEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            utilizacaoDescEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            utilizacaoDescEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            utilizacaoDescEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            utilizacaoDescEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            utilizacaoDescEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            utilizacaoDescEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            utilizacaoDescEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            utilizacaoDescEdit.Properties.AutoHeight = false;
            utilizacaoDescEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            utilizacaoDescEdit.Properties.DisplayFormat.FormatString = "f0";
            utilizacaoDescEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            utilizacaoDescEdit.Properties.EditFormat.FormatString = "f0";
            utilizacaoDescEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            utilizacaoDescEdit.Size = new System.Drawing.Size(268, 17);
            utilizacaoDescEdit.TabIndex = 74;
            // 
            // utilizacaoEdit
            // 
            utilizacaoEdit.DataSourceInformation = null;
            utilizacaoEdit.Location = new System.Drawing.Point(69, 22);
            utilizacaoEdit.Name = "utilizacaoEdit";
            utilizacaoEdit.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            utilizacaoEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            utilizacaoEdit.Properties.Appearance.Options.UseBackColor = true;
            utilizacaoEdit.Properties.Appearance.Options.UseFont = true;
            utilizacaoEdit.Properties.Appearance.Options.UseTextOptions = true;
            utilizacaoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            utilizacaoEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            utilizacaoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            utilizacaoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            utilizacaoEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            utilizacaoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            utilizacaoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            utilizacaoEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            utilizacaoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            utilizacaoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            utilizacaoEdit.Properties.AutoHeight = false;
            utilizacaoEdit.Properties.DisplayFormat.FormatString = "f0";
            utilizacaoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            utilizacaoEdit.Properties.EditFormat.FormatString = "f0";
            utilizacaoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            utilizacaoEdit.Size = new System.Drawing.Size(46, 17);
            utilizacaoEdit.TabIndex = 73;
            // 
            // lblUtilizacao
            // 
            lblUtilizacao.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblUtilizacao.LinkedTo = utilizacaoEdit;
            lblUtilizacao.Location = new System.Drawing.Point(12, 22);
            lblUtilizacao.Name = "lblUtilizacao";
            lblUtilizacao.Size = new System.Drawing.Size(57, 17);
            lblUtilizacao.TabIndex = 75;
            lblUtilizacao.Text = "Utilização";
            // 
            // UtilizacaoDeExportacaoForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(401, 104);
            Controls.Add(utilizacaoDescEdit);
            Controls.Add(utilizacaoEdit);
            Controls.Add(lblUtilizacao);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Name = "UtilizacaoDeExportacaoForm";
            Text = "Utilizações de exportação indireta";
            ((System.ComponentModel.ISupportInitialize)utilizacaoDescEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)utilizacaoEdit.Properties).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private Nampula.UI.Button btnCancel;
        private Nampula.UI.Button btnOk;
        private Nampula.UI.EditTextButton utilizacaoDescEdit;
        private Nampula.UI.EditText utilizacaoEdit;
        private Nampula.UI.StaticText lblUtilizacao;
    }
}
