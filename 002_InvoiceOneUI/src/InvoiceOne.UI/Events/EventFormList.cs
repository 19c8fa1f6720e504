/*
 * Sets up and drives the event list form for NF-e event processes. When Listar is clicked, the
 * dates are checked and `FillEvents` runs. It builds an `EventFilters` from the filter controls
 * and queries `_eventSearch`. It then splits the result by event type into three tables: letter of
 * correction, ICMS extension and interested actor. Each table is bound to its own grid, and the
 * focused-row handler loads that row's history. `FormatGridEvent` fills the static `_docTypes` map
 * that the display-text handler reads. The history grids get buttons that unzip the stored request
 * or return XML into a folder the user picks and then open it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using ServiceDcto = InvoiceOne.DI.Processes.Document;
using Document = Nampula.DI.B1.Documents.Document;

namespace InvoiceOne.UI.Events
{
    public partial class EventFormList : Nampula.UI.Form
    {
        /// <summary>
        /// Applies the same layout to a master view and its history view, so the XML handlers are
        /// passed in rather than fixed. The event view gets lookups for event type, document type,
        /// status and company, plus date formats and link buttons. The history view gets lookups
        /// for status, environment and SEFAZ provider, the preview text and the two XML button
        /// columns.
        /// </summary>
        private void FormatGridEvent(GridView eventProcess, GridView eventHistView, Action<object, ButtonPressedEventArgs> eventXmlReturnView, Action<object, ButtonPressedEventArgs> eventXmlSendView)
        {
            // A single `DBInvOne` instance is reused by every lookup parameter built below.
            var dbInvOne = new DBInvOne();
            // Each parameter names the grid field to translate, followed by the key column and the
            // description column of the source table.
            var eventTypeFormatTupla = GridViewExtension.CreateFormatGridParam<EventType>(dbInvOne, EventProcessNfe.FieldsName.EventTypeId, TableAdapterDomain<EventTypeEnum>.FieldsName.ID,
                 TableAdapterDomain<EventTypeEnum>.FieldsName.Description);
            // `GetDocTypes` also rebuilds the static `_docTypes` map. The
            // `CustomColumnDisplayText` handler attached below reads that map, so this call has to
            // come first.
            var dcTypeFormatTupla = GetDocTypes();
            var statusFormatTupla = GridViewExtension.CreateFormatGridParam<ProcessStatus>(dbInvOne, ProcessHist.FieldsName.StatusId, TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID,
                 TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description);
            var companyFormatTupla = GridViewExtension.CreateFormatGridParam<SettingCompany>(dbInvOne, Process.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName);
            var sefazFormatTupla = GridViewExtension.CreateFormatGridParam<ProvedorSefaz>(dbInvOne, EventProcessHistNfe.FieldsName.ProvedorSefazId, TableAdapterDomain<ProvedorSefazEnum>.FieldsName.ID,
                                                                        TableAdapterDomain<ProvedorSefazEnum>.FieldsName.Description);

            // The SEFAZ lookup is left out here; it is only applied to the history view further
            // down.
            eventProcess.FormatGrid(_procService.GetEventColumns(), eventTypeFormatTupla, dcTypeFormatTupla, statusFormatTupla, companyFormatTupla);
            eventProcess.CustomColumnDisplayText += EventView_CustomColumnDisplayText;
            eventProcess.Columns[EventProcessNfe.FieldsName.DateHourEvent].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            // `DocEntry` and `Serial` share one link handler, and `CardCode` and `CardName` share
            // the business-partner handler.
            eventProcess.Columns[EventProcessNfe.FieldsName.DocEntry].SetLinkedButton(EventView_DocEntry_LinkedClick);
            eventProcess.Columns[EventProcessNfe.FieldsName.Serial].SetLinkedButton(EventView_DocEntry_LinkedClick);

            eventProcess.Columns[Document.FieldsName.CardCode].Caption = "Código do Cliente";
            eventProcess.Columns[Document.FieldsName.CardCode].SetLinkedButton(EventView_CardCode_LinkedClick);
            eventProcess.Columns[Document.FieldsName.CardName].Caption = "Nome do Cliente";
            eventProcess.Columns[Document.FieldsName.CardName].SetLinkedButton(EventView_CardCode_LinkedClick);
            // `Id` is hidden but stays in the bound table, because the focused-row handlers read
            // it to load the history.
            eventProcess.Columns[EventProcessNfe.FieldsName.Id].Visible = false;
            
            eventProcess.CreateMenuExport();
            // The count summary runs on the hidden `Id` column, so it shows the number of listed
            // events.
            AddCountSummary(eventProcess, EventProcessNfe.FieldsName.Id);

            var envEventTupla = GridViewExtension.CreateFormatGridParam<ProcessEnviroment>(dbInvOne, EventProcessHistNfe.FieldsName.EnviromentId, TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.ID,
                 TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.Description);

            eventHistView.FormatGrid(_procService.GetEventHistColumns(), statusFormatTupla, envEventTupla, sefazFormatTupla);
            // `Hist` is hidden as a column but still shown, because the next line makes it the
            // preview text under each history row.
            eventHistView.SetVisible(new List<string> { EventProcessHistNfe.FieldsName.Hist }, false);

            eventHistView.PreviewFieldName = EventProcessHistNfe.FieldsName.Hist;
            eventHistView.Columns[EventProcessHistNfe.FieldsName.DateAdd].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            eventHistView.Columns[EventProcessHistNfe.FieldsName.DateHourRegEvent].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            eventHistView.Columns[EventProcessHistNfe.FieldsName.Id].Visible = false;

            // The lambdas wrap the callbacks that were passed in, so the button columns call
            // whichever handlers the caller supplied.
            var colXmlSend = GetXmlBtn(BtnEnvCaption, BtnEnvFieldName, Resources.xml_requisicao, (x, y) => eventXmlSendView(x, y));
            eventHistView.Columns.Add(colXmlSend);

            var colXmlReturn = GetXmlBtn(BtnRetCaption, BtnRetFieldName, Resources.xml_retorno, (x, y) => eventXmlReturnView(x, y));
            eventHistView.Columns.Add(colXmlReturn);
        }

        /// <summary>
        /// Does nothing if the CCe history view has no valid focused row. Otherwise it shows the
        /// request XML of the first selected history row. Any exception, including a missing XML,
        /// is shown in a message box instead of being raised further.
        /// </summary>
        private void XmlButtonCCe_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!EventCCehistView.IsValidRowHandle(EventCCehistView.FocusedRowHandle))
                    return;

                var processHist = EventCCehistView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();
                ViewXmlSendBtn(processHist);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Unzips the stored request XML and throws when the result is null or empty. It then asks
        /// for a folder; if the user cancels, it returns without writing anything. With `BatchId`
        /// 42, the file is named Env42.xml inside the chosen folder.
        /// </summary>
        private void ViewXmlSendBtn(EventProcessHistNfe processHist)
        {
            var docPath = processHist.XmlDeEnvio.UnZipStr();

            if (string.IsNullOrEmpty(docPath))
                throw new Exception("XML não encontrado!");

            var path = GetFolderPathOrNull();
            if (path == null) return;

            ViewXml.ViewfileName(System.IO.Path.Combine(path, $"Env{processHist.BatchId}.xml"), docPath);
        }

        private void XmlRetButton_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!EventCCehistView.IsValidRowHandle(EventCCehistView.FocusedRowHandle))
                    return;

                var processHist = EventCCehistView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();
                ViewXmlReturn(processHist);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Works the same way as `ViewXmlSendBtn`, but uses the return XML and the "Ret" prefix.
        /// For example, `BatchId` 42 gives Ret42.xml.
        /// </summary>
        private void ViewXmlReturn(EventProcessHistNfe processHist)
        {
            var docPath = processHist.XmlDeRetorno.UnZipStr();

            if (string.IsNullOrEmpty(docPath))
                throw new Exception("XML não encontrado!");

            var path = GetFolderPathOrNull();
            if (path == null) return;

            ViewXml.ViewfileName(System.IO.Path.Combine(path, $"Ret{processHist.BatchId}.xml"), docPath);
        }

        /// <summary>
        /// Returns the chosen folder, or null for any result other than OK. The `using` block
        /// disposes the dialog on both paths.
        /// </summary>
        private string GetFolderPathOrNull()
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    return folderBrowserDialog.SelectedPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Attaches a context menu with the request and SEFAZ XML entries to `viewXmlButton`, so
        /// those choices appear on right-click.
        /// </summary>
        private void CreateButtonViewXmlLetterCorrection()
        {
            var contexMenu = new ContextMenuStrip();
            contexMenu.Items.Add("Xml de Envio", null, MnuVielXmlEnvio);
            contexMenu.Items.Add("Xml SEFAZ", null, MnuVielXmlSefaz);
            viewXmlButton.ContextMenuStrip = contexMenu;
        }

        /// <summary>
        /// Opens the business partner of the focused row, but only when the company of that row
        /// uses the database the program is currently connected to. Otherwise it shows an error.
        /// </summary>
        private void EventView_CardCode_LinkedClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!EventCCeView.IsValidRowHandle(EventCCeView.FocusedRowHandle))
                    return;

                var cardCode = EventCCeView.GetFocusedDataRow()[Document.FieldsName.CardCode];
                var companyId = EventCCeView.GetFocusedDataRow()[EventProcessNfe.FieldsName.CompanyId].To<int>();

                var settingComp = new SettingService().GetSettingByCompanyId(companyId);
                // The company id stored on the row is resolved to its settings, so the comparison
                // is made between database names and not between ids.
                if (settingComp.CompanyDb != Program.GetCompanyDb())
                    throw new Exception("A empresa do documento não é a empresa corrente.");

                var linkArgs = new LinkedButtonEventArgs()
                {
                    LinkedObjectType = BoLinkedObject.lf_BusinessPartner,
                    Values = new List<object>() { cardCode }
                };
                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, linkArgs);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Replaces the display text only for the `ObjType` column, and only when its integer value
        /// is a key in `_docTypes`. For example, a value found in the map shows the document name
        /// from `DocumentObjectType.GetName`; any other value keeps the default text.
        /// </summary>
        private void EventView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == Document.FieldsName.ObjType && _docTypes.ContainsKey(e.Value.To<int>()))
            {
                e.DisplayText = _docTypes[e.Value.To<int>()];
                return;
            }
        }

        /// <summary>
        /// Builds a distinct query over the company settings (alias T1) joined to the TaxOne entity
        /// table (alias T2). The join condition is `CompanyId` equals the entity `ID`, and the
        /// query returns company id, company name, CNPJ and entity id.
        /// </summary>
        private TableQuery GetTableQuerForCompany()
        {
            var settingColl = DBInvOne.CreateObject<SettingCompany>();
            var entCol = DBTaxOne.CreateObject<Entidade>();
            var table = new TableQuery(settingColl, false, "T1");
            var entTable = new TableQuery(entCol, false, "T2");

            table.Fields.Add(settingColl.Collumns[SettingCompany.FieldsName.CompanyId]);
            table.Fields.Add(settingColl.Collumns[SettingCompany.FieldsName.CompanyName]);
            table.Fields.Add(entCol.Collumns[Entidade.FieldsName.CNPJ]);
            table.Fields.Add(entCol.Collumns[Entidade.FieldsName.ID]);

            table.Distinct = true;

            var joinParamSet = new QueryParam(settingColl.Collumns[SettingCompany.FieldsName.CompanyId])
            {
                Value1Column = new QueryParam(entCol.Collumns[Entidade.FieldsName.ID])
            };

            var joinCols = new WhereCollection() { joinParamSet };
            table.Joins.Add(new Join(entTable, joinCols));
            return table;
        }

        /// <summary>
        /// Empties every filter editor and sets the status back to `None`. `FillDates` then sets
        /// the date range again, so the dates are never left empty.
        /// </summary>
        private void ClearFilter()
        {
            txtCompanyId.EditValue = null;
            txtCompanyName.EditValue = null;
            txtCardCode.EditValue = null;
            txtCardName.EditValue = null;
            txtDateStart.EditValue = null;
            txtDateEnd.EditValue = null;
            txtBatch.EditValue = null;
            cboStatus.Select(ProcessStatusEnum.None.To<int>());
            FillDates();
        }

        /// <summary>
        /// Opens the tab and batch that were preselected through `_tabSelect` and `_batchIdSelect`,
        /// loads the events, and then loads the history of the first row in the
        /// letter-of-correction view.
        /// </summary>
        private void SelectDocument()
        {
            // This exits early only when both values are unset. A `None` tab with a batch set
            // still reaches the `default` branch, which also returns before anything is loaded.
            if (_tabSelect == TabSelectEventEnum.None && _batchIdSelect == 0)
                return;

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

                default:
                    return;
            }

            txtBatch.EditValue = _batchIdSelect;
            FillEvents();

            // `GetDataRow(0)` returns null when the filtered list is empty, and in that case no
            // history is loaded.
            var currentRow = EventCCeView.GetDataRow(0);

            if (currentRow == null)
                return;

            var key = currentRow.Field<int>(EventProcessNfe.FieldsName.Id);
            FillHistCCe(key);
            return;
        }

        /// <summary>
        /// Botão Listar
        /// </summary>
        private void CmdList_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is put back in `finally`, so it is restored even when date
                // validation throws.
                Cursor.Current = Cursors.WaitCursor;

                // The check uses the editor text, so an editor with no visible date fails here
                // before `GetEventsFilter` converts the value.
                if (string.IsNullOrEmpty(txtDateStart.Text))
                    throw new Exception("Informe a data Inicial.");

                if (string.IsNullOrEmpty(txtDateEnd.Text))
                    throw new Exception("Informe a data Final.");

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

        /// <summary>
        /// Runs one query and spreads its rows over three tables. Rows whose type is in neither
        /// `EventIcms` nor the two cases below are left out of every tab.
        /// </summary>
        private void FillEvents()
        {
            var filterParams = GetEventsFilter();
            var listEvents = _eventSearch.GetEventsByFilters(filterParams);

            // `Clone` copies only the schema, so the three tables start empty with the same
            // columns, and `ImportRow` can copy rows across unchanged.
            var eventsCCe = listEvents.Clone();
            var eventsIcms = listEvents.Clone();
            var eventsCceAtor = listEvents.Clone();

            for (int i = 0; i < listEvents.Rows.Count; ++i)
            {
                var eventTypeId = listEvents.Rows[i].Field<int>(EventProcessNfe.FieldsName.EventTypeId);
                // The `EventIcms` check runs before the switch, so a type id listed there always
                // goes to the ICMS tab.
                if (EventIcms.Contains(eventTypeId))
                {
                    eventsIcms.ImportRow(listEvents.Rows[i]);
                    continue;
                }

                switch (eventTypeId)
                {
                    case 110110: // CCE
                        eventsCCe.ImportRow(listEvents.Rows[i]);
                        break;

                    case 110150: // Ator Interessado
                        eventsCceAtor.ImportRow(listEvents.Rows[i]);
                        break;
                }
            }

            FillEventsCCe(eventsCCe);
            FillEventsExtensionIcms(eventsIcms);
            FillEventsAtorInteressado(eventsCceAtor);
        }

        private void FillEventsCCe(DataTable eventList)
        {
            EventCCeGrid.DataSource = null;
            EventCCeGrid.DataSource = eventList;
            EventCCeView.BestFitColumns();
            // The focus handler is called directly with the current focused handle, so the history
            // grid follows the newly bound data. It is cleared when the list has no valid row.
            EventViewCCe_FocusedRowChanged(EventCCeView, new FocusedRowChangedEventArgs(-3300, EventCCeView.FocusedRowHandle));
        }

        private void FillEventsExtensionIcms(DataTable eventsList)
        {
            eventIcmsGrid.DataSource = eventsList;
            eventIcmsView.BestFitColumns();
            EventIcmsView_FocusedRowChanged(eventIcmsView, new FocusedRowChangedEventArgs(-3300, eventIcmsView.FocusedRowHandle));
        }

        private void FillEventsAtorInteressado(DataTable eventsList)
        {
            EventAtorGrid.DataSource = eventsList;
            EventAtorView.BestFitColumns();
            EventAtorInteressado_FocusedRowChanged(EventAtorView, new FocusedRowChangedEventArgs(-3300, EventAtorView.FocusedRowHandle));
        }

        /// <summary>
        /// Reads the filter controls into `EventFilters`. `CardCode` falls back to
        /// `_filter.CardCode` when its editor is empty, and `DocType` and `DocNum` come only from
        /// `_filter`. The current company database and user name are always included.
        /// </summary>
        private EventFilters GetEventsFilter()
        {
            DateTime? firstHour = txtDateStart.EditValue.To<DateTime>().FirstHour();
            DateTime? lastHour = txtDateEnd.EditValue.To<DateTime>().LastHour();

            return new EventFilters()
            {
                CompanyId = txtCompanyId.EditValue.To<int>(),
                CompanyName = txtCompanyName.EditValue.To<string>(),
                CardCode = string.IsNullOrEmpty(txtCardCode.EditValue.To<string>()) ? _filter.CardCode : txtCardCode.EditValue.To<string>(),
                DateStart = firstHour,
                DateEnd = lastHour,
                DocEntry = TxtDocEntry.EditValue.To<int>(),
                DocType = _filter.DocType,
                DocNum = _filter.DocNum,
                BatchId = txtBatch.EditValue.To<long>(),
                ProcessStatus = (ProcessStatusEnum)cboStatus.Selected.Value.To<int>(),
                CompanyDb = Program.GetCompanyDb(),
                UserName = Program.GetUserName()
            };
        }

        /// <summary>
        /// Rebuilds the static map from every member of `eDocumentObjectType`, keyed by its integer
        /// value, and returns it paired with the `ObjType` field name for `FormatGrid`.
        /// `Dictionary.Add` throws if two enum members share the same integer.
        /// </summary>
        private static KeyValuePair<string, Dictionary<object, string>> GetDocTypes()
        {
            _docTypes = new Dictionary<object, string>();
            foreach (eDocumentObjectType doc in Enum.GetValues(typeof(eDocumentObjectType)))
            {
                _docTypes.Add(doc.To<int>(), DocumentObjectType.GetName(doc));
            }

            return new KeyValuePair<string, Dictionary<object, string>>(Document.FieldsName.ObjType, _docTypes);
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void cmdNovo_Click(object sender, EventArgs e)
        {
            try
            {
                // The permission check runs before any object is created or any form is opened.
                Permission.HasPermission(PermissoesNfe.EventProcessAdd, PermissionType.Add);
                var evProcess = DBInvOne.CreateObject<EventProcessNfe>();
                var evLetteCorretion = DBInvOne.CreateObject<EventProcessLetterCorrectionNfe>();

                // A new event is always typed as a letter of correction and opened in add mode, in
                // a separate non-modal form.
                evProcess.EventTypeEnum = EventTypeEnum.LetterCorrection;
                var frmEvProc = new EventLetterCorrectionForm(evProcess, evLetteCorretion, Nampula.UI.BoFormMode.AddMode);
                frmEvProc.Show();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void cmdEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // With no focused row, the `??` throws, and the message is shown by the catch
                // block below.
                var selectedRow = EventCCeView.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");

                // The event is loaded again from the database by its `Id`, so the status check
                // uses the stored status and not the grid value.
                var evProcess = GetEventProcess(selectedRow);
                if (!CanEditEvent(evProcess.StatusEnum))
                {
                    throw new Exception($"Não é possivel alterar este evento, pois o status atual é: [{evProcess.StatusEnum.GetDescription()}].");
                }

                // The letter details are loaded through the event's `Id` and opened in edit mode
                // alongside the event.
                var evLetter = _eventSearch.GetProcessLetter(evProcess.Id);

                var frmEvProc = new EventLetterCorrectionForm(evProcess, evLetter, Nampula.UI.BoFormMode.EditMode);
                frmEvProc.Show();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private static EventProcessNfe GetEventProcess(DataRow selectedRow)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(selectedRow[EventProcessNfe.FieldsName.Id]);
        }

        /// <summary>
        /// Only `AddProcess`, `Error` and `Rejected` allow editing; every other status, `None`
        /// included, blocks it.
        /// </summary>
        private bool CanEditEvent(ProcessStatusEnum statusEnum)
        {
            switch (statusEnum)
            {
                case ProcessStatusEnum.AddProcess:
                case ProcessStatusEnum.Error:
                case ProcessStatusEnum.Rejected:
                    return true;

                default:
                    return false;
            }
        }

        private void cmdClearFilter_Click(object sender, EventArgs e)
        {
            try
            {
                ClearFilter();
                // `ClearFilter` already calls `FillDates`, so the dates are reset a second time
                // here.
                FillDates();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void cmdClearList_Click(object sender, EventArgs e)
        {
            try
            {
                ClearList();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Replaces only the letter-of-correction list and its history with empty tables. The ICMS
        /// and interested-actor grids keep their data.
        /// </summary>
        private void ClearList()
        {
            EventCCehistGrid.DataSource = new DataTable();
            EventCCeGrid.DataSource = new DataTable();
        }

        /// <summary>
        /// For a valid focused row, the handler reads its `Id` and loads that event's history. An
        /// invalid handle, such as on an empty list, unbinds the history grid instead.
        /// </summary>
        private void EventViewCCe_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                if (EventCCeView.IsValidRowHandle(e.FocusedRowHandle))
                {
                    var dr = EventCCeView.GetDataRow(e.FocusedRowHandle);
                    var key = dr.Field<int>(EventProcessNfe.FieldsName.Id);
                    FillHistCCe(key);
                }
                else
                {
                    EventCCehistGrid.DataSource = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Works the same way as the letter-of-correction handler, but on the ICMS view and its
        /// history grid.
        /// </summary>
        private void EventIcmsView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                if (eventIcmsView.IsValidRowHandle(e.FocusedRowHandle))
                {
                    var dr = eventIcmsView.GetDataRow(e.FocusedRowHandle);
                    var key = dr.Field<int>(EventProcessNfe.FieldsName.Id);
                    FillHistIcms(key);
                }
                else
                {
                    eventHistIcmsGrid.DataSource = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Works the same way as the letter-of-correction handler, but on the interested-actor view
        /// and its history grid.
        /// </summary>
        private void EventAtorInteressado_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                if (EventAtorView.IsValidRowHandle(e.FocusedRowHandle))
                {
                    var dr = EventAtorView.GetDataRow(e.FocusedRowHandle);
                    var key = dr.Field<int>(EventProcessNfe.FieldsName.Id);
                    FillHistAtor(key);
                }
                else
                {
                    EventAtorHistGrid.DataSource = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
