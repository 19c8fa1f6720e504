/*
 * Fills the ICMSTot group by summing per-line amounts of the note at two decimals, then lets later
 * steps overwrite those sums. Debit/credit notes without traditional taxes, and notes that inform
 * the ICMS foreseen in advance payment, get their ICMS fields zeroed. An inbound
 * complement-of-other-bookkeeping note gets zero base, product and note values. The note value
 * comes from GetValorNfe, which picks one of three formulas: adjustment, CIAP/DIFAL adjustment or
 * regular note. Zeroed fields use _decimalForTotal decimals, while computed sums use two.
 */
using InvoiceOne.DI.Models;
using NfeOobj400;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// The order of steps matters. The zeroing helpers and the inbound override run after every
        /// sum is set, so their values replace the computed ones; moving them earlier would let the
        /// sums overwrite them.
        /// </summary>
        private TNFeInfNFeTotalICMSTot GetTotalIcmsTo(NotaFiscal notaFiscal)
        {
            var internalICMSTot = new TNFeInfNFeTotalICMSTot();

            internalICMSTot.vBC = notaFiscal.Linhas.Sum(v => v.Icms.BaseCalculo).ParseToString(2);
            internalICMSTot.vICMS = notaFiscal.Linhas.Sum(v => v.Icms.ValorImposto).ParseToString(2);
            internalICMSTot.vBCST = notaFiscal.Linhas.Sum(v => v.IcmsSt.BaseCalculo).ParseToString(2);
            internalICMSTot.vFCP = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobreza.ValorImposto).ParseToString(2);
            internalICMSTot.vFCPST = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobrezaSt.ValorImposto).ParseToString(2);
            internalICMSTot.vFCPSTRet = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobrezaRetidoSt.ValorImposto).ParseToString(2);

            #region ICMS Monofasico
            // The six monophasic fields stay unset unless monophasic ICMS is enabled.
            if (notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
            {
                internalICMSTot.qBCMono = notaFiscal.Linhas.Sum(v => v.IcmsMonofasico.BaseCalculo).ParseToString(2);
                internalICMSTot.vICMSMono = notaFiscal.Linhas.Sum(v => v.IcmsMonofasico.ValorImposto).ParseToString(2);
                internalICMSTot.qBCMonoReten = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoReten.BaseCalculo).ParseToString(2);
                internalICMSTot.vICMSMonoReten = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoReten.ValorImposto).ParseToString(2);
                internalICMSTot.qBCMonoRet = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoRet.BaseCalculo).ParseToString(2);
                internalICMSTot.vICMSMonoRet = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoRet.ValorImposto).ParseToString(2);
            }
            #endregion ICMS Monofasico

            internalICMSTot.vST = notaFiscal.Linhas.Sum(v => v.IcmsSt.ValorImposto).ParseToString(2);
            // vProd is zero for compensation and adjustment notes; see GetTotalProd.
            internalICMSTot.vProd = GetTotalProd(notaFiscal);
            internalICMSTot.vFrete = notaFiscal.Linhas.Sum(v => v.ValorFrete).ParseToString(2);
            internalICMSTot.vSeg = notaFiscal.Linhas.Sum(v => v.ValorSeguro).ParseToString(2);
            internalICMSTot.vDesc = notaFiscal.Linhas.Sum(v => v.ValorDesconto).ParseToString(2);
            internalICMSTot.vII = notaFiscal.Linhas.Sum(v => v.Ii.ValorImposto).ParseToString(2);
            // IPI, PIS and COFINS exclude service items, whereas freight, insurance, discount, II,
            // IPI devolution and other amounts include every line.
            internalICMSTot.vIPI = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Ipi.ValorImposto).ParseToString(2);
            internalICMSTot.vIPIDevol = notaFiscal.Linhas.Sum(v => v.ValIpiDevol).ParseToString(2);
            internalICMSTot.vPIS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Pis.ValorImposto).ParseToString(2);
            internalICMSTot.vCOFINS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto).ParseToString(2);
            internalICMSTot.vOutro = notaFiscal.Linhas.Sum(v => v.ValorOutros).ParseToString(2);

            var valorNfe = GetValorNfe(notaFiscal);
            internalICMSTot.vNF = valorNfe.ParseToString(2);

            // The approximate tax total is written only for transparency-law notes, either for
            // consumer recipients or when highlighting applies to all customers. It is skipped
            // when vTotTrib generation is turned off, and a zero total leaves it null.
            var highlightTaxValues = notaFiscal.Opcoes.IsLeiTransparencia && (notaFiscal.Opcoes.HighlightTaxForAllCustomers || notaFiscal.Destinatario.FiscalIds.IsConsumidor());
            if (!notaFiscal.Opcoes.NaoGerarTagvTotTrib && highlightTaxValues)
            {
                var valorTotalImpostosFederais = notaFiscal.Linhas.Sum(c => c.ValorTotalImpostosTributados);
                internalICMSTot.vTotTrib = valorTotalImpostosFederais == 0 ? null : valorTotalImpostosFederais.ParseToString(2);
            }

            // Only lines flagged with ICMS relief contribute to vICMSDeson.
            var totalIcmsDesonerado = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracao).Sum(v => v.Icms.ValorDesoneracao);
            internalICMSTot.vICMSDeson = totalIcmsDesonerado.ParseToString(2);

            VerificarImpostosNotasDebitoCredito(notaFiscal, internalICMSTot);
            RemoverIcmsSubstituidoPeloPrevisto(notaFiscal, internalICMSTot);

            // Interstate poverty-fund and destination/sender shares are written only when their
            // sum is positive, so zero or negative totals leave the tags unset.
            if (notaFiscal.Opcoes.InformarIcmsOperacaoInterestadual)
            {
                var totalIcmsFundoCombatePobreza = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza);
                if (totalIcmsFundoCombatePobreza > 0)
                {
                    internalICMSTot.vFCPUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza).ParseToString(2);
                }

                var totalIcmsPartilhaUfDestinatario = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario);
                if (totalIcmsPartilhaUfDestinatario > 0)
                {
                    internalICMSTot.vICMSUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario).ParseToString(2);
                }

                var totalIcmsPartilhaUfRemetente = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente);
                if (totalIcmsPartilhaUfRemetente > 0)
                {
                    internalICMSTot.vICMSUFRemet = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente).ParseToString(2);
                }
            }

            // For inbound complement notes of other bookkeeping, base, product and note values are
            // forced to zero as the last step.
            if (notaFiscal.Opcoes.IsNFeComplementoOutrasEscrituracao && notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada)
            {
                internalICMSTot.vBC = 0m.ParseToString(this._decimalForTotal);
                internalICMSTot.vProd = 0m.ParseToString(this._decimalForTotal);
                internalICMSTot.vNF = 0m.ParseToString(this._decimalForTotal);
            }

            return internalICMSTot;
        }

        /// <summary>
        /// Acts only when all three hold: the note is a debit or credit note, the option not to
        /// generate taxes for such notes is on, and the note does not allow traditional taxes. It
        /// then clears vTotTrib and zeroes the ICMS totals. It also zeroes IPI (with vIPIDevol) and
        /// PIS/COFINS, unless the note permits each of them.
        /// </summary>
        private void VerificarImpostosNotasDebitoCredito(NotaFiscal notaFiscal, TNFeInfNFeTotalICMSTot icmsTot)
        {
            if (notaFiscal.EhDebitoOuCredito == false)
                return;

            if (notaFiscal.Opcoes.NaoGerarImpostosNotasDebitoCredito == false)
                return;

            if (notaFiscal.PermiteImpostosTradicionaisNaNotaDebitoCredito())
                return;

            icmsTot.vTotTrib = null;

            ZerarTotaisDoIcms(icmsTot);

            if (notaFiscal.PermiteIpiNaNotaDebitoCredito() == false)
            {
                icmsTot.vIPI = 0m.ParseToString(_decimalForTotal);
                icmsTot.vIPIDevol = 0m.ParseToString(_decimalForTotal);
            }

            if (notaFiscal.PermitePisCofinsNaNotaDebitoCredito() == false)
            {
                icmsTot.vPIS = 0m.ParseToString(_decimalForTotal);
                icmsTot.vCOFINS = 0m.ParseToString(_decimalForTotal);
            }
        }

        /// <summary>
        /// When the note informs the ICMS foreseen in advance payment, the ICMS totals are zeroed.
        /// If monophasic ICMS is in use, the six monophasic quantities and values are zeroed as
        /// well.
        /// </summary>
        private void RemoverIcmsSubstituidoPeloPrevisto(NotaFiscal notaFiscal, TNFeInfNFeTotalICMSTot icmsTot)
        {
            if (notaFiscal.InformaIcmsPrevistoNoPagamentoAntecipado() == false)
                return;

            ZerarTotaisDoIcms(icmsTot);

            if (notaFiscal.Opcoes.ConsiderarIcmsMonofasico == false)
                return;

            icmsTot.qBCMono = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMono = 0m.ParseToString(_decimalForTotal);
            icmsTot.qBCMonoReten = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMonoReten = 0m.ParseToString(_decimalForTotal);
            icmsTot.qBCMonoRet = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMonoRet = 0m.ParseToString(_decimalForTotal);
        }

        /// <summary>
        /// Zeroes the eight ICMS base and value fields shared by both clearing paths; IPI, PIS,
        /// COFINS, product and note values are left untouched.
        /// </summary>
        private void ZerarTotaisDoIcms(TNFeInfNFeTotalICMSTot icmsTot)
        {
            icmsTot.vBC = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMS = 0m.ParseToString(_decimalForTotal);
            icmsTot.vBCST = 0m.ParseToString(_decimalForTotal);
            icmsTot.vFCP = 0m.ParseToString(_decimalForTotal);
            icmsTot.vFCPST = 0m.ParseToString(_decimalForTotal);
            icmsTot.vFCPSTRet = 0m.ParseToString(_decimalForTotal);
            icmsTot.vST = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSDeson = 0m.ParseToString(_decimalForTotal);
        }

        /// <summary>
        /// Zero for ICMS-ST compensation, adjustment and CIAP/DIFAL adjustment notes. Otherwise it
        /// sums ValorProduto over lines that are neither services nor excluded from the total.
        /// </summary>
        private string GetTotalProd(NotaFiscal notaFiscal)
        {
            if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt || notaFiscal.Opcoes.IsNfeAjuste || notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
                return 0m.ParseToString(2);

            return notaFiscal.Linhas.Where(v => !v.IsServiceItem() && !v.NaoCompoeValorTotal()).Sum(v => v.ValorProduto).ParseToString(2);
        }

        /// <summary>
        /// Regular notes use ValorTotalNf plus PIS/COFINS-ST not included in the price, minus the
        /// product value of excluded lines and the ICMS relief from withheld tax. For example, a
        /// total of 1000, PIS/COFINS-ST of 30, excluded products of 200 and relief of 50 give 1000
        /// + 30 - 250 = 780. With totalParcela, excluded lines also subtract their IPI, freight,
        /// other and insurance amounts.
        /// </summary>
        private decimal GetValorNfe(NotaFiscal notaFiscal, bool totalParcela = false)
        {
            var valorTotalPisCofinsSt = ObterTotalPisCofinsSt(notaFiscal);
            var valorNfePadrao = notaFiscal.Linhas.Sum(v => v.ValorFrete) +
                             notaFiscal.Linhas.Sum(v => v.ValorOutros) +
                             notaFiscal.Linhas.Sum(v => v.ValorSeguro);

            var valorLinhaNaoComposto = notaFiscal.Linhas.Where(v => v.NaoCompoeValorTotal()).Sum(v => totalParcela ? v.ValorProduto + v.Ipi.ValorImposto + v.ValorFrete + v.ValorOutros + v.ValorSeguro : v.ValorProduto);
            var totalIcmsDesonerado = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracaoPorImpostoRetido).Sum(c => c.Icms.ValorDesoneracao);

            // The CIAP/DIFAL test comes before the adjustment test. A note with both flags
            // therefore uses freight, other and insurance plus all IPI.
            if (notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
                return valorNfePadrao + notaFiscal.Linhas.Sum(c => c.Ipi.ValorImposto);

            var valorNfeNaoComposto = valorLinhaNaoComposto + totalIcmsDesonerado;

            if (notaFiscal.Opcoes.IsNfeAjuste == false)
                return notaFiscal.ValorTotalNf + valorTotalPisCofinsSt - valorNfeNaoComposto;

            // Other adjustment notes use the same freight, other and insurance base plus the IPI
            // that ObterTotalJuste selects.
            var totalJuste = this.ObterTotalJuste(valorNfePadrao, notaFiscal);
            return totalJuste;
        }

        private decimal ObterTotalJuste(decimal valorNfeAjust, NotaFiscal notaFiscal)
        {
            // Only IPI that is neither included in the price nor exempt is added to the adjustment
            // base.
            var valorIpiIncluso = notaFiscal.Linhas.Where(c => c.Ipi.InclusoNoPreco == false && c.Ipi.Isento == false).Sum(v => v.Ipi.ValorImposto);

            var valorTotalAjuste = valorNfeAjust + valorIpiIncluso;

            return valorTotalAjuste;
        }

        /// <summary>
        /// Returns 0 unless the technical-note option is on. It then sums PIS-ST and COFINS-ST over
        /// lines where the tax is neither included in the price nor exempt.
        /// </summary>
        private decimal ObterTotalPisCofinsSt(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.ConsiderarNotaTecnica2020005v1)
                return 0;

            var totalPisStNaoIncluso = notaFiscal.Linhas.Where(c => c.PisSt.InclusoNoPreco == false && c.PisSt.Isento == false).Sum(v => v.PisSt.ValorImposto);
            var totalCofinsStNaoIncluso = notaFiscal.Linhas.Where(c => c.CofinsSt.InclusoNoPreco == false && c.CofinsSt.Isento == false).Sum(v => v.CofinsSt.ValorImposto);

            var valorTotalPisCofinsSt = totalPisStNaoIncluso + totalCofinsStNaoIncluso;

            return valorTotalPisCofinsSt;
        }
    }
}
