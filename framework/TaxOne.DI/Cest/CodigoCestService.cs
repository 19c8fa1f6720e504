using Nampula.DI;
using TaxOne.DI.Helpers;

namespace TaxOne.DI.Cest
{
    // O código CEST de um item: o campo de usuário do TaxOne no item, senão o CEST do próprio SAP para o item (OCEST),
    // senão o campo de usuário do TaxOne no NCM do item.
    public class CodigoCestService
    {
        public static readonly string CodigoCestFieldName = "U_TX_CodigoCest";
        public static readonly string CodigoCestSapFieldName = "CESTCode";

        public string GetCodigoCest(string pCompanyDb, int pNcmAbsEntry, string pNcm, string pItemCode,
            bool pExisteCampoCestNoNcm, bool pExisteCampoCestNoItem, bool pExisteCampoCestSapNoItem)
        {
            var item = (pItemCode ?? string.Empty).Replace("'", "''");
            string cest = null;

            if (pExisteCampoCestNoItem)
                cest = Consultar($"SELECT [{CodigoCestFieldName}] FROM [{pCompanyDb}]..[OITM] WHERE [ItemCode] = '{item}'");

            if (string.IsNullOrEmpty(cest) && pExisteCampoCestSapNoItem)
                cest = Consultar($"SELECT T1.[Code] FROM [{pCompanyDb}]..[OITM] T0 INNER JOIN [{pCompanyDb}]..[OCEST] T1 ON T1.[AbsEntry] = T0.[{CodigoCestSapFieldName}] WHERE T0.[ItemCode] = '{item}'");

            if (string.IsNullOrEmpty(cest) && pExisteCampoCestNoNcm)
                cest = pNcmAbsEntry > 0
                    ? Consultar($"SELECT [{CodigoCestFieldName}] FROM [{pCompanyDb}]..[ONCM] WHERE [AbsEntry] = {pNcmAbsEntry}")
                    : Consultar($"SELECT [{CodigoCestFieldName}] FROM [{pCompanyDb}]..[ONCM] WHERE [NcmCode] = '{(pNcm ?? string.Empty).Replace("'", "''")}'");

            return cest ?? string.Empty;
        }

        private static string Consultar(string pSql)
        {
            return Connection.Instance.SqlExecuteScalar<string>(ConvertExtension.ConvertSql(pSql));
        }
    }
}
