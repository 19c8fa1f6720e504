/*
 * Carries the per-item fields of one record as settable auto-properties with no logic or
 * validation.
 */
namespace InvoiceOne.UI.Services
{
    public sealed class ItemNotaFiscalXmlAutorizado
    {
        public int NItem { get; set; }
        public string Descricao { get; set; }
        public decimal VIBSNota { get; set; }
        public decimal VCBSNota { get; set; }
        public decimal QtdeNota { get; set; }
        public string UnidadeNota { get; set; }
        public decimal VBCCredPresNota { get; set; }
        public string CCredPresNota { get; set; }
        public decimal PCredPresIBS { get; set; }
        public decimal VCredPresIBS { get; set; }
        public decimal VCredPresCondSusIBS { get; set; }
        public decimal PCredPresCBS { get; set; }
        public decimal VCredPresCBS { get; set; }
        public decimal VCredPresCondSusCBS { get; set; }
        /// <summary>
        /// Set separately from the credit amounts above, and nothing here keeps it consistent with
        /// them. It defaults to false, while the decimal members default to zero and the strings to
        /// null.
        /// </summary>
        public bool PossuiCreditoPresumido { get; set; }
    }
}
