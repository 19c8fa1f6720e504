/*
 * Defines a domain table of layout versions keyed by LayoutVersionEnum. On OnBeforeLoadValues it
 * is seeded with two entries whose descriptions are the version strings 3.10 and 4.00.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class LayoutVersion : TableAdapterDomain<LayoutVersionEnum>
    {
        public LayoutVersion() : base(Definition.TableName) => OnBeforeLoadValues += LayoutVersion_OnBeforeLoadValues;

        private void LayoutVersion_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
            => InicialValues = new List<TableAdapter>
            {
                new LayoutVersion
                {
                    // ID holds the enum member; the string is only its display text.
                    ID = LayoutVersionEnum.v310,
                    Description = "3.10",
                },
                new LayoutVersion
                {
                    ID = LayoutVersionEnum.v400,
                    Description = "4.00",
                },
            };

        public struct Definition
        {
            public static readonly string TableName = "LayoutVersion";
        }
    }
}
