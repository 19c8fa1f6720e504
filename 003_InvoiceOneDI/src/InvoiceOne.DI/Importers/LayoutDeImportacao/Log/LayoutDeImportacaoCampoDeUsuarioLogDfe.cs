/*
 * Describes one row of the LayoutDeImportacaoCampoDeUsuarioLogDfe table as a TableAdapter. A row
 * has an id, a LogId, a Tabela number, a user field name, an XML path and the two flags Adicionado
 * and Removido. Each column is a TableAdapterField built from a public column name and a private
 * caption. The typed properties read a field through its matching Get method and write it through
 * Value, so the row's data lives in those field objects rather than in backing variables. The
 * parameterless constructor hands the table name to the base class, and the copy constructor runs
 * it before copying.
 */
using System;
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class LayoutDeImportacaoCampoDeUsuarioLogDfe : TableAdapter
    {
        /// <summary>
        /// Holds the table name that the parameterless constructor passes to the base class.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoCampoDeUsuarioLogDfe";
        }

        /// <summary>
        /// Column names that the TableAdapterField objects below are built from, so changing a
        /// value here changes the column that field maps to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LogId = "LogId";
            public static readonly string Tabela = "Tabela";
            public static readonly string NomeCampo = "NomeCampo";
            public static readonly string CaminhoXml = "CaminhoXml";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Captions paired one to one with the column names above, kept private to this class.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LogId = "Cpodigo do Log";
            public static readonly string Tabela = "Tabela";
            public static readonly string NomeCampo = "Campo de Usuário";
            public static readonly string CaminhoXml = "Caminho do Xml";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Id is the only field built with numeric and boolean arguments beyond its name, caption
        /// and type.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0,
                true, true);

        private readonly TableAdapterField m_LogId = new TableAdapterField(FieldsName.LogId, FieldsDescription.LogId, DbType.Int64);

        private readonly TableAdapterField m_Tabela = new TableAdapterField(FieldsName.Tabela, FieldsDescription.Tabela, DbType.Int32);

        /// <summary>
        /// NomeCampo and CaminhoXml pass a number where the other fields pass a DbType, and their
        /// properties read them back with GetString.
        /// </summary>
        private readonly TableAdapterField m_NomeCampo = new TableAdapterField(FieldsName.NomeCampo, FieldsDescription.NomeCampo, 200);

        private readonly TableAdapterField m_CaminhoXml = new TableAdapterField(FieldsName.CaminhoXml, FieldsDescription.CaminhoXml, 500);

        private readonly TableAdapterField m_Adicionado = new TableAdapterField(FieldsName.Adicionado, FieldsDescription.Adicionado, DbType.Boolean);

        private readonly TableAdapterField m_Removido = new TableAdapterField(FieldsName.Removido, FieldsDescription.Removido, DbType.Boolean);

        /// <summary>
        /// Both constructors end up here, so this is the one place where the table name and the
        /// false flag reach the base class.
        /// </summary>
        public LayoutDeImportacaoCampoDeUsuarioLogDfe() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Runs this() first so the base class has the table name before CopyBy fills the fields
        /// from the given row.
        /// </summary>
        public LayoutDeImportacaoCampoDeUsuarioLogDfe(LayoutDeImportacaoCampoDeUsuarioLogDfe pLayoutDeImportacaoCampoDeUsuarioLogDfe) : this()
        {
            this.CopyBy(pLayoutDeImportacaoCampoDeUsuarioLogDfe);
        }

        /// <summary>
		/// Identificador da tabela (Tipo: INT64)
		/// </summary>
		public long Id
        {
            get
            {
                // The value comes from the field object through GetInt64, not from a local
                // variable.
                return m_Id.GetInt64();
            }
            set
            {
                m_Id.Value = value;
            }
        }

        /// <summary>
        /// Identificador do log (Tipo: INT64)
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
		public int Tabela
        {
            get
            {
                // Tabela is read as Int32, unlike Id and LogId, which are Int64.
                return m_Tabela.GetInt32();
            }
            set
            {
                m_Tabela.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string NomeCampo
        {
            get
            {
                return m_NomeCampo.GetString();
            }
            set
            {
                m_NomeCampo.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string CaminhoXml
        {
            get
            {
                // The XML path is read as a string, like NomeCampo.
                return m_CaminhoXml.GetString();
            }
            set
            {
                m_CaminhoXml.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: Boolean)
        /// </summary>
        public bool Adicionado
        {
            get
            {
                // Adicionado and Removido are separate boolean columns, and nothing in this class
                // stops both from being true.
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
                // Setting Removido leaves Adicionado untouched.
                m_Removido.Value = value;
            }
        }

    }



}
