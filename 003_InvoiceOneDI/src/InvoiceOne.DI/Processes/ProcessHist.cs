/*
 * Maps one row of the ProcessHist table onto typed properties. Each column is a TableAdapterField
 * held in a private field, and each column property reads or writes that field's Value. Enum-typed
 * views cast the stored Int32 in both directions. The FieldsName strings name the fields at
 * construction and are also the keys GetNextNumSeq uses against Collumns when it builds a query.
 * Several auto-properties hold extra in-memory data with no TableAdapterField behind them.
 * GetNextNumSeq reads the existing rows of a batch and event type to choose the next sequence
 * number.
 */
using Nampula.DI;
using System;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Settings;
using System.Data;
using TaxOne.Tipos;
using System.Linq;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Derives from TableAdapter and gives it the table name through the parameterless constructor;
    /// the properties and the query below all build on the TableAdapterField members.
    /// </summary>
    public class ProcessHist : TableAdapter
    {
        #region Definition do ProcessHist
        /// <summary>
        /// Holds the table name passed to the base constructor, so every instance, copies included,
        /// is bound to the same name.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "ProcessHist";
        }
        #endregion

        #region FieldsName do ProcessHist
        /// <summary>
        /// These strings are the first argument of each TableAdapterField and the keys
        /// GetNextNumSeq passes to Collumns. Changing a value changes both the name a field is
        /// built with and the key used to find it.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String BatchId = "BatchId";
            public static readonly String EnviromentId = "EnviromentId";
            public static readonly String StatusId = "StatusId";
            public static readonly String DateAdd = "DateAdd";
            public static readonly String DateReturn = "DateReturn";
            public static readonly String ReturnId = "ReturnId";
            public static readonly String Hist = "Hist";
            public static readonly String UserName = "UserName";
            public static readonly String Machine = "Machine";
            public static readonly String State = "State";
            public static readonly String KeyNfe = "KeyNfe";
            public static readonly String EventType = "EventType";
            public static readonly String NumSeq = "NumSeq";
            public static readonly String ProtocolNumber = "ProtocolNumber";
            public static readonly String IsExtemporaneous = "IsExtemporaneous";
            public static readonly String ProvedorSefazId = "ProvedorSefazId";
            public static readonly String XmlDeEnvio = "XmlDeEnvio";
            public static readonly String XmlDeRetorno = "XmlDeRetorno";
            public static readonly String EmailStatusId = "EmailStatusId";
            public static readonly String cMDFe = "cMDFe";
            public static readonly String cDV = "cDV";
            public static readonly String tpEmis = "tpEmis";
            public static readonly String StatusWebClientId = "StatusWebClientId";
            public static readonly String EmailsEnviados = "EmailsEnviados";
            public static readonly String XmlProcEvento = "XmlProcEvento";
            public static readonly String StatusImpressao = "StatusImpressao";
        }
        #endregion

        #region FieldsDescription do ProcessHist
        /// <summary>
        /// Private labels used only as the second constructor argument of each TableAdapterField
        /// below.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String Id = "Código";
            public static readonly String BatchId = "N° do Lote";
            public static readonly String EnviromentId = "Ambiente";
            public static readonly String StatusId = "Status";
            public static readonly String DateAdd = "Data de Adição";
            public static readonly String DateReturn = "Data de Retorno";
            public static readonly String ReturnId = "Código do Retorno";
            public static readonly String Hist = "Histórico";
            public static readonly String UserName = "Usuário";
            public static readonly String Machine = "Máquina";
            public static readonly String State = "Estado";
            public static readonly String KeyNfe = "Chave da Nfe";
            public static readonly String EventType = "Tipo de Evento";
            public static readonly String NumSeq = "Numero Sequencial";
            public static readonly String ProtocolNumber = "N° Protocolo";
            public static readonly String IsExtemporaneous = "Extemporâneo";
            public static readonly String ProvedorSefazId = "Provedor SEFAZ";
            public static readonly String XmlDeEnvio = "XML de Envio";
            public static readonly String XmlDeRetorno = "XML de Retorno";
            public static readonly String EmailStatusId = "Status do E-mail";
            public static readonly String cMDFe = "cMDFe";
            public static readonly String cDV = "cDV";
            public static readonly String tpEmis = "tpEmis";
            public static readonly String StatusWebClientId = "Situação WebClient";
            public static readonly String EmailsEnviados = "EmailsEnviados";
            public static readonly String XmlProcEvento = "XmlProcEvento";
            public static readonly String StatusImpressao = "Status da impressão";
        }
        #endregion

        #region MemberFields do ProcessHist
        /// <summary>
        /// Id is the only field built with the longer overload that takes extra size and flag
        /// arguments. The other fields pass either a DbType or a single integer, and the integer
        /// form is the one paired with GetString in the properties.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(ProcessHist.FieldsName.Id, ProcessHist.FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_BatchId = new TableAdapterField(ProcessHist.FieldsName.BatchId, ProcessHist.FieldsDescription.BatchId, DbType.Int64);
        private TableAdapterField m_EnviromentId = new TableAdapterField(ProcessHist.FieldsName.EnviromentId, ProcessHist.FieldsDescription.EnviromentId, DbType.Int32);
        private TableAdapterField m_StatusId = new TableAdapterField(ProcessHist.FieldsName.StatusId, ProcessHist.FieldsDescription.StatusId, DbType.Int32);
        private TableAdapterField m_DateReturn = new TableAdapterField(ProcessHist.FieldsName.DateReturn, ProcessHist.FieldsDescription.DateReturn, DbType.DateTime);
        private TableAdapterField m_ReturnId = new TableAdapterField(ProcessHist.FieldsName.ReturnId, ProcessHist.FieldsDescription.ReturnId, DbType.Int32);
        /// <summary>
        /// Text fields use the integer overload; the integers here range from 5 for cDV up to 4000
        /// for Hist.
        /// </summary>
        private TableAdapterField m_Hist = new TableAdapterField(ProcessHist.FieldsName.Hist, ProcessHist.FieldsDescription.Hist, 4000);
        private TableAdapterField m_DateAdd = new TableAdapterField(ProcessHist.FieldsName.DateAdd, ProcessHist.FieldsDescription.DateAdd, DbType.DateTime);
        private TableAdapterField m_UserName = new TableAdapterField(ProcessHist.FieldsName.UserName, ProcessHist.FieldsDescription.UserName, 200);
        private TableAdapterField m_Machine = new TableAdapterField(ProcessHist.FieldsName.Machine, ProcessHist.FieldsDescription.Machine, 200);
        private TableAdapterField m_State = new TableAdapterField(ProcessHist.FieldsName.State, ProcessHist.FieldsDescription.State, 10);
        private TableAdapterField m_KeyNfe = new TableAdapterField(ProcessHist.FieldsName.KeyNfe, ProcessHist.FieldsDescription.KeyNfe, 200);
        private TableAdapterField m_EventType = new TableAdapterField(ProcessHist.FieldsName.EventType, ProcessHist.FieldsDescription.EventType, DbType.Int32);
        private TableAdapterField m_NumSeq = new TableAdapterField(ProcessHist.FieldsName.NumSeq, ProcessHist.FieldsDescription.NumSeq, DbType.Int32);
        private TableAdapterField m_ProtocolNumber = new TableAdapterField(ProcessHist.FieldsName.ProtocolNumber, ProcessHist.FieldsDescription.ProtocolNumber, 200);
        private TableAdapterField m_IsExtemporaneous = new TableAdapterField(ProcessHist.FieldsName.IsExtemporaneous, ProcessHist.FieldsDescription.IsExtemporaneous, DbType.Boolean);
        private TableAdapterField m_ProvedorSefazId = new TableAdapterField(ProcessHist.FieldsName.ProvedorSefazId, ProcessHist.FieldsDescription.ProvedorSefazId, DbType.Int32);
        /// <summary>
        /// The three Binary fields are read through Value directly rather than a typed getter; see
        /// the XmlDeEnvio property for what that means for null.
        /// </summary>
        private TableAdapterField m_XmlDeEnvio = new TableAdapterField(ProcessHist.FieldsName.XmlDeEnvio, ProcessHist.FieldsDescription.XmlDeEnvio, DbType.Binary);
        private TableAdapterField m_XmlDeRetorno = new TableAdapterField(ProcessHist.FieldsName.XmlDeRetorno, ProcessHist.FieldsDescription.XmlDeRetorno, DbType.Binary);
        private TableAdapterField m_EmailStatusId = new TableAdapterField(ProcessHist.FieldsName.EmailStatusId, ProcessHist.FieldsDescription.EmailStatusId, DbType.Int32);
        private TableAdapterField m_cMDFe = new TableAdapterField(ProcessHist.FieldsName.cMDFe, ProcessHist.FieldsDescription.cMDFe, 30);
        private TableAdapterField m_cDV = new TableAdapterField(ProcessHist.FieldsName.cDV, ProcessHist.FieldsDescription.cDV, 5);
        private TableAdapterField m_tpEmis = new TableAdapterField(ProcessHist.FieldsName.tpEmis, ProcessHist.FieldsDescription.tpEmis, DbType.Int32);
        private TableAdapterField m_StatusWebClientId = new TableAdapterField(ProcessHist.FieldsName.StatusWebClientId, ProcessHist.FieldsDescription.StatusWebClientId, DbType.Int32);
        private TableAdapterField m_EmailsEnviados = new TableAdapterField(ProcessHist.FieldsName.EmailsEnviados, ProcessHist.FieldsDescription.EmailsEnviados, 2000);
        private TableAdapterField m_XmlProcEvento = new TableAdapterField(ProcessHist.FieldsName.XmlProcEvento, ProcessHist.FieldsDescription.XmlProcEvento, DbType.Binary);
        private TableAdapterField m_StatusImpressao = new TableAdapterField(ProcessHist.FieldsName.StatusImpressao, ProcessHist.FieldsDescription.StatusImpressao, DbType.Int32);
        #endregion

        #region Constructors do ProcessHist
        public ProcessHist() : base(Definition.TableName, false)
        { }

        /// <summary>
        /// Copy constructor: chaining to this() first gives the new object the same base setup as
        /// any other instance, then CopyBy fills it from pProcessHist.
        /// </summary>
        public ProcessHist(ProcessHist pProcessHist) : this()
        {
            CopyBy(pProcessHist);
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Each column property is a thin pass-through. The getter converts the field's Value with
        /// the matching typed getter, and the setter stores the value as given, so nothing is
        /// validated or range-checked here.
        /// </summary>
        public Int32 Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }
        public Int64 BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }
        public Int32 EnviromentId
        {
            get { return m_EnviromentId.GetInt32(); }
            set { m_EnviromentId.Value = value; }
        }
        public Int32 StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }
        /// <summary>
        /// Enum view over StatusId. Reading casts the stored Int32 without checking that it names a
        /// defined ProcessStatusEnum member, so a stored 3 reads back as (ProcessStatusEnum)3 even
        /// if no member has that value. Writing converts with To&lt;Int32&gt;() and goes through
        /// StatusId, so the two properties always agree.
        /// </summary>
        public ProcessStatusEnum StatusIdEnum
        {
            get { return (ProcessStatusEnum)StatusId; }
            set { StatusId = value.To<Int32>(); }
        }
        public DateTime DateReturn
        {
            get { return m_DateReturn.GetDateTime(); }
            set { m_DateReturn.Value = value; }
        }
        public Int32 ReturnId
        {
            get { return m_ReturnId.GetInt32(); }
            set { m_ReturnId.Value = value; }
        }

        public String Hist
        {
            get { return m_Hist.GetString(); }
            set { m_Hist.Value = value; }
        }
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }
        public String UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }
        public String Machine
        {
            get { return m_Machine.GetString(); }
            set { m_Machine.Value = value; }
        }
        public String State
        {
            get { return m_State.GetString(); }
            set { m_State.Value = value; }
        }
        public String KeyNfe
        {
            get { return m_KeyNfe.GetString(); }
            set { m_KeyNfe.Value = value; }
        }
        public String ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }
        /// <summary>
        /// Auto-property with no TableAdapterField behind it, so it lives only on this object and
        /// is not one of the columns declared above.
        /// </summary>
        public String FileName { get; set; }

        public Int32 EventType
        {
            get { return m_EventType.GetInt32(); }
            set { m_EventType.Value = value; }
        }
        /// <summary>
        /// Same cast-and-convert pattern as StatusIdEnum. GetNextNumSeq converts its EventTypeEnum
        /// argument with the same To&lt;Int32&gt;() call, so the value it filters on matches what
        /// this setter stores.
        /// </summary>
        public EventTypeEnum EventTypeEnum
        {
            get { return (EventTypeEnum)EventType; }
            set { EventType = value.To<Int32>(); }
        }
        /// <summary>
        /// Counter read by GetNextNumSeq, which takes the highest NumSeq among rows of one batch
        /// and event type.
        /// </summary>
        public int NumSeq
        {
            get { return m_NumSeq.GetInt32(); }
            set { m_NumSeq.Value = value; }
        }
        public Boolean IsExtemporaneous
        {
            get { return m_IsExtemporaneous.GetBool(); }
            set { m_IsExtemporaneous.Value = value; }
        }
        public Int32 ProvedorSefazId
        {
            get { return m_ProvedorSefazId.GetInt32(); }
            set { m_ProvedorSefazId.Value = value; }
        }
        /// <summary>
        /// Same pattern: reading casts ProvedorSefazId, and writing converts the member and stores
        /// it through ProvedorSefazId.
        /// </summary>
        public ProvedorSefazEnum ProvedorSefazEnum
        {
            get { return (ProvedorSefazEnum)ProvedorSefazId; }
            set { ProvedorSefazId = value.To<Int32>(); }
        }
        /// <summary>
        /// Never returns null. When Value is null or not a byte array, a new empty array is
        /// returned, so callers can read Length without a null check. Writes into that returned
        /// empty array are not kept. Setting null stores null, yet reading it back yields an empty
        /// array. XmlDeRetorno and XmlProcEvento behave the same way.
        /// </summary>
        public Byte[] XmlDeEnvio
        {
            get { return m_XmlDeEnvio.Value as Byte[] ?? new Byte[0]; }
            set { m_XmlDeEnvio.Value = value; }
        }
        public Byte[] XmlDeRetorno
        {
            get { return m_XmlDeRetorno.Value as Byte[] ?? new Byte[0]; }
            set { m_XmlDeRetorno.Value = value; }
        }
        public Byte[] XmlProcEvento
        {
            get { return m_XmlProcEvento.Value as Byte[] ?? new Byte[0]; }
            set { m_XmlProcEvento.Value = value; }
        }
        public Int32 EmailStatusId
        {
            get { return m_EmailStatusId.GetInt32(); }
            set { m_EmailStatusId.Value = value; }
        }
        /// <summary>
        /// Enum view over EmailStatusId with the same unchecked cast on read and To&lt;Int32&gt;()
        /// on write.
        /// </summary>
        public EnvioDeEmailStatusEnum EmailStatusIdEnum
        {
            get { return (EnvioDeEmailStatusEnum)EmailStatusId; }
            set { EmailStatusId = value.To<Int32>(); }
        }
        public String cMDFe
        {
            get { return m_cMDFe.GetString(); }
            set { m_cMDFe.Value = value; }
        }
        public String cDV
        {
            get { return m_cDV.GetString(); }
            set { m_cDV.Value = value; }
        }
        public Int32 tpEmis
        {
            get { return m_tpEmis.GetInt32(); }
            set { m_tpEmis.Value = value; }
        }
        public Int32 StatusWebClientId
        {
            get { return m_StatusWebClientId.GetInt32(); }
            set { m_StatusWebClientId.Value = value; }
        }
        /// <summary>
        /// StatusWebClientIdEnum here and StatusImpressaoEnum below follow the same pattern, each
        /// writing through its Int32 property so the column value and the enum view stay in step.
        /// </summary>
        public StatusWebClientEnum StatusWebClientIdEnum
        {
            get { return (StatusWebClientEnum)StatusWebClientId; }
            set { StatusWebClientId = value.To<Int32>(); }
        }
        public String EmailsEnviados
        {
            get { return m_EmailsEnviados.GetString(); }
            set { m_EmailsEnviados.Value = value; }
        }
        public Int32 StatusImpressao
        {
            get { return m_StatusImpressao.GetInt32(); }
            set { m_StatusImpressao.Value = value; }
        }
        public StatusImpressaoEnum StatusImpressaoEnum
        {
            get { return (StatusImpressaoEnum)StatusImpressao; }
            set { StatusImpressao = value.To<Int32>(); }
        }
        /// <summary>
        /// These six auto-properties, like FileName, have no TableAdapterField, so they hold values
        /// only in memory for the lifetime of this object.
        /// </summary>
        public Boolean Autorizacao { get; set; }
        public Byte[] XmlAutorizado { get; set; }
        public DateTime DataDeAutorizacao { get; set; }
        public StatusEpecEnum SituacaoEpec { get; set; }
        public String xJust { get; set; }
        public DateTime dhCont { get; set; }
        #endregion

        /// <summary>
        /// Retorna o próximo número sequencial para eventos, calculado a partir dos sequenciais já utilizados no lote, maximizado + 1.
        /// </summary>
        /// <param name="pProcessBatchId">Id do lote</param>
        /// <param name="eventType">Tipo do evento a ser enviado</param>
        /// <returns>retorna o próximo número sequencial para o lote</returns>
        public int GetNextNumSeq(Int64 pProcessBatchId, EventTypeEnum eventType)
        {
            // Builds a fresh ProcessHist through DBInvOne.CreateObject instead of querying through
            // this instance. The result therefore does not depend on this object's column values;
            // the fresh object supplies the table and columns for the query.
            ProcessHist processEvent = DBInvOne.CreateObject<ProcessHist>();
            TableQuery query = new TableQuery(processEvent, false);
            // Filters on the batch Id and on the event type, converted to Int32 the same way the
            // EventTypeEnum setter stores it.
            query.Where.Add(new QueryParam(processEvent.Collumns[FieldsName.BatchId], pProcessBatchId));
            query.Where.Add(new QueryParam(processEvent.Collumns[FieldsName.EventType], eventType.To<Int32>()));
            var processEventos = processEvent.FillCollection<ProcessHist>(query, null);

            // Gaps are not refilled: rows with NumSeq 1, 2 and 4 give 4 + 1 = 5. With no rows the
            // result is 0 + 1 = 1, so the first event of a type in a batch gets 1. Rows of other
            // event types in the same batch do not count.
            return (processEventos.IsEmpty() ? 0 : processEventos.Max(c => c.NumSeq)) + 1;
        }

        /// <summary>
        /// Separate auto-property, not the StatusIdEnum view, so setting it leaves StatusId and its
        /// column unchanged.
        /// </summary>
        public ProcessStatusEnum StatusEventoIdEnum { get; set; }
    }
}
