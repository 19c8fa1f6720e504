/*
 * Builds the NF-e total group from a NotaFiscal and the already mapped item array. GetTotal calls
 * one builder per subgroup (net product total, IS, IBS/CBS, ICMS, withheld taxes, ISSQN and the
 * document value) and assembles their results. The IS, IBS/CBS and document-value builders return
 * null unless the reform-taxation option is on and some line carries the matching tax, so those
 * groups are otherwise left out. The volume and carrier-withholding helpers turn transport data
 * into their XML types, writing amounts through ParseToString at fixed decimal counts.
 */
using InvoiceOne.DI.Models;
using NfeOobj400;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;
using DanfeNfceOobj = NfeOobj400;
using DanfeNfeOobj = NfeOobj400;
using TNFeInfNFeTranspRetTransp = NfeOobj400.TNFeInfNFeTranspRetTransp;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Copies only the filled package fields into a new volume. Blank text and non-positive
        /// weights leave the matching property unset, so an empty package yields a volume with no
        /// fields. Text fields pass through MaxLength(60) and SafeTrim, and both weights go through
        /// ParseToString with three decimals.
        /// </summary>
        private TNFeInfNFeTranspVol ObterVolumeDaEmbalagem(NotaFiscalVolume embalagem)
        {
            var volume = new TNFeInfNFeTranspVol();

            // QuantidadeVolumes is text, and PossuiValor treats "0" or "0.00" as empty, so a zero
            // count is not written.
            if (PossuiValor(embalagem.QuantidadeVolumes))
            {
                volume.qVol = embalagem.QuantidadeVolumes;
            }

            if (!string.IsNullOrWhiteSpace(embalagem.Especie))
            {
                volume.esp = embalagem.Especie.MaxLength(60).SafeTrim();
            }

            if (!string.IsNullOrWhiteSpace(embalagem.Marca))
            {
                volume.marca = embalagem.Marca.MaxLength(60).SafeTrim();
            }

            if (!string.IsNullOrWhiteSpace(embalagem.NumeracaoVolumes))
            {
                volume.nVol = embalagem.NumeracaoVolumes.MaxLength(60).SafeTrim();
            }

            if (embalagem.PesoLiquido > 0)
            {
                volume.pesoL = embalagem.PesoLiquido.ParseToString(3);
            }

            if (embalagem.PesoBruto > 0)
            {
                volume.pesoB = embalagem.PesoBruto.ParseToString(3);
            }

            return volume;
        }

        /// <summary>
        /// Reports whether the package has any content worth a volume entry, and null yields false.
        /// The count and the numbering are checked through PossuiValor, so a numbering of "0" does
        /// not count as filled here. Species and brand count once they hold any non-blank text.
        /// </summary>
        private static bool VolumeEstaPreenchido(NotaFiscalVolume volumes)
        {
            if (volumes == null)
            {
                return false;
            }

            return PossuiValor(volumes.QuantidadeVolumes)
                || !string.IsNullOrWhiteSpace(volumes.Especie)
                || !string.IsNullOrWhiteSpace(volumes.Marca)
                || PossuiValor(volumes.NumeracaoVolumes)
                || volumes.PesoLiquido > 0
                || volumes.PesoBruto > 0;
        }

        /// <summary>
        /// True for non-blank text unless it parses as a number equal to zero under the invariant
        /// culture. For example, "5" gives true, "0.00" gives false, "ABC" fails to parse and gives
        /// true, and null or whitespace gives false.
        /// </summary>
        private static bool PossuiValor(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return false;
            }

            return !decimal.TryParse(valor, NumberStyles.Any, CultureInfo.InvariantCulture, out var numero) 
                || numero != 0M;
        }

        /// <summary>
        /// Returns null when there is no note or no carrier-withholding data, which leaves the
        /// group out. Amounts use two decimals. CFOP is left-padded with zeros to four digits and
        /// the municipality code to seven, so a code of 123 becomes "0000123". xMun is "EXTERIOR"
        /// only when the municipality code equals 9999999; otherwise it is null.
        /// </summary>
        private TNFeInfNFeTranspRetTransp GetRetTranspGroup(NotaFiscal notaFiscal)
        {
            if (notaFiscal == null || notaFiscal.RetTransp == null)
            {
                return null;
            }

            return new TNFeInfNFeTranspRetTransp
            {
                vServ = notaFiscal.RetTransp.vServ.ParseToString(2),
                vBCRet = notaFiscal.RetTransp.vBCRet.ParseToString(2),
                pICMSRet = notaFiscal.RetTransp.pICMSRet.ParseToString(2),
                vICMSRet = notaFiscal.RetTransp.vICMSRet.ParseToString(2),
                CFOP = notaFiscal.RetTransp.CFOP.ToString().PadLeft(4, '0'),
                cMunFG = notaFiscal.RetTransp.cMunFG.ToString().PadLeft(7, '0'),
                xMun = notaFiscal.RetTransp.cMunFG == 9999999 ? "EXTERIOR" : null,
            };
        }

        /// <summary>
        /// det must already hold the mapped items, because the net product total and vNFTot are
        /// summed from it rather than from notaFiscal.Linhas. The ISSQN total is computed by
        /// GetIssQnTot before the initializer runs.
        /// </summary>
        private TNFeInfNFeTotal GetTotal(NotaFiscal notaFiscal, TNFeInfNFeDet[] det)
        {
            var issQnTot = GetIssQnTot(notaFiscal);

            var total = new TNFeInfNFeTotal
            {
                vProdLiqTot = GetTotalLiquido(det),
                ISTot = GetIsTotal(notaFiscal),
                IBSCBSTot = GetIBSCBSTot(notaFiscal),
                ICMSTot = GetTotalIcmsTo(notaFiscal),
                retTrib = GetRetTrib(notaFiscal),
                ISSQNtot = issQnTot, 
                vNFTot = GetValorNFTot(notaFiscal, det)
            };

            return total;
        }

        /// <summary>
        /// Sums vProdLiq over the items that have one, parsing each value with ParseDecimalXml;
        /// items without prod or with an empty value are skipped. When no item has a value the
        /// result is null rather than zero, so the tag is omitted. Items of 10.50 and 4.25 give
        /// 14.75 at two decimals.
        /// </summary>
        private static string GetTotalLiquido(TNFeInfNFeDet[] det)
        {
            var vProdLiq = det
                .Where(c => !string.IsNullOrEmpty(c.prod?.vProdLiq))
                .Select(c => c.prod.vProdLiq.ParseDecimalXml())
                .ToList();
            if (!vProdLiq.Any())
                return null;
            return vProdLiq.Sum().ParseToString(2);
        }

        /// <summary>
        /// The IS total needs both the reform option and at least one line with IS. It then sums
        /// ValorImposto over every line, including lines whose IS flag is off.
        /// </summary>
        private TISTot GetIsTotal(NotaFiscal notaFiscal)
        {
            var hasIS = notaFiscal.Linhas.Any(c => c.IS.TemImposto);
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria ||
                !hasIS)
                return null;

            var vIS = notaFiscal.Linhas.Sum(v => v.IS.ValorImposto);
            return new TISTot
            {
                vIS = vIS.ParseToString(2),
            };
        }

        /// <summary>
        /// Document total under the reform rules. It is null when the option is off, when no line
        /// has IS or CBS, when any item's IBS/CBS CST is "800", or when the note is a debit or
        /// credit note. Otherwise it sums each item's vItem, counting a missing value as 0, and
        /// returns null when the sum is zero or negative. Items of 100.00 and 50.00 give 150.00.
        /// </summary>
        private string GetValorNFTot(NotaFiscal notaFiscal, TNFeInfNFeDet[] det)
        {
            var hasIS = notaFiscal.Linhas.Any(c => c.IS.TemImposto) ||
                notaFiscal.Linhas.Any(c => c.CBS.TemImposto);
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria ||
                !hasIS)
                return null;

            if (det.Where(d => d?.imposto?.IBSCBS?.CST == "800").Any()
                || notaFiscal.EhDebitoOuCredito)
                return null;

            var vProd = det.Sum(c => c.vItem?.ParseDecimalXml() ?? 0);

            if (vProd <= 0)
                return null;

            return vProd.ParseToString(2);
        }

        /// <summary>
        /// Builds the IBS/CBS total only when the reform option is on and some line has CBS. The
        /// IBS and CBS amounts, deferrals and base come from the lines accepted by
        /// LinhaEntraNosTotaisRegulares. The presumed credits sum all lines, and the devolution and
        /// suspended-credit fields are fixed at zero.
        /// </summary>
        private TIBSCBSMonoTot GetIBSCBSTot(NotaFiscal notaFiscal)
        {
            var hasCBS = notaFiscal.Linhas.Any(c => c.CBS.TemImposto);
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria ||
                !hasCBS)
                return null;

            var linhas = notaFiscal.Linhas
                    .Where(c => InvoiceMapper400RTrib.LinhaEntraNosTotaisRegulares(c, notaFiscal))
                    .ToList();

            var vIBSUF = linhas.Sum(v => v.IBSUF.ValorImposto);
            var vIBSMun = linhas.Sum(v => v.IBSMUN.ValorImposto);
            // The base is the CBS calculation base plus the CBS other base across the filtered
            // lines, so 100 plus 20 gives 120.
            var vBCIBSCBS = linhas.Sum(v => v.CBS.BaseCalculo) + linhas.Sum(v => v.CBS.ValorBaseOutras);
            var tIBSCBSMonoTot = new TIBSCBSMonoTot()
            {
                vBCIBSCBS = vBCIBSCBS.ParseToString(2),
            };

            var gIBS = new TIBSCBSMonoTotGIBS()
            {
                gIBSUF = new TIBSCBSMonoTotGIBSGIBSUF()
                {
                    vDif = linhas.Sum(v => v.IBSUF.ValorDiferimento).ParseToString(2),
                    vDevTrib = 0M.ParseToString(2),
                    vIBSUF = vIBSUF.ParseToString(2),
                },
                gIBSMun = new TIBSCBSMonoTotGIBSGIBSMun()
                {
                    vDif = linhas.Sum(v => v.IBSMUN.ValorDiferimento).ParseToString(2),
                    vDevTrib = 0M.ParseToString(2),
                    vIBSMun = vIBSMun.ParseToString(2),
                },
                vIBS = (vIBSUF + vIBSMun).ParseToString(2),
                vCredPres = notaFiscal.Opcoes.IsNfce ? 0M.ParseToString(2) : notaFiscal.Linhas.Sum(v => InvoiceMapper400RTrib.ObterValorCreditoPresumidoOperacaoIbs(v)).ParseToString(2),
                vCredPresCondSus = 0M.ParseToString(2),
            };

            var gCBS = new TIBSCBSMonoTotGCBS()
            {              
                vDif = linhas.Sum(v => v.CBS.ValorDiferimento).ParseToString(2),
                vDevTrib = 0M.ParseToString(2),
                vCBS = linhas.Sum(v => v.CBS.ValorImposto).ParseToString(2),
                vCredPres = notaFiscal.Opcoes.IsNfce ? 0M.ParseToString(2) : notaFiscal.Linhas.Sum(v => InvoiceMapper400RTrib.ObterValorCreditoPresumidoOperacaoCbs(v)).ParseToString(2),
                vCredPresCondSus = 0M.ParseToString(2),
            };

            tIBSCBSMonoTot.gIBS = gIBS;
            tIBSCBSMonoTot.gCBS = gCBS;
            // The optional subgroups start as null, so they are serialized only when the checks
            // below fill them.
            tIBSCBSMonoTot.gMono = null;
            tIBSCBSMonoTot.gEstornoCred = null;

            // The monophasic subgroup is added, with every amount zero, when the first three
            // characters of any line's CBS class code appear in Consts.GrupoCstMono.
            if (notaFiscal.Linhas.Any(c => Consts.GrupoCstMono.Contains(c.CBS.CclassTrib.MaxLength(3))))
            {
                var tIBSCBSMonoTotGMono = new TIBSCBSMonoTotGMono()
                {
                    vIBSMono = 0M.ParseToString(2),
                    vCBSMono = 0M.ParseToString(2),
                    vIBSMonoReten = 0M.ParseToString(2),
                    vCBSMonoReten = 0M.ParseToString(2),
                    vIBSMonoRet = 0M.ParseToString(2),
                    vCBSMonoRet = 0M.ParseToString(2),
                };
                tIBSCBSMonoTot.gMono = tIBSCBSMonoTotGMono;
            }

            var linhasComEstornoCredito = notaFiscal.Linhas
                .Where(c => InvoiceMapper400RTrib.EhLinhaDeEstornoDeCredito(c)).ToList();

            // && binds tighter than ||. The reversal group is therefore built when some line is a
            // credit-reversal line, or when the note is a debit/credit note whose debit type is
            // the stock-loss type. In the second case, with no reversal lines, every line of the
            // note is summed.
            if (linhasComEstornoCredito.Any() || notaFiscal?.TipoDebito == Consts.TIPO_DEBITO_PERDA_ESTOQUE && notaFiscal.EhDebitoOuCredito)
            {
                var linhasParaEstorno = linhasComEstornoCredito.Any() ? linhasComEstornoCredito : notaFiscal.Linhas;

                var tEstornoCred = new TEstornoCred
                {
                    vIBSEstCred = (
                        linhasParaEstorno.Sum(c => c.IBSMUN.ValorImposto) +
                        linhasParaEstorno.Sum(c => c.IBSUF.ValorImposto)).ParseToString(2),
                    vCBSEstCred = linhasParaEstorno.Sum(c => c.CBS.ValorImposto).ParseToString(2),
                };
                tIBSCBSMonoTot.gEstornoCred = tEstornoCred;
            }

            return tIBSCBSMonoTot;
        }

        /// <summary>
        /// Each withheld amount is written only when it is non-zero. After filling, the whole group
        /// is dropped when CheckRetTribIsValid finds all seven amounts zero. If only PIS of 15.00
        /// is withheld, the group holds vRetPIS alone.
        /// </summary>
        private TNFeInfNFeTotalRetTrib GetRetTrib(NotaFiscal notaFiscal)
        {
            var retTrib = new TNFeInfNFeTotalRetTrib();

            retTrib.vRetPIS = notaFiscal.ValorRetidoPis == 0M ? null : notaFiscal.ValorRetidoPis.ParseToString(2);
            retTrib.vRetCOFINS = notaFiscal.ValorRetidoCofins == 0M ? null : notaFiscal.ValorRetidoCofins.ParseToString(2);
            retTrib.vRetCSLL = notaFiscal.ValorRetidoCsll == 0M ? null : notaFiscal.ValorRetidoCsll.ParseToString(2);
            retTrib.vBCIRRF = notaFiscal.ValorRetidoBaseIrrf == 0M ? null : notaFiscal.ValorRetidoBaseIrrf.ParseToString(2);
            retTrib.vIRRF = notaFiscal.ValorRetidoImpostoIrrf == 0M ? null : notaFiscal.ValorRetidoImpostoIrrf.ParseToString(2);
            retTrib.vBCRetPrev = notaFiscal.ValorRetidoBaseInss == 0M ? null : notaFiscal.ValorRetidoBaseInss.ParseToString(2);
            retTrib.vRetPrev = notaFiscal.ValorRetidoImpostoInss == 0M ? null : notaFiscal.ValorRetidoImpostoInss.ParseToString(2);

            if (!CheckRetTribIsValid(notaFiscal))
                return null;

            return retTrib;
        }

        /// <summary>
        /// False only when all seven withheld values are exactly zero; any non-zero value, negative
        /// included, keeps the group.
        /// </summary>
        private static bool CheckRetTribIsValid(NotaFiscal notaFiscal)
        {
            if (notaFiscal.ValorRetidoPis == 0 &&
                notaFiscal.ValorRetidoCofins == 0 &&
                notaFiscal.ValorRetidoCsll == 0 &&
                notaFiscal.ValorRetidoBaseIrrf == 0 &&
                notaFiscal.ValorRetidoImpostoIrrf == 0 &&
                notaFiscal.ValorRetidoBaseInss == 0 &&
                notaFiscal.ValorRetidoImpostoInss == 0
                )
                return false;

            return true;
        }
    }
}
