/*
 * Plain data holder for one item, with settable properties and no behaviour or validation: codes,
 * names, units of measure and numeric codes, then a group of Cat-suffixed fields and two
 * management fields.
 */
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Infra
{
    public class ItemDoSap
    {
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public int ItemsGroupCode { get; set; }
        public string InventoryItem { get; set; }
        public string SalesItem { get; set; }
        public string PurchaseItem { get; set; }
        /// <summary>
        /// Stored as int, so leading zeros of a source code are not kept.
        /// </summary>
        public int NCMCode { get; set; }
        public string BarCode { get; set; }
        public string CodigoCei { get; set; }
        public string BuyUnitMsr { get; set; }
        public string SalUnitMsr { get; set; }
        public string InvntryUom { get; set; }
        public int ProductSrc { get; set; }
        public decimal FatorTrib { get; set; }
        public string Utrib { get; set; }
        public string PerUnTrib { get; set; }
        public string CodEANTrib { get; set; }
        public string CodAnvi { get; set; }
        public string ExIpi { get; set; }
        public int Series { get; set; }
        public int TipoDoItem { get; set; }

        /// <summary>
        /// The Cat fields are all strings, so flags like IsDefaultCat hold raw text, not a bool.
        /// </summary>
        public string ItemCodeCat { get; set; }
        public string CardCodeCat { get; set; }
        public string SubstituteCat { get; set; }
        public string IsDefaultCat { get; set; }
        public string DescriptioCat { get; set; }

        public string ManBtchNum { get; set; }
        public string MngMethod { get; set; }
    }
}
