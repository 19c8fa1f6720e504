namespace Nampula.DI.SqlDialects
{
    /// <summary>What a TableAdapterField of a query is: a column, or an SQL expression (Value) named Name.</summary>
    public enum eFieldType
    {
        Column,
        SQL
    }
}
