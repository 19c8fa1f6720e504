/*
 * Maps one row of the EventProcessSuspensaoIcmsItensNfe table, where each row is one document line
 * tied to an event and batch. The line is identified by DocEntry, ObjType, LineNum and ItemCode,
 * and it also holds a decimal quantity, a status, a numeric justification code and a free-text
 * justification. Each column lives in a readonly TableAdapterField, and each property reads or
 * writes its Value through typed getters. Unlike the two delivery tables, the constructor attaches
 * no OnBeforeAdd handler, so nothing is validated before a row is added.
 */
using InvoiceOne.DI.Processes;
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events
{
	public class EventProcessSuspensaoIcmsItensNfe : TableAdapter
	{

		/// <summary>
		/// Id uses the same longer overload with 11, 0, true, true as the delivery tables, while
		/// every other column uses the short form.
		/// </summary>
		readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
		readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
		readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
		/// <summary>
		/// The item code is text of up to 100 characters, while the other line identifiers are
		/// Int32 columns.
		/// </summary>
		readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 100);
		readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32);
		readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32);
        readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, DbType.Int32);
        /// <summary>
        /// The quantity is DbType.Decimal and is read back through GetDecimal, so fractional
        /// quantities are kept.
        /// </summary>
        readonly TableAdapterField m_Quantidade = new TableAdapterField(FieldsName.Quantidade, FieldsDescription.Quantidade, DbType.Decimal);
        readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        /// <summary>
        /// Justificativa is an Int32 code rather than text, and the free-text reason goes into
        /// JustificativaOutras, which holds up to 300 characters.
        /// </summary>
        readonly TableAdapterField m_Justificativa = new TableAdapterField(FieldsName.Justificativa, FieldsDescription.Justificativa, DbType.Int32);
        readonly TableAdapterField m_JustificativaOutras = new TableAdapterField(FieldsName.JustificativaOutras, FieldsDescription.JustificativaOutras, 300);

        public EventProcessSuspensaoIcmsItensNfe() : base(Definition.TableName, false)
		{
		}

        /// <summary>
        /// Chains to the parameterless constructor, which attaches nothing, and then copies the
        /// source's values through CopyBy.
        /// </summary>
        public EventProcessSuspensaoIcmsItensNfe(EventProcessSuspensaoIcmsItensNfe pEventLetterCorrection) : this()
		{
			this.CopyBy(pEventLetterCorrection);
		}

		public struct Definition
		{
			public static readonly string TableName = "EventProcessSuspensaoIcmsItensNfe";
		}

		/// <summary>
		/// Here each column name matches its property name, so property and column stay the same
		/// string for every field.
		/// </summary>
		public struct FieldsName
		{
			public static readonly string Id = "Id";
			public static readonly string EventId = "EventId";
			public static readonly string BatchId = "BatchId";
			public static readonly string ItemCode = "ItemCode";
			public static readonly string LineNum = "LineNum";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string ObjType = "ObjType";
            public static readonly string Quantidade = "Quantidade";
            public static readonly string StatusId = "StatusId";
            public static readonly string Justificativa = "Justificativa";
            public static readonly string JustificativaOutras = "JustificativaOutras";
        }

		public struct FieldsDescription
		{
			public static readonly string Id = "Código";
			public static readonly string EventId = "Código Evento";
			public static readonly string BatchId = "BatchId";
			public static readonly string ItemCode = "Código do item";
			public static readonly string LineNum = "Linha do documento";
            public static readonly string DocEntry = "Número de controle (DocEntry) ";
            public static readonly string ObjType = "Tipo de objeto";
            public static readonly string Quantidade = "Quantidade";
            public static readonly string StatusId = "StatusId";
            public static readonly string Justificativa = "Justificativa";
            public static readonly string JustificativaOutras = "Outras Justificativas";
        }

		public long Id
		{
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

		public string ItemCode
		{
			get { return m_ItemCode.GetString(); }
			set { m_ItemCode.Value = value; }
		}
        public int LineNum
        {
            get { return m_LineNum.GetInt32(); }
            set { m_LineNum.Value = value; }
        }
        public int ObjType
		{
			get { return m_ObjType.GetInt32(); }
			set { m_ObjType.Value = value; }
		}
        public int DocEntry
        {
            get { return m_DocEntry.GetInt32(); }
            set { m_DocEntry.Value = value; }
        }

        public decimal Quantidade
        {
            get { return m_Quantidade.GetDecimal(); }
            set { m_Quantidade.Value = value; }
        }

        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// Gives a typed view of StatusId. The getter casts the int to ProcessStatusEnum without a
        /// range check, and the setter writes the int straight into m_StatusId without going
        /// through the StatusId property.
        /// </summary>
        public ProcessStatusEnum StatusIdEnum
        {
            get { return (ProcessStatusEnum)StatusId; }
            set { m_StatusId.Value = (int)value; }
        }

        public int Justificativa
        {
            get { return m_Justificativa.GetInt32(); }
            set { m_Justificativa.Value = value; }
        }

        /// <summary>
        /// Returned as stored through GetString, up to the 300-character column size.
        /// </summary>
        public string JustificativaOutras
        {
            get { return m_JustificativaOutras.GetString(); }
            set { m_JustificativaOutras.Value = value; }
        }

    }
}
