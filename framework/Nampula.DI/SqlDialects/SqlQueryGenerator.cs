/*
 * Turns query descriptions, table objects and stored procedures into SQL text for SQL Server or
 * HANA, with the dialect fixed by the flag given to the constructor. The flag decides quoting, the
 * parameter prefix, row limits, lock hints and column types. Each statement builder creates a
 * fresh Context that collects DbParameters in call order and returns the SQL together with that
 * list. The select builder passes the same Context through union subqueries, joins and conditions,
 * so parameter numbers stay unique within one statement. DDL builders inline literals instead of
 * parameters, and ChangeDatabaseIfNeeded points a connection at the configured database or schema
 * before commands run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Nampula.DI.SqlDialects
{
    /// <summary>
    /// SQL do Nampula.DI para SQL Server ou HANA. O SQL do HANA é escrito de forma a rodar também no substituto
    /// PostgreSQL depois que o stubs/hana/hana-functions.sql foi executado (DUMMY, SYS.TABLES, CURRENT_IDENTITY_VALUE(), ...);
    /// onde HANA e PostgreSQL não têm sintaxe comum (ALTER TABLE ... ADD, SET SCHEMA) usa-se a forma do substituto.
    /// </summary>
    internal class SqlQueryGenerator : ISqlQueryGenerator
    {
        /// <summary>
        /// Remembers, per connection, the schema last set on it so the SET is not sent again for
        /// each command. The table is static, so all generator instances share it, and an entry
        /// goes away once its connection is collected.
        /// </summary>
        static readonly ConditionalWeakTable<IDbConnection, string> s_currentSchema = new ConditionalWeakTable<IDbConnection, string>();

        readonly bool m_IsHana;

        public SqlQueryGenerator(bool pIsHana)
        {
            m_IsHana = pIsHana;
        }

        class Context
        {
            public readonly List<DbParameter> Params = new List<DbParameter>();
            public readonly SqlQueryGenerator Generator;
            public Context(SqlQueryGenerator pGenerator) { Generator = pGenerator; }

            public string Add(object pValue, DbType pDbType)
            {
                var name = Generator.ParamName("p" + Params.Count);
                Params.Add(Connection.Instance.CreateParameter(name, pValue, pDbType));
                return name;
            }
        }

        /// <summary>
        /// For example, OCRD becomes [OCRD] on SQL Server and "OCRD" on HANA.
        /// </summary>
        public string SetQuote(string pName) => m_IsHana ? $"\"{pName}\"" : $"[{pName}]";

        public string MakeFullTableName(string pDataBase, string pTableName)
        {
            if (string.IsNullOrEmpty(pDataBase))
                return SetQuote(pTableName);
            // SQL Server uses the database..table form with the default schema, so ("SBO", "OCRD")
            // gives [SBO]..[OCRD]; HANA gives "SBO"."OCRD".
            return m_IsHana ? $"{SetQuote(pDataBase)}.{SetQuote(pTableName)}" : $"{SetQuote(pDataBase)}..{SetQuote(pTableName)}";
        }

        internal string ParamName(string pName) => (m_IsHana ? ":" : "@") + pName;

        /// <summary>
        /// Returns without doing anything when no database is configured. On SQL Server it calls
        /// ChangeDatabase only when the names differ ignoring case. On HANA it sends the schema
        /// switch once per connection and schema, using the cache.
        /// </summary>
        public void ChangeDatabaseIfNeeded(IDbConnection pConnection)
        {
            var database = Connection.Instance.ConnectionParameter.Database;
            if (string.IsNullOrEmpty(database))
                return;
            if (!m_IsHana)
            {
                if (!string.Equals(pConnection.Database, database, StringComparison.OrdinalIgnoreCase))
                    pConnection.ChangeDatabase(database);
                return;
            }
            if (s_currentSchema.TryGetValue(pConnection, out var current) && current == database)
                return;
            using (var cmd = pConnection.CreateCommand())
            {
                // HANA: SET SCHEMA "x"; o substituto PostgreSQL indica o schema atual com search_path.
                cmd.CommandText = $"SET search_path TO {SetQuote(database)}, public";
                cmd.ExecuteNonQuery();
            }
            // ConditionalWeakTable.Add throws when the key already exists, so the old entry is
            // removed first.
            s_currentSchema.Remove(pConnection);
            s_currentSchema.Add(pConnection, database);
        }

        /// <summary>
        /// Fields of type SQL carry raw SQL text in Value and are inlined as they are. Other fields
        /// are quoted and prefixed with the owner's current QueryAlias, for example T1."CardCode".
        /// </summary>
        string FieldRef(TableAdapterField pField)
        {
            if (pField.FieldType == eFieldType.SQL)
                return Convert.ToString(pField.Value);
            var alias = pField.Owner?.QueryAlias;
            return string.IsNullOrEmpty(alias) ? SetQuote(pField.Name) : $"{alias}.{SetQuote(pField.Name)}";
        }

        public Tuple<string, List<DbParameter>> GetSelectStatment(TableQuery pQuery)
        {
            var ctx = new Context(this);
            var sql = BuildSelect(pQuery, ctx);
            return Tuple.Create(sql, ctx.Params);
        }

        /// <summary>
        /// Changes the aliases on the query objects themselves. With joins, an unaliased main table
        /// becomes TQ0, and each join at index i without an alias, or with the main alias, becomes
        /// TQ(i+1). For example, two unaliased joins get TQ1 and TQ2.
        /// </summary>
        string BuildSelect(TableQuery pQuery, Context pCtx)
        {
            // As tabelas de um join se distinguem pelos seus aliases: as que não receberam um ganham um.
            if (pQuery.Joins.Count > 0)
            {
                if (pQuery.Table != null && string.IsNullOrEmpty(pQuery.Alias))
                    pQuery.Alias = "TQ0";
                for (var i = 0; i < pQuery.Joins.Count; i++)
                    if (pQuery.Joins[i].Query.Table != null && (string.IsNullOrEmpty(pQuery.Joins[i].Query.Alias) || pQuery.Joins[i].Query.Alias == pQuery.Alias))
                        pQuery.Joins[i].Query.Alias = "TQ" + (i + 1);
            }
            var sb = new StringBuilder("SELECT ");
            if (pQuery.Distinct)
                sb.Append("DISTINCT ");
            // SQL Server limits rows with TOP right after SELECT; HANA adds LIMIT at the end of
            // the statement instead.
            if (pQuery.Top > 0 && !m_IsHana)
                sb.Append($"TOP {pQuery.Top} ");
            // A missing or empty field list, or AllFields, selects every column.
            var fields = pQuery.Fields == null || pQuery.Fields.Count == 0 || pQuery.Fields.AllFields ? "*" : string.Join(", ", pQuery.Fields.Select(SelectField));
            // só os campos de usuário que a tabela não declara (U_..., sem dono, ainda que incluídos nas suas colunas): são lidos com as próprias colunas da tabela
            if (fields != "*" && pQuery.Table != null && pQuery.Joins.Count == 0 && !pQuery.Distinct
                && pQuery.Fields.All(f => f.Owner == null && f.FieldType != eFieldType.SQL && pQuery.Table.Collumns.Find(c => c.Name == f.Name)?.Owner == null))
                fields = (string.IsNullOrEmpty(pQuery.Alias) ? "*" : pQuery.Alias + ".*") + ", " + fields;
            sb.Append(fields);
            // Parameters are numbered in the order the parts are built: union subqueries in the
            // source first, then join conditions, then WHERE.
            sb.Append(" FROM ").Append(Source(pQuery, pCtx));
            sb.Append(Joins(pQuery, pCtx));

            var where = WhereClause(pQuery, pCtx);
            if (!string.IsNullOrEmpty(where))
                sb.Append(" WHERE ").Append(where);

            if (pQuery.OrderBy.Count > 0)
                sb.Append(" ORDER BY ").Append(string.Join(", ", pQuery.OrderBy.Select(o => FieldRef(o.Field.Field) + (o.Order == eOrder.DESC ? " DESC" : ""))));

            if (pQuery.Top > 0 && m_IsHana)
                sb.Append($" LIMIT {pQuery.Top}");
            return sb.ToString();
        }

        /// <summary>
        /// The relationship picks the join keyword: Left gives LEFT JOIN, Full gives FULL OUTER
        /// JOIN, and any other value gives INNER JOIN.
        /// </summary>
        string Joins(TableQuery pQuery, Context pCtx)
        {
            var sb = new StringBuilder();
            foreach (var join in pQuery.Joins)
            {
                sb.Append(join.RelationShip == eJoinRelationShip.Left ? " LEFT JOIN " : join.RelationShip == eJoinRelationShip.Full ? " FULL OUTER JOIN " : " INNER JOIN ");
                sb.Append(JoinSource(join.Query, pCtx));
                // um objeto de tabela ligado duas vezes (T5, T7) responde em cada cláusula ON com o alias daquele join
                var owner = join.Query.Table;
                var ownerAlias = owner?.QueryAlias;
                if (owner != null)
                    owner.QueryAlias = join.Query.Alias;
                // The ON conditions are rendered while the table carries the join alias. The join
                // query's own Where is rendered after the alias is restored.
                var on = Conditions(join.Where ?? new WhereCollection(), pCtx);
                if (owner != null)
                    owner.QueryAlias = ownerAlias;
                var inner = Conditions(join.Query.Where, pCtx);
                var all = new[] { on, inner }.Where(c => !string.IsNullOrEmpty(c)).ToList();
                // The two parts are joined with AND, each in parentheses, for example " ON (a = b)
                // AND (c = d)". When both are empty, "1 = 1" keeps the ON clause valid.
                sb.Append(" ON ").Append(all.Count == 0 ? "1 = 1" : string.Join(" AND ", all.Select(c => $"({c})")));
            }
            return sb.ToString();
        }

        // Uma tabela juntada que tem as suas próprias junções vai entre parênteses com elas: (T1 INNER JOIN T2 ON ...).
        string JoinSource(TableQuery pQuery, Context pCtx)
        {
            if (pQuery.Joins.Count == 0)
                return Source(pQuery, pCtx);
            return "(" + Source(pQuery, pCtx) + Joins(pQuery, pCtx) + ")";
        }

        string SelectField(TableAdapterField pField)
        {
            return pField.FieldType == eFieldType.SQL ? $"{FieldRef(pField)} AS {SetQuote(pField.Name)}" : FieldRef(pField);
        }

        /// <summary>
        /// When there are internal queries, the source is their UNION ALL in parentheses under the
        /// query alias, or T_AL if there is none. Otherwise it is the table name and alias, plus
        /// WITH (NOLOCK) on SQL Server unless the table opts out.
        /// </summary>
        string Source(TableQuery pQuery, Context pCtx)
        {
            if (pQuery.InternalQuery != null && pQuery.InternalQuery.Count > 0)
                return "(" + string.Join(" UNION ALL ", pQuery.InternalQuery.Select(q => BuildSelect(q, pCtx))) + ") " + (pQuery.Alias ?? "T_AL");
            var source = MakeFullTableName(pQuery.DbName, pQuery.TableName);
            if (!string.IsNullOrEmpty(pQuery.Alias))
                source += " " + pQuery.Alias;
            if (!m_IsHana && !pQuery.Table.WithoutNotLock)
                source += " WITH (NOLOCK)";
            return source;
        }

        /// <summary>
        /// The base Where comes first. Each non-empty group follows in parentheses, joined by its
        /// own Relation; empty groups are skipped. The whole clause is not wrapped, so "A OR (B)
        /// AND (C)" follows SQL precedence, where AND binds before OR.
        /// </summary>
        string WhereClause(TableQuery pQuery, Context pCtx)
        {
            var sb = new StringBuilder(Conditions(pQuery.Where, pCtx));
            foreach (var group in pQuery.Wheres)
            {
                var text = Conditions(group, pCtx);
                if (string.IsNullOrEmpty(text))
                    continue;
                if (sb.Length > 0)
                    sb.Append(group.Relation == eRelationship.Or ? " OR " : " AND ");
                sb.Append('(').Append(text).Append(')');
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first condition's Relationship is ignored. Each later condition is prefixed by OR or
        /// AND according to its own Relationship.
        /// </summary>
        string Conditions(IList<QueryParam> pParams, Context pCtx)
        {
            var sb = new StringBuilder();
            foreach (var param in pParams)
            {
                if (sb.Length > 0)
                    sb.Append(param.Relationship == eRelationship.Or ? " OR " : " AND ");
                sb.Append(Condition(param, pCtx));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any condition without an entry here maps to "=".
        /// </summary>
        static string Operator(eCondition pCondition)
        {
            switch (pCondition)
            {
                case eCondition.NotEqual: return "<>";
                case eCondition.Lower: return "<";
                case eCondition.LessOrEqual: return "<=";
                case eCondition.GreaterOrEquals: return ">=";
                case eCondition.Like: return "LIKE";
                case eCondition.NotLike: return "NOT LIKE";
                default: return "=";
            }
        }

        string Condition(QueryParam pParam, Context pCtx)
        {
            var field = FieldRef(pParam.Field);
            // When the value is another column, the two fields are compared directly and no
            // parameter is added.
            if (pParam.Value1Column != null)
                return $"{field} {Operator(pParam.Condition)} {FieldRef(pParam.Value1Column.Field)}";

            var value = pParam.Value1;
            switch (pParam.Condition)
            {
                case eCondition.IsNull:
                    return $"{field} IS NULL";
                case eCondition.Between:
                    return $"{field} BETWEEN {pCtx.Add(value, pParam.Field.DbType)} AND {pCtx.Add(pParam.Value2, pParam.Field.DbType)}";
                case eCondition.IsNotNull:
                    return $"{field} IS NOT NULL";
                case eCondition.NotEmpty:
                    // Emptiness is measured with LENGTH on HANA and DATALENGTH on SQL Server.
                    return $"({field} IS NOT NULL AND {(m_IsHana ? "LENGTH" : "DATALENGTH")}({field}) > 0)";
                case eCondition.In:
                case eCondition.NotIn:
                    // Any enumerable other than a string expands to one parameter per element; a
                    // string or a single value becomes a one-element list.
                    var values = value is IEnumerable list && !(value is string) ? list.Cast<object>().ToList() : new List<object> { value };
                    // An empty list makes IN match nothing ("1 = 0") and NOT IN match everything
                    // ("1 = 1").
                    if (values.Count == 0)
                        return pParam.Condition == eCondition.In ? "1 = 0" : "1 = 1";
                    var names = values.Select(v => pCtx.Add(v, pParam.Field.DbType));
                    return $"{field} {(pParam.Condition == eCondition.In ? "IN" : "NOT IN")} ({string.Join(", ", names)})";
                case eCondition.Like:
                case eCondition.NotLike:
                    var text = Convert.ToString(value);
                    // Text without a wildcard is wrapped on both sides, so "abc" searches "%abc%".
                    // Text that already contains % is used as given.
                    if (text != null && !text.Contains("%"))
                        text = "%" + text + "%";
                    return $"{field} {Operator(pParam.Condition)} {pCtx.Add(text, DbType.String)}";
            }
            // A null or DBNull value becomes IS NOT NULL for NotEqual and IS NULL for every other
            // operator.
            if (value == null || value is DBNull)
                return pParam.Condition == eCondition.NotEqual ? $"{field} IS NOT NULL" : $"{field} IS NULL";
            return $"{field} {Operator(pParam.Condition)} {pCtx.Add(value, pParam.Field.DbType)}";
        }

        /// <summary>
        /// Uses the field's value when it is set, otherwise its DefaultValue. Failing both, it uses
        /// the CLR default for value types other than DateTime, so an empty Int32 is written as 0
        /// and an empty DateTime as null.
        /// </summary>
        static object InsertValue(TableAdapterField pField)
        {
            if (!pField.IsNull)
                return pField.Value;
            if (pField.DefaultValue != null)
                return pField.DefaultValue;
            var type = TableAdapter.ClrType(pField.DbType);
            return type.IsValueType && type != typeof(DateTime) ? Activator.CreateInstance(type) : null;
        }

        internal Tuple<string, List<DbParameter>> GetInsertStatment(TableAdapter pTable)
        {
            var ctx = new Context(this);
            // Identity columns and non-column fields are excluded. The column list and the VALUES
            // placeholders come from the same list, so they line up by position.
            var fields = pTable.Collumns.Where(c => !c.IsIdentity && c.FieldType == eFieldType.Column).ToList();
            var sql = $"INSERT INTO {MakeFullTableName(pTable.DBName, pTable.TableName)} ({string.Join(", ", fields.Select(f => SetQuote(f.Name)))}) " +
                      $"VALUES ({string.Join(", ", fields.Select(f => ctx.Add(InsertValue(f), f.DbType)))})";
            return Tuple.Create(sql, ctx.Params);
        }

        internal string GetIdentityStatment(TableAdapter pTable)
        {
            // Both forms read the identity generated in the current session, so this has to run on
            // the same connection as the insert.
            return m_IsHana ? "SELECT CURRENT_IDENTITY_VALUE() FROM DUMMY" : "SELECT SCOPE_IDENTITY()";
        }

        /// <summary>
        /// Throws when the table has no key fields, so an update or delete is never built without a
        /// WHERE clause.
        /// </summary>
        string KeyWhere(TableAdapter pTable, Context pCtx)
        {
            var keys = pTable.KeyFields;
            if (keys.Count == 0)
                throw new InvalidOperationException($"A tabela [{pTable.TableName}] não tem chave.");
            return string.Join(" AND ", keys.Select(k => $"{SetQuote(k.Name)} = {pCtx.Add(k.Value, k.DbType)}"));
        }

        internal Tuple<string, List<DbParameter>> GetUpdateStatment(TableAdapter pTable)
        {
            var ctx = new Context(this);
            // Key columns appear only in the WHERE clause. The SET parameters are added first,
            // then the key parameters.
            var fields = pTable.Collumns.Where(c => !c.IsKey && !c.IsIdentity && c.FieldType == eFieldType.Column).ToList();
            var sets = string.Join(", ", fields.Select(f => $"{SetQuote(f.Name)} = {ctx.Add(InsertValue(f), f.DbType)}"));
            var sql = $"UPDATE {MakeFullTableName(pTable.DBName, pTable.TableName)} SET {sets} WHERE {KeyWhere(pTable, ctx)}";
            return Tuple.Create(sql, ctx.Params);
        }

        internal Tuple<string, List<DbParameter>> GetDeleteStatment(TableAdapter pTable)
        {
            var ctx = new Context(this);
            var sql = $"DELETE FROM {MakeFullTableName(pTable.DBName, pTable.TableName)} WHERE {KeyWhere(pTable, ctx)}";
            return Tuple.Create(sql, ctx.Params);
        }

        public Tuple<string, List<DbParameter>> GetExecute(StoredProcedure pProcedure)
        {
            var ctx = new Context(this);
            var names = pProcedure.Collumns.Select(f => ctx.Add(f.Value, f.DbType)).ToList();
            var name = MakeFullTableName(pProcedure.DBName, pProcedure.Name);
            var sql = m_IsHana
                ? $"CALL {name}({string.Join(", ", names)})"
                : $"EXEC {name} {string.Join(", ", pProcedure.Collumns.Select((f, i) => $"@{f.Name} = {names[i]}"))}";
            return Tuple.Create(sql, ctx.Params);
        }

        /// <summary>
        /// Text and unlisted types use a bounded string up to 5000 on HANA and 4000 on SQL Server,
        /// and an unbounded type beyond that. Size 0 gives NCLOB or NVARCHAR(MAX), and a decimal
        /// without size gives DECIMAL(19, 6).
        /// </summary>
        string ColumnType(TableAdapterField pField)
        {
            switch (pField.DbType)
            {
                case DbType.Int16: return "SMALLINT";
                case DbType.Int32: return m_IsHana ? "INTEGER" : "INT";
                case DbType.Int64: return "BIGINT";
                case DbType.Decimal:
                case DbType.Currency: return pField.Size > 0 ? $"DECIMAL({pField.Size}, {pField.Decimals})" : "DECIMAL(19, 6)";
                case DbType.Double: return "FLOAT";
                case DbType.Boolean: return m_IsHana ? "BOOLEAN" : "BIT";
                case DbType.Date: return "DATE";
                case DbType.DateTime: return m_IsHana ? "TIMESTAMP" : "DATETIME";
                case DbType.Binary: return m_IsHana ? "BLOB" : "VARBINARY(MAX)";
                default:
                    if (m_IsHana)
                        return pField.Size > 0 && pField.Size <= 5000 ? $"VARCHAR({pField.Size})" : "NCLOB";
                    return pField.Size > 0 && pField.Size <= 4000 ? $"NVARCHAR({pField.Size})" : "NVARCHAR(MAX)";
            }
        }

        /// <summary>
        /// Key columns are NOT NULL and all others NULL. For example, an Int32 identity key on SQL
        /// Server gives [Id] INT IDENTITY(1,1) NOT NULL.
        /// </summary>
        string ColumnDefinition(TableAdapterField pField)
        {
            var sb = new StringBuilder(SetQuote(pField.Name)).Append(' ').Append(ColumnType(pField));
            if (pField.DefaultValue != null)
                sb.Append(" DEFAULT ").Append(Literal(pField.DefaultValue));
            if (pField.IsIdentity)
                sb.Append(m_IsHana ? " GENERATED BY DEFAULT AS IDENTITY" : " IDENTITY(1,1)");
            sb.Append(pField.IsKey ? " NOT NULL" : " NULL");
            return sb.ToString();
        }

        /// <summary>
        /// Renders DDL defaults inline, since column definitions take no parameters. Single quotes
        /// in strings are doubled, dates use an invariant yyyy-MM-dd HH:mm:ss form, and enums are
        /// written as their integer value.
        /// </summary>
        string Literal(object pValue)
        {
            switch (pValue)
            {
                case bool b: return m_IsHana ? (b ? "TRUE" : "FALSE") : (b ? "1" : "0");
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'";
                case Enum e: return Convert.ToInt32(e).ToString(System.Globalization.CultureInfo.InvariantCulture);
                default: return Convert.ToString(pValue, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        internal string GetCreateTable(TableAdapter pTable)
        {
            // Only fields of type Column become columns. A PRIMARY KEY constraint is added when
            // the table has key fields.
            var columns = pTable.Collumns.Where(c => c.FieldType == eFieldType.Column).Select(ColumnDefinition).ToList();
            var keys = pTable.KeyFields;
            if (keys.Count > 0)
                columns.Add($"PRIMARY KEY ({string.Join(", ", keys.Select(k => SetQuote(k.Name)))})");
            return $"CREATE TABLE {MakeFullTableName(pTable.DBName, pTable.TableName)} ({string.Join(", ", columns)})";
        }

        internal string GetAddColumn(TableAdapter pTable, TableAdapterField pField)
        {
            // O HANA escreve ADD ("col" tipo); o substituto PostgreSQL não tem essa forma, então usa-se o ADD "col" tipo comum.
            return $"ALTER TABLE {MakeFullTableName(pTable.DBName, pTable.TableName)} ADD {ColumnDefinition(pField)}";
        }

        /// <summary>
        /// The caller must bind the schema or database name to a parameter named n, using the
        /// dialect's prefix.
        /// </summary>
        internal string GetExistsDataBase() => m_IsHana
            ? $"SELECT COUNT(*) FROM SYS.SCHEMAS WHERE SCHEMA_NAME = {ParamName("n")}"
            : "SELECT COUNT(*) FROM sys.databases WHERE name = @n";

        internal string GetCreateDataBase(string pDataBase) => m_IsHana ? $"CREATE SCHEMA {SetQuote(pDataBase)}" : $"CREATE DATABASE {SetQuote(pDataBase)}";

        internal string GetServerDate() => m_IsHana ? "SELECT CURRENT_TIMESTAMP FROM DUMMY" : "SELECT GETDATE()";
    }
}
