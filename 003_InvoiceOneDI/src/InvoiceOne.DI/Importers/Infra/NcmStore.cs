/*
 * Looks up entries of the ONCM table in a given company database, building HANA or SQL Server
 * syntax according to Connection.Instance.IsHana. Both lookups drop blank inputs, wrap each value
 * as a quoted SQL literal and join them into an IN list. The stored column is stripped of a fixed
 * set of punctuation characters before it is compared with that list. EscapeCompanyDb prepares the
 * database name for whichever dialect is active.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Infra
{
    internal class NcmStore
    {
        public Dictionary<string, int> GetNcmBy(string pCompanyDb, params string[] ncmCode)
        {
            // Each value is passed through NoSimbols and its single quotes are doubled so it stays
            // inside its literal, e.g. O'1 becomes 'O''1'.
            var formatNcm = ncmCode.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => "'" + c.NoSimbols().Replace("'", "''") + "'")
                .ToList();

            // Returning early avoids building a query with an empty IN () list.
            if (formatNcm.IsEmpty())
            {
                return new Dictionary<string, int>();
            }

            var jCodes = string.Join(",", formatNcm);
            var companyDb = EscapeCompanyDb(pCompanyDb);

            var sql = Connection.Instance.IsHana
                ? $"Select \"NcmCode\", \"AbsEntry\" From \"{companyDb}\".ONCM t0 Where Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.\"NcmCode\", '@',''), '-',''),'.',''),',',''),'/',''),'\\',''),'(',''),')',''),'[',''),']',''),'”','') In ({jCodes}) "
                : $@"Select NcmCode, AbsEntry From [{companyDb}]..ONCM T0 with(nolock) 
                        Where Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.NcmCode, '@',''), '-',''),'.',''),',',''),'/',''),'\\',''),'(',''),')',''),'[',''),']',''),'”','') In ({jCodes}) ";
            // Rows are grouped by NoSimbols of NcmCode, so two stored codes that differ only in
            // punctuation do not make ToDictionary throw; the first row's AbsEntry wins.
            return Connection.Instance.SqlServerQuery(sql).AsEnumerable().GroupBy(c=>c["NcmCode"].ToString().NoSimbols()).ToDictionary(d=>d.Key, c=> c.First()["AbsEntry"].To<int>());
        }

        public string GetNcmByItem(string pCompanyDb, params string[] absEntry)
        {
            var formatNcm = absEntry.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => "'" + c.NoSimbols().Replace("'", "''") + "'")
                .ToList();

            if (formatNcm.IsEmpty())
            {
                return string.Empty;
            }

            var jCodes = string.Join(",", formatNcm);
            var companyDb = EscapeCompanyDb(pCompanyDb);

            var sql = Connection.Instance.IsHana
                ? $"Select \"NcmCode\" From \"{companyDb}\".ONCM t0 Where Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.\"AbsEntry\", '@',''), '-',''),'.',''),',',''),'/',''),'\\',''),'(',''),')',''),'[',''),']',''),'”','') In ({jCodes}) "
                : $@"Select NcmCode From [{companyDb}]..ONCM T0 with(nolock) 
                        Where Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.AbsEntry, '@',''), '-',''),'.',''),',',''),'/',''),'\\',''),'(',''),')',''),'[',''),']',''),'”','') In ({jCodes}) ";

            // A single scalar is read, so several matching entries still yield one code, which is
            // then passed through SomenteNumeros.
            return Connection.Instance.SqlExecuteScalar<string>(sql).SomenteNumeros();
        }

        /// <summary>
        /// Doubles the closing identifier delimiter (" for HANA, ] for SQL Server) so the name
        /// cannot end the quoted identifier early; a null name stays null.
        /// </summary>
        private static string EscapeCompanyDb(string pCompanyDb)
        {
            return Connection.Instance.IsHana
                ? pCompanyDb?.Replace("\"", "\"\"")
                : pCompanyDb?.Replace("]", "]]");
        }
    }
}
