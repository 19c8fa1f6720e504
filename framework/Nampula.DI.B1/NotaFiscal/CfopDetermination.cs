using Nampula.DI.B1.Documents;

namespace Nampula.DI.B1.NotaFiscal
{
    // Fiscal codes of a SAP tax code: the CST of one tax category (STC1.CstCodeIn; for sales its outgoing
    // counterpart in the CST table OTSC.CodeOut, when there is one).
    public class CfopDetermination
    {
        private readonly string m_CompanyDb;
        private readonly eTransactionType m_TransactionType;

        public CfopDetermination(string pCompanyDb, eTransactionType pTransactionType)
        {
            m_CompanyDb = pCompanyDb;
            m_TransactionType = pTransactionType;
        }

        // origin of the product (0 to 8), written before the CST of ICMS
        public string ProductSource { get; set; }

        public string GetCst(string pTaxCode, int pCategoryId)
        {
            var g = Connection.Instance.SqlQueryGenerator;
            string cst = m_TransactionType == eTransactionType.Sales
                ? $"COALESCE(NULLIF(T3.{g.SetQuote("CodeOut")}, ''), T0.{g.SetQuote("CstCodeIn")})"
                : $"T0.{g.SetQuote("CstCodeIn")}";
            string sql = $"SELECT {cst} FROM {g.MakeFullTableName(m_CompanyDb, "STC1")} T0 "
                + $"INNER JOIN {g.MakeFullTableName(m_CompanyDb, "OSTT")} T2 ON T2.{g.SetQuote("AbsId")} = T0.{g.SetQuote("STAType")} "
                + $"LEFT JOIN {g.MakeFullTableName(m_CompanyDb, "OTSC")} T3 ON T3.{g.SetQuote("CODE")} = T0.{g.SetQuote("CstCodeIn")} AND T3.{g.SetQuote("Category")} = T2.{g.SetQuote("NfTaxId")} "
                + $"WHERE T0.{g.SetQuote("STCCode")} = '{(pTaxCode ?? string.Empty).Replace("'", "''")}' AND T2.{g.SetQuote("NfTaxId")} = {pCategoryId}";

            return Connection.Instance.SqlExecuteScalar<string>(sql);
        }
    }
}
