/*
 * Maps one row of the EventProcessHist log table onto typed properties, each of which reads or
 * writes its own private TableAdapterField holding that column's value. The TableAdapter base is
 * given the table name from Definition in the constructor. Column names and Portuguese captions
 * sit in the nested FieldsName and FieldsDescription structs, so other code can name columns
 * without repeating string literals. The status column is stored as an integer but is exposed
 * publicly only through an enum property. The copy constructor builds a fresh adapter before
 * pulling values from another instance.
 */
using InvoiceOne.DI.Processes;
using Nampula.DI;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events.EventOld
{
    /// <summary>
    /// <para>Classe para a tabela EventProcessHist</para>
    /// <para>Main table for event management log</para>
    /// </summary>
    public class EventProcessHist : TableAdapter
    {
        /// <summary>
        /// Holds the table name passed to the base constructor, so it is the single place where
        /// this adapter's table is named.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "EventProcessHist";
        }

        /// <summary>
        /// Column names as stored in the table; note that DateHourRegEvent maps to the column
        /// DateEvent, so the member name and the real column name differ.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string BatchId = "BatchId";
            public static readonly string EnviromentId = "EnviromentId";
            public static readonly string ReturnId = "ReturnId";
            public static readonly string StatusId = "StatusId";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string Hist = "Hist";
            public static readonly string UserName = "UserName";
            public static readonly string Machine = "Machine";
            public static readonly string State = "State";
            public static readonly string DateHourRegEvent = "DateEvent";
            public static readonly string ProtocolNumber = "ProtocolNumber";
        }

        /// <summary>
        /// Portuguese captions paired by member name with FieldsName; each one is passed as the
        /// second argument when its field is built below.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string BatchId = "N° do Lote";
            public static readonly string EnviromentId = "Ambiente";
            public static readonly string ReturnId = "Código do Retorno";
            public static readonly string StatusId = "Status";
            public static readonly string DateAdd = "Data de Adição";
            public static readonly string Hist = "Histórico";
            public static readonly string UserName = "Usuário";
            public static readonly string Machine = "Máquina";
            public static readonly string State = "Estado";
            public static readonly string DateHourRegEvent = "Data do Evento";
            public static readonly string ProtocolNumber = "Protocolo";
        }

        /// <summary>
        /// Id is the only field given arguments beyond name, caption and type; the other numeric
        /// and date fields pass just a DbType.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_EnviromentId = new TableAdapterField(FieldsName.EnviromentId, FieldsDescription.EnviromentId, DbType.Int32);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_ReturnId = new TableAdapterField(FieldsName.ReturnId, FieldsDescription.ReturnId, DbType.Int32);
        /// <summary>
        /// Text fields pass a size instead of a DbType: 4000 here, 200 for user, machine and
        /// protocol, and 10 for state.
        /// </summary>
        private readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        private readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        private readonly TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);
        private readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 10);
        /// <summary>
        /// DbType.Date, unlike the DbType.DateTime used for DateAdd, describes a date without a
        /// time of day, even though the member name speaks of date and hour.
        /// </summary>
        private readonly TableAdapterField m_DateHourRegEvent = new TableAdapterField(FieldsName.DateHourRegEvent, FieldsDescription.DateHourRegEvent, DbType.Date);
        private readonly TableAdapterField m_ProtocolNumber = new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 200);

        /// <summary>
        /// Construtor da classe
        /// </summary>
        public EventProcessHist() : base(Definition.TableName, false) { }

        /// <summary>
        /// Chains to the parameterless constructor first so the table name and fields exist before
        /// CopyBy fills them from the given instance.
        /// </summary>
        public EventProcessHist(EventProcessHist pLetterCorrectionHist) : this() { CopyBy(pLetterCorrectionHist); }

        /// <summary>
        /// <para>Código</para>
        /// <para>Code</para>
        /// <para>Código</para>
        /// </summary>
        public long Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// <para>N° do Lote</para>
        /// <para>Batch Number</para>
        /// <para>Numero del Lote</para>
        /// </summary>
        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        /// <summary>
        /// <para>Ambiente</para>
        /// <para>Environment</para>
        /// <para>Ambiente</para>
        /// </summary>
        public int EnviromentId
        {
            get { return m_EnviromentId.GetInt32(); }
            set { m_EnviromentId.Value = value; }
        }

        public int ReturnId
        {
            get { return m_ReturnId.GetInt32(); }
            set { m_ReturnId.Value = value; }
        }

        /// <summary>
        /// Kept private so callers read and set the status only through StatusIdEnum, never as a
        /// bare number.
        /// </summary>
        private int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        public ProcessStatusEnum StatusIdEnum
        {
            // A C# cast from int to an enum never fails, so a stored value with no matching
            // ProcessStatusEnum member comes back as that raw number rather than throwing.
            get { return (ProcessStatusEnum)StatusId; }
            // Turns the enum into the int that the underlying Int32 field stores.
            set { StatusId = value.To<int>(); }
        }

        /// <summary>
        /// <para>Histórico</para>
        /// <para>History</para>
        /// <para>Histórico</para>
        /// </summary>
        public string Hist
        {
            get { return m_Hist.GetString(); }
            set { m_Hist.Value = value; }
        }

        /// <summary>
        /// <para>Data de Adição</para>
        /// <para>Date of addition</para>
        /// <para>Fecha de Agregar</para>
        /// </summary>
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        /// <summary>
        /// <para>Usuário</para>
        /// <para>User</para>
        /// <para>Usuario</para>
        /// </summary>
        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        /// <summary>
        /// <para>Máquina</para>
        /// <para>Machine</para>
        /// <para>Máquina</para>
        /// </summary>
        public string Machine
        {
            get { return m_Machine.GetString(); }
            set { m_Machine.Value = value; }
        }

        /// <summary>
        /// <para>Estado</para>
        /// <para>State</para>
        /// <para>Estado</para>
        /// </summary>
        public string State
        {
            get { return m_State.GetString(); }
            set { m_State.Value = value; }
        }

        /// <summary>
        /// Declared as a text field of size 200, not a numeric one, so the protocol is held as a
        /// string.
        /// </summary>
        public string ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }

        /// <summary>
        /// <para>Data do Evento</para>
        /// <para>Data do Evento</para>
        /// <para>Data do Evento</para>
        /// </summary>
        public DateTime DateHourRegEvent
        {
            // Reads and writes the DateEvent column, the one declared with DbType.Date.
            get { return m_DateHourRegEvent.GetDateTime(); }
            set { m_DateHourRegEvent.Value = value; }
        }
    }
}
