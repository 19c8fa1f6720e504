// Small stand-in for DevExpress (DevExpress.XtraEditors): editors over System.Windows.Forms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Builds editor classes on ordinary Windows Forms controls; each editor creates its own
    /// RepositoryItem subtype in the constructor, and its Properties getter casts that back.
    /// TextEdit hosts a TextBox: ParseText turns typed text into EditValue, and FormatValue turns
    /// EditValue back into text. A flag keeps the editor's own writes to the box from echoing as
    /// user edits. ButtonEdit adds a panel of hand-drawn buttons that is rebuilt whenever the
    /// button collection changes, and the date editors override parsing and formatting.
    /// </summary>
    public class BaseEdit : Control
    {
        private readonly RepositoryItem _properties;

        public BaseEdit()
        {
            _properties = CreateRepositoryItem();
            Size = new Size(100, 20);
        }

        protected virtual RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItem();
        }

        public RepositoryItem Properties { get { return _properties; } }

        public event EventHandler EditValueChanged;

        /// <summary>
        /// Setting this base property raises no EditValueChanged; only TextEdit's override does,
        /// while DevExpress editors raise it whenever the value changes.
        /// </summary>
        public virtual object EditValue { get; set; }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TextEdit : BaseEdit
    {
        protected readonly TextBox Box;
        private object _editValue;
        private bool _updating;

        public TextEdit()
        {
            Box = new TextBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            Box.TextChanged += (s, e) =>
            {
                if (_updating) return;
                _editValue = ParseText(Box.Text);
                base.Text = Box.Text;
                OnEditValueChanged();
            };
            Box.GotFocus += (s, e) => ApplyColors(true);
            Box.LostFocus += (s, e) => ApplyColors(false);
            Controls.Add(Box);
            Properties.Appearance.Changed += (s, e) => ApplyColors(false);
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }

        public override object EditValue
        {
            get { return _editValue; }
            // This setter raises EditValueChanged even when the new value equals the old one,
            // which DevExpress does not do.
            set
            {
                _editValue = value;
                _updating = true;
                try
                {
                    Box.Text = FormatValue(value);
                    base.Text = Box.Text;
                }
                finally
                {
                    _updating = false;
                }
                OnEditValueChanged();
            }
        }

        public override string Text
        {
            get { return Box.Text; }
            set { EditValue = value; }
        }

        protected virtual string FormatValue(object value)
        {
            if (value == null || value is DBNull) return "";
            var fmt = Properties.DisplayFormat;
            if (!string.IsNullOrEmpty(fmt.FormatString)) return fmt.GetDisplayText(value);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        protected virtual object ParseText(string text)
        {
            return text;
        }

        private void ApplyColors(bool focused)
        {
            var ap = focused && Properties.AppearanceFocused.Options.UseBackColor ? Properties.AppearanceFocused : Properties.Appearance;
            if (!Enabled && Properties.AppearanceDisabled.Options.UseBackColor) ap = Properties.AppearanceDisabled;
            else if (Properties.ReadOnly && !focused && Properties.AppearanceReadOnly.Options.UseBackColor) ap = Properties.AppearanceReadOnly;
            // a caixa de texto não aceita cor transparente: mostra o fundo do formulário
            if (ap.Options.UseBackColor && !ap.BackColor.IsEmpty) Box.BackColor = ap.BackColor.A < 255 ? (Parent != null && Parent.BackColor.A == 255 ? Parent.BackColor : SystemColors.Control) : ap.BackColor;
            if (Properties.Appearance.Options.UseFont && Properties.Appearance.Font != null) Box.Font = Properties.Appearance.Font;
            Box.TextAlign = Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right
                : Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // ReadOnly, MaxLength and the password setting are copied to the TextBox only here,
            // when the control is created, so later changes to Properties have no effect, unlike
            // DevExpress.
            Box.ReadOnly = Properties.ReadOnly || Properties.TextEditStyle == TextEditStyles.DisableTextEditor;
            if (Properties.MaxLength > 0) Box.MaxLength = Properties.MaxLength;
            if (Properties.UseSystemPasswordChar) Box.UseSystemPasswordChar = true;
            ApplyColors(false);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            ApplyColors(false);
        }
    }

    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel _buttons;

        public ButtonEdit()
        {
            _buttons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
            Controls.Add(_buttons);
            Box.BringToFront();
            Properties.Buttons.CollectionChanged += (s, e) => BuildButtons();
            BuildButtons();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEdit();
        }

        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        public event ButtonPressedEventHandler ButtonClick;

        public void PerformClick(EditorButton button)
        {
            var e = new ButtonPressedEventArgs(button);
            ButtonClick?.Invoke(this, e);
            Properties.RaiseButtonClick(e);
        }

        private void BuildButtons()
        {
            if (_buttons == null) return;
            _buttons.Controls.Clear();
            foreach (var b in Properties.Buttons)
            {
                if (!b.Visible) continue;
                var eb = b;
                var btn = new GlyphButton(b) { Width = b.Width > 0 ? b.Width : 17, Height = 18, Margin = Padding.Empty };
                btn.Click += (s, e) => PerformClick(eb);
                _buttons.Controls.Add(btn);
            }
        }

        /// <summary>An editor button drawn by hand (Mono draws no caption in a button this small).</summary>
        private class GlyphButton : Control
        {
            private readonly EditorButton _button;

            public GlyphButton(EditorButton button)
            {
                _button = button;
                SetStyle(ControlStyles.Selectable, false);
                Cursor = Cursors.Hand;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                var r = new Rectangle(0, 0, Width - 1, Height - 1);
                e.Graphics.FillRectangle(SystemBrushes.Control, r);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                if (_button.Image != null)
                {
                    var size = Math.Min(Width, Height) - 4;
                    e.Graphics.DrawImage(_button.Image, (Width - size) / 2, (Height - size) / 2, size, size);
                    return;
                }
                var cx = Width / 2;
                var cy = Height / 2;
                if (_button.Kind == ButtonPredefines.Combo)
                {
                    e.Graphics.FillPolygon(Brushes.Black, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) });
                }
                else if (!string.IsNullOrEmpty(_button.Caption))
                {
                    TextRenderer.DrawText(e.Graphics, _button.Caption, Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoClipping);
                }
                else
                {
                    for (var i = -1; i <= 1; i++) e.Graphics.FillRectangle(Brushes.Black, cx + i * 4 - 1, cy + 2, 2, 2);
                }
            }
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Box.Multiline = true;
            Box.ScrollBars = ScrollBars.Vertical;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemMemoEdit();
        }

        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
    }

    public class DateEdit : ButtonEdit
    {
        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemDateEdit();
        }

        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

        protected override string FormatValue(object value)
        {
            if (value is DateTime d)
            {
                var f = Properties.DisplayFormat.FormatString;
                return d.ToString(string.IsNullOrEmpty(f) ? "d" : f);
            }
            return base.FormatValue(value);
        }

        protected override object ParseText(string text)
        {
            DateTime d;
            if (DateTime.TryParse(text, out d)) return d;
            return string.IsNullOrWhiteSpace(text) ? null : (object)text;
        }
    }

    public class DateTimeOffsetEdit : DateEdit
    {
        public DateTimeOffset DateTimeOffset
        {
            get { return EditValue is DateTimeOffset d ? d : EditValue is DateTime dt ? new DateTimeOffset(dt) : DateTimeOffset.MinValue; }
            set { EditValue = value; }
        }

        protected override string FormatValue(object value)
        {
            if (value is DateTimeOffset d) return d.ToString("dd/MM/yyyy HH:mm:ss zzz");
            return base.FormatValue(value);
        }

        protected override object ParseText(string text)
        {
            DateTimeOffset d;
            if (DateTimeOffset.TryParse(text, out d)) return d;
            return string.IsNullOrWhiteSpace(text) ? null : (object)text;
        }
    }

    public class PictureEdit : BaseEdit
    {
        private readonly System.Windows.Forms.PictureBox _box;

        public PictureEdit()
        {
            // The image is always stretched; Properties.SizeMode is never read in this stub,
            // whereas DevExpress applies it.
            _box = new System.Windows.Forms.PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.StretchImage };
            Controls.Add(_box);
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemPictureEdit();
        }

        public new RepositoryItemPictureEdit Properties { get { return (RepositoryItemPictureEdit)base.Properties; } }

        public Image Image
        {
            get { return _box.Image; }
            set { _box.Image = value; }
        }

        public override object EditValue
        {
            get { return _box.Image; }
            set { _box.Image = value as Image; }
        }
    }

    public class SimpleButtonImageOptions
    {
        public Image Image { get; set; }
    }

    public class SimpleButton : System.Windows.Forms.Button
    {
        public SimpleButton()
        {
            ImageOptions = new SimpleButtonImageOptions();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public SimpleButtonImageOptions ImageOptions { get; }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (ImageOptions.Image != null)
            {
                Image = ImageOptions.Image;
                ImageAlign = ContentAlignment.MiddleLeft;
                TextImageRelation = TextImageRelation.ImageBeforeText;
            }
            if (Appearance.Options.UseFont && Appearance.Font != null) Font = Appearance.Font;
            if (Appearance.Options.UseForeColor && !Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
        }
    }

    public class XtraForm : System.Windows.Forms.Form
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public FormIconOptions IconOptions { get; } = new FormIconOptions();

        protected override void OnLoad(EventArgs e)
        {
            if (IconOptions.Icon != null) Icon = IconOptions.Icon;
            base.OnLoad(e);
        }
    }

    public class FormIconOptions
    {
        public Icon Icon { get; set; }
        public bool ShowIcon { get; set; } = true;
    }
}
