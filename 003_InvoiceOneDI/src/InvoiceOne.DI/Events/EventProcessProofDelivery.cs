/*
 * Maps one row of the EventProcessProofDelivery table, which records a delivery proof for an event
 * and batch. A row holds the delivery time and a hash time as text, the receiver and their
 * document number, an image-and-key hash, GPS coordinates, an image with its file name, and nProt.
 * As in the failure-delivery table, each column lives in a readonly TableAdapterField and each
 * property reads or writes its Value. An OnBeforeAdd handler is attached, but its body is empty,
 * so no field is checked before a row is added.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events
{
	public class EventProcessProofDelivery : TableAdapter
	{

		/// <summary>
		/// Id is again the only column built with the longer overload, with the same extra
		/// arguments 11, 0, true, true as in the failure-delivery table.
		/// </summary>
		readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
		readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
		readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
		/// <summary>
		/// Like the other date/time columns here, the delivery time is text of up to 50 characters,
		/// so its format is set by the caller.
		/// </summary>
		readonly TableAdapterField m_DateTimeProofDelivery = new TableAdapterField(FieldsName.DateTimeProofDelivery, FieldsDescription.DateTimeProofDelivery, 50);
		readonly TableAdapterField m_HashDateTimeProofDelivery = new TableAdapterField(FieldsName.HashDateTimeProofDelivery, FieldsDescription.HashDateTimeProofDelivery, 50);
		/// <summary>
		/// The receiver's name takes up to 60 characters, and their document number on the next
		/// line takes up to 30.
		/// </summary>
		readonly TableAdapterField m_ResponsibleReceipt = new TableAdapterField(FieldsName.ResponsibleReceipt, FieldsDescription.ResponsibleReceipt, 60);
		readonly TableAdapterField m_ResponsibleDocumentNumber = new TableAdapterField(FieldsName.ResponsibleDocumentNumber, FieldsDescription.ResponsibleDocumentNumber, 30);
		readonly TableAdapterField m_HashImageKeyDelivery = new TableAdapterField(FieldsName.HashImageKeyDelivery, FieldsDescription.HashImageKeyDelivery, 50);
		readonly TableAdapterField m_LatGps = new TableAdapterField(FieldsName.LatGps, FieldsDescription.LatGps, 12);
		readonly TableAdapterField m_LongGps = new TableAdapterField(FieldsName.LongGps, FieldsDescription.LongGps, 12);
		readonly TableAdapterField m_ImageFile = new TableAdapterField(FieldsName.ImageFile, FieldsDescription.ImageFile, DbType.Binary);
		readonly TableAdapterField m_ImageFileName = new TableAdapterField(FieldsName.ImageFileName, FieldsDescription.ImageFileName, 120);
		readonly TableAdapterField m_nProt = new TableAdapterField(FieldsName.nProt, FieldsDescription.nProt, 30);

		public EventProcessProofDelivery() : base(Definition.TableName, false)
		{
			// Attached in the parameterless constructor, so instances built through the copy
			// constructor also carry it.
			OnBeforeAdd += EventProcessLetterCorrection_OnBeforeAdd;
		}

		private void EventProcessLetterCorrection_OnBeforeAdd(object sender, TableAdapterEventArgs e)
		{

		}

        /// <summary>
        /// The parameter type is EventProcessFailureDelivery, not EventProcessProofDelivery. After
        /// this() attaches the handler, CopyBy fills the fields from that instance.
        /// </summary>
        public EventProcessProofDelivery(EventProcessFailureDelivery pEventLetterCorrection) : this()
		{
			this.CopyBy(pEventLetterCorrection);
		}

		public struct Definition
		{
			public static readonly string TableName = "EventProcessProofDelivery";
		}

		/// <summary>
		/// HashImageKeyDelivery maps to the column named HashDateTimeProofDelivery, and
		/// HashDateTimeProofDelivery maps to HashDateTimeDelivery. For these two, the property name
		/// and the stored column name differ.
		/// </summary>
		public struct FieldsName
		{
			public static readonly string Id = "Id";
			public static readonly string EventId = "EventId";
			public static readonly string BatchId = "BatchId";
			public static readonly string DateTimeProofDelivery = "DateTimeProofDelivery";
			public static readonly string HashImageKeyDelivery = "HashDateTimeProofDelivery";
			public static readonly string HashDateTimeProofDelivery = "HashDateTimeDelivery";
			public static readonly string ResponsibleReceipt = "ResponsibleReceipt";
			public static readonly string ResponsibleDocumentNumber = "ResponsibleDocumentNumber";
			public static readonly string LatGps = "LatGps";
			public static readonly string LongGps = "LongGps";
			public static readonly string ImageFile = "ImageFile";
			public static readonly string ImageFileName = "ImageFileName";
			public static readonly string nProt = "nProt";
		}

		/// <summary>
		/// These are the labels passed alongside each column name. Some, such as ImageFile and
		/// nProt, simply repeat the name.
		/// </summary>
		public struct FieldsDescription
		{
			public static readonly string Id = "Código";
			public static readonly string EventId = "Código Evento";
			public static readonly string BatchId = "BatchId";
			public static readonly string DateTimeProofDelivery = "Data/Hora da entrega";
			public static readonly string HashImageKeyDelivery = "Hash da Imagem com a Chave de acesso";
			public static readonly string HashDateTimeProofDelivery = "Data e hora do hash gerado. ";
			public static readonly string ResponsibleReceipt = "Responsavel pelo recebimento";
			public static readonly string ResponsibleDocumentNumber = "Numero do documento Responsável pelo recebimento";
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

		public string DateTimeProofDelivery
		{
			get { return m_DateTimeProofDelivery.GetString(); }
			set { m_DateTimeProofDelivery.Value = value; }
		}

        /// <summary>
        /// Reads and writes the column named HashDateTimeDelivery, as set in FieldsName.
        /// </summary>
        public string HashDateTimeProofDelivery
		{
			get { return m_HashDateTimeProofDelivery.GetString(); }
			set { m_HashDateTimeProofDelivery.Value = value; }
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
        /// The getter casts Value directly to byte[], so a non-null Value of another type throws
        /// InvalidCastException.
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

        public string ResponsibleReceipt
		{
			get { return m_ResponsibleReceipt.GetString(); }
			set { m_ResponsibleReceipt.Value = value; }
		}

        public string ResponsibleDocumentNumber
		{
			get { return m_ResponsibleDocumentNumber.GetString(); }
			set { m_ResponsibleDocumentNumber.Value = value; }
		}

        /// <summary>
        /// Reads and writes the column named HashDateTimeProofDelivery, as set in FieldsName.
        /// </summary>
        public string HashImageKeyDelivery
		{
			get { return m_HashImageKeyDelivery.GetString(); }
			set { m_HashImageKeyDelivery.Value = value; }
		}
	}
}
