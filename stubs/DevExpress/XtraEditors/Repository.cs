// Small stand-in for DevExpress (DevExpress.XtraEditors.Repository): the settings objects behind editors and grid cells.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocused { get; set; } = true;
        public System.Windows.Forms.AccessibleRole AccessibleRole { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();

        public virtual string GetDisplayText(object value)
        {
            return DisplayFormat.GetDisplayText(value);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettings MaskSettings { get; } = new MaskSettings();
        public bool UseMaskAsDisplayFormat { get; set; }
        public int MaxLength { get; set; }
        public bool UseSystemPasswordChar { get; set; }
        public string NullValuePrompt { get; set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }
        public bool AllowMouseWheel { get; set; } = true;
        public TextEditStyles TextEditStyle { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons.DefaultButton = new EditorButton();
            Buttons.Add(Buttons.DefaultButton);
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public event ButtonPressedEventHandler ButtonClick;

        public void RaiseButtonClick(ButtonPressedEventArgs e)
        {
            ButtonClick?.Invoke(this, e);
        }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public ShowDropDown ShowDropDown { get; set; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        public object DataSource { get; set; }
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }

        public override string GetDisplayText(object value)
        {
            if (DataSource is System.Collections.IEnumerable list && !string.IsNullOrEmpty(ValueMember))
            {
                foreach (var item in list)
                {
                    var props = TypeDescriptor.GetProperties(item);
                    var v = props[ValueMember]?.GetValue(item);
                    if (Equals(Convert.ToString(v), Convert.ToString(value)))
                        return Convert.ToString(props[DisplayMember]?.GetValue(item));
                }
            }
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemImageComboBox : RepositoryItemButtonEdit
    {
        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();

        public override string GetDisplayText(object value)
        {
            foreach (var item in Items)
            {
                if (Equals(Convert.ToString(item.Value), Convert.ToString(value)))
                    return item.Description;
            }
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
    }

    public class RepositoryItemColorEdit : RepositoryItemButtonEdit
    {
        public bool StoreColorAsInteger { get; set; }

        public event EventHandler ColorChanged;

        public void RaiseColorChanged(object sender)
        {
            ColorChanged?.Invoke(sender, EventArgs.Empty);
        }

        // a cor de um valor: a própria Color ou o inteiro ARGB; outro valor é Color.Empty
        internal Color ToColor(object value)
        {
            if (value is Color color)
                return color;
            return value is int argb ? Color.FromArgb(argb) : Color.Empty;
        }

        // o seletor de cores, aberto na cor do valor; escolhida uma, devolve o novo valor (inteiro ARGB ou Color), senão null
        internal object ChooseColor(object value)
        {
            // Opens the Windows Forms ColorDialog, unlike DevExpress, whose color editor drops
            // down its own palette.
            using (var dialog = new System.Windows.Forms.ColorDialog { Color = ToColor(value), FullOpen = true })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                return StoreColorAsInteger ? (object)dialog.Color.ToArgb() : dialog.Color;
            }
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public PictureSizeMode SizeMode { get; set; }
        public bool ShowMenu { get; set; } = true;
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var i in items) Add(i);
        }
    }
}
