/*
 * Maps one row of the EventProcessFailureDelivery table, which records a failed delivery attempt
 * for an event and batch. A row holds the attempt time and its hash as text, the attempt count, a
 * reason code and description, GPS coordinates, an image with its file name, and nProt. Each
 * column lives in a readonly TableAdapterField, and each public property reads or writes that
 * field's Value. The constructor hooks a check onto OnBeforeAdd, so adding a row whose reason is
 * Outros without a description of at least 20 characters throws from that event.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events
{
	public class EventProcessFailureDelivery : TableAdapter
	{
        /// <summary>
        /// ValidateReasonDescription uses this lower bound, so a 19-character description fails and
        /// a 20-character one passes. The exception text in the handler writes out 20 by itself, so
        /// changing this constant leaves that message unchanged.
        /// </summary>
        private const int MINIMUM_REASON_DESCRIPTION_LENGTH = 20;
		/// <summary>
		/// Id is the only column built with the longer constructor overload, and its extra
		/// arguments 11, 0, true, true are passed through to TableAdapterField unchanged.
		/// </summary>
		readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
		readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
		readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
		/// <summary>
		/// The attempt time is stored as text of up to 50 characters rather than as a date type, so
		/// its format is whatever the caller writes.
		/// </summary>
		readonly TableAdapterField m_DateTimeReasonDelivery = new TableAdapterField(FieldsName.DateTimeReasonDelivery, FieldsDescription.DateTimeReasonDelivery, 50);
		readonly TableAdapterField m_HashDateTimeReasonDelivery = new TableAdapterField(FieldsName.HashDateTimeReasonDelivery, FieldsDescription.HashDateTimeReasonDelivery, 50);
		/// <summary>
		/// The column is stored as Int16, and ReasonCodeEnum reads the same value as
		/// MotivoInsucessoDeEntregaEnum.
		/// </summary>
		readonly TableAdapterField m_ReasonCode = new TableAdapterField(FieldsName.ReasonCode, FieldsDescription.ReasonCode, DbType.Int16);
		readonly TableAdapterField m_AttemptNumber = new TableAdapterField(FieldsName.AttemptNumber, FieldsDescription.AttemptNumber, DbType.Int16);
		readonly TableAdapterField m_ReasonDescription = new TableAdapterField(FieldsName.ReasonDescription, FieldsDescription.ReasonDescription, 250);
		readonly TableAdapterField m_LatGps = new TableAdapterField(FieldsName.LatGps, FieldsDescription.LatGps, 12);
		readonly TableAdapterField m_LongGps = new TableAdapterField(FieldsName.LongGps, FieldsDescription.LongGps, 12);
		readonly TableAdapterField m_ImageFile = new TableAdapterField(FieldsName.ImageFile, FieldsDescription.ImageFile, DbType.Binary);
		readonly TableAdapterField m_ImageFileName = new TableAdapterField(FieldsName.ImageFileName, FieldsDescription.ImageFileName, 120);
		readonly TableAdapterField m_nProt = new TableAdapterField(FieldsName.nProt, FieldsDescription.nProt, 30);

		public EventProcessFailureDelivery() : base(Definition.TableName, false)
		{
			// The handler is attached in the parameterless constructor, and the copy constructor
			// chains to it, so every instance carries the check.
			OnBeforeAdd += EventProcessLetterCorrection_OnBeforeAdd;
		}

		private void EventProcessLetterCorrection_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {
            // ValidateReasonDescription returns true for the rejected case, so true here means the
            // row is refused.
            if (ValidateReasonDescription())
            {
                throw new Exception("Se o motivo for Outros, é preciso escrever a justificativa da falha de entrega com no mínimo 20 carateres.");
            }

        }

        /// <summary>
        /// Returns true when the reason is Outros and the description is null, empty or shorter
        /// than the minimum. Any other reason code returns false whatever the description holds.
        /// For example, Outros with 15 characters gives 15 &lt; 20, which is true, while Outros
        /// with exactly 20 characters gives false.
        /// </summary>
        private bool ValidateReasonDescription()
        {
            // string.IsNullOrEmpty runs first and || short-circuits, so Length is never read on a
            // null description.
            return ReasonCodeEnum == MotivoInsucessoDeEntregaEnum.Outros &&
                (string.IsNullOrEmpty(ReasonDescription) || ReasonDescription.Length < MINIMUM_REASON_DESCRIPTION_LENGTH);
        }

        /// <summary>
        /// Chains to this() first so the OnBeforeAdd handler is attached, and then CopyBy fills the
        /// fields from the given instance.
        /// </summary>
        public EventProcessFailureDelivery(EventProcessFailureDelivery pEventLetterCorrection): this()
		{
			this.CopyBy(pEventLetterCorrection);
		}

		public struct Definition
		{
			public static readonly string TableName = "EventProcessFailureDelivery";
		}

		public struct FieldsName
		{
			public static readonly string Id = "Id";
			public static readonly string EventId = "EventId";
			public static readonly string BatchId = "BatchId";
			public static readonly string DateTimeReasonDelivery = "DateTimeReasonDelivery";
			public static readonly string HashDateTimeReasonDelivery = "HashDateTimeReasonDelivery";
			public static readonly string AttemptNumber = "AttemptNumber";
			public static readonly string ReasonCode = "ReasonCode";
			public static readonly string ReasonDescription = "ReasonDescription";
			public static readonly string LatGps = "LatGps";
			public static readonly string LongGps = "LongGps";
			public static readonly string ImageFile = "ImageFile";
			public static readonly string ImageFileName = "ImageFileName";
			public static readonly string nProt = "nProt";
		}

		public struct FieldsDescription
		{
			public static readonly string Id = "Código";
			public static readonly string EventId = "Código Evento";
			public static readonly string BatchId = "BatchId";
			public static readonly string DateTimeReasonDelivery = "Data/Hora da tentativa de entrega";
			public static readonly string HashDateTimeReasonDelivery = "Hash Data e hora tentativa entrega";
			public static readonly string AttemptNumber = "Número de tentativas";
			public static readonly string ReasonCode = "Motivo insucesso de entrega";
			public static readonly string ReasonDescription = "Descrição Motivo";
			public static readonly string LatGps = "Latitude GPS";
			public static readonly string LongGps = "Longitude GPS";
			public static readonly string ImageFile = "ImageFile";
			public static readonly string ImageFileName = "ImageFileName";
			public static readonly string nProt = "nProt";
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

		public string DateTimeReasonDelivery
		{
			get { return m_DateTimeReasonDelivery.GetString(); }
			set { m_DateTimeReasonDelivery.Value = value; }
		}

        public string HashDateTimeReasonDelivery
		{
			get { return m_HashDateTimeReasonDelivery.GetString(); }
			set { m_HashDateTimeReasonDelivery.Value = value; }
		}

        public short AttemptNumber
		{
			get { return m_AttemptNumber.GetInt16(); }
			set { m_AttemptNumber.Value = value; }
		}
        public short ReasonCode
		{
			get { return m_ReasonCode.GetInt16(); }
			set { m_ReasonCode.Value = value; }
		}

        /// <summary>
        /// Casts the stored short to the enum and back. C# does not check enum ranges, so a code
        /// with no named member comes back as an unnamed enum value instead of failing.
        /// </summary>
        public MotivoInsucessoDeEntregaEnum ReasonCodeEnum
        {
            get{ return (MotivoInsucessoDeEntregaEnum)ReasonCode; }
            set{ ReasonCode = (short)value; }
        }

        public string ReasonDescription
		{
			get { return m_ReasonDescription.GetString(); }
			set { m_ReasonDescription.Value = value; }
		}

        public string LatGps
		{
			get { return m_LatGps.GetString(); }
			set { m_LatGps.Value = value; }
		}

        public string LongGps
		{
			get { return m_LongGps.GetString(); }
			set { m_LongGps.Value = value; }
		}

        /// <summary>
        /// This getter casts Value directly rather than using a typed getter, so a non-null Value
        /// of another type throws InvalidCastException.
        /// </summary>
        public byte[] ImageFile
		{
			get { return (byte[])m_ImageFile.Value; }
			set { m_ImageFile.Value = value; }
		}

        public string ImageFileName
		{
			get { return m_ImageFileName.GetString(); }
			set { m_ImageFileName.Value = value; }
		}

        public string NProt
		{
			get { return m_nProt.GetString(); }
			set { m_nProt.Value = value; }
		}
	}
}
