using System;
using System.Collections.Generic;
using System.Data;

namespace Nampula.DI
{
    public static class TableAdapterExtentions
    {
        /// <summary>FillCollection of objects of pTable's own type.</summary>
        public static List<T> FillCollection<T>(this T pTable, TableQuery pQuery) where T : TableAdapter, new()
        {
            return pTable.FillCollection<T>(pQuery);
        }

        /// <summary>Gives every record of the list the state pState (what SaveLines will do with it).</summary>
        public static void SetState<T>(this IEnumerable<T> pRecords, eState pState) where T : TableAdapter
        {
            foreach (var record in pRecords)
                record.StateRecord = pState;
        }

        /// <summary>The records as a table: one column per field (named as the field), one row per record.</summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> pRecords) where T : TableAdapter, new()
        {
            var table = new DataTable();
            foreach (var field in new T().Collumns)
                table.Columns.Add(field.Name, typeof(object));
            foreach (var record in pRecords)
            {
                var row = table.NewRow();
                foreach (var field in record.Collumns)
                    row[field.Name] = field.Value ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
