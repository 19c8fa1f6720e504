using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Nampula.DI.SqlDialects
{
    /// <summary>Escreve o SQL para o servidor da conexão: SQL Server ([db]..[tabela]) ou HANA ("schema"."tabela").</summary>
    public interface ISqlQueryGenerator
    {
        string SetQuote(string pName);
        string MakeFullTableName(string pDataBase, string pTableName);
        Tuple<string, List<DbParameter>> GetSelectStatment(TableQuery pQuery);
        Tuple<string, List<DbParameter>> GetExecute(StoredProcedure pProcedure);
        /// <summary>Aponta a conexão para ConnectionParameter.Database quando ela está em outro.</summary>
        void ChangeDatabaseIfNeeded(IDbConnection pConnection);
    }
}
