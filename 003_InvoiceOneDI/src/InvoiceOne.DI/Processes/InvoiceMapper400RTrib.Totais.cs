/*
 * Builds two optional groups of the invoice totals: the IBS/CBS totals and the federal retentions
 * group. GetIBSCBSTot sums IBS and CBS amounts over the regular lines. It then attaches a
 * monophasic group of zeros and a credit-reversal group when the lines call for them. GetRetTrib
 * fills each retention field from note-level values and drops the whole group when all seven are
 * zero. Both return null instead of an empty group, so notes without these taxes get no element.
 */
using InvoiceOne.DI.Models;
using Nfe_400_RTrib;
using SAPbobsCOM;
using System;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {

        private TIBSCBSMonoTot GetIBSCBSTot(NotaFiscal notaFiscal)
        {
            // The whole IBS/CBS group depends on CBS presence alone. A note whose lines carry no
            // CBS gets no group, even under the reform option.
            bool temLinhaComIbsCbs = notaFiscal.Linhas.Any(c => c.CBS.TemImposto);

            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria || !temLinhaComIbsCbs)
                return null;

            // Amounts, deferrals and the shared base use only lines accepted by
            // LinhaEntraNosTotaisRegulares. The presumed credits below are summed over every line
            // of the note.
            var linhasRegulares = notaFiscal.Linhas.Where(c => LinhaEntraNosTotaisRegulares(c, notaFiscal)).ToList();

            decimal vIBSUF = linhasRegulares.Sum(v => v.IBSUF.ValorImposto);
            decimal vIBSMun = linhasRegulares.Sum(v => v.IBSMUN.ValorImposto);
            // The shared base is the CBS base plus the CBS other-base of the regular lines. For
            // example, bases 100 and 50 with other-base 10 give 160.
            decimal totalGIBSGIBSMun = linhasRegulares.Sum(v => v.CBS.BaseCalculo) + linhasRegulares.Sum(v => v.CBS.ValorBaseOutras);

            // vIBS is UF IBS plus municipal IBS, so 3 and 1 give 4. The vDevTrib and
            // vCredPresCondSus fields are written as zero. Presumed credits are zero for NFC-e and
            // otherwise come from the per-line credit helpers.
            TIBSCBSMonoTot retorno = new TIBSCBSMonoTot()
            {
                vBCIBSCBS = totalGIBSGIBSMun.ParseToString(2),
                gIBS = new TIBSCBSMonoTotGIBS
                {
                    gIBSUF = new TIBSCBSMonoTotGIBSGIBSUF()
                    {
                        vDif = linhasRegulares.Sum(v => v.IBSUF.ValorDiferimento).ParseToString(2),
                        vDevTrib = 0m.ParseToString(2),
                        vIBSUF = linhasRegulares.Sum(v => v.IBSUF.ValorImposto).ParseToString(2)
                    },
                    gIBSMun = new TIBSCBSMonoTotGIBSGIBSMun()
                    {
                        vDif = linhasRegulares.Sum(v => v.IBSMUN.ValorDiferimento).ParseToString(2),
                        vDevTrib = 0m.ParseToString(2),
                        vIBSMun = linhasRegulares.Sum(v => v.IBSMUN.ValorImposto).ParseToString(2)
                    },
                    vIBS = (vIBSUF + vIBSMun).ParseToString(2),
                    vCredPres = notaFiscal.Opcoes.IsNfce ? 0m.ParseToString(2) : notaFiscal.Linhas.Sum(v => ObterValorCreditoPresumidoOperacaoIbs(v)).ParseToString(2),
                    vCredPresCondSus = 0m.ParseToString(2)
                },
                gCBS = new TIBSCBSMonoTotGCBS
                {
                    vDif = linhasRegulares.Sum(v => v.CBS.ValorDiferimento).ParseToString(2),
                    vDevTrib = 0m.ParseToString(2),
                    vCBS = linhasRegulares.Sum(v => v.CBS.ValorImposto).ParseToString(2),
                    vCredPres = notaFiscal.Opcoes.IsNfce ? 0m.ParseToString(2) : notaFiscal.Linhas.Sum(v => ObterValorCreditoPresumidoOperacaoCbs(v)).ParseToString(2),
                    vCredPresCondSus = 0m.ParseToString(2)
                },
                gMono = null,
                gEstornoCred = null,
            };

            //Monofásico
            if (notaFiscal.Linhas.Any(c => Consts.GrupoCstMono.Contains(c.CBS.CclassTrib.MaxLength(3))))
            {
                // This group is emitted when any line's CclassTrib, after MaxLength(3), is in
                // Consts.GrupoCstMono. All six of its values are zero.
                TIBSCBSMonoTotGMono gMono = new TIBSCBSMonoTotGMono()
                {
                    vIBSMono = 0m.ParseToString(2),
                    vCBSMono = 0m.ParseToString(2),
                    vIBSMonoReten = 0m.ParseToString(2),
                    vCBSMonoReten = 0m.ParseToString(2),
                    vIBSMonoRet = 0m.ParseToString(2),
                    vCBSMonoRet = 0m.ParseToString(2)
                };

                retorno.gMono = gMono;
            }

            //Estorno de Crédito
            var linhasEstorno = notaFiscal.Linhas.Where(c => EhLinhaDeEstornoDeCredito(c)).ToList();

            // The reversal group appears when some line is a credit-reversal line. It also appears
            // for a debit/credit note of the stock-loss debit type, even when no line is a
            // reversal line.
            if (linhasEstorno.Any() || (notaFiscal?.TipoDebito == Consts.TIPO_DEBITO_PERDA_ESTOQUE && notaFiscal.EhDebitoOuCredito))
            {
                // With no reversal lines, as in the stock-loss case, every line of the note feeds
                // the reversal amounts.
                var linhasBaseEstorno = linhasEstorno.Any() ? linhasEstorno : notaFiscal.Linhas;

                // vIBSEstCred adds municipal and UF IBS, so 2 and 5 give 7. vCBSEstCred takes CBS
                // alone.
                TEstornoCred gEstornoCred = new TEstornoCred()
                {
                    vIBSEstCred = (linhasBaseEstorno.Sum(c => c.IBSMUN.ValorImposto) + linhasBaseEstorno.Sum(c => c.IBSUF.ValorImposto)).ParseToString(2),
                    vCBSEstCred = linhasBaseEstorno.Sum(c => c.CBS.ValorImposto).ParseToString(2),
                };

                retorno.gEstornoCred = gEstornoCred;
            }

            return retorno;
        }

        private TNFeInfNFeTotalRetTrib GetRetTrib(NotaFiscal notaFiscal)
        {
            TNFeInfNFeTotalRetTrib retTrib = new TNFeInfNFeTotalRetTrib();

            // A zero retention stays null so its element is omitted. A nonzero one is formatted
            // via ParseToString(2).
            retTrib.vRetPIS = notaFiscal.ValorRetidoPis == 0 ? null : notaFiscal.ValorRetidoPis.ParseToString(2);
            retTrib.vRetCOFINS = notaFiscal.ValorRetidoCofins == 0 ? null : notaFiscal.ValorRetidoCofins.ParseToString(2);
            retTrib.vRetCSLL = notaFiscal.ValorRetidoCsll == 0 ? null : notaFiscal.ValorRetidoCsll.ParseToString(2);
            retTrib.vBCIRRF = notaFiscal.ValorRetidoBaseIrrf == 0 ? null : notaFiscal.ValorRetidoBaseIrrf.ParseToString(2);
            retTrib.vIRRF = notaFiscal.ValorRetidoImpostoIrrf == 0 ? null : notaFiscal.ValorRetidoImpostoIrrf.ParseToString(2);
            retTrib.vBCRetPrev = notaFiscal.ValorRetidoBaseInss == 0 ? null : notaFiscal.ValorRetidoBaseInss.ParseToString(2);
            retTrib.vRetPrev = notaFiscal.ValorRetidoImpostoInss == 0 ? null : notaFiscal.ValorRetidoImpostoInss.ParseToString(2);


            // The group is built first and then discarded when every retention is zero. For
            // example, a note with only PIS retained at 12.5 keeps the group with just vRetPIS
            // set.
            if (!CheckRetTribIsValid(notaFiscal))
                return null;

            return retTrib;
        }

        /// <summary>
        /// Returns false only when all seven note-level retention values are zero. Any single
        /// nonzero value makes it true.
        /// </summary>
        private static bool CheckRetTribIsValid(NotaFiscal notaFiscal)
        {
            if (notaFiscal.ValorRetidoPis == 0 && notaFiscal.ValorRetidoCofins == 0 && notaFiscal.ValorRetidoCsll == 0 && notaFiscal.ValorRetidoBaseIrrf == 0 && notaFiscal.ValorRetidoImpostoIrrf == 0 && notaFiscal.ValorRetidoBaseInss == 0 && notaFiscal.ValorRetidoImpostoInss == 0)
                return false;

            return true;
        }
    }
}
