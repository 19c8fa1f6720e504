/*
 * Builds the per-item tax groups of the Nfe_400_RTrib invoice schema from an invoice line
 * (NotaFiscalLinha) and its invoice (NotaFiscal). CarregarTcibs fills a TCIBS from the line's CBS,
 * IBSUF and IBSMUN values. It then adds reduction, deferral or suspension subgroups according to
 * the CST group, and finally the government-purchase and regular-taxation groups. The monophasic
 * path either fills a legacy layout keyed by the class code or, when the invoice option
 * AtualizacaoSchemaIbsCbsMonofasico is set, a layout where the emission year picks ad rem or ad
 * valorem. Every monophasic value is a fixed zero string, apart from the quantity "1.0000" in the
 * standard ad rem groups. Other builders return the IS, interstate ICMS destination, COFINS-ST and
 * COFINS groups, or null when the line does not qualify.
 */
using System;
using InvoiceOne.DI.Models;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;
using TIS = Nfe_400_RTrib.TIS;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Always replaces imposto.Item with a TMonofasia. With the schema-update option on, it
        /// delegates to ObterMonofasiaNotaTecnica2025002v152 and returns early. Otherwise it uses
        /// the legacy shape: item totals of "0.00" plus at most one subgroup, chosen by the line's
        /// CBS class code.
        /// </summary>
        private void CarregarTcibsMonofasico(NotaFiscalLinha linha, Nfe_400_RTrib.TTribNFe imposto, NotaFiscal notaFiscal)
        {
            // This must be checked before the legacy switch, since the two layouts fill different
            // members of TMonofasia.
            if (notaFiscal.Opcoes.AtualizacaoSchemaIbsCbsMonofasico)
            {
                imposto.Item = ObterMonofasiaNotaTecnica2025002v152(linha, notaFiscal);
                return;
            }

            var monofasia = new Nfe_400_RTrib.TMonofasia()
            {
                vTotIBSMonoItem = "0.00",
                vTotCBSMonoItem = "0.00"
            };

            // Four class codes each pick one subgroup: 620001 gives gMonoPadrao, 620002
            // gMonoReten, 620003 gMonoRet and 620004 gMonoDif. Any other code, for example 620005,
            // falls through with no subgroup and keeps only the two totals.
            switch (linha.CBS.CclassTrib)
            {
                case "620001":
                    monofasia.gMonoPadrao = new Nfe_400_RTrib.TMonofasiaGMonoPadrao()
                    {
                        qBCMono = "1.0000",
                        adRemIBS = "0.00",
                        adRemCBS = "0.00",
                        vIBSMono = "0.00",
                        vCBSMono = "0.00",
                    };
                    break;
                case "620002":
                    monofasia.gMonoReten = new Nfe_400_RTrib.TMonofasiaGMonoReten()
                    {
                        qBCMonoReten = "0.00",
                        adRemIBSReten = "0.00",
                        vIBSMonoReten = "0.00",
                        adRemCBSReten = "0.00",
                        vCBSMonoReten = "0.00",
                    };
                    break;
                case "620003":
                    monofasia.gMonoRet = new Nfe_400_RTrib.TMonofasiaGMonoRet()
                    {
                        qBCMonoRet = "0.00",
                        adRemIBSRet = "0.00",
                        vIBSMonoRet = "0.00",
                        adRemCBSRet = "0.00",
                        vCBSMonoRet = "0.00",
                    };
                    break;
                case "620004":
                    monofasia.gMonoDif = new Nfe_400_RTrib.TMonofasiaGMonoDif()
                    {
                        pDifIBS = "0.00",
                        vIBSMonoDif = "0.00",
                        pDifCBS = "0.00",
                        vCBSMonoDif = "0.00",
                    };
                    break;
            }

            imposto.Item = monofasia;
        }

        /// <summary>
        /// True for 620001 and 620002. A 620002 line is therefore counted as standard too, and in
        /// the newer builders it gets both gMonoPadrao and gMonoReten.
        /// </summary>
        internal static bool InformaMonofasiaPadrao(NotaFiscalLinha linha)
        {
            return linha.CBS.CclassTrib is "620001" or "620002";
        }

        /// <summary>
        /// Only 620002 produces the retention subgroup.
        /// </summary>
        internal static bool InformaMonofasiaRetencao(NotaFiscalLinha linha)
        {
            return linha.CBS.CclassTrib is "620002";
        }

        /// <summary>
        /// True for 620004, 620005 and 620006. These lines get gMonoRet in the newer builders.
        /// </summary>
        internal static bool InformaMonofasiaRetidaAnteriormente(NotaFiscalLinha linha)
        {
            return linha.CBS.CclassTrib is "620004" or "620005" or "620006";
        }

        /// <summary>
        /// Only 620004 and 620005 add the biofuel difference group. A 620006 line gets gMonoRet
        /// alone.
        /// </summary>
        internal static bool InformaMonofasiaDiferencaBiocombustivel(NotaFiscalLinha linha)
        {
            return linha.CBS.CclassTrib is "620004" or "620005";
        }

        /// <summary>
        /// Decides from the line's CST code (the class code passed through MaxLength(3)) whether
        /// the line counts in the regular totals. Codes in Consts.GrupoCstImune are always
        /// excluded. Codes in Consts.GrupoCstMono are excluded only when the schema-update option
        /// is on; with the option off, a monophasic line still counts.
        /// </summary>
        internal static bool LinhaEntraNosTotaisRegulares(NotaFiscalLinha linha, NotaFiscal notaFiscal)
        {
            var cstTributacao = linha.CBS.CclassTrib.MaxLength(3);

            if (Consts.GrupoCstImune.Contains(cstTributacao))
            {
                return false;
            }

            return !notaFiscal.Opcoes.AtualizacaoSchemaIbsCbsMonofasico || !Consts.GrupoCstMono.Contains(cstTributacao);
        }

        /// <summary>
        /// Gate for the newer layout: only codes 620001, 620002, 620004, 620005 and 620006 get
        /// IBS/CBS subgroups. For example, 620003 gets totals only, whereas the legacy switch would
        /// give it gMonoRet.
        /// </summary>
        internal static bool InformaGrupoDaMonofasia(NotaFiscalLinha linha)
        {
            return InformaMonofasiaPadrao(linha) || InformaMonofasiaRetidaAnteriormente(linha);
        }

        /// <summary>
        /// Strictly greater than 2028: an invoice emitted in 2028 uses IBS ad valorem, one emitted
        /// in 2029 uses ad rem.
        /// </summary>
        internal static bool IbsMonofasicoAdRem(NotaFiscal notaFiscal)
        {
            return notaFiscal.ObterDataDeEmissao().Year > 2028;
        }

        /// <summary>
        /// Strictly greater than 2026: 2026 gives CBS ad valorem, 2027 onward gives ad rem.
        /// </summary>
        internal static bool CbsMonofasicaAdRem(NotaFiscal notaFiscal)
        {
            return notaFiscal.ObterDataDeEmissao().Year > 2026;
        }

        /// <summary>
        /// The IBS and CBS modes are decided independently from the emission year. For an invoice
        /// emitted in 2027, the IBS group is ad valorem while the CBS group is ad rem; from 2029
        /// both are ad rem.
        /// </summary>
        private static Nfe_400_RTrib.TMonofasia ObterMonofasiaNotaTecnica2025002v152(NotaFiscalLinha linha, NotaFiscal notaFiscal)
        {
            var monofasia = new Nfe_400_RTrib.TMonofasia()
            {
                vTotIBSMonoItem = "0.00",
                vTotCBSMonoItem = "0.00",
            };

            // Lines outside the monophasic class codes return with the zero totals and no IBS or
            // CBS group.
            if (!InformaGrupoDaMonofasia(linha))
            {
                return monofasia;
            }

            if (IbsMonofasicoAdRem(notaFiscal))
            {
                monofasia.gIBSMonoAdRem = ObterIbsMonofasicoAdRem(linha);
            }
            else
            {
                monofasia.gIBSMonoAdValorem = ObterIbsMonofasicoAdValorem(linha);
            }

            if (CbsMonofasicaAdRem(notaFiscal))
            {
                monofasia.gCBSMonoAdRem = ObterCbsMonofasicaAdRem(linha);
            }
            else
            {
                monofasia.gCBSMonoAdValorem = ObterCbsMonofasicaAdValorem(linha);
            }

            return monofasia;
        }

        /// <summary>
        /// Each of the four subgroups is null unless its class-code predicate holds, so one line
        /// can carry several of them. For example, 620004 yields gMonoRet and gpBioDiferenca;
        /// 620002 yields gMonoPadrao and gMonoReten.
        /// </summary>
        private static Nfe_400_RTrib.TMonofasiaGIBSMonoAdRem ObterIbsMonofasicoAdRem(NotaFiscalLinha linha)
        {
            return new Nfe_400_RTrib.TMonofasiaGIBSMonoAdRem
            {
                gMonoPadrao = !InformaMonofasiaPadrao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdRemGMonoPadrao
                    {
                        qBCMono = "1.0000",
                        adRemIBS = "0.00",
                        vIBSMono = "0.00",
                    },
                gMonoReten = !InformaMonofasiaRetencao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdRemGMonoReten
                    {
                        qBCMonoReten = "0.0000",
                        adRemIBSReten = "0.00",
                        vIBSMonoReten = "0.00",
                    },
                gMonoRet = !InformaMonofasiaRetidaAnteriormente(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdRemGMonoRet
                    {
                        vIBSMonoRet = "0.00",
                    },
                gpBioDiferenca = !InformaMonofasiaDiferencaBiocombustivel(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdRemGpBioDiferenca
                    {
                        qBCBioComb = "0.0000",
                        vIBSDiferenca = "0.00",
                    },
            };
        }

        /// <summary>
        /// Same predicate-per-subgroup pattern as the ad rem builder. The standard and retention
        /// groups hold base and rate fields instead of a quantity and unit amount, and the standard
        /// group splits the value between state and municipality.
        /// </summary>
        private static Nfe_400_RTrib.TMonofasiaGIBSMonoAdValorem ObterIbsMonofasicoAdValorem(NotaFiscalLinha linha)
        {
            return new Nfe_400_RTrib.TMonofasiaGIBSMonoAdValorem
            {
                gMonoPadrao = !InformaMonofasiaPadrao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdValoremGMonoPadrao
                    {
                        vBCMono = "0.00",
                        pAliqMonoUF = "0.00",
                        vIBSMonoUF = "0.00",
                        pAliqMonoMun = "0.00",
                        vIBSMonoMun = "0.00",
                        vIBSMono = "0.00",
                    },
                gMonoReten = !InformaMonofasiaRetencao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdValoremGMonoReten
                    {
                        vBCMonoReten = "0.00",
                        pAliqMonoReten = "0.00",
                        vIBSMonoReten = "0.00",
                    },
                gMonoRet = !InformaMonofasiaRetidaAnteriormente(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdValoremGMonoRet
                    {
                        vIBSMonoRet = "0.00",
                    },
                gpBioDiferenca = !InformaMonofasiaDiferencaBiocombustivel(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGIBSMonoAdValoremGpBioDiferenca
                    {
                        qBCBioComb = "0.0000",
                        vIBSDiferenca = "0.00",
                    },
            };
        }

        /// <summary>
        /// CBS counterpart of the IBS ad rem builder, with the same subgroup selection by class
        /// code and CBS-named fields.
        /// </summary>
        private static Nfe_400_RTrib.TMonofasiaGCBSMonoAdRem ObterCbsMonofasicaAdRem(NotaFiscalLinha linha)
        {
            return new Nfe_400_RTrib.TMonofasiaGCBSMonoAdRem
            {
                gMonoPadrao = !InformaMonofasiaPadrao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdRemGMonoPadrao
                    {
                        qBCMono = "1.0000",
                        adRemCBS = "0.00",
                        vCBSMono = "0.00",
                    },
                gMonoReten = !InformaMonofasiaRetencao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdRemGMonoReten
                    {
                        qBCMonoReten = "0.0000",
                        adRemCBSReten = "0.00",
                        vCBSMonoReten = "0.00",
                    },
                gMonoRet = !InformaMonofasiaRetidaAnteriormente(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdRemGMonoRet
                    {
                        vCBSMonoRet = "0.00",
                    },
                gpBioDiferenca = !InformaMonofasiaDiferencaBiocombustivel(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdRemGpBioDiferenca
                    {
                        qBCBioComb = "0.0000",
                        vCBSDiferenca = "0.00",
                    },
            };
        }

        /// <summary>
        /// CBS counterpart of the IBS ad valorem builder. The CBS has a single rate, so there is no
        /// state or municipal split.
        /// </summary>
        private static Nfe_400_RTrib.TMonofasiaGCBSMonoAdValorem ObterCbsMonofasicaAdValorem(NotaFiscalLinha linha)
        {
            return new Nfe_400_RTrib.TMonofasiaGCBSMonoAdValorem
            {
                gMonoPadrao = !InformaMonofasiaPadrao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdValoremGMonoPadrao
                    {
                        vBCMono = "0.00",
                        pAliqMonoCBS = "0.00",
                        vCBSMono = "0.00",
                    },
                gMonoReten = !InformaMonofasiaRetencao(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdValoremGMonoReten
                    {
                        vBCMonoReten = "0.00",
                        pAliqMonoReten = "0.00",
                        vCBSMonoReten = "0.00",
                    },
                gMonoRet = !InformaMonofasiaRetidaAnteriormente(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdValoremGMonoRet
                    {
                        vCBSMonoRet = "0.00",
                    },
                gpBioDiferenca = !InformaMonofasiaDiferencaBiocombustivel(linha)
                    ? null
                    : new Nfe_400_RTrib.TMonofasiaGCBSMonoAdValoremGpBioDiferenca
                    {
                        qBCBioComb = "0.0000",
                        vCBSDiferenca = "0.00",
                    },
            };
        }

        /// <summary>
        /// Sets imposto.Item to a credit-transfer group carrying only the tax values. IBS is the
        /// sum of the municipal and state values, for example 1.50 + 3.50 gives 5.00; CBS is taken
        /// as is.
        /// </summary>
        private void CarregarTcibsTransferencia(NotaFiscalLinha linha, Nfe_400_RTrib.TTribNFe imposto, string grupoCst)
        {
            var tTransfCred = new Nfe_400_RTrib.TTransfCred()
            {
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                vCBS = linha.CBS.ValorImposto.ParseToString(2),
            };

            imposto.Item = tTransfCred;
        }

        /// <summary>
        /// Builds the full TCIBS for a line and stores it in imposto.Item last, after every
        /// subgroup has been attached. The order of the steps matters because later steps read or
        /// overwrite groups set by earlier ones.
        /// </summary>
        private static void CarregarTcibs(NotaFiscalLinha linha, Nfe_400_RTrib.TTribNFe imposto, string grupoCst, NotaFiscal notaFiscal)
        {
            // The group's vBC comes from the CBS base and is shared by IBS and CBS. vIBS is the
            // municipal plus state value, for example IBSMUN 2.00 + IBSUF 8.00 gives 10.00.
            var tIbs = new Nfe_400_RTrib.TCIBS()
            {
                vBC = linha.CBS.BaseCalculo.ParseToString(2),
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(2),
                gCBS = new Nfe_400_RTrib.TCIBSGCBS()
                {
                    pCBS = linha.CBS.Aliquota.ParseToString(2),
                    vCBS = linha.CBS.ValorImposto.ParseToString(2),
                },
                gIBSUF = new Nfe_400_RTrib.TCIBSGIBSUF()
                {
                    pIBSUF = linha.IBSUF.Aliquota.ParseToString(2),
                    vIBSUF = linha.IBSUF.ValorImposto.ParseToString(2),
                },
                gIBSMun = new Nfe_400_RTrib.TCIBSGIBSMun()
                {
                    pIBSMun = linha.IBSMUN.Aliquota.ParseToString(2),
                    vIBSMun = linha.IBSMUN.ValorImposto.ParseToString(2),
                },
            };

            // CST 515 gets both reduction and deferral, 200 only reduction, 550 suspension (which
            // rewrites the values set above), and 510 only deferral. Any other group keeps the
            // plain values.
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
                    CarregarSuspensao(linha, tIbs);
                    break;
                case "510":
                    CarregarDiferimento(linha, tIbs);
                    break;
                default:
                    break;
            }

            // The government step runs before the regular-taxation step. The latter returns early
            // when gTribRegular is already set, which the reduction or suspension paths can do.
            PreencherTipoGovernamental(linha, notaFiscal, tIbs);
            CarregarTributacaoRegularInformada(linha, tIbs, grupoCst);
            imposto.Item = tIbs;
        }

        /// <summary>
        /// Adds gTribRegular only when all of these hold: no earlier step set it, the line marks
        /// the regular class as informed on the line, that class is not blank, and the CST group is
        /// listed in Consts.GrupoCstTributacaoRegular. Any failed check leaves tIbs unchanged.
        /// </summary>
        private static void CarregarTributacaoRegularInformada(NotaFiscalLinha linha, Nfe_400_RTrib.TCIBS tIbs, string grupoCst)
        {
            if (tIbs.gTribRegular != null)
            {
                return;
            }

            if (!linha.CBS.CclassTribRegularInformadoNaLinha)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(linha.CBS.CclassTribRegular))
            {
                return;
            }

            if (!Consts.GrupoCstTributacaoRegular.Contains(grupoCst))
            {
                return;
            }

            tIbs.gTribRegular = ObterTributacaoRegular(linha);
        }

        /// <summary>
        /// Skipped when TipoEnteGovernamental is Nenhum. Otherwise it reapplies the reduction
        /// groups, so a non-reducing CST still gets gRed and possibly gTribRegular. It also adds
        /// gTribCompraGov with rates formatted with 4 and values with 2.
        /// </summary>
        private static void PreencherTipoGovernamental(NotaFiscalLinha linha, NotaFiscal notaFiscal, Nfe_400_RTrib.TCIBS tIbs)
        {
            if (notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum)
            {
                return;
            }

            CarregarReducao(linha, tIbs);

            tIbs.gTribCompraGov = new Nfe_400_RTrib.TTribCompraGov
            {
                pAliqIBSUF = linha.IBSUF.Aliquota.ParseToString(4),
                vTribIBSUF = linha.IBSUF.ValorImposto.ParseToString(2),
                pAliqIBSMun = linha.IBSMUN.Aliquota.ParseToString(4),
                vTribIBSMun = linha.IBSMUN.ValorImposto.ParseToString(2),
                pAliqCBS = linha.CBS.Aliquota.ParseToString(4),
                vTribCBS = linha.CBS.ValorImposto.ParseToString(2),
            };
        }

        /// <summary>
        /// Suspension replaces the base with CBS ValorBaseOutras and zeroes every rate and value in
        /// the three groups. It always sets gTribRegular, so the later informed-regular step never
        /// applies to CST 550.
        /// </summary>
        private static void CarregarSuspensao(NotaFiscalLinha linha, Nfe_400_RTrib.TCIBS tIbs)
        {
            tIbs.vBC = linha.CBS.ValorBaseOutras.ParseToString(2);
            tIbs.gIBSUF.pIBSUF = decimal.Zero.ParseToString(2);
            tIbs.gIBSUF.vIBSUF = decimal.Zero.ParseToString(2);
            tIbs.gIBSMun.pIBSMun = decimal.Zero.ParseToString(2);
            tIbs.gIBSMun.vIBSMun = decimal.Zero.ParseToString(2);
            tIbs.gCBS.pCBS = decimal.Zero.ParseToString(2);
            tIbs.gCBS.vCBS = decimal.Zero.ParseToString(2);
            tIbs.gTribRegular = ObterTributacaoRegular(linha);
        }

        /// <summary>
        /// CSTReg is the regular class code through MaxLength(3), and cClassTribReg is the full
        /// code. Effective rates use ParseToString(4), amounts use ParseToString(2).
        /// </summary>
        private static Nfe_400_RTrib.TTribRegular ObterTributacaoRegular(NotaFiscalLinha linha)
        {
            return new Nfe_400_RTrib.TTribRegular
            {
                CSTReg = linha.CBS.CclassTribRegular.MaxLength(3),
                cClassTribReg = linha.CBS.CclassTribRegular,
                pAliqEfetRegCBS = linha.CBS.PercentualAliquotaEfetiva.ParseToString(4),
                pAliqEfetRegIBSUF = linha.IBSUF.PercentualAliquotaEfetiva.ParseToString(4),
                pAliqEfetRegIBSMun = linha.IBSMUN.PercentualAliquotaEfetiva.ParseToString(4),
                vTribRegCBS = linha.CBS.TribRegular.ParseToString(2),
                vTribRegIBSMun = linha.IBSMUN.TribRegular.ParseToString(2),
                vTribRegIBSUF = linha.IBSUF.TribRegular.ParseToString(2),
            };
        }

        /// <summary>
        /// Attaches gRed to each of the CBS, IBSUF and IBSMUN groups from that tax's own U_Reducao2
        /// and effective rate. Calling it twice, as happens for CST 200/515 on a government
        /// invoice, simply replaces the groups with the same values.
        /// </summary>
        private static void CarregarReducao(NotaFiscalLinha linha, Nfe_400_RTrib.TCIBS tIbs)
        {
            tIbs.gCBS.gRed = new Nfe_400_RTrib.TRed()
            {
                pRedAliq = linha.CBS.U_Reducao2.ParseToString(2),
                pAliqEfet = linha.CBS.PercentualAliquotaEfetiva.ParseToString(4),
            };

            tIbs.gIBSUF.gRed = new Nfe_400_RTrib.TRed()
            {
                pRedAliq = linha.IBSUF.U_Reducao2.ParseToString(2),
                pAliqEfet = linha.IBSUF.PercentualAliquotaEfetiva.ParseToString(4),
            };

            tIbs.gIBSMun.gRed = new Nfe_400_RTrib.TRed()
            {
                pRedAliq = linha.IBSMUN.U_Reducao2.ParseToString(2),
                pAliqEfet = linha.IBSMUN.PercentualAliquotaEfetiva.ParseToString(4),
            };

            // Only class codes 200022 and 200024 also get gTribRegular here. It is built with the
            // same fields as ObterTributacaoRegular, and it overwrites any group set before.
            switch (linha.CBS.CclassTrib)
            {
                case "200022":
                case "200024":
                    var _cBS = new Nfe_400_RTrib.TTribRegular
                    {
                        CSTReg = linha.CBS.CclassTribRegular.MaxLength(3),
                        cClassTribReg = linha.CBS.CclassTribRegular,
                        pAliqEfetRegCBS = linha.CBS.PercentualAliquotaEfetiva.ParseToString(4),
                        pAliqEfetRegIBSUF = linha.IBSUF.PercentualAliquotaEfetiva.ParseToString(4),
                        pAliqEfetRegIBSMun = linha.IBSMUN.PercentualAliquotaEfetiva.ParseToString(4),
                        vTribRegCBS = linha.CBS.TribRegular.ParseToString(2),
                        vTribRegIBSMun = linha.IBSMUN.TribRegular.ParseToString(2),
                        vTribRegIBSUF = linha.IBSUF.TribRegular.ParseToString(2),
                    };

                    tIbs.gTribRegular = _cBS;
                    break;
            }
        }

        /// <summary>
        /// Each tax's deferral group takes its percentage from ValorAliquotaFcpDif and its value
        /// from ValorFcpDif. The three taxes are filled independently, so a zero on one does not
        /// affect the others.
        /// </summary>
        private static void CarregarDiferimento(NotaFiscalLinha linha, Nfe_400_RTrib.TCIBS tIbs)
        {
            tIbs.gCBS.gDif = new Nfe_400_RTrib.TDif()
            {
                pDif = linha.CBS.ValorAliquotaFcpDif.ParseToString(2),
                vDif = linha.CBS.ValorFcpDif.ParseToString(2),
            };

            tIbs.gIBSUF.gDif = new Nfe_400_RTrib.TDif()
            {
                pDif = linha.IBSUF.ValorAliquotaFcpDif.ParseToString(2),
                vDif = linha.IBSUF.ValorFcpDif.ParseToString(2),
            };

            tIbs.gIBSMun.gDif = new Nfe_400_RTrib.TDif()
            {
                pDif = linha.IBSMUN.ValorAliquotaFcpDif.ParseToString(2),
                vDif = linha.IBSMUN.ValorFcpDif.ParseToString(2),
            };
        }

        /// <summary>
        /// Returns null when the line has no IS tax, so the caller gets no IS group. Otherwise the
        /// CST is the IS class code through MaxLength(3), and the quantity uses four places.
        /// </summary>
        private TIS GetDetImpostoIs(NotaFiscalLinha linha)
        {
            if (!linha.IS.TemImposto)
            {
                return null;
            }

            return new TIS
            {
                CSTIS = linha.IS.CclassTrib.MaxLength(3),
                cClassTribIS = linha.IS.CclassTrib,
                vBCIS = linha.IS.BaseCalculo.ParseToString(2),
                pIS = linha.IS.Aliquota.ParseToString(2),
                uTrib = linha.UnidadeTrib,
                qTrib = linha.QuantidadeTrib.ParseToString(4),
                vIS = linha.IS.ValorImposto.ParseToString(2),
            };
        }

        /// <summary>
        /// Mutates the line's ICMS, PIS and COFINS objects in place through three adjustment calls.
        /// Anything reading those values afterwards sees the adjusted amounts.
        /// </summary>
        private static void AjustarValoresRegimeEspecialMG(NotaFiscalLinha linha)
        {
            linha.Icms.AjustarValoresIcmsParaRegimeEspecialMg();
            linha.Pis.AjustarValoresPisCofinsParaRegimeEspecialMG();
            linha.Cofins.AjustarValoresPisCofinsParaRegimeEspecialMG();
        }

        /// <summary>
        /// All fields come from the line's IcmsOperacoesInterstaduais. Percentages use
        /// ParseToString(4) and amounts (2), except pICMSInter, which is mapped to an enum value.
        /// </summary>
        private static Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDest GetDetImpostoIcmsUfDest(
            NotaFiscalLinha linha,
            Nfe_400_RTrib.TNFeInfNFeDetImposto imposto)
        {
            var vICMSUFDest = linha.IcmsOperacoesInterstaduais;
            return new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDest()
            {
                vBCUFDest = vICMSUFDest.BaseCalculoUfDestinatario.ParseToString(2),
                vBCFCPUFDest = vICMSUFDest.BaseCalculoFundoCombatePobrezaDestinatario.ParseToString(2),
                pFCPUFDest = vICMSUFDest.PercentualIcmsFundoCombateProbreza.ParseToString(4),
                pICMSUFDest = vICMSUFDest.AliquotaInternaUfDestinatario.ParseToString(4),
                pICMSInter = ObterAliquotaIntEstEnv(vICMSUFDest.AliquotaInterestadualUfEnvolvidas),
                pICMSInterPart = vICMSUFDest.PercentualProvisorioPartilhaEntreEstados.ParseToString(4),
                vFCPUFDest = vICMSUFDest.ValorIcmsFundoCombatePobreza.ParseToString(2),
                vICMSUFDest = vICMSUFDest.ValorIcmsPartilhaUfDestinatario.ParseToString(2),
                vICMSUFRemet = vICMSUFDest.ValorIcmsPartilhaUfRemetente.ParseToString(2),
            };
        }

        /// <summary>
        /// Exact matches only: 4 gives Item4, 7 gives Item7, and any other rate, including 12, 0 or
        /// 4.5, gives Item12.
        /// </summary>
        private static Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDestPICMSInter ObterAliquotaIntEstEnv(decimal aliquota)
        {
            return aliquota != 4M
                       ? aliquota != 7M
                           ? Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item12
                           : Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item7
                       : Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSUFDestPICMSInter.Item4;
        }

        /// <summary>
        /// Returns null unless the line has COFINS-ST and base, rate and value are all non-zero.
        /// ItemsElementName and Items are parallel arrays, so their orders must match: vBC, then
        /// pCOFINS.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoCOFINSST GetDetImpostoCofinsSt(NotaFiscalLinha linha)
        {
            var cofinsst = new Nfe_400_RTrib.TNFeInfNFeDetImpostoCOFINSST();
            if (linha.CofinsSt.TemImposto)
            {
                if (linha.CofinsSt.BaseCalculo != decimal.Zero && linha.CofinsSt.Aliquota != decimal.Zero && linha.CofinsSt.ValorImposto != decimal.Zero)
                {
                    cofinsst.ItemsElementName = new List<Nfe_400_RTrib.ItemsChoiceType4>() { Nfe_400_RTrib.ItemsChoiceType4.vBC, Nfe_400_RTrib.ItemsChoiceType4.pCOFINS }.ToArray();
                    cofinsst.Items = new List<string>() { linha.CofinsSt.BaseCalculo.ParseToString(2), linha.CofinsSt.Aliquota.ParseToString(2) }.ToArray();
                    cofinsst.vCOFINS = linha.CofinsSt.ValorImposto.ParseToString(2);
                    cofinsst.indSomaCOFINSST = linha.CofinsSt.IndSomaSt;
                }
                else
                {
                    cofinsst = null;
                }
            }
            else
            {
                cofinsst = null;
            }

            return cofinsst;
        }

        /// <summary>
        /// Returns null for a null or empty CST. Otherwise CSTs 01 and 02 build the rate group, 03
        /// the quantity group, 04 to 09 the non-taxed group, and 99 the other group.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoCOFINS GetDetImpostoCofins(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(linha.CstCofins))
            {
                return null;
            }

            var cofins = new Nfe_400_RTrib.TNFeInfNFeDetImpostoCOFINS();                       

            switch (linha.CstCofins)
            {
                case "01":
                case "02":
                    cofins.Item = GetDetImpostoCofinsAliq(linha);
                    break;

                case "03":
                    cofins.Item = GetDetImpostoCofinsQtde(linha);
                    break;

                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    cofins.Item = GetDetImpostoCofinsNT(linha);
                    break;

                case "99":
                    cofins.Item = GetDetImpostoCofinsOutr(linha);
                    break;

                // Unknown CSTs also build the other group, so any non-empty CST produces a COFINS
                // element.
                default:
                    cofins.Item = GetDetImpostoCofinsOutr(linha);
                    break;
            }

            return cofins;
        }
    }
}
