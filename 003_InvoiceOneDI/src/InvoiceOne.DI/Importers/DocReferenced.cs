/*
 * Maps a row of the DocReferenced table, which links a received document and a company to the
 * access key of another, referenced document. Id, DocReceivedId, CompanyId and KeyNfeRef are
 * column fields exposed through typed properties. The copy constructor gets fresh fields from the
 * parameterless constructor and then copies into them with CopyBy. NumeroNfeRef has no column
 * field and is recomputed from KeyNfeRef on every read.
 */
using System;
using System.Data;
using System.Text;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class DocReferenced : TableAdapter
    {
        #region Construtor

        public DocReferenced() : base(Definition.TableName, false) { }

        public DocReferenced(DocReferenced docReferenced)
            : this()
        {
            CopyBy(docReferenced);
        }

        #endregion

        #region Propriedades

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

        private readonly TableAdapterField m_KeyNfeRef = new TableAdapterField(FieldsName.KeyNfeRef, FieldsDescription.KeyNfeRef, 400);
        public string KeyNfeRef
        {
            get { return m_KeyNfeRef.GetString(); }
            set { m_KeyNfeRef.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        /// <summary>
        /// Read-only and derived. It returns the nine characters that start at zero-based index 25
        /// of a 44-character key; in the 44-digit NF-e access key layout, that slot is the document
        /// number. A null, blank or wrong-length key, for example one of 43 or 45 characters, gives
        /// an empty string instead of an exception.
        /// </summary>
        public string NumeroNfeRef
        {
            get
            {
                var key = KeyNfeRef;
                // The exact-length check keeps Substring(25, 9) in range, since that call needs at
                // least 34 characters. The content is not checked, so a 44-character key
                // containing letters is still sliced.
                if (string.IsNullOrWhiteSpace(key) || key.Length != 44) { return string.Empty; }
                return key.Substring(25, 9);
            }
        }

        #endregion

        #region Estruturas Internas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocReferenced";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "DocReceivedId";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string KeyNfeRef = "KeyNfeRef";
            public static readonly string NumeroNfeRef = "NumeroNfeRef";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "Documento Recebido";
            public static readonly string CompanyId = "Empresa";
            public static readonly string KeyNfeRef = "Chave Doc. Ref.";
            public static readonly string NumeroNfeRef = "Número";
        }

        #endregion
    }
}
