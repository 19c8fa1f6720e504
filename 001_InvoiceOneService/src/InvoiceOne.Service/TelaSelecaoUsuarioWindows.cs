/*
 * Collects a Windows user and password, stores them in ServiceConfig, then runs SC config once for
 * each service in Program.ListaDeServicos so it logs on as that account. Saving happens before the
 * SC calls, and each call is waited for before the next starts.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using InvoiceOne.Service.Configuration;

namespace InvoiceOne.Service
{
    /// <summary>Conta do Windows com que os serviços executam: guardada na configuração e aplicada a cada serviço (sc config ... obj=).</summary>
    public class TelaSelecaoUsuarioWindows : Nampula.UI.Form
    {
        private readonly TextBox _usuarioEdit = new TextBox { Left = 100, Top = 15, Width = 250 };
        private readonly TextBox _senhaEdit = new TextBox { Left = 100, Top = 45, Width = 250, UseSystemPasswordChar = true };

        public TelaSelecaoUsuarioWindows()
        {
            Text = "Usuário Windows dos serviços";
            Width = 390;
            Height = 160;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;

            // The user comes from the saved configuration, but the password box always starts
            // empty, so OK saves whatever is typed, including an empty password.
            _usuarioEdit.Text = ServiceConfig.WindowsUser;
            var okButton = new System.Windows.Forms.Button { Text = "OK", Left = 175, Top = 80, Width = 84 };
            okButton.Click += OkButton_Click;
            var cancelarButton = new System.Windows.Forms.Button { Text = "Cancelar", Left = 266, Top = 80, Width = 84, DialogResult = DialogResult.Cancel };

            Controls.Add(new Label { Text = "Usuário", Left = 10, Top = 18, Width = 85 });
            Controls.Add(_usuarioEdit);
            Controls.Add(new Label { Text = "Senha", Left = 10, Top = 48, Width = 85 });
            Controls.Add(_senhaEdit);
            Controls.Add(okButton);
            Controls.Add(cancelarButton);
            CancelButton = cancelarButton;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_usuarioEdit.Text))
                {
                    throw new Exception("Informe o usuário Windows.");
                }

                // The user name is trimmed; the password is kept exactly as typed.
                ServiceConfig.WindowsUser = _usuarioEdit.Text.Trim();
                ServiceConfig.WindowsPassword = _senhaEdit.Text;
                ServiceConfig.Save();

                foreach (var servico in Program.ListaDeServicos)
                {
                    // The quotes let a name with spaces reach SC as one value; the space after
                    // "obj=" and "password=" is part of SC's syntax.
                    var argumentos = $"config {servico.NomeDoServico} obj= \"{ServiceConfig.WindowsUser}\" password= \"{ServiceConfig.WindowsPassword}\"";
                    using (var processo = Process.Start(new ProcessStartInfo("SC", argumentos) { WindowStyle = ProcessWindowStyle.Hidden, UseShellExecute = false, CreateNoWindow = true }))
                    {
                        processo?.WaitForExit();
                    }
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // If starting SC fails, the settings are already saved and the form stays open
                // showing the error.
                ShowMessageError(ex, false);
            }
        }
    }
}
