/*
 * Pairs three integer keys with a text flag and a decimal amount, all settable and without logic.
 * IndTotal stays null until it is assigned.
 */
namespace InvoiceOne.DI.Processes
{
    public class IndTotalLinha
    {
        public int ObjType { get; set; }
        public int DocEntry { get; set; }
        public int LineNum { get; set; }
        public string IndTotal { get; set; }
        public decimal ValorDespAduaneira { get; set; }
    }
}
