/*
 * Parameter object for the GetObsCont stored procedure. CommentService.GetContObs fills the four
 * document keys and reads the numbered xCampo and xTexto columns from its result.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Scripts
{
    public class GetObsCont : StoredProcedure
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

        public GetObsCont() : base("GetObsCont", new string[] { "GetObsCont" })
        {
            OnlyCreate = true;
        }

        public string CompanyDb { get => m_CompanyDb.GetString(); set => m_CompanyDb.Value = value; }
        public int ObjId { get => m_ObjId.GetInt32(); set => m_ObjId.Value = value; }
        public string TblSuffix { get => m_TblSuffix.GetString(); set => m_TblSuffix.Value = value; }
        public int DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }

        public struct Defintion
        {
            public const string Name = "GetObsCont";
            public const string File = "GetObsCont";
        }

        /// <summary>
        /// Constants matching the parameter names given to the fields above.
        /// </summary>
        public struct FieldName
        {
            public const string pCompanyDb = "pCompanyDb";
            public const string pObjId = "pObjId";
            public const string pTblSuffix = "pTblSuffix";
            public const string pDocEntry = "pDocEntry";
        }
    }
}
