/*
 * Maps the EventProcess table to typed properties and copies its data into the newer Nfe event
 * tables. Column names and captions sit in nested structs, and each property reads or writes a
 * TableAdapterField. The public AtualizarEventos loads every EventProcess row. For each row it
 * fetches the correction letter and the history rows that share its BatchId, then saves copies as
 * EventProcessNfe, EventProcessLetterCorrectionNfe and EventProcessHistNfe records. Each row is
 * saved in its own transaction, and a failure is logged before the next row is tried.
 */
using InvoiceOne.DI.Processes;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Events.EventOld
{
    /// <summary>
    /// <para>Classe para a tabela EventProcess</para>
    /// <para>Main table for event management</para>
    /// </summary>
    public class EventProcess : TableAdapter
    {
        /// <summary>
        /// Holds the table name passed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "EventProcess";
        }

        /// <summary>
        /// Column names used when building the fields below and when other code builds queries
        /// against this table.
        /// </summary>
        public struct FieldsName
        {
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

        }

        /// <summary>
        /// Captions shown for each column, paired with FieldsName entries in the field
        /// constructors.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly string BatchId = "N° do Lote";
            public static readonly string CompanyId = "Empresa";
            public static readonly string DateHourEvent = "Data e Hora do Evento";
            public static readonly string EventTypeId = "Tipo de Evento";
            public static readonly string NumSeqEvent = "N° Seqüencial";
            public static readonly string ProcessBatchId = "Lote da Nota Fiscal";
            public static readonly string StatusId = "Status";
            public static readonly string DocEntry = "N° Do Documento";
            public static readonly string Serial = "Serial";
            public static readonly string ObjType = "ObjType";
        }

        private static readonly ILog LOG = LogFactory.GetLog<EventProcess>();

        /// <summary>
        /// BatchId is the only field built with size, precision and two extra flags, and the others
        /// rely on the constructor's defaults.
        /// </summary>
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private readonly TableAdapterField m_DateHourEvent = new TableAdapterField(FieldsName.DateHourEvent, FieldsDescription.DateHourEvent, DbType.DateTime);
        private readonly TableAdapterField m_EventTypeId = new TableAdapterField(FieldsName.EventTypeId, FieldsDescription.EventTypeId, DbType.Int32);
        private readonly TableAdapterField m_NumSeqEvent = new TableAdapterField(FieldsName.NumSeqEvent, FieldsDescription.NumSeqEvent, DbType.Int32);
        private readonly TableAdapterField m_ProcessBatchId = new TableAdapterField(FieldsName.ProcessBatchId, FieldsDescription.ProcessBatchId, DbType.Int64);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32);
        private readonly TableAdapterField m_Serial = new TableAdapterField(FieldsName.Serial, FieldsDescription.Serial, DbType.Int32);
        /// <summary>
        /// The ObjType column is exposed through the DocType property, not a property named
        /// ObjType.
        /// </summary>
        private readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, DbType.Int32);

        /// <summary>
        /// Construtor da classe
        /// </summary>
        public EventProcess() : base(Definition.TableName, false)
        {
            // A new instance is stamped with the database server's clock, not the local machine's,
            // and starts with status Process.
            DateHourEvent = DataBaseAdapter.GetServerDate();
            StatusEnum = ProcessStatusEnum.Process;
        }

        /// <summary>
        /// The chained this() sets the server date and Process status first, so any values that
        /// CopyBy assigns replace those defaults.
        /// </summary>
        public EventProcess(EventProcess pLetterCorrection) : this() { CopyBy(pLetterCorrection); }

        /// <summary>
        /// <para>N° do Lote</para>
        /// <para>Batch Number</para>
        /// <para>Numero del Lote</para>
        /// </summary>
        public long BatchId
        {
            // The value is read back through GetInt64 and returned as a long.
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        /// <summary>
        /// <para>Empresa</para>
        /// <para>Company</para>
        /// <para>Empresa</para>
        /// </summary>
        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        /// <summary>
        /// <para>Data e Hora do Evento</para>
        /// <para>Date and Time of the Event</para>
        /// <para>Fecha y Hora del Evento</para>
        /// </summary>
        public DateTime DateHourEvent
        {
            get { return m_DateHourEvent.GetDateTime(); }
            set { m_DateHourEvent.Value = value; }
        }

        /// <summary>
        /// <para>N° Seqüencial</para>
        /// <para>Sequential number</para>
        /// <para>N° Secuencial</para>
        /// </summary>
        public int NumSeqEvent
        {
            get { return m_NumSeqEvent.GetInt32(); }
            set { m_NumSeqEvent.Value = value; }
        }

        /// <summary>
        /// <para>Lote da Nota Fiscal</para>
        /// <para>Invoice lot</para>
        /// <para>Lote de la Factura</para>
        /// </summary>
        public long ProcessBatchId
        {
            get { return m_ProcessBatchId.GetInt64(); }
            set { m_ProcessBatchId.Value = value; }
        }

        /// <summary>
        /// <para>Status</para>
        /// <para>Status</para>
        /// <para>Estado</para>
        /// </summary>
        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// <para>Tipo de Evento</para>
        /// <para>Event Type</para>
        /// <para>Tipo de Evento</para>
        /// </summary>
        public int EventTypeId
        {
            get { return m_EventTypeId.GetInt32(); }
            set { m_EventTypeId.Value = value; }
        }

        /// <summary>
        /// Casts the stored integer directly, so an id with no matching EventTypeEnum member is
        /// still returned as that raw number.
        /// </summary>
        public EventTypeEnum EventTypeEnum
        {
            get { return (EventTypeEnum)EventTypeId; }
            // Writes through EventTypeId, so this property and EventTypeId always share one stored
            // value.
            set { EventTypeId = value.To<int>(); }
        }

        public ProcessStatusEnum StatusEnum
        {
            // Same unchecked cast as EventTypeEnum, with StatusId as the backing storage.
            get { return (ProcessStatusEnum)StatusId; }
            set { StatusId = value.To<int>(); }
        }

        /// <summary>
        /// Entry of document
        /// </summary>
        public int DocEntry
        {
            get { return m_DocEntry.GetInt32(); }
            set { m_DocEntry.Value = value; }
        }

        /// <summary>
        /// Serial of document
        /// </summary>
        public int Serial
        {
            get { return m_Serial.GetInt32(); }
            set { m_Serial.Value = value; }
        }

        /// <summary>
        /// Type of document
        /// </summary>
        public int DocType
        {
            get { return m_ObjType.GetInt32(); }
            set { m_ObjType.Value = value; }
        }

        /// <summary>
        /// Migrates every row in the table, whatever this instance's own field values are. Each
        /// row's letter and history lookups run inside the try block, so a failing row is logged
        /// and the loop moves on to the next one.
        /// </summary>
        public void AtualizarEventos()
        {
            foreach (var registro in DBInvOne.GetAll<EventProcess>())
            {
                try
                {
                    // Never null: with no matching letter a fresh EventProcessLetterCorrection
                    // comes back, and a correction record is still written from its default
                    // BatchId and Reason.
                    var justificativa = GetProcessLetter(registro.BatchId);
                    var historicos = ObterHistoricos(registro.BatchId);
                    AtualizarEventos(registro, justificativa, historicos);
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, so the message alone does not show
                    // which row failed.
                    LOG.Error($"Erro ao migrar carta de correção. Erro: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Writes the event, its correction and its history inside one transaction, and Complete is
        /// reached only when all three saves return. If any save throws, Complete is skipped and
        /// the exception goes up to the caller's catch.
        /// </summary>
        private void AtualizarEventos(EventProcess evento, EventProcessLetterCorrection justificativa, List<EventProcessHist> historicos)
        {
            using (var tran = TransManager.GetTrans())
            {
                var novoEvento = ObterNovoEvento(evento);

                // The event is saved before the correction and history are built. Those builders
                // run inside the next Save statements and read novoEvento.Id there, so moving them
                // above this line would make them read the Id before the event was saved.
                DBInvOne.Save(novoEvento);
                DBInvOne.Save(ObterNovaJustificativa(justificativa, novoEvento));
                // An event with no history rows passes an empty list here.
                DBInvOne.Save(ObterNovosHistoricos(historicos, novoEvento));

                tran.Complete();
            }
        }

        /// <summary>
        /// Builds one EventProcessHistNfe per old history row, in the same order, and links each
        /// one to the new event through its Id. Every other value is copied unchanged from the old
        /// row.
        /// </summary>
        private List<EventProcessHistNfe> ObterNovosHistoricos(List<EventProcessHist> historicos, EventProcessNfe novoEvento)
        {
            var retorno = new List<EventProcessHistNfe>();

            // An empty input list returns an empty list and creates no objects.
            foreach (var evento in historicos)
            {
                var eventoHist = DBInvOne.CreateObject<EventProcessHistNfe>();
                eventoHist.EventId = novoEvento.Id;
                eventoHist.BatchId = evento.BatchId;
                eventoHist.EnviromentId = evento.EnviromentId;
                eventoHist.ReturnId = evento.ReturnId;
                eventoHist.StatusIdEnum = evento.StatusIdEnum;
                eventoHist.DateAdd = evento.DateAdd;
                eventoHist.Hist = evento.Hist;
                eventoHist.UserName = evento.UserName;
                eventoHist.Machine = evento.Machine;
                eventoHist.State = evento.State;
                eventoHist.ProtocolNumber = evento.ProtocolNumber;

                retorno.Add(eventoHist);
            }

            return retorno;
        }

        /// <summary>
        /// Only EventId, BatchId and Reason are set on the new correction, and EventId comes from
        /// novoEvento, not from the old letter.
        /// </summary>
        private EventProcessLetterCorrectionNfe ObterNovaJustificativa(EventProcessLetterCorrection justificativa, EventProcessNfe novoEvento)
        {
            var novaJustificativa = DBInvOne.CreateObject<EventProcessLetterCorrectionNfe>();
            novaJustificativa.EventId = novoEvento.Id;
            novaJustificativa.BatchId = justificativa.BatchId;
            novaJustificativa.Reason = justificativa.Reason;
            return novaJustificativa;
        }

        /// <summary>
        /// Copies all ten mapped columns one to one. The old record's DocType comes from its
        /// ObjType column and is written to the new record's DocType.
        /// </summary>
        private EventProcessNfe ObterNovoEvento(EventProcess evento)
        {
            var novoEvento = DBInvOne.CreateObject<EventProcessNfe>();
            novoEvento.BatchId = evento.BatchId;
            novoEvento.CompanyId = evento.CompanyId;
            novoEvento.DateHourEvent = evento.DateHourEvent;
            novoEvento.EventTypeId = evento.EventTypeId;
            novoEvento.NumSeqEvent = evento.NumSeqEvent;
            novoEvento.ProcessBatchId = evento.ProcessBatchId;
            novoEvento.StatusId = evento.StatusId;
            novoEvento.DocEntry = evento.DocEntry;
            novoEvento.Serial = evento.Serial;
            novoEvento.DocType = evento.DocType;
            return novoEvento;
        }

        /// <summary>
        /// Returns every history row whose BatchId equals the argument, using an equality filter on
        /// that one column. It returns an empty list when there are no matches.
        /// </summary>
        public List<EventProcessHist> ObterHistoricos(long batchId)
        {
            // This instance only supplies the column metadata for the query and fills the result.
            // It is not itself one of the returned rows.
            var eventHist = DBInvOne.CreateObject<EventProcessHist>();

            var eventTablo = new TableQuery(eventHist)
            {
                Where = { new QueryParam(eventHist.Collumns[EventProcessHist.FieldsName.BatchId], batchId) }
            };
            return eventHist.FillCollection<EventProcessHist>(eventTablo);
        }

        /// <summary>
        /// Runs the same BatchId equality query on the correction table and keeps only the first
        /// match. Any further rows with that BatchId are ignored.
        /// </summary>
        public EventProcessLetterCorrection GetProcessLetter(long batchId)
        {
            var letterCorrection = DBInvOne.CreateObject<EventProcessLetterCorrection>();

            var letterTablo = new TableQuery(letterCorrection)
            {
                Where = { new QueryParam(letterCorrection.Collumns[EventProcessLetterCorrection.FieldsName.BatchId], batchId) }
            };
            // The null-coalescing fallback means callers get an empty new object instead of null
            // when no letter exists for the batch.
            return letterCorrection.FillCollection<EventProcessLetterCorrection>(letterTablo).FirstOrDefault() ?? new EventProcessLetterCorrection();
        }

    }
}
