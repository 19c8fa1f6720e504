/*
 * Lets the user pick a company, an invoice process and a business partner, and record a digital
 * proof-of-delivery event (CanhotoDigital) with its responsible person, delivery date and time,
 * optional GPS coordinates and a required image. The constructor binds entity field names to
 * controls, sets up the lookup lists, then fills the controls from an EventProcessNfe and an
 * EventProcessProofDelivery. Picking a document or batch asks the event entity for the next
 * sequence number and event batch id. On OK, FillClass copies the controls back into both
 * entities, which are then added through EventProcessService or updated directly, depending on
 * FormMode. The company chosen in txtCompanyId must be set before the document and partner lists
 * can be opened.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TaxOne.Tipos;
using Button = Nampula.UI.Button;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Form over one event record and its proof-of-delivery detail; both entities live for the
    /// form's lifetime and are shared by the fill, save and lookup handlers.
    /// </summary>
    public class EventProofDeliveryForm : Nampula.UI.Form
    {
        private readonly EventProcessService _eventService = new();
        /// <summary>
        /// Maps EventProcessNfe field names to the controls that show and edit them; used in both
        /// directions by FillControls and FillClass.
        /// </summary>
        private readonly Dictionary<string, Control> _binds = new();
        /// <summary>
        /// Same mapping for EventProcessProofDelivery fields; txtBatchId also appears in _binds, so
        /// one control value feeds BatchId on both entities.
        /// </summary>
        private readonly Dictionary<string, Control> _bindsFailureDelivery = new();
        private readonly SettingService _settingService = new();
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessProofDelivery _eventProcessProofDelivery;
        /// <summary>
        /// Process statuses that the document lookups list; each lookup builds one sub-query per
        /// status.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusEnum = [ProcessStatusEnum.Authorized, ProcessStatusEnum.EventSended];

        /// <summary>
        /// InitializeComponent must run first so the controls exist before FormMode, the button
        /// text and the binds touch them.
        /// </summary>
        public EventProofDeliveryForm(EventProcessNfe pEventProcess, BoFormMode pFormMode, EventProcessProofDelivery? eventProofDelivery = null)
        {
            InitializeComponent();
            _eventProcess = pEventProcess;
            // A missing proof-delivery record is replaced with a new one, so later code never
            // checks it for null.
            _eventProcessProofDelivery = eventProofDelivery ?? new EventProcessProofDelivery();
            FormMode = pFormMode;
            SetTextButton(okButton, FormMode);

            InitializeForm();
        }

        private void InitializeForm()
        {
            // Binds are registered before FormatControls, because FillControls inside it reads the
            // dictionaries.
            SetBinds();
            FormatControls();
        }

        private void FillControls()
        {
            // Pushes entity values into the controls; this can fire the OnChangeValue handlers set
            // in SetBinds.
            _binds.FillControls(_eventProcess);
            _bindsFailureDelivery.FillControls(_eventProcessProofDelivery);
        }

        private void FormatControls()
        {
            // Outside add mode the company, process batch and serial lookups are locked, so an
            // existing event cannot be moved to another document.
            if (!IsFormAddMode())
            {
                txtProcessBatchId.Enabled = false;
                txtNumLote.Enabled = false;
                txtCompanyId.Enabled = false;
                txtSerial.Enabled = false;
                txtCompanyName.Enabled = false;
            }

            // The lookups are configured before the first fill, then FormatFieldsEvent sets the
            // unbound date, GPS and image fields last.
            FormatChooses();
            FillControls();
            FormatFieldsEvent();
        }

        private void FormatChooses()
        {
            FormatChooseCompany();
            FormatChooseSerial();
            FormatChooseBatch();
            FormatBusinessPartner();
        }

        /// <summary>
        /// Sets up the business-partner lookup: FakeCnpjCpfResponsavelText holds the key (TaxId0)
        /// and ResponsibleDocTxt shows CardName.
        /// </summary>
        private void FormatBusinessPartner()
        {
            var query = GetQueryForBp();
            var choose = new ChooseFromListHelper(FakeCnpjCpfResponsavelText, ResponsibleDocTxt, query, BusinessPartnerFiscalID.FieldsName.TaxId0, BusinessPartner.FieldsName.CardName, "Parceiro de Negócios");

            // Runs after the helper is built, so any KeyPress, PreviewKeyDown, EditValueChanged or
            // LostFocus handler stored on ResponsibleDocTxt at that point is dropped.
            RemoverEventsParaControle(ResponsibleDocTxt);

            choose.BeforeTryGetRecord += ChooseBusiness_BeforeTryGetRecord;
            choose.AfterTryGetRecord += ChooseBusiness_AfterTryGetReacord;

            // Columns shown in the pick list: code, name and both tax id columns, so the user can
            // see which document the partner has.
            choose.VisbleColumns.Add(BusinessPartner.FieldsName.CardCode);
            choose.VisbleColumns.Add(BusinessPartner.FieldsName.CardName);
            choose.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId0);
            choose.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId4);
        }

        private void RemoverEventsParaControle(Control controle)
        {
            // Remove handlers KeyPress, EditValueChanged, LostFocus se existirem
            RemoveEventHandlers(controle, "EventKeyPress");
            RemoveEventHandlers(controle, "EventPreviewKeyDown");
            RemoveEventHandlers(controle, "EventEditValueChanged");
            RemoveEventHandlers(controle, "EventLostFocus");
        }

        /// <summary>
        /// Removes the delegate stored in the control's Events list under a private static key
        /// field; the field is looked up on Control first, then on the control's runtime type. If
        /// neither has the field, nothing changes, and any reflection error is only written to the
        /// console.
        /// </summary>
        private void RemoveEventHandlers(Control control, string eventFieldName)
        {
            // Pega a lista interna de handlers (Events) do controle
            try
            {
                FieldInfo? eventKeyPressField =
                    typeof(Control).GetField(eventFieldName, BindingFlags.NonPublic | BindingFlags.Static) ??
                    control.GetType().GetField(eventFieldName, BindingFlags.NonPublic | BindingFlags.Static);

                if (eventKeyPressField != null)
                {

                    // The static field's value is the key object that identifies the event inside
                    // the EventHandlerList.
                    var eventList = eventKeyPressField.GetValue(control);

                    // Obtem o propriedade Events (EventHandlerList) do controle
                    var eventsProperty = control.GetType().GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (eventsProperty != null)
                    {
                        // Events is the non-public EventHandlerList that Control uses to store its
                        // event delegates.
                        var eventHandlerList = (EventHandlerList)eventsProperty.GetValue(control, null);
                        if (eventHandlerList != null && eventList != null)
                        {
                            // Remove qualquer handler para o evento
                            eventHandlerList.RemoveHandler(eventList, eventHandlerList[eventList]);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Erro ao remover handlers: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks every key as handled and suppresses it, so the control ignores typed input.
        /// </summary>
        private void ResponsibleDocTxt_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Builds a DISTINCT query over business partners (T1) inner-joined to their fiscal ids
        /// (T2) on CardCode, limited to the bill-to address type and rows whose Address equals an
        /// empty string. Each partner therefore appears once per distinct tax id pair.
        /// </summary>
        private TableQuery GetQueryForBp()
        {
            var businessPartner = new BusinessPartner(Program.GetCompanyDb());
            var bpFiscalId = new BusinessPartnerFiscalID(Program.GetCompanyDb());

            var query = new TableQuery(businessPartner, false, "T1")
            {
                Fields =
                {
                    businessPartner.Collumns[BusinessPartner.FieldsName.CardCode],
                businessPartner.Collumns[BusinessPartner.FieldsName.CardName],
                bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0],
                bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]
                },
                Distinct = true
            };

            var bpFiscalIdQuery = new TableQuery(bpFiscalId, false, "T2");

            var param = new QueryParam(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode])
            {
                Value1Column = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode])
            };

            var param2 = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType])
            {
                Value1 = AdresTypeClass.ToString(eAdresType.atBillTo)
            };

            var param3 = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.Address])
            {
                Value1 = string.Empty
            };

            WhereCollection where = [param, param2, param3];

            query.Joins.Add(new Join(bpFiscalIdQuery, where));

            return query;
        }

        /// <summary>
        /// Runs before the partner list opens: a company must be chosen, and the query is pointed
        /// at that company's database so partners come from the right company. Any error shows a
        /// message and cancels the lookup.
        /// </summary>
        private void ChooseBusiness_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var choose = sender as ChooseFromListHelper;
                var companyId = txtCompanyId.EditValue.To<int>();

                if (companyId == 0) throw new Exception("Selecione uma empresa");

                var company = _settingService.GetSettingByCompanyId(companyId);

                if (choose != null) choose.Query.DbName = company.CompanyDb;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Takes TaxId0 when it is filled, else TaxId4; e.g. TaxId0 empty and TaxId4 filled gives
        /// TaxId4. If both are empty it throws, and the document number is left unchanged.
        /// </summary>
        private void ChooseBusiness_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            var taxId4 = e.Record[BusinessPartnerFiscalID.FieldsName.TaxId4].To<string>();
            var taxId0 = e.Record[BusinessPartnerFiscalID.FieldsName.TaxId0].To<string>();

            if (string.IsNullOrEmpty(taxId4) && string.IsNullOrEmpty(taxId0))
                throw new Exception("Parceiro de negócios não possui CPF ou CNPJ cadastrado.");

            string cnpjCpf = !string.IsNullOrEmpty(taxId0)
                ? taxId0
                : taxId4;

            // The chosen tax id is passed through RemoverFormatacao before it is stored in the
            // responsible document number.
            DocumentNumberResponsibleTxt.EditValue = cnpjCpf.RemoverFormatacao();
        }

        /// <summary>
        /// Lookup from document entry to serial; the initial query holds one sub-query for each
        /// company, document type and status, e.g. 2 companies and 3 types give 2 × 3 × 2 = 12
        /// sub-queries.
        /// </summary>
        private void FormatChooseSerial()
        {
            var sqlQuery = new TableQuery();
            var docObjTypes = DBInvOne.GetAll<DocObjType>();
            var settingCompanies = DBInvOne.GetAll<SettingCompany>();

            sqlQuery.Alias = "T_AL";
            // The outer query reads the shared column list from alias T_AL, which wraps the
            // sub-queries added below.
            sqlQuery.Fields.AddRange(GetCollumns(sqlQuery.Alias, sqlQuery.Alias));

            foreach (var setting in settingCompanies)
            {
                foreach (var docObj in docObjTypes)
                {
                    foreach (var status in _statusEnum)
                    {
                        sqlQuery.InternalQuery.Add(GetDocQuery(setting, docObj, status));
                    }
                }
            }

            var choose = new ChooseFromListHelper(txtDocEntry, txtSerial, sqlQuery, Document.FieldsName.DocEntry, EventProcessNfe.FieldsName.Serial, "Notas Fiscais Autorizadas");
            choose.BeforeTryGetRecord += ChooseSerial_BeforeTryGetReacord;
            choose.AfterTryGetRecord += ChooseSerial_AfterTryGetReacord;
        }

        private void ChooseSerial_BeforeTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces the sub-queries with ones for the company in txtCompanyId only, so the list is
        /// limited to that company; a company id of 0 throws before anything is rebuilt.
        /// </summary>
        private void FiltrarPorEntidade(object sender)
        {
            var settingCompanies = DBInvOne.GetAll<SettingCompany>();
            var docObjTypes = DBInvOne.GetAll<DocObjType>();
            var choose = sender as ChooseFromListHelper;
            var companyId = txtCompanyId.EditValue.To<int>();

            if (companyId == 0) throw new Exception("Selecione uma empresa");

            var newSettingCompany = settingCompanies.FirstOrDefault(c => c.CompanyId == companyId);

            // Cleared first, so sub-queries from an earlier call or from the initial setup are not
            // kept.
            choose.Query.InternalQuery = [];

            foreach (var docObj in docObjTypes)
            {
                foreach (var status in _statusEnum)
                {
                    choose.Query.InternalQuery.Add(GetDocQuery(newSettingCompany, docObj, status));
                }
            }
        }

        /// <summary>
        /// Copies the chosen row's process batch id, CardName and company into the header, then
        /// derives the event sequence and batch from the process batch.
        /// </summary>
        private void ChooseSerial_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var processBatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();

                txtProcessBatchId.EditValue = processBatchId;
                txtNumLote.EditValue = e.Record[Document.FieldsName.CardName].To<string>();

                var companyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = companyId;

                SetProcessBatch(processBatchId);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Lookup from process batch id to CardName, built from the same per-company, per-type,
        /// per-status sub-queries as the serial lookup.
        /// </summary>
        private void FormatChooseBatch()
        {
            var sqlQuery = new TableQuery();
            var docObjTypes = DBInvOne.GetAll<DocObjType>();
            var settingCompanies = DBInvOne.GetAll<SettingCompany>();

            sqlQuery.Alias = "T_AL";
            sqlQuery.Fields.AddRange(GetCollumns(sqlQuery.Alias, sqlQuery.Alias));

            foreach (var setting in settingCompanies)
            {
                foreach (var docObj in docObjTypes)
                {
                    foreach (var status in _statusEnum)
                    {
                        sqlQuery.InternalQuery.Add(GetDocQuery(setting, docObj, status));
                    }
                }
            }

            var choose = new ChooseFromListHelper(txtProcessBatchId, txtNumLote, sqlQuery, EventProcessNfe.FieldsName.BatchId, Document.FieldsName.CardName, "Notas Fiscais Autorizadas");
            // Shares FiltrarPorEntidade with the serial lookup, so both lists follow the selected
            // company.
            choose.BeforeTryGetRecord += ChooseBeforeGetRecord;
            choose.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        private void ChooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds one sub-query: processes (T0) left-joined to that company's documents (T1) on
        /// DocEntry and on ObjType = DocType, filtered by company and, when pStatus is not 0, by
        /// status. The left join keeps processes that have no matching document row.
        /// </summary>
        private TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, ProcessStatusEnum pStatus, int companyId = 0)
        {
            // Document is created against the company's own database, so each sub-query reads that
            // company's documents.
            var doc = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            Process process = DBInvOne.CreateObject<Process>();

            var sqlQuery = new TableQuery(process, false, "T0") { Fields = GetCollumns("T0", "T1") };

            var join = sqlQuery.Joins;

            var doc2 = new TableQuery(doc, false, "T1");

            WhereCollection where =
            [
                new QueryParam(doc.Collumns[Document.FieldsName.DocEntry])
                {
                    Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocEntry])
                },
                new QueryParam(doc.Collumns[Document.FieldsName.ObjType])
                {
                    Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocType])
                }
            ];

            join.Add(new Join(doc2, where));

            sqlQuery.Joins.Last().RelationShip = eJoinRelationShip.Left;

            if (pStatus != 0) sqlQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], pStatus.To<int>()));

            sqlQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], pCompany.CompanyId));

            return sqlQuery;
        }

        /// <summary>
        /// Column list shared by the outer and inner queries: process columns under pAliasProces
        /// and document columns under pAliasDocument. The outer query passes T_AL for both, the
        /// inner ones T0 and T1, so every sub-query exposes the same columns.
        /// </summary>
        private TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
        {
            var process = new TableQuery(new Process(), true, pAliasProces);
            var doc = new TableQuery(new Document(), true, pAliasDocument);

            TableAdapterFieldCollection collumns =
            [
                process.Fields[Process.FieldsName.BatchId],
                process.Fields[Process.FieldsName.StatusId],
                process.Fields[Process.FieldsName.CompanyId],
                process.Fields[Process.FieldsName.DocType],
                process.Fields[Process.FieldsName.KeyNfe],
                process.Fields[Process.FieldsName.CreateDate],
                doc.Fields[Process.FieldsName.DocEntry],
                doc.Fields[Document.FieldsName.Serial],
                doc.Fields[Document.FieldsName.DocDate],
                doc.Fields[Document.FieldsName.CardCode],
                doc.Fields[Document.FieldsName.CardName]
            ];

            return collumns;
        }

        /// <summary>
        /// Fills the document entry and serial from the chosen row, then derives the event sequence
        /// and batch.
        /// </summary>
        private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var processBatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();

                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();

                SetProcessBatch(processBatchId);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Puts the chosen company id into txtCompanyId, which the partner and document lookups
        /// then read.
        /// </summary>
        private void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var companyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = companyId;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Recalculates the sequence only when the process batch text is empty or the event record
        /// is new, so an existing event keeps its numbers. Both sides of the non-short-circuit |
        /// are always evaluated; the result is the same as with ||.
        /// </summary>
        private void SetProcessBatch(long pProcessBatchId)
        {
            if (string.IsNullOrEmpty(txtProcessBatchId.Text) | _eventProcess.StateRecord == eState.tsStateNew)
            {

                // Next sequence number for this process batch and the CanhotoDigital event type.
                var numSeqEvent = _eventProcess.GetNextNumSeq(pProcessBatchId, EventTypeEnum.CanhotoDigital.To<int>());

                txtNumSeqEvent.EditValue = numSeqEvent;
                // Reads the sequence back from txtNumSeqEvent, so it must be set on the line above
                // first.
                txtBatchId.EditValue = _eventProcess.GetBatchId(txtNumSeqEvent.EditValue.To<int>(), pProcessBatchId);
            }
        }

        /// <summary>
        /// Company lookup over SettingCompany: the id goes to txtCompanyId and the name to
        /// txtCompanyName.
        /// </summary>
        private void FormatChooseCompany()
        {
            var setting = DBInvOne.CreateObject<SettingCompany>();
            var query = new TableQuery(setting, false);
            var choose = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas");
            choose.AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;
        }

        /// <summary>
        /// The keys are entity field names used by FillControls and FillClass to move values
        /// between controls and entities.
        /// </summary>
        private void SetBinds()
        {
            _binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
            _binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
            _binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
            _binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);

            _bindsFailureDelivery.Add(EventProcessProofDelivery.FieldsName.BatchId, txtBatchId);
            _bindsFailureDelivery.Add(EventProcessProofDelivery.FieldsName.ResponsibleReceipt, ResponsibleDocTxt);
            _bindsFailureDelivery.Add(EventProcessProofDelivery.FieldsName.ResponsibleDocumentNumber, DocumentNumberResponsibleTxt);


            // Any value change in a bound control switches the form to update mode, unless it is
            // in add mode.
            _bindsFailureDelivery.OnChangeValue((o, e) =>
            {
                SetUpdateIfNotAddMode();
            });
            _binds.OnChangeValue((o, e) =>
            {
                SetUpdateIfNotAddMode();
            });
        }

        private void SetUpdateIfNotAddMode()
        {
            if (!IsFormAddMode()) UpdateFormMode(okButton, BoFormMode.fm_UPDATE_MODE);
        }

        private bool IsFormAddMode()
        {
            return FormMode == BoFormMode.fm_ADD_MODE;
        }

        /// <summary>
        /// In OK mode the button only closes. Otherwise, after confirmation, the controls are
        /// copied into the entities and an image is required before saving. Add mode goes through
        /// the service; update mode updates the event, adds a historic entry and updates the proof
        /// detail. The event is then reloaded, the controls refilled and the form set to OK mode.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_OK_MODE) { Close(); return; }

                var dialog = MessageBox("Confirma o envio do evento Insucesso de entrega ?", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (dialog == DialogResult.No) return;

                FillClass();

                // ImageFileName is set only by btnImagem_Click or by an already stored record, so
                // a new event cannot be saved without choosing an image.
                if (string.IsNullOrEmpty(_eventProcessProofDelivery.ImageFileName))
                {
                    throw new System.Exception("O anexo da imagem é obrigatória para este evento");
                }

                switch (FormMode)
                {
                    case BoFormMode.fm_ADD_MODE:
                        _eventService.AddEventProofDelivery(_eventProcess, _eventProcessProofDelivery);
                        break;
                    case BoFormMode.fm_UPDATE_MODE:
                        _eventProcess.Update();
                        _eventService.AddHistoric(_eventProcess, null);
                        _eventProcessProofDelivery.Update();
                        break;
                    default:
                        Close();
                        break;
                }

                // Reloads the event from storage so the controls show the saved values.
                _eventProcess.GetByKey();
                FillControls();
                ShowSucessfullMessage("Operação realizada com sucesso.");
                UpdateFormMode(okButton, BoFormMode.fm_OK_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Opens the linked document: looks up the Process by the process batch id text and passes
        /// its DocEntry with the absolute value of DocType as the object type, e.g. a DocType of
        /// -13 becomes 13.
        /// </summary>
        private void lnkDocEntry_Click(object sender, EventArgs e)
        {
            try
            {
                var processBatchId = txtProcessBatchId.Text;

                if (string.IsNullOrEmpty(processBatchId)) throw new Exception("Documento não selecionado");

                var process = DBInvOne.GetByKey<Process>(processBatchId) ?? throw new Exception("Documento não encontrado na tabela Process");

                var linkedButton = new LinkedButtonEventArgs
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(process.DocType),
                    Values = [process.DocEntry]
                };

                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, linkedButton);
            }
            catch (Exception ex)
            {

                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Copies the form into both entities before saving.
        /// </summary>
        private void FillClass()
        {
            Process process = DBInvOne.CreateObject<Process>();

            process.BatchId = _eventProcess.ProcessBatchId;
            process.GetByKey();

            // Bound controls first; the date, GPS and event type set below are not part of the
            // binds.
            _binds.FillClass(_eventProcess);
            _bindsFailureDelivery.FillClass(_eventProcessProofDelivery);

            // Both date fields get the same string, formatted with a numeric UTC offset by zzz.
            _eventProcessProofDelivery.HashDateTimeProofDelivery = _eventProcessProofDelivery.DateTimeProofDelivery = $"{DateTimeEventProofDeliveryTxt.DateTimeOffset:yyyy-MM-ddTHH:mm:sszzz}";

            var semDados = ".";
            // A text of exactly "." is stored as an empty string; any other text is passed through
            // FormatarCasasDecimais with 6 and "en-US", matching the en-US mask on the editor.
            _eventProcessProofDelivery.LatGps = LatitudeEditText.Text.Equals(semDados) ? string.Empty : LatitudeEditText.Text.FormatarCasasDecimais(6, "en-US");
            _eventProcessProofDelivery.LongGps = LongitudeEditText.Text.Equals(semDados) ? string.Empty : LongitudeEditText.Text.FormatarCasasDecimais(6, "en-US");

            // Fixes the event type, whatever the entity held before.
            _eventProcess.EventTypeId = EventTypeEnum.CanhotoDigital.To<int>();
        }

        /// <summary>
        /// In add mode the date starts at the current time; otherwise the stored string is parsed
        /// and an empty or unparsable value falls back to the current time.
        /// </summary>
        private void FormatFieldsEvent()
        {
            DateTimeEventProofDeliveryTxt.DateTimeOffset = IsFormAddMode() ? DateTimeOffset.Now :
                DateTimeOffset.TryParse(_eventProcessProofDelivery.DateTimeProofDelivery, out var parsedDate) ? parsedDate : DateTimeOffset.Now;

            LongitudeEditText.Text = _eventProcessProofDelivery.LongGps;
            staticNameFile.Text = _eventProcessProofDelivery.ImageFileName;
            LatitudeEditText.Text = _eventProcessProofDelivery.LatGps;
            LongitudeEditText.Text = _eventProcessProofDelivery.LongGps;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Asks for an image; if the read fails nothing on the entity changes. SafeFileName holds
        /// only the file name, without the folder path.
        /// </summary>
        private void btnImagem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif",
                Title = "Selecione uma imagem"
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {

                var imageBytes = ConvertImageToBase64(openFileDialog.FileName);
                if (imageBytes == null)
                    return;
                _eventProcessProofDelivery.ImageFileName = openFileDialog.SafeFileName;
                _eventProcessProofDelivery.ImageFile = imageBytes;
                staticNameFile.Text = openFileDialog.SafeFileName;

            }
        }

        /// <summary>
        /// Returns the file's raw bytes, or null after showing the error, which the caller treats
        /// as a cancel.
        /// </summary>
        private byte[] ConvertImageToBase64(string filePath)
        {
            try
            {
                return System.IO.File.ReadAllBytes(filePath);
            }
            catch (System.Exception e)
            {
                ShowMessageError(e);
                return null;
            }
        }

        /// <summary>
        /// Disposes the designer container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. It wires the OK, Cancel, image and document-link
        /// clicks, starts txtBatchId, txtNumSeqEvent and txtDocEntry disabled, and gives latitude
        /// and longitude en-US numeric masks with six decimal places.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            lblBatchId = new Nampula.UI.StaticText();
            txtProcessBatchId = new Nampula.UI.EditText();
            txtNumLote = new Nampula.UI.EditTextButton();
            okButton = new Nampula.UI.Button();
            cancelButton = new Nampula.UI.Button();
            lblProcessBatchId = new Nampula.UI.StaticText();
            txtBatchId = new Nampula.UI.EditText();
            lblSequencial = new Nampula.UI.StaticText();
            txtNumSeqEvent = new Nampula.UI.EditText();
            txtCompanyName = new Nampula.UI.EditTextButton();
            txtCompanyId = new Nampula.UI.EditText();
            lblCompany = new Nampula.UI.StaticText();
            EventFailureBox = new System.Windows.Forms.GroupBox();
            DocumentNumberResponsibleTxt = new Nampula.UI.EditText();
            ResponsibleDocTxt = new Nampula.UI.EditTextButton();
            DocumentResponsibleStatic = new Nampula.UI.StaticText();
            ResponsibleDocStaticText = new Nampula.UI.StaticText();
            LongitudeEditText = new DevExpress.XtraEditors.TextEdit();
            LatitudeEditText = new DevExpress.XtraEditors.TextEdit();
            staticNameFile = new Nampula.UI.StaticText();
            StaticTextImage = new Nampula.UI.StaticText();
            btnImagem = new Nampula.UI.Button();
            DateTimeEventProofDeliveryTxt = new DevExpress.XtraEditors.DateTimeOffsetEdit();
            LatitudeTextStatic = new Nampula.UI.StaticText();
            DateTimeStatic = new Nampula.UI.StaticText();
            TipLongitudeLatitude = new Nampula.UI.StaticText();
            staticText4 = new Nampula.UI.StaticText();
            FakeCnpjCpfResponsavelText = new Nampula.UI.EditText();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            txtSerial = new Nampula.UI.EditTextButton();
            lnkDocEntry = new Nampula.UI.LinkedButton();
            txtDocEntry = new Nampula.UI.EditText();
            lblInvoice = new Nampula.UI.StaticText();
            lblDocEntry = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)(txtProcessBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtNumLote.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtNumSeqEvent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtCompanyId.Properties)).BeginInit();
            EventFailureBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(DocumentNumberResponsibleTxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ResponsibleDocTxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(LongitudeEditText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(LatitudeEditText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(DateTimeEventProofDeliveryTxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FakeCnpjCpfResponsavelText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtSerial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtDocEntry.Properties)).BeginInit();
            SuspendLayout();
            // 
            // lblBatchId
            // 
            lblBatchId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblBatchId.LinkedTo = txtProcessBatchId;
            lblBatchId.Location = new System.Drawing.Point(4, 50);
            lblBatchId.Name = "lblBatchId";
            lblBatchId.Size = new System.Drawing.Size(96, 17);
            lblBatchId.TabIndex = 1;
            lblBatchId.Text = "Número do Lote";
            // 
            // txtProcessBatchId
            // 
            txtProcessBatchId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtProcessBatchId.DataSourceInformation = null;
            txtProcessBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            txtProcessBatchId.Location = new System.Drawing.Point(100, 50);
            txtProcessBatchId.Name = "txtProcessBatchId";
            txtProcessBatchId.Properties.AllowMouseWheel = false;
            txtProcessBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtProcessBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AutoHeight = false;
            txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Size = new System.Drawing.Size(121, 17);
            txtProcessBatchId.TabIndex = 4;
            // 
            // txtNumLote
            // 
            txtNumLote.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtNumLote.DataSourceInformation = null;
            txtNumLote.Location = new System.Drawing.Point(235, 50);
            txtNumLote.Name = "txtNumLote";
            txtNumLote.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtNumLote.Properties.Appearance.Options.UseFont = true;
            txtNumLote.Properties.Appearance.Options.UseTextOptions = true;
            txtNumLote.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumLote.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtNumLote.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumLote.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AutoHeight = false;
            txtNumLote.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtNumLote.Properties.DisplayFormat.FormatString = "f0";
            txtNumLote.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumLote.Properties.EditFormat.FormatString = "f0";
            txtNumLote.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumLote.Size = new System.Drawing.Size(270, 17);
            txtNumLote.TabIndex = 5;
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            okButton.Location = new System.Drawing.Point(7, 366);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 19);
            okButton.TabIndex = 9;
            okButton.Text = "Ok";
            okButton.Click += btnOk_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cancelButton.Location = new System.Drawing.Point(88, 366);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 19);
            cancelButton.TabIndex = 10;
            cancelButton.Text = "Cancelar";
            cancelButton.Click += cancelButton_Click;
            // 
            // lblProcessBatchId
            // 
            lblProcessBatchId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblProcessBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblProcessBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblProcessBatchId.LinkedTo = txtBatchId;
            lblProcessBatchId.Location = new System.Drawing.Point(5, 27);
            lblProcessBatchId.Name = "lblProcessBatchId";
            lblProcessBatchId.Size = new System.Drawing.Size(95, 17);
            lblProcessBatchId.TabIndex = 1;
            lblProcessBatchId.Text = "Lote do Evento";
            // 
            // txtBatchId
            // 
            txtBatchId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtBatchId.DataSourceInformation = null;
            txtBatchId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            txtBatchId.Enabled = false;
            txtBatchId.Location = new System.Drawing.Point(100, 27);
            txtBatchId.Name = "txtBatchId";
            txtBatchId.Properties.AllowMouseWheel = false;
            txtBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtBatchId.Properties.Appearance.Options.UseFont = true;
            txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtBatchId.Properties.AutoHeight = false;
            txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Properties.EditFormat.FormatString = "f0";
            txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Size = new System.Drawing.Size(121, 17);
            txtBatchId.TabIndex = 0;
            // 
            // lblSequencial
            // 
            lblSequencial.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblSequencial.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblSequencial.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblSequencial.LinkedTo = txtNumSeqEvent;
            lblSequencial.Location = new System.Drawing.Point(235, 26);
            lblSequencial.Name = "lblSequencial";
            lblSequencial.Size = new System.Drawing.Size(116, 17);
            lblSequencial.TabIndex = 10;
            lblSequencial.Text = "N° Sequencial";
            // 
            // txtNumSeqEvent
            // 
            txtNumSeqEvent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtNumSeqEvent.DataSourceInformation = null;
            txtNumSeqEvent.Enabled = false;
            txtNumSeqEvent.Location = new System.Drawing.Point(351, 26);
            txtNumSeqEvent.Name = "txtNumSeqEvent";
            txtNumSeqEvent.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AutoHeight = false;
            txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Size = new System.Drawing.Size(154, 17);
            txtNumSeqEvent.TabIndex = 1;
            // 
            // txtCompanyName
            // 
            txtCompanyName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtCompanyName.DataSourceInformation = null;
            txtCompanyName.Location = new System.Drawing.Point(235, 4);
            txtCompanyName.Name = "txtCompanyName";
            txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyName.Properties.Appearance.Options.UseFont = true;
            txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AutoHeight = false;
            txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Properties.EditFormat.FormatString = "f0";
            txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Size = new System.Drawing.Size(270, 17);
            txtCompanyName.TabIndex = 3;
            // 
            // txtCompanyId
            // 
            txtCompanyId.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtCompanyId.DataSourceInformation = null;
            txtCompanyId.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            txtCompanyId.Location = new System.Drawing.Point(100, 4);
            txtCompanyId.Name = "txtCompanyId";
            txtCompanyId.Properties.AllowMouseWheel = false;
            txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyId.Properties.Appearance.Options.UseFont = true;
            txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyId.Properties.AutoHeight = false;
            txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Properties.EditFormat.FormatString = "f0";
            txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Size = new System.Drawing.Size(121, 17);
            txtCompanyId.TabIndex = 2;
            // 
            // lblCompany
            // 
            lblCompany.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblCompany.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblCompany.LinkedTo = txtCompanyId;
            lblCompany.Location = new System.Drawing.Point(4, 4);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(96, 17);
            lblCompany.TabIndex = 0;
            lblCompany.Text = "Empresa";
            // 
            // EventFailureBox
            // 
            EventFailureBox.Controls.Add(DocumentNumberResponsibleTxt);
            EventFailureBox.Controls.Add(ResponsibleDocTxt);
            EventFailureBox.Controls.Add(DocumentResponsibleStatic);
            EventFailureBox.Controls.Add(ResponsibleDocStaticText);
            EventFailureBox.Controls.Add(LongitudeEditText);
            EventFailureBox.Controls.Add(LatitudeEditText);
            EventFailureBox.Controls.Add(staticNameFile);
            EventFailureBox.Controls.Add(StaticTextImage);
            EventFailureBox.Controls.Add(btnImagem);
            EventFailureBox.Controls.Add(DateTimeEventProofDeliveryTxt);
            EventFailureBox.Controls.Add(LatitudeTextStatic);
            EventFailureBox.Controls.Add(DateTimeStatic);
            EventFailureBox.Controls.Add(TipLongitudeLatitude);
            EventFailureBox.Controls.Add(staticText4);
            EventFailureBox.Controls.Add(FakeCnpjCpfResponsavelText);
            EventFailureBox.Location = new System.Drawing.Point(7, 108);
            EventFailureBox.MinimumSize = new System.Drawing.Size(497, 236);
            EventFailureBox.Name = "EventFailureBox";
            EventFailureBox.Size = new System.Drawing.Size(497, 253);
            EventFailureBox.TabIndex = 74;
            EventFailureBox.TabStop = false;
            EventFailureBox.Text = "Dados de preenchimento do evento";
            // 
            // DocumentNumberResponsibleTxt
            // 
            DocumentNumberResponsibleTxt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            DocumentNumberResponsibleTxt.DataSourceInformation = null;
            DocumentNumberResponsibleTxt.DataType = Nampula.UI.BoDataType.dt_SHORT_TEXT;
            DocumentNumberResponsibleTxt.Location = new System.Drawing.Point(157, 42);
            DocumentNumberResponsibleTxt.Name = "DocumentNumberResponsibleTxt";
            DocumentNumberResponsibleTxt.Properties.AllowMouseWheel = false;
            DocumentNumberResponsibleTxt.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            DocumentNumberResponsibleTxt.Properties.Appearance.Options.UseFont = true;
            DocumentNumberResponsibleTxt.Properties.Appearance.Options.UseTextOptions = true;
            DocumentNumberResponsibleTxt.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            DocumentNumberResponsibleTxt.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            DocumentNumberResponsibleTxt.Properties.AppearanceDisabled.Options.UseBackColor = true;
            DocumentNumberResponsibleTxt.Properties.AppearanceDisabled.Options.UseForeColor = true;
            DocumentNumberResponsibleTxt.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            DocumentNumberResponsibleTxt.Properties.AppearanceFocused.Options.UseBackColor = true;
            DocumentNumberResponsibleTxt.Properties.AppearanceFocused.Options.UseForeColor = true;
            DocumentNumberResponsibleTxt.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            DocumentNumberResponsibleTxt.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            DocumentNumberResponsibleTxt.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            DocumentNumberResponsibleTxt.Properties.AutoHeight = false;
            DocumentNumberResponsibleTxt.Properties.DisplayFormat.FormatString = "f0";
            DocumentNumberResponsibleTxt.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            DocumentNumberResponsibleTxt.Properties.EditFormat.FormatString = "f0";
            DocumentNumberResponsibleTxt.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            DocumentNumberResponsibleTxt.Size = new System.Drawing.Size(325, 17);
            DocumentNumberResponsibleTxt.TabIndex = 10071;
            // 
            // ResponsibleDocTxt
            // 
            ResponsibleDocTxt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ResponsibleDocTxt.DataSourceInformation = null;
            ResponsibleDocTxt.Location = new System.Drawing.Point(157, 19);
            ResponsibleDocTxt.Name = "ResponsibleDocTxt";
            ResponsibleDocTxt.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            ResponsibleDocTxt.Properties.Appearance.Options.UseFont = true;
            ResponsibleDocTxt.Properties.Appearance.Options.UseTextOptions = true;
            ResponsibleDocTxt.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            ResponsibleDocTxt.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            ResponsibleDocTxt.Properties.AppearanceDisabled.Options.UseBackColor = true;
            ResponsibleDocTxt.Properties.AppearanceDisabled.Options.UseForeColor = true;
            ResponsibleDocTxt.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            ResponsibleDocTxt.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            ResponsibleDocTxt.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            ResponsibleDocTxt.Properties.AppearanceFocused.Options.UseBackColor = true;
            ResponsibleDocTxt.Properties.AppearanceFocused.Options.UseForeColor = true;
            ResponsibleDocTxt.Properties.AppearanceFocused.Options.UseTextOptions = true;
            ResponsibleDocTxt.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            ResponsibleDocTxt.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            ResponsibleDocTxt.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            ResponsibleDocTxt.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            ResponsibleDocTxt.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            ResponsibleDocTxt.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            ResponsibleDocTxt.Properties.AutoHeight = false;
            ResponsibleDocTxt.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            ResponsibleDocTxt.Properties.DisplayFormat.FormatString = "f0";
            ResponsibleDocTxt.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            ResponsibleDocTxt.Properties.EditFormat.FormatString = "f0";
            ResponsibleDocTxt.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            ResponsibleDocTxt.Size = new System.Drawing.Size(325, 17);
            ResponsibleDocTxt.TabIndex = 10070;
            // 
            // DocumentResponsibleStatic
            // 
            DocumentResponsibleStatic.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            DocumentResponsibleStatic.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            DocumentResponsibleStatic.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            DocumentResponsibleStatic.LinkedTo = null;
            DocumentResponsibleStatic.Location = new System.Drawing.Point(9, 42);
            DocumentResponsibleStatic.Name = "DocumentResponsibleStatic";
            DocumentResponsibleStatic.Size = new System.Drawing.Size(148, 17);
            DocumentResponsibleStatic.TabIndex = 10069;
            DocumentResponsibleStatic.Text = "Documento do Responsável ";
            toolTip1.SetToolTip(DocumentResponsibleStatic, "LongitudeEditText");
            // 
            // ResponsibleDocStaticText
            // 
            ResponsibleDocStaticText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ResponsibleDocStaticText.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ResponsibleDocStaticText.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            ResponsibleDocStaticText.LinkedTo = null;
            ResponsibleDocStaticText.Location = new System.Drawing.Point(9, 19);
            ResponsibleDocStaticText.Name = "ResponsibleDocStaticText";
            ResponsibleDocStaticText.Size = new System.Drawing.Size(148, 17);
            ResponsibleDocStaticText.TabIndex = 10067;
            ResponsibleDocStaticText.Text = "Responsável Recebimento ";
            toolTip1.SetToolTip(ResponsibleDocStaticText, "LongitudeEditText");
            // 
            // LongitudeEditText
            // 
            LongitudeEditText.Location = new System.Drawing.Point(157, 117);
            LongitudeEditText.Name = "LongitudeEditText";
            LongitudeEditText.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            LongitudeEditText.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
            LongitudeEditText.Properties.MaskSettings.Set("mask", "###.######");
            LongitudeEditText.Properties.MaskSettings.Set("culture", "en-US");
            LongitudeEditText.Properties.MaskSettings.Set("valueType", typeof(decimal));
            LongitudeEditText.Properties.MaskSettings.Set("autoHideDecimalSeparator", null);
            LongitudeEditText.Properties.MaskSettings.Set("hideInsignificantZeros", true);
            LongitudeEditText.Properties.MaskSettings.Set("valueAfterDelete", null);
            LongitudeEditText.Properties.UseMaskAsDisplayFormat = true;
            LongitudeEditText.Size = new System.Drawing.Size(107, 20);
            LongitudeEditText.TabIndex = 10066;
            // 
            // LatitudeEditText
            // 
            LatitudeEditText.Location = new System.Drawing.Point(157, 91);
            LatitudeEditText.Name = "LatitudeEditText";
            LatitudeEditText.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            LatitudeEditText.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
            LatitudeEditText.Properties.MaskSettings.Set("mask", "##.######");
            LatitudeEditText.Properties.MaskSettings.Set("hideInsignificantZeros", true);
            LatitudeEditText.Properties.MaskSettings.Set("autoHideDecimalSeparator", false);
            LatitudeEditText.Properties.MaskSettings.Set("valueType", typeof(decimal));
            LatitudeEditText.Properties.MaskSettings.Set("valueAfterDelete", null);
            LatitudeEditText.Properties.MaskSettings.Set("culture", "en-US");
            LatitudeEditText.Properties.UseMaskAsDisplayFormat = true;
            LatitudeEditText.Size = new System.Drawing.Size(107, 20);
            LatitudeEditText.TabIndex = 10065;
            // 
            // staticNameFile
            // 
            staticNameFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            staticNameFile.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            staticNameFile.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticNameFile.LinkedTo = null;
            staticNameFile.Location = new System.Drawing.Point(270, 219);
            staticNameFile.Name = "staticNameFile";
            staticNameFile.Size = new System.Drawing.Size(212, 19);
            staticNameFile.TabIndex = 10062;
            // 
            // StaticTextImage
            // 
            StaticTextImage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            StaticTextImage.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            StaticTextImage.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            StaticTextImage.LinkedTo = btnImagem;
            StaticTextImage.Location = new System.Drawing.Point(5, 219);
            StaticTextImage.Name = "StaticTextImage";
            StaticTextImage.Size = new System.Drawing.Size(152, 19);
            StaticTextImage.TabIndex = 10061;
            StaticTextImage.Text = "Imagem Comprovante";
            // 
            // btnImagem
            // 
            btnImagem.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnImagem.Location = new System.Drawing.Point(157, 219);
            btnImagem.Name = "btnImagem";
            btnImagem.Size = new System.Drawing.Size(107, 19);
            btnImagem.TabIndex = 10060;
            btnImagem.Text = "Selecionar imagem ";
            btnImagem.Click += btnImagem_Click;
            // 
            // DateTimeEventProofDeliveryTxt
            // 
            DateTimeEventProofDeliveryTxt.EditValue = null;
            DateTimeEventProofDeliveryTxt.Location = new System.Drawing.Point(157, 65);
            DateTimeEventProofDeliveryTxt.Name = "DateTimeEventProofDeliveryTxt";
            DateTimeEventProofDeliveryTxt.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, false, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default) });
            DateTimeEventProofDeliveryTxt.Properties.MaskSettings.Set("mask", "dddd, dd \"de\" MMMM \"de\"  yyyy HH:mm:ss zzz");
            DateTimeEventProofDeliveryTxt.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            DateTimeEventProofDeliveryTxt.Size = new System.Drawing.Size(325, 20);
            DateTimeEventProofDeliveryTxt.TabIndex = 10059;
            // 
            // LatitudeTextStatic
            // 
            LatitudeTextStatic.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            LatitudeTextStatic.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LatitudeTextStatic.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            LatitudeTextStatic.LinkedTo = LongitudeEditText;
            LatitudeTextStatic.Location = new System.Drawing.Point(9, 117);
            LatitudeTextStatic.Name = "LatitudeTextStatic";
            LatitudeTextStatic.Size = new System.Drawing.Size(148, 20);
            LatitudeTextStatic.TabIndex = 84;
            LatitudeTextStatic.Text = "Longitude";
            toolTip1.SetToolTip(LatitudeTextStatic, "LongitudeEditText");
            // 
            // DateTimeStatic
            // 
            DateTimeStatic.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            DateTimeStatic.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            DateTimeStatic.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            DateTimeStatic.LinkedTo = DateTimeEventProofDeliveryTxt;
            DateTimeStatic.Location = new System.Drawing.Point(9, 65);
            DateTimeStatic.Name = "DateTimeStatic";
            DateTimeStatic.Size = new System.Drawing.Size(148, 20);
            DateTimeStatic.TabIndex = 75;
            DateTimeStatic.Text = "Data e Hora da Entrega";
            // 
            // TipLongitudeLatitude
            // 
            TipLongitudeLatitude.Font = new System.Drawing.Font("Tahoma", 8.25F);
            TipLongitudeLatitude.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            TipLongitudeLatitude.Image = InvoiceOne.UI.Properties.Resources.help;
            TipLongitudeLatitude.LinkedTo = null;
            TipLongitudeLatitude.Location = new System.Drawing.Point(56, 85);
            TipLongitudeLatitude.Name = "TipLongitudeLatitude";
            TipLongitudeLatitude.Size = new System.Drawing.Size(19, 22);
            TipLongitudeLatitude.TabIndex = 10057;
            TipLongitudeLatitude.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(TipLongitudeLatitude, "Latitude e longitude são dados opcionais de preenchimento\r\n\r\n");
            // 
            // staticText4
            // 
            staticText4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            staticText4.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            staticText4.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticText4.LinkedTo = LatitudeEditText;
            staticText4.Location = new System.Drawing.Point(9, 91);
            staticText4.Name = "staticText4";
            staticText4.Size = new System.Drawing.Size(148, 20);
            staticText4.TabIndex = 82;
            staticText4.Text = "Latitude";
            // 
            // FakeCnpjCpfResponsavelText
            // 
            FakeCnpjCpfResponsavelText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            FakeCnpjCpfResponsavelText.DataSourceInformation = null;
            FakeCnpjCpfResponsavelText.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
            FakeCnpjCpfResponsavelText.Location = new System.Drawing.Point(163, 19);
            FakeCnpjCpfResponsavelText.Name = "FakeCnpjCpfResponsavelText";
            FakeCnpjCpfResponsavelText.Properties.AllowMouseWheel = false;
            FakeCnpjCpfResponsavelText.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            FakeCnpjCpfResponsavelText.Properties.Appearance.Options.UseFont = true;
            FakeCnpjCpfResponsavelText.Properties.Appearance.Options.UseTextOptions = true;
            FakeCnpjCpfResponsavelText.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            FakeCnpjCpfResponsavelText.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            FakeCnpjCpfResponsavelText.Properties.AppearanceDisabled.Options.UseBackColor = true;
            FakeCnpjCpfResponsavelText.Properties.AppearanceDisabled.Options.UseForeColor = true;
            FakeCnpjCpfResponsavelText.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            FakeCnpjCpfResponsavelText.Properties.AppearanceFocused.Options.UseBackColor = true;
            FakeCnpjCpfResponsavelText.Properties.AppearanceFocused.Options.UseForeColor = true;
            FakeCnpjCpfResponsavelText.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            FakeCnpjCpfResponsavelText.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            FakeCnpjCpfResponsavelText.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            FakeCnpjCpfResponsavelText.Properties.AutoHeight = false;
            FakeCnpjCpfResponsavelText.Properties.DisplayFormat.FormatString = "f0";
            FakeCnpjCpfResponsavelText.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            FakeCnpjCpfResponsavelText.Properties.EditFormat.FormatString = "f0";
            FakeCnpjCpfResponsavelText.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            FakeCnpjCpfResponsavelText.Size = new System.Drawing.Size(107, 17);
            FakeCnpjCpfResponsavelText.TabIndex = 10072;
            // 
            // txtSerial
            // 
            txtSerial.DataSourceInformation = null;
            txtSerial.Location = new System.Drawing.Point(386, 73);
            txtSerial.Name = "txtSerial";
            txtSerial.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtSerial.Properties.Appearance.Options.UseFont = true;
            txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AutoHeight = false;
            txtSerial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtSerial.Properties.DisplayFormat.FormatString = "f0";
            txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Properties.EditFormat.FormatString = "f0";
            txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Size = new System.Drawing.Size(118, 17);
            txtSerial.TabIndex = 10058;
            // 
            // lnkDocEntry
            // 
            lnkDocEntry.LinkedTo = null;
            lnkDocEntry.Location = new System.Drawing.Point(82, 72);
            lnkDocEntry.Name = "lnkDocEntry";
            lnkDocEntry.Size = new System.Drawing.Size(16, 14);
            lnkDocEntry.TabIndex = 10057;
            lnkDocEntry.Text = "linkedButton1";
            lnkDocEntry.Click += lnkDocEntry_Click;
            // 
            // txtDocEntry
            // 
            txtDocEntry.DataSourceInformation = null;
            txtDocEntry.Enabled = false;
            txtDocEntry.Location = new System.Drawing.Point(100, 73);
            txtDocEntry.Name = "txtDocEntry";
            txtDocEntry.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtDocEntry.Properties.Appearance.Options.UseFont = true;
            txtDocEntry.Properties.Appearance.Options.UseTextOptions = true;
            txtDocEntry.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtDocEntry.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtDocEntry.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtDocEntry.Properties.AutoHeight = false;
            txtDocEntry.Properties.DisplayFormat.FormatString = "f0";
            txtDocEntry.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Properties.EditFormat.FormatString = "f0";
            txtDocEntry.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Size = new System.Drawing.Size(120, 17);
            txtDocEntry.TabIndex = 10056;
            // 
            // lblInvoice
            // 
            lblInvoice.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblInvoice.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblInvoice.LinkedTo = txtSerial;
            lblInvoice.Location = new System.Drawing.Point(232, 73);
            lblInvoice.Name = "lblInvoice";
            lblInvoice.Size = new System.Drawing.Size(154, 17);
            lblInvoice.TabIndex = 10054;
            lblInvoice.Text = "Número da Nota";
            // 
            // lblDocEntry
            // 
            lblDocEntry.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDocEntry.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblDocEntry.LinkedTo = txtDocEntry;
            lblDocEntry.Location = new System.Drawing.Point(4, 73);
            lblDocEntry.Name = "lblDocEntry";
            lblDocEntry.Size = new System.Drawing.Size(96, 17);
            lblDocEntry.TabIndex = 10055;
            lblDocEntry.Text = "Documento";
            // 
            // EventProofDeliveryForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(511, 395);
            Controls.Add(txtSerial);
            Controls.Add(lnkDocEntry);
            Controls.Add(txtDocEntry);
            Controls.Add(lblInvoice);
            Controls.Add(lblDocEntry);
            Controls.Add(EventFailureBox);
            Controls.Add(txtNumSeqEvent);
            Controls.Add(lblSequencial);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(txtBatchId);
            Controls.Add(txtProcessBatchId);
            Controls.Add(txtCompanyId);
            Controls.Add(txtNumLote);
            Controls.Add(txtCompanyName);
            Controls.Add(lblProcessBatchId);
            Controls.Add(lblBatchId);
            Controls.Add(lblCompany);
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(513, 428);
            MinimizeBox = false;
            Name = "EventProofDeliveryForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Comprovante de Entrega / Canhoto digital ";
            ((System.ComponentModel.ISupportInitialize)(txtProcessBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtNumLote.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtNumSeqEvent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtCompanyId.Properties)).EndInit();
            EventFailureBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(DocumentNumberResponsibleTxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ResponsibleDocTxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(LongitudeEditText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(LatitudeEditText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(DateTimeEventProofDeliveryTxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FakeCnpjCpfResponsavelText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtSerial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtDocEntry.Properties)).EndInit();
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private Nampula.UI.StaticText lblBatchId;
        private Nampula.UI.EditTextButton txtNumLote;
        private Nampula.UI.EditText txtProcessBatchId;
        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        private Nampula.UI.EditText txtBatchId;
        private Nampula.UI.StaticText lblProcessBatchId;
        private Nampula.UI.EditText txtNumSeqEvent;
        private Nampula.UI.StaticText lblSequencial;
        private Nampula.UI.EditText txtCompanyId;
        private Nampula.UI.EditTextButton txtCompanyName;
        private Nampula.UI.StaticText lblCompany;
        private System.Windows.Forms.GroupBox EventFailureBox;
        private Nampula.UI.StaticText LatitudeTextStatic;
        private Nampula.UI.StaticText staticText4;
        private Nampula.UI.StaticText DateTimeStatic;
        private System.Windows.Forms.ToolTip toolTip1;
        private Nampula.UI.EditTextButton txtSerial;
        private Nampula.UI.LinkedButton lnkDocEntry;
        private Nampula.UI.EditText txtDocEntry;
        private Nampula.UI.StaticText lblInvoice;
        private Nampula.UI.StaticText lblDocEntry;
        private Nampula.UI.StaticText TipLongitudeLatitude;
        private DevExpress.XtraEditors.DateTimeOffsetEdit DateTimeEventProofDeliveryTxt;
        private Nampula.UI.StaticText StaticTextImage;
        private Nampula.UI.Button btnImagem;
        private Nampula.UI.StaticText staticNameFile;
        private DevExpress.XtraEditors.TextEdit LatitudeEditText;
        private DevExpress.XtraEditors.TextEdit LongitudeEditText;
        private Nampula.UI.StaticText ResponsibleDocStaticText;
        private Nampula.UI.StaticText DocumentResponsibleStatic;
        private Nampula.UI.EditText DocumentNumberResponsibleTxt;
        private Nampula.UI.EditTextButton ResponsibleDocTxt;
        /// <summary>
        /// Placed beside ResponsibleDocTxt on the same row; it is the key control of the
        /// business-partner lookup and receives TaxId0.
        /// </summary>
        private Nampula.UI.EditText FakeCnpjCpfResponsavelText;
    }
}
