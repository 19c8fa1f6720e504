// Stand-in for the SAP Business One UI API (SAPbouiCOM): the client's forms and their data sources. A SAP
// document form has the standard items the add-on refers to (1 OK/Adicionar, 2 Cancelar, 4 cliente, 54 nome,
// 8 número, 16 observações, 81 status, 2001 filial, folders 112 and 2013, matrix 38 of the lines); opened
// with an entry, its header and lines are read from the company's tables through the DI API stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    public class Forms : IEnumerable
    {
        private readonly List<Form> _forms = new List<Form>();

        public int Count => _forms.Count;

        public Form ActiveForm { get; internal set; }

        public Form Item(object Index)
        {
            var form = Index is int position ? _forms.ElementAtOrDefault(position) : _forms.FirstOrDefault(f => f.UniqueID == Convert.ToString(Index, CultureInfo.InvariantCulture));
            // A missing form throws InvalidOperationException here. The SAP UI API is a COM
            // library and reports this as a COMException, so a catch for COMException does not
            // catch this error.
            return form ?? throw new InvalidOperationException("Form - Not found [" + Index + "]");
        }

        public Form GetForm(object Type, int TypeCount)
        {
            var type = Convert.ToString(Type, CultureInfo.InvariantCulture);
            return _forms.FirstOrDefault(f => f.TypeEx == type && f.TypeCount == TypeCount)
                   ?? throw new InvalidOperationException("Form - Not found [" + type + ", " + TypeCount + "]");
        }

        public IEnumerator GetEnumerator()
        {
            return _forms.ToList().GetEnumerator();
        }

        internal void Add(Form form)
        {
            _forms.Add(form);
            ActiveForm = form;
        }

        internal void Remove(Form form)
        {
            _forms.Remove(form);
            if (ActiveForm == form)
            {
                ActiveForm = _forms.LastOrDefault();
            }
        }

        internal int NextTypeCount(string type)
        {
            var counts = _forms.Where(f => f.TypeEx == type).Select(f => f.TypeCount).ToList();
            return counts.Count == 0 ? 1 : counts.Max() + 1;
        }
    }

    public class Form
    {
        private static int _next;
        private BoFormMode _mode = BoFormMode.fm_ADD_MODE;
        private FormWindow _window;

        internal Form(Application application, string type, string objectType, int typeCount)
        {
            Application = application;
            UniqueID = "F_" + ++_next;
            TypeEx = type;
            TypeCount = typeCount;
            BusinessObject = new BusinessObject(objectType);
            DataSources = new DataSources();
            Items = new Items(this);
            Title = DocumentForms.Title(type);
            var suffix = DocumentForms.Suffix(objectType);
            if (suffix != null)
            {
                DocumentForms.AddStandardItems(this, "O" + suffix, suffix + "1");
            }
        }

        internal Application Application { get; }

        internal FormWindow Window => _window ?? (_window = new FormWindow(this));

        internal bool Frozen { get; private set; }

        public string UniqueID { get; }

        public string TypeEx { get; }

        public int Type => int.TryParse(TypeEx, NumberStyles.Integer, CultureInfo.InvariantCulture, out var type) ? type : 0;

        public int TypeCount { get; }

        /// <summary>
        /// Setting Title after the window exists does not change the caption shown, since the
        /// window reads the title only when it is built. In the SAP UI API, setting Title renames
        /// the open form.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Visible is read-only here and is true while the window is open. In the SAP UI API it can
        /// also be set, which is how a form is shown or hidden.
        /// </summary>
        public bool Visible => _window != null && !_window.IsDisposed;

        public BusinessObject BusinessObject { get; }

        public DataSources DataSources { get; }

        public Items Items { get; }

        public int PaneLevel { get; set; } = 1;

        public BoFormMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                var ok = Items.Find("1");
                if (ok != null)
                {
                    ((Button)ok.Specific).Caption = value == BoFormMode.fm_ADD_MODE ? "Adicionar" : value == BoFormMode.fm_UPDATE_MODE ? "Atualizar" : value == BoFormMode.fm_FIND_MODE ? "Procurar" : "OK";
                }
            }
        }

        public void Freeze(bool newVal)
        {
            Frozen = newVal;
        }

        public void Refresh()
        {
            _window?.Sync();
        }

        public void Select()
        {
            Application.Forms.ActiveForm = this;
            _window?.Activate();
        }

        public void Close()
        {
            // A form whose window was never created is neither closed nor removed from Forms here.
            // In the SAP client, Close closes the form whether or not it was shown.
            _window?.Close();
        }

        internal void Load()
        {
            if (BusinessObject.Key.Length > 0)
            {
                Load(int.Parse(BusinessObject.Key, CultureInfo.InvariantCulture));
            }
        }

        // Reads the document's header and lines into the data sources and the matrix.
        internal void Load(int docEntry)
        {
            var suffix = DocumentForms.Suffix(BusinessObject.Type);
            var company = (SAPbobsCOM.Company)Application.Company.GetDICompany();
            var header = Query(company, "SELECT * FROM \"O" + suffix + "\" WHERE \"DocEntry\" = " + docEntry);
            if (header.Rows.Count == 0)
            {
                throw new InvalidOperationException("Documento [" + docEntry + "] não encontrado em O" + suffix);
            }

            var lines = Query(company, "SELECT * FROM \"" + suffix + "1\" WHERE \"DocEntry\" = " + docEntry + " ORDER BY \"LineNum\"");
            DataSources.DBDataSources.Item("O" + suffix).Fill(header);
            DataSources.DBDataSources.Item(suffix + "1").Fill(lines);
            ((Matrix)Items.Item("38").Specific).Fill(lines);
            var branch = (ComboBox)Items.Item("2001").Specific;
            var bplId = header.Columns.Contains("BPLId") ? Convert.ToString(header.Rows[0]["BPLId"], CultureInfo.InvariantCulture) : string.Empty;
            if (bplId.Length > 0 && !branch.ValidValues.Has(bplId))
            {
                branch.ValidValues.Add(bplId, bplId);
            }

            if (bplId.Length > 0)
            {
                branch.Select(bplId);
            }

            BusinessObject.Key = docEntry.ToString(CultureInfo.InvariantCulture);
            Mode = BoFormMode.fm_OK_MODE;
        }

        private static DataTable Query(SAPbobsCOM.Company company, string sql)
        {
            var recordset = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            recordset.DoQuery(sql);
            var table = new DataTable();
            for (var c = 0; c < recordset.Fields.Count; c++)
            {
                table.Columns.Add(recordset.Fields.Item(c).Name);
            }

            for (; !recordset.EoF; recordset.MoveNext())
            {
                table.Rows.Add(Enumerable.Range(0, recordset.Fields.Count).Select(c => Text(recordset.Fields.Item(c).Value)).ToArray<object>());
            }

            return table;
        }

        private static string Text(object value)
        {
            return value is DateTime date ? date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }

    public class BusinessObject
    {
        internal BusinessObject(string type)
        {
            Type = type;
        }

        public string Type { get; }

        public string Key { get; internal set; } = string.Empty;
    }

    public class DataSources
    {
        public UserDataSources UserDataSources { get; } = new UserDataSources();

        public DBDataSources DBDataSources { get; } = new DBDataSources();
    }

    public class UserDataSources
    {
        private readonly List<UserDataSource> _sources = new List<UserDataSource>();

        public int Count => _sources.Count;

        public UserDataSource Add(string UID, BoDataType DataType, int Length = 10)
        {
            if (_sources.Any(s => s.UID == UID))
            {
                // The duplicate error is an InvalidOperationException here, where the SAP UI API
                // raises a COMException.
                throw new InvalidOperationException("Data Source - Already exists [" + UID + "]");
            }

            var source = new UserDataSource(UID, DataType, Length);
            _sources.Add(source);
            return source;
        }

        public UserDataSource Item(object Index)
        {
            var source = Index is int position ? _sources.ElementAtOrDefault(position) : _sources.FirstOrDefault(s => s.UID == Convert.ToString(Index, CultureInfo.InvariantCulture));
            return source ?? throw new InvalidOperationException("Data Source - Not found [" + Index + "]");
        }

        internal UserDataSource Find(string uid)
        {
            return _sources.FirstOrDefault(s => s.UID == uid);
        }
    }

    public class UserDataSource
    {
        internal UserDataSource(string uid, BoDataType dataType, int length)
        {
            UID = uid;
            DataType = dataType;
            Length = length;
        }

        public string UID { get; }

        public BoDataType DataType { get; }

        public int Length { get; }

        public string Value { get; set; } = string.Empty;

        public string ValueEx
        {
            get => Value;
            set => Value = value ?? string.Empty;
        }
    }

    public interface IDBDataSource
    {
        string TableName { get; }

        int Size { get; }

        string GetValue(object Index, int RecordNumber);

        void SetValue(object Index, int RecordNumber, string NewVal);
    }

    public class DBDataSources
    {
        private readonly List<DBDataSource> _sources = new List<DBDataSource>();

        public int Count => _sources.Count;

        public DBDataSource Add(string TableName)
        {
            var source = new DBDataSource(TableName);
            _sources.Add(source);
            return source;
        }

        public DBDataSource Item(object Index)
        {
            var source = Index is int position ? _sources.ElementAtOrDefault(position) : _sources.FirstOrDefault(s => s.TableName == Convert.ToString(Index, CultureInfo.InvariantCulture));
            return source ?? throw new InvalidOperationException("Data Source - Not found [" + Index + "]");
        }
    }

    // The rows of a table of the form (dates as yyyyMMdd, numbers invariant), by column name or position.
    public class DBDataSource : IDBDataSource
    {
        private DataTable _rows = new DataTable();

        internal DBDataSource(string tableName)
        {
            TableName = tableName;
            _rows.Rows.Add(_rows.NewRow());
        }

        public string TableName { get; }

        public int Size => _rows.Rows.Count;

        public string GetValue(object Index, int RecordNumber)
        {
            var column = Index is int position ? _rows.Columns[position].ColumnName : Convert.ToString(Index, CultureInfo.InvariantCulture);
            if (!_rows.Columns.Contains(column))
            {
                if (Index is int)
                {
                    throw new InvalidOperationException("Campo [" + Index + "] não existe em " + TableName);
                }

                return string.Empty;
            }

            return RecordNumber < _rows.Rows.Count ? Convert.ToString(_rows.Rows[RecordNumber][column], CultureInfo.InvariantCulture) : string.Empty;
        }

        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            var column = Convert.ToString(Index, CultureInfo.InvariantCulture);
            if (!_rows.Columns.Contains(column))
            {
                _rows.Columns.Add(column);
            }

            _rows.Rows[RecordNumber][column] = NewVal;
        }

        internal void Fill(DataTable rows)
        {
            _rows = rows.Copy();
            if (_rows.Rows.Count == 0)
            {
                _rows.Rows.Add(_rows.NewRow());
            }
        }
    }
}
