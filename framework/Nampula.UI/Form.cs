/*
 * A base window sets a Tahoma 8.25 font, centers itself on screen and takes its background from
 * the theme manager. It keeps a FormMode and writes the matching caption onto whichever button the
 * caller passes in. Errors and success notes go both to the application status bar and to a
 * dialog. Dialogs requested from another thread are marshaled to the window's own thread.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Nampula.UI.DinamicInterface;
using Nampula.UI.Helpers;

namespace Nampula.UI
{
    /// <summary>Base das janelas do add-on: aparência do SAP, modo da tela com o seu botão OK, e mensagens.</summary>
    public class Form : DevExpress.XtraEditors.XtraForm
    {
        public Form()
        {
            Font = new Font("Tahoma", 8.25F);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = ThemeSkinManager.Instance.FormBackColor;
        }

        /// <summary>
        /// Nothing here reacts to a change of this value, so the button caption is updated only
        /// through UpdateFormMode or SetTextButton.
        /// </summary>
        public BoFormMode FormMode { get; set; } = BoFormMode.fm_OK_MODE;

        public void SetShowInTaskBar(bool pShow)
        {
            ShowInTaskbar = pShow;
        }

        /// <summary>
        /// Sets the mode and the caption together so the two stay matched.
        /// </summary>
        public void UpdateFormMode(Button pButton, BoFormMode pMode)
        {
            FormMode = pMode;
            SetTextButton(pButton, pMode);
        }

        public void SetTextButton(Button pButton, BoFormMode pMode)
        {
            // A null button is accepted, and then only the mode changes.
            if (pButton == null) return;
            switch (pMode)
            {
                case BoFormMode.fm_ADD_MODE:
                    pButton.Text = "Adicionar";
                    break;
                case BoFormMode.fm_UPDATE_MODE:
                // Update and edit share the "Atualizar" caption. Any mode not listed, OK included,
                // shows "OK".
                case BoFormMode.fm_EDIT_MODE:
                    pButton.Text = "Atualizar";
                    break;
                case BoFormMode.fm_FIND_MODE:
                    pButton.Text = "Procurar";
                    break;
                default:
                    pButton.Text = "OK";
                    break;
            }
        }

        public void ShowMessageError(Exception pEx, bool pCloseAppOnError = false)
        {
            // Unwraps reflection and task wrappers down to the underlying error. For example, a
            // TargetInvocationException holding an AggregateException that holds an
            // InvalidOperationException reports the InvalidOperationException message.
            while ((pEx is TargetInvocationException || pEx is AggregateException) && pEx.InnerException != null)
                pEx = pEx.InnerException;
            // A null exception returns without showing anything.
            if (pEx == null) return;
            SetTextOnStatusBar(pEx.Message, true);
            MessageExceptionForm.Show(pEx);
            // Only this window is closed.
            if (pCloseAppOnError) Close();
        }

        public void ShowSucessfullMessage(string pMessage)
        {
            SetTextOnStatusBar(pMessage, false);
            MessageBox(pMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The window's Text becomes the dialog caption.
        /// </summary>
        public DialogResult MessageBox(string pMessage, MessageBoxButtons pButtons = MessageBoxButtons.OK, MessageBoxIcon pIcon = MessageBoxIcon.None)
        {
            // pedida de outra thread (um BackgroundWorker), a mensagem aparece na thread da janela, a sua dona
            if (InvokeRequired && !IsDisposed)
                return (DialogResult)Invoke(new Func<DialogResult>(() => MessageBox(pMessage, pButtons, pIcon)));
            // a janela já fechada (descartada) não é mais dona da mensagem: ela aparece sem dono
            return System.Windows.Forms.MessageBox.Show(IsDisposed ? null : this, pMessage, Text, pButtons, pIcon);
        }

        /// <summary>
        /// True only for Yes; closing the dialog any other way counts as No.
        /// </summary>
        public bool ConfirmQuertion(string pMessage)
        {
            return MessageBox(pMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void SetTextOnStatusBar(string pMessage, bool pError = false)
        {
            // Errors map to smt_Error and everything else to smt_Success, both shown for
            // bmt_Medium.
            Application.GetInstance().SetTextOnStatusBar(pMessage, BoMessageTime.bmt_Medium,
                pError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Success);
        }

        public void SetTextOnStatusBar(string pMessage, BoMessageTime pTime, BoStatusBarMessageType pType)
        {
            Application.GetInstance().SetTextOnStatusBar(pMessage, pTime, pType);
        }
    }
}
