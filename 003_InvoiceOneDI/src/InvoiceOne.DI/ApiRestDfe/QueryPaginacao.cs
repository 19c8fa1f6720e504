/*
 * Extension method that pages a SQL query. It wraps the query in an outer SELECT that filters on
 * its ROW_NUM column, then passes the text through ConvertSql.
 */
using TaxOne.DI.Helpers;

namespace InvoiceOne.DI.ApiRestDfe
{
    public static class QueryPaginacao
    {
        public static string Paginate(this string query, int skip, int take)
        {
            // For example, skip 20 and take 10 give an upper bound of 30, which returns rows 21
            // through 30.
            int maxValue = skip + take;

            query = string.Format(@"SELECT * 
                            FROM (
                                    {0}
                            ) AS [QTD]
                            WHERE [ROW_NUM] > {1}
                            AND [ROW_NUM] <= {2}", query, skip, maxValue).ConvertSql();

            return query;
        }        
    }
}
