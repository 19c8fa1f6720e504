using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>
    /// Uma tabela: seus membros TableAdapterField são as colunas (chave e identity pelas definições dos campos).
    /// O DataBaseAdapter.Start a cria; Add/Update/Remove/GetByKey trabalham com os valores atuais, FillCollection e
    /// GetData leem uma TableQuery.
    /// </summary>
    public abstract class TableAdapter : DataObject
    {
        /// <param name="usingLoadPath">mantido para quem chama; aqui não muda nada.</param>
        protected TableAdapter(string pTableName, bool usingLoadPath = false) : base(pTableName)
        { }

        protected TableAdapter(string pDBName, string pTableName) : this(pTableName)
        {
            DBName = pDBName;
        }

        public string TableName => Name;

        public List<TableAdapterField> KeyFields => Collumns.Where(c => c.IsKey).ToList();

        public eState StateRecord { get; set; } = eState.New;

        /// <summary>SQL Server: ler sem WITH (NOLOCK).</summary>
        public bool WithoutNotLock { get; set; }

        /// <summary>A tabela tem linhas de semente: as InicialValues, preenchidas pelo OnBeforeLoadValues, são incluídas quando ela é criada.</summary>
        public bool InicialValue { get; set; }

        public List<TableAdapter> InicialValues { get; set; } = new List<TableAdapter>();

        /// <summary>Campo que diz se uma linha de semente já está na tabela (os campos da chave se não for definido).</summary>
        public string InicialFieldName { get; set; }

        public event TableAdapterEventHandler OnBeforeAdd;
        public event TableAdapterEventHandler OnAfterAdd;
        public event TableAdapterEventHandler OnBeforeUpdate;
        public event TableAdapterEventHandler OnAfterUpdate;
        public event TableAdapterEventHandler OnBeforeRemove;
        public event TableAdapterEventHandler OnAfterRemove;
        public event TableAdapterEventHandler OnAfterSelect;
        public event TableAdapterEventHandler OnBeforeLoadValues;
        public event TableAdapterEventHandler OnAfterCreate;

        /// <summary>Mantido para quem chama (desligar o log de alterações): o Nampula.DI não grava log de alterações.</summary>
        public void SetAutoLog(bool pAutoLog)
        { }

        /// <summary>Marca um registro lido como alterado, para que o SaveLines o atualize.</summary>
        public void SetModifyState()
        {
            if (StateRecord == eState.Unchanged)
                StateRecord = eState.Modified;
        }

        public bool IsModifyState() => StateRecord == eState.Modified;

        /// <summary>O nome da tabela com o seu banco, no SQL do servidor da conexão.</summary>
        public string FullTableName() => SqlDialectFactory.Generator.MakeFullTableName(DBName, TableName);

        internal override void OnFieldChanged()
        {
            SetModifyState();
        }

        protected TableAdapterEventArgs NewEventArgs() => new TableAdapterEventArgs();

        /// <summary>Definido pelo Create quando ele fez a tabela.</summary>
        internal bool Created { get; private set; }

        /// <summary>Cria a tabela em DBName, ou inclui as colunas que faltam (o DataBaseAdapter.Start o chama para cada
        /// tabela). Uma classe cuja tabela não deve ser criada o sobrescreve sem nada.</summary>
        public virtual void Create()
        {
            var conn = Connection.Instance;
            var generator = SqlDialectFactory.Dialect;
            if (!conn.ExistsTable(DBName, TableName))
            {
                conn.SqlServerExecute(generator.GetCreateTable(this));
                Created = true;
                return;
            }
            var columns = conn.GetColumns(DBName, TableName);
            foreach (var field in Collumns.Where(c => c.FieldType == eFieldType.Column && !columns.Contains(c.Name)))
                conn.SqlServerExecute(generator.GetAddColumn(this, field));
        }

        public virtual void Add()
        {
            OnBeforeAdd?.Invoke(this, NewEventArgs());
            var generator = SqlDialectFactory.Dialect;
            var statment = generator.GetInsertStatment(this);
            var identity = Collumns.FirstOrDefault(c => c.IsIdentity);
            var identityValue = identity?.Value;
            if (identity == null)
                Connection.Instance.SqlServerExecute(statment.Item1, statment.Item2);
            else if (!Connection.Instance.IsHana)
                identity.Value = Connection.ConvertTo(Connection.Instance.SqlExecuteScalar<object>(statment.Item1 + "; " + generator.GetIdentityStatment(this), statment.Item2), ClrType(identity.DbType));
            else
            {
                using (var trans = TransManager.GetTrans("default"))
                {
                    Connection.Instance.SqlServerExecute(statment.Item1, statment.Item2);
                    identity.Value = Connection.ConvertTo(Connection.Instance.SqlExecuteScalar<object>(generator.GetIdentityStatment(this)), ClrType(identity.DbType));
                    trans.Complete();
                }
            }
            StateRecord = eState.Unchanged;
            // desfeita a transação, o registro volta a ser novo, sem o código que o banco lhe deu
            ThreadTransaction.AoDesfazer(() =>
            {
                StateRecord = eState.New;
                if (identity != null)
                    identity.Value = identityValue;
            });
            OnAfterAdd?.Invoke(this, NewEventArgs());
        }

        public virtual void Update()
        {
            OnBeforeUpdate?.Invoke(this, NewEventArgs());
            var statment = SqlDialectFactory.Dialect.GetUpdateStatment(this);
            Connection.Instance.SqlServerExecute(statment.Item1, statment.Item2);
            StateRecord = eState.Unchanged;
            OnAfterUpdate?.Invoke(this, NewEventArgs());
        }

        public virtual void Remove()
        {
            OnBeforeRemove?.Invoke(this, NewEventArgs());
            var statment = SqlDialectFactory.Dialect.GetDeleteStatment(this);
            Connection.Instance.SqlServerExecute(statment.Item1, statment.Item2);
            StateRecord = eState.Delete;
            OnAfterRemove?.Invoke(this, NewEventArgs());
        }

        /// <summary>Lê o registro cujos campos da chave têm os valores atuais; false quando não há.</summary>
        public bool GetByKey()
        {
            var query = new TableQuery(this) { Top = 1 };
            foreach (var key in KeyFields)
                query.Where.Add(new QueryParam(key, key.Value));
            var statment = SqlDialectFactory.Dialect.GetSelectStatment(query);
            var found = false;
            Connection.Instance.Query(statment.Item1, reader =>
            {
                Load(reader);
                found = true;
            }, statment.Item2);
            if (found)
                OnAfterSelect?.Invoke(this, NewEventArgs());
            return found;
        }

        public List<T> FillCollection<T>(TableQuery pQuery, Action<IDataRecord, T> pAction = null) where T : TableAdapter, new()
        {
            var statment = SqlDialectFactory.Dialect.GetSelectStatment(pQuery);
            return Connection.Instance.Query(statment.Item1, reader =>
            {
                var item = new T { DBName = DBName };
                item.Load(reader);
                pAction?.Invoke(reader, item);
                item.OnAfterSelect?.Invoke(item, item.NewEventArgs());
                return item;
            }, statment.Item2);
        }

        /// <summary>Objetos feitos de linhas já lidas (colunas com o nome dos campos).</summary>
        public List<T> FillCollection<T>(DataRowCollection pRows) where T : TableAdapter, new()
        {
            var list = new List<T>();
            foreach (DataRow row in pRows)
            {
                var item = new T { DBName = DBName };
                foreach (DataColumn column in row.Table.Columns)
                {
                    var field = item.Collumns.Find(c => string.Equals(c.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase));
                    if (field != null)
                        field.Value = row.IsNull(column) ? null : row[column];
                }
                item.StateRecord = eState.Unchanged;
                list.Add(item);
            }
            return list;
        }

        /// <summary>Linhas de pQuery (da tabela inteira sem ela).</summary>
        public DataTable GetData(TableQuery pQuery = null)
        {
            pQuery = pQuery ?? new TableQuery(this);
            var statment = SqlDialectFactory.Dialect.GetSelectStatment(pQuery);
            return Connection.Instance.SqlServerQuery(statment.Item1, statment.Item2);
        }

        /// <summary>Copia os valores dos campos de mesmo nome (e o banco) de pSource.</summary>
        public void CopyBy(TableAdapter pSource)
        {
            if (pSource == null)
                return;
            DBName = pSource.DBName;
            foreach (var field in pSource.Collumns)
            {
                var mine = Collumns.Find(c => string.Equals(c.Name, field.Name, StringComparison.OrdinalIgnoreCase));
                if (mine != null)
                    mine.Value = field.Value;
            }
            StateRecord = pSource.StateRecord;
        }

        public void CopyBy<T>(T pSource) where T : TableAdapter
        {
            CopyBy((TableAdapter)pSource);
        }

        /// <summary>Grava cada registro pelo seu StateRecord: New incluído, Modified atualizado, Delete removido.</summary>
        public void SaveLines<T>(IEnumerable<T> pLines) where T : TableAdapter
        {
            using (var trans = TransManager.GetTrans())
            {
                foreach (var line in pLines.ToList())
                {
                    if (string.IsNullOrEmpty(line.DBName))
                        line.DBName = DBName;
                    switch (line.StateRecord)
                    {
                        case eState.New:
                            line.Add();
                            break;
                        case eState.Modified:
                            line.Update();
                            break;
                        case eState.Delete:
                            line.Remove();
                            break;
                    }
                }
                trans.Complete();
            }
        }

        /// <summary>Recebe os valores das colunas com o nome dos campos (a primeira dessas colunas: num SELECT * sobre
        /// joins as colunas da própria tabela vêm primeiro).</summary>
        internal void Load(IDataRecord pReader)
        {
            var loaded = new HashSet<TableAdapterField>();
            for (var i = 0; i < pReader.FieldCount; i++)
            {
                var name = pReader.GetName(i);
                var field = Collumns.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (field != null && loaded.Add(field))
                    field.Value = pReader.IsDBNull(i) ? null : pReader.GetValue(i);
            }
            StateRecord = eState.Unchanged;
        }

        internal void RaiseOnAfterCreate() => OnAfterCreate?.Invoke(this, NewEventArgs());

        internal void RaiseOnBeforeLoadValues() => OnBeforeLoadValues?.Invoke(this, NewEventArgs());

        internal static Type ClrType(DbType pDbType)
        {
            switch (pDbType)
            {
                case DbType.Int16: return typeof(short);
                case DbType.Int32: return typeof(int);
                case DbType.Int64: return typeof(long);
                case DbType.Decimal:
                case DbType.Currency: return typeof(decimal);
                case DbType.Double: return typeof(double);
                case DbType.Boolean: return typeof(bool);
                case DbType.Date:
                case DbType.DateTime: return typeof(DateTime);
                case DbType.Binary: return typeof(byte[]);
                default: return typeof(string);
            }
        }
    }
}
