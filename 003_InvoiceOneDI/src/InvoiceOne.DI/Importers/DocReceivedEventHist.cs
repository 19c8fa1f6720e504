/*
 * Maps one row of the DocReceivedEventHist table: a history entry recording an event against a
 * received document, with its status, free-text history, NSU code, event protocol and code, who
 * and where it was added, and the sent and returned XML as binary. Each column is a private
 * TableAdapterField built from the FieldsName and FieldsDescription constants and exposed through
 * a typed property. EventId and StatusId also have enum views that convert to and from the stored
 * integer, and the XML properties turn a missing value into an empty array.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Text;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedEventHist : TableAdapter
    {
        #region Construtor
        public DocReceivedEventHist() : base(Definition.TableName, false) { }
        /// <summary>
        /// The copy constructor chains to this() so the table name is bound before CopyBy copies
        /// the source's values in.
        /// </summary>
        public DocReceivedEventHist(DocReceivedEventHist pDocReceivedEventHist) : this() { CopyBy(pDocReceivedEventHist); }
        #endregion

        #region Propriedades

        /// <summary>
        /// Only Id uses the longer constructor form with DbType.Int32, 11, 0, true, true; the other
        /// columns give a DbType or, for text, a number such as 4000, 200, 100 or 20.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        private readonly TableAdapterField m_DocReceivedId = new TableAdapterField(FieldsName.DocReceivedId, FieldsDescription.DocReceivedId, DbType.Int32);
        public int DocReceivedId
        {
            get { return m_DocReceivedId.GetInt32(); }
            set { m_DocReceivedId.Value = value; }
        }

        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
        public int EventId
        {
            get { return m_EventId.GetInt32(); }
            set { m_EventId.Value = value; }
        }

        /// <summary>
        /// EventIdEnum is a view over EventId, not a separate column. The getter is a plain cast,
        /// which does not check the value: any stored integer with no matching member yields an
        /// unnamed enum value rather than an exception. The setter stores value.To&lt;int&gt;(),
        /// the member's integer.
        /// </summary>
        public DocReceivedEventEnum EventIdEnum
        {
            get { return (DocReceivedEventEnum)EventId; }
            set { EventId = value.To<int>(); }
        }

        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }
        /// <summary>
        /// Same rule as EventIdEnum: StatusIdEnum reads and writes StatusId, and an undefined
        /// integer casts without error.
        /// </summary>
        public DocReceivedStatusEnum StatusIdEnum
        {
            get { return (DocReceivedStatusEnum)StatusId; }
            set { StatusId = value.To<int>(); }
        }

        private readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
        public string Hist
        {
            get { return m_Hist.GetString(); }
            set { m_Hist.Value = value; }
        }

        private readonly TableAdapterField m_CdNsu = new TableAdapterField(FieldsName.CdNsu, FieldsDescription.CdNsu, 20);
        public string CdNsu
        {
            get { return m_CdNsu.GetString(); }
            set { m_CdNsu.Value = value; }
        }

        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        private readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        private readonly TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);
        public string Machine
        {
            get { return m_Machine.GetString(); }
            set { m_Machine.Value = value; }
        }

        private readonly TableAdapterField m_XmlFileEnv = new TableAdapterField(FieldsName.XmlFileEnv, FieldsDescription.XmlFileEnv, DbType.Binary);
        public byte[] XmlFileEnv
        {
            // When Value is null or is not a byte[], the as cast gives null and the getter returns
            // a new empty array, so callers never get null; assigning null and reading back
            // therefore yields a zero-length array.
            get { return (m_XmlFileEnv.Value as byte[]) ?? new byte[] { }; }
            set { m_XmlFileEnv.Value = value; }
        }

        private readonly TableAdapterField m_XmlFileRet = new TableAdapterField(FieldsName.XmlFileRet, FieldsDescription.XmlFileRet, DbType.Binary);
        public byte[] XmlFileRet
        {
            // XmlFileRet follows the same rule as XmlFileEnv for the returned XML.
            get { return (m_XmlFileRet.Value as byte[]) ?? new byte[] { }; }
            set { m_XmlFileRet.Value = value; }
        }

        private readonly TableAdapterField m_ProtocoloEvento = new TableAdapterField(FieldsName.ProtocoloEvento, FieldsDescription.ProtocoloEvento, 100);
        public string ProtocoloEvento
        {
            get { return m_ProtocoloEvento.GetString(); }
            set { m_ProtocoloEvento.Value = value; }
        }

        /// <summary>
        /// CodigoDoEvento is a separate integer column from EventId; nothing in this class keeps
        /// the two in step.
        /// </summary>
        private readonly TableAdapterField m_CodigoDoEvento = new TableAdapterField(FieldsName.CodigoDoEvento, FieldsDescription.CodigoDoEvento, DbType.Int32);
        public int CodigoDoEvento
        {
            get { return m_CodigoDoEvento.GetInt32(); }
            set { m_CodigoDoEvento.Value = value; }
        }

        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public partial struct Definition
        {
            public static readonly string TableName = "DocReceivedEventHist";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public partial struct FieldsName
        {
            /// <summary>
            /// These names are the column identifiers; their order here differs from the property
            /// order and does not affect the mapping, since each field picks its constant by name.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "DocReceivedId";
            public static readonly string EventId = "EventId";
            public static readonly string StatusId = "StatusId";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string Hist = "Hist";
            public static readonly string CdNsu = "CdNsu";
            public static readonly string UserName = "UserName";
            public static readonly string Machine = "Machine";
            public static readonly string XmlFileEnv = "XmlFileEnv";
            public static readonly string XmlFileRet = "XmlFileRet";
            public static readonly string ProtocoloEvento = "ProtocoloEvento";
            public static readonly string CodigoDoEvento = "CodigoDoEvento";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public partial struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "Id Documento";
            public static readonly string EventId = "Evento";
            public static readonly string StatusId = "Status";
            public static readonly string DateAdd = "Data de Inclusão";
            public static readonly string Hist = "Histórico";
            public static readonly string CdNsu = "Código NSU";
            public static readonly string UserName = "Nome do Usuário";
            public static readonly string Machine = "Nome da Máquina";
            public static readonly string XmlFileEnv = "Xml de Envio";
            public static readonly string XmlFileRet = "Xml de Retorno";
            public static readonly string ProtocoloEvento = "Protocolo do Evento";
            public static readonly string CodigoDoEvento = "Codigo Evento";
        }
        #endregion
    }
}
