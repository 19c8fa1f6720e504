// Small stand-in for DevExpress (DevExpress.XtraGrid.GridControl): shows its DataSource rows in a System.Windows.Forms.DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class NavigatorButton
    {
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public class NavigatorButtons
    {
        public NavigatorButton Append { get; } = new NavigatorButton();
        public NavigatorButton Remove { get; } = new NavigatorButton();
        public NavigatorButton Edit { get; } = new NavigatorButton();
        public NavigatorButton EndEdit { get; } = new NavigatorButton();
        public NavigatorButton CancelEdit { get; } = new NavigatorButton();
    }

    public class ControlNavigator
    {
        public NavigatorButtons Buttons { get; } = new NavigatorButtons();
        public Padding Margin { get; set; }
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var v in views) Add(v);
        }
    }

    public class GridControl : UserControl, ISupportInitialize
    {
        public const int NewItemRowHandle = -2147483647;
        private BaseView _mainView;
        private object _dataSource;
        private bool _binding;

        public GridControl()
        {
            InnerGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                BackgroundColor = System.Drawing.SystemColors.Window,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowHeadersWidth = 24
            };
            Controls.Add(InnerGrid);
        }

        public DataGridView InnerGrid { get; }

        internal bool IsBinding { get { return _binding; } }
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        /// <summary>
        /// The navigator here only holds settings and draws nothing. DevExpress draws an embedded
        /// navigator under the grid when UseEmbeddedNavigator is set.
        /// </summary>
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                if (_mainView == value) return;
                _mainView = value;
                if (value == null) return;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                if (value.GridControl != this) value.GridControl = this;
                (value as ColumnView)?.Attach();
                Bind();
            }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Bind();
            }
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get { return base.ContextMenuStrip; }
            set { base.ContextMenuStrip = value; InnerGrid.ContextMenuStrip = value; }
        }

        private GridView View { get { return _mainView as GridView; } }

        internal IEnumerable<PropertyDescriptor> GetItemProperties()
        {
            var src = _dataSource;
            if (src == null) return new PropertyDescriptor[0];
            return ListBindingHelper.GetListItemProperties(src).Cast<PropertyDescriptor>().ToList();
        }

        private void Bind()
        {
            var view = View;
            if (view == null || _binding) return;
            _binding = true;
            try
            {
                InnerGrid.DataSource = null;
                if (_dataSource != null && view.Columns.Count == 0 && view.OptionsBehavior.AutoPopulateColumns) view.PopulateColumns();
                BuildColumns(true);
                InnerGrid.DataSource = _dataSource;
                InnerGrid.ClearSelection();
            }
            finally
            {
                _binding = false;
            }
            view.CheckFocusedRow();
        }

        internal void RebuildColumns()
        {
            if (_binding || View == null) return;
            _binding = true;
            try
            {
                BuildColumns(false);
            }
            finally
            {
                _binding = false;
            }
        }

        private void BuildColumns(bool pForce)
        {
            var view = View;
            view.ApplyOptions(InnerGrid);
            var props = GetItemProperties().ToDictionary(p => p.Name, p => p, StringComparer.OrdinalIgnoreCase);
            var wanted = view.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var current = InnerGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.Tag).ToList();
            if (!pForce && current.SequenceEqual(wanted))
            {
                foreach (DataGridViewColumn dc in InnerGrid.Columns) SetupColumn(dc, (GridColumn)dc.Tag, props, view);
                return;
            }
            InnerGrid.Columns.Clear();
            foreach (var col in wanted)
            {
                PropertyDescriptor p;
                props.TryGetValue(col.FieldName ?? "", out p);
                var isBool = col.ColumnEdit is RepositoryItemCheckEdit || (p != null && (p.PropertyType == typeof(bool) || p.PropertyType == typeof(bool?)));
                DataGridViewColumn dc = isBool ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                dc.Tag = col;
                dc.Name = col.Name ?? col.FieldName;
                dc.DataPropertyName = p?.Name ?? "";
                SetupColumn(dc, col, props, view);
                InnerGrid.Columns.Add(dc);
            }
        }

        private static void SetupColumn(DataGridViewColumn dc, GridColumn col, Dictionary<string, PropertyDescriptor> props, GridView view)
        {
            dc.HeaderText = col.Caption;
            if (!view.OptionsView.ColumnAutoWidth && col.Width > 0) dc.Width = col.Width;
            var editable = view.OptionsBehavior.Editable && col.OptionsColumn.AllowEdit && !col.OptionsColumn.ReadOnly
                && !(col.ColumnEdit?.ReadOnly ?? false) && !string.IsNullOrEmpty(dc.DataPropertyName)
                && !(props.TryGetValue(dc.DataPropertyName, out var p) && p.IsReadOnly);
            dc.ReadOnly = !editable;
            dc.SortMode = view.OptionsCustomization.AllowSort ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            if (col.ColumnEdit is RepositoryItemCheckEdit ce && dc is DataGridViewCheckBoxColumn cb)
            {
                cb.TrueValue = ce.ValueChecked;
                cb.FalseValue = ce.ValueUnchecked;
            }
        }

        public void RefreshDataSource()
        {
            var focused = InnerGrid.CurrentCell?.RowIndex ?? -1;
            if (_dataSource is DataTable || _dataSource is DataView)
            {
                InnerGrid.Refresh();
            }
            else
            {
                Bind();
                if (focused >= 0 && focused < InnerGrid.Rows.Count && View != null) View.FocusedRowHandle = focused;
            }
        }

        internal void AddNewRow()
        {
            if (_dataSource is DataTable dt) dt.Rows.Add(dt.NewRow());
            else if (_dataSource is IBindingList bl && bl.AllowNew) bl.AddNew();
            else if (_dataSource is IList list && !list.IsFixedSize)
            {
                var t = list.GetType().IsGenericType ? list.GetType().GetGenericArguments()[0] : null;
                if (t != null) list.Add(Activator.CreateInstance(t));
                RefreshDataSource();
            }
            // Here the new item is written straight into the data source, and focus moves to the
            // last grid row. In DevExpress, AddNewRow instead focuses the new row under the handle
            // GridControl.NewItemRowHandle.
            if (View != null) View.FocusedRowHandle = InnerGrid.Rows.Count - 1;
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// This method and BeginInit are empty here, so nothing is held back between the two calls.
        /// In DevExpress they bracket an initialization block, and the settings made inside it are
        /// applied at EndInit.
        /// </summary>
        public void EndInit()
        {
        }
    }
}
