using System.Data;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>
    /// Uma stored procedure: seus membros TableAdapterField são os parâmetros, na ordem de declaração.
    /// O DataBaseAdapter.Start executa seus scripts (Files) quando estão embutidos no assembly.
    /// </summary>
    public abstract class StoredProcedure : DataObject
    {
        protected StoredProcedure(string pName, string[] pFiles) : base(pName)
        {
            Files = pFiles ?? new string[0];
        }

        internal string[] Files { get; }

        /// <summary>Criar a procedure só quando ela não existe (nunca substituí-la).</summary>
        public bool OnlyCreate { get; set; }

        /// <summary>Linhas retornadas pelo último Execute(true).</summary>
        public DataTable Result { get; protected set; }

        /// <summary>Executa a procedure; com withResult as linhas vão para Result. False quando não retornou linhas.</summary>
        public virtual bool Execute(bool withResult = true)
        {
            var statment = SqlDialectFactory.Generator.GetExecute(this);
            if (!withResult)
            {
                Connection.Instance.SqlServerExecute(statment.Item1, statment.Item2);
                return true;
            }
            Result = Connection.Instance.SqlServerQuery(statment.Item1, statment.Item2);
            return Result.Rows.Count > 0;
        }

        internal bool Exists()
        {
            var conn = Connection.Instance;
            var sql = conn.IsHana
                ? $"SELECT COUNT(*) FROM SYS.PROCEDURES WHERE SCHEMA_NAME = '{DBName}' AND PROCEDURE_NAME = '{Name}'"
                : $"SELECT COUNT(*) FROM [{DBName}].sys.objects WHERE name = '{Name}' AND type = 'P'";
            return conn.SqlExecuteScalar<int>(sql) > 0;
        }
    }
}
