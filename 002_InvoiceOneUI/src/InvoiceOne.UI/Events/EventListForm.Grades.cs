/*
 * Loads and formats the event grids of the event list form. FillEvents runs one search built from
 * the filter boxes and the shared _filter. It splits the rows by event type into six tables with
 * the same columns: ICMS group, correction letter, interested actor, delivery failure, proof of
 * delivery and ECONF. It binds each table to its tab and refreshes that tab's history for the
 * focused event. FormatGridEvent sets lookup captions, date formats, linked buttons and the two
 * XML button columns for one event view and its history view. The XML viewers unzip the stored
 * send or return XML, ask for a folder and write Env{batch}.xml or Ret{batch}.xml there.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    using FormsApp = Nampula.UI.Application;
    using DataGrid = Nampula.UI.DataGrid;

    public partial class EventListForm : Nampula.UI.Form
    {
        /// <summary>
        /// Runs after a record is picked from the batch list. It copies DocEntry and the batch into
        /// the text boxes and replaces _filter with the record's company, document and customer
        /// values. GetEventsFilter later takes DocType and a fallback CardCode from this _filter.
        /// </summary>
        private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                TxtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtBatch.EditValue = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();

                _filter = new EventFilters()
                {
                    CompanyId = e.Record[Process.FieldsName.CompanyId].To<int>(),
                    BatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>(),
                    DocType = e.Record[Process.FieldsName.DocType].To<int>(),
                    DocEntry = e.Record[Process.FieldsName.DocEntry].To<int>(),
                    DocSerial = e.Record[Document.FieldsName.Serial].To<int>(),
                    CardCode = e.Record[Document.FieldsName.CardCode].To<string>(),
                };
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void LinkedDocBtn_Click(object sender, EventArgs e)
        {
            // _filter.DocEntry is set only by a batch pick. After ClearFilter or before any pick
            // it is the default value, so this message appears.
            if (_filter.DocEntry == 0)
            {
                throw new Exception("Selecione um documento");
            }

            // DocType may be stored with a sign, and Math.Abs maps both signs to one linked object
            // type. For example, -5 and 5 open the same kind of document.
            var arg = new LinkedButtonEventArgs
            {
                LinkedObjectType = (BoLinkedObject)Math.Abs(_filter.DocType),
                Values = new System.Collections.Generic.List<object> { _filter.DocEntry }
            };

            Nampula.UI.Application.GetInstance().PeformLinkedButton(this, arg);
        }

        private void FormatGridEvent(DevExpress.XtraGrid.Views.Grid.GridView eventProcess,
           DevExpress.XtraGrid.Views.Grid.GridView eventHistView,
           Action<object, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs> eventXmlReturnView,
           Action<object, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs> eventXmlSendView)
        {
            // Each CreateFormatGridParam pairs a grid field name with a dictionary from stored ids
            // to description text. FormatGrid uses these pairs to show names in place of ids.
            var db = new DBInvOne();
            KeyValuePair<string, Dictionary<object, string>> eventTypePar = GridViewExtension.CreateFormatGridParam<EventType>(db,
                                                                                                                 EventProcessNfe.FieldsName.EventTypeId,
                                                                                                                 TableAdapterDomain<EventTypeEnum>.FieldsName.ID,
                                                                                                                 new string[] { TableAdapterDomain<EventTypeEnum>.FieldsName.Description });
            KeyValuePair<string, Dictionary<object, string>> eventDocType = GetDocTypes();
            KeyValuePair<string, Dictionary<object, string>> procStatusProce = GridViewExtension.CreateFormatGridParam<ProcessStatus>(db,
                                                                                                                 ProcessHist.FieldsName.StatusId,
                                                                                                                 TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID ,
                                                                                                                 new string[] { TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description });
            KeyValuePair<string, Dictionary<object, string>> settingCompany = GridViewExtension.CreateFormatGridParam<SettingCompany>(db,
                                                                                                               Process.FieldsName.CompanyId,
                                                                                                               SettingCompany.FieldsName.CompanyId,
                                                                                                               new string[] { SettingCompany.FieldsName.CompanyName });
            KeyValuePair<string, Dictionary<object, string>> provedorSefazPar = GridViewExtension.CreateFormatGridParam<ProvedorSefaz>(db,
                                                                                                                    EventProcessHistNfe.FieldsName.ProvedorSefazId,
                                                                                                                    TableAdapterDomain<ProvedorSefazEnum>.FieldsName.ID,
                                                                                                                    new string[] { TableAdapterDomain<ProvedorSefazEnum>.FieldsName.Description });
            // The event view gets lookups for event type, document type, status and company. The
            // history view further down gets status, environment and SEFAZ provider.
            GridViewExtension.FormatGrid(eventProcess, _procService.GetEventColumns(), eventTypePar, eventDocType, procStatusProce, settingCompany);
            // This handler reads _docTypes, which the GetDocTypes call above fills before any row
            // is displayed.
            eventProcess.CustomColumnDisplayText += EventView_CustomColumnDisplayText;
            eventProcess.Columns[EventProcessNfe.FieldsName.DateHourEvent].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            // DocEntry and Serial both open the linked document. CardCode and CardName further
            // down both open the business partner.
            eventProcess.Columns[EventProcessNfe.FieldsName.DocEntry].SetLinkedButton((sender, e) => EventView_DocEntry_LinkedClick(sender, e, eventProcess), false);
            eventProcess.Columns[EventProcessNfe.FieldsName.Serial].SetLinkedButton((sender, e) => EventView_DocEntry_LinkedClick(sender, e, eventProcess), false);
            eventProcess.Columns[Document.FieldsName.CardCode].Caption = "Código do Cliente";
            eventProcess.Columns[Document.FieldsName.CardCode].SetLinkedButton((sender, e) => EventView_CardCode_LinkedClick(sender, e, eventProcess), false);
            eventProcess.Columns[Document.FieldsName.CardName].Caption = "Nome do Cliente";
            eventProcess.Columns[Document.FieldsName.CardName].SetLinkedButton((sender, e) => EventView_CardCode_LinkedClick(sender, e, eventProcess), false);
            // Id is only hidden. It stays in the row data because the focus, status and XML
            // handlers read it to load the event and its history.
            eventProcess.Columns[EventProcessNfe.FieldsName.Id].Visible = false;
            eventProcess.CreateMenuExport();
            AddCountSummary(eventProcess, EventProcessNfe.FieldsName.Id);
            KeyValuePair<string, Dictionary<object, string>> processEnviomentPar = GridViewExtension.CreateFormatGridParam<ProcessEnviroment>(db,
                                                                                                                    EventProcessHistNfe.FieldsName.EnviromentId,
                                                                                                                    TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.ID,
                                                                                                                    new string[] { TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.Description });
            GridViewExtension.FormatGrid(eventHistView, _procService.GetEventHistColumns(), procStatusProce, processEnviomentPar, provedorSefazPar);
            // The Hist text is hidden as a column and shown instead as preview text under each
            // history row.
            eventHistView.SetVisible(new List<string> { EventProcessHistNfe.FieldsName.Hist }, false);
            eventHistView.PreviewFieldName = EventProcessHistNfe.FieldsName.Hist;
            eventHistView.Columns[EventProcessHistNfe.FieldsName.DateAdd].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            eventHistView.Columns[EventProcessHistNfe.FieldsName.DateHourRegEvent].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            eventHistView.Columns[EventProcessHistNfe.FieldsName.Id].Visible = false;

            // The caller's send and return actions are wrapped as button columns, so each tab
            // decides which history view its buttons read.
            var xmlButtonSend = GetXmlBtn(BtnEnvCaption, BtnEnvFieldName, Properties.Resources.xml_requisicao, (x, y) => { eventXmlSendView(x, y); });
            eventHistView.Columns.Add(xmlButtonSend);

            var xmlButtonRet = GetXmlBtn(BtnRetCaption, BtnRetFieldName, Properties.Resources.xml_retorno, (x, y) => { eventXmlReturnView(x, y); });
            eventHistView.Columns.Add(xmlButtonRet);
        }

        private void FillEvents()
        {
            EventFilters filters = GetEventsFilter();

            // One search returns the events of every type. The tabs differ only in how the rows
            // are split below.
            DataTable data = _eventSearch.GetEventsByFilters(filters);

            // Clone copies the columns but no rows, so ImportRow can copy each row into a table
            // with the same layout.
            DataTable dataCCe = data.Clone();
            DataTable dataIcms = data.Clone();
            DataTable dataAtorInteressado = data.Clone();
            DataTable dataFailureDelivery = data.Clone();
            DataTable comprovanteEntrega = data.Clone();
            DataTable dataEconf = data.Clone();

            // ICMS types are checked first, so any type in EventIcms goes to the ICMS tab. Types
            // that match neither EventIcms nor a case below appear in no tab.
            data.AsEnumerable().ToList().ForEach(row =>
            {
                int eventTypeId = row.Field<int>(EventProcessNfe.FieldsName.EventTypeId);
                if (EventIcms.Contains(eventTypeId))
                    dataIcms.ImportRow(row);
                else
                {
                    switch (eventTypeId)
                    {
                        case (int)EventTypeEnum.LetterCorrection:
                            dataCCe.ImportRow(row);
                            break;
                        case (int)EventTypeEnum.AtorInteressado:
                            dataAtorInteressado.ImportRow(row);
                            break;
                        case (int)EventTypeEnum.FailureDelivery:
                            dataFailureDelivery.ImportRow(row);
                            break;
                        case (int)EventTypeEnum.CanhotoDigital:
                            comprovanteEntrega.ImportRow(row);
                            break;
                        case (int)EventTypeEnum.Econf:
                            dataEconf.ImportRow(row);
                            break;
                    }
                }
            });

            // Each tab is rebound even when its table is empty, which also clears that tab's
            // history grid.
            FillEvents(dataCCe, EventCCeGrid, EventCCeView, EventCCehistGrid, EventCCehistView);
            FillEvents(dataIcms, eventIcmsGrid, eventIcmsView, eventHistIcmsGrid, eventHistIcmsView);
            FillEvents(dataAtorInteressado, EventAtorGrid, EventAtorView, EventAtorHistGrid, EventAtorHistView);
            FillEvents(dataFailureDelivery, EventDeliveryGrid, EventDeliveryView, EventDeliveryHistGrid, EventDeliveryHistView);
            FillEvents(comprovanteEntrega, EventProofDeliveryProcessGrid, EventProofDeliveryProcessView, EventProofDeliveryHistGrid, EventProofDeliveryHistView);
            FillEvents(dataEconf, EventEconfGrid, EventEconfView, EventEconfHistGrid, EventEconfHistView);

        }
        private void FillEvents(DataTable data, DataGrid gridEvent, DevExpress.XtraGrid.Views.Grid.GridView viewEvent,
                                               DataGrid gridHist, DevExpress.XtraGrid.Views.Grid.GridView viewHist)
        {
            gridEvent.DataSource = data;
            viewEvent.BestFitColumns();
            // The history is refreshed directly for whatever row is focused after rebinding,
            // instead of waiting for a focus change.
            EventView_FocusedRowChanged(viewEvent, gridHist, viewHist);
        }

        private void EventView_FocusedRowChanged(DevExpress.XtraGrid.Views.Grid.GridView viewEvent,
                                                 DataGrid gridHist, DevExpress.XtraGrid.Views.Grid.GridView viewHist)
        {
            try
            {
                // An empty grid has no valid focused handle, so the history grid is unbound rather
                // than left showing an earlier event.
                if (viewEvent.IsValidRowHandle(viewEvent.FocusedRowHandle))
                {
                    int eventId = viewEvent.GetDataRow(viewEvent.FocusedRowHandle).Field<int>(EventProcessNfe.FieldsName.Id);
                    FillHistEvent(eventId, viewHist, gridHist);
                }
                else
                {
                    gridHist.DataSource = null;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void FillHistEvent(int eventId, DevExpress.XtraGrid.Views.Grid.GridView histView, DataGrid histGrid)
        {
            // History is fetched again on every focus change. Nothing is cached between calls.
            List<EventProcessHistNfe> docHists = GetHistEvents(eventId);
            histGrid.DataSource = null;
            histGrid.DataSource = docHists;
            histView.BestFitColumns();
        }
        private EventFilters GetEventsFilter()
        {
            DateTime? dateStart = txtDateStart.EditValue.To<DateTime>().FirstHour();
            DateTime? dateEnd = txtDateEnd.EditValue.To<DateTime>().LastHour();
            return new EventFilters
            {
                CompanyId = txtCompanyId.EditValue.To<int>(),
                CompanyName = txtCompanyName.EditValue.To<string>(),
                CardCode = string.IsNullOrEmpty(txtCardCode.EditValue.To<string>()) ? _filter.CardCode : txtCardCode.EditValue.To<string>(),
                DateStart = dateStart,
                DateEnd = dateEnd,
                DocEntry = TxtDocEntry.EditValue.To<int>(),
                DocType = _filter.DocType,
                DocNum = _filter.DocNum,
                BatchId = txtBatch.EditValue.To<long>(),
                ProcessStatus = (ProcessStatusEnum) cboStatus.Selected.Value.To<int>(),
                CompanyDb = Program.GetCompanyDb(),
                UserName = Program.GetUserName()
            };
        }
        private static KeyValuePair<string, Dictionary<object, string>> GetDocTypes()
        {
            // Rebuilds the static _docTypes from every value of eDocumentObjectType on each call.
            // The keys are boxed ints, so the int lookups in EventView_CustomColumnDisplayText
            // match them.
            _docTypes = Enum.GetValues(typeof(eDocumentObjectType))
                .Cast<eDocumentObjectType>()
                .ToDictionary(docType => (object)docType.To<int>(), docType => DocumentObjectType.GetName(docType));
            return new KeyValuePair<string, Dictionary<object, string>>(Document.FieldsName.ObjType, _docTypes);
        }
        public List<EventProcessHistNfe> GetHistEvents(int eventId)
        {
            return _eventSearch.GetDocHist(eventId);
        }
        private void FormatControlsLetterCorrection()
        {
            // Anchoring to all four sides lets the splitter stretch with the form.
            spliContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            CreateViewsLetterCorrection();
            CreateButtonViewXmlLetterCorrection();

            // The correction-letter tab uses its own focus handler and the shared edit handler,
            // not the lambdas of the other tabs.
            EventCCeView.FocusedRowChanged += EventViewCCe_FocusedRowChanged;
            EditCceBtn.Click += cmdEdit_Click;
        }
        private void CreateViewsLetterCorrection()
        {
            // The correction-letter XML handlers are tied to EventCCehistView and do not take a
            // history view as a parameter.
            FormatGridEvent(EventCCeView, EventCCehistView, XmlRetButton_ButtonClick, XmlButtonCCe_ButtonClick);
        }

        private void XmlButtonCCe_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            try
            {
                // With no valid history row this does nothing, while GetFocusedHist on the other
                // tabs throws a message.
                if (EventCCehistView.IsValidRowHandle(EventCCehistView.FocusedRowHandle))
                {
                    EventProcessHistNfe row = EventCCehistView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();
                    ViewXmlSendBtn(row);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Order of choice: the history's own BatchId when positive, then the event's BatchId, then
        /// its ProcessBatchId, and 0 if none is positive or the lookup throws. For example, 0, 0
        /// and 42 give 42.
        /// </summary>
        private long GetBatchIdFromHist(EventProcessHistNfe processHist)
        {
            if (processHist != null && processHist.BatchId > 0)
                return processHist.BatchId;

            try
            {
                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(processHist.EventId);
                if (eventProcess != null)
                {
                    if (eventProcess.BatchId > 0)
                        return eventProcess.BatchId;
                    if (eventProcess.ProcessBatchId > 0)
                        return eventProcess.ProcessBatchId;
                }
            }
            catch { }

            return 0;
        }

        private void ViewXmlSendBtn(EventProcessHistNfe processHist)
        {
            try
            {
                // The send XML is stored compressed and is unzipped before saving. An empty result
                // is reported before any folder is asked for.
                string content = processHist.XmlDeEnvio.UnZipStr();
                if (string.IsNullOrEmpty(content))
                {
                    throw new Exception("XML não encontrado.");
                }
                string path = GetFolderPathOrNull();
                if (path == null)
                {
                    return;
                }
                long batchId = GetBatchIdFromHist(processHist);
                // The file name depends only on the batch id, so for example batch 42 gives
                // Env42.xml and overwrites an earlier file of that batch in the same folder. No
                // batch gives Env0.xml.
                ViewXml.ViewfileName(Path.Combine(path, $"Env{batchId}.xml"), content);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void XmlRetButton_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            try
            {
                // Same check as the send handler: with no valid history row the click does
                // nothing.
                if (EventCCehistView.IsValidRowHandle(EventCCehistView.FocusedRowHandle))
                {
                    EventProcessHistNfe processHist = EventCCehistView.GetRowsSelected<EventProcessHistNfe>().FirstOrDefault();
                    ViewXmlReturn(processHist);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void ViewXmlReturn(EventProcessHistNfe processHist)
        {
            try
            {
                // Same flow as the send viewer, using the stored return XML and the Ret prefix,
                // for example Ret42.xml.
                string content = processHist.XmlDeRetorno.UnZipStr();
                if (string.IsNullOrEmpty(content))
                {
                    throw new Exception("XML não encontrado.");
                }
                string path = GetFolderPathOrNull();
                if (path == null)
                {
                    return;
                }
                long batchId = GetBatchIdFromHist(processHist);
                ViewXml.ViewfileName(Path.Combine(path, $"Ret{batchId}.xml"), content);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private string GetFolderPathOrNull()
        {
            // The dialog is owned by this form and disposed after use. Any result other than OK
            // ends up as null.
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    return folderBrowserDialog.SelectedPath;
                }
            }
            return null;
        }
        private void CreateButtonViewXmlLetterCorrection()
        {
            var menu = new ContextMenuStrip();
            // The correction-letter tab attaches named handlers, while the interested-actor tab
            // builds its menu from lambdas.
            menu.Items.Add("Xml de Envio", null, MnuVielXmlEnvio);
            menu.Items.Add("Xml SEFAZ", null, MnuVielXmlSefaz);

            viewXmlButton.ContextMenuStrip = menu;
        }
        private void EventView_CardCode_LinkedClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e,
                                                                   DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            try
            {
                if (!gridView.IsValidRowHandle(gridView.FocusedRowHandle))
                    return;

                object cardCode = gridView.GetFocusedDataRow()[Document.FieldsName.CardCode];

                // The row's company must use the same company database as the current session,
                // because the business partner opens in the current company.
                int companyId = gridView.GetFocusedDataRow()[EventProcessNfe.FieldsName.CompanyId].To<int>();

                SettingCompany settingCompany = new SettingService().GetSettingByCompanyId(companyId);

                if (settingCompany.CompanyDb != Program.GetCompanyDb())
                    throw new Exception("A empresa do documento não é a empresa corrente.");

                var args = new LinkedButtonEventArgs()
                {
                    LinkedObjectType = BoLinkedObject.lf_BusinessPartner,
                    Values = new System.Collections.Generic.List<object> { cardCode }
                };

                FormsApp.GetInstance().PeformLinkedButton(this, args);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void EventView_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            // Only the ObjType column is rewritten. Values missing from _docTypes keep their
            // default text.
            if (e.Column.FieldName == Document.FieldsName.ObjType && e.Value != null && _docTypes.ContainsKey(e.Value.To<int>()))
            {
                e.DisplayText = _docTypes[e.Value.To<int>()];
            }
        }
        /// <summary>
        /// Builds a distinct query of SettingCompany (T1) joined to Entidade (T2) where the
        /// company's CompanyId equals the entity's ID. It returns company id, company name, CNPJ
        /// and entity id.
        /// </summary>
        private TableQuery GetTableQuerForCompany()
        {
            //1. Definir as Tabelas de consulta
            SettingCompany many = DBInvOne.CreateObject<SettingCompany>();
            Entidade one = DBTaxOne.CreateObject<Entidade>();

            TableQuery cmpQuery = new TableQuery(many, false, "T1");
            TableQuery entQuery = new TableQuery(one, false, "T2");

            //2. Definir colunas de exibição
            cmpQuery.Fields.Add(many.Collumns[SettingCompany.FieldsName.CompanyId]);
            cmpQuery.Fields.Add(many.Collumns[SettingCompany.FieldsName.CompanyName]);
            cmpQuery.Fields.Add(one.Collumns[Entidade.FieldsName.CNPJ]);
            cmpQuery.Fields.Add(one.Collumns[Entidade.FieldsName.ID]);
            cmpQuery.Distinct = true;

            //3. Definir os parametros para o Relacionamento
            var param = new QueryParam(many.Collumns[SettingCompany.FieldsName.CompanyId])
            {
                Value1Column = new QueryParam(one.Collumns[Entidade.FieldsName.ID]),
            };
            WhereCollection where = new WhereCollection { param };

            //4. Definir a Juncao
            cmpQuery.Joins.Add(new Join(entQuery, where));

            //5. Retorna a Query
            return cmpQuery;
        }

        private void ClearFilter()
        {
            txtCompanyId.EditValue = null;
            txtCompanyName.EditValue = null;
            txtCardCode.EditValue = null;
            txtCardName.EditValue = null;
            txtDateStart.EditValue = null;
            txtDateEnd.EditValue = null;
            txtBatch.EditValue = null;
            TxtDocEntry.EditValue = null;
            // A fresh _filter drops the values of the last batch pick, so GetEventsFilter stops
            // using its DocType, DocNum and fallback CardCode.
            _filter = new EventFilters();
            // The status combo goes back to Process, and FillDates runs after the date boxes are
            // set to null.
            cboStatus.Select(ProcessStatusEnum.Process.To<int>());
            FillDates();
        }
    }
}
