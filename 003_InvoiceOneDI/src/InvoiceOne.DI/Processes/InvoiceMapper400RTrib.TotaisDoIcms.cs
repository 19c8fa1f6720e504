/*
 * Fills the ICMS totals group by summing per-line tax and value fields, then overwrites parts of
 * it for special note kinds. GetTotalIcmsTo computes every sum first. It then runs the
 * debit/credit-note and prepaid-ICMS adjustments, which zero values already set, so they must come
 * after the sums. The interstate sharing fields and the inbound-complement zeroing come last.
 * vProd and vNF come from GetTotalProd and GetValorNfe, which depend on the note's adjustment and
 * reimbursement options. The sums are formatted with two digits, while the zeros written by the
 * adjustments use _decimalForTotal.
 */
using System.Linq;
using Nfe_400_RTrib;
using TaxOne.Tipos;
using InvoiceOne.DI.Models;


namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        private TNFeInfNFeTotalICMSTot GetTotalIcmsTo(NotaFiscal notaFiscal)
        {
            var icmsTot = new TNFeInfNFeTotalICMSTot();

            icmsTot.vBC = notaFiscal.Linhas.Sum(v => v.Icms.BaseCalculo).ParseToString(2);
            icmsTot.vICMS = notaFiscal.Linhas.Sum(v => v.Icms.ValorImposto).ParseToString(2);
            icmsTot.vBCST = notaFiscal.Linhas.Sum(v => v.IcmsSt.BaseCalculo).ParseToString(2);

            icmsTot.vFCP = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobreza.ValorImposto).ParseToString(2);
            icmsTot.vFCPST = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobrezaSt.ValorImposto).ParseToString(2);
            icmsTot.vFCPSTRet = notaFiscal.Linhas.Sum(v => v.ICMSFCombatePobrezaRetidoSt.ValorImposto).ParseToString(2);

            // Monophasic quantities and values are filled only under ConsiderarIcmsMonofasico;
            // otherwise these fields stay unset.
            if (notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
            {
                icmsTot.qBCMono = notaFiscal.Linhas.Sum(v => v.IcmsMonofasico.BaseCalculo).ParseToString(2);
                icmsTot.vICMSMono = notaFiscal.Linhas.Sum(v => v.IcmsMonofasico.ValorImposto).ParseToString(2);

                icmsTot.qBCMonoReten = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoReten.BaseCalculo).ParseToString(2);
                icmsTot.vICMSMonoReten = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoReten.ValorImposto).ParseToString(2);

                icmsTot.qBCMonoRet = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoRet.BaseCalculo).ParseToString(2);
                icmsTot.vICMSMonoRet = notaFiscal.Linhas.Sum(v => v.IcmsMonofasicoRet.ValorImposto).ParseToString(2);
            }

            icmsTot.vST = notaFiscal.Linhas.Sum(v => v.IcmsSt.ValorImposto).ParseToString(2);
            icmsTot.vProd = GetTotalProd(notaFiscal);
            icmsTot.vFrete = notaFiscal.Linhas.Sum(v => v.ValorFrete).ParseToString(2);
            icmsTot.vSeg = notaFiscal.Linhas.Sum(v => v.ValorSeguro).ParseToString(2);
            icmsTot.vDesc = notaFiscal.Linhas.Sum(v => v.ValorDesconto).ParseToString(2);
            icmsTot.vII = notaFiscal.Linhas.Sum(v => v.Ii.ValorImposto).ParseToString(2);
            // The IPI, PIS and COFINS totals skip lines for which IsServiceItem is true.
            // vIPIDevol, by contrast, sums every line.
            icmsTot.vIPI = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Ipi.ValorImposto).ParseToString(2);
            icmsTot.vIPIDevol = notaFiscal.Linhas.Sum(v => v.ValIpiDevol).ParseToString(2);
            icmsTot.vPIS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Pis.ValorImposto).ParseToString(2);
            icmsTot.vCOFINS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto).ParseToString(2);
            icmsTot.vOutro = notaFiscal.Linhas.Sum(v => v.ValorOutros).ParseToString(2);
            decimal totalNfe = GetValorNfe(notaFiscal);
            icmsTot.vNF = totalNfe.ParseToString(2);
            // The approximate tax total needs the transparency option, plus either highlighting
            // for all customers or a consumer recipient, and NaoGerarTagvTotTrib must be off. A
            // zero sum leaves vTotTrib null.
            var showTaxes = notaFiscal.Opcoes.IsLeiTransparencia && (notaFiscal.Opcoes.HighlightTaxForAllCustomers || notaFiscal.Destinatario.FiscalIds.IsConsumidor());
            if (!notaFiscal.Opcoes.NaoGerarTagvTotTrib & showTaxes)
            {
                var calculoImpostosAproximado = notaFiscal.Linhas.Sum(c => c.ValorTotalImpostosTributados);
                icmsTot.vTotTrib = calculoImpostosAproximado == 0
                    ? null
                    : calculoImpostosAproximado.ParseToString(2);
            }

            // Relief is summed only from lines whose ICMS has TemDesoneracao set.
            icmsTot.vICMSDeson = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracao).Sum(v => v.Icms.ValorDesoneracao).ParseToString(2);

            // These two run after all sums and may zero them. Moved earlier, their zeros would be
            // overwritten by the sums.
            VerificarImpostosNotasDebitoCredito(notaFiscal, icmsTot);
            RemoverIcmsSubstituidoPeloPrevisto(notaFiscal, icmsTot);

            // Each interstate sharing field is set only when its sum is positive, so a zero sum
            // leaves it unset. The two adjustments above never touch these fields.
            if (notaFiscal.Opcoes.InformarIcmsOperacaoInterestadual)
            {
                if (notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza) > 0)
                    icmsTot.vFCPUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza).ParseToString(2);

                if (notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario) > 0)
                    icmsTot.vICMSUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario).ParseToString(2);

                if (notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente) > 0)
                    icmsTot.vICMSUFRemet = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente).ParseToString(2);
            }

            // For inbound notes flagged as a complement of other bookkeeping, the base, product
            // and note totals are forced to zero after everything else.
            if (notaFiscal.Opcoes.IsNFeComplementoOutrasEscrituracao && notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada)
            {
                icmsTot.vBC = 0m.ParseToString(_decimalForTotal);
                icmsTot.vProd = 0m.ParseToString(_decimalForTotal);
                icmsTot.vNF = 0m.ParseToString(_decimalForTotal);
            }

            return icmsTot;
        }

        /// <summary>
        /// Acts only on debit/credit notes with NaoGerarImpostosNotasDebitoCredito set that do not
        /// permit traditional taxes. It then clears vTotTrib, zeros the ICMS totals, and zeros IPI
        /// and PIS/COFINS unless the note allows each. Monophasic totals stay as summed.
        /// </summary>
        private void VerificarImpostosNotasDebitoCredito(NotaFiscal notaFiscal, TNFeInfNFeTotalICMSTot icmsTot)
        {
            if (!notaFiscal.EhDebitoOuCredito || !notaFiscal.Opcoes.NaoGerarImpostosNotasDebitoCredito)
            {
                return;
            }
            if (notaFiscal.PermiteImpostosTradicionaisNaNotaDebitoCredito())
            {
                return;
            }

            icmsTot.vTotTrib = null;

            ZerarTotaisDoIcms(icmsTot);

            if (!notaFiscal.PermiteIpiNaNotaDebitoCredito())
            {
                icmsTot.vIPI = 0m.ParseToString(_decimalForTotal);
                icmsTot.vIPIDevol = 0m.ParseToString(_decimalForTotal);
            }

            if (!notaFiscal.PermitePisCofinsNaNotaDebitoCredito())
            {
                icmsTot.vPIS = 0m.ParseToString(_decimalForTotal);
                icmsTot.vCOFINS = 0m.ParseToString(_decimalForTotal);
            }
        }

        /// <summary>
        /// When the note reports ICMS foreseen for advance payment, the summed ICMS totals are
        /// replaced with zeros.
        /// </summary>
        private void RemoverIcmsSubstituidoPeloPrevisto(NotaFiscal notaFiscal, TNFeInfNFeTotalICMSTot icmsTot)
        {
            if (!notaFiscal.InformaIcmsPrevistoNoPagamentoAntecipado())
            {
                return;
            }

            ZerarTotaisDoIcms(icmsTot);

            // Monophasic fields exist only when ConsiderarIcmsMonofasico filled them, so without
            // it they stay unset instead of being written as zero.
            if (!notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
            {
                return;
            }

            icmsTot.qBCMono = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMono = 0m.ParseToString(_decimalForTotal);

            icmsTot.qBCMonoReten = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMonoReten = 0m.ParseToString(_decimalForTotal);

            icmsTot.qBCMonoRet = 0m.ParseToString(_decimalForTotal);
            icmsTot.vICMSMonoRet = 0m.ParseToString(_decimalForTotal);
        }

        /// <summary>
        /// Zeros the eight ICMS, ST, FCP and relief fields. vProd, vNF, IPI, PIS/COFINS and the
        /// monophasic totals are left as they are.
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
        /// The product total is zero for ICMS-ST reimbursement and both adjustment kinds. Otherwise
        /// it sums ValorProduto over lines that are neither services nor flagged
        /// NaoCompoeValorTotal.
        /// </summary>
        private string GetTotalProd(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.IsRessarcimentoIcmsSt && !notaFiscal.Opcoes.IsNfeAjuste && !notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
            {
                return notaFiscal.Linhas.Where(v => !v.IsServiceItem() && !v.NaoCompoeValorTotal()).Sum(v => v.ValorProduto).ParseToString(2);
            }
            else
                return 0m.ParseToString(2);
        }


        /// <summary>
        /// For CIAP/DIFAL adjustments the note total is freight, other and insurance plus all IPI.
        /// Plain adjustments use ObterTotalJuste. Otherwise it is ValorTotalNf plus PIS/COFINS ST,
        /// minus the value of lines flagged NaoCompoeValorTotal and the relief for retained tax.
        /// For example, 1000 + 0 − 100 − 20 gives 880.
        /// </summary>
        private decimal GetValorNfe(NotaFiscal notaFiscal, bool totalParcela = false)
        {

            decimal totalPisCofinsSt = ObterTotalPisCofinsSt(notaFiscal);
            decimal valorNfeAjust = notaFiscal.Linhas.Sum(v => v.ValorFrete) + notaFiscal.Linhas.Sum(v => v.ValorOutros) + notaFiscal.Linhas.Sum(v => v.ValorSeguro);

            // With totalParcela, each excluded line also subtracts its IPI, freight, other and
            // insurance. For example, product 100, IPI 10 and freight 5 exclude 115 instead of
            // 100.
            decimal valorSomado = notaFiscal.Linhas.Where(v => v.NaoCompoeValorTotal()).Sum(v => totalParcela ? v.ValorProduto + v.Ipi.ValorImposto + v.ValorFrete + v.ValorOutros + v.ValorSeguro : v.ValorProduto);

            var valorDesonerado = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracaoPorImpostoRetido).Sum(c => c.Icms.ValorDesoneracao);
            
            if (notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
            {
                return valorNfeAjust + notaFiscal.Linhas.Sum(c => c.Ipi.ValorImposto);
            }
            else
            {
                decimal valorDescontado = valorSomado + valorDesonerado;

                return !notaFiscal.Opcoes.IsNfeAjuste
                    ? notaFiscal.ValorTotalNf + totalPisCofinsSt - valorDescontado
                    : ObterTotalJuste(valorNfeAjust, notaFiscal);
            }

        }

        /// <summary>
        /// The adjustment total is freight, other and insurance plus IPI from lines whose IPI is
        /// neither included in the price nor exempt.
        /// </summary>
        private decimal ObterTotalJuste(decimal valorNfeAjust, NotaFiscal notaFiscal)
        {
            var totalIpi = notaFiscal.Linhas.Where(c => !c.Ipi.InclusoNoPreco && !c.Ipi.Isento).Sum(v => v.Ipi.ValorImposto);
            return valorNfeAjust + totalIpi;
        }

        /// <summary>
        /// Returns zero unless ConsiderarNotaTecnica2020005v1 is set. Then it sums PIS ST and
        /// COFINS ST from lines where each is neither included in the price nor exempt.
        /// </summary>
        private decimal ObterTotalPisCofinsSt(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.ConsiderarNotaTecnica2020005v1)
                return 0;

            var totalPisSt = notaFiscal.Linhas.Where(c => !c.PisSt.InclusoNoPreco && !c.PisSt.Isento).Sum(v => v.PisSt.ValorImposto);
            var totalCofinsSt = notaFiscal.Linhas.Where(c => !c.CofinsSt.InclusoNoPreco && !c.CofinsSt.Isento).Sum(v => v.CofinsSt.ValorImposto);

            return totalPisSt + totalCofinsSt;
        }
    }
}
