namespace Nampula.DI
{
    /// <summary>Database server of the SAP Business One company (same numbers as SAP's BoDataServerTypes).</summary>
    public enum DbServerType
    {
        dst_MSSQL2008 = 6,
        dst_MSSQL2012 = 7,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10
    }
}
