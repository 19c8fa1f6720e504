/*
 * Defines a separate domain table keyed by LayoutVersionCteEnum. A handler attached in the
 * constructor refills InicialValues with three entries each time OnBeforeLoadValues fires.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class LayoutVersionCte : TableAdapterDomain<LayoutVersionCteEnum>
    {
        public LayoutVersionCte() : base(Definition.TableName) => OnBeforeLoadValues += LayoutVersion_OnBeforeLoadValues;

        private void LayoutVersion_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
            => InicialValues = new List<TableAdapter>
            {
                new LayoutVersionCte {
                    // vNenhum comes first, labelled "Nenhum", so a "no version" choice is listed
                    // ahead of 3.00 and 4.00.
                    ID = LayoutVersionCteEnum.vNenhum,
                    Description = "Nenhum",
                },
                new LayoutVersionCte
                {
                    ID = LayoutVersionCteEnum.v300,
                    Description = "3.00",
                },
                new LayoutVersionCte
                {
                    ID = LayoutVersionCteEnum.v400,
                    Description = "4.00",
                },
            };

        public struct Definition
        {
            /// <summary>
            /// This table name differs from LayoutVersion, so the two sets of values are stored
            /// apart.
            /// </summary>
            public static readonly string TableName = "LayoutVersionCte";
        }
    }
}
