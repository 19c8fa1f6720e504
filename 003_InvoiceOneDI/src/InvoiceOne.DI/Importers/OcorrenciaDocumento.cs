/*
 * Describes one row of the OcorrenciaDocumento table: an integer ID, a description of up to 200
 * characters, a flag saying whether a comment is required and an inactive flag. Each property
 * reads or writes its TableAdapterField, and the copy constructor builds a fresh instance before
 * copying values from another.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Data;
using System.Text;

namespace InvoiceOne.DI.Importers
{
    public class OcorrenciaDocumento : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "OcorrenciaDocumento";
        }

        /// <summary>
        /// Each field takes its column name from FieldsName and its caption from FieldsDescription.
        /// </summary>
        readonly TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, FieldsDescription.ID, DbType.Int32, 11, 0, true, true);
        readonly TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 200);
        readonly TableAdapterField m_ComentarioObrigatorio = new TableAdapterField(FieldsName.ComentarioObrigatorio, FieldsDescription.ComentarioObrigatorio, DbType.Boolean);
        readonly TableAdapterField m_Inativo = new TableAdapterField(FieldsName.Inativo, FieldsDescription.Inativo, DbType.Boolean);

        public OcorrenciaDocumento() : base(Definition.TableName)
        {
        }

        /// <summary>
        /// Chaining to this() sets the table name through the base constructor before CopyBy copies
        /// the source's values.
        /// </summary>
        public OcorrenciaDocumento(OcorrenciaDocumento pOcorrenciaDocumento)
            : this()
        {
            CopyBy(pOcorrenciaDocumento);
        }

        public Int32 ID
        {
            get
            {
                return m_ID.GetInt32();
            }
            set
            {
                m_ID.Value = value;
            }
        }

        public String Descricao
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
        /// Read through GetBoolean, as is Inativo.
        /// </summary>
        public Boolean ComentarioObrigatorio
        {
            get
            {
                return m_ComentarioObrigatorio.GetBoolean();
            }
            set
            {
                m_ComentarioObrigatorio.Value = value;
            }
        }

        public Boolean Inativo
        {
            get
            {
                return m_Inativo.GetBoolean();
            }
            set
            {
                m_Inativo.Value = value;
            }
        }

        public struct FieldsName
        {
            public static readonly string ID = "ID";
            public static readonly string EntityId = "EntityId";
            public static readonly string Descricao = "Descricao";
            public static readonly string ComentarioObrigatorio = "ComentarioObrigatorio";
            public static readonly string Inativo = "Inativo";
        }

        /// <summary>
        /// Captions shown to users; they may hold accented text while the column names stay plain.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string ID = "ID";
            public static readonly string Descricao = "Descrição";
            public static readonly string ComentarioObrigatorio = "Comentário Obrigatório";
            public static readonly string Inativo = "Inativo";
        }
    }
}
