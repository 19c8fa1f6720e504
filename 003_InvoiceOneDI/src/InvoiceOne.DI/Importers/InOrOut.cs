/*
 * Supplies the InOrOut domain keyed by InOrOutEnum. Its constructor hooks OnBeforeLoadValues so
 * that, when the event fires, InicialValues is replaced with two entries, Entrada and Saída, each
 * pairing an enum member with its description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class InOrOut : TableAdapterDomain<InOrOutEnum>
    {
        public InOrOut() : base(Definition.TableName)
        {
            OnBeforeLoadValues += InOrOut_OnBeforeLoadValues;
        }

        private void InOrOut_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
            {
                new InOrOut{ID = InOrOutEnum.Entrada, Description = "Entrada"},
                new InOrOut{ID = InOrOutEnum.Saida, Description = "Saída"}
            };
        }

        public struct Definition
        {
            public static readonly string TableName = "InOrOut";
        }
    }
}
