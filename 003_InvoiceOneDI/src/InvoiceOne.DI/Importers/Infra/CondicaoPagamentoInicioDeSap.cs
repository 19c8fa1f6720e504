/*
 * Works out the base date that a payment term's due date counts from, using two columns of the
 * OCTG row with the given GroupNum in the named company database. BslineDate chooses the starting
 * date, and PayDuMonth may then move that date within the same month or to the next month.
 * ObterDataBaseVencimento runs both lookups and applies the move.
 */
using System;
using TaxOne.DI.Helpers;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.Infra
{
    public static class CondicaoPagamentoInicioDeSap
    {
        /// <summary>
        /// Matched against the trimmed PayDuMonth value; any other value, empty included, leaves
        /// the date unchanged.
        /// </summary>
        private const string FIM_DO_MES = "E";
        private const string MEIO_DO_MES = "H";
        private const string INICIO_DO_MES = "Y";
        private const string POR_DATA_LANCAMENTO = "P";
        private const string POR_DATA_DOCUMENTO = "T";

        public static DateTime ObterDataBaseVencimento(string companyDb, int groupNum, DateTime docDate, DateTime taxDate)
        {
            return AplicarInicioDe(
                ObterDataBasePorBslineDate(companyDb, groupNum, docDate, taxDate),
                ObterInicioDe(companyDb, groupNum));
        }

        public static string ObterInicioDe(string companyDb, int groupNum)
        {
            // Closing brackets in the database name are doubled so the name stays inside its
            // bracket quoting; a null result becomes an empty string.
            var sql = string.Format(
                   @"SELECT [PayDuMonth]
                                 FROM [{0}]..[OCTG]
                                 WHERE [GroupNum] = {1}", companyDb?.Replace("]", "]]"), groupNum);
            sql = sql.ConvertSql();

            return (Connection.Instance.SqlExecuteScalar<string>(sql, null) ?? string.Empty).Trim();
        }

        public static bool CondicaoDefineODia(string inicioDe)
        {
            var condicao = (inicioDe ?? string.Empty).Trim();
            return condicao == FIM_DO_MES || condicao == MEIO_DO_MES || condicao == INICIO_DO_MES;
        }

        public static DateTime AplicarInicioDe(DateTime dataBase, string inicioDe)
        {
            switch ((inicioDe ?? string.Empty).Trim())
            {
                case FIM_DO_MES:
                    // For example, 2024-02-10 gives 2024-02-29; this case and the next two drop
                    // the time of day.
                    return new DateTime(dataBase.Year, dataBase.Month, DateTime.DaysInMonth(dataBase.Year, dataBase.Month));
                case MEIO_DO_MES:
                    // Goes to the 15th even from a later day, so the 20th becomes the 15th of the
                    // same month.
                    return new DateTime(dataBase.Year, dataBase.Month, 15);
                case INICIO_DO_MES:
                    // For example, 2024-12-20 gives 2025-01-01, with AddMonths carrying the year
                    // over.
                    return new DateTime(dataBase.Year, dataBase.Month, 1).AddMonths(1);
                default:
                    return dataBase;
            }
        }

        private static DateTime ObterDataBasePorBslineDate(string companyDb, int groupNum, DateTime docDate, DateTime taxDate)
        {
            var sql = string.Format(
                  @"SELECT [BslineDate]
                                 FROM [{0}]..[OCTG]
                                 WHERE [GroupNum] = {1}", companyDb?.Replace("]", "]]"), groupNum);
            sql = sql.ConvertSql();
            var baseline = (Connection.Instance.SqlExecuteScalar<string>(sql, null) ?? string.Empty).Trim();

            switch (baseline)
            {
                case POR_DATA_LANCAMENTO:
                    return docDate;
                case POR_DATA_DOCUMENTO:
                    return taxDate;
                default:
                    // Any other BslineDate value, or no row at all, falls back to the current
                    // local date and time.
                    return DateTime.Now;
            }
        }
    }
}
