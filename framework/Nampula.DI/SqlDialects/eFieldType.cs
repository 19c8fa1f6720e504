namespace Nampula.DI.SqlDialects
{
    /// <summary>O que é um TableAdapterField de uma consulta: uma coluna, ou uma expressão SQL (Value) de nome Name.</summary>
    public enum eFieldType
    {
        Column,
        SQL
    }
}
