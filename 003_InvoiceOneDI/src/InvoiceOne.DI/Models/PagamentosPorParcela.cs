#region Using
using System.Collections.Generic;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Informacoes de pagamentos da nota fiscal.
    ///     ""Esta tag deve ser preenchida obrigatóriamente na NFCe conforme informações no manual de integração da NFCe""
    /// </summary>
    public class PagamentosPorParcela
    {
        #region Constructor
        /// <summary>
        /// Contrutor do PagamentosPorParcela
        /// </summary>
        public PagamentosPorParcela()
        {
            Cartao = new CartaoDaParcela();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Pega ou Define o Total do Pagamento
        /// </summary>
        public decimal TotalPagamento { get; set; }

        /// <summary>
        /// Pega ou Define o Codigo de Pagamento.
        /// Codigos de meios de pagamento da NFC-E.
        /// </summary>
        public string CodigoPagamento { get; set; }

        /// <summary>
        /// Pega ou Define a Bandeira do cartao.
        /// </summary>
        public string BandeiraDoCartao  { get; set; }

        /// <summary>
        /// Pega ou Define o Cod de Autenticacao.
        /// </summary>
        public string CodigoAutenticacao { get; set; }

        /// <summary>
        /// Pega ou Define o Cnpj de Recebimento
        /// </summary>
        public string CnpjRecebimento { get; set; }

        /// <summary>
        /// Pega ou Define o Identiticador do Pagamento
        /// </summary>
        public string IdetificadorPagamento { get; set; }

        /// <summary>
        /// Pega ou Define o Cnpj do Pagamento
        /// </summary>
        public string CnpjPagamento { get; set; }

        /// <summary>
        /// Pega ou Define a Data do Pagamento
        /// </summary>
        public string DataPagamento { get; set; }

        /// <summary>
        /// Pega ou Define a UF do Pagamento
        /// </summary>
        public string UFPagamento { get; set; }

        /// <summary>
        /// Pega ou Define o Cartao da Parcela
        /// </summary>
        public CartaoDaParcela Cartao { get; set; }
        #endregion

        #region Public Method

        public bool TemCartao()
        {
            var possuiCartao = new List<string>() { "03", "04", "17" }.Contains(CodigoPagamento);
            return possuiCartao;
        }

        #endregion
    }
}
