using System;
using System.Collections.Generic;
using System.Data.Common;
using Nampula.DI;
using Nampula.DI.B1.UserPermissions;

namespace Nampula.UI.Permissions
{
    /// <summary>
    /// As autorizações de usuário do SAP Business One do usuário logado: um superusuário (OUSR.SUPERUSER = 'Y') tem todas;
    /// senão a linha do usuário no USR3 para o id da autorização diz total ('F'), somente leitura ('R') ou nenhuma.
    /// </summary>
    public static class Permission
    {
        public static bool HasPermission(string pPermissionId, PermissionType pType = PermissionType.ReadAndWrite, bool pThrowException = false)
        {
            var level = GetLevel(pPermissionId);
            var ok = level == "F"
                || (pType == PermissionType.View && level == "R");
            if (!ok && pThrowException)
                throw new UnauthorizedAccessException(string.Format("O usuário [{0}] não tem autorização para esta operação [{1}].",
                    Application.GetInstance().Company.UserName, pPermissionId));
            return ok;
        }

        private static string GetLevel(string pPermissionId)
        {
            var company = Application.GetInstance().Company;
            var connection = Connection.Instance;
            var hana = connection.IsHana;
            Func<string, string> table = t => hana ? "\"" + company.DatabaseName + "\".\"" + t + "\"" : "[" + company.DatabaseName + "]..[" + t + "]";
            Func<string, string> col = c => hana ? "\"" + c + "\"" : "[" + c + "]";
            var sql = "SELECT T1." + col("SUPERUSER") + ", T0." + col("Permission")
                + " FROM " + table("OUSR") + " T1 LEFT JOIN " + table("USR3") + " T0 ON T0." + col("UserLink") + " = T1." + col("USERID")
                + " AND T0." + col("PermId") + " = '" + pPermissionId.Replace("'", "''") + "'"
                + " WHERE T1." + col("USER_CODE") + " = '" + (company.UserName ?? "").Replace("'", "''") + "'";
            var rows = connection.Query(sql, r => new[] { Convert.ToString(r[0]), r.IsDBNull(1) ? "" : Convert.ToString(r[1]) });
            if (rows.Count == 0) return "N";
            return rows[0][0] == "Y" ? "F" : rows[0][1];
        }
    }
}
