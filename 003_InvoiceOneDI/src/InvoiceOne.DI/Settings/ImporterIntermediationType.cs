/*
 * Defines a domain table of import intermediation types keyed by TipoDeIntermedioEnum. The handler
 * attached in the constructor replaces InicialValues with three fixed entries whenever
 * OnBeforeLoadValues is raised. The copy constructor runs the default constructor before calling
 * CopyBy.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class ImporterIntermediationType : TableAdapterDomain<TipoDeIntermedioEnum>
    {
        public ImporterIntermediationType() : base(Definition.TableName) => OnBeforeLoadValues += ImporterIntermediationType_OnBeforeLoadValues;

        public ImporterIntermediationType(ImportTransportVia pImportTransportVia) : this() => CopyBy(pImportTransportVia);

        private void ImporterIntermediationType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
            => InicialValues = new List<TableAdapter>
            {
                new ImporterIntermediationType
                {
                    // The three labels are Portuguese descriptions of import on own account, on
                    // account and order, and by order.
                    ID = TipoDeIntermedioEnum.PorContaPropria,
                    Description = "Importação por conta própria",
                },
                new ImporterIntermediationType
                {
                    ID = TipoDeIntermedioEnum.PorContaEOrdem,
                    Description = "Importação por conta e ordem",
                },
                new ImporterIntermediationType
                {
                    ID = TipoDeIntermedioEnum.PorEncomenda,
                    Description = "Importação por encomenda",
                },
            };

        public struct Definition
        {
            /// <summary>
            /// This string names the table the base constructor binds to.
            /// </summary>
            public static readonly string TableName = "ImporterIntermediationType";
        }
    }
}
