using System.Collections.Generic;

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
    }
}
