/*
 * Extension methods that set up DevExpress grid views over TableAdapter data. FormatGrid builds
 * read-only columns from a table's field list and applies the value-to-description maps made by
 * CreateFormatGridParam. The visibility and edit helpers switch columns by field name, and the
 * selection helpers turn selected rows back into DataRow or TableAdapter objects. The static
 * constructor registers TableAdapterTypeDescriptor before any of these run, so lists of
 * TableAdapter objects bound by FillAll show their fields as columns. Context menu items are added
 * lazily to the grid control, and CreateMenuExport uses that to write the visible columns to a
 * semicolon-separated file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.DI;

namespace Nampula.UI.Helpers.Extentions
{
    /// <summary>
    /// Carries the linked object kind and the cell values that a column button passes on; Values
    /// starts as an empty list.
    /// </summary>
    public class LinkedButtonEventArgs : EventArgs
    {
        public BoLinkedObject LinkedObjectType { get; set; }
        public List<object> Values { get; set; } = new List<object>();
    }

    /// <summary>Os utilitários de grade das telas Nampula: colunas a partir dos campos da tabela, descrições de valores, seleção, cores.</summary>
    public static class GridViewExtension
    {
        /// <summary>
        /// One back colour shared by every row and cell appearance that SetColors changes.
        /// </summary>
        private static readonly Color s_selected = Color.FromArgb(244, 231, 156);

        /// <summary>
        /// Runs before the first use of any extension here, so the field-as-property descriptor is
        /// in place before a grid binds to TableAdapter lists; Register ignores repeat calls.
        /// </summary>
        static GridViewExtension()
        {
            TableAdapterTypeDescriptor.Register();
        }

        /// <summary>Colunas da view a partir dos campos (título = descrição); um valor num par de params é mostrado pela sua descrição.</summary>
        public static void FormatGrid(this GridView pView, TableAdapterFieldCollection pFields, params KeyValuePair<string, Dictionary<object, string>>[] pFormats)
        {
            // as colunas da tabela tomam o lugar das do mesmo campo; as colunas que quem chama incluiu ficam
            foreach (var field in pFields)
            {
                // A column already bound to this field is removed and a fresh one appended, so
                // replaced columns end up after the caller's other columns.
                var old = pView.Columns.ColumnByFieldName(field.Name);
                if (old != null) pView.Columns.Remove(old);
                var column = new GridColumn { FieldName = field.Name, Caption = field.Description ?? field.Name, Name = "col" + field.Name, Visible = true };
                // Columns built here are read-only; SetEditable, SetEditableOnly or SetAllEditable
                // turn editing back on.
                column.OptionsColumn.AllowEdit = false;
                var type = TableAdapterTypeDescriptor.TypeOf(field.DbType);
                if (type == typeof(decimal) || type == typeof(double))
                {
                    column.DisplayFormat.FormatType = FormatType.Numeric;
                    // Numeric fields show the field's decimal count, falling back to two places:
                    // Decimals 4 gives N4, and Decimals 0 gives N2.
                    column.DisplayFormat.FormatString = "N" + (field.Decimals > 0 ? field.Decimals : 2);
                }
                else if (type == typeof(DateTime))
                {
                    column.DisplayFormat.FormatType = FormatType.DateTime;
                    column.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
                }
                pView.Columns.Add(column);
            }
            // Descriptions run after all columns exist, because SetDescriptions looks each column
            // up by field name and skips names it does not find.
            foreach (var format in pFormats)
                SetDescriptions(pView, format);
            pView.OptionsView.ColumnAutoWidth = false;
            pView.OptionsView.ShowGroupPanel = false;
            pView.SetColors();
        }

        public static void FormatGrid<T>(this GridView pView, DataBaseAdapter pDataBase, params KeyValuePair<string, Dictionary<object, string>>[] pFormats) where T : TableAdapter, new()
        {
            // A throwaway T instance supplies the field list; a null adapter leaves DBName null.
            pView.FormatGrid(new T { DBName = pDataBase?.DataBaseName }.Collumns, pFormats);
        }

        /// <summary>Mostra todas as linhas da tabela T.</summary>
        public static void FillAll<T>(this GridView pView, DataBaseAdapter pDataBase) where T : TableAdapter, new()
        {
            var table = new T { DBName = pDataBase?.DataBaseName };
            // The collection of T objects is bound directly, and their fields appear as columns
            // through the type descriptor registered in the static constructor.
            pView.GridControl.DataSource = table.FillCollection<T>(new TableQuery(table));
        }

        /// <summary>As páginas do controle de abas rolam quando seus controles não cabem.</summary>
        public static void AddAutoScrollTabView(this TabControl pTabControl)
        {
            foreach (var page in pTabControl.TabPages)
                page.AutoScroll = true;
        }

        /// <summary>
        /// Replaces the column's editor with an image combo box that holds one item per dictionary
        /// entry, with the value as key, the description as text and image index -1 for no image. A
        /// missing column or a null dictionary leaves the column unchanged.
        /// </summary>
        private static void SetDescriptions(GridView pView, KeyValuePair<string, Dictionary<object, string>> pFormat)
        {
            var column = pView.Columns[pFormat.Key];
            if (column == null || pFormat.Value == null) return;
            var edit = new RepositoryItemImageComboBox();
            foreach (var item in pFormat.Value)
                edit.Items.Add(new ImageComboBoxItem(item.Value, item.Key, -1));
            column.ColumnEdit = edit;
            // The editor joins the grid's repository items only when the view is attached to a
            // grid; otherwise it is set on the column alone.
            pView.GridControl?.RepositoryItems.Add(edit);
        }

        /// <summary>
        /// The overloads differ only in how the database name and description fields are given, and
        /// all of them end in the string-array version below.
        /// </summary>
        public static KeyValuePair<string, Dictionary<object, string>> CreateFormatGridParam<T>(this DataBaseAdapter pDataBase, string pFieldName, string pIdField, string pDescriptionField) where T : TableAdapter, new()
        {
            return CreateFormatGridParam<T>(pDataBase?.DataBaseName, pFieldName, pIdField, new[] { pDescriptionField });
        }

        public static KeyValuePair<string, Dictionary<object, string>> CreateFormatGridParam<T>(this DataBaseAdapter pDataBase, string pFieldName, string pIdField, string[] pDescriptionFields) where T : TableAdapter, new()
        {
            return CreateFormatGridParam<T>(pDataBase?.DataBaseName, pFieldName, pIdField, pDescriptionFields);
        }

        public static KeyValuePair<string, Dictionary<object, string>> CreateFormatGridParam<T>(string pDataBaseName, string pFieldName, string pIdField, string pDescriptionField) where T : TableAdapter, new()
        {
            return CreateFormatGridParam<T>(pDataBaseName, pFieldName, pIdField, new[] { pDescriptionField });
        }

        /// <summary>Os valores de pFieldName descritos pelas linhas da tabela T (id → campos de descrição unidos por " - ").</summary>
        public static KeyValuePair<string, Dictionary<object, string>> CreateFormatGridParam<T>(string pDataBaseName, string pFieldName, string pIdField, string[] pDescriptionFields) where T : TableAdapter, new()
        {
            // Reads every row of T through a plain TableQuery, then builds one description per id.
            var table = new T { DBName = pDataBaseName };
            var data = table.GetData(new TableQuery(table));
            var values = new Dictionary<object, string>();
            foreach (DataRow row in data.Rows)
            {
                var id = row[pIdField];
                // Null and DBNull ids are skipped, and a repeated id keeps its first row's
                // description.
                if (id == null || id is DBNull || values.ContainsKey(id)) continue;
                // Example: description fields Code and Name holding A1 and Alpha give "A1 -
                // Alpha". A DBNull field converts to an empty string, so the text then ends in a
                // bare separator.
                values[id] = string.Join(" - ", pDescriptionFields.Select(f => Convert.ToString(row[f])));
            }
            return new KeyValuePair<string, Dictionary<object, string>>(pFieldName, values);
        }

        /// <summary>
        /// Names with no matching column are ignored, and unlisted columns keep their visibility.
        /// </summary>
        public static void SetVisible(this GridView pView, List<string> pFields, bool pVisible)
        {
            foreach (var f in pFields)
            {
                var column = pView.Columns[f];
                if (column != null) column.Visible = pVisible;
            }
        }

        /// <summary>
        /// A column is shown only when its field name is in the list, compared case-sensitively, so
        /// an empty list hides every column.
        /// </summary>
        public static void SetVisbleOnly(this GridView pView, List<string> pFields)
        {
            foreach (var column in pView.Columns)
                column.Visible = pFields.Contains(column.FieldName);
        }

        public static void SetAllVisible(this GridView pView, bool pVisible)
        {
            foreach (var column in pView.Columns)
                column.Visible = pVisible;
        }

        /// <summary>As colunas dos campos ficam editáveis (ou não); a view fica editável.</summary>
        public static void SetEditable(this GridView pView, List<string> pFields, bool pEditable)
        {
            // The view is made editable even when pEditable is false, so unlisted columns keep
            // their own AllowEdit and can still be edited.
            pView.OptionsBehavior.Editable = true;
            foreach (var f in pFields)
            {
                var column = pView.Columns[f];
                if (column != null) column.OptionsColumn.AllowEdit = pEditable;
            }
            // LayoutChanged makes the view redraw with the new column options.
            pView.LayoutChanged();
        }

        public static void SetEditableOnly(this GridView pView, List<string> pFields)
        {
            // Only the listed fields can be edited; every other column, including those the caller
            // added, is locked.
            pView.OptionsBehavior.Editable = true;
            foreach (var column in pView.Columns)
                column.OptionsColumn.AllowEdit = pFields.Contains(column.FieldName);
            pView.LayoutChanged();
        }

        public static void SetAllEditable(this GridView pView, bool pEditable)
        {
            // Unlike SetEditable, the view-level flag follows pEditable here, so false locks the
            // whole grid.
            pView.OptionsBehavior.Editable = pEditable;
            foreach (var column in pView.Columns)
                column.OptionsColumn.AllowEdit = pEditable;
            pView.LayoutChanged();
        }

        /// <summary>As cores do SAP para as linhas focada e selecionadas.</summary>
        public static void SetColors(this GridView pView)
        {
            // The focused row, selected rows, focused cell and the selection shown while the grid
            // lacks focus all get the same colours, so the selection looks the same whether or not
            // the grid has focus.
            foreach (var a in new[] { pView.Appearance.FocusedRow, pView.Appearance.SelectedRow, pView.Appearance.FocusedCell, pView.Appearance.HideSelectionRow })
            {
                a.BackColor = s_selected;
                a.ForeColor = Color.Black;
            }
            pView.LayoutChanged();
        }

        /// <summary>As colunas listadas aparecem (nessa ordem) e as linhas são ordenadas por elas.</summary>
        public static void OrderByAndVisible(this GridView pView, List<string> pFields)
        {
            foreach (var f in pFields)
            {
                // Missing names are skipped; each column found is made visible and given an
                // ascending sort.
                var column = pView.Columns[f];
                if (column == null) continue;
                column.Visible = true;
                column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }
        }

        /// <summary>
        /// Returns the valid selected row handles, or the focused row alone when nothing valid is
        /// selected, so views without multi-select still yield a row. The result is empty when
        /// neither exists.
        /// </summary>
        private static IEnumerable<int> SelectedHandles(GridView pView)
        {
            var rows = pView.GetSelectedRows().Where(pView.IsValidRowHandle).ToList();
            if (rows.Count == 0 && pView.IsValidRowHandle(pView.FocusedRowHandle)) rows.Add(pView.FocusedRowHandle);
            return rows;
        }

        public static DataRow[] GetSelectedData(this GridView pView)
        {
            // Rows not backed by a DataRow, such as objects in a list, come back null from
            // GetDataRow and are dropped.
            return SelectedHandles(pView).Select(pView.GetDataRow).Where(r => r != null).ToArray();
        }

        public static List<T> GetRowsSelected<T>(this GridView pView) where T : class
        {
            // Each handle's row object goes through AsObject, and rows that cannot become T are
            // dropped.
            return SelectedHandles(pView).Select(h => AsObject<T>(pView.GetRow(h))).Where(o => o != null).ToList();
        }

        public static T GetSelected<T>(this GridView pView) where T : class
        {
            // Uses only the focused row and ignores any multi-row selection; the result is null
            // when nothing is focused or the row cannot become T.
            return AsObject<T>(pView.GetFocusedRow());
        }

        private static T AsObject<T>(object pRow) where T : class
        {
            // A row that already is a T, as with a bound List<T>, is returned as it is.
            if (pRow is T t) return t;
            // Otherwise the row must be a DataRow or a DataRowView over one, and T must be a
            // TableAdapter; any other case gives null.
            var row = (pRow as DataRowView)?.Row ?? pRow as DataRow;
            if (row == null || !typeof(TableAdapter).IsAssignableFrom(typeof(T))) return null;
            // A new T is filled field by field from table columns of the same name, and fields
            // with no matching column keep the values the constructor gave them. CreateInstance
            // needs a parameterless constructor on T.
            var obj = (TableAdapter)Activator.CreateInstance(typeof(T));
            foreach (var field in obj.Collumns)
            {
                if (row.Table.Columns.Contains(field.Name))
                    field.Value = row[field.Name];
            }
            return obj as T;
        }

        public static void AddMenuItem(this GridView pView, string pCaption, Action<GridView> pAction, Image pImage = null)
        {
            var grid = pView.GridControl;
            // With no grid control there is nowhere to attach a menu, so the call does nothing.
            if (grid == null) return;
            // The context menu is created once and then reused, so later calls, including
            // CreateMenuExport, add their items to the same menu.
            if (grid.ContextMenuStrip == null) grid.ContextMenuStrip = new ContextMenuStrip();
            // The click handler passes the view captured here to pAction.
            grid.ContextMenuStrip.Items.Add(pCaption, pImage, (s, e) => pAction(pView));
        }

        /// <summary>Um menu de contexto na grade que grava as colunas visíveis das suas linhas num arquivo CSV (abre no Excel).</summary>
        public static void CreateMenuExport(this GridView pView)
        {
            pView.AddMenuItem("Exportar para Excel", v =>
            {
                using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = "exportacao.csv" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK) return;
                    // Only the visible columns are written, in the view's visible order, with a
                    // header line of captions first.
                    var columns = v.VisibleColumns.ToList();
                    var sb = new StringBuilder();
                    sb.AppendLine(string.Join(";", columns.Select(c => Csv(c.Caption))));
                    for (var i = 0; i < v.RowCount; i++)
                        sb.AppendLine(string.Join(";", columns.Select(c => Csv(Convert.ToString(v.GetRowCellValue(i, c))))));
                    // Encoding.UTF8 writes a byte order mark ahead of the text; an existing file
                    // at that path is overwritten.
                    File.WriteAllText(dialog.FileName, sb.ToString(), Encoding.UTF8);
                }
            });
        }

        /// <summary>
        /// Quotes a field when it contains a semicolon, a quote or a newline, doubling any inner
        /// quotes, so a;b becomes "a;b" and x"y becomes "x""y". Null becomes an empty field.
        /// </summary>
        private static string Csv(string pText)
        {
            pText = pText ?? "";
            return pText.IndexOfAny(new[] { ';', '"', '\n' }) >= 0 ? "\"" + pText.Replace("\"", "\"\"") + "\"" : pText;
        }

        /// <summary>A coluna mostra um botão de ligação: um clique abre o objeto do SAP (pelo valor da célula) ou chama pHandler.</summary>
        public static void SetLinkedButton(this GridColumn pColumn, BoLinkedObject pLinkedObject)
        {
            pColumn.SetLinkedButton((s, e) =>
            {
                // The value is read from the view's focused row; a null cell does nothing.
                var view = pColumn.View;
                var value = view?.GetRowCellValue(view.FocusedRowHandle, pColumn);
                if (value == null) return;
                // The value goes to the application's PeformLinkedButton as a one-item list
                // together with the object kind, and the column stays read-only.
                Application.GetInstance().PeformLinkedButton(null, new LinkedButtonEventArgs { LinkedObjectType = pLinkedObject, Values = new List<object> { value } });
            }, false);
        }

        public static void SetLinkedButton(this GridColumn pColumn, ButtonPressedEventHandler pHandler, bool pEditable = false)
        {
            // A new button editor replaces any editor on the column; pHandler runs on its
            // ButtonClick, and AllowEdit defaults to false.
            var edit = new RepositoryItemButtonEdit();
            edit.ButtonClick += pHandler;
            pColumn.OptionsColumn.AllowEdit = pEditable;
            pColumn.ColumnEdit = edit;
            // The editor is registered with the grid's repository items only when the column
            // already belongs to a view attached to a grid.
            pColumn.View?.GridControl?.RepositoryItems.Add(edit);
        }
    }
}
