/*
 * Reads the OCRY table of the company resolved from an id into a map from each row's CntCodNum
 * text to its Code text, and declares a plain document identity record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using TaxOne.DI.Helpers;
using TaxOne.DI.Sbo;
using Nampula.DI;
using InvoiceOne.DI.Companies;

namespace InvoiceOne.DI.Importers.Infra
{
    public static class CountryMapper
    {
        internal static Dictionary<string, string> LoadCountriesFromOcry(int companyId)
        {
            // Case is ignored on keys, so "ab" and "AB" hit one entry.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            var company = companyId.Connect();
            var compDB = company.CompanyDB;

            var sql = $@"
                    SELECT [CntCodNum], [Code]
                    FROM [{compDB}]..[OCRY]";

            var dataTable = Connection.Instance.SqlServerQuery(sql.ConvertSql());
            foreach (DataRow row in dataTable.Rows)
            {
                var igorar = row["CntCodNum"]?.ToString(); // BACEN
                var codigoIso = row["Code"]?.ToString(); // ISO

                // Rows with a null or blank side are skipped.
                if (!string.IsNullOrWhiteSpace(igorar) && !string.IsNullOrWhiteSpace(codigoIso))
                {
                    // Indexer, not Add: a repeated key keeps the last row's value instead of
                    // throwing.
                    map[igorar] = codigoIso;
                }
            }

            return map;
        }
    }

    public class DocumentoId
    {
        public int DocNum { get; set; }
        public int DocEntry { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public DateTime DocDate { get; set; }
        public bool EhRascunhoPorAutorizacao { get; set; }
    }
}
