namespace Nampula.DI.B1.Documents
{
    // uma tabela de documento de marketing: seu nome é o sufixo do tipo do documento (INV, PCH, ...) com um prefixo/número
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
