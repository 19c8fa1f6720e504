/*
 * Parameter object for the GetCommentLine stored procedure. It carries the same document keys as
 * GetCommentDoc plus a line number. CommentService.GetComment(Line) fills all five values before
 * building the call.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Scripts
{
    public class GetCommentLine : StoredProcedure
    {
        /// <summary>
        /// Company database name, up to 128 characters.
        /// </summary>
        private TableAdapterField m_CompanyDb = new TableAdapterField("pCompanyDb", "pCompanyDb", 128);
        private TableAdapterField m_ObjId = new TableAdapterField("pObjId", "pObjId", DbType.Int32);
        /// <summary>
        /// Three-character suffix from DocumentObjectType.GetTableNameSufix.
        /// </summary>
        private TableAdapterField m_TblSuffix = new TableAdapterField("pTblSuffix", "pTblSuffix", 3);
        private TableAdapterField m_DocEntry = new TableAdapterField("pDocEntry", "pDocEntry", DbType.Int32);
        /// <summary>
        /// Selects the single document line whose comment is requested.
        /// </summary>
        private TableAdapterField m_LineNum = new TableAdapterField("pLineNum", "pLineNum", DbType.Int32);

        public GetCommentLine() : base("GetCommentLine", new string[] { "GetCommentLine" })
        {
            OnlyCreate = true;
        }

        public string CompanyDb { get => m_CompanyDb.GetString(); set => m_CompanyDb.Value = value; }
        public int ObjId { get => m_ObjId.GetInt32(); set => m_ObjId.Value = value; }
        public int DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public int LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public string TblSuffix { get => m_TblSuffix.GetString(); set => m_TblSuffix.Value = value; }

        /// <summary>
        /// Forwards to the base; withResult defaults to true when called through this type.
        /// </summary>
        public override bool Execute(bool withResult = true) => base.Execute(withResult);

        public struct Defintion
        {
            public const string Name = "GetCommentLine";
            public const string File = "GetCommentLine";
        }

        /// <summary>
        /// Names must match the field names above, including pLineNum.
        /// </summary>
        public struct FieldName
        {
            public const string pCompanyDb = "pCompanyDb";
            public const string pObjId = "pObjId";
            public const string pTblSuffix = "pTblSuffix";
            public const string pDocEntry = "pDocEntry";
            public const string pLineNum = "pLineNum";
        }
    }
}
