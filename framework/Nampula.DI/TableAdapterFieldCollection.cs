/*
 * A list of fields that can also be looked up by column name, ignoring case, and throws
 * ArgumentException when no field matches. AllFields marks that a query reads every column.
 */
using System;
using System.Collections.Generic;

namespace Nampula.DI
{
    public class TableAdapterFieldCollection : List<TableAdapterField>
    {
        public TableAdapterFieldCollection()
        { }

        public TableAdapterFieldCollection(IEnumerable<TableAdapterField> pFields) : base(pFields)
        { }

        /// <summary>Uma consulta seleciona todas as colunas (*) no lugar dos campos da coleção.</summary>
        public bool AllFields { get; set; }

        public TableAdapterField this[string pName]
        {
            get
            {
                // Find returns the first match, so when two fields share a name the earlier one
                // wins.
                var field = Find(f => string.Equals(f.Name, pName, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                    throw new ArgumentException($"Campo [{pName}] não encontrado.", nameof(pName));
                return field;
            }
        }
    }
}
