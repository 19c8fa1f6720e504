using System.Text.RegularExpressions;

namespace TaxOne.Tipos
{
    public static class SqlExtentions
    {
        // SQL written for SQL Server ([banco]..[tabela], [coluna]) in HANA's form ("banco"."tabela", "coluna")
        // when the current connection is HANA; unchanged otherwise.
        public static string ConverterQuerySqlParaHana(this string sql)
        {
            if (string.IsNullOrEmpty(sql) || !Nampula.DI.Connection.Instance.IsHana)
            {
                return sql;
            }

            return Regex.Replace(sql, @"\]\s*\.\.\s*\[", "].[").Replace('[', '"').Replace(']', '"');
        }
    }
}
