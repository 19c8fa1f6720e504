using System.Linq;
using Nampula.DI;
using TaxOne.DI.LogTables;
using TaxOne.UI.Logs;

namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    /// <summary>O log de alterações de um registro dos cadastros de exportação indireta, pela sua chave.</summary>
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
