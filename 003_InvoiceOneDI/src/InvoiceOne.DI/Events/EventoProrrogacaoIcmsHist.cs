/*
 * Holds one row of the EventoProrrogacaoIcmsHist table as typed properties on top of TableAdapter,
 * which receives the table name through the constructor. Each private TableAdapterField carries a
 * column name from FieldsName, a label from FieldsDescription, a data type and the row's current
 * value. Most properties read their field through a typed getter and write by assigning Value. The
 * two byte[] properties read Value directly and fall back to an empty array. Besides ids, status
 * and dates, a row keeps text columns for a history message, protocol, user and machine, plus two
 * binary columns.
 */
using Nampula.DI;
using System;

namespace InvoiceOne.DI.Events
{
    public class EventoProrrogacaoIcmsHist : TableAdapter
    {
        /// <summary>
        /// Id is the only field built with the longer constructor form, passing 11, 0 and two true
        /// flags after name, label and type, which sets it apart from the plain Int32 columns
        /// below.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_Status = new TableAdapterField(FieldsName.Status, FieldsDescription.Status, System.Data.DbType.Int32);
        private readonly TableAdapterField m_IdProrrogacao = new TableAdapterField(FieldsName.IdProrrogacao, FieldsDescription.IdProrrogacao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DataInclusao = new TableAdapterField(FieldsName.DataInclusao, FieldsDescription.DataInclusao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_DataRetorno = new TableAdapterField(FieldsName.DataRetorno, FieldsDescription.DataRetorno, System.Data.DbType.DateTime);
        /// <summary>
        /// Text columns such as Hist pass an integer size instead of a DbType: 250 here, then 120,
        /// 100 and 100 for Protocolo, Usuario and Maquina below.
        /// </summary>
        private readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 250);
        private readonly TableAdapterField m_RetornoId = new TableAdapterField(FieldsName.RetornoId, FieldsDescription.RetornoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_Protocolo = new TableAdapterField(FieldsName.Protocolo, FieldsDescription.Protocolo, 120);
        private readonly TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, FieldsDescription.Usuario, 100);
        private readonly TableAdapterField m_Maquina = new TableAdapterField(FieldsName.Maquina, FieldsDescription.Maquina, 100);
        private readonly TableAdapterField m_ProvedorSefazId = new TableAdapterField(FieldsName.ProvedorSefazId, FieldsDescription.ProvedorSefazId, System.Data.DbType.Int32);
        /// <summary>
        /// Both XML columns are declared as DbType.Binary, so their content is held as raw bytes
        /// and exposed as byte[] rather than string.
        /// </summary>
        private readonly TableAdapterField m_XmlDeEnvio = new TableAdapterField(FieldsName.XmlDeEnvio, FieldsDescription.XmlDeEnvio, System.Data.DbType.Binary);
        private readonly TableAdapterField m_XmlDeRetorno = new TableAdapterField(FieldsName.XmlDeRetorno, FieldsDescription.XmlDeRetorno, System.Data.DbType.Binary);

        /// <summary>
        /// Binds the adapter to the table named in Definition.TableName; the false argument is
        /// handed to the TableAdapter constructor unchanged.
        /// </summary>
        public EventoProrrogacaoIcmsHist() : base(Definition.TableName, false) { }

        /// <summary>
        /// Runs the parameterless constructor first, so the table binding and every field object
        /// exist before CopyBy receives the source record.
        /// </summary>
        public EventoProrrogacaoIcmsHist(EventoProrrogacaoIcmsHist pExtensionSuspensionHist) : this()
        {
            CopyBy(pExtensionSuspensionHist);
        }

        public int Id
        {
            // GetInt32 converts the stored value on read, while the setter stores the int as is;
            // the other int, string and DateTime properties follow the same read-convert,
            // write-raw pattern.
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int IdProrrogacao
        {
            get => m_IdProrrogacao.GetInt32();
            set => m_IdProrrogacao.Value = value;
        }

        public int DocEntry
        {
            get => m_DocEntry.GetInt32();
            set => m_DocEntry.Value = value;
        }

        public int EventId
        {
            get => m_EventId.GetInt32();
            set => m_EventId.Value = value;
        }

        public int Status
        {
            get => m_Status.GetInt32();
            set => m_Status.Value = value;
        }

        public DateTime DataInclusao
        {
            get => m_DataInclusao.GetDateTime();
            set => m_DataInclusao.Value = value;
        }

        public DateTime? DataRetorno
        {
            // The property type is nullable, and assigning null stores null into the field's
            // Value; reads still go through GetDateTime, as DataInclusao does.
            get => m_DataRetorno.GetDateTime();
            set => m_DataRetorno.Value = value;
        }

        public string Hist
        {
            get => m_Hist.GetString();
            set => m_Hist.Value = value;
        }

        public int RetornoId
        {
            get => m_RetornoId.GetInt32();
            set => m_RetornoId.Value = value;
        }

        public string Protocolo
        {
            get => m_Protocolo.GetString();
            set => m_Protocolo.Value = value;
        }

        public string Usuario
        {
            get => m_Usuario.GetString();
            set => m_Usuario.Value = value;
        }

        public string Maquina
        {
            get => m_Maquina.GetString();
            set => m_Maquina.Value = value;
        }

        public int ProvedorSefazId
        {
            get => m_ProvedorSefazId.GetInt32();
            set => m_ProvedorSefazId.Value = value;
        }

        public byte[] XmlDeEnvio
        {
            // The as byte[] cast yields null when Value is unset or holds anything other than a
            // byte array, and ?? then returns a new zero-length array, so callers never get null;
            // each such read allocates a fresh empty array.
            get => m_XmlDeEnvio.Value as byte[] ?? new byte[0];
            // The setter does no such substitution: null is stored as null, and the empty array
            // appears only on read.
            set => m_XmlDeEnvio.Value = value;
        }

        public byte[] XmlDeRetorno
        {
            // Same fallback as XmlDeEnvio: an unset or non-byte[] value reads as a new empty
            // array.
            get => m_XmlDeRetorno.Value as byte[] ?? new byte[0];
            set => m_XmlDeRetorno.Value = value;
        }

        /// <summary>
        /// Definition, FieldsName and FieldsDescription are structs used only as holders of static
        /// strings, and their instances carry no data.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Passed to the base constructor, so changing it changes which table the adapter works
            /// on.
            /// </summary>
            public static readonly string TableName = "EventoProrrogacaoIcmsHist";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column names the fields above are constructed with; each entry is used by exactly
            /// one field, so a value here must match its table column.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdProrrogacao = "IdProrrogacao";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string EventId = "EventId";
            public static readonly string Status = "Status";
            public static readonly string DataInclusao = "DataInclusao";
            public static readonly string DataRetorno = "DataRetorno";
            public static readonly string Hist = "Hist";
            public static readonly string RetornoId = "RetornoId";
            public static readonly string Protocolo = "Protocolo";
            public static readonly string Usuario = "Usuario";
            public static readonly string Maquina = "Maquina";
            public static readonly string ProvedorSefazId = "ProvedorSefazId";
            public static readonly string XmlDeEnvio = "XmlDeEnvio";
            public static readonly string XmlDeRetorno = "XmlDeRetorno";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Human-readable Portuguese labels paired with each column; several simply repeat the
            /// column name.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdProrrogacao = "IdProrrogacao";
            public static readonly string DocEntry = "Nº Documento";
            public static readonly string EventId = "Evento";
            public static readonly string Status = "Status";
            public static readonly string DataInclusao = "Data de Inclusao";
            public static readonly string DataRetorno = "Data de Retorno";
            public static readonly string Hist = "Histórico";
            public static readonly string RetornoId = "Código do Retorno";
            public static readonly string Protocolo = "Protocolo";
            public static readonly string Usuario = "Nome de Usuário";
            public static readonly string Maquina = "Nome da Máquina";
            public static readonly string ProvedorSefazId = "Provedor SEFAZ";
            public static readonly string XmlDeEnvio = "XmlDeEnvio";
            public static readonly string XmlDeRetorno = "XmlDeRetorno";
        }
    }
}
