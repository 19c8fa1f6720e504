/*
 * Holds the ICMS values for interstate operations: the destination-state base and rates, the
 * poverty-fund percentage and value, the provisional sharing percentage and each state's share. It
 * only stores these values and computes nothing. Nothing here checks that the shares and values
 * agree with the bases and rates.
 */
namespace InvoiceOne.DI.Models
{
    public class NotaFiscalImpostoIcmsOperacoesInterestaduais
    {
        public bool TemImposto { get; set; }
        public decimal BaseCalculoUfDestinatario { get; set; }
        public decimal PercentualIcmsFundoCombateProbreza { get; set; }
        public decimal AliquotaInternaUfDestinatario { get; set; }
        public decimal AliquotaInterestadualUfEnvolvidas { get; set; }
        public decimal PercentualProvisorioPartilhaEntreEstados { get; set; }
        public decimal ValorIcmsFundoCombatePobreza { get; set; }
        public decimal ValorIcmsPartilhaUfDestinatario { get; set; }
        public decimal ValorIcmsPartilhaUfRemetente { get; set; }
        public decimal BaseCalculoFundoCombatePobrezaDestinatario { get; set; }
    }
}
