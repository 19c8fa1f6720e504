/*
 * A picker dialog plus a helper that link a code/description pair of editors, or two grid columns,
 * to a TableQuery. GetData reads the rows either through the query's own table adapter or as SQL
 * from the dialect generator run on the connection. ChooseFromListHelper accepts the single match
 * for a typed code, or otherwise opens ChooseFromListForm. The chosen row goes through Finish,
 * which fills the fields and raises AfterTryGetRecord. BeforeTryGetRecord can cancel a lookup
 * before any data is read. The _filling flag stops the helper's own writes from counting as user
 * edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.DI;
using Nampula.DI.SqlDialects;

namespace Nampula.UI.Helpers
{
    /// <summary>
    /// One type serves both events. Cancel only matters for BeforeTryGetRecord, where Record is
    /// null. AfterTryGetRecord gets the chosen row.
    /// </summary>
    public class ChooseFromListEventArgs : CancelEventArgs
    {
        public ChooseFromListEventArgs(DataRow pRecord)
        {
            Record = pRecord;
        }

        /// <summary>A linha escolhida (null antes da escolha).</summary>
        public DataRow Record { get; }
    }

    /// <summary>Uma lista das linhas de uma consulta para escolher uma (duplo clique ou OK), com um filtro de texto.</summary>
    public class ChooseFromListForm : Form
    {
        private readonly DataGrid _grid = new DataGrid();
        private readonly GridView _view = new GridView();
        private readonly System.Windows.Forms.TextBox _find = new System.Windows.Forms.TextBox();
        /// <summary>
        /// Set in OnLoad and kept so Filter can act on its DefaultView. It stays null if reading
        /// the data fails before assignment, and Filter then does nothing.
        /// </summary>
        private DataTable _table;

        public ChooseFromListForm()
        {
            Size = new Size(640, 420);
            MinimizeBox = false;
            var top = new Panel { Dock = DockStyle.Top, Height = 30 };
            top.Controls.Add(new Label { Text = "Procurar", Location = new Point(8, 7), AutoSize = true });
            _find.Location = new Point(70, 4);
            _find.Width = 300;
            _find.TextChanged += (s, e) => Filter();
            top.Controls.Add(_find);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            var ok = new Button { Text = "Escolher", Location = new Point(8, 6) };
            var cancel = new Button { Text = "Cancelar", Location = new Point(90, 6) };
            ok.Click += (s, e) => Choose();
            cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            bottom.Controls.Add(ok);
            bottom.Controls.Add(cancel);
            _grid.Dock = DockStyle.Fill;
            _view.OptionsBehavior.Editable = false;
            _view.DoubleClick += (s, e) => Choose();
            _grid.MainView = _view;
            // The Fill grid is added before the docked panels. WinForms therefore lays out the top
            // and bottom panels first, and the grid takes only the space left between them.
            Controls.Add(_grid);
            Controls.Add(top);
            Controls.Add(bottom);
            // Enter runs Choose and Escape cancels, the same as the two buttons.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public TableQuery Query { get; set; }

        /// <summary>
        /// An empty list shows every column. Names are matched ignoring case against the result's
        /// column names.
        /// </summary>
        public List<string> VisbleColumns { get; } = new List<string>();

        public DataRow Record { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // The data is loaded here, not in the constructor, so the Query and VisbleColumns
                // set after construction are the ones used.
                _table = ChooseFromListHelper.GetData(Query);
                foreach (DataColumn c in _table.Columns)
                {
                    var visible = VisbleColumns.Count == 0 || VisbleColumns.Any(v => string.Equals(v, c.ColumnName, StringComparison.OrdinalIgnoreCase));
                    // The caption is the Description of the query field with the same name, or the
                    // column name when no such field exists.
                    var field = Query?.Fields?.FirstOrDefault(f => string.Equals(f.Name, c.ColumnName, StringComparison.OrdinalIgnoreCase));
                    _view.Columns.Add(new GridColumn { FieldName = c.ColumnName, Caption = field?.Description ?? c.ColumnName, Visible = visible });
                }
                _grid.DataSource = _table;
                _find.Focus();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void Filter()
        {
            if (_table == null) return;
            // The text is escaped for DataView LIKE: quotes are doubled, and [, * and % are
            // bracketed so they match literally. For example, "50%" becomes "50[%]".
            var text = _find.Text.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
            // Each visible column is converted to string, so numbers and dates match too. For
            // example, "ab" with columns Code and Name gives CONVERT([Code], 'System.String') LIKE
            // '%ab%' OR the same test on Name. Empty text clears the filter.
            _table.DefaultView.RowFilter = string.IsNullOrEmpty(text) ? "" : string.Join(" OR ",
                _view.Columns.Where(c => c.Visible).Select(c => "CONVERT([" + c.FieldName + "], 'System.String') LIKE '%" + text + "%'"));
        }

        private void Choose()
        {
            // With no focused row (an empty or fully filtered list), nothing happens and the
            // dialog stays open.
            var row = _view.GetFocusedDataRow();
            if (row == null) return;
            Record = row;
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// Liga um campo de código e o seu campo de descrição (com um botão "...") a uma consulta: o botão (ou um código digitado
    /// ao sair do campo) lista as linhas da consulta; a linha escolhida preenche o código e a descrição.
    /// </summary>
    public class ChooseFromListHelper
    {
        private readonly EditText _code;
        private readonly EditTextButton _description;
        private readonly GridColumn _codeColumn;
        private readonly GridColumn _descriptionColumn;
        private readonly string _keyField;
        private readonly string _descriptionField;
        private readonly string _title;
        /// <summary>
        /// True while Fill writes the editors, so those writes are not taken as typing.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Set by user edits of the code and consumed by CodeLeave, so leaving an untouched field
        /// runs no query.
        /// </summary>
        private bool _codeChanged;

        public ChooseFromListHelper(EditText pCode, EditTextButton pDescription, TableQuery pQuery, string pKeyField, string pDescriptionField, string pTitle)
        {
            _code = pCode;
            _description = pDescription;
            Query = pQuery;
            _keyField = pKeyField;
            _descriptionField = pDescriptionField;
            _title = pTitle;
            // The description button opens the full list and does not look at the typed code.
            _description.ButtonClick += (s, e) => Open();
            if (_code != null)
            {
                _code.EditValueChanged += (s, e) => { if (!_filling) _codeChanged = true; };
                _code.Leave += (s, e) => CodeLeave();
            }
        }

        /// <summary>Numa grade: a coluna do código ganha um botão (duplo clique) que preenche o código e a descrição da linha focada.</summary>
        public ChooseFromListHelper(GridColumn pCode, GridColumn pDescription, TableQuery pQuery, string pKeyField, string pDescriptionField, string pTitle)
        {
            // Here _code and _description stay null. Fill therefore takes its grid branch, and no
            // leave-time lookup is wired.
            _codeColumn = pCode;
            _descriptionColumn = pDescription;
            Query = pQuery;
            _keyField = pKeyField;
            _descriptionField = pDescriptionField;
            _title = pTitle;
            var edit = new RepositoryItemButtonEdit();
            edit.ButtonClick += (s, e) => Open();
            // The button editor replaces the column's editor. Its button opens the list for the
            // focused row.
            _codeColumn.ColumnEdit = edit;
        }

        public TableQuery Query { get; set; }

        public List<string> VisbleColumns { get; } = new List<string>();

        public event EventHandler<ChooseFromListEventArgs> BeforeTryGetRecord;
        public event EventHandler<ChooseFromListEventArgs> AfterTryGetRecord;

        internal static DataTable GetData(TableQuery pQuery)
        {
            // A query with a Table is read through that adapter's GetData. Otherwise the dialect
            // generator builds the statement and its two parts go to SqlServerQuery. A null query
            // throws.
            if (pQuery.Table != null) return pQuery.Table.GetData(pQuery);
            var statment = SqlDialectFactory.Generator.GetSelectStatment(pQuery);
            return Connection.Instance.SqlServerQuery(statment.Item1, statment.Item2);
        }

        private void CodeLeave()
        {
            // The flag is cleared before the lookup, so a later leave without new edits does not
            // query again.
            if (!_codeChanged) return;
            _codeChanged = false;
            var text = Convert.ToString(_code.EditValue);
            // An emptied code clears both fields directly, with no query and neither event raised.
            if (string.IsNullOrEmpty(text))
            {
                Fill(null);
                return;
            }
            var before = new ChooseFromListEventArgs(null);
            BeforeTryGetRecord?.Invoke(this, before);
            if (before.Cancel) return;
            var table = GetData(Query);
            // Matching compares the key as text with exact, case-sensitive equality, and a missing
            // key column matches nothing. No match, or several distinct rows, leads to the full
            // list. For example, an unknown code "X9" opens the list instead of being rejected.
            var rows = table.Rows.Cast<DataRow>().Where(r => table.Columns.Contains(_keyField) && Convert.ToString(r[_keyField]) == text).ToList();
            // o mesmo registro listado duas vezes (uma consulta feita de várias que se sobrepõem) é um só
            if (rows.Select(r => string.Join("\u0001", r.ItemArray)).Distinct().Count() == 1)
                Finish(rows[0]);
            else
                ShowList();
        }

        private void Open()
        {
            var before = new ChooseFromListEventArgs(null);
            BeforeTryGetRecord?.Invoke(this, before);
            if (before.Cancel) return;
            ShowList();
        }

        private void ShowList()
        {
            // The form is disposed after use. Cancelling, or closing without a row, leaves the
            // fields and events untouched.
            using (var form = new ChooseFromListForm { Query = Query, Text = _title })
            {
                form.VisbleColumns.AddRange(VisbleColumns);
                if (form.ShowDialog() != DialogResult.OK || form.Record == null) return;
                Finish(form.Record);
            }
        }

        private void Finish(DataRow pRecord)
        {
            Fill(pRecord);
            AfterTryGetRecord?.Invoke(this, new ChooseFromListEventArgs(pRecord));
        }

        /// <summary>
        /// In the grid, only the focused row is written, and a null record or invalid handle
        /// changes nothing. For editors, a null record or a missing column sets the value to null.
        /// </summary>
        private void Fill(DataRow pRecord)
        {
            if (_codeColumn != null)
            {
                var view = _codeColumn.View;
                var handle = view.FocusedRowHandle;
                if (pRecord == null || !view.IsValidRowHandle(handle)) return;
                if (pRecord.Table.Columns.Contains(_keyField)) view.SetRowCellValue(handle, _codeColumn.FieldName, pRecord[_keyField]);
                if (_descriptionColumn != null && pRecord.Table.Columns.Contains(_descriptionField))
                    view.SetRowCellValue(handle, _descriptionColumn.FieldName, pRecord[_descriptionField]);
                return;
            }
            // Without this flag, the EditValueChanged raised by the write below would set
            // _codeChanged and trigger another lookup on the next leave.
            _filling = true;
            try
            {
                if (_code != null) _code.EditValue = pRecord == null || !pRecord.Table.Columns.Contains(_keyField) ? null : pRecord[_keyField];
                _description.EditValue = pRecord == null || !pRecord.Table.Columns.Contains(_descriptionField) ? null : pRecord[_descriptionField];
            }
            finally
            {
                _filling = false;
            }
        }
    }
}
