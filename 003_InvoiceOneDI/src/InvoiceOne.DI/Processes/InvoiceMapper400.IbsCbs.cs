/*
 * Builds the per-line IBS, CBS and IS tax groups, plus interstate ICMS sharing and COFINS-ST, as
 * private helpers of the partial InvoiceMapper400 class. CarregarTcibs is the main path. It fills
 * a TCIBS group from the line's CBS, IBSUF and IBSMUN values. It then adds, in order, the
 * reduction, deferral or regular-taxation subgroups chosen by the CST group, government-purchase
 * data, and any regular taxation informed on the line. The other Carregar methods place a
 * different group in TTribNFe.Item or Item1, such as single-phase, credit transfer or competence
 * adjustment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NfeOobj400;
using Nampula.DI;
using InvoiceOne.DI.Models;
using SAPbobsCOM;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Returns null when both the percentage and the value are zero or negative, so the group
        /// is left out. Otherwise both are emitted even if one is zero. For example, pCredPres 0
        /// with vCredPres 15.5 still produces a group. ItemElementName marks Item as the vCredPres
        /// choice.
        /// </summary>
        private static TCredPres ObterGrupoCreditoPresumido(decimal pCredPres, decimal vCredPres)
        {
            if (pCredPres <= 0 && vCredPres <= 0)
                return null;

            return new TCredPres
            {
                pCredPres = pCredPres.ParseToString(4),
                Item = vCredPres.ParseToString(2),
                ItemElementName = ItemChoiceType8.vCredPres
            };
        }

        /// <summary>
        /// Adds the reversal group only when InvoiceMapper400RTrib classifies the line as a
        /// credit-reversal line. Otherwise tIbs is left untouched.
        /// </summary>
        private void CarregarEstornoDeCredito(NotaFiscalLinha linha, TTribNFe tIbs)
        {
            if(!InvoiceMapper400RTrib.EhLinhaDeEstornoDeCredito(linha)) return;

            CarregarEstornoCred(linha, tIbs);
        }

        private void CarregarEstornoCred(NotaFiscalLinha linha, TTribNFe tIbs)
        {
            // vIBSEstCred is the municipal plus the state IBS; for example, 1.20 + 3.40 gives
            // 4.60. The CBS value is copied directly.
            tIbs.gEstornoCred = new TEstornoCred
            {
                vIBSEstCred = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                vCBSEstCred = linha.CBS.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Fills Item1 with a TCredPresIBSZFM group dated by the database server's current month in
        /// yyyy-MM form. Its type and value are fixed literals and are not read from the line.
        /// </summary>
        private void CarregarAjustZfm(NotaFiscalLinha linha, TTribNFe imposto, string grupoCst)
        {            
            imposto.Item1 = new TCredPresIBSZFM
            {
                competApur = Nampula.DI.DataBaseAdapter.GetServerDate().ToString("yyyy-MM"),
                tpCredPresIBSZFM = "0",
                vCredPresIBSZFM = "0.00",
            };
        }

        /// <summary>
        /// The competence month is the invoice's retroactive date, or the database server date when
        /// that field still holds DateTime.MinValue. The IBS value is again the sum of the
        /// municipal and state parts.
        /// </summary>
        private void CarregarAjusteCompet(NotaFiscalLinha linha, TTribNFe imposto, string grupoCst, NotaFiscal notaFiscal)
        {
            var competenciaRetroatividade = notaFiscal.DataCompetenciaApuracaoRetroativa == DateTime.MinValue
                ? Nampula.DI.DataBaseAdapter.GetServerDate()
                : notaFiscal.DataCompetenciaApuracaoRetroativa;

            imposto.Item = new TAjusteCompet
            {
                competApur = competenciaRetroatividade.ToString("yyyy-MM"),
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                vCBS = linha.CBS.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// When AtualizacaoSchemaIbsCbsMonofasico is on, the structure from
        /// ObterMonofasiaNotaTecnica2025002v152 is used and the method returns early. Otherwise a
        /// group with zero totals is built, and CBS.CclassTrib selects at most one zero-valued
        /// subgroup. A class code outside the four listed leaves only the totals.
        /// </summary>
        private void CarregarTcibsMonofasico(NotaFiscalLinha linha, TTribNFe imposto, NotaFiscal notaFiscal)
        {
            if (notaFiscal.Opcoes.AtualizacaoSchemaIbsCbsMonofasico)
            {
                imposto.Item = ObterMonofasiaNotaTecnica2025002v152(linha, notaFiscal);
                return;
            }

            var monofasia = new TMonofasia
            {
                vTotIBSMonoItem = "0.00",
                vTotCBSMonoItem = "0.00"
            };

            switch (linha.CBS.CclassTrib)
            {
                case "620001":
                    monofasia.gMonoPadrao = new TMonofasiaGMonoPadrao1
                    {
                        qBCMono = "1.0000",
                        adRemIBS = "0.00",
                        adRemCBS = "0.00",
                        vIBSMono = "0.00",
                        vCBSMono = "0.00"
                    };
                    break;

                case "620002":
                    monofasia.gMonoReten = new TMonofasiaGMonoReten1
                    {
                        qBCMonoReten = "0.00",
                        adRemIBSReten = "0.00",
                        vIBSMonoReten = "0.00",
                        adRemCBSReten = "0.00",
                        vCBSMonoReten = "0.00"
                    };
                    break;

                case "620003":
                    monofasia.gMonoRet = new TMonofasiaGMonoRet1
                    {
                        qBCMonoRet = "0.00",
                        adRemIBSRet = "0.00",
                        vIBSMonoRet = "0.00",
                        adRemCBSRet = "0.00",
                        vCBSMonoRet = "0.00"
                    };
                    break;

                case "620004":
                    monofasia.gMonoDif = new TMonofasiaGMonoDif1
                    {
                        pDifIBS = "0.00",
                        vIBSMonoDif = "0.00",
                        pDifCBS = "0.00",
                        vCBSMonoDif = "0.00"
                    };
                    break;
            }

            imposto.Item = monofasia;
        }

        /// <summary>
        /// Always returns the zero totals. When InformaGrupoDaMonofasia rejects the line, nothing
        /// more is added. Otherwise IBS and CBS each get exactly one subgroup, ad rem or ad
        /// valorem, chosen independently by invoice-level predicates, so the two taxes may use
        /// different forms.
        /// </summary>
        private static TMonofasia ObterMonofasiaNotaTecnica2025002v152(NotaFiscalLinha linha, NotaFiscal notaFiscal)
        {
            var monofasia = new TMonofasia
            {
                vTotIBSMonoItem = "0.00",
                vTotCBSMonoItem = "0.00"
            };

            if (!InvoiceMapper400RTrib.InformaGrupoDaMonofasia(linha)) return monofasia;

            if (InvoiceMapper400RTrib.IbsMonofasicoAdRem(notaFiscal)) monofasia.gIBSMonoAdRem = ObterIbsMonofasicoAdRem(linha);
            else monofasia.gIBSMonoAdValorem = ObterIbsMonofasicoAdValorem(linha);

            if (InvoiceMapper400RTrib.CbsMonofasicaAdRem(notaFiscal)) monofasia.gCBSMonoAdRem = ObterCbsMonofasicaAdRem(linha);
            else monofasia.gCBSMonoAdValorem = ObterCbsMonofasicaAdValorem(linha);

            return monofasia;
        }

        /// <summary>
        /// Each subgroup is created only when its InvoiceMapper400RTrib predicate holds for the
        /// line, and is null otherwise, which omits it from the XML. All values are fixed zero
        /// literals except the standard base quantity of 1.0000.
        /// </summary>
        private static TMonofasiaGIBSMonoAdRem ObterIbsMonofasicoAdRem(NotaFiscalLinha linha)
        {
            var gIbsMonofasico = new TMonofasiaGIBSMonoAdRem
            {
                gMonoPadrao = !InvoiceMapper400RTrib.InformaMonofasiaPadrao(linha) ? null : new TMonofasiaGIBSMonoAdRemGMonoPadrao
                {
                    qBCMono = "1.0000",
                    adRemIBS = "0.00",
                    vIBSMono = "0.00"
                },
                gMonoReten = !InvoiceMapper400RTrib.InformaMonofasiaRetencao(linha) ? null : new TMonofasiaGIBSMonoAdRemGMonoReten
                {
                    qBCMonoReten = "0.0000",
                    adRemIBSReten = "0.00",
                    vIBSMonoReten = "0.00"
                },
                gMonoRet = !InvoiceMapper400RTrib.InformaMonofasiaRetidaAnteriormente(linha) ? null : new TMonofasiaGIBSMonoAdRemGMonoRet
                {
                    vIBSMonoRet = "0.00"
                },
                gpBioDiferenca = !InvoiceMapper400RTrib.InformaMonofasiaDiferencaBiocombustivel(linha) ? null : new TMonofasiaGIBSMonoAdRemGpBioDiferenca
                {
                    qBCBioComb = "0.0000",
                    vIBSDiferenca = "0.00"
                }
            };

            return gIbsMonofasico;
        }

        /// <summary>
        /// In the IBS ad valorem form, the standard subgroup carries separate zero state and
        /// municipal rates and values. The other subgroups use the same predicates as the ad rem
        /// form.
        /// </summary>
        private static TMonofasiaGIBSMonoAdValorem ObterIbsMonofasicoAdValorem(NotaFiscalLinha linha)
        {
            var gIbsMonofasico = new TMonofasiaGIBSMonoAdValorem
            {
                gMonoPadrao = !InvoiceMapper400RTrib.InformaMonofasiaPadrao(linha) ? null : new TMonofasiaGIBSMonoAdValoremGMonoPadrao
                {
                    vBCMono = "0.00",
                    pAliqMonoUF = "0.00",
                    vIBSMonoUF = "0.00",
                    pAliqMonoMun = "0.00",
                    vIBSMonoMun = "0.00",
                    vIBSMono = "0.00"
                },
                gMonoReten = !InvoiceMapper400RTrib.InformaMonofasiaRetencao(linha) ? null : new TMonofasiaGIBSMonoAdValoremGMonoReten
                {
                    vBCMonoReten = "0.00",
                    pAliqMonoReten = "0.00",
                    vIBSMonoReten = "0.00"
                },
                gMonoRet = !InvoiceMapper400RTrib.InformaMonofasiaRetidaAnteriormente(linha) ? null : new TMonofasiaGIBSMonoAdValoremGMonoRet
                {
                    vIBSMonoRet = "0.00"
                },
                gpBioDiferenca = !InvoiceMapper400RTrib.InformaMonofasiaDiferencaBiocombustivel(linha) ? null : new TMonofasiaGIBSMonoAdValoremGpBioDiferenca
                {
                    qBCBioComb = "0.0000",
                    vIBSDiferenca = "0.00"
                }
            };

            return gIbsMonofasico;
        }

        /// <summary>
        /// The CBS ad rem form uses the same four predicates as the IBS version, so both taxes
        /// expose matching subgroups for a given line.
        /// </summary>
        private static TMonofasiaGCBSMonoAdRem ObterCbsMonofasicaAdRem(NotaFiscalLinha linha)
        {
            var gCbsMonofasica = new TMonofasiaGCBSMonoAdRem
            {
                gMonoPadrao = !InvoiceMapper400RTrib.InformaMonofasiaPadrao(linha) ? null : new TMonofasiaGCBSMonoAdRemGMonoPadrao
                {
                    qBCMono = "1.0000",
                    adRemCBS = "0.00",
                    vCBSMono = "0.00"
                },
                gMonoReten = !InvoiceMapper400RTrib.InformaMonofasiaRetencao(linha) ? null : new TMonofasiaGCBSMonoAdRemGMonoReten
                {
                    qBCMonoReten = "0.0000",
                    adRemCBSReten = "0.00",
                    vCBSMonoReten = "0.00"
                },
                gMonoRet = !InvoiceMapper400RTrib.InformaMonofasiaRetidaAnteriormente(linha) ? null : new TMonofasiaGCBSMonoAdRemGMonoRet
                {
                    vCBSMonoRet = "0.00"
                },
                gpBioDiferenca = !InvoiceMapper400RTrib.InformaMonofasiaDiferencaBiocombustivel(linha) ? null : new TMonofasiaGCBSMonoAdRemGpBioDiferenca
                {
                    qBCBioComb = "0.0000",
                    vCBSDiferenca = "0.00"
                }
            };

            return gCbsMonofasica;
        }

        /// <summary>
        /// The CBS ad valorem form has a single CBS rate instead of the state and municipal split
        /// used for IBS.
        /// </summary>
        private static TMonofasiaGCBSMonoAdValorem ObterCbsMonofasicaAdValorem(NotaFiscalLinha linha)
        {
            var gCbsMonofasica = new TMonofasiaGCBSMonoAdValorem
            {
                gMonoPadrao = !InvoiceMapper400RTrib.InformaMonofasiaPadrao(linha) ? null : new TMonofasiaGCBSMonoAdValoremGMonoPadrao
                {
                    vBCMono = "0.00",
                    pAliqMonoCBS = "0.00",
                    vCBSMono = "0.00"
                },
                gMonoReten = !InvoiceMapper400RTrib.InformaMonofasiaRetencao(linha) ? null : new TMonofasiaGCBSMonoAdValoremGMonoReten
                {
                    vBCMonoReten = "0.00",
                    pAliqMonoReten = "0.00",
                    vCBSMonoReten = "0.00"
                },
                gMonoRet = !InvoiceMapper400RTrib.InformaMonofasiaRetidaAnteriormente(linha) ? null : new TMonofasiaGCBSMonoAdValoremGMonoRet
                {
                    vCBSMonoRet = "0.00"
                },
                gpBioDiferenca = !InvoiceMapper400RTrib.InformaMonofasiaDiferencaBiocombustivel(linha) ? null : new TMonofasiaGCBSMonoAdValoremGpBioDiferenca
                {
                    qBCBioComb = "0.0000",
                    vCBSDiferenca = "0.00"
                }
            };

            return gCbsMonofasica;
        }

        /// <summary>
        /// Puts a credit-transfer group in Item with the summed IBS (municipal plus state) and the
        /// CBS value. No base or rates are sent.
        /// </summary>
        private void CarregarTcibsTransferencia(NotaFiscalLinha linha, TTribNFe imposto, string grupoCst)
        {
            TTransfCred tIbs;

            tIbs = new TTransfCred
            {
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                vCBS = linha.CBS.ValorImposto.ParseToString(2)
            };

            imposto.Item = tIbs;
        }

        /// <summary>
        /// vBC comes from the CBS base and serves as the one base for the whole group. vIBS is the
        /// sum of the state and municipal values.
        /// </summary>
        private static void CarregarTcibs(NotaFiscalLinha linha, TTribNFe imposto, string grupoCst, NotaFiscal notaFiscal)
        {
            var tIbs = new TCIBS
            {
                vBC = linha.CBS.BaseCalculo.ParseToString(2),
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                gCBS = new TCIBSGCBS
                {
                    pCBS = linha.CBS.Aliquota.ParseToString(2),
                    vCBS = linha.CBS.ValorImposto.ParseToString(2)
                },
                gIBSUF = new TCIBSGIBSUF
                {
                    pIBSUF = linha.IBSUF.Aliquota.ParseToString(2),
                    vIBSUF = linha.IBSUF.ValorImposto.ParseToString(2)
                },
                gIBSMun = new TCIBSGIBSMun
                {
                    pIBSMun = linha.IBSMUN.Aliquota.ParseToString(2),
                    vIBSMun = linha.IBSMUN.ValorImposto.ParseToString(2)
                }
            };

            // The CST group string picks the extra subgroups: 515 adds reduction and deferral, 200
            // adds reduction, 550 adds regular taxation, and 510 adds deferral. Any other group
            // adds none at this step.
            switch (grupoCst)
            {
                case "515":
                    CarregarReducao(linha, tIbs);
                    CarregarDiferimento(linha, tIbs);
                    break;

                case "200":
                    CarregarReducao(linha, tIbs);
                    break;

                case "550":
                    CarregarTributacaoRegular(linha, tIbs);
                    break;

                case "510":
                    CarregarDiferimento(linha, tIbs);
                    break;
            }

            // Order matters here. CarregarTributacaoRegularInformada skips when gTribRegular is
            // already set, so it must run after the switch and PreencherTipoGovernamental, since
            // either can create that group.
            PreencherTipoGovernamental(linha, notaFiscal, tIbs);
            CarregarTributacaoRegularInformada(linha, tIbs, grupoCst);
            imposto.Item = tIbs;
        }

        /// <summary>
        /// Does nothing when the invoice has no government entity type. Otherwise the reduction
        /// subgroups are rewritten, which for class codes 200022 and 200024 also applies regular
        /// taxation. The purchase group copies each rate with ParseToString(4) and each value with
        /// 2.
        /// </summary>
        private static void PreencherTipoGovernamental(NotaFiscalLinha linha, NotaFiscal notaFiscal, TCIBS tIbs)
        {
            if (notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum) return;

            CarregarReducao(linha, tIbs);
            tIbs.gTribCompraGov = new TTribCompraGov
            {
                pAliqIBSUF = linha.IBSUF.Aliquota.ParseToString(4),
                vTribIBSUF = linha.IBSUF.ValorImposto.ParseToString(2),
                pAliqIBSMun = linha.IBSMUN.Aliquota.ParseToString(4),
                vTribIBSMun = linha.IBSMUN.ValorImposto.ParseToString(2),
                pAliqCBS = linha.CBS.Aliquota.ParseToString(4),
                vTribCBS = linha.CBS.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Replaces vBC with CBS.ValorBaseOutras and writes all three rates as zero. The state and
        /// municipal IBS values are zeroed only when their U_Reducao2 is 100 or more. vCBS keeps
        /// the value CarregarTcibs set.
        /// </summary>
        private static void CarregarTributacaoRegular(NotaFiscalLinha linha, TCIBS tIbs)
        {
            tIbs.vBC = linha.CBS.ValorBaseOutras.ParseToString(2);
            tIbs.gIBSUF.pIBSUF = 0m.ParseToString(2);
            if (linha.IBSUF.U_Reducao2 >= 100m)
                tIbs.gIBSUF.vIBSUF = 0m.ParseToString(2);
            tIbs.gIBSMun.pIBSMun = 0m.ParseToString(2);
            if (linha.IBSMUN.U_Reducao2 >= 100m)
                tIbs.gIBSMun.vIBSMun = 0m.ParseToString(2);
            tIbs.gCBS.pCBS = 0m.ParseToString(2);

            tIbs.gTribRegular = ObterTributacaoRegular(linha);
        }

        /// <summary>
        /// CSTReg is CclassTribRegular passed through MaxLength(3), while cClassTribReg gets the
        /// full code. For each tax, the effective rate is the nominal Aliquota when U_Reducao2 is
        /// 100 or more, and PercentualAliquotaEfetiva otherwise. For example, CBS with U_Reducao2
        /// 100 and Aliquota 0.9 reports 0.9.
        /// </summary>
        private static TTribRegular ObterTributacaoRegular(NotaFiscalLinha linha)
        {
            return new TTribRegular
            {
                CSTReg = linha.CBS.CclassTribRegular.MaxLength(3),
                cClassTribReg = linha.CBS.CclassTribRegular,
                pAliqEfetRegCBS = linha.CBS.U_Reducao2 >= 100 ? linha.CBS.Aliquota.ParseToString(4) : linha.CBS.PercentualAliquotaEfetiva.ParseToString(4),
                pAliqEfetRegIBSUF = linha.IBSUF.U_Reducao2 >= 100 ? linha.IBSUF.Aliquota.ParseToString(4) : linha.IBSUF.PercentualAliquotaEfetiva.ParseToString(4),
                pAliqEfetRegIBSMun = linha.IBSMUN.U_Reducao2 >= 100 ? linha.IBSMUN.Aliquota.ParseToString(4) : linha.IBSMUN.PercentualAliquotaEfetiva.ParseToString(4),
                vTribRegCBS = linha.CBS.TribRegular.ParseToString(2),
                vTribRegIBSMun = linha.IBSMUN.TribRegular.ParseToString(2),
                vTribRegIBSUF = linha.IBSUF.TribRegular.ParseToString(2)
            };
        }

        /// <summary>
        /// Adds regular taxation only when all four checks pass: nothing has set it yet, the line
        /// marks a regular class as informed, that class is not blank, and the CST group is in
        /// Consts.GrupoCstTributacaoRegular. If any check fails, gTribRegular stays null.
        /// </summary>
        private static void CarregarTributacaoRegularInformada(NotaFiscalLinha linha, TCIBS tIbs, string grupoCst)
        {
            if (tIbs.gTribRegular != null) return;

            if (!linha.CBS.CclassTribRegularInformadoNaLinha) return;

            if (string.IsNullOrWhiteSpace(linha.CBS.CclassTribRegular)) return;

            if (!Consts.GrupoCstTributacaoRegular.Contains(grupoCst)) return;

            tIbs.gTribRegular = ObterTributacaoRegular(linha);
        }

        /// <summary>
        /// Writes a reduction subgroup for CBS, state IBS and municipal IBS from U_Reducao2 and the
        /// effective rate. A second call replaces the earlier subgroups with new ones built from
        /// the same line.
        /// </summary>
        private static void CarregarReducao(NotaFiscalLinha linha, TCIBS tIbs)
        {
            tIbs.gCBS.gRed = new TRed { pRedAliq = linha.CBS.U_Reducao2.ParseToString(2), pAliqEfet = linha.CBS.PercentualAliquotaEfetiva.ParseToString(4) };
            tIbs.gIBSUF.gRed = new TRed { pRedAliq = linha.IBSUF.U_Reducao2.ParseToString(2), pAliqEfet = linha.IBSUF.PercentualAliquotaEfetiva.ParseToString(4) };
            tIbs.gIBSMun.gRed = new TRed { pRedAliq = linha.IBSMUN.U_Reducao2.ParseToString(2), pAliqEfet = linha.IBSMUN.PercentualAliquotaEfetiva.ParseToString(4) };
            // Class codes 200022 and 200024 also switch to regular taxation, so their rates are
            // zeroed after the reduction subgroups are set.
            switch (linha.CBS.CclassTrib)
            {
                case "200022":
                case "200024":
                    CarregarTributacaoRegular(linha, tIbs);
                    break;
            }
        }

        /// <summary>
        /// Each tax's deferral percentage comes from its ValorAliquotaFcpDif field and its deferred
        /// value from its ValorFcpDif field.
        /// </summary>
        private static void CarregarDiferimento(NotaFiscalLinha linha, TCIBS tIbs)
        {
            tIbs.gCBS.gDif = new TDif { pDif = linha.CBS.ValorAliquotaFcpDif.ParseToString(2), vDif = linha.CBS.ValorFcpDif.ParseToString(2) };
            tIbs.gIBSUF.gDif = new TDif { pDif = linha.IBSUF.ValorAliquotaFcpDif.ParseToString(2), vDif = linha.IBSUF.ValorFcpDif.ParseToString(2) };
            tIbs.gIBSMun.gDif = new TDif { pDif = linha.IBSMUN.ValorAliquotaFcpDif.ParseToString(2), vDif = linha.IBSMUN.ValorFcpDif.ParseToString(2) };
        }

        /// <summary>
        /// Returns null, omitting the IS group, when the line has no IS tax. CSTIS is the class
        /// code through MaxLength(3). The taxable unit and quantity come from the line itself
        /// rather than from the IS values.
        /// </summary>
        private TIS GetDetImpostoIs(NotaFiscalLinha linha)
        {
            if (!linha.IS.TemImposto) return null;

            TIS tIs = new TIS();

            tIs.CSTIS = linha.IS.CclassTrib.MaxLength(3);
            tIs.cClassTribIS = linha.IS.CclassTrib;
            tIs.vBCIS = linha.IS.BaseCalculo.ParseToString(2);
            tIs.pIS = linha.IS.Aliquota.ParseToString(2);
            tIs.uTrib = linha.UnidadeTrib;
            tIs.qTrib = linha.QuantidadeTrib.ParseToString(4);
            tIs.vIS = linha.IS.ValorImposto.ParseToString(2);

            return tIs;
        }

        /// <summary>
        /// Changes the line's ICMS, PIS and COFINS objects in place, so anything that reads them
        /// afterwards sees the adjusted values.
        /// </summary>
        private static void AjustarValoresRegimeEspecialMG(NotaFiscalLinha linha)
        {
            linha.Icms.AjustarValoresIcmsParaRegimeEspecialMg();
            linha.Pis.AjustarValoresPisCofinsParaRegimeEspecialMG();
            linha.Cofins.AjustarValoresPisCofinsParaRegimeEspecialMG();
        }

        /// <summary>
        /// Copies the interstate sharing values one to one, with percentages through
        /// ParseToString(4) and amounts through 2. ObterAliquotaIntEstEnv turns the interstate rate
        /// into an enum value.
        /// </summary>
        private static TNFeInfNFeDetImpostoICMSUFDest GetDetImpostoIcmsUfDest(NotaFiscalLinha linha,
            TNFeInfNFeDetImposto imposto)
        {
            var icmsOperacoesInterestaduais = linha.IcmsOperacoesInterstaduais;

            return new TNFeInfNFeDetImpostoICMSUFDest
            {
                vBCUFDest = icmsOperacoesInterestaduais.BaseCalculoUfDestinatario.ParseToString(2),
                vBCFCPUFDest = icmsOperacoesInterestaduais.BaseCalculoFundoCombatePobrezaDestinatario.ParseToString(2),
                pFCPUFDest = icmsOperacoesInterestaduais.PercentualIcmsFundoCombateProbreza.ParseToString(4),
                pICMSUFDest = icmsOperacoesInterestaduais.AliquotaInternaUfDestinatario.ParseToString(4),
                pICMSInter = ObterAliquotaIntEstEnv(icmsOperacoesInterestaduais.AliquotaInterestadualUfEnvolvidas),
                pICMSInterPart = icmsOperacoesInterestaduais.PercentualProvisorioPartilhaEntreEstados.ParseToString(4),
                vFCPUFDest = icmsOperacoesInterestaduais.ValorIcmsFundoCombatePobreza.ParseToString(2),
                vICMSUFDest = icmsOperacoesInterestaduais.ValorIcmsPartilhaUfDestinatario.ParseToString(2),
                vICMSUFRemet = icmsOperacoesInterestaduais.ValorIcmsPartilhaUfRemetente.ParseToString(2)
            };
        }

        /// <summary>
        /// Only exact matches count: 4 gives Item400, 7 gives Item700, and every other value gives
        /// Item1200, including 12 but also 0 or 4.5.
        /// </summary>
        private static TNFeInfNFeDetImpostoICMSUFDestPICMSInter ObterAliquotaIntEstEnv(decimal aliquota)
        {
            if (aliquota == 4) return TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item400;

            if (aliquota == 7) return TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item700;

            return TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item1200;
        }

        /// <summary>
        /// Returns null unless the line has COFINS-ST and its base, rate and value are all
        /// non-zero. For example, base 100, rate 3 and value 0 still return null.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSST GetDetImpostoCofinsSt(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoCOFINSST tCofinsSt = new TNFeInfNFeDetImpostoCOFINSST();


            if (linha.CofinsSt.TemImposto)
            {
                if (linha.CofinsSt.BaseCalculo != 0 && linha.CofinsSt.Aliquota != 0 && linha.CofinsSt.ValorImposto != 0)
                {
                    // ItemsElementName and Items are parallel arrays: index 0 pairs vBC with the
                    // base and index 1 pairs pCOFINS with the rate, so their order must stay
                    // aligned.
                    tCofinsSt.ItemsElementName = new System.Collections.Generic.List<ItemsChoiceType5>()
                    {
                        ItemsChoiceType5.vBC,
                        ItemsChoiceType5.pCOFINS
                    }.ToArray();

                    tCofinsSt.Items = new System.Collections.Generic.List<string>()
                    {
                        linha.CofinsSt.BaseCalculo.ParseToString(2),
                        linha.CofinsSt.Aliquota.ParseToString(2)
                    }.ToArray();

                    tCofinsSt.vCOFINS = linha.CofinsSt.ValorImposto.ParseToString(2);
                    tCofinsSt.indSomaCOFINSST = linha.CofinsSt.IndSomaSt;
                }
                else
                {
                    tCofinsSt = null;
                }
            }
            else
            {
                tCofinsSt = null;
            }

            return tCofinsSt;
        }
    }
}
