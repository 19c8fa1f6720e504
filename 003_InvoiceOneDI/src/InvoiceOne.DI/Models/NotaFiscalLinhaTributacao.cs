/*
 * Carries a line's taxable quantity, unit, unit value and taxable EAN, plus two flags, and has no
 * behaviour of its own.
 */
namespace InvoiceOne.DI.Models
{
    public class NotaFiscalLinhaTributacao
    {
        public decimal QuantidadeTributada { get; set; }
        public string UnidadeTributacao { get; set; }
        public decimal ValorUnidadeTributada { get; set; }
        public string CodigoEanTributavel { get; set; }
        public bool PermitirUnidadeTributavel { get; set; }
        public bool TemGtin { get; set; }
    }
}
