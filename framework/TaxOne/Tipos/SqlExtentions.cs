using System.Text.RegularExpressions;

namespace TaxOne.Tipos
{
    public static class SqlExtentions
    {
        // SQL escrito para SQL Server ([banco]..[tabela], [coluna]) na forma do HANA ("banco"."tabela", "coluna")
        // quando a conexão atual é HANA; sem alteração nos demais casos.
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
