#region Usings
using System.Collections.Generic;

#endregion
namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Informacoes de pagamentos da nota fiscal.
    /// </summary>
    public class NotaFiscalPagamento
    {
        #region Constructor
        public NotaFiscalPagamento()
        {
            CartoesDoPagamento = new List<NotaFiscalCartoesDoPagamento>();
            PagamentosPorParcela = new List<PagamentosPorParcela>();
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///     Valor total do dinheiro referente ao pagamento.
        /// </summary>
        public decimal TotalDinheiro { get; set; }

        /// <summary>
        ///     Valor total do cheque referente ao pagamento.
        /// </summary>
        public decimal TotalCheque { get; set; }

        /// <summary>
        ///     Valor total do cartao de credito referente ao pagamento.
        /// </summary>
        public decimal TotalCartaoDeCredito { get; set; }

        /// <summary>
        ///     Valor total do transferencia referente ao pagamento.
        /// </summary>
        public decimal TotalTransferencia { get; set; }

        /// <summary>
        ///     Valor total do boleto referente ao pagamento.
        /// </summary>
        public decimal TotalBoleto { get; set; }

        /// <summary>
        ///     Valor total aplicado.
        /// </summary>
        public decimal TotalAplicado { get; set; }

        /// <summary>
        ///     Tipo de Integracao.
        /// </summary>
        public TipoIntegracaoEnum TipoIntegracao { get; set; }

        /// <summary>
        ///     CNPJ da Credenciadora.
        /// </summary>
        public string CnpjCredenciadora { get; set; }

        /// <summary>
        ///     Bandeira Cartao.
        /// </summary>
        public BandeiraCartaoEnum BandeiraCartao { get; set; }

        /// <summary>
        ///     Numero de autorizacao de cartao.
        /// </summary>
        public string NumeroAutorizacaoOperacaoCartao { get; set; }

        /// <summary>
        ///     Tipo de operacao.
        /// </summary>
        public TipoDaOperacaoEnum TipoDeOperacao { get; set; }

        /// <summary>
        ///     Metodo de pagamento
        /// </summary>
        public MetodoDePagamentoEnum MetodoDePagamento { get; set; }

        public string MeioDePagamento { get; set; }

        public string DescMeioDePagamento { get; set; }

        /// <summary>
        /// Pega ou define os cartoes de pagamento
        /// </summary>
        public List<NotaFiscalCartoesDoPagamento> CartoesDoPagamento { get; set; }

        /// <summary>
        /// Pega ou define os pagamentos por parcela
        /// </summary>
        public List<PagamentosPorParcela> PagamentosPorParcela { get; set; }
        #endregion

        #region Public Property
        public decimal TotalPagamentos
        {
            get
            {
                return TotalDinheiro + TotalCheque + TotalCartaoDeCredito+ TotalTransferencia + TotalBoleto ;
            }
        }
        #endregion

        #region Public Methods

        public void CalcularRateio(decimal valorDiferenca)
        {
            if (this.TotalDinheiro > 0)                    
            {
                this.TotalDinheiro = this.TotalDinheiro - valorDiferenca;
            }
            else if (this.TotalCheque > 0)                    
            {
                this.TotalCheque = this.TotalCheque - valorDiferenca;
            }
            else if (this.TotalCartaoDeCredito > 0)                    
            {
                this.TotalCartaoDeCredito = this.TotalCartaoDeCredito - valorDiferenca;
            }
            else if (this.TotalTransferencia > 0)                    
            {
                this.TotalTransferencia = this.TotalTransferencia - valorDiferenca;
            }
            else if (this.TotalBoleto > 0)
            {
                this.TotalBoleto = this.TotalBoleto - valorDiferenca;
            }
        }

        public bool TemPagamentoComCartaoDeCredito()
        {
            return this.TotalCartaoDeCredito > 0;
        }

        #endregion
    }
}
