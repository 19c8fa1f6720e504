/*
 * Lists the NF-e payment-type codes together with the display text that each Description attribute
 * carries.
 */
using System.ComponentModel;

namespace InvoiceOne.DI.Events
{
    // Meio de pagamento de uma linha de pagamento do ECONF (EventProcessEconfPag.PaymentType): os códigos de tPag da NF-e.
    public enum PaymentTypeEnum
    {
        /// <summary>
        /// The Description string is only the label a user sees; the numeric value is the code kept
        /// and sent. Changing a number changes the code, while changing a description changes only
        /// the label.
        /// </summary>
        [Description("Dinheiro")]
        Dinheiro = 1,
        [Description("Cheque")]
        Cheque = 2,
        [Description("Cartão de Crédito")]
        CartaoDeCredito = 3,
        [Description("Cartão de Débito")]
        CartaoDeDebito = 4,
        [Description("Crédito Loja")]
        CreditoLoja = 5,
        /// <summary>
        /// The numbering jumps from 5 to 10, from 13 to 15 and from 22 to 90, so the values cannot
        /// be treated as a contiguous range or an array index.
        /// </summary>
        [Description("Vale Alimentação")]
        ValeAlimentacao = 10,
        [Description("Vale Refeição")]
        ValeRefeicao = 11,
        [Description("Vale Presente")]
        ValePresente = 12,
        [Description("Vale Combustível")]
        ValeCombustivel = 13,
        [Description("Boleto Bancário")]
        BoletoBancario = 15,
        [Description("Depósito Bancário")]
        DepositoBancario = 16,
        [Description("Pagamento Instantâneo (PIX) - Dinâmico")]
        PixDinamico = 17,
        [Description("Transferência bancária, Carteira Digital")]
        TransferenciaBancaria = 18,
        [Description("Programa de fidelidade, Cashback, Crédito Virtual")]
        ProgramaDeFidelidade = 19,
        [Description("Pagamento Instantâneo (PIX) - Estático")]
        PixEstatico = 20,
        [Description("Crédito em Loja")]
        CreditoEmLoja = 21,
        [Description("Pagamento Eletrônico não Informado")]
        PagamentoEletronicoNaoInformado = 22,
        [Description("Sem pagamento")]
        SemPagamento = 90,
        [Description("Outros")]
        Outros = 99
    }
}
