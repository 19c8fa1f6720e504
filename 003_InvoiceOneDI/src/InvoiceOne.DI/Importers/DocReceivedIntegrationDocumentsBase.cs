/*
 * Maps one row of the DocReceivedIntegrationDocumentsBase table, linking a received document's ID
 * to a base document number and line number. Each integer property reads and writes through a
 * private TableAdapterField built from the FieldsName and FieldsDescription constants, and the
 * copy constructor binds the table name through this() before CopyBy fills in the source's values.
 */
using System;
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedIntegrationDocumentsBase : TableAdapter
    {
        #region Construtor

        public DocReceivedIntegrationDocumentsBase()
            : base(Definition.TableName, false)
        { }

        public DocReceivedIntegrationDocumentsBase(DocReceivedIntegrationDocumentsBase docReceivedIntegrationDocumentsBase)
            : this()
        {
            CopyBy(docReceivedIntegrationDocumentsBase);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// ID is the only field with the longer constructor form (DbType.Int32, 11, 0, true, true),
        /// matching the Id fields of the other row classes here.
        /// </summary>
        private readonly TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, FieldsDescription.ID, DbType.Int32, 11, 0, true, true);
        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        private readonly TableAdapterField m_DocReceivedID = new TableAdapterField(FieldsName.DocReceivedID, FieldsDescription.DocReceivedID, DbType.Int32);
        public int DocReceivedID
        {
            get { return m_DocReceivedID.GetInt32(); }
            set { m_DocReceivedID.Value = value; }
        }

        private readonly TableAdapterField m_BaseDocNum = new TableAdapterField(FieldsName.BaseDocNum, FieldsDescription.BaseDocNum, DbType.Int32);
        public int BaseDocNum
        {
            get { return m_BaseDocNum.GetInt32(); }
            set { m_BaseDocNum.Value = value; }
        }

        /// <summary>
        /// BaseLineNum together with BaseDocNum points at a single line of the base document, so a
        /// document with several lines needs one row per line.
        /// </summary>
        private readonly TableAdapterField m_BaseLineNum = new TableAdapterField(FieldsName.BaseLineNum, FieldsDescription.BaseLineNum, DbType.Int32);
        public int BaseLineNum
        {
            get { return m_BaseLineNum.GetInt32(); }
            set { m_BaseLineNum.Value = value; }
        }

        #endregion

        #region Estruturas Internas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocReceivedIntegrationDocumentsBase";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Column names here use uppercase ID and DocReceivedID, unlike the Id and
            /// DocReceivedId names in the other tables, so code building queries should take them
            /// from these constants.
            /// </summary>
            public static readonly string ID = "ID";
            public static readonly string DocReceivedID = "DocReceivedID";
            public static readonly string BaseDocNum = "BaseDocNum";
            public static readonly string BaseLineNum = "BaseLineNum";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string ID = "ID";
            public static readonly string DocReceivedID = "Id Documento";
            public static readonly string BaseDocNum = "Documento Base";
            public static readonly string BaseLineNum = "Linha Base";
        }

        #endregion
    }
}
