/*
 * Supplies the MaisDeUmPedidoDeCompraUsar domain keyed by its enum. When OnBeforeLoadValues fires,
 * InicialValues is replaced with three choices: do nothing, use the most recent, or use the
 * oldest. Each choice is paired with its Portuguese description, and a new enum member needs its
 * own entry here to get one.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class MaisDeUmPedidoDeCompraUsar : TableAdapterDomain<MaisDeUmPedidoDeCompraUsarEnum>
    {
        public MaisDeUmPedidoDeCompraUsar() : base(Definition.TableName)
        {
            OnBeforeLoadValues += MaisDeUmPedidoDeCompraUsar_OnBeforeLoadValues;
        }

        private void MaisDeUmPedidoDeCompraUsar_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
            {
                new MaisDeUmPedidoDeCompraUsar{ID = MaisDeUmPedidoDeCompraUsarEnum.NaoFazerNada, Description = "Não fazer nada"},
                new MaisDeUmPedidoDeCompraUsar{ID = MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisRecente, Description = "Usar o mais recente"},
                new MaisDeUmPedidoDeCompraUsar{ID = MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisAntigo, Description = "Usar o mais antigo"}
            };
        }

        public struct Definition
        {
            public static readonly string TableName = "MaisDeUmPedidoDeCompraUsar";
        }
    }
}
