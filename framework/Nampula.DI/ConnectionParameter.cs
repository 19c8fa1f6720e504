namespace Nampula.DI
{
    /// <summary>
    /// Where and as whom Nampula.DI connects.
    /// SQL Server: Server = instance, Database = initial catalog, DBUser/DBPassword = SQL login.
    /// HANA (PostgreSQL stand-in): Server = "host[:port]" of PostgreSQL (port 5432 unless given), DBUser/DBPassword = its
    /// login, the PostgreSQL database is appSetting "Nampula.HanaDatabase" (default "invoiceone"); every HANA schema
    /// (Database, CompanyDb, DBInvOne, ...) is a schema of that database, Database being the current one.
    /// </summary>
    public class ConnectionParameter
    {
        public DbServerType DbServerType { get; set; } = DbServerType.dst_MSSQL2008;
        public string Server { get; set; }
        public string Database { get; set; }
        public string DBUser { get; set; }
        public string DBPassword { get; set; }
        /// <summary>SAP Business One company database (schema on HANA).</summary>
        public string CompanyDb { get; set; }
        /// <summary>User working in the application (SAP user or service name), written in logs and history rows.</summary>
        public string UserName { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>Hosted (cloud) installation: one add-on database per company.</summary>
        public bool IsHostedEnvironment { get; set; }

        public bool IsHana => DbServerType == DbServerType.dst_HANADB;
    }
}
