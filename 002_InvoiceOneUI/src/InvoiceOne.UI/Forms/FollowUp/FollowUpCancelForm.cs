/*
 * Shows a dialog that collects either a written justification or, for an extemporaneous
 * cancellation, an authorization protocol for a follow-up. The constructor builds a translator
 * from the company language, lays out the controls and hides the protocol inputs. The checkbox can
 * also be hidden, which leaves only the reason path. Toggling the checkbox swaps which input is
 * shown. OK validates the active input, copies the values into the public properties and closes
 * with DialogResult OK; a failed check shows an error and leaves the dialog open.
 */
using System;
using InvoiceOne.UI.Language;
using Nampula.UI;
using SAPbouiCOM;
using SAPbobsCOM;
using TaxOne.Tipos;
using ComboBox = Nampula.UI.ComboBox;
using Form = Nampula.UI.Form;
using Button = Nampula.UI.Button;

namespace InvoiceOne.UI.FollowUp
{
    public class FollowUpCancelForm : Form
    {
        /// <summary>
        /// Assigned only when OK passes validation, so callers should read it after DialogResult is
        /// OK.
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// Empty when the checkbox is unchecked, because the OK handler clears the textbox before
        /// copying it.
        /// </summary>
        public string Protocol { get; set; }
        public bool IsExtemporaneous { get; set; }

        private readonly Tradutor _t;

        private System.ComponentModel.IContainer components = null;
        private Button cmdCancel;
        private Button cmdOk;
        private Nampula.UI.EditMemo txtReason;
        private Nampula.UI.StaticText lblReason;
        private Nampula.UI.StaticText lblProtocol;
        private Nampula.UI.EditText txtProtocol;
        private Nampula.UI.CheckBox chkCancellation;

        public FollowUpCancelForm(bool isChargeBack, bool disabled)
        {
            // The flag is true only when the company language is exactly ln_Portuguese_Br.
            var pTraduzir = ApplicationSAP.GetInstance().CompanySbo.language.ToString() == "ln_Portuguese_Br";
            _t = TradutorFactory.Criar("FollowUpCancelForm", pTraduzir);

            InitializeComponent();
            // Must run after InitializeComponent, because it writes to controls created there.
            AplicarTraducao();

            // The checkbox starts unchecked, so the protocol inputs start hidden until
            // CheckedChanged shows them.
            lblProtocol.Visible = txtProtocol.Visible = false;

            // Devoluções de Cliente não podem ser canceladas extemporaneamente,
            // Então, caso isChargeBack = true(o follow up é devolução), ocultar a checkbox de cancelamento extemporaneo
            if (isChargeBack)
            {
                chkCancellation.Visible = false;
            }

            // Either flag hides the checkbox, so the user can only submit a reason.
            if (disabled)
            {
                chkCancellation.Visible = false;
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The public properties are left untouched on cancel.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Each OK click derives the flag again from the checkbox, so an earlier failed
                // attempt leaves nothing behind.
                IsExtemporaneous = false;

                if (chkCancellation.Checked)
                {
                    IsExtemporaneous = true;

                    if (string.IsNullOrEmpty(txtProtocol.Text))
                        throw new Exception(_t.T("MsgErroProtocoloMinimo"));

                    CheckProtocolIsValid(txtProtocol.Text);
                }
                else
                {
                    // Clears any protocol typed before the box was unchecked, so it is not
                    // returned with a reason.
                    txtProtocol.Text = string.Empty;

                    if (string.IsNullOrEmpty(txtReason.Text))
                        throw new Exception(_t.T("MsgErroJustificativaObrigatoria"));

                    // A reason must reach 15 characters as measured by CheckMinLenght.
                    CheckMinLenght(txtReason.Text, 15);
                }

                IsExtemporaneous = IsExtemporaneous;
                Protocol = txtProtocol.Text;
                Reason = txtReason.Text;
                DialogResult = System.Windows.Forms.DialogResult.OK;

                Close();
            }
            catch (Exception ex)
            {
                // Validation failures land here, and Close is skipped so the user can correct the
                // input.
                ShowMessageError(ex, false);
            }
        }

        private void CheckMinLenght(string pText, int pMin)
        {
            // The length is taken after RemoveCharacter with the characters ><&'" and SafeTrim;
            // for example, "abc<>" is measured as fewer than 15 and throws.
            if (pText.RemoveCharacter("><&'\"", "").SafeTrim().Length < pMin)
            {
                throw new Exception(_t.T("MsgErroJustificativaMinima"));
            }
        }

        /// <summary>
        /// This method is static, so it builds its own translator instead of using _t.
        /// </summary>
        private static void CheckProtocolIsValid(string pProtocol)
        {
            var pTraduzir = ApplicationSAP.GetInstance().CompanySbo.language.ToString() == "ln_Portuguese_Br";
            var t = TradutorFactory.Criar("FollowUpCancelForm", pTraduzir);

            var length = pProtocol.SafeTrim().Length;
            // The protocol length is taken after SafeTrim, and fewer than 15 characters throws.
            if (!pProtocol.Equals(null) && (length < 15))
            {
                throw new Exception(t.T("MsgErroProtocoloMinimo"));
            }
        }

        private void chkCancellation_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Reason and protocol inputs are shown exclusively, depending on the checkbox.
                txtReason.Visible = lblReason.Visible = !chkCancellation.Checked;

                lblProtocol.Visible = txtProtocol.Visible = chkCancellation.Checked;
                txtProtocol.Focus();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void AplicarTraducao()
        {
            lblReason.Text = _t.T("lblReason");
            lblProtocol.Text = _t.T("lblProtocol");
            chkCancellation.Text = _t.T("chkCancellation");
            cmdOk.Text = _t.T("");
            cmdCancel.Text = _t.T("cmdCancel");
        }

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Also wires the Click and CheckedChanged handlers that drive validation and visibility.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdOk = new Button();
            this.cmdCancel = new Button();
            this.txtReason = new Nampula.UI.EditMemo();
            this.lblReason = new Nampula.UI.StaticText();
            this.lblProtocol = new Nampula.UI.StaticText();
            this.txtProtocol = new Nampula.UI.EditText();
            this.chkCancellation = new Nampula.UI.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.txtReason.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProtocol.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdOk.Location = new System.Drawing.Point(9, 146);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 0;
            this.cmdOk.Text = "Ok";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdCancel.Location = new System.Drawing.Point(90, 146);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 0;
            this.cmdCancel.Text = "Cancelar";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // txtReason
            // 
            this.txtReason.DataSourceInformation = null;
            this.txtReason.Location = new System.Drawing.Point(12, 31);
            this.txtReason.Name = "txtReason";
            this.txtReason.Size = new System.Drawing.Size(513, 96);
            this.txtReason.TabIndex = 0;
            // 
            // lblReason
            // 
            this.lblReason.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblReason.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReason.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblReason.LinkedTo = null;
            this.lblReason.Location = new System.Drawing.Point(9, 16);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(64, 13);
            this.lblReason.TabIndex = 2;
            this.lblReason.Text = "Justificativa";
            // 
            // lblProtocol
            // 
            this.lblProtocol.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProtocol.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProtocol.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.lblProtocol.LinkedTo = null;
            this.lblProtocol.Location = new System.Drawing.Point(12, 61);
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.Size = new System.Drawing.Size(133, 13);
            this.lblProtocol.TabIndex = 51;
            this.lblProtocol.Text = "Protocolo de Autorização:";
            // 
            // txtProtocol
            // 
            this.txtProtocol.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtocol.DataSourceInformation = null;
            this.txtProtocol.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            this.txtProtocol.Location = new System.Drawing.Point(151, 58);
            this.txtProtocol.MinimumSize = new System.Drawing.Size(4, 4);
            this.txtProtocol.Name = "txtProtocol";
            this.txtProtocol.Properties.AllowMouseWheel = false;
            this.txtProtocol.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtProtocol.Properties.Appearance.Options.UseFont = true;
            this.txtProtocol.Properties.Appearance.Options.UseTextOptions = true;
            this.txtProtocol.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtProtocol.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtProtocol.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtProtocol.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtProtocol.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.txtProtocol.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtProtocol.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtProtocol.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.txtProtocol.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtProtocol.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtProtocol.Properties.AutoHeight = false;
            this.txtProtocol.Properties.DisplayFormat.FormatString = "f0";
            this.txtProtocol.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProtocol.Properties.EditFormat.FormatString = "f0";
            this.txtProtocol.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProtocol.Size = new System.Drawing.Size(217, 17);
            this.txtProtocol.TabIndex = 52;
            // 
            // chkCancellation
            // 
            this.chkCancellation.AutoSize = true;
            this.chkCancellation.DataSourceInformation = null;
            this.chkCancellation.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkCancellation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.chkCancellation.Location = new System.Drawing.Point(358, 8);
            this.chkCancellation.Name = "chkCancellation";
            this.chkCancellation.Size = new System.Drawing.Size(167, 17);
            this.chkCancellation.TabIndex = 53;
            this.chkCancellation.Text = "Cancelamento Extemporâneo";
            this.chkCancellation.UseVisualStyleBackColor = true;
            this.chkCancellation.CheckedChanged += new System.EventHandler(this.chkCancellation_CheckedChanged);
            // 
            // FollowUpCancelForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 177);
            this.Controls.Add(this.chkCancellation);
            this.Controls.Add(this.txtProtocol);
            this.Controls.Add(this.lblProtocol);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.txtReason);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.IconOptions.ShowIcon = false;
            this.Name = "FollowUpCancelForm";
            this.Text = "Justificativa - FollowUp";
            ((System.ComponentModel.ISupportInitialize)(this.txtReason.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProtocol.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
