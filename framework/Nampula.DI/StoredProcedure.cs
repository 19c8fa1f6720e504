using System.Data;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>
    /// A stored procedure: its TableAdapterField members are the parameters, in declaration order.
    /// DataBaseAdapter.Start runs its scripts (Files) when they are embedded in the assembly.
    /// </summary>
    public abstract class StoredProcedure : DataObject
    {
        protected StoredProcedure(string pName, string[] pFiles) : base(pName)
        {
            Files = pFiles ?? new string[0];
        }

        internal string[] Files { get; }

        /// <summary>Create the procedure only when it does not exist (never replace it).</summary>
        public bool OnlyCreate { get; set; }

        /// <summary>Rows returned by the last Execute(true).</summary>
        public DataTable Result { get; protected set; }

        /// <summary>Runs the procedure; with withResult the rows go to Result. False when it returned no rows.</summary>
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
