using System.Collections.Generic;

namespace TaxOne.DI.LogTables
{
    // What a change-log view reads: the rows whose column has the value, with the columns to show masked.
    public class LogTablesParams
    {
        public KeyValuePair<string, object> ColumnToConsultAndValue { get; set; }
        public List<string> EncryptColumns { get; set; } = new List<string>();
    }
}
