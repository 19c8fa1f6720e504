/*
 * Runs the delivery-failure, proof-of-delivery and ECONF tabs of the event list, plus the
 * interested-actor XML and status buttons and the close button. Each tab's buttons feed a few
 * shared helpers. ChangeStatusOf, SendEvents, CancelEvent and ViewXmlEvent check a permission,
 * read the selected or focused grid rows and then act, all inside RunSafe, so a thrown exception
 * becomes an error message instead of leaving the click handler. Sending and cancelling give a
 * list of events to the tab's own BackgroundWorker, whose DoWork passes it to that tab's
 * retransmission controller. SendWorkerCompleted then clears _formularioStatusDoProgresso and
 * reloads every grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.UI.Services;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;

namespace InvoiceOne.UI.Events
{
    // As abas dos eventos de insucesso de entrega, comprovante de entrega e conciliação
    // financeira (ECONF), os botões de status/XML do ator interessado e o botão de fechar da tela.
    public partial class EventListForm
    {
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>Pede confirmação para enviar os eventos selecionados; true quando o usuário recusa.</summary>
        private bool DialogMessageSendEvent()
        {
            // The comparison is with Yes, not No, so closing the box without answering also counts
            // as a refusal and the caller returns before anything is sent.
            return MessageBox("Deseja realmente transmitir o(s) evento(s) selecionado(s) para a SEFAZ?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
        }

        private void FormatControlsDeliveryFailure()
        {
            // The first lambda becomes the return-XML button and the second the send-XML button on
            // the history grid. Each reads the focused row of this tab's history view when
            // clicked.
            FormatGridEvent(EventDeliveryView, EventDeliveryHistView,
                (s, e) => ViewXmlReturn(GetFocusedHist(EventDeliveryHistView)),
                (s, e) => ViewXmlSendBtn(GetFocusedHist(EventDeliveryHistView)));
            // Keeps the history grid in step with the event grid: each focus change reloads the
            // history of the newly focused event, or clears it when no valid row is focused.
            EventDeliveryView.FocusedRowChanged += (x, y) => EventView_FocusedRowChanged(EventDeliveryView, EventDeliveryHistGrid, EventDeliveryHistView);
        }

        private void FormatarControlesComprovanteEntrega()
        {
            // Same wiring as the delivery-failure tab, bound to the proof-of-delivery views.
            FormatGridEvent(EventProofDeliveryProcessView, EventProofDeliveryHistView,
                (s, e) => ViewXmlReturn(GetFocusedHist(EventProofDeliveryHistView)),
                (s, e) => ViewXmlSendBtn(GetFocusedHist(EventProofDeliveryHistView)));
            EventProofDeliveryProcessView.FocusedRowChanged += (x, y) => EventView_FocusedRowChanged(EventProofDeliveryProcessView, EventProofDeliveryHistGrid, EventProofDeliveryHistView);
        }

        private void FormatControlsEconf()
        {
            // Same wiring as the delivery-failure tab, bound to the ECONF views.
            FormatGridEvent(EventEconfView, EventEconfHistView,
                (s, e) => ViewXmlReturn(GetFocusedHist(EventEconfHistView)),
                (s, e) => ViewXmlSendBtn(GetFocusedHist(EventEconfHistView)));
            EventEconfView.FocusedRowChanged += (x, y) => EventView_FocusedRowChanged(EventEconfView, EventEconfHistGrid, EventEconfHistView);
        }

        /// <summary>
        /// Drop-down shown by ViewXmlAtorBtn_Click. The send option builds the XML from the focused
        /// event row itself. The SEFAZ option shows the return XML of the event's newest history
        /// entry, not of a row picked in the history grid.
        /// </summary>
        private void CreateButtonViewXmlAtorInteressado()
        {
            var menu = new ContextMenuStrip();
            // With no focused event row, the throw inside RunSafe turns into an error message
            // instead of passing null on.
            menu.Items.Add("Xml de Envio", null, (s, e) => RunSafe(() =>
                ViewXmlEnvioAtorInteressado(EventAtorView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."))));
            menu.Items.Add("Xml SEFAZ", null, (s, e) => RunSafe(() => ViewXmlReturn(GetLastHist(EventAtorView))));
            ViewXmlAtorBtn.ContextMenuStrip = menu;
        }

        private void ViewXmlRetAtorBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() => ViewXmlReturn(GetFocusedHist(EventAtorHistView)));
        }

        private void ViewXmlAtorBtn_Click(object sender, EventArgs e)
        {
            // Shows the menu with its top-left corner at the button's bottom-left corner, so a
            // plain left click opens it as a drop-down.
            ViewXmlAtorBtn.ContextMenuStrip.Show(ViewXmlAtorBtn, new Point(0, ViewXmlAtorBtn.Height));
        }

        private void StatusAtorBtn_Click(object sender, EventArgs e)
        {
            ChangeStatusOf(EventAtorView);
        }

        #region Insucesso de Entrega

        private void NewFailureDeliveryBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                // A blank event typed as a delivery failure opens the editor in add mode. The list
                // is not refreshed here, so a saved event appears only after the next reload.
                var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
                eventProcess.EventTypeEnum = EventTypeEnum.FailureDelivery;
                new EventFailureDeliveryForm(eventProcess, BoFormMode.fm_ADD_MODE).Show();
            });
        }

        private void EditFailureDeliveryBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                // Find mode, with the delivery-failure details loaded by the event's Id. The ECONF
                // tab opens its editor in edit mode instead.
                var eventProcess = GetEventProcess(EventDeliveryView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."));
                new EventFailureDeliveryForm(eventProcess, BoFormMode.fm_FIND_MODE, _procService.GetInsucessoDeEntrega(eventProcess.Id)).Show();
            });
        }

        private void StatusFailureDeliveryBtn_Click(object sender, EventArgs e)
        {
            ChangeStatusOf(EventDeliveryView);
        }

        private void CancelDeliveryFailureBtn_Click(object sender, EventArgs e)
        {
            // The focused event is sent again through the same worker used for transmission, after
            // CancelEvent changes its type to the delivery-failure cancel event.
            CancelEvent(EventDeliveryView, EventTypeEnum.CancelEventFailureDelivery, SendFailureDeliveryWorker);
        }

        private void TransmitirDeliveryFailrueBtn_Click(object sender, EventArgs e)
        {
            SendEvents(EventDeliveryView, SendFailureDeliveryWorker);
        }

        private void ViewXmlDeliveryFailureBtn_Click(object sender, EventArgs e)
        {
            // The lambda gets the focused event and the chosen folder and returns the path of the
            // file the service writes. ViewXmlEvent then opens that file.
            ViewXmlEvent(EventDeliveryView, (evento, path) => _procService.CreateXmlInsucessoEntrega(evento.BatchId, evento.Id, path));
        }

        private void SendFailureDeliveryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a background thread. e.Argument is the list built by SendEvents or
            // CancelEvent and passed to RunWorkerAsync.
            _controleRetransmissaoFailureDelivery.IniciaEnvioManualEmLote(e.Argument as List<EventProcessNfe>);
        }

        private void SendFailureDeliveryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The shared completion handler reloads all tabs and reports cancellation, error or
            // success.
            SendWorkerCompleted(e);
        }

        #endregion

        #region Comprovante de Entrega

        private void NewProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
                // Proof-of-delivery events use the CanhotoDigital event type.
                eventProcess.EventTypeEnum = EventTypeEnum.CanhotoDigital;
                new EventProofDeliveryForm(eventProcess, BoFormMode.fm_ADD_MODE).Show();
            });
        }

        private void EditProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                var eventProcess = GetEventProcess(EventProofDeliveryProcessView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."));
                new EventProofDeliveryForm(eventProcess, BoFormMode.fm_FIND_MODE, _procService.GetComprovanteDeEntrega(eventProcess.Id)).Show();
            });
        }

        private void StatusProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            ChangeStatusOf(EventProofDeliveryProcessView);
        }

        private void CancelProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            // Cancelling a proof of delivery sends it again as the CancelamentoDoCanhotoDigital
            // type.
            CancelEvent(EventProofDeliveryProcessView, EventTypeEnum.CancelamentoDoCanhotoDigital, SendProofDeliveryWorker);
        }

        private void SendProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            SendEvents(EventProofDeliveryProcessView, SendProofDeliveryWorker);
        }

        private void ViewXmlProofDeliveryBtn_Click(object sender, EventArgs e)
        {
            ViewXmlEvent(EventProofDeliveryProcessView, (evento, path) => _procService.CreateXmlSucessoEntrega(evento.BatchId, evento.Id, path));
        }

        private void SendProofDeliveryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _controleRetransmissaoProofDelivery.IniciaEnvioManualEmLote(e.Argument as List<EventProcessNfe>);
        }

        private void SendProofDeliveryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SendWorkerCompleted(e);
        }

        #endregion

        #region ECONF

        private void NewEconfBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
                eventProcess.EventTypeEnum = EventTypeEnum.Econf;
                new EventoEconfForm(eventProcess, BoFormMode.fm_ADD_MODE).Show();
            });
        }

        private void EditEconfBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                var eventProcess = GetEventProcess(EventEconfView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."));
                // Unlike the two delivery tabs, ECONF opens an existing event in edit mode, with
                // its ECONF data loaded by Id.
                new EventoEconfForm(eventProcess, BoFormMode.fm_EDIT_MODE, _procService.GetProcessEconf(eventProcess.Id)).Show();
            });
        }

        private void StatusEconfBtn_Click(object sender, EventArgs e)
        {
            ChangeStatusOf(EventEconfView);
        }

        private void CancelEconfBtn_Click_1(object sender, EventArgs e)
        {
            CancelEvent(EventEconfView, EventTypeEnum.CancelEventEconf, SendEconfWorker);
        }

        private void RetransmitirEconfBtn_Click(object sender, EventArgs e)
        {
            SendEvents(EventEconfView, SendEconfWorker);
        }

        private void ViewXmlEconfBtn_Click_1(object sender, EventArgs e)
        {
            ViewXmlEvent(EventEconfView, (evento, path) => _procService.CreateXmlEconf(evento.BatchId, evento.Id, path));
        }

        private void GeracaoLoteEconfBtn_Click(object sender, EventArgs e)
        {
            RunSafe(() =>
            {
                // The batch-generation dialog is modal. Once it closes, whatever its result,
                // FillEvents reloads every tab so newly created ECONF events show up.
                using (var form = new EconfGeracaoLoteForm())
                    form.ShowDialog(this);
                FillEvents();
            });
        }

        private void SendEconfWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _controleRetransmissaoEconf.IniciaEnvioManualEmLote(e.Argument as List<EventProcessNfe>);
        }

        private void SendEconfWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SendWorkerCompleted(e);
        }

        #endregion

        /// <summary>
        /// Shared guard for click handlers. Any exception from the action is shown through
        /// ShowMessageError, and the rest of the action is skipped. Validation failures are thrown
        /// as exceptions on purpose so they reach the user this way.
        /// </summary>
        private void RunSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private static EventProcessHistNfe GetFocusedHist(GridView histView)
        {
            // The focused handle is checked first, so an empty grid fails with a message. After
            // that, the first entry returned by GetRowsSelected is the history row that is used.
            if (!histView.IsValidRowHandle(histView.FocusedRowHandle))
                throw new Exception("Não há linhas selecionadas.");
            return histView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault() ?? throw new Exception("Não há linhas selecionadas.");
        }

        private EventProcessHistNfe GetLastHist(GridView eventView)
        {
            var row = eventView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
            // Newest history entry by DateAdd. For example, with entries at 10:00 and 10:05, the
            // 10:05 one is shown. An event with no history throws instead of returning null.
            return GetHistEvents(row.Field<int>(EventProcessNfe.FieldsName.Id)).OrderByDescending(h => h.DateAdd).FirstOrDefault()
                ?? throw new Exception("O evento não tem histórico.");
        }

        private void ChangeStatusOf(GridView eventView)
        {
            RunSafe(() =>
            {
                // Changing status checks the follow-up status permission at view level, while
                // sending and cancelling check retransmission at read-and-write level.
                Permission.HasPermission(PermissoesNfe.FollowUpChangeStatus, PermissionType.View, true);
                // Works on every selected row, not just the focused one, so several events can
                // change status in one step.
                var rows = eventView.GetSelectedData();
                if (rows.IsEmpty())
                    throw new Exception("Não há linhas selecionadas.");
                ChangeStatus(rows);
            });
        }

        private void SendEvents(GridView eventView, BackgroundWorker worker)
        {
            RunSafe(() =>
            {
                Permission.HasPermission(PermissoesNfe.EventProcessRetransmission, PermissionType.ReadAndWrite, true);
                var rows = eventView.GetSelectedData();
                if (rows.IsEmpty())
                    throw new Exception("Não há linhas selecionadas.");
                if (DialogMessageSendEvent())
                    return;
                // Each selected row is reloaded from the database by its Id, so the worker gets
                // full EventProcessNfe objects rather than grid rows.
                var events = rows.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento")).ToList();
                // The progress form is bound to the worker before the worker starts.
                // SendWorkerCompleted clears the field afterwards.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(worker);
                // If this worker is still busy with an earlier batch, RunWorkerAsync throws
                // InvalidOperationException, which RunSafe shows as a message.
                worker.RunWorkerAsync(events);
            });
        }

        /// <summary>Um evento autorizado é cancelado enviando-o de novo como o tipo de evento que o cancela.</summary>
        private void CancelEvent(GridView eventView, EventTypeEnum cancelType, BackgroundWorker worker)
        {
            RunSafe(() =>
            {
                Permission.HasPermission(PermissoesNfe.EventProcessRetransmission, PermissionType.ReadAndWrite, true);
                var row = eventView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
                var evento = GetEventProcess(row);
                // For example, an event still waiting or rejected is refused here before any
                // confirmation is asked.
                if (evento.StatusEnum != ProcessStatusEnum.Authorized)
                    throw new Exception("Somente um evento autorizado pode ser cancelado.");
                if (MessageBox("Deseja realmente cancelar o evento selecionado na SEFAZ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                // The new type and WaitingCancel status are saved, and a history note is written,
                // before the worker starts. The event keeps this state even if the later send
                // fails.
                evento.EventTypeEnum = cancelType;
                evento.StatusEnum = ProcessStatusEnum.WaitingCancel;
                evento.Update();
                _procService.AddHistoric(evento, "Pedido de cancelamento do evento");
                _formularioStatusDoProgresso = new StatusDoProgressoForm(worker);
                // A one-element list lets cancellation reuse the same batch sending path as normal
                // transmission.
                worker.RunWorkerAsync(new List<EventProcessNfe> { evento });
            });
        }

        private void ViewXmlEvent(GridView eventView, Func<EventProcessNfe, string, string> createXml)
        {
            RunSafe(() =>
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.View, true);
                var evento = GetEventProcess(eventView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."));
                // Cancelling the folder dialog gives null. The method then ends quietly without
                // writing a file.
                var path = GetFolderPathOrNull();
                if (path == null)
                    return;
                ViewXml.ViewfileName(createXml(evento, path));
            });
        }

        private void SendWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The reload runs whether the run was cancelled, failed or succeeded. Cancellation
                // is checked before Error when choosing which message to show.
                _formularioStatusDoProgresso = null;
                ClearList();
                FillEvents();
                if (e.Cancelled)
                    MessageBox("O pedido de transmissão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else if (e.Error != null)
                    ShowMessageError(e.Error);
                else
                    ShowSucessfullMessage("Processo de transmissão foi finalizado");
            }
            catch (Exception ex)
            {
                // Catches failures from reloading the grids, which happen outside the worker.
                ShowMessageError(ex);
            }
        }
    }
}
