namespace InvoiceOne.DI.Settings
{
    // Uma adição de importação (adição da DI) de uma linha do documento, como o ImporterAdditionService a move entre tabelas.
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
