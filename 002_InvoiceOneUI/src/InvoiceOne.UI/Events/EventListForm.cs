/*
 * Shows a filtered list of processed fiscal documents and their events, in tabs for several event
 * types. Each tab has its own grids and its own BackgroundWorker. The filter panel holds a
 * company, business partner, date range, status and batch/document choosers. The business partner
 * and batch choosers both need a company first: just before each lookup they point their query at
 * that company's database, or narrow it to that company. The constructor sets up controls, filters
 * and the first selection, and only then creates the nine event services, each bound to the worker
 * it drives.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;

namespace InvoiceOne.UI.Events
{
    public partial class EventListForm : Form
    {
        #region fields

        /// <summary>
        /// Opens with no tab preselected, and _batchIdSelect stays at its default of 0.
        /// </summary>
        public EventListForm()
        {
            _tabSelect = TabSelectEventEnum.None;
            InicializeForm();
        }

        /// <summary>
        /// Opens on a given batch and tab. Both fields are assigned before InicializeForm, so
        /// everything it calls already sees them.
        /// </summary>
        public EventListForm(long batchId, TabSelectEventEnum tabSelect)
        {
            _tabSelect = tabSelect;
            _batchIdSelect = batchId;
            InicializeForm();
        }

        /// <summary>
        /// InitializeComponent has to run first, because every later step reads designer controls
        /// and the worker fields. The permission and company checks come before any query is built.
        /// Filters are formatted and cleared before SelectDocument works with them.
        /// </summary>
        private void InicializeForm()
        {
            InitializeComponent();
            Permission.HasPermission(PermissoesNfe.FollowUp, PermissionType.View, true);
            Program.CheckIfExistAnyCompany();
            FormatControls();
            ClearFilter();
            SelectDocument();
            // Each service is handed the BackgroundWorker made by InitializeComponent for its
            // operation. That is why these constructions follow it: before that call, the workers
            // are still null.
            _controleDeRetransmicaoDaCartaDeCorrecao =
                new ServicoDeRetransmicaoDaCartaDeCorrecao(sendCccWorker);
            _controleDeConsultaXmlCartaCorrecao =
                new ServicoDeConsultaDoXmlDaCartaDeCorrecaoSefaz(xmlSefazWorker);
            _controleRetransmissaoIcms =
                new ServicoDeRestransmissaoProrrogacaoIcms(tranSefazWorker);
            _controleCancelamentoProrroga =
                new SerivicoDeCancelamentoProrrogacao(cancelWorker);
            _controleConsultaProrroga =
                new ServicoDeConsultaProrrogacao(consultaWorker);
            _controleRetransmissaoAtorInteressado
                = new ServicoDeRetransmicaoDoAtorInteressadoNfe(SendAtorInteressadoWorker);
            _controleRetransmissaoFailureDelivery =
              new ServicoDeRetransmicaoDoInsucessoDeEntrega(SendFailureDeliveryWorker);
            _controleRetransmissaoProofDelivery =
              new ServicoDeRetransmicaoDoComprovanteDeEntrega(SendProofDeliveryWorker);
            _controleRetransmissaoEconf =
              new ServicoDeRetransmicaoDoEconf(SendEconfWorker);
        }

        private ServicoDeRetransmicaoDaCartaDeCorrecao _controleDeRetransmicaoDaCartaDeCorrecao;

        private ServicoDeConsultaDoXmlDaCartaDeCorrecaoSefaz _controleDeConsultaXmlCartaCorrecao;
        private ServicoDeRetransmicaoDoAtorInteressadoNfe _controleRetransmissaoAtorInteressado;
        private ServicoDeRetransmicaoDoInsucessoDeEntrega _controleRetransmissaoFailureDelivery;
        private ServicoDeRetransmicaoDoComprovanteDeEntrega _controleRetransmissaoProofDelivery;
        private ServicoDeRestransmissaoProrrogacaoIcms _controleRetransmissaoIcms;
        private SerivicoDeCancelamentoProrrogacao _controleCancelamentoProrroga;
        private ServicoDeConsultaProrrogacao _controleConsultaProrroga;
        private ServicoDeRetransmicaoDoEconf _controleRetransmissaoEconf;

        private IContainer components;
        private TabControl EventTabControl;
        private XtraTabPage LetterCorrectionTab;
        private XtraTabPage ExtensionIcmsEventTabPage;
        private LinkedButton linkedButton1;
        private EditText txtCardCode;
        private StaticText lblCardCode;
        private StaticText lblCompany;
        private EditText txtCompanyId;
        private Button cmdClearList;
        private Button cmdClearFilter;
        private Button cmdList;
        private StaticText lblDateEnd;
        private EditText txtDateEnd;
        private StaticText lblDate;
        private EditText txtDateStart;
        private EditTextButton txtCardName;
        private EditTextButton txtCompanyName;
        private Button button1;
        private Button EditCceBtn;
        private Button novoCceBtn;
        private ComboBox cboStatus;
        private StaticText lblStatus;
        private Button btnClose;
        private BackgroundWorker sendCccWorker;
        private BackgroundWorker xmlSefazWorker;
        private SpliContainer spliContainer1;
        private Button btnDacce;
        private Button retransmitButton;
        private Button viewXmlButton;
        private Button changeStatusButton;
        private DataGrid EventCCeGrid;
        private GridView EventCCeView;
        private DataGrid EventCCehistGrid;
        private GridView EventCCehistView;
        private SpliContainer spliContainer2;
        private Button NovoSuspIcmsBtn;
        private Button btnStatus;
        private Button EditSuspIcmsBtn;
        private SpliContainer spliContainer3;
        private DataGrid eventHistIcmsGrid;
        private GridView eventHistIcmsView;
        private GridView gridView2;
        private DataGrid itensGrid;
        private GridView itemHistView;
        private System.Windows.Forms.Panel painel2;
        private Button ViewXmlSuspIcmsBtn;
        private Button TransmitirSuspIcmsBtn;
        private Button ConsultarSuspIcmsBtn;
        private Button CancelarSuspIcmsBtn;
        private System.Windows.Forms.Panel panel2;
        private StaticText staticText4;
        private BackgroundWorker tranSefazWorker;
        private BackgroundWorker cancelWorker;
        private BackgroundWorker consultaWorker;
        private LinkedButton linkedButton2;
        private EditText TxtDocEntry;
        private StaticText DocumentText;
        private StaticText batchText;
        private EditTextButton txtBatch;
        private LinkedButton LinkedButtonProcess;
        private XtraTabPage actorInterestedIcmsEventTab;
        private Button NovoAtorBtn;
        private Button EditarAtorBtn;
        private SpliContainer spliContainer4;
        private Button TransmitirAtorBtn;
        private Button ViewXmlAtorBtn;
        private Button StatusAtorBtn;
        private DataGrid EventAtorGrid;
        private GridView EventAtorView;
        private DataGrid EventAtorHistGrid;
        private GridView EventAtorHistView;
        private BackgroundWorker SendAtorInteressadoWorker;
        private DataGrid eventIcmsGrid;
        private GridView eventIcmsView;
        private Button btnStatusIcms;
        private XtraTabPage DeliveryFailureEventTab;
        private Button NewFailureDeliveryBtn;
        private Button EditFailureDeliveryBtn;
        private Button StatusFailureDeliveryBtn;
        private SpliContainer spliContainer5;
        private Button TransmitirDeliveryFailrueBtn;
        private Button ViewXmlDeliveryFailrueBtn;
        private DataGrid EventDeliveryGrid;
        private GridView EventDeliveryView;
        private DataGrid EventDeliveryHistGrid;
        private GridView EventDeliveryHistView;
        private Button CancelDeliveryFailrueBtn;
        private BackgroundWorker SendFailureDeliveryWorker;
        private XtraTabPage ProofDeliveryEventTab;
        private Button NewProofDeliveryBtn;
        private Button EditProofDeliveryBtn;
        private Button StatusProofDeliveryBtn;
        private SpliContainer spliContainer6;
        private Button CancelProofDeliveryBtn;
        private Button SendProofDeliveryBtn;
        private Button ViewXmlProofDeliveryBtn;
        private DataGrid EventProofDeliveryProcessGrid;
        private GridView EventProofDeliveryProcessView;
        private DataGrid EventProofDeliveryHistGrid;
        private GridView EventProofDeliveryHistView;
        private BackgroundWorker SendProofDeliveryWorker;
        private XtraTabPage EconfTabPage;
        private SpliContainer spliContainer7;
        private Button CancelEconfBtn;
        private Button RetransmitirEconfBtn;
        private Button ViewXmlEconfBtn;
        private DataGrid EventEconfGrid;
        private GridView EventEconfView;
        private DataGrid EventEconfHistGrid;
        private GridView EventEconfHistView;
        private Button button5;
        private Button button6;
        private Button button7;
        private Button GeracaoLoteEconfBtn;
        private BackgroundWorker SendEconfWorker;

        /// <summary>
        /// These services are created per form instance when fields initialise, before any
        /// constructor body runs, so FormatControls and the choosers can use them.
        /// </summary>
        private readonly SettingService _settingService = new SettingService();
        private readonly EventProcessSearch _eventSearch = new EventProcessSearch();
        private readonly EventProcessService _procService = new EventProcessService();
        private readonly EventoProrrogacaoServico _prorrogacaoServico = new EventoProrrogacaoServico();

        private StatusDoProgressoForm _formularioStatusDoProgresso;
        private List<Nampula.DI.B1.Documents.Line> _itensDaProcess = new List<Nampula.DI.B1.Documents.Line>();
        private EventFilters _filter = new EventFilters();
        private ParametrosDoEvento _parametros;

        private readonly TabSelectEventEnum _tabSelect;
        /// <summary>
        /// Statuses offered by the batch chooser. FormatChooseBatch and FiltrarPorEntidade build
        /// one sub-query per status in this array.
        /// </summary>
        private ProcessStatusEnum[] _statusEnum = {ProcessStatusEnum.Authorized, ProcessStatusEnum.Denegaded};
        private long _batchIdSelect;
        /// <summary>
        /// Captions and grid field names for the two XML button columns in the event grids.
        /// </summary>
        private const string BtnRetCaption = "XML de Envio";
        private const string BtnEnvCaption = "XML de Retorno";

        private const string BtnEnvFieldName = "ImageXmlButtonColumn";
        private const string BtnRetFieldName = "ImageXmlRetButtonColumn";

        /// <summary>
        /// A fixed group of four numeric event codes, held together under one name.
        /// </summary>
        private readonly List<int> EventIcms = new List<int>()
        {
            111500, 111501, 111502, 111503
        };

        #endregion

        #region UI_Events

        /// <summary>
        /// Sets the date filter to the current calendar month. On 15 March, Day - 1 is 14, so the
        /// start becomes 1 March. The end adds one month to that (1 April) and steps back a day to
        /// 31 March. In a leap-year February the end lands on 29 February.
        /// </summary>
        private void FillDates()
        {
            txtDateStart.EditValue = DateTime.Now.Date.AddDays(-(DateTime.Now.Day - 1));
            txtDateEnd.EditValue = DateTime.Now.Date.AddDays(-(DateTime.Now.Day - 1)).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Formats the grids of every event tab, then the shared filter fields. All of this runs
        /// once, from InicializeForm.
        /// </summary>
        private void FormatControls()
        {
            FormatControlsLetterCorrection();
            FormatControlsExtensionIcms();
            FormatControlsAtorInteressado();
            FormatFieldsFormEvents();
            FormatControlsDeliveryFailure();
            FormatControlsEconf();
            FormatarControlesComprovanteEntrega();
        }

        private void FormatFieldsFormEvents()
        {
            FormatCompany();
            FormatBusinessPartner();
            FormatChooseBatch();
            FormatStatusValues();
        }

        /// <summary>
        /// Fills the status combo from the ProcessStatus table, mapped onto ProcessStatusEnum,
        /// through a new DBInvOne context.
        /// </summary>
        private void FormatStatusValues()
        {
            var dataContext = new DBInvOne();
            cboStatus.FillValues<ProcessStatus, ProcessStatusEnum>(dataContext);
        }

        /// <summary>
        /// Company chooser linking the id and name boxes, showing id, name and CNPJ. Its query is
        /// rewritten before each lookup by Choosecompany_BeforeTryGetRecord.
        /// </summary>
        private void FormatCompany()
        {
            var query = GetTableQuerForCompany();
            var chooseHelper = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query,
                SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas");
            chooseHelper.VisbleColumns.Add(SettingCompany.FieldsName.CompanyId);
            chooseHelper.VisbleColumns.Add(SettingCompany.FieldsName.CompanyName);
            chooseHelper.VisbleColumns.Add(Entidade.FieldsName.CNPJ);
            chooseHelper.BeforeTryGetRecord += Choosecompany_BeforeTryGetRecord;
        }

        /// <summary>
        /// Replaces the chooser's query with one built from the current query, the company database
        /// and the user name. A sender that is not a ChooseFromListHelper is ignored. Any exception
        /// cancels the lookup and shows the error instead of the list.
        /// </summary>
        private void Choosecompany_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var choose = sender as ChooseFromListHelper;
                if (choose == null) return;
                var query = choose.Query;
                choose.Query = SettingCompanyHelper.GetQueryChooseSettinCompany(query, Program.GetCompanyDb(), Program.GetUserName());
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Business partner chooser over code and name, with the two tax id columns visible. The
        /// before-lookup handler retargets it to the selected company's database.
        /// </summary>
        private void FormatBusinessPartner()
        {
            var query = GetQueryForBp();

            var chooseBp = new ChooseFromListHelper(txtCardCode, txtCardName, query,
                BusinessPartner.FieldsName.CardCode, BusinessPartner.FieldsName.CardName, "Parceiro de Negócios");
            chooseBp.BeforeTryGetRecord += Choose_BeforeTryGetRecord;
            chooseBp.VisbleColumns.Add(BusinessPartner.FieldsName.CardCode);
            chooseBp.VisbleColumns.Add(BusinessPartner.FieldsName.CardName);
            chooseBp.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId0);
            chooseBp.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId4);
        }

        /// <summary>
        /// Builds the partner list as BusinessPartner (T1) joined to its fiscal ID rows (T2). The
        /// field list mixes columns from both tables, and Distinct collapses repeated rows from the
        /// join.
        /// </summary>
        private TableQuery GetQueryForBp()
        {
            var busPar = new BusinessPartner(Program.GetCompanyDb());
            var busPartId = new BusinessPartnerFiscalID(Program.GetCompanyDb());

            var tableQueryBp = new TableQuery(busPar, false, "T1");
            var tableQueryFiscal = new TableQuery(busPartId, false, "T2");

            tableQueryBp.Fields.Add(busPar.Collumns[BusinessPartner.FieldsName.CardCode]);
            tableQueryBp.Fields.Add(busPar.Collumns[BusinessPartner.FieldsName.CardName]);
            tableQueryBp.Fields.Add(busPartId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            tableQueryBp.Fields.Add(busPartId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]);
            tableQueryBp.Distinct = true;

            var joinCardCode = new QueryParam(busPar.Collumns[BusinessPartner.FieldsName.CardCode])
            { Value1Column = new QueryParam(busPartId.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode]) };

            // The join takes only fiscal ID rows whose address type is atB and whose Address is
            // empty, besides the card code match.
            var onSAddTypeB = new QueryParam(busPartId.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType]) { Value1 = AdresTypeClass.ToString(eAdresType.atB) };
            var onStreet = new QueryParam(busPartId.Collumns[BusinessPartnerFiscalID.FieldsName.Address]) { Value1 = string.Empty };

            var where = new WhereCollection { joinCardCode, onSAddTypeB, onStreet };

            tableQueryBp.Joins.Add(new Join(tableQueryFiscal, where));
            return tableQueryBp;
        }

        /// <summary>
        /// A business partner lookup needs a chosen company. A zero id throws, and the catch shows
        /// the message and cancels. Otherwise the company's settings give the database name, and
        /// the query is pointed there. So each company sees the partners from its own database,
        /// while the query shape stays the same.
        /// </summary>
        private void Choose_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var choose = sender as ChooseFromListHelper;
                var companyId = txtCompanyId.EditValue.To<int>();

                if (companyId == 0) throw new Exception("Selecione uma empresa");
                var setting = _settingService.GetSettingByCompanyId(companyId);
                choose.Query.DbName = setting.CompanyDb;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds the batch chooser as one outer query (alias T_AL) over many inner queries. There
        /// is one inner query per company, document object type and status. For example, 2
        /// companies, 3 object types and the 2 statuses give 12 inner queries. The list is rebuilt
        /// for a single company before each lookup. The chooser fills TxtDocEntry with DocEntry and
        /// txtBatch with BatchId.
        /// </summary>
        private void FormatChooseBatch()
        {
            var queryJoin = new TableQuery();
            var objType = DBInvOne.GetAll<DocObjType>();
            var company = DBInvOne.GetAll<SettingCompany>();
            queryJoin.Alias = "T_AL";
            // Process and document columns both use the outer alias, because every inner query
            // exposes its columns under that single alias.
            queryJoin.Fields.AddRange(GetCollumnsChoose(queryJoin.Alias, queryJoin.Alias));

            foreach (var setting in company)
                foreach (var ojt in objType)
                    foreach (var status in _statusEnum)
                        queryJoin.InternalQuery.Add(GetDocQuery(setting, ojt, status));

            var chooseBatch = new ChooseFromListHelper(TxtDocEntry, txtBatch, queryJoin,
                Document.FieldsName.DocEntry, Process.FieldsName.BatchId, "Notas Fiscais Autorizadas");
            chooseBatch.BeforeTryGetRecord += ChooseBeforeGetRecord;
            chooseBatch.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        /// <summary>
        /// Narrows the batch query to the selected company before the list opens. A missing
        /// company, or any other failure, shows the error and cancels the lookup.
        /// </summary>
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
        /// Rebuilds the batch chooser's inner queries for the company in txtCompanyId only. With 3
        /// object types and 2 statuses, that gives 6 inner queries. A zero id throws before
        /// anything changes. If no setting matches the id, validCompany is null and GetDocQuery
        /// throws on it; the caller catches that and cancels.
        /// </summary>
        private void FiltrarPorEntidade(object sender)
        {
            var company = DBInvOne.GetAll<SettingCompany>();
            var objType = DBInvOne.GetAll<DocObjType>();
            var chooseBatch = sender as ChooseFromListHelper;
            var companyId = txtCompanyId.EditValue.To<int>();

            if (companyId == 0) throw new Exception("Selecione uma empresa");
            var validCompany = company.FirstOrDefault(c => c.CompanyId == companyId);

            // A new list replaces the old one, so sub-queries for other companies, or from an
            // earlier lookup, don't linger.
            chooseBatch.Query.InternalQuery = new List<TableQuery>();

            foreach (var ojt in objType)
                foreach (var status in _statusEnum)
                    chooseBatch.Query.InternalQuery.Add(GetDocQuery(validCompany, ojt, status));
        }

        /// <summary>
        /// Query for one company, document type and status. Process rows (T0) are inner-joined to
        /// that type's document table (T1) in the company's database, matching on DocEntry, and on
        /// document ObjType against process DocType. Processes are then filtered by status and by
        /// company id.
        /// </summary>
        private TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, ProcessStatusEnum pStatus,
            int companyId = 0)
        {
            var document = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            var process = DBInvOne.CreateObject<Process>();

            // Process columns are read from T0 and document columns from T1. The list comes from
            // GetCollumnsChoose, the same method the outer query uses, so both expose the same
            // columns in the same order.
            var tableQuery = new TableQuery(process, false, "T0") { Fields = GetCollumnsChoose("T0", "T1") };

            var joins = tableQuery.Joins;
            var tableDoc = new TableQuery(document, false, "T1");
            var where = new WhereCollection
            {
                new QueryParam(document.Collumns[Document.FieldsName.DocEntry])
                    {Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocEntry])},
                new QueryParam(document.Collumns[Document.FieldsName.ObjType])
                    {Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocType])}
            };

            joins.Add(new Join(tableDoc, where));
            // Inner relationship: a process with no matching document in that database drops out
            // of the list.
            tableQuery.Joins.Last().RelationShip = eJoinRelationShip.Inner;
            // ProcessStatusEnum.None means no status filter. The callers here always pass
            // Authorized or Denegaded, though.
            if (pStatus != ProcessStatusEnum.None)
            {
                tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId],
                    pStatus.To<int>()));
            }

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId],
                pCompany.CompanyId));
            return tableQuery;
        }

        /// <summary>
        /// Builds the shared column list for the batch chooser. Batch, status, company, document
        /// type, NF-e key and creation date come from the process alias. Document entry, serial,
        /// date, card code and card name come from the document alias. Passing the same alias
        /// twice, as the outer query does, puts every column under one table name.
        /// </summary>
        private TableAdapterFieldCollection GetCollumnsChoose(string pAliasProces,
            string pAliasDocument)
        {
            var tableQuerProcess = new TableQuery(new Process(), true, pAliasProces);
            var tableQuerDocument = new TableQuery(new Document(), true, pAliasDocument);

            var tableAdapter = new TableAdapterFieldCollection
            {
                tableQuerProcess.Fields[Process.FieldsName.BatchId],
                tableQuerProcess.Fields[Process.FieldsName.StatusId],
                tableQuerProcess.Fields[Process.FieldsName.CompanyId],
                tableQuerProcess.Fields[Process.FieldsName.DocType],
                tableQuerProcess.Fields[Process.FieldsName.KeyNfe],
                tableQuerProcess.Fields[Process.FieldsName.CreateDate],
                tableQuerDocument.Fields[Process.FieldsName.DocEntry],
                tableQuerDocument.Fields[Document.FieldsName.Serial],
                tableQuerDocument.Fields[Document.FieldsName.DocDate],
                tableQuerDocument.Fields[Document.FieldsName.CardCode],
                tableQuerDocument.Fields[Document.FieldsName.CardName]
            };

            return tableAdapter;
        }

        #endregion
    }
}
