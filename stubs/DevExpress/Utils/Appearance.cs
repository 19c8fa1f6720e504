// Small stand-in for DevExpress (DevExpress.Utils): appearance, alignment and format types over System.Drawing.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Center }

    public enum WordWrap { Default, Wrap }

    public enum FormatType { None, Numeric, DateTime }

    public enum DefaultBoolean { True, False, Default }

    public enum ToolTipAnchor { Default }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class AppearanceObject
    {
        public event EventHandler Changed;

        private Color _backColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Font _font;

        public Color BackColor { get { return _backColor; } set { _backColor = value; Options.UseBackColor = true; OnChanged(); } }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; Options.UseForeColor = true; OnChanged(); } }
        /// <summary>
        /// Unlike BackColor and ForeColor, setting BorderColor or Image here neither turns on its
        /// Use option nor raises Changed; DevExpress sets the option.
        /// </summary>
        public Color BorderColor { get; set; }
        // sem fonte própria, a fonte padrão (nunca nula, como no DevExpress); a que se dá passa a ser usada
        public Font Font { get { return _font ?? SystemFonts.DefaultFont; } set { _font = value; Options.UseFont = true; OnChanged(); } }
        public System.Drawing.Drawing2D.LinearGradientMode GradientMode { get; set; }
        public Image Image { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return "";
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f)
            {
                var fmt = FormatString.Contains("{") ? null : FormatString;
                return fmt == null ? string.Format(FormatString, value) : f.ToString(fmt, null);
            }
            return Convert.ToString(value);
        }
    }
}
