/*
 * Drives the ICMS extension (prorrogação) tab and the interested-party (ator interessado) tab of
 * the event list form. Context menus open the editor for a first- or second-deadline extension
 * request or offer three XML exports. The extension grid is filled from EventProcessNfe rows
 * collapsed per type, document, date and status. Transmit, cancel and query follow one path: the
 * click handler builds a list of EventProcessNfe, creates a StatusDoProgressoForm bound to a
 * BackgroundWorker and starts it, DoWork hands the list to a controller, and RunWorkerCompleted
 * reloads through FillEvents. PreencherItens stores the document lines in _itensDaProcess, and
 * PreencherItensDaProrrogacao later reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using InvoiceOne.UI.Events;

namespace InvoiceOne.UI.Events
{
    public partial class EventListForm : Nampula.UI.Form
    {
        /// <summary>
        /// Passes _itensDaProcess to the service exactly as the last PreencherItens call left it,
        /// so the items are matched against that document's lines. BestFitColumns runs after the
        /// new source is bound so column widths follow the new data.
        /// </summary>
        private void PreencherItensDaProrrogacao(int idEvento, int docEntry)
        {
            var itensProrrogacao = _prorrogacaoServico.ObterItensDaProrrogacao(idEvento, docEntry, _itensDaProcess);
            itemHistView.RefreshData();
            itensGrid.DataSource = itensProrrogacao;
            itemHistView.BestFitColumns();
        }

        /// <summary>
        /// Takes seven named fields from the extension-item table aliased T1. The true argument
        /// adds all of its columns, so each FieldsName indexer below can resolve.
        /// </summary>
        private static TableAdapterFieldCollection GetCollumsItens()
        {
            var query = new TableQuery(new EventProcessSuspensaoIcmsItensNfe(), true, "T1");

            var fields = new TableAdapterFieldCollection
            {
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.ItemCode],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.Quantidade],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.LineNum],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.DocEntry],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.ObjType],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.StatusId],
                query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.Justificativa],
            };

            return fields;
        }

        /// <summary>
        /// The menu is attached to NovoSuspIcmsBtn, and NovoButton_Click shows it on a plain click.
        /// Each entry opens the extension editor for one deadline.
        /// </summary>
        private void CriarMenuExtensionIcms()
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add("Pedido de Prorrogação - 1º prazo", null, PedidoProrrogacaoPrazoUm);
            contextMenu.Items.Add("Pedido de Prorrogação - 2º prazo", null, PedidoProrrogacaoPrazoDois);
            NovoSuspIcmsBtn.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// Starts from the form's current filter and changes only EventType to the first-deadline
        /// request before opening the editor.
        /// </summary>
        private void PedidoProrrogacaoPrazoUm(object sender, EventArgs e)
        {
            try
            {
                var uploadFilters = GetEventsFilter();
                uploadFilters.EventType = EventTypeEnum.PedidoProrrogacao1Prazo;
                SuspensaoProrrogacao(uploadFilters);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Same as the first-deadline handler, but sets EventType to the second-deadline request.
        /// </summary>
        private void PedidoProrrogacaoPrazoDois(object sender, EventArgs e)
        {
            try
            {
                var uploadFilters = GetEventsFilter();
                uploadFilters.EventType = EventTypeEnum.PedidoProrrogacao2Prazo;
                SuspensaoProrrogacao(uploadFilters);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Show is modeless, so FillEvents runs at once and does not wait for the new event to be
        /// saved in the editor.
        /// </summary>
        private void SuspensaoProrrogacao(EventFilters filter)
        {
            var form = new NovoEventoProrrogacaoIcmsForm(filter, BoFormMode.fm_ADD_MODE);
            form.Show();

            FillEvents();
        }

        /// <summary>
        /// Loads every EventProcessNfe row for filter.DocEntry and keeps one object per distinct
        /// (EventTypeId, DocEntry, DateHourEvent, StatusId), ordered by date. Each new object
        /// carries only those four values. Example: three rows where two share type, date and
        /// status but differ in Id give two grid rows.
        /// </summary>
        private void PreencherItens(EventFilters filter)
        {
            var itensProrrogacao = DBInvOne.GetAll<EventProcessNfe>(new KeyValuePair<string, object>(EventProcessNfe.FieldsName.DocEntry, filter.DocEntry))
                .GroupBy(c => new { c.EventTypeId, c.DocEntry, DataInclusao = c.DateHourEvent, c.StatusId })
                .Select(x => new EventProcessNfe
                {
                    EventTypeId = x.Key.EventTypeId,
                    DocEntry = x.Key.DocEntry,
                    DateHourEvent = x.Key.DataInclusao,
                    StatusId = x.Key.StatusId
                })
                .OrderBy(c => c.DateHourEvent).ToList();

          
            // _itensDaProcess is refreshed here, before the grid is filled, so later calls to
            // PreencherItensDaProrrogacao see this document's lines.
            _itensDaProcess = GetItensByProcess(filter);
            FillDataItensIcms(itensProrrogacao);
        }
        /// <summary>
        /// A DocType of 0 returns an empty list without reading the database. Otherwise the
        /// document is read from the company database and its lines are deduplicated. LineNum is
        /// part of the grouping key, so only lines equal in all four values are merged.
        /// </summary>
        private List<Line> GetItensByProcess(EventFilters filter)
        {
            if (filter.DocType == 0)
                return new List<Line> { };

            var document = B1Helper.GetDocument(filter.DocEntry, (eDocumentObjectType)filter.DocType, Program.GetCompanyDb());
            document.FillLines(true);
            return document.Lines.GroupBy(c => new { c.ItemCode, c.Quantity, c.Dscription, c.LineNum })
            .Select(c => new Line { ItemCode = c.Key.ItemCode, Dscription = c.Key.Dscription, Quantity = c.Key.Quantity, LineNum = c.Key.LineNum })
            .ToList();
        }

        private void FillDataItensIcms(List<EventProcessNfe> itensProrrogacao)
        {
            eventIcmsView.RefreshData();
            eventIcmsGrid.DataSource = itensProrrogacao;
            eventIcmsView.BestFitColumns();
            eventIcmsView.BestFitColumns();
        }

        private void EditButtonExtensionIcms_Click(object sender, EventArgs e)
        {
            try
            {
                var filter = GetEventsFilter();

                // With no focused row, the exception's text is shown by the catch below.
                var selectrow = eventIcmsView.GetFocusedDataRow() ?? throw new Exception("Nenhuma linha selecionada!");
                var id = selectrow[EventProcessNfe.FieldsName.Id];
                filter.EventProcess = DBInvOne.GetByKey<EventProcessNfe>(id);
                // Copies the grid row's event type, company, business partner, batch and document
                // keys into the filter that the editor opens with.
                filter.EventType = (EventTypeEnum)selectrow[EventProcessNfe.FieldsName.EventTypeId];
                filter.CompanyId = selectrow[EventProcessNfe.FieldsName.CompanyId].To<int>();
                filter.CardName = selectrow[Document.FieldsName.CardName].To<string>();
                filter.CardCode = selectrow[Document.FieldsName.CardCode].To<string>();
                filter.BatchId = selectrow[EventProcessNfe.FieldsName.ProcessBatchId].To<long>();
                filter.DocEntry = TaxOne.Tipos.ConvertExtentions.To<int>(selectrow[Document.FieldsName.DocEntry]);
                filter.DocType = selectrow[Document.FieldsName.ObjType].To<int>();

                var formulario = new NovoEventoProrrogacaoIcmsForm(filter, BoFormMode.fm_EDIT_MODE);
                formulario.Show();
                // The editor is modeless, so this message appears as soon as the editor opens, not
                // after it saves.
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }

        /// <summary>
        /// Sends only the focused event. The object built here is created, not loaded, and carries
        /// just Id and CompanyId taken from the grid row.
        /// </summary>
        private void TransimitrIcmsExtensionButton_Click(object sender, EventArgs e)
        {
            try
            {
                var row = eventIcmsView.GetFocusedDataRow();
                if (row == null)
                {
                    throw new Exception("Nenhuma linha selecionada");
                }

                var companyId = row[Process.FieldsName.CompanyId].To<int>();
                var id = row[EventProcessNfe.FieldsName.Id].To<int>();

                var evento = DBInvOne.CreateObject<EventProcessNfe>();
                evento.Id = id;
                evento.CompanyId = companyId;

                // The progress form is bound to tranSefazWorker before the user confirms. When
                // DialogMessageSendEvent returns true, the handler returns and the worker is never
                // started.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(tranSefazWorker);

                if (DialogMessageSendEvent())
                {
                    return;
                }

                var processos = new List<EventProcessNfe> { evento };
                tranSefazWorker.RunWorkerAsync(processos);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Exceptions are caught here, so RunWorkerCompleted receives no
        /// Error for a failed send.
        /// </summary>
        private void TranSefazWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var processos = e.Argument as List<EventProcessNfe>;
                _controleRetransmissaoIcms.IniciarEnvioManualLote(processos);

            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Reloads the event lists once the transmit worker finishes, whether or not the send
        /// raised an exception.
        /// </summary>
        private void TranSefazWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                FillEvents();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Opens the context menu attached to viewXmlButton at the button's top-left corner.
        /// </summary>
        private void BtnViewXml_Click(object sender, EventArgs e)
        {
            try
            {
                viewXmlButton.ContextMenuStrip.Show(viewXmlButton, new Point(0, 0));
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Loads the full event by the focused row's Id. The user must confirm the irreversible
        /// cancellation, and answering No leaves without creating the progress form.
        /// </summary>
        private void CancelarButton_Click(object sender, EventArgs e)
        {
            try
            {
                var selectrow = eventIcmsView.GetFocusedDataRow();
                var companyId = selectrow[Process.FieldsName.CompanyId].To<int>();
                var processBatchId = selectrow[EventProcessNfe.FieldsName.ProcessBatchId].To<long>();
                var id = selectrow[EventProcessNfe.FieldsName.Id].To<int>();
                // Enumerable.Empty(...).ToList() gives an empty, mutable list that holds the
                // single loaded event.
                var processors = Enumerable.Empty<EventProcessNfe>().ToList();
                processors.Add(DBInvOne.GetByKey<EventProcessNfe>(id));

                if (MessageBox("O processo de cancelamento é irreversível, deseja realmente cancelar este(s) Evento(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                _formularioStatusDoProgresso = new StatusDoProgressoForm(cancelWorker);

                // The grid row's CompanyId and ProcessBatchId overwrite the values on the loaded
                // entity before it goes to the worker.
                PreencherEntidadeELote(processors, companyId, processBatchId);
                cancelWorker.RunWorkerAsync(processors);

            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }
        /// <summary>
        /// Reloads the event lists after the cancellation worker ends.
        /// </summary>
        private void cancelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                FillEvents();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }


        /// <summary>
        /// Runs on the worker thread. Failures are caught and shown here instead of reaching
        /// RunWorkerCompleted.
        /// </summary>
        private void CancelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var processors = e.Argument as List<EventProcessNfe>;

                _controleCancelamentoProrroga.IniciarCancelmentoProrroga(processors);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Mutates each entity in place, so callers keep using the same list they passed.
        /// </summary>
        private void PreencherEntidadeELote(List<EventProcessNfe> listaProrrogacao, int companyId, long processBatchId)
        {
            listaProrrogacao.ForEach(c =>
            {
                c.CompanyId = companyId;
                c.ProcessBatchId = processBatchId;
            });
        }

        /// <summary>
        /// Reads the selected rows as EventProcessNfe. It stops when the status dialog is not
        /// closed with OK or the confirmation is not Yes. Afterwards it reloads the extension grid
        /// through PreencherItens with the form's _filter field.
        /// </summary>
        private void BtnStatus_Click(object sender, EventArgs e)
        {
            try
            {
                var rows = eventIcmsView.GetRowsSelected<EventProcessNfe>();
                if (rows == null || !rows.Any())
                    throw new Exception("Nenhuma linha foi selecionada!");

                var formulario = new EventoProrrogacaoIcmsStatusForm();
                if (formulario.ShowDialog(this) != DialogResult.OK)
                    return;

                if (MessageBox(@"Deseja alterar o status dos documentos selecionados?", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    != DialogResult.Yes)
                    return;

                _prorrogacaoServico.AtualizarStatusDaProrrogacao(rows, formulario.NovoStatus);
                PreencherItens(_filter);
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Same pattern as cancellation, but the progress form is created before the confirmation,
        /// and the list goes to the query controller.
        /// </summary>
        private void BtnConsultarSuspIcms_Click(object sender, EventArgs e)
        {
            try
            {
                var row = eventIcmsView.GetFocusedDataRow();
                var companyId = row[Process.FieldsName.CompanyId].To<int>();
                var processBatchId = row[EventProcessNfe.FieldsName.ProcessBatchId].To<long>();
                var id = row[EventProcessNfe.FieldsName.Id].To<int>();
                var processors = Enumerable.Empty<EventProcessNfe>().ToList();
                processors.Add(DBInvOne.GetByKey<EventProcessNfe>(id));

                _formularioStatusDoProgresso = new StatusDoProgressoForm(this.consultaWorker);

                if (MessageBox("Deseja realmente consultar este(s) Evento(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                PreencherEntidadeELote(processors, companyId, processBatchId);
                consultaWorker.RunWorkerAsync(processors);
            }

            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Checks the FollowUpChangeStatus read-write permission, then passes the selected rows of
        /// the extension grid to ChangeStatus.
        /// </summary>
        private void btnStatusIcms_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpChangeStatus, PermissionType.ReadAndWrite, true);
                var rows = eventIcmsView.GetSelectedData();
                ChangeStatus(rows);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Reloads the event lists after the query worker finishes.
        /// </summary>
        private void consultaWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                FillEvents();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Errors from the batch query are caught and shown here.
        /// </summary>
        private void ConsultaSuspIcmsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var processors = e.Argument as List<EventProcessNfe>;
                _controleConsultaProrroga.IniciarConsultaProrrogacaoLote(processors);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }
        /// <summary>
        /// Shows the menu built by CriarMenuExtensionIcms at the button's top-left corner.
        /// </summary>
        private void NovoButton_Click(object sender, EventArgs e)
        {
            try
            {
                NovoSuspIcmsBtn.ContextMenuStrip.Show(NovoSuspIcmsBtn, new Point(0, 0));
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// The three entries export the sent XML, the SEFAZ XML and the cancellation XML for the
        /// focused event.
        /// </summary>
        private void CriarMenuXmlSupsIcms()
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add("Xml de Envio", null, ViewXmlSupsIcmsEnvio);
            contextMenu.Items.Add("Xml SEFAZ", null, ViewXmlSefazSuspIcms);
            contextMenu.Items.Add("Xml Cancelamento", null, ViewXmlCancelSuspIcms);
            ViewXmlSuspIcmsBtn.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// Checks the XML-view permission and loads the focused event by Id. Cancelling the folder
        /// dialog leaves silently. The cancellation XML built in the chosen folder is handed to
        /// ViewXml.ViewfileName.
        /// </summary>
        private void ViewXmlCancelSuspIcms(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.ReadAndWrite, true);
                var selectrow = eventIcmsView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
                var evento = DBInvOne.GetByKey<EventProcessNfe>(selectrow[EventProcessNfe.FieldsName.Id]);
                string path;

                // The path is copied out before the using block disposes the dialog.
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    path = dialog.SelectedPath;
                }

                ViewXml.ViewfileName(_prorrogacaoServico.CriarXmlCancelamento(evento, path));
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Only events whose StatusId is 1 or 8 pass. Any other status is rejected with the message
        /// below. The company's settings are read for the event's CompanyId and handed to the
        /// service with the event.
        /// </summary>
        private void ViewXmlSefazSuspIcms(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.ReadAndWrite, true);
                var selectrow = eventIcmsView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
                var evento = DBInvOne.GetByKey<EventProcessNfe>(selectrow[EventProcessNfe.FieldsName.Id]);

                if (evento.StatusId != 1 && evento.StatusId != 8)
                    throw new Exception("Selecione apenas eventos deferidos!");

                var settings = _settingService.GetSettingByCompanyId(evento.CompanyId);
                _prorrogacaoServico.VisualizarXmlSefaz(settings, evento);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Same steps as the cancellation export, but the service builds the XML of the sent event.
        /// </summary>
        private void ViewXmlSupsIcmsEnvio(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.ReadAndWrite, true);
                var selectrow = eventIcmsView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
                var evento = DBInvOne.GetByKey<EventProcessNfe>(selectrow[EventProcessNfe.FieldsName.Id]);

                string path;

                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    path = dialog.SelectedPath;
                }

                ViewXml.ViewfileName(_prorrogacaoServico.CriarXml(evento, path));
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        #region Ator interessado

        /// <summary>
        /// Formats the interested-party grids first, then creates the XML view button.
        /// </summary>
        private void FormatControlsAtorInteressado()
        {
            FormatGridsAtorInteressado();
            CreateButtonViewXmlAtorInteressado();
        }

        /// <summary>
        /// Reuses the shared grid formatting with this tab's views and XML handlers, then hides the
        /// event type column. A change of focused row reloads the history grid for the newly
        /// focused event.
        /// </summary>
        private void FormatGridsAtorInteressado()
        {
            FormatGridEvent(EventAtorView, EventAtorHistView, ViewXmlAtorSendBtn_Click, ViewXmlRetAtorBtn_Click);
            EventAtorView.Columns[EventProcessNfe.FieldsName.EventTypeId].Visible = false;

            EventAtorView.FocusedRowChanged += (x, y) =>
            {
                EventView_FocusedRowChanged(EventAtorView, EventAtorHistGrid, EventAtorHistView);
            };
        }

        /// <summary>
        /// Has no try/catch, so an exception from the controller reaches RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void SendAtorInteressadoWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var processes = e.Argument as List<EventProcessNfe>;

            _controleRetransmissaoAtorInteressado.IniciaEnvioManualEmLote(processes);
        }

        /// <summary>
        /// Drops the progress form reference, then clears and reloads the lists in every outcome.
        /// Only after that are cancellation and error each reported, and each returns early.
        /// </summary>
        private void SendAtorInteressadoWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _formularioStatusDoProgresso = null;
                ShowSucessfullMessage("Operação realizada com sucesso.");
                ClearList();
                FillEvents();

                if (e.Cancelled)
                {
                    MessageBox("O pedido de retransmissão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                    return;
                }
                else
                    ShowSucessfullMessage("Processo de retransmissão foi finalizado");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        #endregion
        #region Ator interessado evento

        /// <summary>
        /// Opens the interested-party editor in add mode for a new entity typed AtorInteressadoNfe,
        /// with no existing interested-party data.
        /// </summary>
        private void NovoAtorBtn_Click(object sender, EventArgs e)
        {
            var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
            eventProcess.EventTypeEnum = EventTypeEnum.AtorInteressadoNfe;

            new EventAtorInteressadoForm(eventProcess, BoFormMode.fm_ADD_MODE, null).Show();
        }

        /// <summary>
        /// Throws when no row is focused. Otherwise it opens the editor in find mode with the
        /// interested-party record stored for the event's Id.
        /// </summary>
        private void EditarAtorBtn_Click(object sender, EventArgs e)
        {
            var eventProcess = GetEventProcess(EventAtorView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas."));
            var eventProcessAtorInteressado = _eventSearch.GetProcessAtorInteressado(eventProcess.Id);

            new EventAtorInteressadoForm(eventProcess, BoFormMode.fm_FIND_MODE, eventProcessAtorInteressado).Show();
        }

        /// <summary>
        /// Checks the retransmission permission, then reloads each selected row's event by Id
        /// before handing the list to SendAtorInteressadoWorker. A true result from
        /// DialogMessageSendEvent stops before anything is loaded.
        /// </summary>
        private void TransmitirAtorBtn_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessRetransmission, PermissionType.ReadAndWrite, true);
                _formularioStatusDoProgresso = new StatusDoProgressoForm(this.SendAtorInteressadoWorker);
                var rows = EventAtorView.GetSelectedData() ?? throw new Exception("Não há linhas selecionadas.");

                if (DialogMessageSendEvent())
                {
                    return;
                }

                var processes = rows.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento")).ToList();

                SendAtorInteressadoWorker.RunWorkerAsync(processes);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// Leaves when the history view's focused handle is invalid. Otherwise it shows the sent
        /// XML of the first selected history row.
        /// </summary>
        private void ViewXmlAtorSendBtn_Click(object sender, EventArgs e)
        {
            if (!EventAtorHistView.IsValidRowHandle(EventAtorHistView.FocusedRowHandle))
                return;

            var eventHist = EventAtorHistView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();
            ViewXmlSendBtn(eventHist);
        }

        #endregion
    }
}
