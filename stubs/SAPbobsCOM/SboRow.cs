// Stand-in for the SAP Business One DI API (SAPbobsCOM): one row of a business object, kept by SAP column name.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SAPbobsCOM
{
    internal class SboRow
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _names = new List<string>();

        public IEnumerable<string> Names => _names;

        public int Count => _names.Count;

        public object this[string name]
        {
            // A name that was never set reads as null here, and S, I, D and T turn that into an
            // empty string, 0, 0 or DateTime.MinValue, whereas the DI API throws when it is asked
            // for a field name it does not know.
            get
            {
                object value;
                return _values.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                if (!_values.ContainsKey(name))
                {
                    _names.Add(name);
                }

                _values[name] = value;
            }
        }

        public bool Has(string name)
        {
            return _values.ContainsKey(name);
        }

        public void Remove(string name)
        {
            _values.Remove(name);
            _names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        public string S(string name)
        {
            var value = this[name];
            return value == null ? string.Empty : value is DateTime d ? d.ToString("yyyyMMdd") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int I(string name)
        {
            var value = this[name];
            return value == null || (value is string s && s.Length == 0) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public double D(string name)
        {
            var value = this[name];
            return value == null || (value is string s && s.Length == 0) ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public DateTime T(string name)
        {
            var value = this[name];
            if (value == null || value is DateTime)
            {
                return value == null ? DateTime.MinValue : (DateTime)value;
            }

            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            DateTime date;
            return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? date
                : Convert.ToDateTime(text, CultureInfo.InvariantCulture);
        }

        public BoYesNoEnum YN(string name)
        {
            return S(name) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        }

        public static string YN(BoYesNoEnum value)
        {
            return value == BoYesNoEnum.tYES ? "Y" : "N";
        }

        public SboRow Copy()
        {
            var copy = new SboRow();
            foreach (var name in _names)
            {
                copy[name] = _values[name];
            }

            return copy;
        }
    }

    // The lines of a child table: one current line, Add appends a new one and makes it current (as the DI API).
    public abstract class SboLines
    {
        internal readonly List<SboRow> Rows = new List<SboRow> { new SboRow() };
        internal int Current;

        internal SboLines(string table)
        {
            Table = table;
        }

        internal string Table { get; }

        internal SboRow Row => Rows[Current];

        public int Count => Rows.Count;

        public void Add()
        {
            Rows.Add(new SboRow());
            Current = Rows.Count - 1;
        }

        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= Rows.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(LineNum));
            }

            Current = LineNum;
        }

        internal void Load(List<SboRow> rows)
        {
            Rows.Clear();
            Rows.AddRange(rows);
            if (Rows.Count == 0)
            {
                Rows.Add(new SboRow());
            }

            Current = 0;
        }
    }
}
