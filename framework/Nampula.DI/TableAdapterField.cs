/*
 * Holds one column's metadata (name, caption, DbType, size, decimals, key and identity flags) and
 * its current value, and converts that value to typed results. Setting Value calls OnFieldChanged
 * on the owning DataObject when one is attached. The typed getters read null, DBNull, and for
 * numbers and dates an empty string as a default: 0, false, an empty string or DateTime.MinValue.
 * Any other value is converted with the invariant culture.
 */
using System;
using System.Data;
using System.Globalization;
using Nampula.DI.SqlDialects;

namespace Nampula.DI
{
    /// <summary>Uma coluna de um TableAdapter (ou um parâmetro de uma StoredProcedure) e o seu valor atual.</summary>
    public class TableAdapterField
    {
        public TableAdapterField()
        {
            // DbType defaults to String, so a field built bare and filled in later is textual.
            DbType = DbType.String;
        }

        public TableAdapterField(string pName, string pDescription, DbType pDbType, int size = 0, int decimals = 0, bool isKey = false, bool identity = false)
        {
            Name = pName;
            Description = pDescription;
            DbType = pDbType;
            Size = size;
            Decimals = decimals;
            IsKey = isKey;
            IsIdentity = identity;
        }

        /// <summary>Uma coluna com valor padrão; pIsPrimaryKey a torna (parte da) chave.</summary>
        public TableAdapterField(string pName, string pDescription, DbType pDbType, int size, object pDefaultValue, bool pIsPrimaryKey = false, bool pAllowNulls = true)
            : this(pName, pDescription, pDbType, size, 0, pIsPrimaryKey)
        {
            // The chained call passes 0 decimals and no identity, so this overload never makes an
            // identity column.
            DefaultValue = pDefaultValue;
        }

        /// <summary>
        /// Makes a text column that is not a key and not an identity.
        /// </summary>
        public TableAdapterField(string pName, string pDescription, int size)
            : this(pName, pDescription, DbType.String, size)
        { }

        public TableAdapterField(TableAdapterField pField)
            : this(pField.Name, pField.Description, pField.DbType, pField.Size, pField.Decimals, pField.IsKey, pField.IsIdentity)
        {
            // Writes the backing field directly rather than through the setter, so no owner is
            // notified. Owner is not copied either, which leaves the copy unattached.
            m_Value = pField.Value;
            FieldType = pField.FieldType;
            DefaultValue = pField.DefaultValue;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public DbType DbType { get; set; }
        public int Size { get; set; }
        public int Decimals { get; set; }
        public bool IsKey { get; set; }
        public bool IsIdentity { get; set; }

        /// <summary>SQL: Value é uma expressão SQL selecionada com o nome Name (não uma coluna).</summary>
        public eFieldType FieldType { get; set; }

        /// <summary>Valor gravado (e o padrão da coluna) quando o campo não tem nenhum.</summary>
        public object DefaultValue { get; set; }

        /// <summary>O objeto (tabela ou procedure) ao qual o campo pertence; dá o alias numa consulta.</summary>
        public DataObject Owner { get; internal set; }

        object m_Value;
        public object Value
        {
            get => m_Value;
            set
            {
                m_Value = value;
                // The null-conditional skips notification for a field that has no owner yet.
                Owner?.OnFieldChanged();
            }
        }

        /// <summary>
        /// Treats both a CLR null and DBNull, as read from a data reader, as no value.
        /// </summary>
        public bool IsNull => Value == null || Value is DBNull;

        public string GetString()
        {
            if (IsNull) return string.Empty;
            // A DateTime uses the invariant month/day/year format whatever the thread culture is.
            if (Value is DateTime dt) return dt.ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty string also counts as no value, so "" gives 0 instead of a FormatException. Any
        /// other non-numeric text still throws.
        /// </summary>
        public int GetInt32() => IsNull || Value as string == "" ? 0 : Convert.ToInt32(Value, CultureInfo.InvariantCulture);
        public long GetInt64() => IsNull || Value as string == "" ? 0 : Convert.ToInt64(Value, CultureInfo.InvariantCulture);
        public ushort GetUInt16() => IsNull || Value as string == "" ? (ushort)0 : Convert.ToUInt16(Value, CultureInfo.InvariantCulture);
        public short GetInt16() => IsNull || Value as string == "" ? (short)0 : Convert.ToInt16(Value, CultureInfo.InvariantCulture);
        public decimal GetDecimal() => IsNull || Value as string == "" ? 0m : Convert.ToDecimal(Value, CultureInfo.InvariantCulture);
        /// <summary>
        /// DateTime.MinValue is the no-value result for dates.
        /// </summary>
        public DateTime GetDateTime() => IsNull || Value as string == "" ? DateTime.MinValue : Convert.ToDateTime(Value, CultureInfo.InvariantCulture);

        public bool GetBool()
        {
            if (IsNull) return false;
            // Strings are read as flags: "1", "Y" or "true" in any case give true, and every other
            // text, such as "N" or "0", gives false without throwing.
            if (Value is string s)
                return s == "1" || s.Equals("Y", StringComparison.OrdinalIgnoreCase) || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            // Other types go through Convert, so a number gives true when it is non-zero.
            return Convert.ToBoolean(Value, CultureInfo.InvariantCulture);
        }

        public bool GetBoolean() => GetBool();

        /// <summary>
        /// Returns Name, so a field shows by its column name in lists and debug views.
        /// </summary>
        public override string ToString() => Name;
    }
}
