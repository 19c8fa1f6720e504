using System;
using Nampula.DI;

namespace TaxOne.DI.Helpers
{
    // Verifica o período contábil do SAP (OFPR) de uma data de documento: vazio quando os documentos podem ser lançados nessa data.
    public class ServicoDoPeriodoContabil
    {
        public string ValidarPeriodoContabil(DateTime pData, string pCompanyDb)
        {
            var data = pData.ToString("yyyy-MM-dd");
            var sql = ConvertExtension.ConvertSql(
                $"SELECT [PeriodStat] FROM [{pCompanyDb}]..[OFPR] WHERE [F_RefDate] <= '{data}' AND [T_RefDate] >= '{data}'");

            var status = Connection.Instance.SqlExecuteScalar<string>(sql);

            if (string.IsNullOrEmpty(status))
                return $"Não há período contábil cadastrado para a data [{pData:dd/MM/yyyy}].";
            if (status == "Y")
                return $"O período contábil da data [{pData:dd/MM/yyyy}] está bloqueado.";
            if (status == "C")
                return $"O período contábil da data [{pData:dd/MM/yyyy}] está em encerramento.";
            return string.Empty;
        }
    }
}
