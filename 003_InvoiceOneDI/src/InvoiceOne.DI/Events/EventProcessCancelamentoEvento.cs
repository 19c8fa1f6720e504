/*
 * Maps one row of the EventProcessCancelamentoEvento table onto the Nampula.DI TableAdapter base.
 * The nested structs give each column its name and its Portuguese display caption. Each private
 * field binds one column to those strings and a DbType, and each public property reads or writes
 * that field's value. A row links an event and batch to the cancelled event it describes,
 * identified by that event's id, type and protocol number.
 */
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Events
{
    public class EventProcessCancelamentoEvento : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "EventProcessCancelamentoEvento";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string EventIdAut = "EventIdAut";
            public static readonly string TpEventoAut = "TpEventoAut";
            public static readonly string NProtEvento = "NProtEvento";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string EventId = "Código Evento";
            public static readonly string BatchId = "BatchId";
            public static readonly string EventIdAut = "Código Evento Cancelado";
            public static readonly string TpEventoAut = "Tipo do Evento Cancelado";
            public static readonly string NProtEvento = "Protocolo do Evento Cancelado";
        }

        /// <summary>
        /// Id is the only column built with the extra 11, 0, true, true arguments. Its Int64 type
        /// matches the long Id property below.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        /// <summary>
        /// EventId, EventIdAut and TpEventoAut are Int32 columns, so their properties are int.
        /// BatchId is Int64 like Id.
        /// </summary>
        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_EventIdAut = new TableAdapterField(FieldsName.EventIdAut, FieldsDescription.EventIdAut, DbType.Int32);
        private readonly TableAdapterField m_TpEventoAut = new TableAdapterField(FieldsName.TpEventoAut, FieldsDescription.TpEventoAut, DbType.Int32);
        /// <summary>
        /// Unlike the other columns, NProtEvento uses the overload that takes 30 instead of a
        /// DbType. It is exposed as a string property.
        /// </summary>
        private readonly TableAdapterField m_NProtEvento = new TableAdapterField(FieldsName.NProtEvento, FieldsDescription.NProtEvento, 30);

        /// <summary>
        /// The constructor passes the table name from Definition to the base, so the field
        /// constants above and the table name stay in one place.
        /// </summary>
        public EventProcessCancelamentoEvento() : base(Definition.TableName, false) { }

        public long Id
        {
            // Every getter goes through the typed GetInt64, GetInt32 or GetString call on its
            // field. Every setter assigns Value directly, so each type's conversion happens only
            // when the value is read.
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public int EventId
        {
            get { return m_EventId.GetInt32(); }
            set { m_EventId.Value = value; }
        }

        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        public int EventIdAut
        {
            get { return m_EventIdAut.GetInt32(); }
            set { m_EventIdAut.Value = value; }
        }

        public int TpEventoAut
        {
            get { return m_TpEventoAut.GetInt32(); }
            set { m_TpEventoAut.Value = value; }
        }

        public string NProtEvento
        {
            get { return m_NProtEvento.GetString(); }
            set { m_NProtEvento.Value = value; }
        }
    }
}
