/*
 * Maps one row of the EventProcessHistNfe table to a typed object: each column has a name
 * constant, a display label and a TableAdapterField, and a public property reads and writes that
 * field's value. Getters go through the field's typed readers (GetInt32, GetInt64, GetString,
 * GetDateTime). The binary XML columns are the exception: their getters cast the stored value to a
 * byte array. Several integer status columns also have enum views that cast both ways over the
 * same stored number, so the int property and its enum property always agree. The last two
 * properties sit outside the column set and carry extra values alongside a row.
 */
using Nampula.DI;
using System;
using System.Data;
using TaxOne.Tipos;

using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Events
{
	public class EventProcessHistNfe : TableAdapter
	{
		/// <summary>
		/// Holds the table name that the parameterless constructor hands to the base class.
		/// </summary>
		public struct Definition
		{
			public static readonly string TableName = "EventProcessHistNfe";
		}

		/// <summary>
		/// Nomes dos campos que compõe tabela
		/// </summary>
		public struct FieldsName
		{
			public static readonly string Id = "Id";
			public static readonly string IdProrrogacao = "IdProrrogacao";
			public static readonly string EventId = "EventId";
			public static readonly string BatchId = "BatchId";
			public static readonly string EnviromentId = "EnviromentId";
			public static readonly string ReturnId = "ReturnId";
			public static readonly string StatusId = "StatusId";
			public static readonly string DateAdd = "DateAdd";
			public static readonly string Hist = "Hist";
			public static readonly string UserName = "UserName";
			public static readonly string Machine = "Machine";
			public static readonly string State = "State";
			/// <summary>
			/// The property is called DateHourRegEvent but the column is named DateEvent, so any
			/// query must use this constant and not the property name.
			/// </summary>
			public static readonly string DateHourRegEvent = "DateEvent";
			public static readonly string DocEntry = "DocEntry";
			public static readonly string DataRetorno = "DataRetorno";
			public static readonly string RetornoId = "RetornoId";
			public static readonly string ProtocolNumber = "ProtocolNumber";
			public static readonly string ProvedorSefazId = "ProvedorSefazId";
			public static readonly string XmlDeEnvio = "XmlDeEnvio";
			public static readonly string XmlDeRetorno = "XmlDeRetorno";
			public static readonly string EmailStatusId = "EmailStatusId";
			public static readonly string StatusWebClientId = "StatusWebClientId";
			public static readonly string EmailsEnviados = "EmailsEnviados";
			public static readonly string XmlProcEvento = "XmlProcEvento";
		}

		/// <summary>
		/// Display labels with one entry per FieldsName key, passed as the second argument of the
		/// matching TableAdapterField. Some labels just repeat the column name.
		/// </summary>
		public struct FieldsDescription
		{
			public static readonly string Id = "Código";
			public static readonly string IdProrrogacao = "IdProrrogacao";
			public static readonly string EventId = "Código Evento";
			public static readonly string BatchId = "N° do Lote";
			public static readonly string EnviromentId = "Ambiente";
			public static readonly string ReturnId = "Código do Retorno";
			public static readonly string StatusId = "Status";
			public static readonly string DateAdd = "Data de Adição";
			public static readonly string Hist = "Histórico";
			public static readonly string UserName = "Usuário";
			public static readonly string Machine = "Máquina";
			public static readonly string State = "Estado";
			public static readonly string DocEntry = "DocEntry";
			public static readonly string DataRetorno = "DataRetorno";
			public static readonly string RetornoId = "RetornoId";
			public static readonly string DateHourRegEvent = "Data do Evento";
			public static readonly string ProtocolNumber = "Protocolo";
			public static readonly string ProvedorSefazId = "Provedor SEFAZ";
			public static readonly string XmlDeEnvio = "XML de Envio";
			public static readonly string XmlDeRetorno = "XML de Retorno";
			public static readonly string EmailStatusId = "Status do E-mail";
			public static readonly string StatusWebClientId = "Situação WebClient";
			public static readonly string EmailsEnviados = "EmailsEnviados";
			public static readonly string XmlProcEvento = "XmlProcEvento";
		}

		/// <summary>
		/// Only Id is built with the extra arguments (11, 0, true, true). Every other field takes
		/// just a name, a label and either a DbType or an int.
		/// </summary>
		readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
		readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
		readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
		readonly TableAdapterField m_EnviromentId = new TableAdapterField(FieldsName.EnviromentId, FieldsDescription.EnviromentId, DbType.Int32);
		readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
		readonly TableAdapterField m_ReturnId = new TableAdapterField(FieldsName.ReturnId, FieldsDescription.ReturnId, DbType.Int32);
		/// <summary>
		/// String-backed fields use the overload that takes an int instead of a DbType. The number
		/// differs per column, for example 10 for State and 230 for EmailsEnviados.
		/// </summary>
		readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
		readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
		readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
		readonly TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);
		readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 10);
		/// <summary>
		/// Typed DbType.Date, while DateAdd and DataRetorno use DbType.DateTime. The property still
		/// exposes a full DateTime.
		/// </summary>
		readonly TableAdapterField m_DateHourRegEvent = new TableAdapterField(FieldsName.DateHourRegEvent, FieldsDescription.DateHourRegEvent, DbType.Date);
		readonly TableAdapterField m_ProtocolNumber = new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 200);
		readonly TableAdapterField m_ProvedorSefazId = new TableAdapterField(FieldsName.ProvedorSefazId, FieldsDescription.ProvedorSefazId, DbType.Int32);
		readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32);
		/// <summary>
		/// The three XML columns are binary, so their properties work with byte arrays rather than
		/// strings.
		/// </summary>
		readonly TableAdapterField m_XmlDeEnvio = new TableAdapterField(FieldsName.XmlDeEnvio, FieldsDescription.XmlDeEnvio, DbType.Binary);
		readonly TableAdapterField m_XmlDeRetorno = new TableAdapterField(FieldsName.XmlDeRetorno, FieldsDescription.XmlDeRetorno, DbType.Binary);
		readonly TableAdapterField m_DataRetorno = new TableAdapterField(FieldsName.DataRetorno, FieldsDescription.DataRetorno, DbType.DateTime);
		readonly TableAdapterField m_RetornoId = new TableAdapterField(FieldsName.RetornoId, FieldsDescription.RetornoId, DbType.Int32);
		readonly TableAdapterField m_IdProrrogacao = new TableAdapterField(FieldsName.IdProrrogacao, FieldsDescription.IdProrrogacao, DbType.Int32);
		readonly TableAdapterField m_EmailStatusId = new TableAdapterField(FieldsName.EmailStatusId, FieldsDescription.EmailStatusId, DbType.Int32);
		readonly TableAdapterField m_StatusWebClientId = new TableAdapterField(FieldsName.StatusWebClientId, FieldsDescription.StatusWebClientId, DbType.Int32);
		readonly TableAdapterField m_EmailsEnviados = new TableAdapterField(FieldsName.EmailsEnviados, FieldsDescription.EmailsEnviados, 230);
		readonly TableAdapterField m_XmlProcEvento = new TableAdapterField(FieldsName.XmlProcEvento, FieldsDescription.XmlProcEvento, DbType.Binary);

		public EventProcessHistNfe()
			: base(Definition.TableName, false)
		{ }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public EventProcessHistNfe(EventProcessHistNfe pLetterCorrectionHist)
			: this()
		{
			// The chained this() call runs first, so the table name is already set before CopyBy
			// takes values from pLetterCorrectionHist.
			CopyBy(pLetterCorrectionHist);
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

		public int StatusId
		{
			get { return m_StatusId.GetInt32(); }
			set { m_StatusId.Value = value; }
		}

		/// <summary>
		/// Enum view over StatusId with no storage of its own. The setter converts the enum with
		/// To&lt;int&gt;(). The getter casts the stored int back, so a number with no matching
		/// ProcessStatusEnum member comes back as an unnamed enum value instead of throwing.
		/// </summary>
		public ProcessStatusEnum StatusIdEnum
		{
			get { return (ProcessStatusEnum)StatusId; }
			set { StatusId = value.To<int>(); }
		}

		public string Hist
		{
			get { return m_Hist.GetString(); }
			set { m_Hist.Value = value; }
		}

		public DateTime DateAdd
		{
			get { return m_DateAdd.GetDateTime(); }
			set { m_DateAdd.Value = value; }
		}

		public string UserName
		{
			get { return m_UserName.GetString(); }
			set { m_UserName.Value = value; }
		}

		public string Machine
		{
			get { return m_Machine.GetString(); }
			set { m_Machine.Value = value; }
		}

		public string State
		{
			get { return m_State.GetString(); }
			set { m_State.Value = value; }
		}

		public string ProtocolNumber
		{
			get { return m_ProtocolNumber.GetString(); }
			set { m_ProtocolNumber.Value = value; }
		}

		public DateTime DateHourRegEvent
		{
			get { return m_DateHourRegEvent.GetDateTime(); }
			set { m_DateHourRegEvent.Value = value; }
		}

		public byte[] XmlDeEnvio
		{
			// Returns a new empty array whenever the field holds anything other than a byte array,
			// for example before it has been set. Callers therefore never get null from this
			// getter, although a null assigned through the setter is still passed on to the field.
			get { return (m_XmlDeEnvio.Value as byte[]) ?? new byte[0]; }
			set { m_XmlDeEnvio.Value = value; }
		}

		public byte[] XmlDeRetorno
		{
			// Same empty-array fallback as XmlDeEnvio.
			get { return (m_XmlDeRetorno.Value as byte[]) ?? new byte[0]; }
			set { m_XmlDeRetorno.Value = value; }
		}

		public byte[] XmlProcEvento
		{
			// Same empty-array fallback as XmlDeEnvio.
			get { return (m_XmlProcEvento.Value as byte[]) ?? new byte[0]; }
			set { m_XmlProcEvento.Value = value; }
		}

		public int ProvedorSefazId
		{
			get { return m_ProvedorSefazId.GetInt32(); }
			set { m_ProvedorSefazId.Value = value; }
		}

		public int DocEntry
		{
			get { return m_DocEntry.GetInt32(); }
			set { m_DocEntry.Value = value; }
		}

		public int RetornoId
		{
			get { return m_RetornoId.GetInt32(); }
			set { m_RetornoId.Value = value; }
		}

		public ProvedorSefazEnum ProvedorSefazEnum
		{
			// Enum view over ProvedorSefazId. It has the same cast behaviour as StatusIdEnum, so
			// an undefined number such as 99 reads back as (ProvedorSefazEnum)99.
			get { return (ProvedorSefazEnum)ProvedorSefazId; }
			set { ProvedorSefazId = value.To<int>(); }
		}

		public int IdProrrogacao
		{
			get { return m_IdProrrogacao.GetInt32(); }
			set { m_IdProrrogacao.Value = value; }
		}

		public DateTime? DataRetorno
		{
			// Declared nullable, yet it reads through GetDateTime, the same reader used by the
			// non-nullable DateAdd.
			get { return m_DataRetorno.GetDateTime(); }
			set { m_DataRetorno.Value = value; }
		}

		public int EmailStatusId
		{
			get { return m_EmailStatusId.GetInt32(); }
			set { m_EmailStatusId.Value = value; }
		}

		public EnvioDeEmailStatusEnum EmailStatusIdEnum
		{
			// Enum view over EmailStatusId. Writing EmailStatusIdEnum changes EmailStatusId and
			// the other way round.
			get { return (EnvioDeEmailStatusEnum)EmailStatusId; }
			set { EmailStatusId = value.To<int>(); }
		}

		public int StatusWebClientId
		{
			get { return m_StatusWebClientId.GetInt32(); }
			set { m_StatusWebClientId.Value = value; }
		}

		public StatusWebClientEnum StatusWebClientIdEnum
		{
			// Enum view over StatusWebClientId, with the same two-way cast as the other enum
			// properties.
			get { return (StatusWebClientEnum)StatusWebClientId; }
			set { StatusWebClientId = value.To<int>(); }
		}

		public string EmailsEnviados
		{
			get { return m_EmailsEnviados.GetString(); }
			set { m_EmailsEnviados.Value = value; }
		}

        /// <remarks>
        /// Campo não consta na tabela EventoProcessHistNfe.
        /// </remarks>
		public long ProcessBatchId
        {
            // A plain auto-property with no TableAdapterField behind it, unlike every
            // column-backed property above.
            get;
            set;
        }

        /// <remarks>
        /// Campo não consta na tabela EventoProcessHistNfe.
        /// </remarks>
        public int TipoEvento
        {
            // Also a plain auto-property with no TableAdapterField behind it.
            get;
            set;
        }
    }
}
