// Small stand-in for DevExpress (DevExpress.XtraGrid.Views.Base): views that show a GridControl's rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum GridAnimationType { Default, AnimateAllContent }

    public enum ScrollVisibility { Auto, Always }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedRowObjectChangedEventArgs : EventArgs
    {
        public FocusedRowObjectChangedEventArgs(int focusedRowHandle, object row)
        {
            FocusedRowHandle = focusedRowHandle;
            Row = row;
        }

        public int FocusedRowHandle { get; }
        public object Row { get; }
    }

    public delegate void FocusedRowObjectChangedEventHandler(object sender, FocusedRowObjectChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex)
        {
            Column = column;
            Value = value;
            DisplayText = displayText;
            ListSourceRowIndex = listSourceRowIndex;
        }

        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, object value, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Row = row;
            Value = value;
            IsGetData = isGetData;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }
        public bool IsSetData { get { return !IsGetData; } }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class BaseView : Component, ISupportInitialize
    {
        private GridControl _grid;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return _grid; }
            set
            {
                if (_grid == value) return;
                _grid = value;
                OnGridControlChanged();
            }
        }

        public object DataSource { get { return _grid?.DataSource; } }

        protected virtual void OnGridControlChanged()
        {
        }

        public virtual void RefreshData()
        {
        }

        public virtual void LayoutChanged()
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowFixedGroups { get; set; } = DefaultBoolean.Default;
    }

    public class ColumnViewOptionsFind
    {
        public bool AlwaysVisible { get; set; }
    }

    public abstract class ColumnView : BaseView
    {
        public const int InvalidRowHandle = -2147483648;
        private int _lastFocused = InvalidRowHandle;
        private object _lastFocusedObject;
        private bool _encerrando;

        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsFind OptionsFind { get; } = new ColumnViewOptionsFind();
        public FormatRuleCollection FormatRules { get; } = new FormatRuleCollection();

        public List<GridColumn> VisibleColumns
        {
            get { return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); }
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CancelEventHandler ShowingEditor;
        public event SelectionChangedEventHandler SelectionChanged;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        protected DataGridView Grid { get { return GridControl?.InnerGrid; } }

        protected override void OnGridControlChanged()
        {
            if (GridControl != null && GridControl.MainView == null) GridControl.MainView = this;
        }

        internal void Attach()
        {
            var g = Grid;
            if (g == null) return;
            g.CurrentCellChanged += (s, e) => CheckFocusedRow();
            // um clique no indicador da linha (o cabeçalho à esquerda) põe o foco nessa linha, como um clique na célula
            g.MouseClick += (s, e) =>
            {
                var h = g.HitTest(e.X, e.Y);
                if (h.Type == DataGridViewHitTestType.RowHeader && Control.ModifierKeys == Keys.None) FocusedRowHandle = h.RowIndex;
            };
            g.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            g.CellBeginEdit += (s, e) =>
            {
                var c = new CancelEventArgs();
                ShowingEditor?.Invoke(this, c);
                e.Cancel = c.Cancel;
            };
            g.CellParsing += (s, e) => CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), e.Value));
            g.CellValueChanged += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), g.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
            };
            g.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (g.CurrentCell is DataGridViewCheckBoxCell) g.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            g.DataError += (s, e) => { e.ThrowException = false; };
            g.CellFormatting += (s, e) => FormatCell(e);
            g.DataBindingComplete += (s, e) => CheckFocusedRow();
            OnAttached(g);
        }

        protected virtual void OnAttached(DataGridView g)
        {
        }

        protected GridColumn ColumnOf(int index)
        {
            return index < 0 || Grid == null || index >= Grid.Columns.Count ? null : Grid.Columns[index].Tag as GridColumn;
        }

        internal void CheckFocusedRow()
        {
            if (GridControl == null || GridControl.IsBinding) return;
            var h = FocusedRowHandle;
            var o = IsValidRowHandle(h) ? GetRow(h) : null;
            if (h == _lastFocused && ReferenceEquals(o, _lastFocusedObject)) return;
            var prev = _lastFocused;
            _lastFocused = h;
            _lastFocusedObject = o;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, h));
            FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(h, o));
        }

        protected virtual void FormatCell(DataGridViewCellFormattingEventArgs e)
        {
            var col = ColumnOf(e.ColumnIndex);
            if (col == null || e.RowIndex < 0) return;
            var value = e.Value;
            if (string.IsNullOrEmpty(Grid.Columns[e.ColumnIndex].DataPropertyName))
            {
                var d = new CustomColumnDataEventArgs(col, e.RowIndex, GetRow(e.RowIndex), null, true);
                CustomUnboundColumnData?.Invoke(this, d);
                value = d.Value;
                if (Grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
                {
                    e.Value = value is bool b && b;
                    e.FormattingApplied = true;
                    return;
                }
            }
            if (Grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) return;
            string text;
            if (col.ColumnEdit != null && !(col.ColumnEdit is RepositoryItemTextEdit && col.ColumnEdit.GetType() == typeof(RepositoryItemTextEdit)))
                text = col.ColumnEdit.GetDisplayText(value);
            else if (!string.IsNullOrEmpty(col.DisplayFormat.FormatString))
                text = col.DisplayFormat.GetDisplayText(value);
            else
                text = value == null || value is DBNull ? "" : Convert.ToString(value);
            var a = new CustomColumnDisplayTextEventArgs(col, value, text, e.RowIndex);
            CustomColumnDisplayText?.Invoke(this, a);
            e.Value = a.DisplayText;
            e.FormattingApplied = true;
            foreach (var rule in FormatRules)
            {
                if (rule.Rule == null || (rule.Column != null && rule.Column != col && !rule.ApplyToRow)) continue;
                var v = rule.Column == null ? value : GetRowCellValue(e.RowIndex, rule.Column);
                if (rule.Rule.IsFit(v)) ApplyAppearance(e.CellStyle, rule.Rule.Appearance);
            }
        }

        protected static void ApplyAppearance(DataGridViewCellStyle style, AppearanceObject a)
        {
            if (!a.BackColor.IsEmpty) style.BackColor = a.BackColor;
            if (!a.ForeColor.IsEmpty) style.ForeColor = a.ForeColor;
            if (a.Options.UseFont) style.Font = a.Font;
        }

        internal void OnColumnsChanged()
        {
            GridControl?.RebuildColumns();
        }

        public void PopulateColumns()
        {
            Columns.Clear();
            // Each caption is the property name exactly as it stands. DevExpress splits a name
            // such as "FirstName" into the words "First Name" for the caption.
            foreach (var p in GridControl.GetItemProperties())
                Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.Name, Visible = true, Name = "col" + p.Name });
        }

        public int RowCount { get { return Grid?.Rows.Count ?? 0; } }

        public int FocusedRowHandle
        {
            get
            {
                var g = Grid;
                if (g == null || g.Rows.Count == 0) return InvalidRowHandle;
                return g.CurrentCell != null ? g.CurrentCell.RowIndex : InvalidRowHandle;
            }
            set
            {
                var g = Grid;
                if (g == null || !IsValidRowHandle(value)) return;
                var col = g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
                if (col == null) return;
                try
                {
                    g.CurrentCell = g.Rows[value].Cells[col.Index];
                }
                catch (InvalidOperationException)
                {
                }
                CheckFocusedRow();
            }
        }

        public GridColumn FocusedColumn
        {
            get { return Grid?.CurrentCell == null ? null : ColumnOf(Grid.CurrentCell.ColumnIndex); }
            set
            {
                var g = Grid;
                if (g == null || value == null || g.CurrentCell == null) return;
                var dc = g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == value);
                if (dc != null) g.CurrentCell = g.Rows[g.CurrentCell.RowIndex].Cells[dc.Index];
            }
        }

        public object FocusedValue
        {
            get { return Grid?.CurrentCell?.Value; }
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            // Only handles from 0 to RowCount − 1 pass this check. DevExpress also accepts the
            // negative handles of group rows, which this stub rejects, so GetRow and
            // GetRowCellValue return null for them.
            return rowHandle >= 0 && rowHandle < RowCount;
        }

        public bool IsFirstRow { get { return FocusedRowHandle == 0; } }

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? Grid.Rows[rowHandle].DataBoundItem : null;
        }

        public DataRow GetDataRow(int rowHandle)
        {
            return (GetRow(rowHandle) as DataRowView)?.Row;
        }

        public object GetFocusedRow()
        {
            return GetRow(FocusedRowHandle);
        }

        public DataRow GetFocusedDataRow()
        {
            return GetDataRow(FocusedRowHandle);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return column == null ? null : GetRowCellValue(rowHandle, column.FieldName);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRow(rowHandle);
            if (row == null) return null;
            if (row is DataRowView drv) return drv.Row.Table.Columns.Contains(fieldName) ? drv[fieldName] : null;
            return TypeDescriptor.GetProperties(row)[fieldName]?.GetValue(row);
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null) return;
            if (row is DataRowView drv) drv[fieldName] = value ?? DBNull.Value;
            else TypeDescriptor.GetProperties(row)[fieldName]?.SetValue(row, value);
            Grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, Columns[fieldName], value));
        }

        public int[] GetSelectedRows()
        {
            var g = Grid;
            if (g == null) return new int[0];
            var rows = g.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToList();
            if (rows.Count == 0) rows = g.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct().ToList();
            return rows.Where(r => r >= 0).OrderBy(r => r).ToArray();
        }

        public void SelectAll()
        {
            Grid?.SelectAll();
        }

        public void ClearSelection()
        {
            Grid?.ClearSelection();
        }

        public bool CloseEditor()
        {
            if (Grid == null || _encerrando) return true;
            _encerrando = true;
            try
            {
                return Grid.EndEdit();
            }
            finally
            {
                _encerrando = false;
            }
        }

        // o fim da edição dispara CellValueChanged, cujo tratador pode pedir de novo o fim da edição: esse pedido não repete
        public bool UpdateCurrentRow()
        {
            if (Grid == null || _encerrando) return true;
            _encerrando = true;
            try
            {
                Grid.EndEdit();
                var cm = Grid.DataSource == null || Grid.BindingContext == null ? null : Grid.BindingContext[Grid.DataSource];
                cm?.EndCurrentEdit();
            }
            finally
            {
                _encerrando = false;
            }
            // This always returns true, even when ending the edit fails, because the result of
            // EndEdit is discarded. DevExpress returns false when the row could not be saved.
            return true;
        }

        public void RefreshRow(int rowHandle)
        {
            if (IsValidRowHandle(rowHandle)) Grid.InvalidateRow(rowHandle);
        }

        public void RefreshEditor(bool updateEditorValue)
        {
            // The updateEditorValue argument is ignored here. In DevExpress it chooses whether the
            // editor's value is reloaded from the cell.
            Grid?.RefreshEdit();
        }

        public void AddNewRow()
        {
            GridControl?.AddNewRow();
        }

        public override void RefreshData()
        {
            GridControl?.RefreshDataSource();
        }

        public override void LayoutChanged()
        {
            GridControl?.RebuildColumns();
        }
    }
}
