/*
 * Plain data holder for an object type, DocEntry, DocNum and a decimal BalanceDp, with no
 * behavior.
 */
namespace InvoiceOne.DI.Importers
{
    public class AdiantametoDoPedido
    {
        public string ObjType { get; set; }
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public decimal BalanceDp { get; set; }
    }
}
