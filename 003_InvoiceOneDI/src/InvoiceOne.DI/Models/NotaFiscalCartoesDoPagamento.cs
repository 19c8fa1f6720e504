/*
 * Groups the details of one card payment. TemPagamentoComCartaoDeCredito reads only
 * TotalDePagamento and is true only above zero, so a zero or negative total means no card payment,
 * whatever the other fields hold.
 */
using TaxOne.DI.CartoesDeCredito;

namespace InvoiceOne.DI.Models
{
    public class NotaFiscalCartoesDoPagamento
    {
        public decimal TotalDePagamento { get; set; }
        public TipoDaOperacaoEnum TipoDeOperacao { get; set; }
        public TipoIntegracaoEnum TipoIntegracao { get; set; }
        public BandeiraCartaoEnum BandeiraCartao { get; set; }
        public CartoesCreditoModalidadeEnum Modalidade { get; set; }
        public string CnpjCredenciadora { get; set; }
        public string NumeroAutorizacaoOperacaoCartao { get; set; }

        public bool TemPagamentoComCartaoDeCredito()
            => TotalDePagamento > decimal.Zero;
    }
}
