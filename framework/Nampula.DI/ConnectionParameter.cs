namespace Nampula.DI
{
    /// <summary>
    /// Onde e como quem o Nampula.DI se conecta.
    /// SQL Server: Server = instance, Database = initial catalog, DBUser/DBPassword = SQL login.
    /// HANA (substituto PostgreSQL): Server = "host[:porta]" do PostgreSQL (porta 5432 se não informada), DBUser/DBPassword = seu
    /// login, o banco PostgreSQL é o appSetting "Nampula.HanaDatabase" (padrão "invoiceone"); cada schema do HANA
    /// (Database, CompanyDb, DBInvOne, ...) é um schema desse banco, sendo Database o atual.
    /// </summary>
    public class ConnectionParameter
    {
        public DbServerType DbServerType { get; set; } = DbServerType.dst_MSSQL2008;
        public string Server { get; set; }
        public string Database { get; set; }
        public string DBUser { get; set; }
        public string DBPassword { get; set; }
        /// <summary>Banco de empresa do SAP Business One (schema no HANA).</summary>
        public string CompanyDb { get; set; }
        /// <summary>Usuário que trabalha na aplicação (usuário do SAP ou nome do serviço), gravado nos logs e nas linhas de histórico.</summary>
        public string UserName { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>Instalação hospedada (nuvem): um banco do add-on por empresa.</summary>
        public bool IsHostedEnvironment { get; set; }

        public bool IsHana => DbServerType == DbServerType.dst_HANADB;
    }
}
