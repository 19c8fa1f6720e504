/*
 * Dialog that asks for one e-mail address. The constructor lays out a single "E-mail" field and a
 * pair of buttons through LayoutDeCampos, and wires only the first button. The OK handler stores
 * the trimmed text in Email, sets DialogResult to OK and closes, so Email stays null unless OK was
 * clicked.
 */
using System;
using System.Drawing;
using InvoiceOne.UI.Helpers;
using Nampula.UI;

namespace InvoiceOne.UI.Settings.Resumo
{
    /// <summary>Pede um endereço de e-mail que recebe o resumo das NF-e.</summary>
    public class InfoEmailForm : Nampula.UI.Form
    {
        private readonly EditText txtEmail = new EditText();

        public InfoEmailForm()
        {
            var y = LayoutDeCampos.Margem;
            LayoutDeCampos.Adicionar(this, ref y, LayoutDeCampos.Campo(null, "E-mail", txtEmail));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "E-mail do Resumo");
        }

        public string Email { get; private set; }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                // Trim only drops surrounding blanks, so an empty or all-blank entry still closes
                // with OK and an empty string.
                Email = txtEmail.Text.Trim();
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
