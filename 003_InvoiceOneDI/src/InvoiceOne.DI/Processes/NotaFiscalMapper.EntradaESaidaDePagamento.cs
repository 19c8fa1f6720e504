/*
 * Collects payment data for the fiscal note from the SAP payments linked to the document: incoming
 * payments for sales invoices and outgoing payments for purchase invoices. Each side reads the
 * payment lines applied to the document, loads the matching non-cancelled payment headers and sums
 * their amounts by means of payment. When a credit card is present, it builds card entries from
 * one payment's vouchers joined with the company's card setup and copies the first card's details
 * to the result. Missing card setup throws only when _deveGerarParametrosNfe400 is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Payments;
using CartoesDeCredito = TaxOne.DI.CartoesDeCredito;
using TaxOne.DI;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Document = Nampula.DI.B1.Documents.Document;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// One logger shared by every part of NotaFiscalMapper, including the debug and info
        /// messages in the other partial files.
        /// </summary>
        private static readonly ILog LOG = LogFactory.GetLog<NotaFiscalMapper>();

        /// <summary>
        /// Returns an empty NotaFiscalPagamento for anything but a sales invoice. Otherwise the
        /// payment lines matching docEntry and ObjType decide which payments count.
        /// </summary>
        private NotaFiscalPagamento ObterEntradaDePagamento(int docEntry, int ObjType)
        {
            if (_doc.ObjType != eDocumentObjectType.oInvoices) 
                return new NotaFiscalPagamento();
            
            var lines = B1Helper.GetAll<IncomingPaymentLine>(_companySource.CompanyDb, 
                new KeyValuePair<string, object>(IncomingPaymentLine.FieldsName.DocEntry, docEntry),
                new KeyValuePair<string, object>(IncomingPaymentLine.FieldsName.InvType, ObjType));

            if (!lines.Any())
                return new NotaFiscalPagamento();

            // The lines' DocNum values are matched against the payment header's DocEntry below,
            // and cancelled payments are excluded.
            var numbers = lines.Select(c => c.DocNum).ToArray();

            var incomingPayment = new IncomingPayment(_companySource.CompanyDb);
            var incomingPaymentQuery = new TableQuery(incomingPayment, true, "T0");

            incomingPaymentQuery.Where.Add(new QueryParam(incomingPayment.Collumns[IncomingPayment.FieldsName.DocEntry], eCondition.IN, numbers));
            incomingPaymentQuery.Where.Add(new QueryParam(incomingPayment.Collumns[IncomingPayment.FieldsName.Canceled], eCondition.EQUALS, "N"));

            var incomingPayments = incomingPayment.FillCollection<IncomingPayment>(incomingPaymentQuery);

            // The means-of-payment totals come from whole payment headers, while TotalAplicado
            // sums only the amounts applied to this document. For example, one 500 cash payment
            // that applies 200 here gives TotalDinheiro 500 and TotalAplicado 200.
            var notaFiscalPagamento = new NotaFiscalPagamento
            {
                TotalDinheiro = incomingPayments.Sum(c => c.CashSum),
                TotalCheque = incomingPayments.Sum(c => c.CheckSum),
                TotalCartaoDeCredito = incomingPayments.Sum(c => c.CreditSum),
                TotalTransferencia = incomingPayments.Sum(c => c.TrsfrSum),
                TotalBoleto = incomingPayments.Sum(c => c.BoeSum),
                TotalAplicado = lines.Sum(c => c.SumApplied)
            };
            
            // Card entries are built only when the totals show a credit card payment.
            if (!notaFiscalPagamento.TemPagamentoComCartaoDeCredito())
                return notaFiscalPagamento;
            
            notaFiscalPagamento.CartoesDoPagamento = this.GetCardsIncomingPayment(incomingPayments);
            
            var tranacao = notaFiscalPagamento.CartoesDoPagamento.FirstOrDefault();

            if (tranacao is null)
                return notaFiscalPagamento;
            
            // The card fields on the result come from the first card entry only; later cards stay
            // in CartoesDoPagamento.
            notaFiscalPagamento.TipoDeOperacao = tranacao.TipoDeOperacao;
            notaFiscalPagamento.TipoIntegracao = tranacao.TipoIntegracao;
            notaFiscalPagamento.BandeiraCartao = tranacao.BandeiraCartao;
            notaFiscalPagamento.CnpjCredenciadora = tranacao.CnpjCredenciadora;
            notaFiscalPagamento.NumeroAutorizacaoOperacaoCartao = tranacao.NumeroAutorizacaoOperacaoCartao;
            
            return notaFiscalPagamento;
        }

        /// <summary>
        /// Same flow for purchase invoices, keyed on _doc itself. Here the payment headers are
        /// filtered by DocNum rather than DocEntry.
        /// </summary>
        private NotaFiscalPagamento ObterSaidaDePagamento()
        {
            if (_doc.ObjType != eDocumentObjectType.oPurchaseInvoices)
                return new NotaFiscalPagamento();
            
            var saidaDePagamentoLines = B1Helper.GetAll<OutgoingPaymentsLine>(_companySource.CompanyDb,
                new KeyValuePair<string, object>(OutgoingPaymentsLine.FieldsName.DocEntry, _doc.DocEntry),
                new KeyValuePair<string, object>(OutgoingPaymentsLine.FieldsName.InvType, _doc.ObjType.To<int>()));

            if (!saidaDePagamentoLines.Any())
                return new NotaFiscalPagamento();

            var numbers = saidaDePagamentoLines.Select(c => c.DocNum).ToArray();

            var incomingPayment = new OutgoingPayments(_companySource.CompanyDb);
            var incomingPaymentQuery = new TableQuery(incomingPayment, true, "T0");

            incomingPaymentQuery.Where.Add(new QueryParam(incomingPayment.Collumns[OutgoingPayments.FieldsName.DocNum], eCondition.IN, numbers));
            incomingPaymentQuery.Where.Add(new QueryParam(incomingPayment.Collumns[IncomingPayment.FieldsName.Canceled], eCondition.EQUALS, "N"));

            var outgoingPayments = incomingPayment.FillCollection<OutgoingPayments>(incomingPaymentQuery);

            var notaFiscalPagamento = new NotaFiscalPagamento
            {
                TotalDinheiro = outgoingPayments.Sum(c => c.CashSum),
                TotalCheque = outgoingPayments.Sum(c => c.CheckSum),
                TotalCartaoDeCredito = outgoingPayments.Sum(c => c.CreditSum),
                TotalTransferencia = outgoingPayments.Sum(c => c.TrsfrSum),
                TotalBoleto = outgoingPayments.Sum(c => c.BoeSum),
                TotalAplicado = saidaDePagamentoLines.Sum(c => c.SumApplied)
            };
            
            if (!notaFiscalPagamento.TemPagamentoComCartaoDeCredito())
                return notaFiscalPagamento;
            
            notaFiscalPagamento.CartoesDoPagamento = this.GetCardsOutgoingPayment(outgoingPayments);
            
            var tranacao = notaFiscalPagamento.CartoesDoPagamento.FirstOrDefault();

            if (tranacao is null)
                return notaFiscalPagamento;
            
            notaFiscalPagamento.TipoDeOperacao = tranacao.TipoDeOperacao;
            notaFiscalPagamento.TipoIntegracao = tranacao.TipoIntegracao;
            notaFiscalPagamento.BandeiraCartao = tranacao.BandeiraCartao;
            notaFiscalPagamento.CnpjCredenciadora = tranacao.CnpjCredenciadora;
            notaFiscalPagamento.NumeroAutorizacaoOperacaoCartao = tranacao.NumeroAutorizacaoOperacaoCartao;
            
            return notaFiscalPagamento;
        }
        
        /// <summary>
        /// Reads vouchers only for the payment with the highest DocEntry, so with several payments
        /// the earlier payments' vouchers are not read. Each voucher is matched to the company's
        /// card setup by entity id and card id. A voucher without setup throws, naming the SAP
        /// card, when _deveGerarParametrosNfe400 is set, and is skipped otherwise.
        /// </summary>
        private List<NotaFiscalCartoesDoPagamento> GetCardsIncomingPayment(List<IncomingPayment> incomingPayments)
        {
            var docNum = incomingPayments.Max(v => v.DocEntry);
            var vourchers = B1Helper.GetAll<IncomingPaymentCreditVourchers>(this._companySource.CompanyDb,
                new KeyValuePair<string, object>(
                    IncomingPaymentCreditVourchers.FieldsName.DocNum, docNum));

            var cards = new List<NotaFiscalCartoesDoPagamento>();
            
            if (!vourchers.Any())
                return cards;

            foreach (var vourcher in vourchers)
            {
                var card = DBTaxOne.GetAll<CartoesDeCredito.CartoesCredito>(
                        new KeyValuePair<string, object>(
                            CartoesDeCredito.CartoesCredito.FieldsName.EntidadeId, this._companySource.Id),
                        new KeyValuePair<string, object>(
                            CartoesDeCredito.CartoesCredito.FieldsName.CreditCardId, vourcher.CreditCard))
                    .FirstOrDefault();
                
                if (card is null && this._deveGerarParametrosNfe400)
                {
                    var holder =
                        B1Helper.GetAll<CreditCards>(_companySource.CompanyDb,
                            new KeyValuePair<string, object>(CreditCards.FieldsName.CreditCard, vourcher.CreditCard)).FirstOrDefault();

                    throw new Exception($"Não encontrada configuração para o cartão {holder?.CardName}. \nAcesse o Cadastro de Cartões de Crédito.");
                }

                // Stored ids are cast straight to the enums, and each entry carries the voucher's
                // own amount and voucher number.
                if (card != null)
                    cards.Add(new NotaFiscalCartoesDoPagamento
                    {
                        TotalDePagamento = vourcher.CreditSum,
                        TipoDeOperacao = (TipoDaOperacaoEnum)card.TipoOperacaoId,
                        Modalidade = (CartoesDeCredito.CartoesCreditoModalidadeEnum)card.ModalidadeId,
                        TipoIntegracao = (TipoIntegracaoEnum)card.TipoIntegracaoId,
                        BandeiraCartao = (BandeiraCartaoEnum)card.BandeiraOperadoraId,
                        CnpjCredenciadora = card.Cnpj,
                        NumeroAutorizacaoOperacaoCartao = vourcher.VoucherNum
                    });
            }

            return cards;
        }

        /// <summary>
        /// Same as GetCardsIncomingPayment, except that the payment is picked by the highest
        /// DocNum.
        /// </summary>
        private List<NotaFiscalCartoesDoPagamento> GetCardsOutgoingPayment(List<OutgoingPayments> outgoingPayments)
        {
            var docNum = outgoingPayments.Max(v => v.DocNum);
            var vourchers = B1Helper.GetAll<OutgoingPaymentsCreditVouchers>(this._companySource.CompanyDb,
                new KeyValuePair<string, object>(
                    OutgoingPaymentsCreditVouchers.FieldsName.DocNum, docNum));

            var cards = new List<NotaFiscalCartoesDoPagamento>();
            
            if (!vourchers.Any())
                return cards;

            foreach (var vourcher in vourchers)
            {
                var card = DBTaxOne.GetAll<CartoesDeCredito.CartoesCredito>(
                        new KeyValuePair<string, object>(
                            CartoesDeCredito.CartoesCredito.FieldsName.EntidadeId, this._companySource.Id),
                        new KeyValuePair<string, object>(
                            CartoesDeCredito.CartoesCredito.FieldsName.CreditCardId, vourcher.CreditCard))
                    .FirstOrDefault();
                
                if (card is null && this._deveGerarParametrosNfe400)
                {
                    var holder =
                        B1Helper.GetAll<CreditCards>(_companySource.CompanyDb,
                                new KeyValuePair<string, object>(CreditCards.FieldsName.CreditCard, vourcher.CreditCard))
                            .FirstOrDefault();

                    throw new Exception($"Não encontrada configuração para o cartão {holder?.CardName}\nAcesse o Cadastro de Cartões de Crédito.");
                }

                if (card != null)
                    cards.Add(new NotaFiscalCartoesDoPagamento
                    {
                        TotalDePagamento = vourcher.CreditSum,
                        TipoDeOperacao = (TipoDaOperacaoEnum)card.TipoOperacaoId,
                        Modalidade = (CartoesDeCredito.CartoesCreditoModalidadeEnum)card.ModalidadeId,
                        TipoIntegracao = (TipoIntegracaoEnum)card.TipoIntegracaoId,
                        BandeiraCartao = (BandeiraCartaoEnum)card.BandeiraOperadoraId,
                        CnpjCredenciadora = card.Cnpj,
                        NumeroAutorizacaoOperacaoCartao = vourcher.VoucherNum
                    });
            }

            return cards;
        }
    }
}
