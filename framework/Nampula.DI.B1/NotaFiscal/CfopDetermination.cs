using Nampula.DI.B1.Documents;

namespace Nampula.DI.B1.NotaFiscal
{
    // Códigos fiscais de um código de imposto do SAP: o CST de uma categoria de imposto (STC1.CstCodeIn; nas vendas o seu
    // correspondente de saída na tabela de CST OTSC.CodeOut, quando há).
    public class CfopDetermination
    {
        private readonly string m_CompanyDb;
        private readonly eTransactionType m_TransactionType;

        public CfopDetermination(string pCompanyDb, eTransactionType pTransactionType)
        {
            m_CompanyDb = pCompanyDb;
            m_TransactionType = pTransactionType;
        }

        // origem do produto (0 a 8), escrita antes do CST do ICMS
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
