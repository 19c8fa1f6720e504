using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Nampula.DI.SqlDialects
{
    /// <summary>Writes SQL for the connection's server: SQL Server ([db]..[table]) or HANA ("schema"."table").</summary>
    public interface ISqlQueryGenerator
    {
        string SetQuote(string pName);
        string MakeFullTableName(string pDataBase, string pTableName);
        Tuple<string, List<DbParameter>> GetSelectStatment(TableQuery pQuery);
        Tuple<string, List<DbParameter>> GetExecute(StoredProcedure pProcedure);
        /// <summary>Points the connection at ConnectionParameter.Database when it is elsewhere.</summary>
        void ChangeDatabaseIfNeeded(IDbConnection pConnection);
    }
}
