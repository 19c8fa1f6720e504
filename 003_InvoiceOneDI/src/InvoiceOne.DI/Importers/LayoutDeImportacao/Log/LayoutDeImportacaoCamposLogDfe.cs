/*
 * Describes one row of the LayoutDeImportacaoCamposLogDfe table as a TableAdapter. A row has an
 * id, a LogId, a field name under Campo, an XML path under Caminho, and the Adicionado and
 * Removido flags. It follows the same pattern as the user-field log class, without a Tabela
 * column. TableAdapterField objects hold the values, the typed properties wrap their Get methods
 * and Value, and the parameterless constructor gives the table name to the base class.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class LayoutDeImportacaoCamposLogDfe : TableAdapter
    {
        public struct Definition
		{
            public static readonly string TableName = "LayoutDeImportacaoCamposLogDfe";
		}

		/// <summary>
		/// Column names that the fields below are built from, the same set as the user-field log
		/// class apart from Campo and Caminho and the missing Tabela.
		/// </summary>
		public struct FieldsName
		{
            public static readonly string Id = "Id";
            public static readonly string LogId = "LogId";
            public static readonly string Campo = "Campo";
            public static readonly string Caminho = "Caminho";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Private captions, one for each column name above.
        /// </summary>
        private struct FieldsDescription
		{
			public static readonly string Id = "Código";
            public static readonly string LogId = "Cpodigo do Log";
            public static readonly string Campo = "Campo NF-e";
            public static readonly string Caminho = "Tag do Xml";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Id uses the same extra arguments as the Id of the user-field log table.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);

        private readonly TableAdapterField m_LogId = new TableAdapterField(FieldsName.LogId, FieldsDescription.LogId, DbType.Int64);

        /// <summary>
        /// Campo and Caminho pass a number where the other fields pass a DbType, and they are read
        /// back with GetString.
        /// </summary>
        private readonly TableAdapterField m_Campo = new TableAdapterField(FieldsName.Campo, FieldsDescription.Campo, 200);

        private readonly TableAdapterField m_Caminho = new TableAdapterField(FieldsName.Caminho, FieldsDescription.Caminho, 500);

        private readonly TableAdapterField m_Adicionado = new TableAdapterField(FieldsName.Adicionado, FieldsDescription.Adicionado, DbType.Boolean);

        private readonly TableAdapterField m_Removido = new TableAdapterField(FieldsName.Removido, FieldsDescription.Removido, DbType.Boolean);

        /// <summary>
        /// Both constructors pass through here, so the table name reaches the base class before any
        /// field is used.
        /// </summary>
        public LayoutDeImportacaoCamposLogDfe() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// this() runs before CopyBy, so the base class already has the table name when the source
        /// row's values are copied in.
        /// </summary>
        public LayoutDeImportacaoCamposLogDfe(LayoutDeImportacaoCamposLogDfe pIntegracaoXmlLinha) : this()
        {
            this.CopyBy(pIntegracaoXmlLinha);
        }

        /// <summary>
		/// Identificador da tabela(Tipo: INT64)
		/// </summary>
		public long Id
        {
            get
            {
                return m_Id.GetInt64();
            }
            set
            {
                m_Id.Value = value;
            }
        }

        /// <summary>
        /// Identificador do log(Tipo: INT64)
        /// </summary>
        public long LogId
        {
            get
            {
                // LogId is read as Int64, the same type as Id.
                return m_LogId.GetInt64();
            }
            set
            {
                m_LogId.Value = value;
            }
        }

        /// <summary>
		/// Campo NFe(Tipo: Varchar)
		/// </summary>
		public string Campo
        {
            get
            {
                return m_Campo.GetString();
            }
            set
            {
                m_Campo.Value = value;
            }
        }

        /// <summary>
		/// Tag Xml(Tipo: Varchar)
		/// </summary>
		public string Caminho
        {
            get
            {
                return m_Caminho.GetString();
            }
            set
            {
                m_Caminho.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Boolean)
		/// </summary>
		public bool Adicionado
        {
            get
            {
                // Reads the flag through GetBool; the setter stores the bool directly as the
                // field's Value.
                return m_Adicionado.GetBool();
            }
            set
            {
                m_Adicionado.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: Boolean)
        /// </summary>
        public bool Removido
        {
            get
            {
                return m_Removido.GetBool();
            }
            set
            {
                // Removido is set on its own, and neither flag's setter changes the other.
                m_Removido.Value = value;
            }
        }

    }



}
