/*
 * Two helpers bind lists of TableAdapter records to a DevExpress GridView. GridViewEditable shows
 * a List<T> directly as the grid's data source, with columns formatted from a new T's fields. It
 * adds or removes entries on Insert, Delete or the context menu and raises an event after each
 * change. GridViewCheckBox copies source records into a DataTable with a leading boolean Sel
 * column. It keeps a separate list of TRecord selections in step with the check marks, matching
 * rows to records by their key fields read as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.DI;
using Nampula.UI.Helpers.Extentions;

namespace Nampula.UI.Helpers
{
    public class GridViewEditableEventArgs : EventArgs
    {
        public GridViewEditableEventArgs(object pItem)
        {
            item = pItem;
        }

        public object item { get; }
    }

    /// <summary>
    /// Edita uma lista de objetos de tabela numa grade: os campos viram colunas (com as descrições de valores informadas), uma nova
    /// linha é incluída com Insert (ou pelo menu da grade) e removida com Delete; os eventos dizem o que mudou.
    /// </summary>
    public class GridViewEditable<T> where T : TableAdapter, new()
    {
        private readonly GridView _view;
        /// <summary>
        /// The same list object the caller passed, unless that was null, so additions and removals
        /// here show through the caller's reference.
        /// </summary>
        private List<T> _lines;

        public GridViewEditable(GridView pView, List<T> pLines, params KeyValuePair<string, Dictionary<object, string>>[] pFormats)
        {
            _view = pView;
            // Columns come from a freshly built T, so T's constructor must set up its fields.
            _view.FormatGrid(new T().Collumns, pFormats);
            _view.SetAllEditable(true);
            // Only cell edits raise OnChangeList. Adding and removing lines raise their own events
            // instead.
            _view.CellValueChanged += (s, e) => OnChangeList?.Invoke(this, EventArgs.Empty);
            var grid = _view.GridControl;
            if (grid != null)
            {
                grid.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Insert) AddLine();
                    else if (e.KeyCode == Keys.Delete && !(grid.InnerGrid.IsCurrentCellInEditMode)) RemoveLine();
                };
                // The same keys are also wired on the inner grid. Delete is ignored while the
                // current cell is in edit mode, so typing in a cell never removes the row.
                grid.InnerGrid.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Insert) AddLine();
                    else if (e.KeyCode == Keys.Delete && !grid.InnerGrid.IsCurrentCellInEditMode) RemoveLine();
                };
                // An existing context menu is reused, and the two entries are appended to it.
                var menu = grid.ContextMenuStrip ?? new ContextMenuStrip();
                menu.Items.Add("Adicionar linha", null, (s, e) => AddLine());
                menu.Items.Add("Remover linha", null, (s, e) => RemoveLine());
                grid.ContextMenuStrip = menu;
            }
            // Assigned last, through the property, so that a null list becomes an empty one that
            // is still shown.
            Lines = pLines;
        }

        public List<T> Lines
        {
            get { return _lines; }
            set
            {
                // A null list is replaced by a new empty list, which the caller then does not
                // share.
                _lines = value ?? new List<T>();
                FillAll();
            }
        }

        public event EventHandler<GridViewEditableEventArgs> OnAddList;
        public event EventHandler<GridViewEditableEventArgs> OnRemoveList;
        public event EventHandler OnChangeList;

        /// <summary>Mostra as linhas de novo (depois que Lines mudou fora da grade).</summary>
        public void FillAll()
        {
            // a grade mostra a própria lista: as telas leem DataSource como List<T>
            if (_view.GridControl != null) _view.GridControl.DataSource = _lines;
        }

        private void AddLine()
        {
            var item = new T();
            _lines.Add(item);
            FillAll();
            // The last row is focused before OnAddList is raised, so handlers see the new row
            // focused.
            _view.FocusedRowHandle = _view.RowCount - 1;
            OnAddList?.Invoke(this, new GridViewEditableEventArgs(item));
            _view.RefreshData();
        }

        private void RemoveLine()
        {
            // Acts on the focused row only. When there is no focused row, or it is not a T,
            // nothing happens.
            var item = _view.GetFocusedRow() as T;
            if (item == null) return;
            // List.Remove drops the first equal entry, which is matched by reference unless T
            // overrides Equals.
            _lines.Remove(item);
            FillAll();
            _view.RefreshData();
            // OnRemoveList comes after RefreshData, whereas AddLine raises its event before
            // refreshing.
            OnRemoveList?.Invoke(this, new GridViewEditableEventArgs(item));
        }
    }

    /// <summary>
    /// Uma lista de linhas de origem com uma caixa de marcação: uma linha marcada tem um registro (TRecord, chave = a chave da origem) em
    /// RecordSels; marcar inclui um, desmarcar o remove.
    /// </summary>
    public class GridViewCheckBox<TRecord, TSource>
        where TRecord : TableAdapter, new()
        where TSource : TableAdapter
    {
        /// <summary>
        /// Name of the check column, placed first in both the DataTable and the view.
        /// </summary>
        public const string SelField = "Sel";
        private readonly GridView _view;
        /// <summary>
        /// _recordKey names the field in TRecord and _sourceKey the column in the source table. A
        /// row and a record match when both read as the same text.
        /// </summary>
        private readonly string _recordKey;
        private readonly string _sourceKey;
        /// <summary>
        /// Only fields named here are visible. The others stay in the table but are hidden.
        /// </summary>
        private readonly List<string> _columns;
        private DataTable _table;
        private List<TRecord> _recordSels = new List<TRecord>();

        public GridViewCheckBox(GridView pView, string pRecordKey, string pSourceKey, List<string> pColumns)
        {
            _view = pView;
            _recordKey = pRecordKey;
            _sourceKey = pSourceKey;
            _columns = pColumns;
            _view.CellValueChanged += ViewCellValueChanged;
        }

        public List<TRecord> RecordSels
        {
            get { return _recordSels; }
            set
            {
                // A new selection list recomputes every mark from it. A null list becomes empty
                // and clears all marks.
                _recordSels = value ?? new List<TRecord>();
                Refresh();
            }
        }

        public event EventHandler OnAfterSel;

        public void SetDataSource(IEnumerable<TSource> pSource)
        {
            // The sequence is read once into a list; a null source throws.
            var list = pSource.ToList();
            _table = new DataTable();
            _table.Columns.Add(SelField, typeof(bool));
            // The schema comes from the first item only. An empty source gives a table with just
            // the Sel column. Later items must have the same field names, because their values are
            // written by name.
            var sample = list.FirstOrDefault();
            var fields = sample?.Collumns.ToList() ?? new List<TableAdapterField>();
            foreach (var f in fields)
                _table.Columns.Add(f.Name, TableAdapterTypeDescriptor.TypeOf(f.DbType));
            foreach (var item in list)
            {
                var row = _table.NewRow();
                foreach (var f in item.Collumns)
                    row[f.Name] = f.IsNull ? DBNull.Value : ToColumn(f.Value, _table.Columns[f.Name].DataType);
                _table.Rows.Add(row);
            }
            // View columns with no table column behind them are kept and added back after the
            // generated ones.
            var unbound = _view.Columns.Where(c => !_table.Columns.Contains(c.FieldName)).ToList();
            _view.Columns.Clear();
            // Only this column can be edited. The field columns are read-only, and the view is
            // made editable just for the check box.
            var sel = new DevExpress.XtraGrid.Columns.GridColumn { FieldName = SelField, Caption = "", Visible = true, Width = 30 };
            _view.Columns.Add(sel);
            foreach (var f in fields)
            {
                var column = new DevExpress.XtraGrid.Columns.GridColumn { FieldName = f.Name, Caption = f.Description ?? f.Name, Visible = _columns.Contains(f.Name) };
                column.OptionsColumn.AllowEdit = false;
                _view.Columns.Add(column);
            }
            foreach (var c in unbound)
                _view.Columns.Add(c);
            _view.OptionsBehavior.Editable = true;
            // Marks are set from RecordSels before the table is bound.
            Refresh();
            _view.GridControl.DataSource = _table;
        }

        private static object ToColumn(object pValue, Type pType)
        {
            try
            {
                // Text flags become booleans: "Y" or "1" is true and any other string is false.
                // Other values go through Convert.ChangeType. A value that cannot convert, such as
                // "abc" into a decimal column, becomes DBNull instead of stopping the load.
                return pType == typeof(bool) && pValue is string s ? (object)(s == "Y" || s == "1") : Convert.ChangeType(pValue, pType);
            }
            catch (Exception)
            {
                return DBNull.Value;
            }
        }

        private void Refresh()
        {
            // Before SetDataSource there is no table, so nothing is marked.
            if (_table == null) return;
            foreach (DataRow row in _table.Rows)
            {
                // Keys compare in text form, so a source key of int 15 matches a record key that
                // reads "15".
                var key = Convert.ToString(row[_sourceKey]);
                row[SelField] = _recordSels.Any(r => r.Collumns[_recordKey].GetString() == key);
            }
        }

        private void ViewCellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Only changes to the check column are handled.
            if (e.Column?.FieldName != SelField) return;
            var row = _view.GetDataRow(e.RowHandle);
            if (row == null) return;
            var key = Convert.ToString(row[_sourceKey]);
            var existing = _recordSels.Where(r => r.Collumns[_recordKey].GetString() == key).ToList();
            // Checking adds one record that carries only the key, and checking an already selected
            // row adds nothing. Unchecking removes every record with that key.
            if (Convert.ToBoolean(e.Value) && existing.Count == 0)
            {
                var record = new TRecord();
                record.Collumns[_recordKey].Value = row[_sourceKey];
                _recordSels.Add(record);
            }
            else if (!Convert.ToBoolean(e.Value))
            {
                foreach (var r in existing) _recordSels.Remove(r);
            }
            // Raised for every check-column change, even when the list stayed the same.
            OnAfterSel?.Invoke(this, EventArgs.Empty);
        }
    }
}
