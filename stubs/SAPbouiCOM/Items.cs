// Stand-in for the SAP Business One UI API (SAPbouiCOM): the items of a form and their specific objects. The
// items are a model: the form's window shows them and follows their changes (made from any thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    public class Items : IEnumerable
    {
        private readonly Form _form;
        private readonly List<Item> _items = new List<Item>();

        internal Items(Form form)
        {
            _form = form;
        }

        public int Count => _items.Count;

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            if (Find(UniqueID) != null)
            {
                throw new InvalidOperationException("Item - Already exists [" + UniqueID + "]");
            }

            var item = new Item(_form, UniqueID, Type);
            lock (_items)
            {
                _items.Add(item);
            }

            return item;
        }

        public Item Item(object Index)
        {
            var item = Index is int position ? _items.ElementAtOrDefault(position) : Find(Convert.ToString(Index, CultureInfo.InvariantCulture));
            return item ?? throw new InvalidOperationException("Item - Not found [" + Index + "]");
        }

        public IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }

        internal List<Item> All()
        {
            lock (_items)
            {
                return _items.ToList();
            }
        }

        internal Item Find(string uid)
        {
            return All().FirstOrDefault(i => i.UniqueID == uid);
        }
    }

    public class Item
    {
        internal Item(Form form, string uid, BoFormItemTypes type)
        {
            Form = form;
            UniqueID = uid;
            Type = type;
            Height = type == BoFormItemTypes.it_MATRIX ? 200 : 15;
            Width = type == BoFormItemTypes.it_MATRIX ? 500 : 80;
            // Item types not listed here, such as a check box, a linked button or a grid, get a
            // null Specific in this stub, while SAP gives each of them its own specific object.
            switch (type)
            {
                case BoFormItemTypes.it_BUTTON:
                    Specific = new Button(this);
                    break;
                case BoFormItemTypes.it_STATIC:
                    Specific = new StaticText(this);
                    break;
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT:
                    Specific = new EditText(this);
                    break;
                case BoFormItemTypes.it_COMBO_BOX:
                    Specific = new ComboBox(this);
                    break;
                case BoFormItemTypes.it_BUTTON_COMBO:
                    Specific = new ButtonCombo(this);
                    break;
                case BoFormItemTypes.it_FOLDER:
                    Specific = new Folder(this);
                    break;
                case BoFormItemTypes.it_MATRIX:
                    Specific = new Matrix(this);
                    break;
            }
        }

        internal Form Form { get; }

        // Modes (BoAutoFormMode) in which the item is editable, when the add-on set them.
        internal int? EditableModes { get; private set; }

        public string UniqueID { get; }

        public BoFormItemTypes Type { get; }

        public object Specific { get; }

        public int Top { get; set; }

        public int Left { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public int FromPane { get; set; }

        public int ToPane { get; set; }

        public string LinkTo { get; set; } = string.Empty;

        public bool AffectsFormMode { get; set; } = true;

        public int FontSize { get; set; }

        public int ForeColor { get; set; } = -1;

        // Whether a combo box item shows the valid value's description instead of its value.
        public bool DisplayDesc { get; set; }

        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            // ClickType is ignored in this stub, so a double click acts as a regular one, whereas
            // SAP raises the click of the type asked for.
            Form.Window.ClickItem(this);
        }

        public void SetAutoManagedAttribute(BoAutoManagedAttr Attribute, int AffectedModes, BoModeVisualBehavior Value)
        {
            // Only the editable attribute is kept in this stub, so ama_Visible is ignored, while
            // SAP also applies the visible attribute per form mode.
            if (Attribute == BoAutoManagedAttr.ama_Editable)
            {
                EditableModes = Value == BoModeVisualBehavior.mvb_True ? AffectedModes : ~AffectedModes;
            }
        }
    }

    public class DataBind
    {
        public bool DataBound { get; private set; }

        public string TableName { get; private set; } = string.Empty;

        public string Alias { get; private set; } = string.Empty;

        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            DataBound = Bound;
            this.TableName = TableName ?? string.Empty;
            this.Alias = Alias ?? string.Empty;
        }
    }

    public class EditText
    {
        private readonly Func<string> _cellGet;
        private readonly Action<string> _cellSet;
        private string _value = string.Empty;

        internal EditText(Item item, Func<string> cellGet = null, Action<string> cellSet = null)
        {
            Item = item;
            _cellGet = cellGet;
            _cellSet = cellSet;
        }

        public Item Item { get; }

        public DataBind DataBind { get; } = new DataBind();

        // The value of the bound data source (user or table), or the item's own.
        public string Value
        {
            get
            {
                if (_cellGet != null)
                {
                    return _cellGet();
                }

                if (DataBind.DataBound && DataBind.TableName.Length == 0)
                {
                    return Item.Form.DataSources.UserDataSources.Find(DataBind.Alias)?.ValueEx ?? string.Empty;
                }

                return DataBind.DataBound ? Item.Form.DataSources.DBDataSources.Item(DataBind.TableName).GetValue(DataBind.Alias, 0) : _value;
            }
            set
            {
                if (_cellSet != null)
                {
                    _cellSet(value);
                }
                else if (DataBind.DataBound && DataBind.TableName.Length == 0)
                {
                    Item.Form.DataSources.UserDataSources.Item(DataBind.Alias).ValueEx = value;
                }
                else if (DataBind.DataBound)
                {
                    Item.Form.DataSources.DBDataSources.Item(DataBind.TableName).SetValue(DataBind.Alias, 0, value);
                }
                else
                {
                    _value = value ?? string.Empty;
                }

                if (Item.AffectsFormMode && Item.Form.Mode == BoFormMode.fm_OK_MODE && Item.Form.Window.Typing)
                {
                    Item.Form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public string String
        {
            get => Value;
            set => Value = value;
        }

        public bool Active
        {
            get => Item.Form.Window.IsActive(Item);
            set
            {
                if (value)
                {
                    Item.Form.Window.Focus(Item);
                }
            }
        }
    }

    public class StaticText
    {
        internal StaticText(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public string Caption { get; set; } = string.Empty;
    }

    public class Button
    {
        internal Button(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public string Caption { get; set; } = string.Empty;

        public BoButtonTypes Type { get; set; }
    }

    public class ValidValue
    {
        internal ValidValue(string value, string description)
        {
            Value = value;
            Description = description;
        }

        public string Value { get; }

        public string Description { get; }
    }

    public class ValidValues : IEnumerable
    {
        private readonly List<ValidValue> _values = new List<ValidValue>();

        public int Count => _values.Count;

        public ValidValue Add(string Value, string Description)
        {
            var validValue = new ValidValue(Value, Description);
            lock (_values)
            {
                _values.Add(validValue);
            }

            return validValue;
        }

        public ValidValue Item(object Index)
        {
            var value = Index is int position ? All().ElementAtOrDefault(position) : All().FirstOrDefault(v => v.Value == Convert.ToString(Index, CultureInfo.InvariantCulture));
            return value ?? throw new InvalidOperationException("Valid value - Not found [" + Index + "]");
        }

        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_ByValue)
        {
            var value = ComboBox.Find(this, Index, SearchKey);
            lock (_values)
            {
                _values.Remove(value);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }

        internal List<ValidValue> All()
        {
            lock (_values)
            {
                return _values.ToList();
            }
        }

        internal bool Has(string value)
        {
            return All().Any(v => v.Value == value);
        }
    }

    public class ComboBox
    {
        private ValidValue _selected;

        internal ComboBox(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public DataBind DataBind { get; } = new DataBind();

        public ValidValues ValidValues { get; } = new ValidValues();

        // ligado a uma fonte de dados de usuário, o valor escolhido é o dela
        public ValidValue Selected => DataBind.DataBound && DataBind.TableName.Length == 0
            ? ValidValues.All().FirstOrDefault(v => v.Value == Item.Form.DataSources.UserDataSources.Find(DataBind.Alias)?.ValueEx)
            : _selected;

        public string Value => Selected?.Value ?? string.Empty;

        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_ByValue)
        {
            _selected = Find(ValidValues, Index, SearchKey);
            // When the combo box is bound to a table's data source, this stub keeps the choice
            // only in the combo box and writes nothing to the table, unlike SAP, where the bound
            // field takes the selected value.
            if (DataBind.DataBound && DataBind.TableName.Length == 0)
            {
                Item.Form.DataSources.UserDataSources.Item(DataBind.Alias).ValueEx = _selected.Value;
            }
        }

        internal static ValidValue Find(ValidValues values, object index, BoSearchKey searchKey)
        {
            var text = Convert.ToString(index, CultureInfo.InvariantCulture);
            var all = values.All();
            var found = searchKey == BoSearchKey.psk_Index
                ? all.ElementAtOrDefault(Convert.ToInt32(index, CultureInfo.InvariantCulture))
                : searchKey == BoSearchKey.psk_ByDescription ? all.FirstOrDefault(v => v.Description == text) : all.FirstOrDefault(v => v.Value == text);
            return found ?? throw new InvalidOperationException("Valid value - Not found [" + index + "]");
        }
    }

    public class ButtonCombo
    {
        internal ButtonCombo(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public string Caption { get; set; } = string.Empty;

        public BoExpandType ExpandType { get; set; }

        public ValidValues ValidValues { get; } = new ValidValues();

        public ValidValue Selected { get; internal set; }
    }

    public class Folder
    {
        internal Folder(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        public string Caption { get; set; } = string.Empty;

        // The folder's group (folders of a group show as one row of tabs).
        internal string Group { get; private set; }

        // Pane shown by a standard folder when clicked (0: the add-on sets the pane).
        internal int Pane { get; set; }

        public void GroupWith(string UID)
        {
            Group = UID;
        }

        public void Select()
        {
            Item.Click();
        }
    }

    public class Matrix
    {
        private readonly List<Dictionary<string, string>> _rows = new List<Dictionary<string, string>>();

        internal Matrix(Item item)
        {
            Item = item;
            Columns = new Columns(this);
        }

        public Item Item { get; }

        public Columns Columns { get; }

        public int RowCount => _rows.Count;

        // Rows chosen in the window (numbered from 1).
        internal List<int> SelectedRows { get; set; } = new List<int>();

        // The first selected row after StartingRow, or -1.
        public int GetNextSelectedRow(int StartingRow = 0)
        {
            var rows = SelectedRows.Where(r => r > StartingRow).OrderBy(r => r).ToList();
            return rows.Count == 0 ? -1 : rows[0];
        }

        public void SetCellWithoutValidation(int RowNumber, string ColumnUID, string Value)
        {
            Set(RowNumber, ColumnUID, Value);
        }

        public object GetCellSpecific(object ColumnUid, int RowNumber)
        {
            return Columns.Item(ColumnUid).Cells.Item(RowNumber).Specific;
        }

        internal string Get(int row, string column)
        {
            return _rows[row - 1].TryGetValue(column, out var value) ? value : string.Empty;
        }

        internal void Set(int row, string column, string value)
        {
            _rows[row - 1][column] = value ?? string.Empty;
        }

        // Rows of the lines table: each column shows the table's column it stands for.
        internal void Fill(DataTable lines)
        {
            _rows.Clear();
            foreach (DataRow line in lines.Rows)
            {
                _rows.Add(Columns.All.ToDictionary(c => c.UniqueID, c => lines.Columns.Contains(c.Field) ? Convert.ToString(line[c.Field], CultureInfo.InvariantCulture) : string.Empty));
            }
        }
    }

    public class Columns
    {
        private readonly Matrix _matrix;
        private readonly List<Column> _columns = new List<Column>();

        internal Columns(Matrix matrix)
        {
            _matrix = matrix;
        }

        internal IEnumerable<Column> All => _columns;

        public int Count => _columns.Count;

        public Column Item(object Index)
        {
            var column = Index is int position ? _columns.ElementAtOrDefault(position) : _columns.FirstOrDefault(c => c.UniqueID == Convert.ToString(Index, CultureInfo.InvariantCulture));
            return column ?? throw new InvalidOperationException("Column - Not found [" + Index + "]");
        }

        internal void Add(string uid, string title, string field)
        {
            _columns.Add(new Column(_matrix, uid, title, field));
        }
    }

    public class Column
    {
        internal Column(Matrix matrix, string uid, string title, string field)
        {
            UniqueID = uid;
            Title = title;
            Field = field;
            Cells = new Cells(matrix, this);
        }

        public string UniqueID { get; }

        public string Title { get; set; }

        internal string Field { get; }

        public Cells Cells { get; }
    }

    public class Cells
    {
        private readonly Matrix _matrix;
        private readonly Column _column;

        internal Cells(Matrix matrix, Column column)
        {
            _matrix = matrix;
            _column = column;
        }

        public int Count => _matrix.RowCount;

        public Cell Item(object Index)
        {
            var row = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (row < 1 || row > _matrix.RowCount)
            {
                throw new InvalidOperationException("Row - Not found [" + row + "]");
            }

            return new Cell(_matrix, _column, row);
        }
    }

    // A cell's specific is an edit text over the cell's value.
    public class Cell
    {
        internal Cell(Matrix matrix, Column column, int row)
        {
            // The specific is an edit text whatever the column's type in this stub, while SAP
            // gives the cells of a check box or combo box column a specific of that type.
            Specific = new EditText(matrix.Item, () => matrix.Get(row, column.UniqueID), value => matrix.Set(row, column.UniqueID, value));
        }

        public object Specific { get; }
    }
}
