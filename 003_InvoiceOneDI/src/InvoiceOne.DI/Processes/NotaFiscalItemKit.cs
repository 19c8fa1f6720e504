/*
 * Pairs an item code with the line number it sits on.
 */
namespace InvoiceOne.DI.Processes
{
    public class NotaFiscalItemKit
    {
        public string ItemCode { get; set; }
        public int LineNum { get; set; }
    }
}
