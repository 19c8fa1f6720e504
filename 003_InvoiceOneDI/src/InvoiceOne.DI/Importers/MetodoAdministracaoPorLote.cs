/*
 * Defines the MetodoAdministracaoPorLote lookup table, keyed by MetodoAdminPorLoteEnum; its two
 * fixed rows are set as InicialValues when OnBeforeLoadValues fires.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class MetodoAdministracaoPorLote : TableAdapterDomain<MetodoAdminPorLoteEnum>
    { 
        public MetodoAdministracaoPorLote()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += MaisDeUmPedidoDeCompraUsar_OnBeforeLoadValues;
        }

        private void MaisDeUmPedidoDeCompraUsar_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Replaced with a new two-row list on every firing, each row pairing an enum value
            // with its display text; enum values not listed get no row from here.
            InicialValues = new List<TableAdapter>()
           {
               new MetodoAdministracaoPorLote() { ID = MetodoAdminPorLoteEnum.EmTodasAsTransacoes, Description = "Em todas as transações"},
               new MetodoAdministracaoPorLote() { ID = MetodoAdminPorLoteEnum.ApenasNaLiberacao, Description = "Apenas na liberação"}
           };
        }

        public new struct Definition
        {
            public static readonly string TableName = "MetodoAdministracaoPorLote";
        }
    }
}
