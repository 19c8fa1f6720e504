/*
 * A dialog that asks for a start and an end date, with both editors set to today's date. Ok reads
 * the editors into DataInicio and DataFim, sets DialogResult to OK and closes the form. Cancel
 * closes it with DialogResult Cancel. If an editor is empty, the read throws, the error is shown,
 * and the dialog stays open. Until Ok succeeds, both properties keep DateTime's default value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.Resumo
{
    public class PeriodoResumoForm : Nampula.UI.Form
    {
        private IContainer components;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.StaticText dataFimStr;
        private Nampula.UI.EditText dataFimEdit;
        private Nampula.UI.StaticText dataInicioStr;
        private Nampula.UI.EditText dataInicioEdit;

        #region Propriedades Públicas
        public DateTime DataInicio { get; set; }
        public DateTime DataFim { get; set; }
        #endregion
        public PeriodoResumoForm()
        {
            this.InitializeComponent();

            this.dataInicioEdit.EditValue = DateTime.Now.Date;
            this.dataFimEdit.EditValue = DateTime.Now.Date;

        }

        #region Eventos de Controles

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception erro)
            {
                this.ShowMessageError(erro, false);
            }
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // If the start date is read but the end date then throws, DataInicio is already
                // updated while DataFim is not.
                this.DataInicio = this.GetDateOrNull(this.dataInicioEdit.EditValue);
                this.DataFim = this.GetDateOrNull(this.dataFimEdit.EditValue);

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception erro)
            {
                ShowMessageError(erro, false);
            }
        }

        /// <summary>
        /// Never returns null. A null or whitespace value throws, and any other value is converted
        /// with To&lt;DateTime&gt;.
        /// </summary>
        private DateTime GetDateOrNull(object dateValue)
        {
            if (dateValue == null || string.IsNullOrWhiteSpace(dateValue.ToString()))
            {
                throw new Exception("Data não informada!");
            }

            return dateValue.To<DateTime>();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both date editors use the same regex mask, which takes day/month/year with a two- or
        /// four-digit year, such as 5/3/24 or 31/12/2024.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdCancel = new Nampula.UI.Button();
            this.cmdOk = new Nampula.UI.Button();
            this.dataFimStr = new Nampula.UI.StaticText();
            this.dataFimEdit = new Nampula.UI.EditText();
            this.dataInicioStr = new Nampula.UI.StaticText();
            this.dataInicioEdit = new Nampula.UI.EditText();
            ((ISupportInitialize)(this.dataFimEdit.Properties)).BeginInit();
            ((ISupportInitialize)(this.dataInicioEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cmdCancel.Location = new Point(93, 46);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 19);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cmdOk.Location = new Point(12, 46);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new Size(75, 19);
            this.cmdOk.TabIndex = 6;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new EventHandler(this.cmdOk_Click);
            // 
            // dataFimStr
            // 
            this.dataFimStr.ForeColor = Color.FromArgb(40, 40, 40);
            this.dataFimStr.LinkedTo = this.dataFimEdit;
            this.dataFimStr.Location = new Point(241, 12);
            this.dataFimStr.Name = "dataFimStr";
            this.dataFimStr.Size = new Size(109, 17);
            this.dataFimStr.TabIndex = 18;
            this.dataFimStr.Text = "Data de Término";
            // 
            // dataFimEdit
            // 
            this.dataFimEdit.DataSourceInformation = null;
            this.dataFimEdit.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.dataFimEdit.Location = new Point(350, 12);
            this.dataFimEdit.Name = "dataFimEdit";
            this.dataFimEdit.Properties.AllowMouseWheel = false;
            this.dataFimEdit.Properties.Appearance.BackColor = SystemColors.Window;
            this.dataFimEdit.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            this.dataFimEdit.Properties.Appearance.Options.UseBackColor = true;
            this.dataFimEdit.Properties.Appearance.Options.UseFont = true;
            this.dataFimEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.dataFimEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataFimEdit.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            this.dataFimEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.dataFimEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.dataFimEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.dataFimEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataFimEdit.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            this.dataFimEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.dataFimEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.dataFimEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.dataFimEdit.Properties.AppearanceFocused.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataFimEdit.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            this.dataFimEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.dataFimEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.dataFimEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.dataFimEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataFimEdit.Properties.AutoHeight = false;
            this.dataFimEdit.Properties.DisplayFormat.FormatString = "d";
            this.dataFimEdit.Properties.DisplayFormat.FormatType = FormatType.DateTime;
            this.dataFimEdit.Properties.EditFormat.FormatString = "d";
            this.dataFimEdit.Properties.EditFormat.FormatType = FormatType.DateTime;
            this.dataFimEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.dataFimEdit.Properties.Mask.MaskType = MaskType.RegEx;
            this.dataFimEdit.Properties.Mask.ShowPlaceHolders = false;
            this.dataFimEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.dataFimEdit.Size = new Size(100, 17);
            this.dataFimEdit.TabIndex = 17;
            // 
            // dataInicioStr
            // 
            this.dataInicioStr.ForeColor = Color.FromArgb(40, 40, 40);
            this.dataInicioStr.LinkedTo = this.dataInicioEdit;
            this.dataInicioStr.Location = new Point(12, 12);
            this.dataInicioStr.Name = "dataInicioStr";
            this.dataInicioStr.Size = new Size(107, 17);
            this.dataInicioStr.TabIndex = 16;
            this.dataInicioStr.Text = "Data de Inicio";
            // 
            // dataInicioEdit
            // 
            this.dataInicioEdit.DataSourceInformation = null;
            this.dataInicioEdit.DataType = Nampula.UI.BoDataType.dt_DATE;
            this.dataInicioEdit.Location = new Point(119, 12);
            this.dataInicioEdit.Name = "dataInicioEdit";
            this.dataInicioEdit.Properties.AllowMouseWheel = false;
            this.dataInicioEdit.Properties.Appearance.BackColor = SystemColors.Window;
            this.dataInicioEdit.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            this.dataInicioEdit.Properties.Appearance.Options.UseBackColor = true;
            this.dataInicioEdit.Properties.Appearance.Options.UseFont = true;
            this.dataInicioEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.dataInicioEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataInicioEdit.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            this.dataInicioEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.dataInicioEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.dataInicioEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.dataInicioEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataInicioEdit.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            this.dataInicioEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.dataInicioEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.dataInicioEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.dataInicioEdit.Properties.AppearanceFocused.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataInicioEdit.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            this.dataInicioEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.dataInicioEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.dataInicioEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.dataInicioEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = HorzAlignment.Near;
            this.dataInicioEdit.Properties.AutoHeight = false;
            this.dataInicioEdit.Properties.DisplayFormat.FormatString = "d";
            this.dataInicioEdit.Properties.DisplayFormat.FormatType = FormatType.DateTime;
            this.dataInicioEdit.Properties.EditFormat.FormatString = "d";
            this.dataInicioEdit.Properties.EditFormat.FormatType = FormatType.DateTime;
            this.dataInicioEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            this.dataInicioEdit.Properties.Mask.MaskType = MaskType.RegEx;
            this.dataInicioEdit.Properties.Mask.ShowPlaceHolders = false;
            this.dataInicioEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.dataInicioEdit.Size = new Size(100, 17);
            this.dataInicioEdit.TabIndex = 15;
            // 
            // PeriodoResumoForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(473, 77);
            this.Controls.Add(this.dataFimStr);
            this.Controls.Add(this.dataFimEdit);
            this.Controls.Add(this.dataInicioStr);
            this.Controls.Add(this.dataInicioEdit);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Name = "PeriodoResumoForm";
            this.Text = "Período";
            ((ISupportInitialize)(this.dataFimEdit.Properties)).EndInit();
            ((ISupportInitialize)(this.dataInicioEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
