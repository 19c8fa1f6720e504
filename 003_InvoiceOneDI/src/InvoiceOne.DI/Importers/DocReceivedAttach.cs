/*
 * Maps one row of the DocReceivedAttach table, which records an attached file (path, name,
 * extension, date added) against a received document and a company. Each stored column is a
 * TableAdapterField that the matching property reads and writes, and the base TableAdapter is
 * given the table name from Definition. Two more properties, CopiarParaDocumentoDestino and
 * TextoLivre, exist only on the object and have no column field behind them. The nested structs
 * hold the column names and the Portuguese captions passed to each field.
 */
using System;
using System.Data;
using System.Text;
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedAttach : TableAdapter
    {
        #region Variaveis Publicas

        /// <summary>
        /// No TableAdapterField backs this flag, so it is held only in memory; the parameterless
        /// constructor sets it to true.
        /// </summary>
        public bool CopiarParaDocumentoDestino { get; set; }

        /// <summary>
        /// Also kept only in memory without a column field; it starts as null.
        /// </summary>
        public string TextoLivre { get; set; }

        #endregion

        #region Construtor

        public DocReceivedAttach() : base(Definition.TableName, false) { CopiarParaDocumentoDestino = true; }

        /// <summary>
        /// Calls the parameterless constructor first, so the flag starts true and the column fields
        /// are new, then copies from the source. A null argument makes this constructor throw, at
        /// the latest when the source's flag is read.
        /// </summary>
        public DocReceivedAttach(DocReceivedAttach pDocReceivedAttach)
            : this()
        {
            CopyBy(pDocReceivedAttach);
            // The two properties that have no column field are assigned here by hand, so the copy
            // carries them whatever CopyBy itself covers.
            CopiarParaDocumentoDestino = pDocReceivedAttach.CopiarParaDocumentoDestino;
            TextoLivre = pDocReceivedAttach.TextoLivre;
        }

        #endregion

        #region Propriedades

        private readonly TableAdapterField m_Id = new TableAdapterField(DocReceivedHist.FieldsName.Id, DocReceivedHist.FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        private readonly TableAdapterField m_DocReceivedId = new TableAdapterField(DocReceivedHist.FieldsName.DocReceivedId, DocReceivedHist.FieldsDescription.DocReceivedId, DbType.Int32);
        public int DocReceivedId
        {
            get { return m_DocReceivedId.GetInt32(); }
            set { m_DocReceivedId.Value = value; }
        }

        private readonly TableAdapterField m_FilePath = new TableAdapterField(FieldsName.FilePath, FieldsDescription.FilePath, 400);
        public string FilePath
        {
            get { return m_FilePath.GetString(); }
            set { m_FilePath.Value = value; }
        }

        private readonly TableAdapterField m_FileName = new TableAdapterField(FieldsName.FileName, FieldsDescription.FileName, 400);
        public string FileName
        {
            get { return m_FileName.GetString(); }
            set { m_FileName.Value = value; }
        }

        /// <summary>
        /// The extension is declared with a length of 5, far shorter than the 400 used for path and
        /// name, so longer extension strings may not fit the column.
        /// </summary>
        private readonly TableAdapterField m_FileExt = new TableAdapterField(FieldsName.FileExt, FieldsDescription.FileExt, 5);
        public string FileExt
        {
            get { return m_FileExt.GetString(); }
            set { m_FileExt.Value = value; }
        }

        /// <summary>
        /// Nothing in this class fills in DateAdd; the caller sets it.
        /// </summary>
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        #endregion

        #region Estruturas Internas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocReceivedAttach";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "DocReceivedId";
            public static readonly string FilePath = "FilePath";
            public static readonly string FileName = "FileName";
            public static readonly string FileExt = "FileExt";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string CompanyId = "CompanyId";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "Chave da Nfe";
            public static readonly string FilePath = "Caminho";
            public static readonly string FileName = "Nome";
            public static readonly string FileExt = "Extensão";
            public static readonly string DateAdd = "Data de Adição";
            public static readonly string CompanyId = "Empresa";
        }

        #endregion
    }
}
