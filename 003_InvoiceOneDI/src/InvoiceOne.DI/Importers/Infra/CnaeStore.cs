using Nampula.DI;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Helpers;
using System;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Responsável por retornar Dados do CNAE no banco.
    /// </summary>
    internal class CnaeStore
    {
        /// <summary>
        /// Realiza consulta e carrega campos desejados
        /// </summary>
        /// <param name="companyDb">Empresa que a transação será realizada.</param>
        /// <param name="cnaeCode">Código CNAE.</param>
        public CNAE GetByCode(string companyDb, string cnaeCode)
        {
            var database = DBInvOne.DatabaseName();
            cnaeCode = cnaeCode?.Replace("'", "''");

            string sqlQuery = Connection.Instance.IsHana ?
                $"Select T0.\"AbsId\" From \"{companyDb}\".\"OCNA\" T0 " +
                $@" Where ""{database}"".""ReplaceCaracter""(T0.""CNAECode"",'@-.,/\()[]”','') = '{cnaeCode}'" :
                $@"Select T0.AbsId From [{companyDb}]..[OCNA] T0 with(nolock) Where ""{database}"".dbo.ReplaceCaracter
                    (T0.CNAECode,'@-.,/\()[]”','') = '{cnaeCode}' ";

            var code = Connection.Instance.SqlExecuteScalar<int>(sqlQuery, default);
            if (code == 0)
                return null;

            return B1Helper.GetCnaeCode(code, companyDb);
        }
    }
}
