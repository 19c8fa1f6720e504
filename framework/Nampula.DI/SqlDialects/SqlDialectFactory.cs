/*
 * Picks one of two shared generators from whether Connection.Instance is HANA.
 */
namespace Nampula.DI.SqlDialects
{
    public static class SqlDialectFactory
    {
        static readonly SqlQueryGenerator s_sqlServer = new SqlQueryGenerator(false);
        static readonly SqlQueryGenerator s_hana = new SqlQueryGenerator(true);

        /// <summary>O gerador para o servidor de Connection.Instance.</summary>
        public static ISqlQueryGenerator Generator => Dialect;

        /// <summary>
        /// Evaluated on each access, so the choice follows the connection's current server.
        /// </summary>
        internal static SqlQueryGenerator Dialect => Connection.Instance.IsHana ? s_hana : s_sqlServer;
    }
}
