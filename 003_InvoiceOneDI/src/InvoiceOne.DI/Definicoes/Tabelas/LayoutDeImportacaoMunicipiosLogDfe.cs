/*
 * Maps one row of LayoutDeImportacaoMunicipiosLogDfe: an IBGE municipality code, its name and the
 * Adicionado and Removido flags, tied to a log entry by LogId. FieldsName gives the column names
 * and FieldsDescription the labels for the TableAdapterField objects that hold the values.
 * LogDoLayoutDfe loads rows whose LogId equals its Id into IntegracaoMunicipio.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class LayoutDeImportacaoMunicipiosLogDfe : TableAdapter
    {
        public struct Definition
		{
            public static readonly string TableName = "LayoutDeImportacaoMunicipiosLogDfe";
		}

		/// <summary>
		/// LogDoLayoutDfe builds its filter from FieldsName.LogId, so this string is the column
		/// that filter targets.
		/// </summary>
		public struct FieldsName
		{
            public static readonly string Id = "Id";
            public static readonly string LogId = "LogId";
            public static readonly string Ibge = "Ibge";
            public static readonly string Descricao = "Descricao";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        private struct FieldsDescription
		{
			public static readonly string Id = "Código";
            public static readonly string LogId = "Cpodigo do Log";
            public static readonly string Ibge = "Código IBGE";
            public static readonly string Descricao = "Município";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Id is declared with the longer overload and extra arguments that no other column here
        /// uses.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);

        private readonly TableAdapterField m_LogId = new TableAdapterField(FieldsName.LogId, FieldsDescription.LogId, DbType.Int64);

        /// <summary>
        /// Ibge is stored as Int32, so the code is held as a number and any leading zeros of a
        /// written form are not kept.
        /// </summary>
        private readonly TableAdapterField m_Ibge = new TableAdapterField(FieldsName.Ibge, FieldsDescription.Ibge, DbType.Int32);

        /// <summary>
        /// Descricao passes 100 through the number overload, smaller than the 200 and 500 used by
        /// the text columns of the sibling log tables.
        /// </summary>
        private readonly TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);

        private readonly TableAdapterField m_Adicionado = new TableAdapterField(FieldsName.Adicionado, FieldsDescription.Adicionado, DbType.Boolean);

        private readonly TableAdapterField m_Removido = new TableAdapterField(FieldsName.Removido, FieldsDescription.Removido, DbType.Boolean);

        /// <summary>
        /// Field initializers complete before this base call, so all six fields exist when the base
        /// constructor receives the table name.
        /// </summary>
        public LayoutDeImportacaoMunicipiosLogDfe() : base(Definition.TableName, false)
        {
        }

        public LayoutDeImportacaoMunicipiosLogDfe(LayoutDeImportacaoMunicipiosLogDfe pIntegracaoXmlMunicipios) : this()
        {
            // this() sets up the fields first; only then is CopyBy called with the source row.
            this.CopyBy(pIntegracaoXmlMunicipios);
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
                return m_LogId.GetInt64();
            }
            set
            {
                m_LogId.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: INT32)
		/// </summary>
		public int Ibge
        {
            get
            {
                // GetInt32 converts whatever m_Ibge holds when read; the setter boxes the int into
                // Value.
                return m_Ibge.GetInt32();
            }
            set
            {
                m_Ibge.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string Descricao
        {
            get
            {
                return m_Descricao.GetString();
            }
            set
            {
                m_Descricao.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Boolean)
		/// </summary>
		public bool Adicionado
        {
            get
            {
                // The two flags are independent Boolean columns, and the class does not prevent
                // both being set.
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
                m_Removido.Value = value;
            }
        }

    }

}
