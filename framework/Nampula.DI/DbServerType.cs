namespace Nampula.DI
{
    /// <summary>Servidor de banco da empresa do SAP Business One (mesmos números do BoDataServerTypes do SAP).</summary>
    public enum DbServerType
    {
        dst_MSSQL2008 = 6,
        dst_MSSQL2012 = 7,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10
    }
}
