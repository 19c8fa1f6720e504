/*
 * Maps one row of the DocFretExpenses table: an expense amount with a description, tied to a
 * received document and a company. Each property reads and writes through a private
 * TableAdapterField built from the matching FieldsName and FieldsDescription entries, so each
 * column's name, label and type are set in one place. The copy constructor runs the default
 * constructor first, which binds the table name, and then hands the source to CopyBy.
 */
using System;
using System.Data;
using System.Text;
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    public class DocFretExpenses : TableAdapter
    {
        #region Construtor

        public DocFretExpenses()
            : base(Definition.TableName, false)
        { }

        /// <summary>
        /// Chaining to this() matters: the base constructor with the table name must run before
        /// CopyBy fills the new instance.
        /// </summary>
        public DocFretExpenses(DocFretExpenses docFretExpenses)
            : this()
        {
            CopyBy(docFretExpenses);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Id is the only field here built with the longer constructor form (DbType.Int32, 11, 0,
        /// true, true); the other fields pass just a DbType or, for text, a number.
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

        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        private readonly TableAdapterField m_Description = new TableAdapterField(FieldsName.Description, FieldsDescription.Description, 200);
        public string Description
        {
            get { return m_Description.GetString(); }
            set { m_Description.Value = value; }
        }

        /// <summary>
        /// Value is read back through GetDecimal, so callers get a decimal rather than the raw
        /// object the setter stored.
        /// </summary>
        private readonly TableAdapterField m_Value = new TableAdapterField(FieldsName.Value, FieldsDescription.Value, DbType.Decimal);
        public decimal Value
        {
            get { return m_Value.GetDecimal(); }
            set { m_Value.Value = value; }
        }

        #endregion

        #region Estruturas Internas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocFretExpenses";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// These strings are the column names handed to each TableAdapterField; renaming one
            /// changes the column its property maps to.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "DocReceivedId";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string Description = "Description";
            public static readonly string Value = "Value";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "Documento Recebido";
            public static readonly string CompanyId = "Empresa";
            public static readonly string Description = "Descrição";
            public static readonly string Value = "Valor";
        }

        #endregion
    }
}
