using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>
    /// A database of the application (a schema on HANA). Start creates it when missing and, when it is new or its stored
    /// version is older than Assembly's, creates the tables of every TableAdapter class of Assembly (adding missing
    /// columns to the ones that exist), seeds their initial values, stores the version and raises OnAfterCreate or
    /// OnAfterUpdate.
    /// </summary>
    public abstract class DataBaseAdapter
    {
        protected DataBaseAdapter()
        { }

        public string DataBaseName { get; set; }

        /// <summary>Assembly whose TableAdapter and StoredProcedure classes make the database.</summary>
        public Assembly Assembly { get; set; }

        /// <summary>Don't refuse a database whose version is newer than Assembly's.</summary>
        public bool NotCheckVersion { get; set; }

        /// <summary>Set by Start: the database was created or updated.</summary>
        public bool UpdateVersion { get; private set; }

        public event EventHandler<DBEventArgs> OnAfterCreate;
        public event EventHandler<DBEventArgs> OnAfterUpdate;

        public static DateTime GetServerDate()
        {
            return Connection.Instance.SqlExecuteScalar<DateTime>(SqlDialectFactory.Dialect.GetServerDate());
        }

        public void Start(ConnectionParameter pParameter)
        {
            var conn = Connection.Instance;
            conn.ConnectionParameter = pParameter;
            var generator = SqlDialectFactory.Dialect;
            UpdateVersion = false;

            var created = false;
            var exists = conn.SqlExecuteScalar<int>(generator.GetExistsDataBase(),
                new List<DbParameter> { conn.CreateParameter(generator.ParamName("n"), DataBaseName, DbType.String) }) > 0;
            if (!exists)
            {
                if (conn.DontCreateDb)
                    throw new DataException($"O banco de dados [{DataBaseName}] não existe.");
                conn.SqlServerExecute(generator.GetCreateDataBase(DataBaseName));
                created = true;
            }

            var versionTable = new DataBaseVersion { DBName = DataBaseName };
            if (!conn.ExistsTable(DataBaseName, versionTable.TableName))
                conn.SqlServerExecute(generator.GetCreateTable(versionTable));
            var versions = versionTable.FillCollection<DataBaseVersion>(new TableQuery(versionTable));
            var oldVersion = versions.Count == 0 ? new Version("0.0") : versions.Select(v => new Version(v.Version)).Max();
            var newVersion = (Assembly ?? GetType().Assembly).GetName().Version;

            if (oldVersion > newVersion && !NotCheckVersion)
                throw new DataException($"O banco de dados [{DataBaseName}] está na versão {oldVersion}, mais nova que a da aplicação ({newVersion}).");
            if (!created && oldVersion >= newVersion)
                return;

            // All the tables first: the seeds and OnAfterCreate of one table may write in another.
            var tables = GetTables().ToList();
            var newTables = new HashSet<TableAdapter>();
            foreach (var table in tables)
                Try(table.TableName, () =>
                {
                    table.Create();
                    if (table.Created)
                        newTables.Add(table);
                });
            foreach (var table in tables)
                Try(table.TableName, () =>
                {
                    if (newTables.Contains(table))
                        table.RaiseOnAfterCreate();
                    LoadInicialValues(table, newTables.Contains(table));
                });
            foreach (var procedure in GetProcedures())
                Try(procedure.Name, () => CreateProcedure(procedure));

            versionTable.Version = newVersion.ToString();
            versionTable.UpdateDate = DateTime.Now;
            versionTable.Add();
            UpdateVersion = true;

            var args = new DBEventArgs(created ? new Version("0.0") : oldVersion);
            if (created)
                OnAfterCreate?.Invoke(this, args);
            else
                OnAfterUpdate?.Invoke(this, args);
        }

        IEnumerable<Type> GetAssemblyTypes()
        {
            var assembly = Assembly ?? GetType().Assembly;
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        /// <summary>Concrete classes of Assembly with a parameterless constructor whose parents up to Nampula.DI's are also Assembly's.</summary>
        IEnumerable<T> Instances<T>() where T : DataObject
        {
            var assembly = Assembly ?? GetType().Assembly;
            foreach (var type in GetAssemblyTypes())
            {
                if (type.IsAbstract || type.ContainsGenericParameters || !typeof(T).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var parent = type.BaseType;
                while (parent != null && parent.Assembly == assembly)
                    parent = parent.BaseType;
                if (parent == null || parent.Assembly != typeof(DataObject).Assembly)
                    continue;
                T obj;
                try
                {
                    obj = (T)Activator.CreateInstance(type);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"Nampula.DI: {type.FullName} não foi criado: {ex.InnerException?.Message ?? ex.Message}");
                    continue;
                }
                if (!string.IsNullOrEmpty(obj.DBName) && !string.Equals(obj.DBName, DataBaseName, StringComparison.OrdinalIgnoreCase))
                    continue;
                obj.DBName = DataBaseName;
                yield return obj;
            }
        }

        IEnumerable<TableAdapter> GetTables() => Instances<TableAdapter>();

        IEnumerable<StoredProcedure> GetProcedures() => Instances<StoredProcedure>();

        /// <summary>A table (or seed row) that can't be made is reported and the others go on.</summary>
        static void Try(string pName, Action pAction)
        {
            try
            {
                pAction();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Nampula.DI: [{pName}]: {ex.Message}");
            }
        }

        /// <summary>Adds the seed rows (OnBeforeLoadValues fills InicialValues): all on a new table, the missing ones otherwise.</summary>
        void LoadInicialValues(TableAdapter pTable, bool pNewTable)
        {
            if (!pTable.InicialValue)
                return;
            pTable.RaiseOnBeforeLoadValues();
            var keyIsIdentity = pTable.KeyFields.Count == 0 || pTable.KeyFields.Any(k => k.IsIdentity);
            if (!pNewTable && keyIsIdentity && string.IsNullOrEmpty(pTable.InicialFieldName))
                return;
            foreach (var value in pTable.InicialValues ?? new List<TableAdapter>())
            {
                value.DBName = DataBaseName;
                Try(pTable.TableName, () =>
                {
                    if (pNewTable || !Exists(value))
                        value.Add();
                });
            }
        }

        /// <summary>The seed row is in the table: same InicialFieldName value, or same key.</summary>
        static bool Exists(TableAdapter pValue)
        {
            var query = new TableQuery(pValue) { Top = 1 };
            var fields = string.IsNullOrEmpty(pValue.InicialFieldName) ? pValue.KeyFields : new List<TableAdapterField> { pValue.Collumns[pValue.InicialFieldName] };
            foreach (var field in fields)
                query.Where.Add(new QueryParam(field, field.Value));
            return pValue.GetData(query).Rows.Count > 0;
        }

        /// <summary>Runs the script of a StoredProcedure (embedded resource named after one of its files, ".hana.sql" on HANA,
        /// ".sql" otherwise); OnlyCreate procedures are left alone when they exist.</summary>
        void CreateProcedure(StoredProcedure pProcedure)
        {
            var assembly = Assembly ?? GetType().Assembly;
            var suffix = Connection.Instance.IsHana ? ".hana.sql" : ".sql";
            var names = assembly.GetManifestResourceNames();
            foreach (var file in pProcedure.Files)
            {
                // the HANA stand-in (PostgreSQL) runs the file's ".pg.sql" version when there is one
                var resource = (Connection.Instance.IsHana ? FindResource(names, file + ".pg.sql") : null) ?? FindResource(names, file + suffix);
                if (resource == null)
                    continue;
                if (pProcedure.OnlyCreate && pProcedure.Exists())
                    continue;
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                    Connection.Instance.SqlServerExecute((resource.EndsWith(".pg.sql", StringComparison.OrdinalIgnoreCase)
                        ? $"SELECT set_config('search_path', '\"{pProcedure.DBName}\", public', true);\n" : "") + reader.ReadToEnd());
            }
        }

        static string FindResource(string[] pNames, string pFile)
        {
            return pNames.FirstOrDefault(r => r.EndsWith("." + pFile, StringComparison.OrdinalIgnoreCase) || r.Equals(pFile, StringComparison.OrdinalIgnoreCase));
        }
    }
}
