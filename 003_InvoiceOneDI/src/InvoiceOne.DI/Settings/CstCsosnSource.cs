/*
 * Domain table keyed by CstCsosnSourceEnum whose seed rows come from a handler on
 * OnBeforeLoadValues: national, import note and export note, each paired with a Portuguese
 * description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class CstCsosnSource : TableAdapterDomain<CstCsosnSourceEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "CstCsosnSource";
        }
        public CstCsosnSource() : base(CstCsosnSource.Definition.TableName)
        {
            OnBeforeLoadValues += CstCsosnSource_OnBeforeLoadValues;
        }
        /// <summary>
        /// Assigns a new list, so anything already in InicialValues is discarded and these three
        /// rows are the whole seed set.
        /// </summary>
        private void CstCsosnSource_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
            {
                new CstCsosnSource() { ID = CstCsosnSourceEnum.Nacional, Description = "Nacional" },
                new CstCsosnSource() { ID = CstCsosnSourceEnum.Import, Description = "Nota de Importação" },
                new CstCsosnSource() { ID = CstCsosnSourceEnum.Export, Description = "Nota de Exportação" }
            };
        }
    }
}
