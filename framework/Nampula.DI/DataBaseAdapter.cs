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
    /// Um banco da aplicação (um schema no HANA). O Start o cria quando falta e, quando é novo ou sua versão gravada
    /// é mais antiga que a do Assembly, cria as tabelas de cada classe TableAdapter do Assembly (incluindo as colunas que
    /// faltam nas que existem), semeia seus valores iniciais, grava a versão e dispara OnAfterCreate (banco novo) e
    /// OnAfterUpdate.
    /// </summary>
    public abstract class DataBaseAdapter
    {
        protected DataBaseAdapter()
        { }

        public string DataBaseName { get; set; }

        /// <summary>Assembly cujas classes TableAdapter e StoredProcedure formam o banco.</summary>
        public Assembly Assembly { get; set; }

        /// <summary>Não recusar um banco cuja versão é mais nova que a do Assembly.</summary>
        public bool NotCheckVersion { get; set; }

        /// <summary>Definido pelo Start: o banco foi criado ou atualizado.</summary>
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

            // Todas as tabelas primeiro: as sementes e o OnAfterCreate de uma tabela podem gravar em outra.
            var tables = GetTables().ToList();
            var newTables = new HashSet<TableAdapter>();
            var pending = 0;
            foreach (var table in tables)
                Try(table.TableName, () =>
                {
                    pending++;
                    table.Create();
                    if (table.Created)
                        newTables.Add(table);
                    pending--;
                });
            foreach (var table in tables)
                Try(table.TableName, () =>
                {
                    if (newTables.Contains(table))
                        table.RaiseOnAfterCreate();
                    LoadInicialValues(table, newTables.Contains(table));
                });
            // a semente de uma tabela pode ler a de outra (StatusConfigNfe lê ProcessStatus), e a ordem dos tipos no Assembly
            // é a dos arquivos: uma segunda volta inclui as linhas que faltaram na primeira
            foreach (var table in tables)
                Try(table.TableName, () => LoadInicialValues(table, false));
            foreach (var procedure in GetProcedures())
                Try(procedure.Name, () => { pending++; CreateProcedure(procedure); pending--; });

            // uma tabela ou procedure que não foi criada deixa a versão sem gravar, e o próximo Start tenta de novo
            if (pending > 0)
                return;

            versionTable.Version = newVersion.ToString();
            versionTable.UpdateDate = DateTime.Now;
            versionTable.Add();
            UpdateVersion = true;

            // Um banco novo também é atualizado a partir da versão 0.0: OnAfterCreate e depois OnAfterUpdate, cada tratador uma vez só
            // (o que assina os dois eventos roda uma vez).
            var args = new DBEventArgs(created ? new Version("0.0") : oldVersion);
            var handlers = (created ? OnAfterCreate?.GetInvocationList() : null) ?? new Delegate[0];
            foreach (var handler in handlers.Concat(OnAfterUpdate?.GetInvocationList() ?? new Delegate[0]).Distinct())
                ((EventHandler<DBEventArgs>)handler)(this, args);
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

        /// <summary>Classes concretas do Assembly com construtor sem parâmetros cujos pais até os do Nampula.DI também são do Assembly.</summary>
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

        /// <summary>Uma tabela (ou linha de semente) que não pode ser feita é informada e as outras seguem.</summary>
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

        /// <summary>Inclui as linhas de semente (OnBeforeLoadValues preenche InicialValues): todas numa tabela nova, as que faltam nas demais.</summary>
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

        /// <summary>A linha de semente está na tabela: mesmo valor de InicialFieldName, ou mesma chave.</summary>
        static bool Exists(TableAdapter pValue)
        {
            var query = new TableQuery(pValue) { Top = 1 };
            var fields = string.IsNullOrEmpty(pValue.InicialFieldName) ? pValue.KeyFields : new List<TableAdapterField> { pValue.Collumns[pValue.InicialFieldName] };
            foreach (var field in fields)
                query.Where.Add(new QueryParam(field, field.Value));
            return pValue.GetData(query).Rows.Count > 0;
        }

        /// <summary>Executa o script de uma StoredProcedure (recurso embutido com o nome de um dos seus arquivos, ".hana.sql" no HANA,
        /// ".sql" nos demais); procedures OnlyCreate não são tocadas quando existem.</summary>
        void CreateProcedure(StoredProcedure pProcedure)
        {
            var assembly = Assembly ?? GetType().Assembly;
            var suffix = Connection.Instance.IsHana ? ".hana.sql" : ".sql";
            var names = assembly.GetManifestResourceNames();
            foreach (var file in pProcedure.Files)
            {
                // o substituto do HANA (PostgreSQL) executa a versão ".pg.sql" do arquivo quando há uma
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
