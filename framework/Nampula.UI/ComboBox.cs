/*
 * A DevExpress editor hosts a standard WinForms drop-down list and fills it from a ValidValues
 * collection of value and description pairs. Each insert, removal or clear on the collection
 * raises Changed, and that rebuilds the list items through Fill. Fill keeps the previous value
 * selected when it is still present. It also holds back the change events while it rebuilds.
 * EditValue reads and writes go through Selected and Select, so the value exchanged is the pair's
 * Value, not the text on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace Nampula.UI
{
    /// <summary>
    /// Description can be reassigned, but Fill reads it only when ValidValues changes, so an edited
    /// description shows after the next collection change.
    /// </summary>
    public class ValidValue
    {
        public ValidValue(object value, string description)
        {
            Value = value;
            Description = description;
        }

        // O valor como incluído (um membro de enum, um id...), para que quem chama possa convertê-lo de volta.
        public object Value { get; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Changed fires after each single insert, removal or clear. Adding N pairs therefore rebuilds
    /// the combo N times. Replacing an item by index goes through no override here and raises no
    /// Changed.
    /// </summary>
    public class ValidValues : Collection<ValidValue>
    {
        public event EventHandler Changed;

        public ValidValue Add(object value, string description)
        {
            var v = new ValidValue(value, description);
            Add(v);
            return v;
        }

        protected override void InsertItem(int index, ValidValue item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Uma lista suspensa de valores válidos no estilo do SAP (valor + descrição).</summary>
    public class ComboBox : DevExpress.XtraEditors.BaseEdit
    {
        /// <summary>
        /// Fill adds one item per pair in collection order, so an index in _box is also an index
        /// into ValidValues.
        /// </summary>
        private readonly System.Windows.Forms.ComboBox _box;
        /// <summary>
        /// This is true only while Fill rebuilds the items, so index changes caused by clearing and
        /// refilling raise no SelectedValueChanged or EditValueChanged.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// The last pair seen selected. Fill reads it before clearing the items, because clearing
        /// resets the index and the handler would overwrite it.
        /// </summary>
        private ValidValue _selected;

        public ComboBox()
        {
            Size = new Size(100, 20);
            _box = new System.Windows.Forms.ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            // _selected is updated before the _filling check, so it follows every index change,
            // including those made during Fill.
            _box.SelectedIndexChanged += (s, e) =>
            {
                _selected = Selected;
                if (_filling) return;
                SelectedValueChanged?.Invoke(this, EventArgs.Empty);
                OnEditValueChanged();
            };
            Controls.Add(_box);
            ValidValues.Changed += (s, e) => Fill();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEdit();
        }

        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        public ValidValues ValidValues { get; } = new ValidValues();

        /// <summary>
        /// Only Fill reads this, so a new setting shows after the next change to ValidValues.
        /// </summary>
        public eShowTextCombo ShowTextCombo { get; set; } = eShowTextCombo.Description;

        public eValueAlign ValueAlign { get; set; }

        public object DataSourceInformation { get; set; }

        /// <summary>Valor selecionado ao preencher o combo (FillValues): o que um campo vazio mostra.</summary>
        internal object ValorPadrao { get; set; }

        public event EventHandler SelectedValueChanged;

        public ValidValue Selected
        {
            // Returns null both for no selection (-1) and for an index outside ValidValues, so a
            // stale index never throws.
            get { return _box.SelectedIndex < 0 || _box.SelectedIndex >= ValidValues.Count ? null : ValidValues[_box.SelectedIndex]; }
        }

        public override object EditValue
        {
            // Gives the pair's Value, such as an enum member or id, not the text shown.
            get { return Selected?.Value; }
            set { Select(value); }
        }

        public override string Text
        {
            // Always the Description, even when ShowTextCombo is Both or Id, so it can differ from
            // the displayed item. The setter does not change the selection.
            get { return Selected?.Description ?? ""; }
            set { base.Text = value; }
        }

        /// <summary>
        /// With psk_Index and a non-string value, an in-range number selects that position.
        /// Anything else, including an out-of-range index, falls through to matching by key.
        /// Example: with values {"A", "B"}, Select(1, psk_Index) picks "B", while Select(5,
        /// psk_Index) compares "5" with each value, finds none and clears the selection.
        /// </summary>
        public void Select(object value, BoSearchKey searchKey = BoSearchKey.psk_ByValue)
        {
            if (searchKey == BoSearchKey.psk_Index && !(value is string))
            {
                // A null value converts to 0 here, so it selects the first item when the list is
                // not empty.
                var index = Convert.ToInt32(value);
                if (index >= 0 && index < ValidValues.Count)
                {
                    _box.SelectedIndex = index;
                    return;
                }
            }
            // Values are compared by their key text, so the string "3" matches the int 3 or an
            // enum member whose number is 3. When values repeat, the first match wins.
            var text = Key(value);
            for (var i = 0; i < ValidValues.Count; i++)
            {
                if (Key(ValidValues[i].Value) == text)
                {
                    _box.SelectedIndex = i;
                    return;
                }
            }
            _box.SelectedIndex = -1;
        }

        private static string Key(object value)
        {
            // Enums compare by their number and everything else by Convert.ToString. Example: an
            // enum member with value 2 and the string "2" both give "2".
            return value is Enum ? Convert.ToInt32(value).ToString() : Convert.ToString(value);
        }

        private void Fill()
        {
            var selected = _selected?.Value;
            _filling = true;
            try
            {
                _box.Items.Clear();
                // Both shows "value - description", Id shows the value alone, and any other
                // setting shows the description. For example, value 10 with "Frete" under Both
                // displays "10 - Frete".
                foreach (var v in ValidValues)
                    _box.Items.Add(ShowTextCombo == eShowTextCombo.Both ? v.Value + " - " + v.Description : ShowTextCombo == eShowTextCombo.Id ? Convert.ToString(v.Value) : v.Description);
            }
            finally
            {
                _filling = false;
            }
            // This runs after _filling is cleared, so restoring the selection raises
            // SelectedValueChanged and EditValueChanged. If the old value is gone, nothing is
            // selected.
            if (selected != null) Select(selected);
            // Resyncs the cache, including when nothing was selected before the rebuild.
            _selected = Selected;
        }
    }
}
