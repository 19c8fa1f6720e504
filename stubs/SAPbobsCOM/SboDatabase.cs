// Stand-in for the SAP Business One DI API (SAPbobsCOM): where the stand-in server keeps its company databases.
// The SAP company database is a PostgreSQL schema named as Company.CompanyDB in the database stand-in; the
// SAP server's own set-up (like the SLD of a real server) gives the database, user and password: the host of
// Company.Server with port 5432, user postgres, password invoiceone, and the database that the programs' own
// Nampula.DI takes (appSetting Nampula.HanaDatabase of the program's config, default invoiceone).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace SAPbobsCOM
{
    internal class SboDatabase
    {
        private readonly string _connectionString;
        private readonly Dictionary<string, Dictionary<string, string>> _columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public SboDatabase(string server, string schema)
        {
            Schema = schema;
            var host = server ?? string.Empty;
            if (host.Contains("@"))
            {
                host = host.Substring(host.IndexOf('@') + 1);
            }

            if (host.Contains(":"))
            {
                host = host.Substring(0, host.IndexOf(':'));
            }

            if (host.Contains("\\"))
            {
                host = host.Substring(0, host.IndexOf('\\'));
            }

            if (string.IsNullOrWhiteSpace(host) || host == ".")
            {
                host = "127.0.0.1";
            }

            _connectionString = new NpgsqlConnectionStringBuilder
            {
                Host = host,
                Port = 5432,
                Database = ConfigurationManager.AppSettings["Nampula.HanaDatabase"] ?? "invoiceone",
                Username = "postgres",
                Password = "invoiceone"
            }.ToString();
        }

        public string Schema { get; }

        public NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using (var command = new NpgsqlCommand("SET search_path TO " + Quote(Schema) + ", public", connection))
            {
                command.ExecuteNonQuery();
            }

            return connection;
        }

        public static string Quote(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        public string Table(string table)
        {
            return Quote(Schema) + "." + Quote(table);
        }

        // Column name -> data type of a table of the company schema (empty when the table is not there).
        public Dictionary<string, string> Columns(NpgsqlConnection connection, string table)
        {
            Dictionary<string, string> columns;
            lock (_columns)
            {
                if (_columns.TryGetValue(table, out columns))
                {
                    return columns;
                }
            }

            columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            const string sql = "SELECT column_name, data_type FROM information_schema.columns WHERE table_schema = @s AND table_name = @t";
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("s", Schema);
                command.Parameters.AddWithValue("t", table);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns[reader.GetString(0)] = reader.GetString(1);
                    }
                }
            }

            if (columns.Count > 0)
            {
                lock (_columns)
                {
                    _columns[table] = columns;
                }
            }

            return columns;
        }

        // Drops the remembered columns of a table whose columns changed.
        public void Forget(string table)
        {
            lock (_columns)
            {
                _columns.Remove(table);
            }
        }

        public List<SboRow> Select(NpgsqlConnection connection, string table, string where, params object[] values)
        {
            var rows = new List<SboRow>();
            // A table that is not in the company schema gives an empty list here, so it reads as
            // having no rows instead of failing as a query on a missing table would on a real
            // server.
            if (Columns(connection, table).Count == 0)
            {
                return rows;
            }

            using (var command = new NpgsqlCommand("SELECT * FROM " + Table(table) + " WHERE " + where, connection))
            {
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new SboRow();
                        for (var c = 0; c < reader.FieldCount; c++)
                        {
                            row[reader.GetName(c)] = reader.IsDBNull(c) ? null : reader.GetValue(c);
                        }

                        rows.Add(row);
                    }
                }
            }

            return rows;
        }

        public object Scalar(NpgsqlConnection connection, string sql, params object[] values)
        {
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }

                var result = command.ExecuteScalar();
                return result == DBNull.Value ? null : result;
            }
        }

        public int NextNumber(NpgsqlConnection connection, string table, string column)
        {
            if (!Columns(connection, table).ContainsKey(column))
            {
                return 1;
            }

            // The next key is the highest value plus one, so 41 gives 42, and it is 1 when the
            // column is missing or the table is empty; SAP Business One takes its keys from its
            // own numbering instead.
            var max = Scalar(connection, "SELECT MAX(" + Quote(column) + ") FROM " + Table(table));
            return max == null ? 1 : Convert.ToInt32(max, CultureInfo.InvariantCulture) + 1;
        }

        // Writes the values of the row whose columns exist in the table; the rest has no place in the stand-in.
        public void Insert(NpgsqlConnection connection, string table, SboRow row)
        {
            var columns = Columns(connection, table);
            if (columns.Count == 0)
            {
                throw new SboException(-2028, "Tabela " + Schema + "." + table + " não encontrada no banco de dados");
            }

            var names = row.Names.Where(columns.ContainsKey).ToList();
            var sql = "INSERT INTO " + Table(table) + " (" + string.Join(", ", names.Select(Quote)) + ") VALUES (" +
                      string.Join(", ", names.Select((n, i) => "@p" + i)) + ")";
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (var i = 0; i < names.Count; i++)
                {
                    command.Parameters.AddWithValue("p" + i, ToColumn(row[names[i]], columns[names[i]]));
                }

                command.ExecuteNonQuery();
            }
        }

        public void Update(NpgsqlConnection connection, string table, SboRow row, string[] keys)
        {
            var columns = Columns(connection, table);
            var names = row.Names.Where(n => columns.ContainsKey(n) && !keys.Contains(n, StringComparer.OrdinalIgnoreCase)).ToList();
            if (names.Count == 0)
            {
                return;
            }

            var sql = "UPDATE " + Table(table) + " SET " + string.Join(", ", names.Select((n, i) => Quote(n) + " = @p" + i)) +
                      " WHERE " + string.Join(" AND ", keys.Select((k, i) => Quote(k) + " = @k" + i));
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (var i = 0; i < names.Count; i++)
                {
                    command.Parameters.AddWithValue("p" + i, ToColumn(row[names[i]], columns[names[i]]));
                }

                for (var i = 0; i < keys.Length; i++)
                {
                    command.Parameters.AddWithValue("k" + i, ToColumn(row[keys[i]], columns[keys[i]]));
                }

                command.ExecuteNonQuery();
            }
        }

        public void Delete(NpgsqlConnection connection, string table, string key, object value)
        {
            var columns = Columns(connection, table);
            if (!columns.ContainsKey(key))
            {
                return;
            }

            using (var command = new NpgsqlCommand("DELETE FROM " + Table(table) + " WHERE " + Quote(key) + " = @p0", connection))
            {
                command.Parameters.AddWithValue("p0", ToColumn(value, columns[key]));
                command.ExecuteNonQuery();
            }
        }

        public DataTable Query(string sql)
        {
            using (var connection = Open())
            using (var command = new NpgsqlCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                if (reader.FieldCount > 0)
                {
                    table.Load(reader);
                }

                return table;
            }
        }

        private static object ToColumn(object value, string dataType)
        {
            if (value == null || value == DBNull.Value)
            {
                return DBNull.Value;
            }

            var culture = CultureInfo.InvariantCulture;
            // An empty string is written as NULL to every column that is not of a character or
            // text type, so a blank number or date is stored as NULL.
            if (value is string text && text.Length == 0 && !dataType.Contains("char") && dataType != "text")
            {
                return DBNull.Value;
            }

            switch (dataType)
            {
                case "smallint":
                    return Convert.ToInt16(value, culture);
                case "integer":
                    return Convert.ToInt32(value, culture);
                case "bigint":
                    return Convert.ToInt64(value, culture);
                case "numeric":
                    return Convert.ToDecimal(value, culture);
                case "real":
                case "double precision":
                    return Convert.ToDouble(value, culture);
                case "date":
                case "timestamp without time zone":
                case "timestamp with time zone":
                    DateTime date;
                    // An eight-digit year-month-day string is parsed exactly first; any other
                    // value is converted with the invariant culture.
                    return value is string t && DateTime.TryParseExact(t, "yyyyMMdd", culture, DateTimeStyles.None, out date) ? date : Convert.ToDateTime(value, culture);
                case "boolean":
                    // Strings give true only for "Y", "1" or "true" in any letter case, and false
                    // for anything else.
                    return value is string b ? b == "Y" || b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value, culture);
                default:
                    return value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", culture) : Convert.ToString(value, culture);
            }
        }
    }

    internal class SboException : Exception
    {
        public SboException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}
