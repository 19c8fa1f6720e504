using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Nampula.UI.Helpers
{
    /// <summary>Executa uma ação longa enquanto uma pequena janela "aguarde" mostra sua mensagem.</summary>
    public static class WaitingStatusHelper
    {
        public static void WaintigFor(Action pAction, string pMessage)
        {
            Exception error = null;
            using (var form = new System.Windows.Forms.Form
            {
                Text = "Aguarde",
                Size = new Size(460, 110),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ControlBox = false,
                ShowInTaskbar = false,
                TopMost = true
            })
            {
                form.Controls.Add(new Label { Text = pMessage, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Tahoma", 8.25F) });
                Application.GetInstance().SetTextOnStatusBar(pMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                var thread = new Thread(() =>
                {
                    try
                    {
                        pAction();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                });
                thread.Start();
                form.Show();
                while (thread.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                    thread.Join(50);
                }
                form.Close();
            }
            if (error != null) throw error;
        }
    }
}
