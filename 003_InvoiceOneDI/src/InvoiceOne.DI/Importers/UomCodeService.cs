/*
 * Looks up unit-of-measure data for an item in a company database, using the UGP1, OITM and OUOM
 * tables. Each method builds its query text with the company database name and the item code
 * (single quotes doubled), then runs it on the shared Connection.Instance. The first two methods
 * pick a HANA or SQL Server text by Connection.Instance.IsHana, while the third builds one text
 * through the dialect generator's quoting and table naming. No state is kept between calls, and a
 * lookup that finds nothing returns an empty dictionary or a factor of 1.
 */
using Nampula.DI;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class UomCodeService
    {
        /// <summary>
        /// Retorna um dictionary contendo o UomEntry como Key e o BaseQty como Value referente ao item e à unidade informados
        /// </summary>
        /// <param name="itemCode"></param>
        /// <param name="uCom"></param>
        /// <returns></returns>
        public static Dictionary<int, decimal> GetUomCodeItemCode(string companyDb, string itemCode, string uCom)
        {
            var dictReturnUomEntryBaseQty = new Dictionary<int, decimal>();
            // A null uCom passes through the ?. as null and interpolates as an empty literal, so
            // the filter then matches only an empty UomCode.
            string HanaSelect = $"Select top 1 T0.\"UomEntry\", T0.\"BaseQty\"  From \"{companyDb}\".UGP1 T0 INNER JOIN       \"{companyDb}\".OUGP T1 ON T0.\"UgpEntry\" = T1.\"UgpEntry\" INNER JOIN       \"{companyDb}\".OITM T2 ON T0.\"UgpEntry\" = T2.\"UgpEntry\" INNER JOIN        \"{companyDb}\".OUOM T3 ON T0.\"UomEntry\" = T3.\"UomEntry\"   Where T2.\"ItemCode\" = '{itemCode.Replace("'", "''")}'   and T3.\"UomCode\" = '{uCom?.Replace("'", "''")}'";
            string SqlServerSelect = $@"Select top 1 T0.UomEntry, T0.BaseQty
                                        From [{companyDb}]..UGP1 T0 With (NOLOCK) INNER JOIN 
	                                         [{companyDb}]..OUGP T1 With (NOLOCK) ON T0.[UgpEntry] = T1.[UgpEntry] INNER JOIN 
	                                         [{companyDb}]..OITM T2 With (NOLOCK) ON T0.[UgpEntry] = T2.[UgpEntry] INNER JOIN 
	                                         [{companyDb}]..OUOM T3 With (NOLOCK) ON T0.[UomEntry] = T3.[UomEntry]
                                        Where T2.ItemCode = '{itemCode.Replace("'", "''")}'
                                          and T3.[UomCode] = '{uCom?.Replace("'", "''")}'";

            // The HANA text qualifies tables as "db".TABLE, while the SQL Server text uses
            // [db]..TABLE with NOLOCK; both return the same two columns in the same order.
            var dtReturn = Connection.Instance.SqlServerQuery(Connection.Instance.IsHana ? HanaSelect : SqlServerSelect);
            // A null or empty result yields an empty dictionary rather than null, so callers test
            // Count.
            if (dtReturn == null || dtReturn.Rows.Count <= 0) return dictReturnUomEntryBaseQty;
            var uomEntry = dtReturn.Rows[0][0].ToString();
            var baseQty = dtReturn.Rows[0][1].ToString();
            // At most one pair is ever added, because both queries ask for the top 1 row; for a
            // row with UomEntry 3 and BaseQty 12 the result is {3: 12}.
            dictReturnUomEntryBaseQty.Add(uomEntry.To<int>(), baseQty.To<decimal>());
            return dictReturnUomEntryBaseQty;
        }

        public static Dictionary<int, string> GetUomCodes(string companyDb, string itemCode)
        {
            var dictReturn = new Dictionary<int, string>();

            // A null or empty item code returns the empty dictionary before any query runs.
            if (string.IsNullOrEmpty(itemCode))
                return dictReturn;

            // The filter UomEntry > 0 keeps every row key positive, so it never collides with the
            // -1 key added below.
            string HanaSelect = $"Select T0.\"UomEntry\", T3.\"UomCode\"  From \"{companyDb}\".UGP1 T0 INNER JOIN       \"{companyDb}\".OUGP T1 ON T0.\"UgpEntry\" = T1.\"UgpEntry\" INNER JOIN       \"{companyDb}\".OITM T2 ON T0.\"UgpEntry\" = T2.\"UgpEntry\" INNER JOIN       \"{companyDb}\".OUOM T3 ON T0.\"UomEntry\" = T3.\"UomEntry\"  Where T2.\"ItemCode\" = '{itemCode.Replace("'", "''")}'  and T0.\"UomEntry\" > 0";
            string SqlServerSelect = $@"Select T0.UomEntry, T3.UomCode
                                        From [{companyDb}]..UGP1 T0 With (NOLOCK) INNER JOIN 
	                                         [{companyDb}]..OUGP T1 With (NOLOCK) ON T0.[UgpEntry] = T1.[UgpEntry] INNER JOIN 
	                                         [{companyDb}]..OITM T2 With (NOLOCK) ON T0.[UgpEntry] = T2.[UgpEntry] INNER JOIN 
	                                         [{companyDb}]..OUOM T3 With (NOLOCK) ON T0.[UomEntry] = T3.[UomEntry]
                                        Where T2.ItemCode = '{itemCode.Replace("'", "''")}'
                                          and T0.UomEntry > 0";

            var dtReturn = Connection.Instance.SqlServerQuery(Connection.Instance.IsHana ? HanaSelect : SqlServerSelect);
            if (dtReturn == null || dtReturn.Rows.Count <= 0) return dictReturn;

            // The "Manual" option keyed -1 is added only when at least one unit was found, and it
            // comes before the item's units.
            dictReturn.Add(-1, "Manual");
            for (int i = 0; i < dtReturn.Rows.Count; i++)
            {
                var uomEntry = dtReturn.Rows[i][0].ToString();
                var uomCode = dtReturn.Rows[i][1].ToString();
                dictReturn.Add(uomEntry.To<int>(), uomCode);
            }

            return dictReturn;
        }

        /// <summary>
        /// Retorna o valor do campo base qty que é o fator multimplo
        /// </summary>
        /// <param name="companyDb">Company db</param>
        /// <param name="itemCode">Código de item</param>
        /// <param name="uomCode">Código da unidadede medida</param>
        /// <returns></returns>
        public static decimal GetBaseQuantityFromUomCode(string companyDb, string itemCode, int uomCode)
        {
            // The factor defaults to 1, so a blank item code or a failed query acts as a neutral
            // multiplier.
            var baseQty = decimal.One;
            if (string.IsNullOrWhiteSpace(itemCode))
                return baseQty;

            var sqlDialect = SqlDialectFactory.Generator;
            var itemTable = sqlDialect.MakeFullTableName(companyDb, "OITM");
            var ugp1Table = sqlDialect.MakeFullTableName(companyDb, "UGP1");

            // The uomCode argument is compared with UGP1's UomEntry, so callers pass the numeric
            // entry and not the text code; OUOM is not joined here.
            var querySql = string.Format(
                @"Select T1.{0}
                    From {1} T0
                    Inner Join {2} T1 On T1.{3} = T0.{4}
                     Where T0.{5} = '{6}'
                    And T1.{7} = {8} ",
                sqlDialect.SetQuote("BaseQty"), itemTable, ugp1Table, sqlDialect.SetQuote("UgpEntry"),
                sqlDialect.SetQuote("UgpEntry"), sqlDialect.SetQuote("ItemCode"), itemCode.Replace("'", "''"),
                sqlDialect.SetQuote("UomEntry"), uomCode);

            // Any exception thrown while running or converting the scalar query is swallowed here,
            // and the default of 1 is returned instead.
            try
            {
                baseQty = Connection.Instance.SqlExecuteScalar<decimal>(querySql);
                return baseQty;
            }
            catch (Exception)
            {
                return baseQty;
            }
        }
    }
}
