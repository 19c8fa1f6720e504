// Stand-in for the SAP Business One UI API (SAPbouiCOM): the window of a SAP form in the client. It shows the
// form's items (following their changes, unless the form is frozen) and turns the user's actions into the
// form's events: click and item pressed, combo select, validate, key down, resize, activate and close; the
// button "1" also raises the data event of its mode (add or update) and "2" closes the form.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WinForms = System.Windows.Forms;

namespace SAPbouiCOM
{
    internal class FormWindow : WinForms.Form
    {
        private readonly Form _form;
        private readonly Dictionary<Item, WinForms.Control> _controls = new Dictionary<Item, WinForms.Control>();
        private readonly WinForms.Timer _timer = new WinForms.Timer { Interval = 250 };

        public FormWindow(Form form)
        {
            _form = form;
            Text = form.Title;
            Size = new Size(760, 540);
            StartPosition = WinForms.FormStartPosition.CenterScreen;
            _timer.Tick += (s, e) => Sync();
            _timer.Start();
            Activated += (s, e) =>
            {
                _form.Application.Forms.ActiveForm = _form;
                _form.Application.RaiseItem(_form, BoEventTypes.et_FORM_ACTIVATE, string.Empty, false);
            };
            ResizeEnd += (s, e) => _form.Application.RaiseItem(_form, BoEventTypes.et_FORM_RESIZE, string.Empty, false);
            FormClosing += (s, e) => e.Cancel = !_form.Application.RaiseItem(_form, BoEventTypes.et_FORM_CLOSE, string.Empty, true);
            FormClosed += (s, e) =>
            {
                _timer.Stop();
                _form.Application.Forms.Remove(_form);
                _form.Application.RaiseItem(_form, BoEventTypes.et_FORM_CLOSE, string.Empty, false);
            };
            Shown += (s, e) => Sync();
        }

        // True while the user types in an edit text (an edit then puts an OK form in update mode).
        public bool Typing { get; private set; }

        public bool IsActive(Item item)
        {
            return _controls.TryGetValue(item, out var control) && control.Focused;
        }

        public void Focus(Item item)
        {
            if (_controls.TryGetValue(item, out var control))
            {
                RunOnWindow(() => control.Focus());
            }
        }

        // A click on an item: click (before, after) and, for buttons and folders, item pressed (before, after).
        public void ClickItem(Item item)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => ClickItem(item)));
                return;
            }

            if (!_form.Application.RaiseItem(_form, BoEventTypes.et_CLICK, item.UniqueID, true))
            {
                return;
            }

            var pane = _form.PaneLevel;
            _form.Application.RaiseItem(_form, BoEventTypes.et_CLICK, item.UniqueID, false);
            // o botão com lista (ButtonCombo) é pressionado quando se escolhe um valor dela
            if (item.Type == BoFormItemTypes.it_BUTTON || item.Type == BoFormItemTypes.it_BUTTON_COMBO || item.Type == BoFormItemTypes.it_FOLDER)
            {
                if (!_form.Application.RaiseItem(_form, BoEventTypes.et_ITEM_PRESSED, item.UniqueID, true))
                {
                    return;
                }

                if (item.Specific is Folder folder && folder.Pane != 0 && _form.PaneLevel == pane)
                {
                    _form.PaneLevel = folder.Pane;
                }

                var mode = _form.Mode;
                if (item.UniqueID == "1" && (mode == BoFormMode.fm_ADD_MODE || mode == BoFormMode.fm_UPDATE_MODE))
                {
                    var data = mode == BoFormMode.fm_ADD_MODE ? BoEventTypes.et_FORM_DATA_ADD : BoEventTypes.et_FORM_DATA_UPDATE;
                    if (!_form.Application.RaiseData(_form, data, true))
                    {
                        return;
                    }

                    _form.Application.RaiseData(_form, data);
                    // After a successful add, the stub leaves the form in OK mode. The SAP
                    // client's document forms instead clear and stay in add mode for the next
                    // document.
                    _form.Mode = BoFormMode.fm_OK_MODE;
                }

                _form.Application.RaiseItem(_form, BoEventTypes.et_ITEM_PRESSED, item.UniqueID, false);
                if (item.UniqueID == "2" || (item.UniqueID == "1" && mode == BoFormMode.fm_OK_MODE))
                {
                    Close();
                }
            }

            Sync();
        }

        public void Sync()
        {
            if (IsDisposed || _form.Frozen)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(Sync));
                return;
            }

            foreach (var item in _form.Items.All())
            {
                if (!_controls.TryGetValue(item, out var control))
                {
                    control = Create(item);
                    _controls[item] = control;
                    Controls.Add(control);
                }

                Update(item, control);
            }
        }

        private void RunOnWindow(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private WinForms.Control Create(Item item)
        {
            switch (item.Specific)
            {
                case Button _:
                    var button = new WinForms.Button { Padding = WinForms.Padding.Empty };
                    button.Click += (s, e) => ClickItem(item);
                    return button;
                case ButtonCombo buttonCombo:
                    var comboButton = new WinForms.Button { Padding = WinForms.Padding.Empty };
                    comboButton.Click += (s, e) =>
                    {
                        var menu = new WinForms.ContextMenuStrip();
                        foreach (var value in buttonCombo.ValidValues.All())
                        {
                            menu.Items.Add(value.Description, null, (o, a) => SelectButtonCombo(item, buttonCombo, value));
                        }

                        menu.Show(comboButton, new Point(0, comboButton.Height));
                    };
                    return comboButton;
                case EditText editText:
                    var textBox = new WinForms.TextBox { Multiline = item.Type == BoFormItemTypes.it_EXTEDIT };
                    var before = string.Empty;
                    textBox.Enter += (s, e) => before = textBox.Text;
                    textBox.TextChanged += (s, e) =>
                    {
                        if (!textBox.Focused || editText.Value == textBox.Text)
                        {
                            return;
                        }

                        Typing = true;
                        editText.Value = textBox.Text;
                        Typing = false;
                    };
                    textBox.KeyDown += (s, e) => _form.Application.RaiseItem(_form, BoEventTypes.et_KEY_DOWN, item.UniqueID, true, -1, e.KeyValue);
                    textBox.Leave += (s, e) =>
                    {
                        // Validate is raised here only when the text differs from the text on
                        // entry. The SAP client raises it whenever focus leaves an edit text and
                        // reports any change through ItemChanged, so a handler that also acts on
                        // unchanged fields is not reached here.
                        if (textBox.Text != before && _form.Application.RaiseItem(_form, BoEventTypes.et_VALIDATE, item.UniqueID, true))
                        {
                            _form.Application.RaiseItem(_form, BoEventTypes.et_VALIDATE, item.UniqueID, false);
                        }
                    };
                    textBox.Click += (s, e) => ClickItem(item);
                    return textBox;
                case ComboBox comboBox:
                    var combo = new WinForms.ComboBox { DropDownStyle = WinForms.ComboBoxStyle.DropDownList };
                    combo.SelectionChangeCommitted += (s, e) =>
                    {
                        if (!_form.Application.RaiseItem(_form, BoEventTypes.et_COMBO_SELECT, item.UniqueID, true))
                        {
                            return;
                        }

                        comboBox.Select(combo.SelectedIndex, BoSearchKey.psk_Index);
                        _form.Application.RaiseItem(_form, BoEventTypes.et_COMBO_SELECT, item.UniqueID, false);
                        Sync();
                    };
                    return combo;
                case Folder _:
                    var tab = new WinForms.RadioButton { Appearance = WinForms.Appearance.Button, TextAlign = ContentAlignment.MiddleCenter };
                    tab.Click += (s, e) => ClickItem(item);
                    return tab;
                case Matrix matrix:
                    // The grid is read-only, so matrix lines change only through code. In the SAP
                    // client the user can type into the editable columns of a document's matrix.
                    var grid = new WinForms.DataGridView { ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = WinForms.DataGridViewSelectionMode.FullRowSelect };
                    grid.SelectionChanged += (s, e) => matrix.SelectedRows = grid.SelectedRows.Cast<WinForms.DataGridViewRow>().Select(r => r.Index + 1).ToList();
                    return grid;
                default:
                    return new WinForms.Label();
            }
        }

        private void SelectButtonCombo(Item item, ButtonCombo buttonCombo, ValidValue value)
        {
            if (!_form.Application.RaiseItem(_form, BoEventTypes.et_COMBO_SELECT, item.UniqueID, true))
            {
                return;
            }

            buttonCombo.Selected = value;
            buttonCombo.Caption = value.Description;
            _form.Application.RaiseItem(_form, BoEventTypes.et_COMBO_SELECT, item.UniqueID, false);
            ClickItem(item);
        }

        private void Update(Item item, WinForms.Control control)
        {
            var inPane = (item.FromPane == 0 && item.ToPane == 0) || (item.FromPane <= _form.PaneLevel && _form.PaneLevel <= item.ToPane);
            control.Visible = item.Visible && inPane;
            control.Enabled = item.Enabled && (!item.EditableModes.HasValue || (item.EditableModes.Value & ModeFlag(_form.Mode)) != 0);
            // a folder grouped with another shows as the next tab of that group
            var left = item.Specific is Folder grouped && grouped.Group != null && _form.Items.Find(grouped.Group) is Item first ? Math.Max(item.Left, first.Left + first.Width) : item.Left;
            control.SetBounds(left, item.Top, item.Width, item.Type == BoFormItemTypes.it_STATIC ? item.Height : Math.Max(item.Height, 23));
            if (item.ForeColor != -1)
            {
                control.ForeColor = Color.FromArgb(item.ForeColor | unchecked((int)0xFF000000));
            }

            if (item.FontSize > 0 && Math.Abs(control.Font.Size - item.FontSize) > 0.1)
            {
                control.Font = new Font(control.Font.FontFamily, item.FontSize);
            }

            switch (item.Specific)
            {
                case Button button:
                    control.Text = button.Caption;
                    break;
                case ButtonCombo buttonCombo:
                    control.Text = buttonCombo.Caption + " ▾";
                    break;
                case StaticText staticText:
                    control.Text = staticText.Caption;
                    break;
                case Folder folder:
                    control.Text = folder.Caption;
                    ((WinForms.RadioButton)control).Checked = folder.Pane != 0 ? folder.Pane == _form.PaneLevel : ((WinForms.RadioButton)control).Checked;
                    break;
                case EditText editText:
                    if (!control.Focused)
                    {
                        control.Text = editText.Value;
                    }

                    break;
                case ComboBox comboBox:
                    var combo = (WinForms.ComboBox)control;
                    var values = comboBox.ValidValues.All();
                    if (combo.Items.Count != values.Count)
                    {
                        combo.Items.Clear();
                        combo.Items.AddRange(values.Select(v => (object)v.Description).ToArray());
                    }

                    combo.SelectedIndex = comboBox.Selected == null ? -1 : values.IndexOf(comboBox.Selected);
                    break;
                case Matrix matrix:
                    var grid = (WinForms.DataGridView)control;
                    var columns = matrix.Columns.All.ToList();
                    if (grid.Columns.Count != columns.Count)
                    {
                        grid.Columns.Clear();
                        columns.ForEach(c => grid.Columns.Add(c.UniqueID, c.Title));
                    }

                    if (grid.Rows.Count != matrix.RowCount)
                    {
                        grid.Rows.Clear();
                        for (var row = 1; row <= matrix.RowCount; row++)
                        {
                            grid.Rows.Add(columns.Select(c => (object)matrix.Get(row, c.UniqueID)).ToArray());
                        }
                    }

                    break;
            }
        }

        private static int ModeFlag(BoFormMode mode)
        {
            switch (mode)
            {
                case BoFormMode.fm_OK_MODE:
                case BoFormMode.fm_UPDATE_MODE:
                    return (int)BoAutoFormMode.afm_Ok;
                case BoFormMode.fm_ADD_MODE:
                    return (int)BoAutoFormMode.afm_Add;
                case BoFormMode.fm_FIND_MODE:
                    return (int)BoAutoFormMode.afm_Find;
                default:
                    return (int)BoAutoFormMode.afm_View;
            }
        }
    }
}
