namespace InvoiceOne.DI.Settings
{
    // An import addition (adição da DI) of a document line, as ImporterAdditionService moves it between tables.
    public class ImporterAdditionModel
    {
        public string ItemCode { get; set; }
        public string Dscription { get; set; }
        public int LineNum { get; set; }
        public decimal Discount { get; set; }
        public string nDraw { get; set; }
        public int Number { get; set; }
        public int NumberSeq { get; set; }
        public string SuppCode { get; set; }
    }
}
