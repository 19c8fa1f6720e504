/*
 * Connects to SQL Server, or to PostgreSQL through Npgsql when the parameter is marked HANA, and
 * runs every query, command, scalar and mapped read through one Execute helper. One process-wide
 * instance holds the ConnectionParameter. Each call either borrows the thread's open transaction
 * connection or opens and disposes a connection of its own. On the HANA path the SQL text is
 * rewritten by HanaDdlParaPostgreSql before it runs. Bound values are coerced by ToDbValue and
 * read values by ConvertTo, and the catalog helpers pick the system view by dialect.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Nampula.DI.SqlDialects;
using Npgsql;

namespace Nampula.DI
{
    /// <summary>
    /// A única configuração de conexão do processo. O SQL Server passa pelo System.Data.SqlClient; o HANA é substituído pelo
    /// PostgreSQL (Npgsql), cada schema do HANA sendo um schema de um banco PostgreSQL (ver ConnectionParameter).
    /// Os comandos executam dentro da transação aberta da thread (TransManager) quando há uma.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Created eagerly and shared by every caller; DataBaseAdapter.Start replaces its
        /// ConnectionParameter before any database work.
        /// </summary>
        static readonly Connection s_instance = new Connection();

        public static Connection Instance => s_instance;

        /// <summary>
        /// Starts non-null, so reading IsHana before Start does not fail.
        /// </summary>
        public ConnectionParameter ConnectionParameter { get; set; } = new ConnectionParameter();

        /// <summary>
        /// The null check makes IsHana false when the parameter was set to null, which selects the
        /// SqlClient types below.
        /// </summary>
        public bool IsHana => ConnectionParameter != null && ConnectionParameter.IsHana;

        /// <summary>Quando true, o DataBaseAdapter.Start não cria um banco (schema) que falta.</summary>
        public bool DontCreateDb { get; set; }

        /// <summary>
        /// Both properties return the same SqlDialectFactory.Generator; the dialect is not chosen
        /// here.
        /// </summary>
        public ISqlQueryGenerator SqlQueryGenerator => SqlDialectFactory.Generator;

        public ISqlQueryGenerator SqlDialect => SqlDialectFactory.Generator;

        /// <summary>Abre (e fecha) uma conexão para verificar os parâmetros; lança exceção quando o servidor não responde.</summary>
        public void Connect()
        {
            // Opening the connection is the test itself; a bad server or bad credentials surface
            // as the exception from Open or ChangeDatabaseIfNeeded.
            using (var con = OpenConnection())
            { }
        }

        /// <summary>
        /// Rebuilt from ConnectionParameter on every call, so a changed parameter takes effect on
        /// the next connection.
        /// </summary>
        internal string GetConnectionString()
        {
            var p = ConnectionParameter;
            if (p.IsHana)
            {
                var server = p.Server ?? string.Empty;
                var port = 5432;
                var idx = server.LastIndexOf(':');
                // The port follows the last colon, so "db01:5433" gives Host db01 and Port 5433,
                // and with no colon the port stays 5432. A colon at index 0 is not treated as a
                // separator, and text that is not a number makes TryParse set port to 0.
                if (idx > 0)
                {
                    int.TryParse(server.Substring(idx + 1), out port);
                    server = server.Substring(0, idx);
                }
                // p.Database is not used on this path; the database comes from the app setting
                // "Nampula.HanaDatabase", or from the fallback name when the setting is absent.
                var builder = new NpgsqlConnectionStringBuilder
                {
                    Host = server,
                    Port = port,
                    Username = p.DBUser,
                    Password = p.DBPassword,
                    Database = ConfigurationManager.AppSettings["Nampula.HanaDatabase"] ?? "invoiceone",
                    ApplicationName = p.ApplicationName ?? string.Empty
                };
                return builder.ConnectionString;
            }

            var sql = new SqlConnectionStringBuilder { DataSource = p.Server ?? string.Empty };
            // With no Database, InitialCatalog stays unset and the login's default database
            // applies.
            if (!string.IsNullOrEmpty(p.Database))
                sql.InitialCatalog = p.Database;
            // No user name means Windows integrated security. Otherwise a SQL login is used and a
            // null password becomes empty.
            if (string.IsNullOrEmpty(p.DBUser))
                sql.IntegratedSecurity = true;
            else
            {
                sql.UserID = p.DBUser;
                sql.Password = p.DBPassword ?? string.Empty;
            }
            if (!string.IsNullOrEmpty(p.ApplicationName))
                sql.ApplicationName = p.ApplicationName;
            return sql.ConnectionString;
        }

        internal DbConnection OpenConnection()
        {
            // The provider is picked from IsHana on each call, so CreateParameter must pick the
            // same way for its parameters to fit the command.
            DbConnection con = IsHana ? (DbConnection)new NpgsqlConnection(GetConnectionString()) : new SqlConnection(GetConnectionString());
            con.Open();
            // Runs on every new connection; Execute repeats it only for a borrowed transaction
            // connection.
            SqlDialectFactory.Dialect.ChangeDatabaseIfNeeded(con);
            return con;
        }

        internal DbParameter CreateParameter(string pName, object pValue, DbType pDbType)
        {
            DbParameter param = IsHana ? (DbParameter)new NpgsqlParameter() : new SqlParameter();
            param.ParameterName = pName;
            param.DbType = pDbType;
            // The value is normalized to pDbType before binding, so the provider receives a value
            // of the declared type.
            param.Value = ToDbValue(pValue, pDbType);
            return param;
        }

        internal static object ToDbValue(object pValue, DbType pDbType)
        {
            if (pValue == null || pValue is DBNull)
                return DBNull.Value;
            // Enums become their int value first, so eYesNo.Yes binds 1 as Int32 and "1" as
            // String, never "Y".
            if (pValue is Enum)
                pValue = Convert.ToInt32(pValue, CultureInfo.InvariantCulture);
            try
            {
                switch (pDbType)
                {
                    case DbType.Int16: return Convert.ToInt16(pValue, CultureInfo.InvariantCulture);
                    case DbType.Int32: return Convert.ToInt32(pValue, CultureInfo.InvariantCulture);
                    case DbType.Int64: return Convert.ToInt64(pValue, CultureInfo.InvariantCulture);
                    case DbType.Decimal:
                    case DbType.Currency: return Convert.ToDecimal(pValue, CultureInfo.InvariantCulture);
                    case DbType.Double: return Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
                    // The strings "1", "Y" and "true" (any case) are true and every other string,
                    // "N" included, is false. Non-strings go through Convert.ToBoolean, where 0 is
                    // false.
                    case DbType.Boolean: return pValue is string s ? (s == "1" || s.Equals("Y", StringComparison.OrdinalIgnoreCase) || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToBoolean(pValue, CultureInfo.InvariantCulture);
                    case DbType.Date:
                    case DbType.DateTime:
                        var date = Convert.ToDateTime(pValue, CultureInfo.InvariantCulture);
                        // Dates before 1753-01-01, the lower bound of SQL Server datetime, are
                        // sent as NULL on both providers; DateTime.MinValue binds NULL.
                        return date < new DateTime(1753, 1, 1) ? (object)DBNull.Value : date;
                    case DbType.String:
                    case DbType.AnsiString:
                    case DbType.StringFixedLength:
                    case DbType.AnsiStringFixedLength:
                        // A DateTime bound to a text column gets the fixed invariant form
                        // "yyyy-MM-dd HH:mm:ss", whatever the thread culture.
                        return pValue is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(pValue, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                // Only FormatException falls back to the raw value; InvalidCastException and
                // OverflowException still propagate.
                return pValue;
            }
            // Other DbTypes, such as Guid or Binary, pass the value through unchanged.
            return pValue;
        }

        /// <summary>
        /// O substituto do HANA (PostgreSQL) não tem o DDL de lista de colunas do HANA: ALTER TABLE t ALTER|ADD (c tipo, ...)
        /// vira ALTER TABLE t ALTER COLUMN c TYPE tipo, ... | ADD c tipo, ... As procedures do projeto lá são funções:
        /// CALL "schema"."nome"(args) vira SELECT * FROM "schema"."nome"(args). Uma procedure de uma empresa alterada no lugar
        /// (AlterProcedure: uma função PL/pgSQL lida de volta e executada de novo) recebe as linhas SQLScript do HANA escritas nela:
        /// :variavel vira variavel, CALL "schema"."nome" vira PERFORM, NVARCHAR/NCHAR VARCHAR/CHAR. SELECT TOP n ... do HANA vira
        /// SELECT ... LIMIT n. Qualquer outro comando executa como escrito.
        /// </summary>
        internal static string HanaDdlParaPostgreSql(string pSql)
        {
            if (Regex.IsMatch(pSql, @"^\s*CREATE\s+OR\s+REPLACE\s+FUNCTION\s", RegexOptions.IgnoreCase))
                return Regex.Replace(pSql, @"(?<![:\w]):(?=[A-Za-z_])|\bCALL(?=\s+"")|\bN(?=(VAR)?CHAR\b)", v => v.Length > 1 ? "PERFORM" : "", RegexOptions.IgnoreCase);
            // Only a quoted name, with an optional quoted schema, followed by "(" matches: CALL
            // "S"."P"(1,'x') becomes SELECT * FROM "S"."P"(1,'x'). Unquoted names run as written.
            var call = Regex.Match(pSql, @"^\s*CALL\s+(""[^""]+""(\s*\.\s*""[^""]+"")?\s*\(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (call.Success)
                return "SELECT * FROM " + call.Groups[1].Value;
            // SELECT TOP 10 a FROM t ORDER BY a; becomes SELECT a FROM t ORDER BY a LIMIT 10, and
            // the trailing semicolon is dropped.
            var top = Regex.Match(pSql, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (top.Success)
                return "SELECT " + top.Groups[2].Value + " LIMIT " + top.Groups[1].Value;
            // Group 1 holds "ALTER TABLE name" and group 2 the verb. Group 3 is greedy up to the
            // last ")", so it holds the whole column list.
            var m = Regex.Match(pSql, @"^\s*(ALTER\s+TABLE\s+\S+)\s+(ALTER|ADD)\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                return pSql;
            var colunas = new List<string>();
            // Commas split the list only at depth zero, so "A" NVARCHAR(10), "B" DECIMAL(19,6)
            // gives two items, not three.
            int nivel = 0, inicio = 0;
            var lista = m.Groups[3].Value;
            // The loop runs one past the end so that the last item is added without a trailing
            // comma.
            for (int i = 0; i <= lista.Length; i++)
            {
                if (i == lista.Length || (lista[i] == ',' && nivel == 0))
                {
                    colunas.Add(lista.Substring(inicio, i - inicio).Trim());
                    inicio = i + 1;
                }
                else if (lista[i] == '(') nivel++;
                else if (lista[i] == ')') nivel--;
            }
            var alterar = m.Groups[2].Value.Equals("ALTER", StringComparison.OrdinalIgnoreCase);
            return m.Groups[1].Value + " " + string.Join(", ", colunas.Select(c =>
            {
                // The first token, quoted or a bare word, is the column and the rest is its type.
                // ALTER ("A" NVARCHAR(20)) becomes ALTER COLUMN "A" TYPE NVARCHAR(20), and ADD
                // ("B" INT, "C" INT) becomes ADD "B" INT, ADD "C" INT.
                var partes = Regex.Match(c, @"^(""[^""]+""|\S+)\s+(.*)$", RegexOptions.Singleline);
                return alterar ? "ALTER COLUMN " + partes.Groups[1].Value + " TYPE " + partes.Groups[2].Value : "ADD " + c;
            }));
        }

        /// <summary>Executa pAction com um comando aberto; dentro da transação da thread quando há uma.</summary>
        internal TResult Execute<TResult>(string pSql, IEnumerable<DbParameter> pParams, Func<DbCommand, TResult> pAction)
        {
            // A borrowed transaction connection is never disposed here (see the finally block);
            // the transaction owns it.
            var trans = ThreadTransaction.Current;
            DbConnection con = trans != null ? trans.DbConnection : OpenConnection();
            try
            {
                if (trans != null)
                    SqlDialectFactory.Dialect.ChangeDatabaseIfNeeded(con);
                using (var cmd = con.CreateCommand())
                {
                    // Only the command text is rewritten; pSql keeps the caller's text for the
                    // error data below.
                    cmd.CommandText = IsHana ? HanaDdlParaPostgreSql(pSql) : pSql;
                    // Zero means no timeout, so long DDL or seed scripts are not cut off.
                    cmd.CommandTimeout = 0;
                    // SqlClient rejects a command on a connection with a pending transaction
                    // unless the command is given that transaction.
                    if (trans != null)
                        cmd.Transaction = trans.DbTransaction;
                    if (pParams != null)
                        foreach (var param in pParams)
                            cmd.Parameters.Add(param);
                    try
                    {
                        return pAction(cmd);
                    }
                    catch (DbException ex)
                    {
                        // The caller's SQL is attached to the exception and rethrown with its
                        // stack intact.
                        ex.Data["SQL"] = pSql;
                        throw;
                    }
                    finally
                    {
                        // Detaching the parameters lets the caller's DbParameter objects be added
                        // to another command later; a parameter cannot sit in two collections.
                        cmd.Parameters.Clear();
                    }
                }
            }
            finally
            {
                if (trans == null)
                    con.Dispose();
            }
        }

        /// <summary>
        /// Serves both providers despite its name. DataTable.Load copies read-only, non-null,
        /// length and key rules from the reader schema. Those rules are removed afterwards so
        /// callers can edit rows and store nulls freely.
        /// </summary>
        public DataTable SqlServerQuery(string pSql, IEnumerable<DbParameter> pParams = null)
        {
            return Execute(pSql, pParams, cmd =>
            {
                var table = new DataTable();
                using (var reader = cmd.ExecuteReader())
                {
                    table.BeginLoadData();
                    table.Load(reader);
                    table.EndLoadData();
                }
                foreach (DataColumn column in table.Columns)
                {
                    column.ReadOnly = false;
                    column.AllowDBNull = true;
                    column.MaxLength = -1;
                }
                table.Constraints.Clear();
                table.PrimaryKey = new DataColumn[0];
                return table;
            });
        }

        public int SqlServerExecute(string pSql, IEnumerable<DbParameter> pParams = null)
        {
            return Execute(pSql, pParams, cmd => cmd.ExecuteNonQuery());
        }

        public T SqlExecuteScalar<T>(string pSql, IEnumerable<DbParameter> pParams = null)
        {
            // ExecuteScalar gives null for no rows and DBNull for a NULL value. ConvertTo turns
            // both into default(T), so a missing count reads as 0.
            return ConvertTo<T>(Execute(pSql, pParams, cmd => cmd.ExecuteScalar()));
        }

        public List<T> Query<T>(string pSql, Func<IDataRecord, T> pMap, IEnumerable<DbParameter> pParams = null)
        {
            return Execute(pSql, pParams, cmd =>
            {
                var list = new List<T>();
                // numa transação a sua única conexão é compartilhada: as linhas são lidas primeiro, para que o mapeamento possa consultar de novo
                var rows = new DataTable();
                using (var reader = cmd.ExecuteReader())
                {
                    // Outside a transaction the rows are mapped while streaming. Inside one they
                    // are buffered first (see the comment above).
                    if (ThreadTransaction.Current == null)
                    {
                        while (reader.Read())
                            list.Add(pMap(reader));
                        return list;
                    }
                    // With EnforceConstraints off, Load raises no constraint errors for rows that
                    // break key or null rules copied from the reader schema.
                    new DataSet { EnforceConstraints = false }.Tables.Add(rows);
                    rows.Load(reader);
                }
                // The first reader is closed by now, so pMap may run further commands on the
                // shared connection.
                using (var reader = rows.CreateDataReader())
                    while (reader.Read())
                        list.Add(pMap(reader));
                return list;
            });
        }

        public void Query(string pSql, Action<IDataRecord> pAction, IEnumerable<DbParameter> pParams = null)
        {
            // The 0 returned for each row only satisfies the generic overload; the resulting list
            // is discarded.
            Query(pSql, r => { pAction(r); return 0; }, pParams);
        }

        /// <summary>Lê as linhas para novos objetos T, preenchendo as propriedades com o nome das colunas.</summary>
        public List<T> Select<T>(string pSql, IEnumerable<DbParameter> pParams = null) where T : new()
        {
            // Columns are matched to public writable properties by case-insensitive name.
            // Unmatched columns are ignored, and unmatched properties keep their constructor
            // values.
            var table = SqlServerQuery(pSql, pParams);
            var props = typeof(T).GetProperties().Where(p => p.CanWrite).ToList();
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var obj = new T();
                foreach (DataColumn column in table.Columns)
                {
                    // The first property with a matching name wins; the search is repeated for
                    // each column of each row.
                    var prop = props.FirstOrDefault(p => string.Equals(p.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase));
                    if (prop != null)
                        prop.SetValue(obj, ConvertTo(row[column], prop.PropertyType));
                }
                list.Add(obj);
            }
            return list;
        }

        public bool ExistsTable(string pDataBase, string pTable)
        {
            string sql;
            var generator = SqlDialectFactory.Dialect;
            var pars = new List<DbParameter> { CreateParameter(generator.ParamName("t"), pTable, DbType.String) };
            if (IsHana)
            {
                // The HANA path passes schema and table as parameters. The SQL Server path embeds
                // the database name in brackets, because a three-part name cannot be a parameter.
                sql = $"SELECT COUNT(*) FROM SYS.TABLES WHERE SCHEMA_NAME = {generator.ParamName("s")} AND TABLE_NAME = {generator.ParamName("t")}";
                pars.Add(CreateParameter(generator.ParamName("s"), pDataBase, DbType.String));
            }
            else
                sql = $"SELECT COUNT(*) FROM [{pDataBase}].INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @t";
            // Any count above zero means the table exists.
            return SqlExecuteScalar<int>(sql, pars) > 0;
        }

        public bool ExistsColumn(string pDataBase, string pTable, string pColumn)
        {
            string sql;
            var generator = SqlDialectFactory.Dialect;
            var pars = new List<DbParameter>
            {
                CreateParameter(generator.ParamName("t"), pTable, DbType.String),
                CreateParameter(generator.ParamName("c"), pColumn, DbType.String)
            };
            if (IsHana)
            {
                sql = $"SELECT COUNT(*) FROM SYS.TABLE_COLUMNS WHERE SCHEMA_NAME = {generator.ParamName("s")} AND TABLE_NAME = {generator.ParamName("t")} AND COLUMN_NAME = {generator.ParamName("c")}";
                pars.Add(CreateParameter(generator.ParamName("s"), pDataBase, DbType.String));
            }
            else
                sql = $"SELECT COUNT(*) FROM [{pDataBase}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @t AND COLUMN_NAME = @c";
            return SqlExecuteScalar<int>(sql, pars) > 0;
        }

        internal HashSet<string> GetColumns(string pDataBase, string pTable)
        {
            var generator = SqlDialectFactory.Dialect;
            var pars = new List<DbParameter> { CreateParameter(generator.ParamName("t"), pTable, DbType.String) };
            string sql;
            if (IsHana)
            {
                sql = $"SELECT COLUMN_NAME FROM SYS.TABLE_COLUMNS WHERE SCHEMA_NAME = {generator.ParamName("s")} AND TABLE_NAME = {generator.ParamName("t")}";
                pars.Add(CreateParameter(generator.ParamName("s"), pDataBase, DbType.String));
            }
            else
                sql = $"SELECT COLUMN_NAME FROM [{pDataBase}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @t";
            // The set ignores case, so "ItemCode" and "ITEMCODE" count as one column.
            return new HashSet<string>(Query(sql, r => r.GetString(0), pars), StringComparer.OrdinalIgnoreCase);
        }

        internal static T ConvertTo<T>(object pValue) => (T)ConvertTo(pValue, typeof(T));

        internal static object ConvertTo(object pValue, Type pType)
        {
            var type = Nullable.GetUnderlyingType(pType) ?? pType;
            if (pValue == null || pValue is DBNull)
                return pType.IsValueType && Nullable.GetUnderlyingType(pType) == null ? Activator.CreateInstance(pType) : null;
            // A boxed int for an int? target is already an instance of the underlying type and is
            // returned as is.
            if (type.IsInstanceOfType(pValue))
                return pValue;
            // Conversion goes through Int64, so the string "1" or the decimal 1 both give
            // eYesNo.Yes.
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(pValue, CultureInfo.InvariantCulture));
            if (type == typeof(bool) && pValue is string s)
                return s == "1" || s.Equals("Y", StringComparison.OrdinalIgnoreCase) || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            // data como texto na cultura do SAP Business One no Brasil (dd/MM/yyyy), como o To<DateTime> do TaxOne a lê
            if (type == typeof(string) && pValue is DateTime data)
                return data.ToString(CultureInfo.GetCultureInfo("pt-BR"));
            // Everything else uses Convert.ChangeType with the invariant culture, such as decimal
            // 2.5 to double or the string "42" to int.
            return Convert.ChangeType(pValue, type, CultureInfo.InvariantCulture);
        }
    }
}
