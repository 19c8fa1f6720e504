namespace InvoiceOne.UI.Settings
{
    partial class CasasDecimaisForm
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
            this.okButton = new Nampula.UI.Button();
            this.cancelButton = new Nampula.UI.Button();
            this.lblPathToSend = new Nampula.UI.StaticText();
            this.editorDeQuantidade = new Nampula.UI.EditText();
            this.staticText1 = new Nampula.UI.StaticText();
            this.editorDePreco = new Nampula.UI.EditText();
            this.staticText2 = new Nampula.UI.StaticText();
            this.editorDeTotal = new Nampula.UI.EditText();
            this.labelDeCasasDoSap = new Nampula.UI.StaticText();
            this.labelQuantidadeDoSap = new Nampula.UI.StaticText();
            this.labelPrecoDoSap = new Nampula.UI.StaticText();
            this.labelTotalDoSap = new Nampula.UI.StaticText();
            this.labelTotalDoSefaz = new Nampula.UI.StaticText();
            this.labelPrecoDaSefaz = new Nampula.UI.StaticText();
            this.labelQuantidadeDaSefaz = new Nampula.UI.StaticText();
            this.labelDeCasasDoSefaz = new Nampula.UI.StaticText();
            this.staticText3 = new Nampula.UI.StaticText();
            this.calcularValoDaLinhaDoDocumentoCheckBox = new Nampula.UI.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.editorDeQuantidade.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editorDePreco.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editorDeTotal.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.Location = new System.Drawing.Point(8, 136);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 19);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "Ok";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.Location = new System.Drawing.Point(89, 136);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 19);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // lblPathToSend
            // 
            this.lblPathToSend.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPathToSend.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblPathToSend.LinkedTo = this.editorDeQuantidade;
            this.lblPathToSend.Location = new System.Drawing.Point(19, 26);
            this.lblPathToSend.Name = "lblPathToSend";
            this.lblPathToSend.Size = new System.Drawing.Size(344, 17);
            this.lblPathToSend.TabIndex = 17;
            this.lblPathToSend.Text = "Casas Decimais p/ Quantidade";
            // 
            // editorDeQuantidade
            // 
            this.editorDeQuantidade.DataSourceInformation = null;
            this.editorDeQuantidade.DataType = Nampula.UI.BoDataType.dt_SHORT_NUMBER;
            this.editorDeQuantidade.Location = new System.Drawing.Point(363, 26);
            this.editorDeQuantidade.Name = "editorDeQuantidade";
            this.editorDeQuantidade.Properties.AllowMouseWheel = false;
            this.editorDeQuantidade.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editorDeQuantidade.Properties.Appearance.Options.UseFont = true;
            this.editorDeQuantidade.Properties.Appearance.Options.UseTextOptions = true;
            this.editorDeQuantidade.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.editorDeQuantidade.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDeQuantidade.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editorDeQuantidade.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editorDeQuantidade.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.editorDeQuantidade.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editorDeQuantidade.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editorDeQuantidade.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDeQuantidade.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editorDeQuantidade.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editorDeQuantidade.Properties.AutoHeight = false;
            this.editorDeQuantidade.Properties.DisplayFormat.FormatString = "f0";
            this.editorDeQuantidade.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDeQuantidade.Properties.EditFormat.FormatString = "f0";
            this.editorDeQuantidade.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDeQuantidade.Properties.Mask.EditMask = "f0";
            this.editorDeQuantidade.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.editorDeQuantidade.Size = new System.Drawing.Size(88, 17);
            this.editorDeQuantidade.TabIndex = 18;
            // 
            // staticText1
            // 
            this.staticText1.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText1.LinkedTo = this.editorDePreco;
            this.staticText1.Location = new System.Drawing.Point(19, 49);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(344, 17);
            this.staticText1.TabIndex = 19;
            this.staticText1.Text = "Casas Decimais p/ Preço";
            // 
            // editorDePreco
            // 
            this.editorDePreco.DataSourceInformation = null;
            this.editorDePreco.DataType = Nampula.UI.BoDataType.dt_SHORT_NUMBER;
            this.editorDePreco.Location = new System.Drawing.Point(363, 49);
            this.editorDePreco.Name = "editorDePreco";
            this.editorDePreco.Properties.AllowMouseWheel = false;
            this.editorDePreco.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editorDePreco.Properties.Appearance.Options.UseFont = true;
            this.editorDePreco.Properties.Appearance.Options.UseTextOptions = true;
            this.editorDePreco.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.editorDePreco.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDePreco.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editorDePreco.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editorDePreco.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.editorDePreco.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editorDePreco.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editorDePreco.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDePreco.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editorDePreco.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editorDePreco.Properties.AutoHeight = false;
            this.editorDePreco.Properties.DisplayFormat.FormatString = "f0";
            this.editorDePreco.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDePreco.Properties.EditFormat.FormatString = "f0";
            this.editorDePreco.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDePreco.Properties.Mask.EditMask = "f0";
            this.editorDePreco.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.editorDePreco.Size = new System.Drawing.Size(88, 17);
            this.editorDePreco.TabIndex = 20;
            // 
            // staticText2
            // 
            this.staticText2.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText2.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText2.LinkedTo = this.editorDeTotal;
            this.staticText2.Location = new System.Drawing.Point(19, 72);
            this.staticText2.Name = "staticText2";
            this.staticText2.Size = new System.Drawing.Size(344, 17);
            this.staticText2.TabIndex = 21;
            this.staticText2.Text = "Casas Decimais p/ Total";
            // 
            // editorDeTotal
            // 
            this.editorDeTotal.DataSourceInformation = null;
            this.editorDeTotal.DataType = Nampula.UI.BoDataType.dt_SHORT_NUMBER;
            this.editorDeTotal.Location = new System.Drawing.Point(363, 72);
            this.editorDeTotal.Name = "editorDeTotal";
            this.editorDeTotal.Properties.AllowMouseWheel = false;
            this.editorDeTotal.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editorDeTotal.Properties.Appearance.Options.UseFont = true;
            this.editorDeTotal.Properties.Appearance.Options.UseTextOptions = true;
            this.editorDeTotal.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.editorDeTotal.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDeTotal.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editorDeTotal.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editorDeTotal.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.editorDeTotal.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editorDeTotal.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editorDeTotal.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.editorDeTotal.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editorDeTotal.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editorDeTotal.Properties.AutoHeight = false;
            this.editorDeTotal.Properties.DisplayFormat.FormatString = "f0";
            this.editorDeTotal.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDeTotal.Properties.EditFormat.FormatString = "f0";
            this.editorDeTotal.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editorDeTotal.Properties.Mask.EditMask = "f0";
            this.editorDeTotal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.editorDeTotal.Size = new System.Drawing.Size(88, 17);
            this.editorDeTotal.TabIndex = 22;
            // 
            // labelDeCasasDoSap
            // 
            this.labelDeCasasDoSap.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelDeCasasDoSap.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDeCasasDoSap.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.labelDeCasasDoSap.LinkedTo = null;
            this.labelDeCasasDoSap.Location = new System.Drawing.Point(201, 7);
            this.labelDeCasasDoSap.Name = "labelDeCasasDoSap";
            this.labelDeCasasDoSap.Size = new System.Drawing.Size(53, 18);
            this.labelDeCasasDoSap.TabIndex = 23;
            this.labelDeCasasDoSap.Text = "Do SAP";
            this.labelDeCasasDoSap.Click += new System.EventHandler(this.labelDeCasasDoSap_Click);
            // 
            // labelQuantidadeDoSap
            // 
            this.labelQuantidadeDoSap.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelQuantidadeDoSap.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.labelQuantidadeDoSap.LinkedTo = null;
            this.labelQuantidadeDoSap.Location = new System.Drawing.Point(201, 25);
            this.labelQuantidadeDoSap.Name = "labelQuantidadeDoSap";
            this.labelQuantidadeDoSap.Size = new System.Drawing.Size(53, 13);
            this.labelQuantidadeDoSap.TabIndex = 24;
            this.labelQuantidadeDoSap.Text = "#";
            // 
            // labelPrecoDoSap
            // 
            this.labelPrecoDoSap.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrecoDoSap.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.labelPrecoDoSap.LinkedTo = null;
            this.labelPrecoDoSap.Location = new System.Drawing.Point(201, 47);
            this.labelPrecoDoSap.Name = "labelPrecoDoSap";
            this.labelPrecoDoSap.Size = new System.Drawing.Size(53, 13);
            this.labelPrecoDoSap.TabIndex = 25;
            this.labelPrecoDoSap.Text = "#";
            // 
            // labelTotalDoSap
            // 
            this.labelTotalDoSap.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTotalDoSap.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.labelTotalDoSap.LinkedTo = null;
            this.labelTotalDoSap.Location = new System.Drawing.Point(201, 72);
            this.labelTotalDoSap.Name = "labelTotalDoSap";
            this.labelTotalDoSap.Size = new System.Drawing.Size(53, 13);
            this.labelTotalDoSap.TabIndex = 26;
            this.labelTotalDoSap.Text = "#";
            // 
            // labelTotalDoSefaz
            // 
            this.labelTotalDoSefaz.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTotalDoSefaz.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.labelTotalDoSefaz.LinkedTo = null;
            this.labelTotalDoSefaz.Location = new System.Drawing.Point(274, 72);
            this.labelTotalDoSefaz.Name = "labelTotalDoSefaz";
            this.labelTotalDoSefaz.Size = new System.Drawing.Size(53, 13);
            this.labelTotalDoSefaz.TabIndex = 30;
            this.labelTotalDoSefaz.Text = "#";
            // 
            // labelPrecoDaSefaz
            // 
            this.labelPrecoDaSefaz.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrecoDaSefaz.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.labelPrecoDaSefaz.LinkedTo = null;
            this.labelPrecoDaSefaz.Location = new System.Drawing.Point(274, 47);
            this.labelPrecoDaSefaz.Name = "labelPrecoDaSefaz";
            this.labelPrecoDaSefaz.Size = new System.Drawing.Size(53, 13);
            this.labelPrecoDaSefaz.TabIndex = 29;
            this.labelPrecoDaSefaz.Text = "#";
            // 
            // labelQuantidadeDaSefaz
            // 
            this.labelQuantidadeDaSefaz.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelQuantidadeDaSefaz.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.labelQuantidadeDaSefaz.LinkedTo = null;
            this.labelQuantidadeDaSefaz.Location = new System.Drawing.Point(274, 25);
            this.labelQuantidadeDaSefaz.Name = "labelQuantidadeDaSefaz";
            this.labelQuantidadeDaSefaz.Size = new System.Drawing.Size(53, 13);
            this.labelQuantidadeDaSefaz.TabIndex = 28;
            this.labelQuantidadeDaSefaz.Text = "#";
            // 
            // labelDeCasasDoSefaz
            // 
            this.labelDeCasasDoSefaz.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelDeCasasDoSefaz.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDeCasasDoSefaz.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.labelDeCasasDoSefaz.LinkedTo = null;
            this.labelDeCasasDoSefaz.Location = new System.Drawing.Point(274, 7);
            this.labelDeCasasDoSefaz.Name = "labelDeCasasDoSefaz";
            this.labelDeCasasDoSefaz.Size = new System.Drawing.Size(70, 18);
            this.labelDeCasasDoSefaz.TabIndex = 27;
            this.labelDeCasasDoSefaz.Text = "Da SEFAZ";
            this.labelDeCasasDoSefaz.Click += new System.EventHandler(this.labelDeCasasDoSefaz_Click);
            // 
            // staticText3
            // 
            this.staticText3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.staticText3.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText3.ForeColor = System.Drawing.Color.Red;
            this.staticText3.LinkedTo = null;
            this.staticText3.Location = new System.Drawing.Point(19, 116);
            this.staticText3.Name = "staticText3";
            this.staticText3.Size = new System.Drawing.Size(412, 18);
            this.staticText3.TabIndex = 31;
            this.staticText3.Text = "O número de casas decimais não pode ser maior do que o valor da SEFAZ";
            // 
            // calcularValoDaLinhaDoDocumentoCheckBox
            // 
            this.calcularValoDaLinhaDoDocumentoCheckBox.AutoSize = true;
            this.calcularValoDaLinhaDoDocumentoCheckBox.DataSourceInformation = null;
            this.calcularValoDaLinhaDoDocumentoCheckBox.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.calcularValoDaLinhaDoDocumentoCheckBox.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.calcularValoDaLinhaDoDocumentoCheckBox.Location = new System.Drawing.Point(22, 92);
            this.calcularValoDaLinhaDoDocumentoCheckBox.Name = "calcularValoDaLinhaDoDocumentoCheckBox";
            this.calcularValoDaLinhaDoDocumentoCheckBox.Size = new System.Drawing.Size(275, 17);
            this.calcularValoDaLinhaDoDocumentoCheckBox.TabIndex = 32;
            this.calcularValoDaLinhaDoDocumentoCheckBox.Text = "Calcular Preço unitário (Valor Produto / Quantidade)";
            this.calcularValoDaLinhaDoDocumentoCheckBox.UseVisualStyleBackColor = true;
            // 
            // CasasDecimaisForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(473, 162);
            this.Controls.Add(this.calcularValoDaLinhaDoDocumentoCheckBox);
            this.Controls.Add(this.staticText3);
            this.Controls.Add(this.labelTotalDoSefaz);
            this.Controls.Add(this.labelPrecoDaSefaz);
            this.Controls.Add(this.labelQuantidadeDaSefaz);
            this.Controls.Add(this.labelDeCasasDoSefaz);
            this.Controls.Add(this.labelTotalDoSap);
            this.Controls.Add(this.labelPrecoDoSap);
            this.Controls.Add(this.labelQuantidadeDoSap);
            this.Controls.Add(this.labelDeCasasDoSap);
            this.Controls.Add(this.staticText2);
            this.Controls.Add(this.editorDeTotal);
            this.Controls.Add(this.staticText1);
            this.Controls.Add(this.editorDePreco);
            this.Controls.Add(this.lblPathToSend);
            this.Controls.Add(this.editorDeQuantidade);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.ShowIcon = false;
            this.Name = "CasasDecimaisForm";
            this.Text = "Usar números de casas fixas";
            this.Load += new System.EventHandler(this.CasasDecimaisForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.editorDeQuantidade.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editorDePreco.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editorDeTotal.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        private Nampula.UI.StaticText lblPathToSend;
        private Nampula.UI.EditText editorDeQuantidade;
        private Nampula.UI.StaticText staticText1;
        private Nampula.UI.EditText editorDePreco;
        private Nampula.UI.StaticText staticText2;
        private Nampula.UI.EditText editorDeTotal;
        private Nampula.UI.StaticText labelDeCasasDoSap;
        private Nampula.UI.StaticText labelQuantidadeDoSap;
        private Nampula.UI.StaticText labelPrecoDoSap;
        private Nampula.UI.StaticText labelTotalDoSap;
        private Nampula.UI.StaticText labelTotalDoSefaz;
        private Nampula.UI.StaticText labelPrecoDaSefaz;
        private Nampula.UI.StaticText labelQuantidadeDaSefaz;
        private Nampula.UI.StaticText labelDeCasasDoSefaz;
        private Nampula.UI.StaticText staticText3;
        private Nampula.UI.CheckBox calcularValoDaLinhaDoDocumentoCheckBox;
    }
}
