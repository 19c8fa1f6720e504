/*
 * Fills the collection and payment parts of an NFe 4.00 being mapped: the detPag payment entries,
 * the change amount, the cobr invoice and its duplicates, and the technical responsible block.
 * GetPag picks a single route to decide which detPag entries to emit. ValidarPagamento then drops
 * groups made only of Item90 entries when other means are also present. CalcularTroco merges every
 * group into one and may set vTroco against the vNF total. GerarTagCobranca reads the nfe det and
 * pag arrays, so GetCobr needs them filled first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InvoiceOne.DI.Models;
using NfeOobj400;
using SAPbobsCOM;
using TaxOne.Comum;
using TaxOne.DI.CartoesDeCredito;
using TaxOne.Dominio.Arquivos;
using TaxOne.Tipos;
using IInvoiceMapper = InvoiceOne.DI.Models.IInvoiceMapper;

namespace InvoiceOne.DI.Processes
{
	public partial class InvoiceMapper400 : IInvoiceMapper
	{
        #region Cobranca e troco - IVA

        /// <summary>
        /// Rebuilds nfe.pag as exactly one group holding every detPag entry from all existing
        /// groups. It sets vPag to their sum and, when the option is on, sets vTroco.
        /// </summary>
        private void CalcularTroco(TNFeInfNFe nfe)
        {
            if (nfe.pag?.Count() <= 0)
                return;

            TNFeInfNFePag pag = new TNFeInfNFePag();
            List<TNFeInfNFePagDetPag> detPag = new List<TNFeInfNFePagDetPag>();

            // Groups with a null or empty detPag add nothing. Their own vPag, vTroco and card
            // fields are not carried into the merged group.
            foreach (var item in nfe.pag)
            {
                if (item?.detPag != null && item.detPag?.Count() > 0)
                {
                    detPag.AddRange(item.detPag);
                }
            }

            // When no entries were found, nfe.pag is left as it was instead of being replaced by
            // an empty group.
            if (!detPag.Any())
                return;

            pag.detPag = detPag.ToArray();

            // The sum is taken from the already-formatted vPag strings of the entries. pag.vPag is
            // written with two decimals.
            var vPag = pag.detPag.Sum(c => c.vPag.ParseDecimalXml());
            pag.vPag = vPag.ParseToString(2);

            // When the change tag is off, the merged group still replaces nfe.pag, just without
            // vTroco.
            if (!_setting.InformarTagValorTroco)
            {
                nfe.pag = new List<TNFeInfNFePag> { pag }.ToArray();
                return;
            }

            // This is a nullable decimal. If total or ICMSTot is missing it is null, the
            // comparison below is false, and no change is written.
            var vTotal = nfe?.total?.ICMSTot?.vNF.ParseDecimalXml();

            // Example: entries of 60.00 and 50.00 sum to 110.00. With vNF 95.50, vTroco is 14.50.
            // An exact or short payment leaves vTroco unset.
            if (vPag > vTotal)
            {
                var vTroco = vPag - vTotal;
                pag.vTroco = vTroco?.ParseToString(2);
            }

            nfe.pag = new List<TNFeInfNFePag> { pag }.ToArray();
        }

        /// <summary>
        /// This runs only when NaoGerarTpagSemPagamento is set and the note is not an NFC-e. It
        /// changes nfe.pag only when an Item90 entry is mixed with some other payment type.
        /// </summary>
        private void ValidarPagamento(NotaFiscal notaFiscal, TNFeInfNFe nfe)
        {
            if (!notaFiscal.Opcoes.NaoGerarTpagSemPagamento)
                return;

            if (notaFiscal.Opcoes.IsNfce)
                return;

            if (nfe.pag.Any(x => x.detPag.Any(c => c.tPag == TNFeInfNFePagDetPagTPag.Item90)))
            {
                if (nfe.pag.Any(x => x.detPag.Any(c => c.tPag != TNFeInfNFePagDetPagTPag.Item90)))
                {
                    // A group survives when any of its entries is not Item90. A group that mixes
                    // Item90 with other types keeps its Item90 entries. The kept groups are copied
                    // field by field into new TNFeInfNFePag objects.
                    var pag = nfe.pag
                        .Where(x => x.detPag.Any(c => c.tPag != TNFeInfNFePagDetPagTPag.Item90))
                        .Select(pag => new TNFeInfNFePag
                        {
                            tPag = pag.tPag,
                            tPagSpecified = pag.tPagSpecified,
                            vPag = pag.vPag,
                            card = pag.card,
                            detPag = pag.detPag,
                            vTroco = pag.vTroco
                        })
                        .ToArray();
                    nfe.pag = pag;
                }
            }
        }

        /// <summary>
        /// Returns null, and so no technical responsible block, unless EnviarRespTecnico is set.
        /// The CSRT fields are added only when PreencherCsrtRespTecnico is also set.
        /// </summary>
        private TInfRespTec GetRespTec(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.EnviarRespTecnico)
                return null;

            TInfRespTec respTec = new TInfRespTec
            {
                CNPJ = "00000000000000",
                xContato = "Contato Exemplo",
                email = "suporte@fornecedor.example",
                fone = "0000000000"
            };
            if (!notaFiscal.Opcoes.PreencherCsrtRespTecnico)
                return respTec;

            // The CSRT identifier is fixed at "1". It is set together with the hash below.
            respTec.idCSRT = "1";
            respTec.hashCSRT = ObterHashCsrt(notaFiscal);

            return respTec;
        }

        private byte[] ObterHashCsrt(NotaFiscal notaFiscal)
        {
            // The SHA-1 of the access key. A null key is hashed as an empty string. The Base64
            // round trip returns a new array with the same bytes.
            return Convert.FromBase64String(Convert.ToBase64String(HashServiceComparer.GetHashSha1(notaFiscal.ChaveNfe ?? "")));
        }

        /// <summary>
        /// Returns null when GerarTagCobranca says no. Otherwise it builds fat from the note totals
        /// and one dup for each installment.
        /// </summary>
        private TNFeInfNFeCobr GetCobr(NotaFiscal notaFiscal, TNFeInfNFe nfe)
        {
            if (!GerarTagCobranca(notaFiscal, nfe))
                return null;

            // With ConsiderarNotaTecnica2025v001 set, a single installment due on the issue date
            // suppresses cobr. For example, one installment due on the same day as issue gives
            // null, while a due date one day later keeps the tag.
            if (notaFiscal.Parcelas.Count == 1 && notaFiscal.Parcelas.Max(c => c.DataVencimento.Date) == notaFiscal.DataEmissaoNfe.Date && notaFiscal.Opcoes.ConsiderarNotaTecnica2025v001)
                return null;

            TNFeInfNFeCobr cobr = new TNFeInfNFeCobr();
            cobr.fat = new TNFeInfNFeCobrFat();

            cobr.fat.nFat = (notaFiscal.NumeroNf).ToString(CultureInfo.InvariantCulture);
            // vOrig is the document total, while vDesc and vLiq are sums over the installments.
            // vLiq therefore need not equal vOrig minus vDesc.
            cobr.fat.vOrig = notaFiscal.DocTotal.ParseToString(2);
            var desconto = notaFiscal.Parcelas.Sum(pC => pC.ValorDesconto);
            cobr.fat.vDesc = desconto.ParseToString(2);
            var valorLiquido = notaFiscal.Parcelas.Sum(pC => pC.ValorParcela);
            cobr.fat.vLiq = valorLiquido.ParseToString(2);

            var dup = new List<TNFeInfNFeCobrDup>();

            // Duplicates are listed in installment-number order, whatever order Parcelas holds.
            foreach (var parcela in notaFiscal.Parcelas.OrderBy(pC => pC.NumParcela))
            {
                TNFeInfNFeCobrDup duplicata = new TNFeInfNFeCobrDup();

                duplicata.nDup = parcela.NumeroDuplicata;
                // Due dates are written as yyyy-MM-dd with no time part.
                duplicata.dVenc = parcela.DataVencimento.ToString("yyyy-MM-dd");
                duplicata.vDup = parcela.ValorDuplicata.ParseToString(2);

                dup.Add(duplicata);
            }

            cobr.dup = dup.ToArray();

            return cobr;
        }

        /// <summary>
        /// The checks run in priority order. The option NotCreateCobrTag is checked first, then any
        /// item with IBSCBS CST "800", then the return-note override, and finally a positive
        /// installment total with at least one payment entry other than Item90.
        /// </summary>
        private static bool GerarTagCobranca(NotaFiscal notaFiscal, TNFeInfNFe nfe)
        {
            if (notaFiscal.Opcoes.NotCreateCobrTag)
                return false;

            // A single det line with CST "800" is enough to block the tag, even when the
            // return-note options would force it.
            if (nfe.det.Where(d => d?.imposto?.IBSCBS?.CST == "800")
                     .Any())
            {
                return false;
            }

            // GerarTagCobrEmDevol forces the tag only for an outgoing or incoming return note,
            // without looking at installments or payments.
            if (notaFiscal.Opcoes.GerarTagCobrEmDevol && notaFiscal.Opcoes.IsNfDevolucao
                || notaFiscal.Opcoes.GerarTagCobrEmDevol && notaFiscal.Opcoes.IsNfDevolucaoEntrada)
                return true;

            if (notaFiscal.Parcelas.Sum(pC => pC.ValorParcela) > decimal.Zero)
            {
                // If every entry in every pag group is Item90, there is no tag. When some entry
                // differs, the result is the inverse of NfeSemPagamento.
                if (!nfe.pag.ToList().All(c => c.detPag.ToList().TrueForAll(d => d.tPag == TNFeInfNFePagDetPagTPag.Item90)))
                {
                    return !notaFiscal.Opcoes.NfeSemPagamento;
                }
            }

            return false;
        }

        /// <summary>
        /// Voucher and Pix operation types map straight to their tPag codes. Every other type falls
        /// through to the card modality.
        /// </summary>
        private TNFeInfNFePagDetPagTPag ObterTipoPag(NotaFiscalCartoesDoPagamento pagamento)
        {
            switch (pagamento.TipoDeOperacao)
            {
                case TipoDaOperacaoEnum.ValeAlimentacao:
                    return TNFeInfNFePagDetPagTPag.Item10;
                case TipoDaOperacaoEnum.ValeRefeicao:
                    return TNFeInfNFePagDetPagTPag.Item11;
                case TipoDaOperacaoEnum.ValePresente:
                    return TNFeInfNFePagDetPagTPag.Item12;
                case TipoDaOperacaoEnum.ValeCombustivel:
                    return TNFeInfNFePagDetPagTPag.Item13;
                case TipoDaOperacaoEnum.Pix:
                    return TNFeInfNFePagDetPagTPag.Item17;

                default:
                    return ObterPorModalidade(pagamento);
            }
        }

        /// <summary>
        /// Debit modality gives Item04. Every other modality, credit included, gives Item03.
        /// </summary>
        private TNFeInfNFePagDetPagTPag ObterPorModalidade(NotaFiscalCartoesDoPagamento pagamento)
        {
            switch (pagamento.Modalidade)
            {
                case CartoesCreditoModalidadeEnum.Debito:
                    return TNFeInfNFePagDetPagTPag.Item04;
                default:
                    return TNFeInfNFePagDetPagTPag.Item03;
            }
        }

        /// <summary>
        /// True only for the other-payment-method case with a zero payment total, no meio de
        /// pagamento code and at least one installment. GetPag then emits the payments through the
        /// duplicate-based AddPagamento overload.
        /// </summary>
        private bool DeveInformarDuplicada(NotaFiscal notaFiscal)
        {
            return notaFiscal.Pagamentos.MetodoDePagamento == MetodoDePagamentoEnum.OutroMeioDePagamento
                && notaFiscal.Pagamentos.TotalPagamentos == decimal.Zero
                && string.IsNullOrEmpty(notaFiscal.Pagamentos.MeioDePagamento)
                && notaFiscal.Parcelas.Count >= 1;
        }

        /// <summary>
        /// Adiciona no objeto TNFeInfNFePag o pagamento informado.
        /// </summary>
        /// <param name="pagamentos">retorna o TNFeInfNFePag tratado.</param>
        /// <param name="pagParcelas">pagamentos por parcelas.</param>
        /// <returns>retorna objeto preenchido.</returns>
        private TNFeInfNFePag[] AddPagamento(List<TNFeInfNFePag> pagamentos, List<PagamentosPorParcela> pagParcelas, NotaFiscal notaFiscal, decimal vTotalNfe)
        {
            // All installment payments go into one new pag group, which is appended to the
            // caller's list. The returned array is a copy of that whole list.
            List<TNFeInfNFePagDetPag> detPagList = new List<TNFeInfNFePagDetPag>();

            foreach (var pagamento in pagParcelas)
            {
                TNFeInfNFePagDetPag detPag = new TNFeInfNFePagDetPag
                {
                    tPag = pagamento.CodigoPagamento.ParseEnumItem<TNFeInfNFePagDetPagTPag>("tPag", "", ""),
                    vPag = pagamento.TotalPagamento.ParseToString(2),
                    CNPJPag = string.IsNullOrEmpty(pagamento?.CnpjPagamento) ? null : pagamento.CnpjPagamento,
                    UFPag = pagamento.UFPagamento,
                    dPag = pagamento.DataPagamento
                };

                // Card data is attached only when TemCartao reports a card. The credentialing CNPJ
                // is passed through NoSimbols, and tBandSpecified is set so that tBand is
                // serialized.
                if (pagamento.TemCartao())
                {
                    TNFeInfNFePagDetPagCard card = new TNFeInfNFePagDetPagCard
                    {
                        tpIntegra = pagamento.Cartao.TipoIntegracao == TipoIntegracaoEnum.PagamentoIntegradoSistemaEmpresa
                            ? TNFeInfNFePagDetPagCardTpIntegra.Item1
                            : TNFeInfNFePagDetPagCardTpIntegra.Item2,
                        CNPJ = pagamento.Cartao.CnpjCredenciadora.NoSimbols(),
                        tBandSpecified = true,
                        tBand = GetTNFeInfNFePagCardTBand(pagamento.Cartao.BandeiraCartao),
                        cAut = pagamento.Cartao.NumeroAutorizacaoOperacaoCartao,
                        CNPJReceb = string.IsNullOrEmpty(pagamento?.CnpjRecebimento) ? null : pagamento.CnpjRecebimento,
                        idTermPag = string.IsNullOrEmpty(pagamento?.IdetificadorPagamento) ? null : pagamento.IdetificadorPagamento
                    };

                    detPag.card = card;
                }

                detPagList.Add(detPag);
            }

            var pag = new TNFeInfNFePag
            {
                detPag = detPagList.ToArray()
            };

            pagamentos.Add(pag);

            return pagamentos.ToArray();
        }

        /// <summary>
        /// Chooses one route for the payment entries, in this order: installment payments, then the
        /// no-payment case, then a zero total with a meio de pagamento code, then the general
        /// breakdown by means. Each earlier route returns before the later ones are tried.
        /// </summary>
        private TNFeInfNFePag[] GetPag(NotaFiscal notaFiscal, bool existeTransferencia)
        {
            List<TNFeInfNFePag> pagamentos = new List<TNFeInfNFePag>();

            // vTotalNfe is reduced below by advances and by TotalSoImposto before it is compared
            // with the recorded payments.
            decimal vTotalNfe = GetValorNfe(notaFiscal, true);
            bool pagamentoSemPagamentoDoRo = notaFiscal.Pagamentos.MeioDePagamento == "90";

            // Any one condition makes the note count as unpaid: a zero total, the NfeSemPagamento
            // option, a "90" meio de pagamento, or a transfer flagged by the caller.
            bool nfSemPagamento = vTotalNfe == decimal.Zero
                ||
                notaFiscal.Opcoes.NfeSemPagamento
                ||
                pagamentoSemPagamentoDoRo
                ||
                existeTransferencia;

            // Installment payments win even over the unpaid conditions. They are emitted exactly
            // as recorded.
            if (notaFiscal.Pagamentos.PagamentosPorParcela.Any())
            {
                return AddPagamento(pagamentos, notaFiscal.Pagamentos.PagamentosPorParcela, notaFiscal, vTotalNfe);
            }

            // An unpaid NFC-e gets one Item99 entry for the full total. Any other model gets one
            // zero-valued Item90 entry.
            if (nfSemPagamento)
            {
                if (notaFiscal.Opcoes.IsNfce)
                {
                    AddPagamento(pagamentos, vTotalNfe, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
                    return pagamentos.ToArray();
                }

                AddPagamento(pagamentos, decimal.Zero, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos, false);
                return pagamentos.ToArray();
            }

            // With no recorded payments but a meio de pagamento code, advances are first emitted
            // and subtracted. ObterPagamentoGratuito then builds the rest from the reduced total.
            if (notaFiscal.Pagamentos.TotalPagamentos == decimal.Zero && !string.IsNullOrEmpty(notaFiscal.Pagamentos.MeioDePagamento))
            {
                if (notaFiscal.Adiantamentos.Any())
                {
                    var totalAdiantamento = notaFiscal.Adiantamentos.Sum(c => c.TotalAdiantamento);
                    vTotalNfe = vTotalNfe - totalAdiantamento;
                    AddPagamentoComAdiantamento(totalAdiantamento, notaFiscal, pagamentos);
                }

                return ObterPagamentoGratuito(notaFiscal, vTotalNfe, pagamentos);
            }

            // Advances are emitted first and subtracted. For example, a 500.00 total with 200.00
            // of advances leaves 300.00 to match against the other payments below.
            if (notaFiscal.Adiantamentos.Any())
            {
                var totalAdiantamento = notaFiscal.Adiantamentos.Sum(c => c.TotalAdiantamento);
                vTotalNfe = vTotalNfe - totalAdiantamento;
                AddPagamentoComAdiantamento(totalAdiantamento, notaFiscal, pagamentos);
            }

            // Free items add one extra entry. On an NFC-e it is Item99 for the value of the free
            // items. Otherwise it is Item14 for the summed freight when any line has freight, or
            // else a zero Item90.
            if (notaFiscal.Linhas.Any(c => c.ItemGratuito))
            {
                if (notaFiscal.Opcoes.IsNfce)
                {
                    decimal vPag = notaFiscal.Linhas
                        .Where(c => c.ItemGratuito)
                        .Sum(d => d.ValorProduto);

                    AddPagamento(pagamentos, vPag, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, false);
                }
                else if (notaFiscal.Linhas.Any(c => !c.ValorFrete.IsZeroOrNull()))
                {
                    AddPagamento(pagamentos, notaFiscal.Linhas.Sum(c => c.ValorFrete), TNFeInfNFePagDetPagTPag.Item14, notaFiscal.Pagamentos, false);
                }
                else
                {
                    AddPagamento(pagamentos, decimal.Zero, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos, false);
                }
            }

            // A tax-only amount adds a zero Item90 entry, and the amount is removed from the total
            // before the remainder check.
            if (notaFiscal.TotalSoImposto > decimal.Zero)
            {
                AddPagamento(pagamentos, decimal.Zero, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos, false);
                vTotalNfe = vTotalNfe - notaFiscal.TotalSoImposto;
            }

            // This returns straight away, so none of the fixed entries below are added.
            if (DeveInformarDuplicada(notaFiscal))
            {
                return AddPagamento(pagamentos, notaFiscal, vTotalNfe, "");
            }

            // Each means is passed in a fixed order. Item91 is zero-valued, followed by cash,
            // cheque, each card with the type from ObterTipoPag, boleto and transfer.
            AddPagamento(pagamentos, decimal.Zero, TNFeInfNFePagDetPagTPag.Item91, notaFiscal.Pagamentos, false);
            AddPagamento(pagamentos, notaFiscal.Pagamentos.TotalDinheiro, TNFeInfNFePagDetPagTPag.Item01, notaFiscal.Pagamentos, false);
            AddPagamento(pagamentos, notaFiscal.Pagamentos.TotalCheque, TNFeInfNFePagDetPagTPag.Item02, notaFiscal.Pagamentos, false);

            foreach (var cartao in notaFiscal.Pagamentos.CartoesDoPagamento)
            {
                AddPagamento(pagamentos, cartao, cartao.TotalDePagamento, ObterTipoPag(cartao));
            }

            AddPagamento(pagamentos, notaFiscal.Pagamentos.TotalBoleto, TNFeInfNFePagDetPagTPag.Item15, notaFiscal.Pagamentos, false);

            var totalTransferencia = notaFiscal.Pagamentos.TotalTransferencia;

            AddPagamento(pagamentos, totalTransferencia, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, false);

            var totalPagamento = notaFiscal.Pagamentos.TotalPagamentos;

            // Any shortfall not covered by recorded payments is emitted as Item99, unless the note
            // has free items. For example, a 150.00 total against 120.00 recorded adds 30.00.
            if (vTotalNfe > totalPagamento)
            {
                if (notaFiscal.Linhas.All(c => !c.ItemGratuito))
                {
                    decimal vPag = vTotalNfe - totalPagamento;
                    AddPagamento(pagamentos, vPag, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, false);
                }
            }

            // When no route added anything, the note still gets one Item99 entry for the remaining
            // total, so the returned array is never empty.
            if (!pagamentos.Any())
            {
                AddPagamento(pagamentos, vTotalNfe, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
            }

            return pagamentos.ToArray();
        }

        #endregion
    }
}
