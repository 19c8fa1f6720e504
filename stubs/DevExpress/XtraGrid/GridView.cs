// Small stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid): the table view of a GridControl.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CheckBoxRowSelect }

    public class GridViewAppearances
    {
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowDetailButtons { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool ShowPreview { get; set; }
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool RowAutoHeight { get; set; }
        public DefaultBoolean ShowPreviewRowLines { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
        public GridAnimationType AnimationType { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public int CheckBoxSelectorColumnWidth { get; set; }
        public DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; }
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
        public bool SmartDetailExpand { get; set; } = true;
        public bool ShowDetailTabs { get; set; } = true;
        public bool AllowZoomDetail { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowRowSizing { get; set; }
        public bool AllowColumnMoving { get; set; } = true;
    }

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Appearance = appearance;
        }

        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
        public bool HighPriority { get; set; }
    }

    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            Appearance = appearance;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellClickEventArgs : EventArgs
    {
        public RowCellClickEventArgs(int rowHandle, GridColumn column, MouseButtons button, int clicks)
        {
            RowHandle = rowHandle;
            Column = column;
            Button = button;
            Clicks = clicks;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public MouseButtons Button { get; }
        public int Clicks { get; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public bool Allow { get; set; } = true;
        public ContextMenuStrip Menu { get; set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class GridView : ColumnView
    {
        public GridView()
        {
        }

        public GridView(GridControl grid)
        {
            GridControl = grid;
        }

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public string GroupPanelText { get; set; }
        public string PreviewFieldName { get; set; }
        public int DetailHeight { get; set; }
        public ScrollVisibility VertScrollVisibility { get; set; }

        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellClickEventHandler RowCellClick;
        public event EventHandler DoubleClick;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        protected override void OnAttached(DataGridView g)
        {
            g.CellMouseClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var col = ColumnOf(e.ColumnIndex);
                RowCellClick?.Invoke(this, new RowCellClickEventArgs(e.RowIndex, col, e.Button, e.Clicks));
                // A click anywhere in the cell raises ButtonClick for the first button when the
                // text style is not Standard. With the Standard style this waits for a double
                // click. DevExpress raises ButtonClick only when the button itself is pressed.
                if (col?.ColumnEdit is RepositoryItemButtonEdit be && be.TextEditStyle != TextEditStyles.Standard && be.Buttons.Count > 0)
                    be.RaiseButtonClick(new ButtonPressedEventArgs(be.Buttons[0]));
                // o editor de cor abre o seletor de cores e guarda a cor escolhida na célula
                if (col?.ColumnEdit is RepositoryItemColorEdit ce && !g.Columns[e.ColumnIndex].ReadOnly && ce.ChooseColor(GetRowCellValue(e.RowIndex, col)) is object cor)
                {
                    SetRowCellValue(e.RowIndex, col.FieldName, cor);
                    ce.RaiseColorChanged(this);
                }
            };
            // sem editor de texto, a cor não se digita
            g.CellBeginEdit += (s, e) => e.Cancel |= ColumnOf(e.ColumnIndex)?.ColumnEdit is RepositoryItemColorEdit ce && ce.TextEditStyle == TextEditStyles.DisableTextEditor;
            // a célula do editor de cor mostra, à esquerda, um quadro com a cor do valor
            g.CellPainting += (s, e) =>
            {
                var col = e.RowIndex < 0 ? null : ColumnOf(e.ColumnIndex);
                if (!(col?.ColumnEdit is RepositoryItemColorEdit ce))
                    return;
                var quadro = new Rectangle(e.CellBounds.X + 3, e.CellBounds.Y + 3, 2 * e.CellBounds.Height, e.CellBounds.Height - 7);
                // o texto fica à direita do quadro
                e.CellStyle.Padding = new Padding(quadro.Width + 6, 0, 0, 0);
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                using (var pincel = new SolidBrush(ce.ToColor(GetRowCellValue(e.RowIndex, col))))
                    e.Graphics.FillRectangle(pincel, quadro);
                e.Graphics.DrawRectangle(Pens.Gray, quadro);
                e.Handled = true;
            };
            g.CellMouseDoubleClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var col = ColumnOf(e.ColumnIndex);
                if (col?.ColumnEdit is RepositoryItemButtonEdit be && be.TextEditStyle == TextEditStyles.Standard && be.Buttons.Count > 0)
                    be.RaiseButtonClick(new ButtonPressedEventArgs(be.Buttons[0]));
            };
            g.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
            g.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || g.ContextMenuStrip != null) return;
                var p = new PopupMenuShowingEventArgs { Menu = new ContextMenuStrip() };
                PopupMenuShowing?.Invoke(this, p);
                if (p.Allow && p.Menu.Items.Count > 0) p.Menu.Show(g, e.Location);
            };
        }

        internal void ApplyOptions(DataGridView g)
        {
            g.MultiSelect = OptionsSelection.MultiSelect;
            // Selection is full-row whatever OptionsSelection.MultiSelectMode holds. In
            // DevExpress, CheckBoxRowSelect selects rows through a check-box column.
            g.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            g.ReadOnly = !OptionsBehavior.Editable;
            g.AllowUserToAddRows = OptionsBehavior.AllowAddRows == DefaultBoolean.True;
            g.AllowUserToDeleteRows = OptionsBehavior.AllowDeleteRows == DefaultBoolean.True;
            var sel = Appearance.SelectedRow.BackColor.IsEmpty ? Appearance.FocusedRow : Appearance.SelectedRow;
            if (!sel.BackColor.IsEmpty) g.DefaultCellStyle.SelectionBackColor = sel.BackColor;
            if (!sel.ForeColor.IsEmpty) g.DefaultCellStyle.SelectionForeColor = sel.ForeColor;
        }

        protected override void FormatCell(DataGridViewCellFormattingEventArgs e)
        {
            base.FormatCell(e);
            if (e.RowIndex < 0) return;
            var col = ColumnOf(e.ColumnIndex);
            // RowStyleEventArgs.HighPriority is never read here, so the row style is always
            // applied first and the column's AppearanceCell and RowCellStyle can overwrite it. In
            // DevExpress, a row style marked HighPriority wins over the cell appearances.
            if (RowStyle != null)
            {
                var a = new AppearanceObject();
                RowStyle(this, new RowStyleEventArgs(e.RowIndex, a));
                ApplyAppearance(e.CellStyle, a);
            }
            if (col != null && (!col.AppearanceCell.BackColor.IsEmpty || !col.AppearanceCell.ForeColor.IsEmpty)) ApplyAppearance(e.CellStyle, col.AppearanceCell);
            if (RowCellStyle != null && col != null)
            {
                var a = new AppearanceObject();
                RowCellStyle(this, new RowCellStyleEventArgs(e.RowIndex, col, GetRowCellValue(e.RowIndex, col), a));
                ApplyAppearance(e.CellStyle, a);
            }
        }

        public void BestFitColumns(bool applyAutoWidth)
        {
            // The applyAutoWidth argument is ignored, and the overload below does nothing while
            // ColumnAutoWidth is on.
            BestFitColumns();
        }

        public void BestFitColumns()
        {
            var g = Grid;
            if (g == null || OptionsView.ColumnAutoWidth) return;
            try
            {
                g.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This is an empty body, so no group is expanded. DevExpress expands every group row.
        /// </summary>
        public void ExpandAllGroups()
        {
        }

        public object GetGroupRowValue(int rowHandle)
        {
            // Group rows in DevExpress have negative handles. Here IsValidRowHandle rejects
            // negative handles, so for them GetRowCellValue returns null and this method does too.
            // For a data row, it returns that row's value in the first column with a GroupIndex of
            // 0 or more.
            var grouped = Columns.FirstOrDefault(c => c.GroupIndex >= 0);
            return grouped == null ? null : GetRowCellValue(rowHandle, grouped);
        }

        public object GetGroupRowValue(int rowHandle, GridColumn column)
        {
            return GetRowCellValue(rowHandle, column);
        }
    }
}
