/*
 * Converts a DataTable into SettingRelationCstCsosn objects by column position rather than name.
 * Columns 0 and 1 become the integers Id and SourceId, and columns 2 to 4 become strings with null
 * replaced by empty.
 */
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Data;
using TaxOne.DI.Excel;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.Excel
{
    public class ImportadorRelacaoCstCson
    {
        public List<SettingRelationCstCsosn> CarregarArquivoExcelCstCson(DataTable dataTable)
        {

            var lista = new List<SettingRelationCstCsosn>();
            // Rows enumerates as object, hence each cast to DataRow; a table with fewer than five
            // columns makes ItemArray indexing throw IndexOutOfRangeException.
            foreach (var row in dataTable.Rows)
            {
                lista.Add(new SettingRelationCstCsosn()
                {
                    Id = ((DataRow)row).ItemArray[0].To<int>(),
                    SourceId = ((DataRow)row).ItemArray[1].To<int>(),
                    CstSuffix = ((DataRow)row).ItemArray[2].To<string>() ?? string.Empty,
                    CsosnSuffix = ((DataRow)row).ItemArray[3].To<string>() ?? string.Empty,
                    CsonCfop = ((DataRow)row).ItemArray[4].To<string>() ?? string.Empty
                });
            }

            return lista;
        }
    }
}
