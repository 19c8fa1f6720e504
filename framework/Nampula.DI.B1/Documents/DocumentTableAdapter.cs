namespace Nampula.DI.B1.Documents
{
    // a table of a marketing document: its name is the document type's suffix (INV, PCH, ...) with a prefix/number
    public abstract class DocumentTableAdapter : TableAdapter
    {
        protected DocumentTableAdapter(string pTableName) : base(pTableName)
        { }

        protected DocumentTableAdapter(string pDBName, string pTableName) : base(pDBName, pTableName)
        { }

        protected DocumentTableAdapter(string pDBName, eDocumentObjectType pObjType, string pTableNumber)
            : base(pDBName, DocumentObjectType.GetTableNameSufix(pObjType) + pTableNumber)
        { }

        public new string TableName
        {
            get { return Name; }
            set { Name = value; }
        }
    }
}
