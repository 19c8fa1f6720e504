/*
 * Maps one row of LayoutDeImportacaoTagLogDfe: an XML tag string, a Padrao flag and the Adicionado
 * and Removido flags, grouped under a log entry by LogId. Each column is a TableAdapterField named
 * from FieldsName and labelled from FieldsDescription, and the properties read and write those
 * objects. LogDoLayoutDfe puts the rows whose LogId matches its Id into IntegracaoTag.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
   public class LayoutDeImportacaoTagLogDfe : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoTagLogDfe";
        }

        /// <summary>
        /// The LogId entry is the column LogDoLayoutDfe filters on when it fills IntegracaoTag.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LogId = "LogId";
            public static readonly string Tag = "Tag";
            public static readonly string Padrao = "Padrao";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LogId = "Cpodigo do Log";
            public static readonly string Tag = "Tag";
            public static readonly string Padrao = "Padrão";
            public static readonly string Adicionado = "Adicionado";
            public static readonly string Removido = "Removido";
        }

        /// <summary>
        /// Id is the one column created with the longer overload; the rest pass only a DbType or a
        /// number.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11,
                0, true, true);

        private readonly TableAdapterField m_LogId = new TableAdapterField(FieldsName.LogId, FieldsDescription.LogId, DbType.Int64);

        /// <summary>
        /// Tag uses the number overload with 500 and no DbType, the same value CaminhoXml and
        /// Caminho use in the sibling log classes.
        /// </summary>
        private readonly TableAdapterField m_Tag = new TableAdapterField(FieldsName.Tag, FieldsDescription.Tag, 500);

        /// <summary>
        /// Padrao is a Boolean column of its own, separate from Adicionado and Removido.
        /// </summary>
        private readonly TableAdapterField m_Padrao = new TableAdapterField(FieldsName.Padrao, FieldsDescription.Padrao, DbType.Boolean);

        private readonly TableAdapterField m_Adicionado = new TableAdapterField(FieldsName.Adicionado, FieldsDescription.Adicionado, DbType.Boolean);

        private readonly TableAdapterField m_Removido = new TableAdapterField(FieldsName.Removido, FieldsDescription.Removido, DbType.Boolean);

        /// <summary>
        /// Because field initializers run ahead of this base call, all six fields are built before
        /// the base constructor sees the table name.
        /// </summary>
        public LayoutDeImportacaoTagLogDfe() : base(Definition.TableName, false)
        {
        }

        public LayoutDeImportacaoTagLogDfe(LayoutDeImportacaoTagLogDfe pIntegracaoXmlTagPadrao) : this()
        {
            // Runs the default constructor before CopyBy, so the copy target has its fields in
            // place.
            this.CopyBy(pIntegracaoXmlTagPadrao);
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
		/// (Tipo: Varchar)
		/// </summary>
		public string Tag
        {
            get
            {
                // No backing field: reads convert m_Tag's value with GetString and writes
                // overwrite it.
                return m_Tag.GetString();
            }
            set
            {
                m_Tag.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Boolean)
		/// </summary>
		public bool Padrao
        {
            get
            {
                // GetBool converts the stored Padrao value on each read; the setter boxes the bool
                // into Value.
                return m_Padrao.GetBool();
            }
            set
            {
                m_Padrao.Value = value;
            }
        }


        /// <summary>
		/// (Tipo: Boolean)
		/// </summary>
		public bool Adicionado
        {
            get
            {
                // Adicionado, like Removido, is a separate column; a row can have either, both or
                // neither set.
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
