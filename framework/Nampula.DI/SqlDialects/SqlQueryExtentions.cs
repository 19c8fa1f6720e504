/*
 * Extension shortcuts that quote names and build full table names with the generator for the
 * current connection's server.
 */
namespace Nampula.DI.SqlDialects
{
    /// <summary>Nomes no SQL do servidor da conexão: "Col".Quote(), db.TblFullName("OINV").</summary>
    public static class SqlQueryExtentions
    {
        public static string Quote(this string pName)
        {
            return SqlDialectFactory.Generator.SetQuote(pName);
        }

        /// <summary>
        /// The receiver is the database, so db.TblFullName("OINV") passes db first.
        /// </summary>
        public static string TblFullName(this string pDataBase, string pTableName)
        {
            return SqlDialectFactory.Generator.MakeFullTableName(pDataBase, pTableName);
        }
    }
}
