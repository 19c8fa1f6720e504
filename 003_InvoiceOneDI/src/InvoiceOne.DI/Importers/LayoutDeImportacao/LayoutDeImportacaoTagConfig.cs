/*
 * Maps rows of the LayoutDeImportacaoTagConfig table, which has a single Tag column and no Id or
 * LayoutId. It is built like the other layout adapters, with a table name, one TableAdapterField
 * and a string property, but it overrides Create.
 */
using Nampula.DI;
using System;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class LayoutDeImportacaoTagConfig : TableAdapter
    {
        /// <summary>
        /// The empty body means a Create call on this adapter returns without doing anything, while
        /// the other adapters in this folder keep the inherited Create.
        /// </summary>
        public override void Create()
        {
            
        }
        #region Constructors

        public LayoutDeImportacaoTagConfig()
            : base(LayoutDeImportacaoTagConfig.Definition.TableName, false)
        {
        }

        public LayoutDeImportacaoTagConfig(LayoutDeImportacaoTagConfig pIntegracaoXmlTagConfig)
            : this()
        {
            CopyBy(pIntegracaoXmlTagConfig);
        }

        #endregion // Constructors

        #region Struct

        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoTagConfig";
        }

        public struct FieldsName
        {
            public static readonly string Tag = "Tag";
        }

        private struct FieldsDescription
        {
            public static readonly string Tag = "Tag";
        }

        #endregion // Struct

        #region Fields

        /// <summary>
        /// This is the only field in this class; it passes 200 where the other adapters' Id fields
        /// pass a DbType.
        /// </summary>
        TableAdapterField m_Tag = new TableAdapterField(FieldsName.Tag, FieldsDescription.Tag, 200);

        #endregion // Fields

        #region Properties

        public String Tag {
            get { return m_Tag.GetString(); }
            set { m_Tag.Value = value; }
        }

        #endregion // Properties
    }
}
