/*
 * Fetches the creation statement of a database object by calling SYS.GET_OBJECT_DEFINITION with
 * the schema and the object name as bound parameters. The returned rows are stored in Result.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>SYS.GET_OBJECT_DEFINITION do HANA: o comando de criação de um objeto do schema DbName.</summary>
    public class sp_GetObjectDefinition : StoredProcedure
    {
        public struct FieldsNameResult
        {
            public const string CreationStatement = "OBJECT_CREATION_STATEMENT";
        }

        public sp_GetObjectDefinition() : base("GET_OBJECT_DEFINITION", new string[0])
        { }

        public string ObjName { get; set; }
        /// <summary>
        /// DbName is another name for the inherited DBName, which is passed as the schema argument.
        /// </summary>
        public string DbName { get => DBName; set => DBName = value; }

        public override bool Execute(bool withResult = true)
        {
            var conn = Connection.Instance;
            var generator = SqlDialectFactory.Dialect;
            var pars = new List<DbParameter>
            {
                conn.CreateParameter(generator.ParamName("s"), DbName, DbType.String),
                conn.CreateParameter(generator.ParamName("o"), ObjName, DbType.String)
            };
            // Placeholder names come from the active SQL dialect so they match the provider. The
            // values are bound as parameters, not spliced into the command text.
            Result = conn.SqlServerQuery($"CALL SYS.GET_OBJECT_DEFINITION({generator.ParamName("s")}, {generator.ParamName("o")})", pars);
            // Returns true only when the call produced at least one row.
            return Result.Rows.Count > 0;
        }
    }
}
