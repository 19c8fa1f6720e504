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

        /// <summary>A query selects every column (*) instead of the fields of the collection.</summary>
        public bool AllFields { get; set; }

        public TableAdapterField this[string pName]
        {
            get
            {
                var field = Find(f => string.Equals(f.Name, pName, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                    throw new ArgumentException($"Campo [{pName}] não encontrado.", nameof(pName));
                return field;
            }
        }
    }
}
