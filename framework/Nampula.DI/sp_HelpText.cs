namespace Nampula.DI
{
    /// <summary>sp_helptext do SQL Server: o texto de um objeto do banco DbName, uma linha por linha (coluna Text).</summary>
    public class sp_HelpText : StoredProcedure
    {
        public struct FieldsNameResult
        {
            public const string Text = "Text";
        }

        private TableAdapterField m_ObjName = new TableAdapterField("objname", "objname", 776);

        public sp_HelpText() : base("sp_helptext", new string[0])
        { }

        public string ObjName { get => m_ObjName.GetString(); set => m_ObjName.Value = value; }
        public string DbName { get => DBName; set => DBName = value; }
    }
}
