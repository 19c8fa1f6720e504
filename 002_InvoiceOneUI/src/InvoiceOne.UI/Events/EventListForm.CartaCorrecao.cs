/*
 * Drives the event list form's correction-letter tab and part of its ICMS extension tab. It can
 * preselect a tab and batch, then list the events and load the history of the first one. Its
 * buttons reload each selected event from the database by its Id before they act on it, so checks
 * use the stored status, not the grid values. Two background workers handle long jobs. The SEFAZ
 * XML query keeps its parameters in the _parametros field, and its completion handler reads them
 * back from there. Each worker creates _formularioStatusDoProgresso before it starts and clears it
 * when it completes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using InvoiceOne.DI;
using InvoiceOne.UI.FollowUp;
using InvoiceOne.UI.Services;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.CorrectionletterService;
using Nampula.DI;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using TaxOne.UI.Permissoes;
using TaxOne.Tipos;
using Process = InvoiceOne.DI.Processes.Process;

namespace InvoiceOne.UI.Events
{
    public partial class EventListForm : Nampula.UI.Form
    {
        private void SelectDocument()
        {
            // The switch below also returns for None and for any tab it does not list. So a batch
            // id alone never selects a tab, and this check only skips the switch early.
            if (_tabSelect == TabSelectEventEnum.None && _batchIdSelect == 0)
            {
                return;
            }

            switch (_tabSelect)
            {
                case TabSelectEventEnum.LetterCorrection:
                    EventTabControl.SelectedTabPage = LetterCorrectionTab;
                    break;
                case TabSelectEventEnum.ExtensionIcms:
                    EventTabControl.SelectedTabPage = ExtensionIcmsEventTabPage;
                    break;
                case TabSelectEventEnum.AtorInteressado:
                    EventTabControl.SelectedTabPage = actorInterestedIcmsEventTab;
                    break;
                case TabSelectEventEnum.DeliveryFailure:
                    EventTabControl.SelectedTabPage = DeliveryFailureEventTab;
                    break;
                case TabSelectEventEnum.ProofDelivery:
                    EventTabControl.SelectedTabPage = ProofDeliveryEventTab;
                    break;
                case TabSelectEventEnum.Econf:
                    // Aqui não tem eventos
                    return;
                default:
                    return;
            }

            txtBatch.EditValue = _batchIdSelect;

            FillEvents();


            // Row handle 0 is the first row of the correction-letter grid. GetDataRow gives null
            // when the grid is empty, so the method ends without loading any history.
            DataRow firstRow = EventCCeView.GetDataRow(0);

            if (firstRow == null)
            {
                return;
            }

            int eventId = firstRow.Field<int>(EventProcessNfe.FieldsName.Id);

            FillHistEvent(eventId, EventCCehistView, EventCCehistGrid);
        }

        /// <summary>
        /// Both date boxes must hold text before the list is filled. A validation exception goes to
        /// the catch, and the finally block restores the cursor on every path.
        /// </summary>
        private void CmdList_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (string.IsNullOrEmpty(txtDateStart.Text))
                {
                    throw new Exception("Informe a data Inicial.");
                }
                if (string.IsNullOrEmpty(txtDateEnd.Text))
                {
                    throw new Exception("Informe a data Final.");
                }

                FillEvents();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception except)
            {
                ShowMessageError(except);
            }
        }

        private void cmdNovo_Click(object sender, EventArgs e)
        {
            try
            {
                // The returned bool is not checked here, so the flow stops only if the call
                // throws.
                Permission.HasPermission(PermissoesNfe.EventProcessAdd, PermissionType.ReadAndWrite, true);

                // Creates a new, unsaved event and its correction-letter detail, and types the
                // event as a letter correction. The form opens without blocking, and this list is
                // not refreshed afterwards.
                var eventNfe = DBInvOne.CreateObject<EventProcessNfe>();
                var eventCorrection = DBInvOne.CreateObject<EventProcessLetterCorrectionNfe>();
                eventNfe.EventTypeEnum = EventTypeEnum.LetterCorrection;

                var eventCorrectionForm = new EventLetterCorrectionForm(eventNfe, eventCorrection, BoFormMode.fm_ADD_MODE);
                eventCorrectionForm.Show();
            }
            catch (Exception except)
            {
                ShowMessageError(except);
            }
        }

        private void cmdEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // Reloads the event by Id so that CanEditEvent sees the stored status. The letter
                // detail is then fetched by the same event Id.
                DataRow selectedRow = EventCCeView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");

                EventProcessNfe eventNfe = GetEventProcess(selectedRow);

                if (!CanEditEvent(eventNfe.StatusEnum))
                {
                    throw new Exception("Não é possivel alterar este evento, pois o status atual é: " +
                                        $"[{eventNfe.StatusEnum.GetDescription()}].");
                }

                EventProcessLetterCorrectionNfe eventCorrection = _eventSearch.GetProcessLetter(eventNfe.Id);

                var eventCorrectionForm = new EventLetterCorrectionForm(eventNfe, eventCorrection, BoFormMode.fm_EDIT_MODE);
                eventCorrectionForm.Show();
            }
            catch (Exception except)
            {
                ShowMessageError(except);
            }
        }

        private static EventProcessNfe GetEventProcess(DataRow selectedRow)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id]);
        }

        /// <summary>
        /// Returns true for four statuses only: internal error, in process, rejected and denied.
        /// Any other status returns false, so an Authorized event cannot be edited.
        /// </summary>
        private bool CanEditEvent(ProcessStatusEnum statusEnum)
        {
            switch (statusEnum)
            {
                case ProcessStatusEnum.ErrorInternal:
                case ProcessStatusEnum.Process:
                case ProcessStatusEnum.Rejected:
                case ProcessStatusEnum.Denegaded:
                    return true;
                default:
                    return false;
            }
        }

        private void cmdClearFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // The dates are refilled after the filter is cleared.
                ClearFilter();
                FillDates();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void cmdClearList_Click(object sender, EventArgs e)
        {
            try
            {
                ClearList();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }

        /// <summary>
        /// Gives the correction grid and its history grid new empty tables. The ICMS grids are left
        /// as they are.
        /// </summary>
        private void ClearList()
        {
            EventCCehistGrid.DataSource = new DataTable();
            EventCCeGrid.DataSource = new DataTable();

        }

        private void EventViewCCe_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                // If the focused handle is invalid, such as when the grid is empty, the history
                // grid is emptied instead. Field<int> throws if the Id column is null or its type
                // is not exactly int.
                if (EventCCeView.IsValidRowHandle(e.FocusedRowHandle))
                {
                    int eventId = EventCCeView.GetDataRow(e.FocusedRowHandle).Field<int>(EventProcessNfe.FieldsName.Id);
                    FillHistEvent(eventId, EventCCehistView, EventCCehistGrid);
                }
                else
                {
                    EventCCehistGrid.DataSource = null;
                }
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        /// <summary>
        /// The view is passed in so that several grids can share this handler. It opens the linked
        /// document only when that document's company database matches the current one, and a
        /// mismatch throws.
        /// </summary>
        private void EventView_DocEntry_LinkedClick(object sender, ButtonPressedEventArgs e, DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            try
            {
                if (gridView.IsValidRowHandle(gridView.FocusedRowHandle))
                {
                    int docEntry = gridView.GetFocusedDataRow()[EventProcessNfe.FieldsName.DocEntry].To<int>();
                    int companyId = gridView.GetFocusedDataRow()[EventProcessNfe.FieldsName.CompanyId].To<int>();
                    int linkedObjType = gridView.GetFocusedDataRow()[EventProcessNfe.FieldsName.ObjType].To<int>();
                    if (new SettingService().GetSettingByCompanyId(companyId).CompanyDb != Program.GetCompanyDb())
                        throw new Exception("A empresa do documento não é a empresa corrente.");

                    var linked = new LinkedButtonEventArgs()
                    {
                        LinkedObjectType = (BoLinkedObject)Math.Abs(linkedObjType),
                        Values = new List<object>() { docEntry }
                    };
                    Nampula.UI.Application.GetInstance().PeformLinkedButton(this, linked);
                }
            }
            catch (Exception errors)
            {
                ShowMessageError(errors);
            }
        }

        private void AddCountSummary(DevExpress.XtraGrid.Views.Grid.GridView pGridView, string pFieldName)
        {
            // Counts the rows in the column's footer. With N0, 1234 rows show as "Linhas 1,234",
            // with the separator set by the current culture.
            GridSummaryItem summaryItemNew = pGridView.Columns[pFieldName].SummaryItem;
            summaryItemNew.SummaryType = DevExpress.Data.SummaryItemType.Count;
            summaryItemNew.DisplayFormat = "Linhas {0:N0}";
        }

        private void ViewXmlSuspBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Point (0, 0) is relative to the button, so the menu opens at the button's
                // top-left corner.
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
                Permission.HasPermission(PermissoesNfe.FollowUpChangeStatus, PermissionType.View, true);

                // GetSelectedData returns the selected rows, and each one is updated in
                // ChangeStatus.
                DataRow[] selectedEvents = EventCCeView.GetSelectedData();

                ChangeStatus(selectedEvents);

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Needs two confirmations: the status dialog must return OK, and then the yes/no prompt
        /// must not be No. The status is read inside the using block, before the dialog is
        /// disposed.
        /// </summary>
        private void ChangeStatus(DataRow[] selectedEvents)
        {
            ProcessStatusEnum NfeStatus;
            using (var followupStatusForm = new FollowUpStatusForm())
            {
                if (followupStatusForm.ShowDialog(this) != DialogResult.OK)
                    return;

                NfeStatus = followupStatusForm.NfeStatus;
            }

            if (MessageBox("Deseja realmente alterar o status de todos os eventos selecionadas?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Each row updates its status by batch id and event id, with fixed history text.
            // Field<long> and Field<int> must match the column types exactly, or they throw
            // InvalidCastException. An empty selection still shows the success message and reloads
            // the list.
            foreach (DataRow selectedEvent in selectedEvents)
            {
                var eventId = selectedEvent.Field<int>(EventProcessNfe.FieldsName.Id);
                var batchId = selectedEvent.Field<long>(EventProcessNfe.FieldsName.BatchId);
                _procService.UpdateStatus(batchId, eventId, NfeStatus, "Alteração de Status Manual");
            }

            ShowSucessfullMessage("Operação realizada com sucesso.");

            ClearList();
            FillEvents();
        }

        private void MnuVielXmlEnvio(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.View, true);
                DataRow selectedRow = EventCCeView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");

                ViewXmlEnvio(selectedRow);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ViewXmlEnvio(DataRow selectedRow)
        {
            // The event is reloaded so that its BatchId and Id come from the database. Cancelling
            // the folder dialog returns quietly without a message.
            EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id]);
            string path;
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                    return;

                path = dialog.SelectedPath;
            }

            // CreateXml writes the send XML into the chosen folder, and its result goes to the
            // viewer. The success message appears only after that.
            ViewXml.ViewfileName(new EventProcessService().CreateXml(eventProcess.BatchId, eventProcess.Id, path));

            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        /// <summary>
        /// Works like ViewXmlEnvio but builds the XML with CreateXmlAtorInteressado.
        /// </summary>
        private void ViewXmlEnvioAtorInteressado(DataRow selectedRow)
        {
            EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id]);
            string path;
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                    return;

                path = dialog.SelectedPath;
            }

            ViewXml.ViewfileName(new EventProcessService().CreateXmlAtorInteressado(eventProcess.BatchId, eventProcess.Id, path));

            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        private void MnuVielXmlSefaz(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessViewXml, PermissionType.View, true);

                DataRow[] selectedEvents = EventCCeView.GetSelectedData();

                // Only a null result is rejected. An empty selection passes every check below and
                // starts the worker with no batches.
                if (selectedEvents == null)
                    throw new Exception("Não há linhas selecionadas.");
                var eventos = selectedEvents.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento")).ToList();

                // A single event that is not Authorized rejects the whole request before any
                // folder is asked for.
                if (eventos.Any(c => c.StatusId != (int)ProcessStatusEnum.Authorized)) throw new Exception("Selecione apenas documento autorizados!");
                VerificaRecepingSetting(eventos);

                // Batch ids keep the selection order. SalvarXml later pairs them by position with
                // the XMLs the query collected.
                List<long> batchIds = eventos.Select(c => c.BatchId).ToList();
                string path;
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return;

                    path = dialog.SelectedPath;
                }
                // The progress form takes the worker before the worker starts. The parameters go
                // into a field because XmlSefazWorker_RunWorkerCompleted reads _parametros rather
                // than e.Result.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(xmlSefazWorker);
                _parametros = new ParametrosDoEvento
                {
                    BatchIds = batchIds,
                    Caminho = path,
                    Eventos = eventos
                };

                // If the worker is still busy, RunWorkerAsync throws InvalidOperationException,
                // and the catch below reports it.
                xmlSefazWorker.RunWorkerAsync(_parametros);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        /// <summary>
        /// Runs one query per event, including repeated companies. The first company without a
        /// SettingCompany row throws and stops the check.
        /// </summary>
        private void VerificaRecepingSetting(List<EventProcessNfe> events)
        {
            foreach (var item in events)
            {
                if (DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, item.CompanyId)).FirstOrDefault() == null)
                    throw new Exception($"Não encontrado Configuração da Empresa com o código [{item.CompanyId}]");
            }
        }

        private void btnDacce_Click(object sender, EventArgs e)
        {
            try
            {
                DataRow[] selectedEvents = EventCCeView.GetSelectedData();
                if (selectedEvents.IsEmpty())
                {
                    throw new Exception("Nenhuma linha foi selecionda!");
                }
                var NaoAutorisado = string.Empty;
                // Events that are not Authorized are collected as batch ids with a trailing comma.
                // For example, batches 10 and 12 give "10,12,". Authorized events get their
                // Process loaded by ProcessBatchId before LetterServices.Generate runs. A missing
                // event throws partway through, and letters already generated stay generated.
                foreach (var row in selectedEvents)
                {
                    EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(row.Field<int>(EventProcessNfe.FieldsName.Id)) ?? throw new Exception("Nenhuma linha foi selecionda!");
                    if (eventProcess.StatusEnum != ProcessStatusEnum.Authorized)
                        NaoAutorisado += $"{eventProcess.BatchId},";
                    else
                    {
                        eventProcess.Process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId);
                        new LetterServices().Generate(eventProcess);
                    }
                }
                if (!string.IsNullOrEmpty(NaoAutorisado))
                    MessageBox("Documento(s): " + NaoAutorisado + " nao autorizado!", pIcon: MessageBoxIcon.Asterisk);
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        private void RetransmitirCCeBtn_Click(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.EventProcessRetransmission, PermissionType.View, true);
                // The progress form is created before the selection is checked, so it is also
                // created when nothing is selected.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendCccWorker);
                var selectedDatas = EventCCeView.GetSelectedData();
                    
                if (selectedDatas.IsEmpty())
                {
                    throw new Exception("Não há linhas selecionadas.");
                }

                // A true result from DialogMessageSendEvent ends the handler without sending.
                if (DialogMessageSendEvent())
                    return;

                var events = selectedDatas.Select(x => DBInvOne.GetByKey<EventProcessNfe>(x.Field<int>(EventProcessNfe.FieldsName.Id), "Evento")).ToList();
                sendCccWorker.RunWorkerAsync(events);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void SendCccWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The as cast gives null if the argument is not a List of
            // EventProcessNfe.
            var events = e.Argument as List<EventProcessNfe>;
            _controleDeRetransmicaoDaCartaDeCorrecao.IniciaEnvioManualEmLote(events);
        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread in WinForms. The generic success message
        /// and the list reload run before the outcome is checked, so they also happen after a
        /// cancelled or failed run.
        /// </summary>
        private void SendCccWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _formularioStatusDoProgresso = null;

                ShowSucessfullMessage("Operação realizada com sucesso.");

                ClearList();
                FillEvents();

                if (e.Cancelled)
                {
                    MessageBox("O pedido de retransmissão foi cancelado pelo usuário", pIcon: MessageBoxIcon.Asterisk);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                }
                else
                {
                    ShowSucessfullMessage("Processo de retransmissão foi finalizado");
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void XmlSefazWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ParametrosDoEvento parametros = e.Argument as ParametrosDoEvento;
            // The controller gathers the returned XMLs in its Xmls list, which SalvarXml reads
            // after the worker completes.
            _controleDeConsultaXmlCartaCorrecao.IniciarConsultaDoXml(parametros);
        }

        private void XmlSefazWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _formularioStatusDoProgresso = null;

                // Saving runs before the outcome is checked, so whatever XMLs were collected are
                // saved even when the run was cancelled or failed. If saving throws, the catch
                // reports it and no outcome message is shown.
                SalvarXml(_parametros);

                if (e.Cancelled)
                {
                    MessageBox("O pedido de consulta do XML na SEFAZ foi cancelado pelo usuário", pIcon: MessageBoxIcon.Asterisk);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                }
                else
                {
                    ShowSucessfullMessage("Processo de consulta do XML na SEFAZ foi finalizado");
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void SalvarXml(ParametrosDoEvento parametros)
        {
            var eventosProcessService = new EventProcessService();

            List<string> xmls = _controleDeConsultaXmlCartaCorrecao.Xmls;

            // Zip pairs by position and stops at the shorter list. For example, 3 batch ids and 2
            // XMLs save only the first 2 batches.
            var pares = parametros.BatchIds.Zip(xmls, (batchId, xml) => new { batchId, xml }).ToList();
            foreach (var par in pares)
            {
                // Only the last pair is opened in the viewer, and the others are only saved.
                // ReferenceEquals compares the anonymous instances, so a pair whose batch id and
                // XML equal the last pair's is not opened by mistake. An empty list saves nothing.
                if (ReferenceEquals(pares.Last(), par))
                {
                    ViewXml.ViewfileName(eventosProcessService.SaveXml(par.xml, parametros.Caminho, par.batchId));
                }
                else
                {
                    eventosProcessService.SaveXml(par.xml, parametros.Caminho, par.batchId);
                }
            }
        }

        // INICIO Extension de Icms

        private void FormatControlsExtensionIcms()
        {
            // Sets up the grids first, then the event menu, then the suspension XML menu.
            FormatGridsExtensionIcms();
            CriarMenuExtensionIcms();
            CriarMenuXmlSupsIcms();
        }

        private void FormatGridsExtensionIcms()
        {
            var dbInvOne = new DBInvOne();

            FormatGridEvent(eventIcmsView, eventHistIcmsView, ViewXmlIcmsBtn_Click, ViewXmlRetIcmsBtn_Click);

            // Maps the item StatusId to the ProcessStatus description for the item history grid.
            var statusParam = dbInvOne.CreateFormatGridParam<ProcessStatus>(EventProcessSuspensaoIcmsItensNfe.FieldsName.StatusId, ProcessStatus.FieldsName.ID, ProcessStatus.FieldsName.Description);

            itemHistView.FormatGrid(GetCollumsItens(), statusParam);

            itemHistView.BestFitColumns();
            // Each call to this method adds one more focus handler, so it is meant to run once per
            // form.
            eventIcmsView.FocusedRowChanged += (x,y) => EventView_FocusedRowChanged(eventIcmsView, eventHistIcmsGrid, eventHistIcmsView);
            eventIcmsView.BestFitColumns();
        }

        private void ViewXmlIcmsBtn_Click(object sender, EventArgs e)
        {
            // Needs a valid focused row in the history view. FirstOrDefault can still pass null on
            // when no row is selected.
            if (!eventHistIcmsView.IsValidRowHandle(eventHistIcmsView.FocusedRowHandle)) return;

            var eventHist = eventHistIcmsView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();

            ViewXmlSendBtn(eventHist);
        }

        private void ViewXmlRetIcmsBtn_Click(object sender, EventArgs e)
        {
            if (!eventHistIcmsView.IsValidRowHandle(eventHistIcmsView.FocusedRowHandle)) return;

            var eventHist = eventHistIcmsView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();

            ViewXmlReturn(eventHist);
        }

        /// <summary>
        /// The img parameter becomes the column header image, but the cell button always uses the
        /// xml_requisicao resource. A new RepositoryItemButtonEdit starts with one button, so
        /// Buttons[0] exists. With the text editor disabled, a click on the glyph only raises the
        /// handler passed in.
        /// </summary>
        private GridColumn GetXmlBtn(string caption, string fieldName, Bitmap img, ButtonPressedEventHandler method)
        {
            GridColumn column = new GridColumn()
            {
                Caption = caption,
                FieldName = fieldName,
                Visible = true,
                Image = img
            };
            RepositoryItemButtonEdit repositoryItem = new RepositoryItemButtonEdit();
            repositoryItem.Buttons[0].Kind = ButtonPredefines.Glyph;
            repositoryItem.Buttons[0].Image = Properties.Resources.xml_requisicao;
            repositoryItem.TextEditStyle = TextEditStyles.DisableTextEditor;
            repositoryItem.ButtonClick += method;
            column.ColumnEdit = repositoryItem;
            return column;
        }

        /// <summary>
        /// Builds the eleven history fields, aliased T1, including the send XML and return XML
        /// columns.
        /// </summary>
        private TableAdapterFieldCollection GetCollumsHist()
        {
            TableQuery table = new TableQuery(new EventProcessHistNfe(), true, "T1");
            TableAdapterFieldCollection columns = new TableAdapterFieldCollection();
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.Id]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.StatusId]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.DateAdd]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.DataRetorno]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.Hist]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.RetornoId]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.ProtocolNumber]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.UserName]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.Machine]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.XmlDeEnvio]);
            columns.Add(table.Fields[EventProcessHistNfe.FieldsName.XmlDeRetorno]);
            return columns;
        }

        // FAIM Extension de Icms
    }
}
