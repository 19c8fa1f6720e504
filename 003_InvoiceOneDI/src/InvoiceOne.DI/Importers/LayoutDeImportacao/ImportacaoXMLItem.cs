/*
 * Carries one item's code, description, decimal quantity and decimal total as settable properties,
 * with no logic or checks of its own.
 */
using System;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class ItemDfe
    {
        public String CodigoItem { get; set; }
        public String DescricaoItem { get; set; }
        public decimal QuantidadeDoItem { get; set; }
        public decimal TotalDoItem { get; set; }
    }
}
