/*
 * Maps rows of the LayoutDeImportacaoTag table: each row holds one Tag text tied to a LayoutId,
 * plus its own Id. It has three columns, each a TableAdapterField built from the names and labels
 * in the nested structs. The properties read them with typed getters and write to Value, so the
 * field objects hold all of the row's state.
 */
using Nampula.DI;
using System;
using System.Data;


namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class LayoutDeImportacaoTag : TableAdapter
    {
        #region Constructors

        public LayoutDeImportacaoTag()
            : base(LayoutDeImportacaoTag.Definition.TableName, false)
        {
        }

        /// <summary>
        /// Calls the parameterless constructor before CopyBy, so the base already has the table
        /// name when the source instance is applied.
        /// </summary>
        public LayoutDeImportacaoTag(LayoutDeImportacaoTag pIntegracaoXmlTagPadrao)
            : this()
        {
            CopyBy(pIntegracaoXmlTagPadrao);
        }

        #endregion // Constructors

        #region Struct

        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoTag";
        }

        /// <summary>
        /// Names passed to the TableAdapterField declarations below; each property is bound through
        /// the field built from one of these.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LayoutId = "LayoutId";
            public static readonly string Tag = "Tag";
        }

        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LayoutId = "Código do Layout";
            public static readonly string Tag = "Tag";
        }

        #endregion // Struct

        #region Fields

        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        TableAdapterField m_LayoutId = new TableAdapterField(FieldsName.LayoutId, FieldsDescription.LayoutId, DbType.Int64);
        /// <summary>
        /// Tag passes 500 where the other fields pass a DbType, the same value Caminho uses in
        /// LayoutDeImportacaoCampos.
        /// </summary>
        TableAdapterField m_Tag = new TableAdapterField(FieldsName.Tag, FieldsDescription.Tag, 500);

        #endregion // Fields

        #region Properties

        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public Int64 LayoutId
        {
            get { return m_LayoutId.GetInt64(); }
            set { m_LayoutId.Value = value; }
        }

        public String Tag
        {
            get { return m_Tag.GetString(); }
            set { m_Tag.Value = value; }
        }
        #endregion // Properties
    }
}
