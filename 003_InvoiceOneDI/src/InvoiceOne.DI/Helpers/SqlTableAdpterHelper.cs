/*
 * Deletes rows from the SQL Server table behind a list of table adapters, either every row or
 * those whose named column matches given values, taking the table name from the list's first
 * element.
 */
using Nampula.DI;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Helpers
{
    public class SqlTableAdpterHelper
    {
      public void ExcluirTodosDados<TT>(List<TT> tableAdapter) where TT : TableAdapter, new()
      {
            // An empty list returns without querying, since the table name comes from the first
            // element.
            if (tableAdapter.IsEmpty())
                return;

            var tabela = tableAdapter.FirstOrDefault().FullTableName();
            var sql = $"Delete from {tabela}".ConvertSql();
            Connection.Instance.SqlServerQuery(sql);
      }
      public void ExcluirPorCampo<TT>(List<TT> tableAdapter, string campo, List<string> intervalo) where TT : TableAdapter, new()
      {
            if (tableAdapter.IsEmpty())
                return;
            
            // Each value is quoted with its single quotes doubled, so O'Neil becomes 'O''Neil' and
            // null becomes ''.
            var intervaloFormat = string.Join(",", intervalo.Select(c => $"'{c?.Replace("'", "''")}'"));

            var tabela = tableAdapter.FirstOrDefault().FullTableName();
            var sql = $"Delete from {tabela} where {campo} in ({intervaloFormat})".ConvertSql();
            Connection.Instance.SqlServerQuery(sql);
      }
    }
}
