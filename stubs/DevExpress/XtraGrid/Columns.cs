// Small stand-in for DevExpress (DevExpress.XtraGrid, .Columns): grid columns, summaries and format rules.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Declares grid summaries, format rules and columns. A column notifies its view through
    /// OnColumnsChanged whenever its caption, visibility, width or editor changes. The column
    /// collection sets each column's View as it is added and clears it as it is removed.
    /// </summary>
    public enum FormatCondition { None, Less }

    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
        public string DisplayFormat { get; set; }
        public string FieldName { get; set; }
    }

    public class GridFormatRule
    {
        public Columns.GridColumn Column { get; set; }
        public DevExpress.XtraEditors.FormatConditionRuleBase Rule { get; set; }
        public bool ApplyToRow { get; set; }
    }

    public class FormatRuleCollection : Collection<GridFormatRule>
    {
    }
}

namespace DevExpress.XtraEditors
{
    public abstract class FormatConditionRuleBase
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public abstract bool IsFit(object value);
    }

    public class FormatConditionRuleValue : FormatConditionRuleBase
    {
        public DevExpress.XtraGrid.FormatCondition Condition { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }

        public FormatConditionRuleValue CreateInstance()
        {
            return this;
        }

        /// <summary>
        /// Only the Less condition can match here; None, null values and failed conversions give
        /// false, whereas DevExpress also evaluates conditions such as Equal, Greater and Between.
        /// </summary>
        public override bool IsFit(object value)
        {
            if (value == null || value is DBNull || Value1 == null) return false;
            int c;
            try
            {
                c = Comparer<object>.Default.Compare(value, Convert.ChangeType(Value1, value.GetType()));
            }
            catch (Exception)
            {
                return false;
            }
            return Condition == DevExpress.XtraGrid.FormatCondition.Less && c < 0;
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
    }

    public class GridColumn : Component
    {
        private bool _visible;
        private int _visibleIndex = -1;
        private string _caption;
        private int _width = 75;
        private RepositoryItem _columnEdit;

        public ColumnView View { get; internal set; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string ToolTip { get; set; }
        public Image Image { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public ColumnSortOrder SortOrder { get; set; }
        public int GroupIndex { get; set; } = -1;
        public UnboundColumnType UnboundType { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }

        private GridSummaryItem _summaryItem;

        public GridSummaryItem SummaryItem
        {
            get { return _summaryItem ?? (_summaryItem = new GridSummaryItem { FieldName = FieldName }); }
        }

        public string Caption
        {
            get { return string.IsNullOrEmpty(_caption) ? FieldName : _caption; }
            set { _caption = value; Changed(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                if (value && _visibleIndex < 0) _visibleIndex = View == null ? 0 : View.Columns.Count(c => c != this && c.Visible);
                if (!value) _visibleIndex = -1;
                Changed();
            }
        }

        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set { _visibleIndex = value; _visible = value >= 0; Changed(); }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; Changed(); }
        }

        public RepositoryItem ColumnEdit
        {
            get { return _columnEdit; }
            set { _columnEdit = value; Changed(); }
        }

        /// <summary>
        /// Without ColumnEdit this returns a new plain text editor on each read, whatever the
        /// column's type, while DevExpress picks a default editor from the column's data type.
        /// </summary>
        public RepositoryItem RealColumnEdit
        {
            get { return _columnEdit ?? new RepositoryItemTextEdit(); }
        }

        public void Group()
        {
            GroupIndex = 0;
        }

        private void Changed()
        {
            View?.OnColumnsChanged();
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView _view;

        public GridColumnCollection(ColumnView view)
        {
            _view = view;
        }

        public GridColumn this[string fieldName]
        {
            get { return ColumnByFieldName(fieldName); }
        }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.Ordinal))
                ?? this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var c in columns) Add(c);
        }

        public void ForEach(Action<GridColumn> action)
        {
            foreach (var c in this.ToList()) action(c);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = _view;
            base.InsertItem(index, item);
            _view?.OnColumnsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            _view?.OnColumnsChanged();
        }

        protected override void ClearItems()
        {
            foreach (var c in this) c.View = null;
            base.ClearItems();
            _view?.OnColumnsChanged();
        }
    }
}
