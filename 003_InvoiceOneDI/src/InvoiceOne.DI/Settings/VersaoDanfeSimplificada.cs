/*
 * Supplies the two simplified DANFE versions, Normal and Tipo 2, as the fixed values of the
 * VersaoDanfeSimplificada domain table.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class VersaoDanfeSimplificada : TableAdapterDomain<VersaoDanfeSimplificadaEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "VersaoDanfeSimplificada";
        }

        public VersaoDanfeSimplificada()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += VersaoDanfeSimplificada_OnBeforeLoadValues;
        }

        private void VersaoDanfeSimplificada_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Builds a new list on each raise of OnBeforeLoadValues, so the two entries replace
            // any earlier list instead of being appended to it.
            InicialValues = new System.Collections.Generic.List<TableAdapter>()
            {
            new VersaoDanfeSimplificada { ID = VersaoDanfeSimplificadaEnum.Normal, Description = "Normal"},
            new VersaoDanfeSimplificada { ID = VersaoDanfeSimplificadaEnum.Tipo2, Description = "Tipo 2"}
            };
        }
    }
}
