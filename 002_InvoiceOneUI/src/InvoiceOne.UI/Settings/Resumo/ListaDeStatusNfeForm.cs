/*
 * Checklist dialog for choosing NF-e statuses. The constructor wraps each ProcessStatus passed in
 * as an ItemDeStatus row in a check-on-click list. OK copies the checked rows' statuses into
 * Status and closes with DialogResult.OK, and Cancel closes through the CancelButton wiring.
 * Status starts as an empty list, so a caller reading it after Cancel gets no items rather than
 * null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.UI.Settings.Resumo
{
    /// <summary>Oferece os status de NF-e recebidos (os que ainda não estão no resumo) para o usuário marcar; Status é a lista marcada.</summary>
    public class ListaDeStatusNfeForm : Nampula.UI.Form
    {
        private readonly CheckedListBox lstStatus = new CheckedListBox { CheckOnClick = true };

        public ListaDeStatusNfeForm(List<ProcessStatus> statusForaDoResumo)
        {
            foreach (var status in statusForaDoResumo)
                lstStatus.Items.Add(new ItemDeStatus(status));
            // The fixed bounds leave room below the list for the buttons at y=320, and the
            // four-side anchor lets the list grow with the window while the buttons stay at the
            // bottom.
            lstStatus.SetBounds(12, 12, 400, 300);
            lstStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            var cmdOk = new Nampula.UI.Button { Text = "OK", Location = new Point(12, 320), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(93, 320), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, DialogResult = DialogResult.Cancel };
            cmdOk.Click += (s, e) =>
            {
                // Status is rebuilt from the checked rows each time OK is pressed, and checking
                // nothing yields an empty list.
                Status = lstStatus.CheckedItems.Cast<ItemDeStatus>().Select(i => i.Status).ToList();
                DialogResult = DialogResult.OK;
                Close();
            };
            // o tamanho da tela antes dos controles: as âncoras partem dele e OK/Cancelar ficam à vista
            ClientSize = new Size(424, 353);
            Controls.AddRange(new Control[] { lstStatus, cmdOk, cmdCancel });
            CancelButton = cmdCancel;
            Text = "Status da NF-e";
        }

        public List<ProcessStatus> Status { get; private set; } = new List<ProcessStatus>();

        private class ItemDeStatus
        {
            public ItemDeStatus(ProcessStatus status)
            {
                Status = status;
            }

            public ProcessStatus Status { get; }

            public override string ToString()
            {
                // The row text is the ID converted to int, then " - " and the description, e.g. 3
                // and "Autorizada" give "3 - Autorizada".
                return Convert.ToInt32(Status.ID) + " - " + Status.Description;
            }
        }
    }
}
