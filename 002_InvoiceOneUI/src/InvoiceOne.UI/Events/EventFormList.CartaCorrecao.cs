/*
 * Handles the correction-letter (CCe) events tab and the ICMS suspension tab of the event list
 * form. It binds history and item grids to the focused event, opens the linked source document,
 * changes event status in bulk, exports sending XML, generates the DACCe and sets up the ICMS
 * extension-request menu. Retransmission and the SEFAZ XML query run on BackgroundWorkers: the
 * click handler validates the selection and starts the worker, DoWork calls a controller, and the
 * completion handler refreshes the list or saves files. The SEFAZ flow keeps its parameters in
 * _parametros from the click until completion, where batch ids are paired by position with the
 * XMLs the query controller collected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Docs.Services;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Calculators;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Fiscal;
using InvoiceOne.DI.Performance;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.XMLs.v400;
using InvoiceOne.UI.Events;
using InvoiceOne.UI.FollowUp.Grid;
using InvoiceOne.UI.Processes;
using InvoiceOne.UI.Processes.Export;
using InvoiceOne.UI.Services;
using InvoiceOne.UI.TasksManager;
using Obberel.DI;
using Obberel.DI.B1;
using Obberel.DI.B1.Documents;
using Obberel.DI.B1.UserPermissions;
using Obberel.UI;
using Obberel.UI.Helpers.Extentions;
using Obberel.UI.Permissions;
using TaxOne.Tipos;
using TaxOne.UI;
using TaxOne.UI.Permissoes;
using Decimal = System.Decimal;
using Document = Obberel.DI.B1.Documents.Document;

namespace InvoiceOne.UI.Events
{
    public partial class EventFormList : Obberel.UI.Form
    {
        /// <summary>
        /// The three history fillers run the same GetDocHist query and differ only in the grid they
        /// bind. The data source is cleared before the new list is assigned, and columns are then
        /// sized to content.
        /// </summary>
        private void FillHistCCe(int eventId)
        {
            var hist = _eventSearch.GetDocHist(eventId);

            EventCCehistGrid.DataSource = null;
            EventCCehistGrid.DataSource = hist;
            EventCCehistView.BestFitColumns();
        }

        private void FillHistIcms(int eventId)
        {
            var hist = _eventSearch.GetDocHist(eventId);

            eventHistIcmsGrid.DataSource = null;
            eventHistIcmsGrid.DataSource = hist;
            eventHistIcmsView.BestFitColumns();
        }

        private void FillHistAtor(int eventId)
        {
            var hist = _eventSearch.GetDocHist(eventId);

            EventAtorHistGrid.DataSource = null;
            EventAtorHistGrid.DataSource = hist;
            EventAtorHistView.BestFitColumns();
        }

        private void EventView_DocEntry_LinkedClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                // Nothing happens without a valid focused row.
                if (!EventCCeView.IsValidRowHandle(EventCCeView.FocusedRowHandle))
                    return;

                var docEntry = EventCCeView.GetFocusedDataRow()[EventProcessNfe.FieldsName.DocEntry].To<int>();
                var companyId = EventCCeView.GetFocusedDataRow()[EventProcessNfe.FieldsName.CompanyId].To<int>();
                var objType = EventCCeView.GetFocusedDataRow()[EventProcessNfe.FieldsName.ObjType].To<int>();

				var settingService = new SettingService();
				// Only documents of the company the application is connected to are opened; the
				// company is matched through the CompanyDb of its settings.
				if (settingService.GetSettingByCompanyId(companyId).CompanyDb != Program.GetCompanyDb())
                    throw new Exception("A empresa do documento não é a empresa corrente.");

				// The stored object type is made positive before the cast, so 13 and -13 open the
				// same linked object type. The document entry is the only key passed.
				var e1 = new LinkedButtonEventArgs { LinkedObjectType = (BoLinkedObject)Math.Abs(objType), Values = new List<object> { docEntry } };

                Obberel.UI.Application.GetInstance().PeformLinkedButton(this, e1);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void AddCountSummary(GridView pGridView, string pFieldName)
        {
            // The column footer shows the row count; for example, 1500 rows shows as "Linhas
            // 1.500" or "Linhas 1,500", depending on the current culture's group separator.
            var summary = pGridView.Columns[pFieldName].SummaryItem;
            summary.SummaryType = SummaryItemType.Count;
            summary.DisplayFormat = "Linhas {0:N0}";
        }

        private void ViewXmlSuspBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's own context menu is shown at the button's top-left corner on a
                // normal click.
                ViewXmlSuspIcmsBtn.ContextMenuStrip.Show(ViewXmlSuspIcmsBtn, new Point(0, 0));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ChangeStatusButton_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpChangeStatus, PermissionType.Access);

                var selectedEvents = EventCCeView.GetSelectedData();
                ChangeStatus(selectedEvents);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// The status is chosen first and copied out before the dialog is disposed. Cancelling
        /// either the dialog or the confirmation leaves every event unchanged.
        /// </summary>
        private void ChangeStatus(DataRow[] selectedEvents)
        {
            ProcessStatusEnum newStatus;

            using (var form = new FollowUp.FollowUpStatusForm())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                newStatus = form.NfeStatus;
            }

            if (MessageBox("Deseja realmente alterar o status de todos os eventos selecionadas?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Each event is updated on its own with its event id, batch id and the same history
            // text. An exception midway leaves the earlier rows already changed.
            foreach (var row in selectedEvents)
            {
                var eventId = row.Field<int>(EventProcessNfe.FieldsName.Id);
                var batchId = row.Field<long>(EventProcessNfe.FieldsName.BatchId);

                _procService.UpdateStatus(batchId, eventId, newStatus, "Alteração de Status Manual", null);
            }

            ShowSucessfullMessage("Operação realizada com sucesso.");

            // The grid is cleared and reloaded so the new statuses show.
            ClearList();
            FillEvents();
        }

        private void MnuVielXmlEnvio(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.Access);

                // Uses only the focused row, unlike the SEFAZ export, which takes every selected
                // row.
                var selectedrow = EventCCeView.GetFocusedDataRow();

                if (selectedrow == null)
                    throw new Exception("Não há linhas selecionadas.");

                ViewXmlEnvio(selectedrow);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ViewXmlEnvio(DataRow selectedRow)
        {
            // The event is reloaded from the database by the row's Id, and the XML is built from
            // that record.
            var process = DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id], null);

            string path;
            using (var dialog = new FolderBrowserDialog())
            {
                // Cancelling the folder picker returns before any file is written.
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                    return;
                path = dialog.SelectedPath;
            }

            var service = new EventProcessService();

            // CreateXml writes the file into the chosen folder, and the returned path is opened
            // for viewing.
            ViewXml.ViewfileName(service.CreateXml(process.BatchId, process.Id, path));
            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        private void ViewXmlEnvioAtorInteressado(DataRow selectedRow)
        {
            var process = DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id], null);

            string path;
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                    return;
                path = dialog.SelectedPath;
            }

            var service = new EventProcessService();

            // Same flow as ViewXmlEnvio, with the XML built by CreateXmlAtorInteressado.
            ViewXml.ViewfileName(service.CreateXmlAtorInteressado(process.BatchId, process.Id, path));
            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        private void MnuVielXmlSefaz(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.Access);

                var selectedRows = EventCCeView.GetSelectedData();
                if (selectedRows == null)
                    throw new Exception("Não há linhas selecionadas.");

                var eventos = selectedRows.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento")).ToList();
                // The whole export is refused if any selected event has a StatusId other than 4.
                // Companies without settings are rejected before the folder is asked for.
                if (eventos.Any(c => c.StatusId != 4))
                    throw new Exception("Selecione apenas documento autorizados!");

                VerificaRecepingSetting(eventos);

                var batchIds = eventos.Select(c => c.BatchId).ToList();

                string path;
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;
                    path = dialog.SelectedPath;
                }

                // A progress form is bound to the worker. The parameters are stored in _parametros
                // because XmlSefazWorker_RunWorkerCompleted reads them to save the files.
                // RunWorkerAsync throws if the worker is still busy, and the catch shows that
                // error.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(xmlSefazWorker);
                _parametros = new ParametrosDoEvento
                {
                    BatchIds = batchIds,
                    Caminho = path,
                    Eventos = eventos
                };

                xmlSefazWorker.RunWorkerAsync(_parametros);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void VerificaRecepingSetting(List<EventProcessNfe> events)
        {
            foreach (var nfe in events)
            {
                // Only existence is checked; the first event whose CompanyId has no SettingCompany
                // row stops the check with an error naming that company.
                var processSetting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, nfe.CompanyId)).FirstOrDefault();

                if (processSetting == null)
                    throw new Exception($"Não encontrado Configuração da Empresa com o código [{nfe.CompanyId}]");
            }
        }

        private void btnDacce_Click(object sender, EventArgs e)
        {
            try
            {
                var selcteRow = EventCCeView.GetSelectedData();

                if (selcteRow.IsEmpty())
                    throw new Exception("Nenhuma linha foi selecionda!");

                // Collects the batch ids of events that are not authorized, each followed by a
                // comma, e.g. "10,12,". Those events are skipped, and the others still get a
                // letter.
                var docAutorizadosNaoAutorizadosNaSefaz = String.Empty;
                foreach (var row in selcteRow)
                {
                    // A row whose event no longer exists aborts the loop; letters already
                    // generated for earlier rows remain.
                    var selectedEvent = DBInvOne.GetByKey<EventProcessNfe>(row.Field<int>(EventProcessNfe.FieldsName.Id), null) ?? throw new Exception("Nenhuma linha foi selecionda!");
                    if (selectedEvent.StatusEnum != ProcessStatusEnum.Authorized)
                    {
                        var batchId = selectedEvent.BatchId;
                        docAutorizadosNaoAutorizadosNaSefaz += $"{batchId},";
                        continue;
                    }

                    // The event's Process is loaded by ProcessBatchId and attached before Generate
                    // receives the event.
                    selectedEvent.Process = DBInvOne.GetByKey<Process>(selectedEvent.ProcessBatchId, null);
                    new InvoiceOne.DI.CorrectionletterService.LetterServices().Generate(selectedEvent);
                }

                if (!String.IsNullOrEmpty(docAutorizadosNaoAutorizadosNaSefaz))
                    MessageBox($"Documento(s): {docAutorizadosNaoAutorizadosNaSefaz} nao autorizado!", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void RetransmitirCCeBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Permission is checked first, then the selection and a confirmation. The events
                // are loaded on the UI thread and handed to the worker as its argument.
                Permission.HasPermission(PermissoesNfe.EventProcessRetransmission, PermissionType.Access);

                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendCccWorker);

                var selectedRows = EventCCeView.GetSelectedData();

                if (selectedRows.IsEmpty())
                    throw new Exception("Não há linhas selecionadas.");

                if (MessageBox("Deseja realmente retransmitir este(s) Evento(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                var selectedEvents = selectedRows.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento"))
                                                            .ToList();

                sendCccWorker.RunWorkerAsync(selectedEvents);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread; e.Argument is the list built in RetransmitirCCeBtn_Click and
        /// is sent as one manual batch.
        /// </summary>
        private void SendCccWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var eventos = e.Argument as List<EventProcessNfe>;
            _controleDeRetransmicaoDaCartaDeCorrecao.IniciaEnvioManualEmLote(eventos);
        }

        private void SendCccWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The list is cleared and reloaded in every outcome, before the cancel, error or
                // finish message is chosen.
                _formularioStatusDoProgresso = null;
                ShowSucessfullMessage("Operação realizada com sucesso.");

                ClearList();
                FillEvents();

                if (e.Cancelled)
                    MessageBox(
                        "O pedido de retransmissão foi cancelado pelo usuário",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                else if (e.Error != null)
                    ShowMessageError(e.Error);
                else
                    ShowSucessfullMessage("Processo de retransmissão foi finalizado");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void XmlSefazWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parametros = e.Argument as ParametrosDoEvento;
            // The query controller collects the XMLs in its Xmls property, which SalvarXml reads
            // after the worker completes.
            _controleDeConsultaXmlCartaCorrecao.IniciarConsultaDoXml(parametros);
        }

        private void XmlSefazWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }
                // Files are saved before the outcome is examined, so SalvarXml runs whether the
                // query finished, failed or was cancelled.
                SalvarXml(_parametros);

                if (e.Cancelled)
                    MessageBox(
                        "O pedido de consulta do XML na SEFAZ foi cancelado pelo usuário",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                else if (e.Error != null)
                    ShowMessageError(e.Error);
                else
                    ShowSucessfullMessage("Processo de consulta do XML na SEFAZ foi finalizado");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void SalvarXml(ParametrosDoEvento parametros)
        {
            var eventService = new EventProcessService();

            var xmls = _controleDeConsultaXmlCartaCorrecao.Xmls;
            // Zip pairs ids and XMLs by position and stops at the shorter list: with three batch
            // ids and two XMLs, only the first two ids get files. The pairing is right only when
            // the XMLs come in the same order as BatchIds.
            var pares = parametros.BatchIds.Zip(xmls, (id, xml) => new { id, xml }).ToList();
            foreach (var par in pares)
            {
                // Every pair is saved. Only the file of the last pair is opened for viewing, found
                // by reference against the last list element.
                if (ReferenceEquals(pares.LastOrDefault(), par))
                {
                    ViewXml.ViewfileName(eventService.SaveXml(par.xml, parametros.Caminho, par.id));
                }
                else
                {
                    eventService.SaveXml(par.xml, parametros.Caminho, par.id);
                }
            }
        }

        #region Suspensão ICMS

        private void FormatControlsExtensionIcms()
        {
            // Sets up the ICMS suspension tab: grids first, then the extension-request menu and
            // the XML menu.
            FormatGridsExtensionIcms();
            CriarMenuExtensionIcms();
            CriarMenuXmlSupsIcms();
        }

        private void FormatGridsExtensionIcms()
        {
            var db = new DBInvOne();

            // The shared event-grid formatter receives the event view, its history view and the
            // handlers for the sending and return XML buttons.
            FormatGridEvent(eventIcmsView, eventHistIcmsView, ViewXmlIcmsBtn_Click, ViewXmlRetIcmsBtn_Click);

            // The StatusId column of the items grid is formatted with the ProcessStatus lookup,
            // matching on ID and showing Description.
            var formatGridStatusItem = GridViewExtension.CreateFormatGridParam<ProcessStatus>(db, EventProcessSuspensaoIcmsItensNfe.FieldsName.StatusId, TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID, new[] { TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description });

            itemHistView.FormatGrid(GetCollumsItens(), formatGridStatusItem);
            itemHistView.BestFitColumns();

            // Changing the focused event reloads its history and items.
            eventIcmsView.FocusedRowChanged += EventIcmsDocView_FocusedRowChanged;
            eventIcmsView.BestFitColumns();
        }

        private void ViewXmlIcmsBtn_Click(object sender, EventArgs e)
        {
            if (!eventHistIcmsView.IsValidRowHandle(eventHistIcmsView.FocusedRowHandle))
                return;

            // The first selected history row is passed on; with nothing selected, the helper
            // receives null.
            var eventSelecionado = eventHistIcmsView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();

            ViewXmlSendBtn(eventSelecionado);
        }

        private void ViewXmlRetIcmsBtn_Click(object sender, EventArgs e)
        {
            if (!eventHistIcmsView.IsValidRowHandle(eventHistIcmsView.FocusedRowHandle))
                return;

            var eventSelecionado = eventHistIcmsView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();

            ViewXmlReturn(eventSelecionado);
        }

        private GridColumn GetXmlBtn(string caption, string fieldName, Bitmap img, ButtonPressedEventHandler method)
        {
            // The img argument only sets the column header image; the cell button always shows the
            // xml_requisicao glyph.
            var column = new GridColumn { Caption = caption, FieldName = fieldName, Visible = true, Image = img };
            var buttonEdit = new RepositoryItemButtonEdit();
            buttonEdit.Buttons[0].Kind = ButtonPredefines.Glyph;
            buttonEdit.Buttons[0].Image = Properties.Resources.xml_requisicao;
            // Text editing is disabled so the cell acts as a button and ButtonClick fires the
            // given handler.
            buttonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            buttonEdit.ButtonClick += method;
            column.ColumnEdit = buttonEdit;
            return column;
        }

        private TableAdapterFieldCollection GetCollumsHist()
        {
            // Fields come from a TableQuery over EventProcessHistNfe with alias T1.
            var query = new TableQuery(new EventProcessHistNfe(), true, "T1");
            var collum = new TableAdapterFieldCollection();

            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.Id]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.StatusId]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.DateAdd]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.DataRetorno]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.Hist]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.RetornoId]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.ProtocolNumber]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.UserName]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.Machine]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.XmlDeEnvio]);
            collum.Add(query.Fields[EventProcessHistNfe.FieldsName.XmlDeRetorno]);

            return collum;
        }

        private void EventIcmsDocView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                // With no valid focused event, eventIcmsGrid's data source is cleared and the
                // history and items grids are left as they were.
                if (!eventIcmsView.IsValidRowHandle(eventIcmsView.FocusedRowHandle))
                {
                    eventIcmsGrid.DataSource = null;
                    return;
                }

                // The row is taken from e.FocusedRowHandle. Its event Id and DocEntry select the
                // history and the extension items.
                var selecionado = eventIcmsView.GetDataRow(e.FocusedRowHandle);
                var idEvento = selecionado.Field<int>(EventProcessNfe.FieldsName.Id);
                var docEntry = selecionado.Field<int>(Document.FieldsName.DocEntry);

                FillHistIcms(idEvento);

                PreencherItensDaProrrogacao(idEvento, docEntry);

                eventIcmsView.BestFitColumns();
                itemHistView.BestFitColumns();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void PreencherItensDaProrrogacao(int idEvento, int docEntry)
        {
            // Items come from _prorrogacaoServico for this event and document, with
            // _itensDaProcess also passed in.
            var itensProrrogacao = _prorrogacaoServico.ObterItensDaProrrogacao(idEvento, docEntry, _itensDaProcess);


            itemHistView.RefreshData();
            itensGrid.DataSource = itensProrrogacao;
            itemHistView.BestFitColumns();
        }

        private static TableAdapterFieldCollection GetCollumsItens()
        {
            var query = new TableQuery(new EventProcessSuspensaoIcmsItensNfe(), true, "T1");
            var collum = new TableAdapterFieldCollection();

            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.ItemCode]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.Quantidade]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.LineNum]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.DocEntry]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.ObjType]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.StatusId]);
            collum.Add(query.Fields[EventProcessSuspensaoIcmsItensNfe.FieldsName.Justificativa]);

            return collum;
        }

        private void CriarMenuExtensionIcms()
        {
            var strip = new ContextMenuStrip();
            // There is one menu entry per request term. Both handlers build the filter the same
            // way and differ only in the event type.
            strip.Items.Add("Pedido de Prorrogação - 1º prazo", null, PedidoProrrogacaoPrazoUm);
            strip.Items.Add("Pedido de Prorrogação - 2º prazo", null, PedidoProrrogacaoPrazoDois);
            NovoSuspIcmsBtn.ContextMenuStrip = strip;
        }

        private void PedidoProrrogacaoPrazoUm(object sender, EventArgs e)
        {
            try
            {
                var filter = GetEventsFilter();
                filter.EventType = EventTypeEnum.TicketSuspensaoIcmsProrrogacaoPrimeiroPrazo;

                SuspensaoProrrogacao(filter);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void PedidoProrrogacaoPrazoDois(object sender, EventArgs e)
        {
            try
            {
                var filter = GetEventsFilter();
                filter.EventType = EventTypeEnum.TicketSuspensaoIcmsProrrogacaoSegundoPrazo;

                SuspensaoProrrogacao(filter);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void SuspensaoProrrogacao(EventFilters filter)
        {
            // The form is opened modeless, so FillEvents runs right away and does not wait for the
            // form to close.
            var form = new NovoEventoProrrogacaoIcmsForm(filter, BoFormMode.Update);
            form.Show();

            FillEvents();
        }

        #endregion
    }
}
