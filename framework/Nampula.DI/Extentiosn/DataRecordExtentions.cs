/*
 * Reads columns of an IDataRecord by name: Field converts the value through Connection.ConvertTo,
 * and HasColumn tells whether the result set has a column.
 */
using System;
using System.Data;

namespace Nampula.DI.Extentiosn
{
    public static class DataRecordExtentions
    {
        /// <summary>Valor da coluna pName como T (default quando NULL).</summary>
        public static T Field<T>(this IDataRecord pRecord, string pName)
        {
            return Connection.ConvertTo<T>(pRecord.GetValue(pRecord.GetOrdinal(pName)));
        }

        public static bool HasColumn(this IDataRecord pRecord, string pName)
        {
            // Scans every column comparing names ignoring case, so "cardcode" matches "CardCode";
            // a record with no columns gives false.
            for (var i = 0; i < pRecord.FieldCount; i++)
                if (string.Equals(pRecord.GetName(i), pName, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
