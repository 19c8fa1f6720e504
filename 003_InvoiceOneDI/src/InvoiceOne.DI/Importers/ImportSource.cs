/*
 * Defines the ImportSource lookup table as a TableAdapterDomain keyed by ImportSourceEnum; its
 * fixed rows are supplied as InicialValues when OnBeforeLoadValues fires.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class ImportSource : TableAdapterDomain<ImportSourceEnum>
    { 
        public ImportSource()
            : base(Definition.TableName)
        {
            // Subscribed per instance, so every ImportSource, including those built inside the
            // handler's own list, carries its own handler.
            OnBeforeLoadValues += ImportSource_OnBeforeLoadValues;
        }

        private void ImportSource_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Builds a new list of eight rows each time the event fires, each pairing a source
            // with its display text; an enum member not listed here gets no row from this list.
            InicialValues = new List<TableAdapter>()
           {
               new ImportSource() { ID = ImportSourceEnum.Pasta, Description = "Pasta"},
               new ImportSource() { ID = ImportSourceEnum.Sefaz, Description = "Sefaz"},
               new ImportSource() { ID = ImportSourceEnum.Email, Description = "E-mail"},
               new ImportSource() { ID = ImportSourceEnum.Api, Description = "DF-e API"},
               new ImportSource() { ID = ImportSourceEnum.ApiNfse, Description = "DF-e API (NFS-e)"},
               new ImportSource() { ID = ImportSourceEnum.PastaExcel, Description = "Excel"},
               new ImportSource() { ID = ImportSourceEnum.ADN, Description = "ADN"},
               new ImportSource() { ID = ImportSourceEnum.Integracao, Description = "Integração"}
           };
        }

        public new struct Definition
        {
            public static readonly string TableName = "ImportSource";
        }
    }
}
