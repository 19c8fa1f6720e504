using System;
using System.Collections.Generic;
using System.Data;

namespace Nampula.DI
{
    public static class TableAdapterExtentions
    {
        /// <summary>FillCollection de objetos do próprio tipo de pTable.</summary>
        public static List<T> FillCollection<T>(this T pTable, TableQuery pQuery) where T : TableAdapter, new()
        {
            return pTable.FillCollection<T>(pQuery);
        }

        /// <summary>Dá a cada registro da lista o estado pState (o que o SaveLines fará com ele).</summary>
        public static void SetState<T>(this IEnumerable<T> pRecords, eState pState) where T : TableAdapter
        {
            foreach (var record in pRecords)
                record.StateRecord = pState;
        }

        /// <summary>Os registros como tabela: uma coluna por campo (com o nome do campo), uma linha por registro.</summary>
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
