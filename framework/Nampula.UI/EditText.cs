/*
 * Text editors and a checkbox that each carry a DataSourceInformation slot. EditText also converts
 * what the user types into a value of its DataType and formats that value back for display.
 * ParseText turns text into a DateTime, long or decimal using the current culture. FormatValue
 * renders dates and rate/sum values itself and leaves every other case to the DevExpress base
 * editor.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Nampula.UI
{
    /// <summary>Um campo de texto; seu EditValue segue o seu DataType (datas, números inteiros, decimais ou texto).</summary>
    public class EditText : DevExpress.XtraEditors.TextEdit
    {
        public EditText()
        {
            Size = new Size(100, 20);
        }

        /// <summary>
        /// With the default short text type, ParseText returns the text as typed and no conversion
        /// happens.
        /// </summary>
        public BoDataType DataType { get; set; } = BoDataType.dt_SHORT_TEXT;

        public object DataSourceInformation { get; set; }

        /// <summary>
        /// Only FormatValue reads this, and only for dt_RATE and dt_SUM values.
        /// </summary>
        public int DecimalPlaces { get; set; } = 2;

        protected override object ParseText(string text)
        {
            // Blank input stays as the text only for the two text types. Date and number types get
            // null instead, so clearing a numeric field clears its value rather than storing "" or
            // spaces.
            if (string.IsNullOrWhiteSpace(text))
                return DataType == BoDataType.dt_SHORT_TEXT || DataType == BoDataType.dt_LONG_TEXT ? (object)text : null;
            switch (DataType)
            {
                case BoDataType.dt_DATE:
                    DateTime d;
                    // A failed parse returns the raw text instead of throwing. With input "abc" in
                    // a date field, EditValue becomes the string "abc", so readers of EditValue
                    // must not assume it matches DataType.
                    return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? (object)d : text;
                case BoDataType.dt_SHORT_NUMBER:
                case BoDataType.dt_LONG_NUMBER:
                    long l;
                    return long.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out l) ? (object)l : text;
                case BoDataType.dt_RATE:
                case BoDataType.dt_SUM:
                    decimal m;
                    return decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out m) ? (object)m : text;
                default:
                    return text;
            }
        }

        protected override string FormatValue(object value)
        {
            // DateTime.MinValue is treated as "no date" and shown as empty. Without a
            // DisplayFormat string, the culture's short date pattern "d" is used.
            if (value is DateTime d && DataType == BoDataType.dt_DATE)
                return d == DateTime.MinValue ? "" : d.ToString(string.IsNullOrEmpty(Properties.DisplayFormat.FormatString) ? "d" : Properties.DisplayFormat.FormatString);
            // Strings are excluded, so text that failed to parse is still shown as typed. Numbers
            // are shown with DecimalPlaces digits: 1234.5 with 2 places becomes "1,234.50" under
            // en-US.
            if ((DataType == BoDataType.dt_RATE || DataType == BoDataType.dt_SUM) && value is IConvertible && !(value is string))
                return Convert.ToDecimal(value).ToString("N" + DecimalPlaces, CultureInfo.CurrentCulture);
            return base.FormatValue(value);
        }
    }

    /// <summary>Um campo de texto com botões (em geral o botão da lista de escolha).</summary>
    public class EditTextButton : DevExpress.XtraEditors.ButtonEdit
    {
        public EditTextButton()
        {
            Size = new Size(100, 20);
        }

        public object DataSourceInformation { get; set; }
    }

    public class EditMemo : DevExpress.XtraEditors.MemoEdit
    {
        public object DataSourceInformation { get; set; }

        public bool UseOptimizedRendering { get; set; }
    }

    public class EditDateTime : DevExpress.XtraEditors.DateEdit
    {
        public object DataSourceInformation { get; set; }
    }

    public class CheckBox : System.Windows.Forms.CheckBox
    {
        public CheckBox()
        {
            Font = new Font("Tahoma", 8.25F);
        }

        public object DataSourceInformation { get; set; }
    }
}
