using System.Collections.Generic;

namespace TaxOne.DI.LogTables
{
    // O que uma visão do log de alterações lê: as linhas cuja coluna tem o valor, com as colunas a mostrar mascaradas.
    public class LogTablesParams
    {
        public KeyValuePair<string, object> ColumnToConsultAndValue { get; set; }
        public List<string> EncryptColumns { get; set; } = new List<string>();
    }
}
