using System.Linq;
using Nampula.DI;
using TaxOne.DI.LogTables;
using TaxOne.UI.Logs;

namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    /// <summary>The change log of one record of the indirect export registers, by its key.</summary>
    public class ChangeLogForm : LogForm<TableAdapter>
    {
        public ChangeLogForm(TableAdapter registro)
            : base(registro, new LogTablesParams
            {
                ColumnToConsultAndValue = new System.Collections.Generic.KeyValuePair<string, object>(registro.KeyFields.First().Name, registro.KeyFields.First().Value)
            })
        {
        }
    }
}
