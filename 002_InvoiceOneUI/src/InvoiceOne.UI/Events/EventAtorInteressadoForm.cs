/*
 * Records an "ator interessado" event for a fiscal document that the user picks by company,
 * process batch or serial, plus a business partner whose CPF or CNPJ is stored on the event.
 * Controls are tied to two entity objects through field-name dictionaries. FillControls copies the
 * entities into the controls, and FillClass copies the controls back before saving.
 * Choose-from-list helpers do the selection: their before-handlers narrow the query to the chosen
 * company and cancel the lookup when none is set, and their after-handlers copy the picked row
 * into the controls and work out the next event sequence. The OK button adds or updates the event
 * according to FormMode, then reloads the process and switches the form to OK mode.
 */
using DevExpress.XtraEditors.Controls;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI.Dimob;
using TaxOne.Tipos;
using TaxOne.UI;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Dialog shown for both a new event and an existing one; the caller passes the process entity
    /// and the mode, and may pass the ator entity.
    /// </summary>
    public class EventAtorInteressadoForm : Nampula.UI.Form
    {
        /// <summary>
        /// Service used to add a new event and to write history when an event is updated.
        /// </summary>
        private readonly EventProcessService _eventService = new EventProcessService();
        private readonly InvoiceOne.DI.Settings.SettingService _settingService = new InvoiceOne.DI.Settings.SettingService();
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessAtorInteressado _eventProcessAtorInteressado;
        /// <summary>
        /// Maps EventProcessNfe field names to the controls that show them; filled once by SetBinds
        /// and read by FillControls and FillClass.
        /// </summary>
        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        /// <summary>
        /// Same as _binds but for the ator entity; txtBatchId appears in both maps, so one control
        /// feeds BatchId on both entities.
        /// </summary>
        private readonly Dictionary<string, Control> _bindsAtor = new Dictionary<string, Control>();
        /// <summary>
        /// Process statuses offered in the document lookups; each status becomes its own internal
        /// query per company and document type.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusEnum = { ProcessStatusEnum.Authorized, ProcessStatusEnum.Canceled };

        private System.ComponentModel.IContainer components = null;
        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        private StaticText lblCompany;
        private EditText txtCompanyId;
        private StaticText lblBatchId;
        private EditText txtProcessBatchId;
        private StaticText lblDocEntry;
        private EditText txtDocEntry;
        private StaticText staticText1;
        private EditTextButton txtSerial;
        private StaticText lblProcessBatchId;
        private EditText txtBatchId;
        private StaticText lblInvoice;
        private EditTextButton txtCompanyName;
        private EditTextButton txtNumLote;
        private LinkedButton lnkDocEntry;
        private StaticText lblSequencial;
        private EditText txtNumSeqEvent;
        private EditText txtSerialId;
        private StaticText lblReason;
        private EditMemo txtCpfCnpj;
        private EditTextButton txtCardName;
        private EditText txtCardCode;
        private StaticText lblCardCode;
        private LinkedButton linkedButton1;
        private Nampula.UI.CheckBox PermitirCnpjCpfCheck;

        /// <summary>
        /// A null ator entity is replaced by a new one, so add mode starts from a blank record;
        /// InitializeComponent must run first because every later step touches the controls.
        /// </summary>
        public EventAtorInteressadoForm(EventProcessNfe pEventProcess, BoFormMode pFormMode, EventProcessAtorInteressado eventAtor = null)
        {
            InitializeComponent();
            _eventProcess = pEventProcess;
            _eventProcessAtorInteressado = eventAtor ?? new EventProcessAtorInteressado();
            FormMode = pFormMode;
            UpdateFormMode(okButton, pFormMode);
            SetTextButton(okButton, FormMode);
            // SetBinds runs inside InitializeForm before FillControls, since filling with empty
            // dictionaries would copy nothing.
            InitializeForm();
        }

        private void InitializeForm()
        {
            SetBinds();
            FormatControls();
            FillControls();
        }

        private void FillControls()
        {
            _binds.FillControls(_eventProcess);
            _bindsAtor.FillControls(_eventProcessAtorInteressado);
        }

        private void FormatControls()
        {
            // In update mode the batch selectors are locked; an authorized process also locks the
            // CPF/CNPJ, the sharing checkbox and the partner code.
            if (FormMode == BoFormMode.fm_UPDATE_MODE)
            {
                txtProcessBatchId.Enabled = false;
                txtNumLote.Enabled = false;
                if (_eventProcess.StatusEnum == ProcessStatusEnum.Authorized)
                {
                    txtCpfCnpj.Enabled = false;
                    PermitirCnpjCpfCheck.Enabled = false;
                    txtCardCode.Enabled = false;
                }             
            }
            FormatChooseCompany();
            FormatChooseBatch();
            FormatChooseSerial();
            FormatBusinessPartner();
        }

        /// <summary>
        /// The outer query aliased T_AL wraps one internal query per company, document type and
        /// status. For example, 2 companies and 3 document types with the 2 statuses give 12
        /// internal queries. The before-handler later replaces them with the chosen company's
        /// queries only.
        /// </summary>
        private void FormatChooseSerial()
        {
            TableQuery query = new TableQuery();
            List<InvoiceOne.DI.Settings.DocObjType> docObjects = DBInvOne.GetAll<InvoiceOne.DI.Settings.DocObjType>();
            List<InvoiceOne.DI.Settings.SettingCompany> companies = DBInvOne.GetAll<InvoiceOne.DI.Settings.SettingCompany>();

            query.Alias = "T_AL";
            query.Fields.AddRange(GetCollumns(query.Alias, query.Alias));
            foreach (InvoiceOne.DI.Settings.SettingCompany sComp in companies)
                foreach (InvoiceOne.DI.Settings.DocObjType dObj in docObjects)
                    foreach (ProcessStatusEnum eStatus in _statusEnum)
                        query.InternalQuery.Add(GetDocQuery(sComp, dObj, eStatus));

            // txtSerialId is the hidden key control of this lookup; txtSerial receives the serial
            // shown to the user.
            ChooseFromListHelper cf = new ChooseFromListHelper(txtSerialId, txtSerial, query, Document.FieldsName.Serial, EventProcessNfe.FieldsName.Serial, "Notas Fiscais Autorizadas");
            cf.AfterTryGetRecord += ChooseSerial_AfterTryGetReacord;
            cf.BeforeTryGetRecord += ChooseSerial_BeforeTryGetReacord;
        }
        /// <summary>
        /// Any error in filtering, such as no company chosen, cancels the lookup instead of opening
        /// it.
        /// </summary>
        private void ChooseSerial_BeforeTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Reads the company from txtCompanyId; an empty control converts to 0, which raises
        /// "Selecione uma empresa" for the calling handler to show. The helper's internal query
        /// list is then rebuilt for that company only, one entry per document type and status.
        /// </summary>
        private void FiltrarPorEntidade(object sender)
        {
            List<InvoiceOne.DI.Settings.SettingCompany> companies = DBInvOne.GetAll<InvoiceOne.DI.Settings.SettingCompany>();
            List<InvoiceOne.DI.Settings.DocObjType> docObjects = DBInvOne.GetAll<InvoiceOne.DI.Settings.DocObjType>();
            ChooseFromListHelper cf = sender as ChooseFromListHelper;
            int companyId = txtCompanyId.EditValue.To<int>();
            if (companyId == 0)
                throw new Exception("Selecione uma empresa");

            InvoiceOne.DI.Settings.SettingCompany stComp = companies.Where(c => c.CompanyId == companyId).Select(c => c).FirstOrDefault();

            cf.Query.InternalQuery = new List<TableQuery>();

            foreach (InvoiceOne.DI.Settings.DocObjType dObj in docObjects)
                foreach (ProcessStatusEnum eStatus in _statusEnum)
                    cf.Query.InternalQuery.Add(GetDocQuery(stComp, dObj, eStatus));
        }

        /// <summary>
        /// Copies the picked document row into the form, including the company, so choosing by
        /// serial also sets the company. The business partner name column is shown in txtNumLote.
        /// SetProcessBatch runs last because it needs the batch just read; its limit error is shown
        /// here.
        /// </summary>
        private void ChooseSerial_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {

                long _batch = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();
                txtProcessBatchId.EditValue = _batch;
                txtNumLote.EditValue = e.Record[Document.FieldsName.CardName].To<string>();
                int cId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = cId;
                SetProcessBatch(_batch);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The lookup lists code, name and both tax id columns so the user can see which partners
        /// have a CPF or CNPJ.
        /// </summary>
        private void FormatBusinessPartner()
        {
            TableQuery query = GetQueryForBp();
            ChooseFromListHelper cfl = new ChooseFromListHelper(txtCardCode, txtCardName, query, BusinessPartner.FieldsName.CardCode, BusinessPartner.FieldsName.CardName, "Parceiro de Negócios");
            cfl.BeforeTryGetRecord += ChooseBusiness_BeforeTryGetRecord;
            cfl.AfterTryGetRecord += ChooseBusiness_AfterTryGetReacord;
            cfl.VisbleColumns.Add(BusinessPartner.FieldsName.CardCode);
            cfl.VisbleColumns.Add(BusinessPartner.FieldsName.CardName);
            cfl.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId0);
            cfl.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId4);
        }

        /// <summary>
        /// Joins partners (T1) to their fiscal ids (T2) on CardCode, keeping only bill-to rows
        /// whose Address equals an empty string. Distinct removes repeated partner rows from the
        /// join. The query is built against Program.GetCompanyDb(); the before-handler then points
        /// it at the selected company's database.
        /// </summary>
        private TableQuery GetQueryForBp()
        {
            BusinessPartner daoBP = new BusinessPartner(Program.GetCompanyDb());
            BusinessPartnerFiscalID daoFiscal = new BusinessPartnerFiscalID(Program.GetCompanyDb());
            TableQuery tbBP = new TableQuery(daoBP, false, "T1");
            TableQuery tbFiscal = new TableQuery(daoFiscal, false, "T2");

            tbBP.Fields.Add(daoBP.Collumns[BusinessPartner.FieldsName.CardCode]);
            tbBP.Fields.Add(daoBP.Collumns[BusinessPartner.FieldsName.CardName]);
            tbBP.Fields.Add(daoFiscal.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            tbBP.Fields.Add(daoFiscal.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]);

            tbBP.Distinct = true;

            QueryParam p1 = new QueryParam(daoBP.Collumns[BusinessPartner.FieldsName.CardCode]) { Value1Column = new QueryParam(daoFiscal.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode]) };
            QueryParam p2 = new QueryParam(daoFiscal.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType]) { Value1 = AdresTypeClass.ToString(eAdresType.atBillTo) };
            QueryParam p3 = new QueryParam(daoFiscal.Collumns[BusinessPartnerFiscalID.FieldsName.Address]) {Value1 = string.Empty };
            WhereCollection condition = new WhereCollection { p1, p2, p3 };
            tbBP.Joins.Add(new Join(tbFiscal, condition));

            return tbBP;
        }

        /// <summary>
        /// Points the partner query at the chosen company's database so partners come from the same
        /// company as the document; with no company the lookup is cancelled.
        /// </summary>
        private void ChooseBusiness_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                ChooseFromListHelper cf = sender as ChooseFromListHelper;
                int companyId = txtCompanyId.EditValue.To<int>();
                if (companyId == 0)
                    throw new Exception("Selecione uma empresa");
                var company =_settingService.GetSettingByCompanyId(companyId);
                if(cf != null)
                    cf.Query.DbName = company.CompanyDb;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Prefers TaxId4 and falls back to TaxId0 when TaxId4 is empty. For example, an empty
        /// TaxId4 and a formatted TaxId0 yield TaxId0 with its punctuation removed. When both are
        /// empty the exception is not caught inside this handler.
        /// </summary>
        private void ChooseBusiness_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            string fiscal = e.Record[BusinessPartnerFiscalID.FieldsName.TaxId4].To<string>();
            string cpf = e.Record[BusinessPartnerFiscalID.FieldsName.TaxId0].To<string>();

            if(string.IsNullOrEmpty(fiscal) && string.IsNullOrEmpty(cpf))
                throw new Exception("Parceiro de negócios não possui CPF ou CNPJ cadastrado.");

            string cpfCnpj = string.IsNullOrEmpty(fiscal) ? cpf : fiscal;

            txtCpfCnpj.EditValue = ExtenssoesDaDimob.RemoverCaracteresDoCpfCnpj(cpfCnpj);
        }

        /// <summary>
        /// Builds the same per-company, per-type, per-status query as the serial lookup, but keys
        /// it on BatchId into txtProcessBatchId.
        /// </summary>
        private void FormatChooseBatch()
        {
            TableQuery query = new TableQuery();
            List<InvoiceOne.DI.Settings.DocObjType> docObjects = DBInvOne.GetAll<InvoiceOne.DI.Settings.DocObjType>();
            List<InvoiceOne.DI.Settings.SettingCompany> companies = DBInvOne.GetAll<InvoiceOne.DI.Settings.SettingCompany>();

            query.Alias = "T_AL";
            query.Fields.AddRange(GetCollumns(query.Alias, query.Alias));
            foreach (InvoiceOne.DI.Settings.SettingCompany sComp in companies)
                foreach (InvoiceOne.DI.Settings.DocObjType dObj in docObjects)
                    foreach (ProcessStatusEnum eStatus in _statusEnum)
                        query.InternalQuery.Add(GetDocQuery(sComp, dObj, eStatus));

            ChooseFromListHelper cf = new ChooseFromListHelper(txtProcessBatchId, txtNumLote, query, EventProcessNfe.FieldsName.BatchId, Document.FieldsName.CardName, "Notas Fiscais Autorizadas");
            cf.BeforeTryGetRecord += chooseBeforeGetRecord;
            cf.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        /// <summary>
        /// Shares FiltrarPorEntidade with the serial lookup, so both lookups need a company before
        /// they open.
        /// </summary>
        private void chooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Selects Process rows (T0) with a full outer join to the company's document table (T1),
        /// matched on DocEntry and on ObjType against DocType. The Document object is built with
        /// the company's database and document type, so T1 reads that company's table. StatusId is
        /// filtered unless the status is None, and CompanyId is always filtered.
        /// </summary>
        private TableQuery GetDocQuery(InvoiceOne.DI.Settings.SettingCompany pCompany, InvoiceOne.DI.Settings.DocObjType pObjTpe, ProcessStatusEnum pStatus, int companyId = 0)
        {
            Document daoDocument = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            Process daoProcess = DBInvOne.CreateObject<Process>();
            TableQuery query = new TableQuery(daoProcess, false, "T0");
            // Uses the T0/T1 aliases, while the outer T_AL query uses GetCollumns with T_AL for
            // both, so inner and outer column lists match by name.
            query.Fields = GetCollumns("T0", "T1");

            List<Join> jns = query.Joins;
            TableQuery qry = new TableQuery(daoDocument, false, "T1");
            WhereCollection docConditions = new WhereCollection
            {
                new QueryParam(daoDocument.Collumns[Document.FieldsName.DocEntry]) { Value1Column = new QueryParam(daoProcess.Collumns[Process.FieldsName.DocEntry]) },
                new QueryParam(daoDocument.Collumns[Document.FieldsName.ObjType]) { Value1Column = new QueryParam(daoProcess.Collumns[Process.FieldsName.DocType]) }
            };
            jns.Add(new Join(qry, docConditions));
            // The relationship is set on the join just added, which is the last one in the list.
            query.Joins.Last().RelationShip = Nampula.DI.eJoinRelationShip.jrFullOutJoin;

            if (pStatus != ProcessStatusEnum.None)
                query.Where.Add(new QueryParam(daoProcess.Collumns[Process.FieldsName.StatusId], pStatus.To<int>()));

            query.Where.Add(new QueryParam(daoProcess.Collumns[Process.FieldsName.CompanyId], pCompany.CompanyId));

            return query;
        }

        /// <summary>
        /// Takes field definitions from throwaway Process and Document queries under the given
        /// aliases. The same list shapes both the outer and the inner queries, so adding a column
        /// here changes both.
        /// </summary>
        private TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
        {
            TableQuery q1 = new TableQuery(new Process(), true, pAliasProces);
            TableQuery q2 = new TableQuery(new Document(), true, pAliasDocument);
            TableAdapterFieldCollection fields = new TableAdapterFieldCollection
            {
                q1.Fields[Process.FieldsName.BatchId],
                q1.Fields[Process.FieldsName.StatusId],
                q1.Fields[Process.FieldsName.CompanyId],
                q1.Fields[Process.FieldsName.DocType],
                q1.Fields[Process.FieldsName.KeyNfe],
                q1.Fields[Process.FieldsName.CreateDate],

                q2.Fields[Process.FieldsName.DocEntry],
                q2.Fields[Document.FieldsName.Serial],
                q2.Fields[Document.FieldsName.DocDate],
                q2.Fields[Document.FieldsName.CardCode],
                q2.Fields[Document.FieldsName.CardName]
            };

            return fields;
        }

        /// <summary>
        /// Unlike the serial handler, this handler does not set the company or the partner name;
        /// those come from the lookup's own controls.
        /// </summary>
        private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                long _batch = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();
                SetProcessBatch(_batch);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                int cId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = cId;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        /// <summary>
        /// Continues only when the process batch box is empty or the process entity is new (smAdd);
        /// an existing event keeps its sequence and batch. The next sequence is checked against a
        /// limit of 20: with 20 events already, GetNextNumSeq giving 21 raises the error. The event
        /// batch id is then derived from that sequence and the process batch.
        /// </summary>
        private void SetProcessBatch(long pProcessBatchId)
        {
            if (!(string.IsNullOrEmpty(txtProcessBatchId.Text) || _eventProcess.StateRecord == eState.smAdd))
                return;
            int numEquenceOfStatus = _eventProcess.GetNextNumSeq(pProcessBatchId, EventTypeEnum.AtorInteressado.To<int>());
            if (numEquenceOfStatus > 20)
                throw new Exception("Já foram lançadas 20 eventos de ator interessado para a nota.");
            txtNumSeqEvent.EditValue = numEquenceOfStatus;
            txtBatchId.EditValue = _eventProcess.GetBatchId(txtNumSeqEvent.EditValue.To<int>(), pProcessBatchId);
        }

        /// <summary>
        /// Lists every configured company; picking one fills txtCompanyId, which the other lookups
        /// read.
        /// </summary>
        private void FormatChooseCompany()
        {
            TableQuery query = new TableQuery(DBInvOne.CreateObject<InvoiceOne.DI.Settings.SettingCompany>(), false);
            ChooseFromListHelper cf = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query, InvoiceOne.DI.Settings.SettingCompany.FieldsName.CompanyId, InvoiceOne.DI.Settings.SettingCompany.FieldsName.CompanyName, "Empresas");
            cf.AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;
        }

        /// <summary>
        /// Each map then gets one change handler, so editing any bound control of a form not in add
        /// mode switches the OK button to update mode.
        /// </summary>
        private void SetBinds()
        {
            _binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
            _binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
            _binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
            _binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);

            _bindsAtor.Add(EventProcessAtorInteressado.FieldsName.BatchId, txtBatchId);
            _bindsAtor.Add(EventProcessAtorInteressado.FieldsName.CpfCnpjAtorInteressado, txtCpfCnpj);
            _bindsAtor.Add(EventProcessAtorInteressado.FieldsName.PermitirCpfCnpjCompatilharNfe, PermitirCnpjCpfCheck);
            _bindsAtor.Add(EventProcessAtorInteressado.FieldsName.CardCode, txtCardCode);

            _bindsAtor.OnChangeValue((o, e) => SetUpdateIfNotAddMode());
            _binds.OnChangeValue((o, e) => SetUpdateIfNotAddMode());
        }
        /// <summary>
        /// Add mode is left as is so a new record is never sent down the update path.
        /// </summary>
        private void SetUpdateIfNotAddMode()
        {
            if (FormMode != BoFormMode.fm_ADD_MODE)
                UpdateFormMode(okButton, BoFormMode.fm_UPDATE_MODE);
        }

        /// <summary>
        /// In OK mode the button only closes with DialogResult.OK. Otherwise, after the user
        /// confirms, the controls are copied into the entities and then added or updated. Any other
        /// mode throws. On success the process is reloaded and redisplayed, and the form goes to OK
        /// mode, so the next click closes it. Errors are shown and the form stays open.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_OK_MODE)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                if (this.MessageBox("Confirma o envio do evento Ator interessado?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                FillClass();

                switch (FormMode)
                {
                    case BoFormMode.fm_ADD_MODE:
                        _eventService.AddEventoAtorInteressado(_eventProcess, _eventProcessAtorInteressado);
                        break;
                    case BoFormMode.fm_UPDATE_MODE:
                        // Update path saves the process, writes a history entry for it, then saves
                        // the ator entity, in that order.
                        _eventProcess.Update();
                        _eventService.AddHistoric(_eventProcess);
                        _eventProcessAtorInteressado.Update();
                        break;
                    default:
                        throw new Exception("A Modalidade do Formulário é inválida.");
                }
         
                // Only the process entity is reloaded from storage; the ator entity keeps the
                // values just saved.
                _eventProcess.GetByKey();
                FillControls();
                ShowSucessfullMessage("Operação realizada com sucesso.");
                UpdateFormMode(okButton, BoFormMode.fm_OK_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Opens the source document of the chosen process batch. The Process key is the batch box
        /// text, and a missing row raises an error. The document type's absolute value is used as
        /// the linked object type, so a negative DocType opens the same object type as its
        /// positive.
        /// </summary>
        private void lnkDocEntry_Click(object sender, EventArgs e)
        {
            try
            {
                string processId = txtProcessBatchId.Text;
                if (string.IsNullOrEmpty(processId))
                    throw new Exception("Documento não selecionado");

                Process process = DBInvOne.GetByKey<Process>(processId) ?? throw new Exception("Documento não encontrado na tabela Process");
                LinkedButtonEventArgs ea = new LinkedButtonEventArgs()
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(process.DocType),
                    Values = new List<object> { process.DocEntry }
                };
                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, ea);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Bindings are applied first; the CPF/CNPJ is then overwritten with spaces and symbols
        /// removed. The event type is stamped only in add mode, so an update never changes it.
        /// </summary>
        private void FillClass()
        {
            _binds.FillClass(_eventProcess);
            _bindsAtor.FillClass(_eventProcessAtorInteressado);

            _eventProcessAtorInteressado.CpfCnpjAtorInteressado = txtCpfCnpj.Text.NoSpaces().NoSimbols();

            if (FormMode != BoFormMode.fm_ADD_MODE)
                return;

            _eventProcess.EventTypeEnum = EventTypeEnum.AtorInteressado;
            _eventProcess.EventTypeId = EventTypeEnum.AtorInteressado.To<int>();
        }

        /// <summary>
        /// Closes with DialogResult.Cancel without saving anything.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: lblInvoice and staticText1 share one position and both label txtSerial.
        /// txtBatchId, txtNumSeqEvent and the hidden txtSerialId start disabled, so their values
        /// come only from code.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new Nampula.UI.Button();
            this.cancelButton = new Nampula.UI.Button();
            this.lblCompany = new StaticText();
            this.lblBatchId = new StaticText();
            this.lblDocEntry = new StaticText();
            this.staticText1 = new StaticText();
            this.lblProcessBatchId = new StaticText();
            this.lblInvoice = new StaticText();
            this.txtCompanyName = new EditTextButton();
            this.txtNumLote = new EditTextButton();
            this.txtCompanyId = new EditText();
            this.txtProcessBatchId = new EditText();
            this.txtDocEntry = new EditText();
            this.txtBatchId = new EditText();
            this.lnkDocEntry = new LinkedButton();
            this.lblSequencial = new StaticText();
            this.txtNumSeqEvent = new EditText();
            this.txtSerial = new EditTextButton();
            this.txtSerialId = new EditText();
            this.lblReason = new StaticText();
            this.txtCpfCnpj = new EditMemo();
            this.txtCardName = new EditTextButton();
            this.txtCardCode = new EditText();
            this.lblCardCode = new StaticText();
            this.linkedButton1 = new LinkedButton();
            this.PermitirCnpjCpfCheck = new Nampula.UI.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumLote.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProcessBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocEntry.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumSeqEvent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerialId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCpfCnpj.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okButton.Location = new System.Drawing.Point(7, 240);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 19);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "Ok";
            this.okButton.Click += new EventHandler(this.btnOk_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.Location = new System.Drawing.Point(88, 240);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 19);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // lblCompany
            // 
            this.lblCompany.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblCompany.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCompany.LinkedTo = this.txtCompanyId;
            this.lblCompany.Location = new System.Drawing.Point(4, 4);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(96, 17);
            this.lblCompany.TabIndex = 0;
            this.lblCompany.Text = "Empresa";
            // 
            // lblBatchId
            // 
            this.lblBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblBatchId.LinkedTo = this.txtProcessBatchId;
            this.lblBatchId.Location = new System.Drawing.Point(4, 50);
            this.lblBatchId.Name = "lblBatchId";
            this.lblBatchId.Size = new System.Drawing.Size(96, 17);
            this.lblBatchId.TabIndex = 1;
            this.lblBatchId.Text = "Número do Lote";
            // 
            // lblDocEntry
            // 
            this.lblDocEntry.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblDocEntry.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDocEntry.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblDocEntry.LinkedTo = this.txtDocEntry;
            this.lblDocEntry.Location = new System.Drawing.Point(4, 71);
            this.lblDocEntry.Name = "lblDocEntry";
            this.lblDocEntry.Size = new System.Drawing.Size(96, 17);
            this.lblDocEntry.TabIndex = 1;
            this.lblDocEntry.Text = "Documento";
            // 
            // staticText1
            // 
            this.staticText1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.staticText1.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText1.LinkedTo = this.txtSerial;
            this.staticText1.Location = new System.Drawing.Point(232, 74);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(119, 17);
            this.staticText1.TabIndex = 1;
            this.staticText1.Text = "Serial";
            // 
            // lblProcessBatchId
            // 
            this.lblProcessBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblProcessBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProcessBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblProcessBatchId.LinkedTo = this.txtBatchId;
            this.lblProcessBatchId.Location = new System.Drawing.Point(5, 27);
            this.lblProcessBatchId.Name = "lblProcessBatchId";
            this.lblProcessBatchId.Size = new System.Drawing.Size(95, 17);
            this.lblProcessBatchId.TabIndex = 1;
            this.lblProcessBatchId.Text = "Lote do Evento";
            // 
            // lblInvoice
            // 
            this.lblInvoice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInvoice.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInvoice.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblInvoice.LinkedTo = this.txtSerial;
            this.lblInvoice.Location = new System.Drawing.Point(232, 74);
            this.lblInvoice.Name = "lblInvoice";
            this.lblInvoice.Size = new System.Drawing.Size(119, 17);
            this.lblInvoice.TabIndex = 1;
            this.lblInvoice.Text = "Número da Nota";
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCompanyName.DataSourceInformation = null;
            this.txtCompanyName.Location = new System.Drawing.Point(235, 4);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyName.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyName.Properties.AutoHeight = false;
            this.txtCompanyName.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyName.Size = new System.Drawing.Size(271, 17);
            this.txtCompanyName.TabIndex = 3;
            // 
            // txtNumLote
            // 
            this.txtNumLote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtNumLote.DataSourceInformation = null;
            this.txtNumLote.Location = new System.Drawing.Point(235, 50);
            this.txtNumLote.Name = "txtNumLote";
            this.txtNumLote.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtNumLote.Properties.Appearance.Options.UseFont = true;
            this.txtNumLote.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNumLote.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumLote.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNumLote.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtNumLote.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtNumLote.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtNumLote.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumLote.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtNumLote.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtNumLote.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtNumLote.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtNumLote.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumLote.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNumLote.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtNumLote.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtNumLote.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtNumLote.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumLote.Properties.AutoHeight = false;
            this.txtNumLote.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.txtNumLote.Properties.DisplayFormat.FormatString = "f0";
            this.txtNumLote.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumLote.Properties.EditFormat.FormatString = "f0";
            this.txtNumLote.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumLote.Size = new System.Drawing.Size(271, 17);
            this.txtNumLote.TabIndex = 5;
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCompanyId.DataSourceInformation = null;
            this.txtCompanyId.DataType = BoDataType.dt_LONG_NUMBER;
            this.txtCompanyId.Location = new System.Drawing.Point(100, 4);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Properties.AllowMouseWheel = false;
            this.txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCompanyId.Properties.Appearance.Options.UseFont = true;
            this.txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCompanyId.Properties.AutoHeight = false;
            this.txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            this.txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Properties.EditFormat.FormatString = "f0";
            this.txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCompanyId.Size = new System.Drawing.Size(122, 17);
            this.txtCompanyId.TabIndex = 2;
            // 
            // txtProcessBatchId
            // 
            this.txtProcessBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtProcessBatchId.DataSourceInformation = null;
            this.txtProcessBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            this.txtProcessBatchId.Location = new System.Drawing.Point(100, 50);
            this.txtProcessBatchId.Name = "txtProcessBatchId";
            this.txtProcessBatchId.Properties.AllowMouseWheel = false;
            this.txtProcessBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            this.txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtProcessBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtProcessBatchId.Properties.AutoHeight = false;
            this.txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            this.txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            this.txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtProcessBatchId.Size = new System.Drawing.Size(122, 17);
            this.txtProcessBatchId.TabIndex = 4;
            // 
            // txtDocEntry
            // 
            this.txtDocEntry.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDocEntry.DataSourceInformation = null;
            this.txtDocEntry.Location = new System.Drawing.Point(100, 71);
            this.txtDocEntry.Name = "txtDocEntry";
            this.txtDocEntry.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtDocEntry.Properties.Appearance.Options.UseFont = true;
            this.txtDocEntry.Properties.Appearance.Options.UseTextOptions = true;
            this.txtDocEntry.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtDocEntry.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDocEntry.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDocEntry.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDocEntry.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtDocEntry.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDocEntry.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDocEntry.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtDocEntry.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDocEntry.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDocEntry.Properties.AutoHeight = false;
            this.txtDocEntry.Properties.DisplayFormat.FormatString = "f0";
            this.txtDocEntry.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDocEntry.Properties.EditFormat.FormatString = "f0";
            this.txtDocEntry.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtDocEntry.Size = new System.Drawing.Size(122, 17);
            this.txtDocEntry.TabIndex = 6;
            // 
            // txtBatchId
            // 
            this.txtBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtBatchId.DataSourceInformation = null;
            this.txtBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            this.txtBatchId.Enabled = false;
            this.txtBatchId.Location = new System.Drawing.Point(100, 27);
            this.txtBatchId.Name = "txtBatchId";
            this.txtBatchId.Properties.AllowMouseWheel = false;
            this.txtBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtBatchId.Properties.Appearance.Options.UseFont = true;
            this.txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtBatchId.Properties.AutoHeight = false;
            this.txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            this.txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatchId.Properties.EditFormat.FormatString = "f0";
            this.txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtBatchId.Size = new System.Drawing.Size(122, 17);
            this.txtBatchId.TabIndex = 0;
            // 
            // lnkDocEntry
            // 
            this.lnkDocEntry.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lnkDocEntry.LinkedTo = null;
            this.lnkDocEntry.Location = new System.Drawing.Point(60, 71);
            this.lnkDocEntry.Name = "lnkDocEntry";
            this.lnkDocEntry.Size = new System.Drawing.Size(38, 18);
            this.lnkDocEntry.TabIndex = 11;
            this.lnkDocEntry.Text = "linkedButton1";
            this.lnkDocEntry.Click += new EventHandler(this.lnkDocEntry_Click);
            // 
            // lblSequencial
            // 
            this.lblSequencial.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblSequencial.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSequencial.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblSequencial.LinkedTo = this.txtNumSeqEvent;
            this.lblSequencial.Location = new System.Drawing.Point(232, 26);
            this.lblSequencial.Name = "lblSequencial";
            this.lblSequencial.Size = new System.Drawing.Size(119, 17);
            this.lblSequencial.TabIndex = 10;
            this.lblSequencial.Text = "N° Sequencial";
            // 
            // txtNumSeqEvent
            // 
            this.txtNumSeqEvent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtNumSeqEvent.DataSourceInformation = null;
            this.txtNumSeqEvent.Enabled = false;
            this.txtNumSeqEvent.Location = new System.Drawing.Point(351, 26);
            this.txtNumSeqEvent.Name = "txtNumSeqEvent";
            this.txtNumSeqEvent.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            this.txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtNumSeqEvent.Properties.AutoHeight = false;
            this.txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            this.txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            this.txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNumSeqEvent.Size = new System.Drawing.Size(155, 17);
            this.txtNumSeqEvent.TabIndex = 1;
            // 
            // txtSerial
            // 
            this.txtSerial.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSerial.DataSourceInformation = null;
            this.txtSerial.Location = new System.Drawing.Point(351, 74);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtSerial.Properties.Appearance.Options.UseFont = true;
            this.txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            this.txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerial.Properties.AutoHeight = false;
            this.txtSerial.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.txtSerial.Properties.DisplayFormat.FormatString = "f0";
            this.txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerial.Properties.EditFormat.FormatString = "f0";
            this.txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerial.Size = new System.Drawing.Size(155, 17);
            this.txtSerial.TabIndex = 12;
            // 
            // txtSerialId
            // 
            this.txtSerialId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSerialId.DataSourceInformation = null;
            this.txtSerialId.Enabled = false;
            this.txtSerialId.Location = new System.Drawing.Point(220, 135);
            this.txtSerialId.Name = "txtSerialId";
            this.txtSerialId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtSerialId.Properties.Appearance.Options.UseFont = true;
            this.txtSerialId.Properties.Appearance.Options.UseTextOptions = true;
            this.txtSerialId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtSerialId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerialId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtSerialId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtSerialId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtSerialId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtSerialId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtSerialId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtSerialId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtSerialId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtSerialId.Properties.AutoHeight = false;
            this.txtSerialId.Properties.DisplayFormat.FormatString = "f0";
            this.txtSerialId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerialId.Properties.EditFormat.FormatString = "f0";
            this.txtSerialId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtSerialId.Size = new System.Drawing.Size(63, 17);
            this.txtSerialId.TabIndex = 13;
            this.txtSerialId.Visible = false;
            // 
            // lblReason
            // 
            this.lblReason.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblReason.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReason.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblReason.LinkedTo = this.txtCpfCnpj;
            this.lblReason.Location = new System.Drawing.Point(4, 117);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(95, 68);
            this.lblReason.TabIndex = 14;
            this.lblReason.Text = "CPF / CNPJ";
            // 
            // txtCpfCnpj
            // 
            this.txtCpfCnpj.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCpfCnpj.DataSourceInformation = null;
            this.txtCpfCnpj.Location = new System.Drawing.Point(99, 117);
            this.txtCpfCnpj.Name = "txtCpfCnpj";
            this.txtCpfCnpj.Size = new System.Drawing.Size(407, 68);
            this.txtCpfCnpj.TabIndex = 15;
            // 
            // txtCardName
            // 
            this.txtCardName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCardName.DataSourceInformation = null;
            this.txtCardName.Location = new System.Drawing.Point(235, 94);
            this.txtCardName.Name = "txtCardName";
            this.txtCardName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardName.Properties.Appearance.Options.UseFont = true;
            this.txtCardName.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCardName.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCardName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.txtCardName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardName.Properties.AutoHeight = false;
            this.txtCardName.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.txtCardName.Properties.DisplayFormat.FormatString = "f0";
            this.txtCardName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardName.Properties.EditFormat.FormatString = "f0";
            this.txtCardName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardName.Size = new System.Drawing.Size(271, 17);
            this.txtCardName.TabIndex = 55;
            // 
            // txtCardCode
            // 
            this.txtCardCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCardCode.DataSourceInformation = null;
            this.txtCardCode.Location = new System.Drawing.Point(99, 94);
            this.txtCardCode.Name = "txtCardCode";
            this.txtCardCode.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCardCode.Properties.Appearance.Options.UseFont = true;
            this.txtCardCode.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCardCode.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCardCode.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCardCode.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCardCode.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCardCode.Properties.AutoHeight = false;
            this.txtCardCode.Properties.DisplayFormat.FormatString = "f0";
            this.txtCardCode.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Properties.EditFormat.FormatString = "f0";
            this.txtCardCode.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCardCode.Size = new System.Drawing.Size(123, 17);
            this.txtCardCode.TabIndex = 56;
            // 
            // lblCardCode
            // 
            this.lblCardCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblCardCode.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardCode.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblCardCode.LinkedTo = this.txtCardCode;
            this.lblCardCode.Location = new System.Drawing.Point(4, 94);
            this.lblCardCode.Name = "lblCardCode";
            this.lblCardCode.Size = new System.Drawing.Size(95, 17);
            this.lblCardCode.TabIndex = 57;
            this.lblCardCode.Text = "Parceiro";
            // 
            // linkedButton1
            // 
            this.linkedButton1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.linkedButton1.LinkedObjectType = BoLinkedObject.lf_BusinessPartner;
            this.linkedButton1.LinkedTo = this.txtCardCode;
            this.linkedButton1.Location = new System.Drawing.Point(60, 94);
            this.linkedButton1.Name = "linkedButton1";
            this.linkedButton1.Size = new System.Drawing.Size(38, 17);
            this.linkedButton1.TabIndex = 58;
            this.linkedButton1.Text = "linkedButton1";
            // 
            // PermitirCnpjCpfCheck
            // 
            this.PermitirCnpjCpfCheck.AutoSize = true;
            this.PermitirCnpjCpfCheck.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.PermitirCnpjCpfCheck.DataSourceInformation = null;
            this.PermitirCnpjCpfCheck.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.PermitirCnpjCpfCheck.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.PermitirCnpjCpfCheck.Location = new System.Drawing.Point(12, 191);
            this.PermitirCnpjCpfCheck.Name = "PermitirCnpjCpfCheck";
            this.PermitirCnpjCpfCheck.Size = new System.Drawing.Size(444, 30);
            this.PermitirCnpjCpfCheck.TabIndex = 64;
            this.PermitirCnpjCpfCheck.Text = "Permitir o transportador declarado no campo CNPJ/CPF a autorizar os transportadores \r\nsubcontratados ou redespachados a terem acesso ao download da NF-e";
            this.PermitirCnpjCpfCheck.UseVisualStyleBackColor = true;
            // 
            // EventAtorInteressadoForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 269);
            this.Controls.Add(this.PermitirCnpjCpfCheck);
            this.Controls.Add(this.linkedButton1);
            this.Controls.Add(this.lblCardCode);
            this.Controls.Add(this.txtCardCode);
            this.Controls.Add(this.txtCardName);
            this.Controls.Add(this.txtCpfCnpj);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.txtSerialId);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.txtNumSeqEvent);
            this.Controls.Add(this.lblSequencial);
            this.Controls.Add(this.lnkDocEntry);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.txtBatchId);
            this.Controls.Add(this.txtDocEntry);
            this.Controls.Add(this.txtProcessBatchId);
            this.Controls.Add(this.txtCompanyId);
            this.Controls.Add(this.txtNumLote);
            this.Controls.Add(this.txtCompanyName);
            this.Controls.Add(this.lblInvoice);
            this.Controls.Add(this.lblProcessBatchId);
            this.Controls.Add(this.staticText1);
            this.Controls.Add(this.lblDocEntry);
            this.Controls.Add(this.lblBatchId);
            this.Controls.Add(this.lblCompany);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(514, 304);
            this.MinimizeBox = false;
            this.Name = "EventAtorInteressadoForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Ator interessado";
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumLote.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProcessBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocEntry.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumSeqEvent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerialId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCpfCnpj.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCardCode.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
