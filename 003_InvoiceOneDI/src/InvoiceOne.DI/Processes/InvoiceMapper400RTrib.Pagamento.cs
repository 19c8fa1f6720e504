/*
 * Builds the NF-e 4.00 payment group (pag/detPag) from a NotaFiscal model, decides whether the
 * billing (cobr) tag is emitted, and builds the intermediary group. GetPag is the entry point. It
 * picks one of four paths: per-installment payments, a single no-payment entry, a payment given
 * only by a MeioDePagamento code, or a breakdown by cash, cheque, cards, boleto and transfer.
 * Every path appends detPag entries to one shared TNFeInfNFePag through the AddPagamento
 * overloads. Advances are emitted first and subtracted from the total before the rest is computed.
 * GerarTagCobranca reads nfe.pag.detPag, so it relies on the payment group already being assigned.
 */
using InvoiceOne.DI.Models;
using Nfe_400_RTrib;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.CartoesDeCredito;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Checks run in a fixed order. The opt-out flag wins first. Any item whose IBSCBS CST is
        /// "800" then suppresses the tag, and lines with a null det, imposto or IBSCBS are skipped.
        /// A return with GerarTagCobrEmDevol forces the tag on. Otherwise the tag needs
        /// installments summing above zero and at least one detPag that is not Item90, and then
        /// NfeSemPagamento decides. Example: installments 100 with detPag [Item90, Item01] gives
        /// !NfeSemPagamento.
        /// </summary>
        private static bool GerarTagCobranca(NotaFiscal notaFiscal, TNFeInfNFe nfe)
        {
            if (notaFiscal.Opcoes.NotCreateCobrTag)
                return false;

            if (nfe.det.Where(d => d?.imposto?.IBSCBS?.CST == "800").Any())
                return false;

            // Both operands share GerarTagCobrEmDevol, so the flag applies to either kind of
            // return, outbound or inbound.
            if ((notaFiscal.Opcoes.GerarTagCobrEmDevol && notaFiscal.Opcoes.IsNfDevolucao) ||
                (notaFiscal.Opcoes.GerarTagCobrEmDevol && notaFiscal.Opcoes.IsNfDevolucaoEntrada))
                return true;

            if (notaFiscal.Parcelas.Sum(pC => pC.ValorParcela) > 0)
            {
                // TrueForAll is true on an empty list, so an empty detPag behaves like all-Item90
                // and ends with false.
                if (!nfe.pag.detPag.ToList().TrueForAll(d => d.tPag == EnumExtention.ParseEnumToString(TNFeInfNFePagDetPagTPag.Item90)))
                    return !notaFiscal.Opcoes.NfeSemPagamento;
            }
            return false;
        }

        /// <summary>
        /// The four voucher operation types map straight to Item10 to Item13. Every other operation
        /// type is decided by the card modality.
        /// </summary>
        private TNFeInfNFePagDetPagTPag ObterTipoPag(NotaFiscalCartoesDoPagamento pagamento)
        {
            
               switch (pagamento.TipoDeOperacao)
                {
                    case TipoDaOperacaoEnum.ValeAlimentacao: return TNFeInfNFePagDetPagTPag.Item10;
                    case TipoDaOperacaoEnum.ValeRefeicao: return TNFeInfNFePagDetPagTPag.Item11;
                    case TipoDaOperacaoEnum.ValePresente: return TNFeInfNFePagDetPagTPag.Item12;
                    case TipoDaOperacaoEnum.ValeCombustivel: return TNFeInfNFePagDetPagTPag.Item13;
                    default: return ObterPorModalidade(pagamento);
                }
            
        }

        /// <summary>
        /// Only Debito maps to Item04. Any other modality, including a default value, maps to
        /// Item03.
        /// </summary>
        private TNFeInfNFePagDetPagTPag ObterPorModalidade(NotaFiscalCartoesDoPagamento pagamento)
        {           
                switch (pagamento.Modalidade)
                {
                    case CartoesCreditoModalidadeEnum.Debito:
                        return TNFeInfNFePagDetPagTPag.Item04;
                    default: return TNFeInfNFePagDetPagTPag.Item03;
                }           
        }

        /// <summary>
        /// True only when the method is OutroMeioDePagamento, no totals were recorded, no
        /// MeioDePagamento code is set and at least one installment exists. GetPag then emits
        /// detPag from the duplicates instead of the per-type breakdown.
        /// </summary>
        private bool DeveInformarDuplicada(NotaFiscal notaFiscal)
        {
            return (notaFiscal.Pagamentos.MetodoDePagamento == MetodoDePagamentoEnum.OutroMeioDePagamento &&
                            notaFiscal.Pagamentos.TotalPagamentos == 0 &&
                            string.IsNullOrEmpty(notaFiscal.Pagamentos.MeioDePagamento) &&
                            notaFiscal.Parcelas.Count >= 1);
        }

        /// <summary>
        /// Emits one detPag per PagamentosPorParcela, in input order, after any entries already
        /// present. Values are formatted with two decimals. Empty CNPJ strings become null rather
        /// than empty text.
        /// </summary>
        private TNFeInfNFePag AddPagamento(TNFeInfNFePag pagamento, List<PagamentosPorParcela> pagParcelas, NotaFiscal notaFiscal, decimal vTotalNfe)
        {
            List<TNFeInfNFePagDetPag> listPag = new List<TNFeInfNFePagDetPag>();

            foreach (var item in pagParcelas)
            {
                var detpag = new TNFeInfNFePagDetPag()
                {
                    tPag = item.CodigoPagamento,
                    vPag = item.TotalPagamento.ParseToString(2),
                    CNPJPag = string.IsNullOrEmpty(item?.CnpjPagamento) ? null : item.CnpjPagamento,
                    UFPag = item.UFPagamento,
                    dPag = item.DataPagamento
                };

                // A card group is attached only when the entry has a card. tpIntegra is Item1 for
                // PagamentoIntegradoSistemaEmpresa and Item2 for any other integration type. The
                // acquirer CNPJ is passed through NoSimbols.
                if (item.TemCartao())
                {

                    TNFeInfNFePagDetPagCard card = new TNFeInfNFePagDetPagCard
                    {
                        tpIntegra = item.Cartao.TipoIntegracao == TipoIntegracaoEnum.PagamentoIntegradoSistemaEmpresa ? TNFeInfNFePagDetPagCardTpIntegra.Item1 : TNFeInfNFePagDetPagCardTpIntegra.Item2,
                        CNPJ = StringExtentions.NoSimbols(item.Cartao.CnpjCredenciadora),
                        tBand = GetTNFeInfNFePagCardTBand(item.Cartao.BandeiraCartao),
                        cAut = item.Cartao.NumeroAutorizacaoOperacaoCartao,
                        CNPJReceb = string.IsNullOrEmpty(item?.CnpjRecebimento) ? null : item.CnpjRecebimento,
                        idTermPag = string.IsNullOrEmpty(item?.IdetificadorPagamento) ? null : item.IdetificadorPagamento
                    };
                    detpag.card = card;
                }
                listPag.Add(detpag);
            }

            pagamento.detPag.AddRange(listPag);

            return pagamento;
        }

        private TNFeInfNFePag GetPag(NotaFiscal notaFiscal, bool existeTransferencia)
        {
            var pagamento = new TNFeInfNFePag();
            pagamento.detPag = new List<TNFeInfNFePagDetPag>();

            // totalNfe is a running amount. The advance, tax-only and retained-tax steps below
            // reduce it before the remainder is computed.
            var totalNfe = GetValorNfe(notaFiscal, true);

            var indPag = notaFiscal.Pagamentos.MeioDePagamento == "90";

            // Any one of these is enough to take the no-payment path: a zero total, the
            // NfeSemPagamento option, MeioDePagamento equal to "90", or a transfer flagged by the
            // caller.
            var naoDevePag = (totalNfe == 0 ||
                notaFiscal.Opcoes.NfeSemPagamento) ||
                indPag || existeTransferencia;

            // Explicit per-installment payments take precedence over every other branch, including
            // naoDevePag. Advances are not applied on this path.
            if (notaFiscal.Pagamentos.PagamentosPorParcela.Any())
            {
                return AddPagamento(pagamento, notaFiscal.Pagamentos.PagamentosPorParcela, notaFiscal, totalNfe);
            }
            else if (naoDevePag)
            {
                // NFC-e gets Item99 carrying the full total. NF-e gets Item90 with zero. Passing
                // IsNfce lets a zero NFC-e total through the value guard.
                var tpPag = notaFiscal.Opcoes.IsNfce ? TNFeInfNFePagDetPagTPag.Item99 : TNFeInfNFePagDetPagTPag.Item90;
                var tpValor = notaFiscal.Opcoes.IsNfce ? totalNfe : 0.0m;
                AddPagamento(pagamento, tpValor, tpPag, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);

                return pagamento;
            }
            else if (notaFiscal.Pagamentos.TotalPagamentos == 0 && !string.IsNullOrEmpty(notaFiscal.Pagamentos.MeioDePagamento))
            {
                if (notaFiscal.Adiantamentos.Any())
                {
                    decimal totalAdiantamento = notaFiscal.Adiantamentos.Sum(c => c.TotalAdiantamento);
                    totalNfe -= totalAdiantamento;

                    AddPagamentoComAdiantamento(totalAdiantamento, notaFiscal, pagamento);
                }
                return ObterPagamentoGratuito(notaFiscal, totalNfe, pagamento);
            }
            else
            {
                if (notaFiscal.Adiantamentos.Any())
                {
                    var totalAdiantamento = notaFiscal.Adiantamentos.Sum(c => c.TotalAdiantamento);
                    totalNfe -= totalAdiantamento;

                    AddPagamentoComAdiantamento(totalAdiantamento, notaFiscal, pagamento);
                }

                // With free items, NFC-e adds an Item99 entry worth the product value of the free
                // lines. NF-e adds Item14 with the freight summed over all lines when any line has
                // freight, and otherwise a zero Item90 entry.
                if (notaFiscal.Linhas.Any(c => c.ItemGratuito))
                {
                    if (notaFiscal.Opcoes.IsNfce)
                    {
                        var vPag = notaFiscal.Linhas.Where(c => c.ItemGratuito).Sum(d => d.ValorProduto);
                        AddPagamento(pagamento, vPag, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos);
                    }
                    else
                    {
                        if (notaFiscal.Linhas.Any(c => !c.ValorFrete.IsZeroOrNull()))
                        {
                            var vPag = notaFiscal.Linhas.Sum(c => c.ValorFrete);
                            AddPagamento(pagamento, vPag, TNFeInfNFePagDetPagTPag.Item14, notaFiscal.Pagamentos);
                        }
                        else
                        {
                            AddPagamento(pagamento, 0, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos);
                        }
                    }
                }

                // A tax-only amount adds a zero Item90 entry and is removed from the total, so it
                // is not counted in the Item99 remainder below.
                if (notaFiscal.TotalSoImposto > 0)
                {
                    AddPagamento(pagamento, 0, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos);
                    totalNfe -= notaFiscal.TotalSoImposto;
                }

                if (DeveInformarDuplicada(notaFiscal))
                {
                    return AddPagamento(pagamento, notaFiscal, totalNfe);
                }
                else
                {
                    AddPagamento(pagamento, 0, TNFeInfNFePagDetPagTPag.Item91, notaFiscal.Pagamentos);


                    // Each of these calls adds an entry only when its amount is positive, so
                    // unused payment types produce nothing.
                    AddPagamento(pagamento, notaFiscal.Pagamentos.TotalDinheiro, TNFeInfNFePagDetPagTPag.Item01, notaFiscal.Pagamentos);

                    AddPagamento(pagamento, notaFiscal.Pagamentos.TotalCheque, TNFeInfNFePagDetPagTPag.Item02, notaFiscal.Pagamentos);

                    foreach (var itemCartoesPagamento in notaFiscal.Pagamentos.CartoesDoPagamento)
                    {
                        AddPagamento(pagamento, itemCartoesPagamento, itemCartoesPagamento.TotalDePagamento, ObterTipoPag(itemCartoesPagamento));
                    }

                    AddPagamento(pagamento, notaFiscal.Pagamentos.TotalBoleto, TNFeInfNFePagDetPagTPag.Item15, notaFiscal.Pagamentos);

                    decimal tPixTransfer = notaFiscal.Pagamentos.TotalTransferencia;
                    AddPagamento(pagamento, tPixTransfer, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos);

                    // soma comes from the model's TotalPagamentos, not from the entries just
                    // added.
                    decimal soma = notaFiscal.Pagamentos.TotalPagamentos;

                    // The shortfall is emitted as Item99, but only when no line is free. Example:
                    // total 500 and soma 350 add an Item99 entry of 150.
                    if (totalNfe > soma)
                    {
                        if (notaFiscal.Linhas.All(c => !c.ItemGratuito))
                        {
                            decimal restantePag = totalNfe - soma;
                            AddPagamento(pagamento, restantePag, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos);                            
                        }
                    }

                    // Fallback when nothing was emitted. Outside NFC-e a non-positive total is
                    // still dropped by the guard, so detPag can stay empty.
                    if (!pagamento.detPag.Any())
                    {
                        AddPagamento(pagamento, totalNfe, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
                    }
                
                    return pagamento;
                }
            }
        }

        /// <summary>
        /// If no advance carries payment data, a single Item99 entry holds the whole advance total.
        /// Otherwise the non-null ones are walked in order. The first one with a MeioDePagamento
        /// code emits one entry for the whole advance total, not its own share, and stops the loop.
        /// Advances before it are expanded into cash, cheque, card and boleto entries.
        /// </summary>
        private void AddPagamentoComAdiantamento(decimal totalAdiantamento, NotaFiscal notaFiscal, TNFeInfNFePag pagamento)
        {
            var pagtos = notaFiscal.Adiantamentos.Select(c => c.Pagamentos).ToList();

            if (pagtos.Any(c => c != null))
            {
                foreach (var item in pagtos.Where(c => c != null))
                {
                    if (!string.IsNullOrEmpty(item.MeioDePagamento))
                    {
                        // The text code is parsed into the tPag enum, and its entry carries
                        // totalAdiantamento rather than the advance's own amounts.
                        TNFeInfNFePagDetPagTPag meioDePagamento = EnumExtention.ParseEnumItem<TNFeInfNFePagDetPagTPag>(item.MeioDePagamento);
                        AddPagamento(pagamento, totalAdiantamento, meioDePagamento, item);
                        break;
                    }
                    AddPagamento(pagamento, item.TotalDinheiro, TNFeInfNFePagDetPagTPag.Item01, item);

                    AddPagamento(pagamento, item.TotalCheque, TNFeInfNFePagDetPagTPag.Item02, item);

                    foreach (var itemCartoesPagamento in item.CartoesDoPagamento)
                    {
                        AddPagamento(pagamento, itemCartoesPagamento, itemCartoesPagamento.TotalDePagamento, ObterTipoPag(itemCartoesPagamento));
                    }
                    AddPagamento(pagamento, item.TotalBoleto, TNFeInfNFePagDetPagTPag.Item15, item);
                }
            }
            else
            {
                AddPagamento(pagamento, totalAdiantamento, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos);
            }
        }

        /// <summary>
        /// Returns null unless all of these hold: the NT 2020.006 option is on, an intermediary
        /// CNPJ is set, the recipient is not a foreign operation, indPres is one of Item2, Item3,
        /// Item4 or Item9, and indIntermed is Item1. idCadIntTran is null when empty.
        /// </summary>
        private TNFeInfNFeInfIntermed GetIntermed(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            List<TNFeInfNFeIdeIndPres> indPres = new List<TNFeInfNFeIdeIndPres>() {
                    TNFeInfNFeIdeIndPres.Item2,
                    TNFeInfNFeIdeIndPres.Item3,
                    TNFeInfNFeIdeIndPres.Item4,
                    TNFeInfNFeIdeIndPres.Item9
                };

            if (notaFiscal.Opcoes.DeveConsiderarNt2020006 && !(string.IsNullOrEmpty(notaFiscal.CnpjIntermediador) || notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior()))
            {
                if (indPres.Contains(ide.indPres) && ide.indIntermed == TNFeInfNFeIdeIndIntermed.Item1)
                {
                    TNFeInfNFeInfIntermed intermed = new TNFeInfNFeInfIntermed
                    {
                        CNPJ = notaFiscal.CnpjIntermediador,
                        idCadIntTran = string.IsNullOrEmpty(notaFiscal.IndCadIntermediador) ? null : notaFiscal.IndCadIntermediador
                    };

                    return intermed;
                }                
            }
           return null;
        }

        
        /// <summary>
        /// The MeioDePagamento code is parsed first. Item90 forces the value to zero. Any other
        /// code subtracts retained taxes. Example: 700 with 50 retained leaves 650.
        /// </summary>
        private TNFeInfNFePag ObterPagamentoGratuito(NotaFiscal notaFiscal, decimal vTotalNfe, TNFeInfNFePag pagamento)
        {
            TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag = EnumExtention.ParseEnumItem<TNFeInfNFePagDetPagTPag>(notaFiscal.Pagamentos.MeioDePagamento);
            
            if (tNFeInfNFePagTPag == TNFeInfNFePagDetPagTPag.Item90)
            {
                vTotalNfe = 0;
            }
            else
            {
                vTotalNfe -= notaFiscal.TotalDeImpostosRetidos;
            }

            // Item91 returns a single entry. The AddPagamento overload stores it with vPag 0.00
            // whatever the computed value, and drops it when that value is not positive.
            if (tNFeInfNFePagTPag == TNFeInfNFePagDetPagTPag.Item91)
            {
                AddPagamento(pagamento, vTotalNfe, TNFeInfNFePagDetPagTPag.Item91, notaFiscal.Pagamentos);
                return pagamento;
            }
            
            // Free items under a paying code add an extra zero Item90 entry alongside the real
            // payment.
            if (notaFiscal.Linhas.Any(c => c.ItemGratuito) && tNFeInfNFePagTPag != TNFeInfNFePagDetPagTPag.Item90)
            {
                AddPagamento(pagamento, 0, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos);
            }

            // Retained taxes are shown as a separate Item99 entry only when the option asks for
            // it. In that case the duplicate overload also leaves them out of its comparison base.
            if (notaFiscal.Opcoes.DestacarImpRetidoComoOutros && notaFiscal.TotalDeImpostosRetidos > 0)
            {
                AddPagamento(pagamento, notaFiscal.TotalDeImpostosRetidos, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
             }
            
            // NF-e builds the entry from the installment duplicates using the original code
            // string. NFC-e emits one entry with the parsed code and the reduced total.
            if (!notaFiscal.Opcoes.IsNfce)
            {
                AddPagamento(pagamento, notaFiscal, vTotalNfe, notaFiscal.Pagamentos.MeioDePagamento);
            }
            else
            {
                AddPagamento(pagamento, vTotalNfe, tNFeInfNFePagTPag, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
            }

            return pagamento;
        }



        /// <summary>
        /// Skips non-positive amounts. The card group is added only when the card reports a
        /// credit-card payment. No xPag is set on this path.
        /// </summary>
        private void AddPagamento(TNFeInfNFePag pagamento, NotaFiscalCartoesDoPagamento cartoesDoPagamento, decimal totalDoPagamento, TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag)
        {
            if (totalDoPagamento <= 0) return;

            TNFeInfNFePagDetPag detalhePagamento = new TNFeInfNFePagDetPag()
            {
                tPag = EnumExtention.ParseEnumToString(tNFeInfNFePagTPag),
                vPag = totalDoPagamento.ParseToString(2)
            };

            if (cartoesDoPagamento.TemPagamentoComCartaoDeCredito())
            {
                TNFeInfNFePagDetPagCard card = new TNFeInfNFePagDetPagCard
                {
                    tpIntegra = cartoesDoPagamento.TipoIntegracao == TipoIntegracaoEnum.PagamentoIntegradoSistemaEmpresa ? TNFeInfNFePagDetPagCardTpIntegra.Item1 : TNFeInfNFePagDetPagCardTpIntegra.Item2,
                    CNPJ = StringExtentions.NoSimbols(cartoesDoPagamento.CnpjCredenciadora),
                    tBand = GetTNFeInfNFePagCardTBand(cartoesDoPagamento.BandeiraCartao),
                    cAut = cartoesDoPagamento.NumeroAutorizacaoOperacaoCartao
                };
                detalhePagamento.card = card;
            }
            pagamento.detPag.Add(detalhePagamento);
        }

        private void AddPagamento(TNFeInfNFePag pagamento, decimal totalDoPagamento, TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag, NotaFiscalPagamento notaFiscalPagamento, bool isNfse=false)
        {

            // Non-positive amounts are dropped unless the type is Item90 or the isNfse flag is
            // set. Callers pass IsNfce into that flag so zero NFC-e entries survive.
            if (totalDoPagamento <= 0 && tNFeInfNFePagTPag != TNFeInfNFePagDetPagTPag.Item90 && !isNfse) return;

            // Item91 entries always carry zero, even when a positive amount passed the guard.
            totalDoPagamento = tNFeInfNFePagTPag == TNFeInfNFePagDetPagTPag.Item91 ? 0.0m : totalDoPagamento;            

            TNFeInfNFePagDetPag detPag = new TNFeInfNFePagDetPag()
            {
                tPag = EnumExtention.ParseEnumToString(tNFeInfNFePagTPag),
                xPag = ObterDescPagamento(tNFeInfNFePagTPag, notaFiscalPagamento),
                vPag = totalDoPagamento.ParseToString(2)
            };
            pagamento.detPag.Add(detPag);
        }

        /// <summary>
        /// A description is set only for Item99 and only when the instance's _opcoes, not the
        /// invoice's own options, enable NT 2020.006. It falls back to "Outros" when the model
        /// gives none.
        /// </summary>
        private string ObterDescPagamento(TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag, NotaFiscalPagamento notaFiscalPagamento)
        {
            if (this._opcoes.DeveConsiderarNt2020006 && tNFeInfNFePagTPag == TNFeInfNFePagDetPagTPag.Item99)
            {
                if (string.IsNullOrEmpty(notaFiscalPagamento.DescMeioDePagamento))
                {
                    return "Outros";
                }
                else
                {
                   return notaFiscalPagamento.DescMeioDePagamento;
                }
            }
            return null;
        }

        /// <summary>
        /// The main entry's value is the sum of installment ValorDuplicata, not vTotalNfe. An empty
        /// code string defaults to Item15. For Item99 the description falls back to lowercase
        /// "outros".
        /// </summary>
        private TNFeInfNFePag AddPagamento(TNFeInfNFePag pagamento, NotaFiscal notaFiscal, decimal vTotalNfe, string pagamentoStr = "")
        {
            List<TNFeInfNFePagDetPag> listPag = new List<TNFeInfNFePagDetPag>();

            TNFeInfNFePagDetPagTPag tpPag = string.IsNullOrEmpty(pagamentoStr) ? TNFeInfNFePagDetPagTPag.Item15 : EnumExtention.ParseEnumItem<TNFeInfNFePagDetPagTPag>(pagamentoStr);

            var pagDetPag = new TNFeInfNFePagDetPag()
            {
                tPag = EnumExtention.ParseEnumToString(tpPag),
                vPag = notaFiscal.Parcelas.Sum(c => c.ValorDuplicata).ParseToString(2),
                xPag = (tpPag == TNFeInfNFePagDetPagTPag.Item99) ? (!string.IsNullOrEmpty(notaFiscal.Pagamentos.DescMeioDePagamento) ? notaFiscal.Pagamentos.DescMeioDePagamento : "outros"): null
            };

            listPag.Add(pagDetPag);

            // Retained taxes are added to the comparison base unless they are already emitted
            // separately. Example: duplicates 900, retained 50 and the option off give 950, so a
            // total of 1000 adds an Item99 "Outros" complement of 50.
            decimal TOTAL_VALOR_DUPLICATA = notaFiscal.Opcoes.DestacarImpRetidoComoOutros ? notaFiscal.Parcelas.Sum(c => c.ValorDuplicata) : notaFiscal.Parcelas.Sum(c => c.ValorDuplicata) + notaFiscal.TotalDeImpostosRetidos;
            
            if (vTotalNfe > TOTAL_VALOR_DUPLICATA)
            {
                // As in GetPag, the remainder entry is skipped whenever any line is a free item.
                if (notaFiscal.Linhas.All(c => !c.ItemGratuito))
                {
                    decimal restantePag = vTotalNfe - TOTAL_VALOR_DUPLICATA;
                    TNFeInfNFePagDetPag addComplementoPag = new TNFeInfNFePagDetPag()
                    {
                        tPag = EnumExtention.ParseEnumToString(TNFeInfNFePagDetPagTPag.Item99),
                        xPag = "Outros",
                        vPag = restantePag.ParseToString(2)
                    };
                    listPag.Add(addComplementoPag);
                }
            }

            

            pagamento.detPag.AddRange(listPag);

            return pagamento;
        }
    }
}
