using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    public partial class EventPagamentoIntegralCreditoPresumidoForm : Nampula.UI.Form
    {
        #region Atributos
        
        private Nampula.UI.BoFormMode _formMode { get; set; }
        private readonly EventProcessService _eventService = new EventProcessService();
        private EventProcessNfe _eventProcess;
        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        private readonly ProcessStatusEnum[] _statusEnum = new[]
        {
            ProcessStatusEnum.Authorized,
            ProcessStatusEnum.Authorized
        };
        #endregion

        #region Construtor

        public EventPagamentoIntegralCreditoPresumidoForm(EventProcessNfe pEventProcess, BoFormMode pFormMode)
        {
            _formMode = pFormMode;
            InitializeComponent();

            _eventProcess = pEventProcess;
            FormatChooses();
            SetTextButton(cmdOk, _formMode);
        }

        #endregion

        #region Métodos
        private void FormatChooses()
        {
            FormatChooseCompany();
            FormatChooseBatch();
            BindControls();
            FillControls();
            if (_formMode == BoFormMode.fm_EDIT_MODE)
            {
                DisableControls();
            }
        }

        void DisableControls()
        {
            txtNumSeqEvent.Enabled = txtProcessBatchId.Enabled = txtBatchId.Enabled = txtCompanyId.Enabled = false;
            if(_statusEnum.Contains(_eventProcess.StatusEnum))
                txtSerial.Enabled = false;
        }
        void FillControls()
        {
            _binds.FillControls(_eventProcess);
        }

        void BindControls()
        {
            _binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
            _binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
            _binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
            _binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);
        } 

        void FiltrarPorEntidade(object sender)
        {
            var settingsCompany = DBInvOne.GetAll<SettingCompany>();
            var docsLaunched = DBInvOne.GetAll<DocObjType>();
            var cfl = sender as ChooseFromListHelper;
            var companyId = txtCompanyId.EditValue.To<int>();
            if(companyId == 0)
                throw new Exception("Selecione uma empresa");
            var company = settingsCompany.FirstOrDefault(c => c.CompanyId == companyId);
            cfl.Query.InternalQuery = new List<TableQuery>();
            foreach (var type in docsLaunched)
            {
                foreach (var statusEnum in _statusEnum)
                {
                    cfl.Query.InternalQuery.Add(GetDocQuery(company, type, statusEnum));   
                }
            }
        }
        void FormatChooseBatch()
        {
            var adapterQuery = new TableQuery();
            var docsLaunched = DBInvOne.GetAll<DocObjType>();
            var settingsCompany = DBInvOne.GetAll<SettingCompany>();
            adapterQuery.Alias = "T_AL";
            adapterQuery.Fields.AddRange(GetCollumns(adapterQuery.Alias, adapterQuery.Alias));
            foreach (var company in settingsCompany)
            {
                foreach (var type in docsLaunched)
                {
                    foreach (var statusEnum in _statusEnum)
                    {
                        adapterQuery.InternalQuery.Add(GetDocQuery(company, type, statusEnum));   
                    }
                }
            }
            var cfl = new ChooseFromListHelper(txtProcessBatchId, txtSerial, adapterQuery
               , EventProcessNfe.FieldsName.BatchId, Document.FieldsName.Serial, "Notas Fiscais Autorizadas");
            cfl.BeforeTryGetRecord += ChooseBeforeGetRecord;
            cfl.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        void ChooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
                
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
                e.Cancel = true;
            }
        }

        TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, ProcessStatusEnum pStatus,int companyId = 0)
        {
            var document = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            var processTable = DBInvOne.CreateObject<Process>();
            var query = new TableQuery(processTable, false, "T0") {Fields = GetCollumns("T0", "T1")};
            query.Joins.Add(new Join(new TableQuery(document, false, "T1")
                , new WhereCollection
                {
                    new QueryParam(document.Collumns[Document.FieldsName.DocEntry]) { Value1Column = new QueryParam(processTable.Collumns[Process.FieldsName.DocEntry]) },
                    new QueryParam(document.Collumns[Document.FieldsName.ObjType]) { Value1Column = new QueryParam(processTable.Collumns[Process.FieldsName.DocType]) }
                }));
            query.Joins.Last().RelationShip = eJoinRelationShip.jrs_INNER;
            if(pStatus != ProcessStatusEnum.None)
                query.Where.Add(new QueryParam(processTable.Collumns[Process.FieldsName.StatusId],pStatus.To<int>()));
            query.Where.Add(new QueryParam(processTable.Collumns[Process.FieldsName.CompanyId],pCompany.CompanyId));
            return query;
        }
        TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
        {
            var tableProcess = new TableQuery(new Process(), true, pAliasProces);
            var tableDocument = new TableQuery(new Document(), true, pAliasDocument);
            var fields = new TableAdapterFieldCollection
            {
                tableProcess.Fields[Process.FieldsName.BatchId],
                tableProcess.Fields[Process.FieldsName.StatusId],
                tableProcess.Fields[Process.FieldsName.CompanyId],
                tableProcess.Fields[Process.FieldsName.DocType],
                tableProcess.Fields[Process.FieldsName.KeyNfe],
                tableProcess.Fields[Process.FieldsName.CreateDate],
                tableDocument.Fields[Process.FieldsName.DocEntry],
                tableDocument.Fields[Document.FieldsName.Serial],
                tableDocument.Fields[Document.FieldsName.DocDate],
                tableDocument.Fields[Document.FieldsName.CardCode],
                tableDocument.Fields[Document.FieldsName.CardName]
            };
            return fields;
        }
        void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var processBatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>(); 
                SetProcessBatch(processBatchId);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
            }
        }
        void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var companyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = companyId;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
            }
        }
        void SetProcessBatch(long pProcessBatchId)
        {
            if(!string.IsNullOrEmpty(txtProcessBatchId.Text ) && _eventProcess.StateRecord != eState.Unchanged)
                return;
            var numSeqEvent = _eventProcess.GetNextNumSeq(pProcessBatchId, (int)EventTypeEnum.PagamentoIntegralCreditoPresumido);
            txtNumSeqEvent.EditValue = numSeqEvent;
            txtBatchId.EditValue = _eventProcess.GetBatchId(txtNumSeqEvent.EditValue.To<int>(), pProcessBatchId);
        }
        
        void FormatChooseCompany()
        {
            var adapterQuery = new TableQuery(DBInvOne.CreateObject<SettingCompany>(),false);
            new ChooseFromListHelper(txtCompanyId, txtCompanyName, adapterQuery
                , SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas")
                .AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;
            
        }
        #endregion

        #region Eventos

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
            }
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                FillClass();
                switch (_formMode)
                {
                    case BoFormMode.fm_ADD_MODE:
                        _eventService.AddEventoPagamentoIntegralCreditoPresumido(_eventProcess);
                        break;
                    case BoFormMode.fm_EDIT_MODE:
                        _eventProcess.Update();
                        _eventService.AddHistoric(_eventProcess);
                        break;
                    default:
                        throw new Exception("A Modalidade do Formulário é inválida.");
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
                Close();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
            }
        }

        public void FillClass()
        {
            _binds.FillClass(_eventProcess);
            _eventProcess.EventTypeEnum = EventTypeEnum.PagamentoIntegralCreditoPresumido;
        }
        #endregion

        private void lnkDocEntry_Click(object sender, System.EventArgs e)
        {
            try
            {
                var batchProcess = txtProcessBatchId.Text;
                if (string.IsNullOrEmpty(batchProcess))
                    throw new Exception("Documento não selecionado");
                var process = DBInvOne.GetByKey<Process>(batchProcess) ?? throw new Exception("Documento não encontrado na tabela Process");
                var linkedButtonEvenArgs = new LinkedButtonEventArgs
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(process.DocType),
                    Values = new List<object> { process.DocEntry }
                };
                LinkedButtonEventArgs args = linkedButtonEvenArgs;
                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, args);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception,false);
            }
        }
    }
}
