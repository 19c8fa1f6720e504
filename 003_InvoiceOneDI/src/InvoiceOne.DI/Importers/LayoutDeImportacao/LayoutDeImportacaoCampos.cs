/*
 * Maps rows of the LayoutDeImportacaoCampos table onto typed properties: each row links a Campo
 * text to a Caminho text under a LayoutId and has its own Id. The columns are held as
 * TableAdapterField objects, and the properties only read them through typed getters and write to
 * their Value. All row state therefore lives in those four field objects, not in the properties.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class LayoutDeImportacaoCampos : TableAdapter
    {
        #region Constructors

        public LayoutDeImportacaoCampos()
            : base(LayoutDeImportacaoCampos.Definition.TableName, false)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the table name is passed to the base
        /// before CopyBy is applied to the source instance.
        /// </summary>
        public LayoutDeImportacaoCampos(LayoutDeImportacaoCampos pIntegracaoXmlLinha)
            : this()
        {
            CopyBy(pIntegracaoXmlLinha);
        }

        #endregion // Constructors

        #region Struct

        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoCampos";
        }

        /// <summary>
        /// Each entry is the name passed to the matching TableAdapterField below, so changing a
        /// string here changes the name that property is bound to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LayoutId = "LayoutId";
            public static readonly string Campo = "Campo";
            public static readonly string Caminho = "Caminho";
        }

        /// <summary>
        /// Private labels paired with each name; only the field declarations in this class use
        /// them.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LayoutId = "Código do Layout";
            public static readonly string Campo = "Campo NF";
            public static readonly string Caminho = "Tag do XML";
        }

        #endregion // Struct

        #region Fields

        /// <summary>
        /// Id is the only field built with the longer overload (DbType.Int64, 11, 0, true, true);
        /// the other adapters in this folder declare their Id the same way.
        /// </summary>
        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        TableAdapterField m_LayoutId = new TableAdapterField(FieldsName.LayoutId, FieldsDescription.LayoutId, DbType.Int64);
        /// <summary>
        /// Campo and Caminho pass an integer (200 and 500) instead of a DbType.
        /// </summary>
        TableAdapterField m_Campo = new TableAdapterField(FieldsName.Campo, FieldsDescription.Campo, 200);
        TableAdapterField m_Caminho = new TableAdapterField(FieldsName.Caminho, FieldsDescription.Caminho, 500);

        #endregion // Fields

        #region Properties

        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public Int64 LayoutId {
            get { return m_LayoutId.GetInt64(); }
            set { m_LayoutId.Value = value; }
        }

        public String Campo {
            get { return m_Campo.GetString(); }
            set { m_Campo.Value = value; }
        }

        public String Caminho
        {
            get { return m_Caminho.GetString(); }
            set { m_Caminho.Value = value; }
        }
        
        #endregion // Properties
    }
}
