using System.Text.RegularExpressions;
using Nampula.DI;

namespace TaxOne.DI.Helpers
{
    public static class ConvertExtension
    {
        // O SQL do projeto é escrito na forma T-SQL ([db]..[tabela], [coluna], WITH (NOLOCK), ISNULL);
        // no HANA ele é transformado na forma do HANA, no SQL Server vai como está.
        public static string ConvertSql(this string pSql)
        {
            if (string.IsNullOrEmpty(pSql) || !Connection.Instance.IsHana)
                return pSql;

            var sql = Regex.Replace(pSql, @"\[([^\]]+)\]\s*\.\.\s*\[([^\]]+)\]", "\"$1\".\"$2\"");
            sql = Regex.Replace(sql, @"\[([^\]]+)\]\s*\.\.\s*(?=\w)", "\"$1\".");
            // os apelidos das tabelas (T0, T1, ...) ficam sem aspas, como o SqlQueryGenerator os escreve
            sql = Regex.Replace(sql, @"\[(T\d+)\]", "$1");
            sql = Regex.Replace(sql, @"\[([^\]]*)\]", "\"$1\"");
            sql = Regex.Replace(sql, @"\bWITH\s*\(\s*(NOLOCK|UPDLOCK|ROWLOCK|READPAST)(\s*,\s*(NOLOCK|UPDLOCK|ROWLOCK|READPAST))*\s*\)", string.Empty, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "CURRENT_TIMESTAMP", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bLEN\s*\(", "LENGTH(", RegexOptions.IgnoreCase);
            return sql;
        }
    }
}
