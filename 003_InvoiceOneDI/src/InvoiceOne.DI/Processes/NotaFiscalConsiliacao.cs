/*
 * Carries a document's entry key, object type and total amount.
 */
namespace InvoiceOne.DI.Processes
{
    public class NotaFiscalConsiliacao
    {
        public int DocEntry { get; set; }
        public string ObjType { get; set; }
        public decimal DocTotal { get; set; }
    }
}
