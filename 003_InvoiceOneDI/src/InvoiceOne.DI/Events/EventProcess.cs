/*
 * Maps one row of the EventProcessNfe table. Each public column property reads or writes a
 * TableAdapterField declared at the bottom, and that field takes its column name and label from
 * the FieldsName and FieldsDescription structs. New records start with the server date and the
 * Process status. GetNextNumSeq and the by-status queries each build a fresh adapter, filter it
 * and fill a list, so the calling instance's own values play no part in them. SetBatchId builds
 * BatchId from ProcessBatchId and NumSeqEvent, and the Set* status methods write the record at
 * once through Update.
 */
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class EventProcessNfe : TableAdapter
    {
        #region Campos
        /// <summary>
        /// Holds the table name passed to the base constructor.
        /// </summary>
        public struct Definition
        {
            #region Tabelas

            public static readonly string TableName = "EventProcessNfe";

            #endregion
        }
        /// <summary>
        /// Database column names. The m_ fields and the query filters address columns through
        /// these, as in Collumns[FieldsName.StatusId].
        /// </summary>
        public struct FieldsName
        {
            #region Campos

            public static readonly string Id = "Id";
            public static readonly string BatchId = "BatchId";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string DateHourEvent = "DateHourEvent";
            public static readonly string EventTypeId = "EventTypeId";
            public static readonly string NumSeqEvent = "NumSeqEvent";
            public static readonly string ProcessBatchId = "ProcessBatchId";
            public static readonly string StatusId = "StatusId";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string Serial = "Serial";
            public static readonly string ObjType = "ObjType";
            public static readonly string TEnvCCorrecao = "TEnvCCorrecao";
            public static readonly string TRetCCorrecao = "TRetCCorrecao";
            public static readonly string EhEnvioCancel = "EhEnvioCancel";
            public static readonly string NumConsultas = "NumConsultas";
            public static readonly string IdDoEvento = "IdDoEvento";
            public static readonly string EmailStatusId = "EmailStatusId";
            public static readonly string StatusWebClientId = "StatusWebClientId";
            public static readonly string GerarArquivos = "GerarArquivos";

            #endregion
        }
        /// <summary>
        /// Display labels paired with each column name in the TableAdapterField constructors below.
        /// The ObjType label belongs to the field that the DocType property reads.
        /// </summary>
        public struct FieldsDescription
        {
            #region Campos

            public static readonly string Id = "Id";
            public static readonly string BatchId = "N° do Lote";
            public static readonly string CompanyId = "Empresa";
            public static readonly string DateHourEvent = "Data e Hora do Evento";
            public static readonly string EventTypeId = "Tipo de Evento";
            public static readonly string NumSeqEvent = "N° Sequencial";
            public static readonly string ProcessBatchId = "Lote da Nota Fiscal";
            public static readonly string StatusId = "Status";
            public static readonly string DocEntry = "N° Do Documento";
            public static readonly string Serial = "Serial";
            public static readonly string ObjType = "ObjType";
            public static readonly string TEnvCCorrecao = "TEnvCCorrecao";
            public static readonly string TRetCCorrecao = "TRetCCorrecao";
            public static readonly string EhEnvioCancel = "Cancelamento";
            public static readonly string NumConsultas = "Número de Consultas";
            public static readonly string IdDoEvento = "Id Do Evento";
            public static readonly string EmailStatusId = "Status do E-mail";
            public static readonly string StatusWebClientId = "Situação WebClient";
            public static readonly string GerarArquivos = "Gerar Arquivos";

            #endregion
        }

        /// <summary>
        /// Has no TableAdapterField behind it, unlike the column-backed properties below.
        /// </summary>
        public Process Process { get; set; }

        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }
        public long BatchId { get { return m_BatchId.GetInt64(); } set { m_BatchId.Value = value; } }
        public int CompanyId { get { return m_CompanyId.GetInt32(); } set { m_CompanyId.Value = value; } }
        public DateTime DateHourEvent { get { return m_DateHourEvent.GetDateTime(); } set { m_DateHourEvent.Value = value; } }
        public long ProcessBatchId { get { return m_ProcessBatchId.GetInt64(); } set { m_ProcessBatchId.Value = value; } }
        public int StatusId { get { return m_StatusId.GetInt32(); } set { m_StatusId.Value = value; } }
        public int EventTypeId { get { return m_EventTypeId.GetInt32(); } set { m_EventTypeId.Value = value; } }
        /// <summary>
        /// The cast does not check the stored int, so a value that has no enum member comes back as
        /// an unnamed enum value. The same holds for StatusEnum, EmailStatusIdEnum and
        /// StatusWebClientIdEnum. The setters store the enum's int value.
        /// </summary>
        public EventTypeEnum EventTypeEnum { get => (EventTypeEnum)EventTypeId; set => EventTypeId = value.To<int>(); }
        public ProcessStatusEnum StatusEnum { get => (ProcessStatusEnum)StatusId; set => StatusId = value.To<int>(); }

        public int EmailStatusId { get { return m_EmailStatusId.GetInt32(); } set { m_EmailStatusId.Value = value; } }
        public EnvioDeEmailStatusEnum EmailStatusIdEnum { get => (EnvioDeEmailStatusEnum)EmailStatusId; set => EmailStatusId = value.To<int>(); }

        public int StatusWebClientId { get { return m_StatusWebClientId.GetInt32(); } set { m_StatusWebClientId.Value = value; } }
        public StatusWebClientEnum StatusWebClientIdEnum { get => (StatusWebClientEnum)StatusWebClientId; set => StatusWebClientId = value.To<int>(); }

        public bool GerarArquivos { get { return m_GerarArquivos.GetBool(); } set { m_GerarArquivos.Value = value; } }

        #endregion

        /// <summary>
        /// Every new instance, including one made by the copy constructor, first gets the database
        /// server's current date and the Process status.
        /// </summary>
        public EventProcessNfe() : base(Definition.TableName, false)
        {
            DateHourEvent = DataBaseAdapter.GetServerDate();
            StatusEnum = ProcessStatusEnum.Process;
        }

        /// <summary>
        /// Runs the defaults of the parameterless constructor first, then calls CopyBy with the
        /// given record.
        /// </summary>
        public EventProcessNfe(EventProcessNfe pLetterCorrection) : this()
        {
            CopyBy(pLetterCorrection);
        }

        /// <summary>
        /// Reads every row that has the given ProcessBatchId and EventTypeId and returns the
        /// highest NumSeqEvent plus one, or 1 when there is none. For example, stored sequences 1
        /// and 2 give 3. The count is kept separately for each event type within a process batch.
        /// </summary>
        public int GetNextNumSeq(long pProcessBatchId, int eventTypeId)
        {
            EventProcessNfe tableAdapter = DBInvOne.CreateObject<EventProcessNfe>();
            TableQuery query = new TableQuery(tableAdapter, false);
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.ProcessBatchId], pProcessBatchId));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.EventTypeId], eventTypeId));

            List<EventProcessNfe> conjunto = tableAdapter.FillCollection<EventProcessNfe>(query);
            return (conjunto.IsEmpty() ? 0 : conjunto.Max(c => c.NumSeqEvent)) + 1;
        }

        /// <summary>
        /// Joins the two numbers as decimal text, process batch first, then converts the text back
        /// to long. For example, ProcessBachId 12345 with sequence 2 gives 123452, and with
        /// sequence 10 gives 1234510.
        /// </summary>
        public long GetBatchId(int pSequencial, long pProcessBachId)
        {
            return string.Format("{0}{1}", pProcessBachId, pSequencial).To<long>();
        }

        /// <summary>
        /// Retorna todos os eventos associados aos status desejados
        /// </summary>
        /// <param name="pStatus"></param>
        /// <returns></returns>
        public List<EventProcessNfe> ObterEventosPorStatus(int typeEvent, params ProcessStatusEnum[] pStatus)
        {
            // Matches rows whose StatusId is any of the given statuses (eCondition.In) and whose
            // EventTypeId equals typeEvent.
            var tableAdapter = DBInvOne.CreateObject<EventProcessNfe>();
            var query = new TableQuery(tableAdapter, false);
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.StatusId], eCondition.In, pStatus));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.EventTypeId], typeEvent));
            SqlDialectFactory.Generator.GetSelectStatment(query);

            var eventos = tableAdapter.FillCollection<EventProcessNfe>(query);
            // ToList returns a new list holding the filled events.
            return eventos.ToList();
        }


        public List<EventProcessNfe> GetByStatus(params ProcessStatusEnum[] pStatus)
        {
            // Filters by status only, so events of every type come back.
            var tableAdapter = DBInvOne.CreateObject<EventProcessNfe>();
            var query = new TableQuery(tableAdapter, false);
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.StatusId], eCondition.In, pStatus));
            return tableAdapter.FillCollection<EventProcessNfe>(query);
        }

        /// <summary>
        /// Retorna todos os eventos associados aos status desejados
        /// </summary>
        /// <param name="typeEvent"></param>
        /// <param name="pStatus"></param>
        /// <returns></returns>
        public List<EventProcessNfe> ObterEventosReformaTributariaPorStatus(int typeEvent, params ProcessStatusEnum[] pStatus)
        {
            // Uses the same filter as ObterEventosPorStatus: any of the statuses, plus an exact
            // event type.
            var tableAdapter = DBInvOne.CreateObject<EventProcessNfe>();
            var query = new TableQuery(tableAdapter, false);
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.StatusId], eCondition.In, pStatus));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[FieldsName.EventTypeId], typeEvent));
            return tableAdapter.FillCollection<EventProcessNfe>(query);
        }

        /// <summary>
        /// Changes the status in memory only. Unlike the Set* methods below, it does not call
        /// Update, so the caller must save the record.
        /// </summary>
        public void UptadeStatusEvento(int status)
        {
            StatusEnum = (ProcessStatusEnum)status;
        }
        /// <summary>
        /// Each of these three setters saves the record straight after changing its status.
        /// </summary>
        public void SetWaitForReturn()
        {
            StatusEnum = ProcessStatusEnum.AwaintingReturn;
            Update();
        }

        public void SetAwaitingRetransmission()
        {
            StatusEnum = ProcessStatusEnum.AwaitingRetransmission;
            Update();
        }

        internal void SetInternalError()
        {
            StatusEnum = ProcessStatusEnum.ErrorInternal;
            Update();
        }

        /// <summary>
        /// Returns the Hist text of the newest EventProcessHistNfe row (latest DateAdd) whose
        /// BatchId matches this event's BatchId. When no row matches, it returns a fixed "no
        /// history" message.
        /// </summary>
        public string ObterUltimoHistoricoDoProcesso()
        {

            var ultimoHistoricoProcesso = DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, BatchId)).OrderBy(c => c.DateAdd).LastOrDefault();
            if (ultimoHistoricoProcesso == null)
            {
                ultimoHistoricoProcesso = new EventProcessHistNfe();
                ultimoHistoricoProcesso.Hist = "Não existe histórico";
                ultimoHistoricoProcesso.ProtocolNumber = string.Empty;

            }
            return ultimoHistoricoProcesso.Hist;
        }

        /// <summary>
        /// NumSeqEvent and ProcessBatchId must already hold their values when this runs. See
        /// GetBatchId for how the two are combined.
        /// </summary>
        public void SetBatchId()
        {
            BatchId = GetBatchId(NumSeqEvent, ProcessBatchId);
        }

        public int DocEntry { get { return m_DocEntry.GetInt32(); } set { m_DocEntry.Value = value; } }
        public int Serial { get { return m_Serial.GetInt32(); } set { m_Serial.Value = value; } }
        /// <summary>
        /// Reads and writes the ObjType column.
        /// </summary>
        public int DocType { get { return m_ObjType.GetInt32(); } set { m_ObjType.Value = value; } }


        public int TEnvCCorrecao { get { return m_TEnvCCorrecao.GetInt32(); } set { m_TEnvCCorrecao.Value = value; } }
        public int TRetCCorrecao { get { return m_TRetCCorrecao.GetInt32(); } set { m_TRetCCorrecao.Value = value; } }

        public int NumSeqEvent { get { return m_NumSeqEvent.GetInt32(); } set { m_NumSeqEvent.Value = value; } }
        public bool EhEnvioCancel { get { return m_EhEnvioCancel.GetBool(); } set { m_EhEnvioCancel.Value = value; } }

        public int NumConsultas { get { return m_NumConsultas.GetInt32(); } set { m_NumConsultas.Value = value; } }
        public string IdDoEvento { get { return m_IdDoEvento.GetString(); } set { m_IdDoEvento.Value = value; } }

        #region Campos 


        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private readonly TableAdapterField m_DateHourEvent = new TableAdapterField(FieldsName.DateHourEvent, FieldsDescription.DateHourEvent, DbType.DateTime);
        private readonly TableAdapterField m_EventTypeId = new TableAdapterField(FieldsName.EventTypeId, FieldsDescription.EventTypeId, DbType.Int32);
        private readonly TableAdapterField m_NumSeqEvent = new TableAdapterField(FieldsName.NumSeqEvent, FieldsDescription.NumSeqEvent, DbType.Int32);
        private readonly TableAdapterField m_ProcessBatchId = new TableAdapterField(FieldsName.ProcessBatchId, FieldsDescription.ProcessBatchId, DbType.Int64);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32);
        private readonly TableAdapterField m_Serial = new TableAdapterField(FieldsName.Serial, FieldsDescription.Serial, DbType.Int32);
        private readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, DbType.Int32);
        private readonly TableAdapterField m_TEnvCCorrecao = new TableAdapterField(FieldsName.TEnvCCorrecao, FieldsDescription.TEnvCCorrecao, DbType.Int32);
        private readonly TableAdapterField m_TRetCCorrecao = new TableAdapterField(FieldsName.TRetCCorrecao, FieldsDescription.TRetCCorrecao, DbType.Int32);
        private readonly TableAdapterField m_EhEnvioCancel = new TableAdapterField(FieldsName.EhEnvioCancel, FieldsDescription.EhEnvioCancel, DbType.Boolean);
        private readonly TableAdapterField m_NumConsultas = new TableAdapterField(FieldsName.NumConsultas, FieldsDescription.NumConsultas, DbType.Int32);
        private readonly TableAdapterField m_IdDoEvento = new TableAdapterField(FieldsName.IdDoEvento, FieldsDescription.IdDoEvento, 100);

        private readonly TableAdapterField m_GerarArquivos = new TableAdapterField(FieldsName.GerarArquivos, FieldsDescription.GerarArquivos, DbType.Boolean);


        private readonly TableAdapterField m_EmailStatusId = new TableAdapterField(FieldsName.EmailStatusId, FieldsDescription.EmailStatusId, DbType.Int32);
        private readonly TableAdapterField m_StatusWebClientId = new TableAdapterField(FieldsName.StatusWebClientId, FieldsDescription.StatusWebClientId, DbType.Int32);


        #endregion
    }
}
