/*
 * Builds the ICMS group of a line for the Simples Nacional CSOSN codes 101, 102/103/300/400, 201,
 * 202/203, 500 and 900. It also builds the normal-regime CST 70 and 90 groups, the ICMSPart group
 * for CST 90 and the fuel variant of CST 60. The builders reuse the origin and base-mode helpers
 * from the ICMS part of InvoiceMapper400RTrib and read the same class-wide state. Amounts are
 * mostly turned into text with ParseToString(2). The CSOSN 500 and fuel CST 60 builders replace
 * tax records on the line they are given, so callers see changed records afterwards.
 */
namespace InvoiceOne.DI.Processes
{
    using InvoiceOne.DI.Models;
    using TaxOne.Tipos;
    using Nampula.DI;
    using InvoiceOne.DI.Helpers;
    using Nampula.DI.B1.Counties;
    using static Nampula.DI.B1.Documents.Line;
    using Nampula.DI.B1.Documents;
    //! ************************************************
    // ! <summary>
    // ! Gerador da nota fiscal 400RTrib
    // ! </summary>
    // ! ************************************************
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        #region Getters dos campos dos icms

        /// <summary>
        /// Número 900
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900 GetDetImpostoIcms900(Models.NotaFiscalLinha linha)
        {
            // CSOSN 900 carries the full ICMS, ST, FCP-ST and Simples Nacional credit fields.
            // Unlike most groups here, origSpecified is also set to true.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900 detImpostoIcmsTributadoIntegralmente = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900();

            detImpostoIcmsTributadoIntegralmente.orig = GetDetImpostoIcmsOrig(linha);
            detImpostoIcmsTributadoIntegralmente.origSpecified = true;

            detImpostoIcmsTributadoIntegralmente.CSOSN = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900CSOSN.Item900;
            detImpostoIcmsTributadoIntegralmente.modBC = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            detImpostoIcmsTributadoIntegralmente.vBC = linha.Icms.BaseCalculo.ParseToString(2);

            // pRedBC is written only for a nonzero reduction, since default(decimal) is 0.
            if (linha.Icms.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsTributadoIntegralmente.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsTributadoIntegralmente.pICMS = linha.Icms.Aliquota.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900ModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);

            // pMVAST needs a nonzero U_Lucro and the parsed ST mode Item4 together.
            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsTributadoIntegralmente.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN900ModBCST.Item4)
            {
                detImpostoIcmsTributadoIntegralmente.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsTributadoIntegralmente.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsTributadoIntegralmente.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            //FCPST
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                // In the Simples Nacional groups FCP-ST is written only when that record has tax.
                // Unlike the normal-regime groups, ExibirFCPsemPercentualTributado plays no part
                // here.
                detImpostoIcmsTributadoIntegralmente.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // Entry-complement zeroing of vBC and pICMS, formatted to _decimalForTotal. It must
            // follow the regular assignments, and vICMS and the ST fields keep their values.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                detImpostoIcmsTributadoIntegralmente.vBC = 0m.ParseToString(_decimalForTotal);
                detImpostoIcmsTributadoIntegralmente.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            //Creditos de ICMS do Simples Nacional
            detImpostoIcmsTributadoIntegralmente.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            // The credit rate and value come from the line itself, not from a tax record. They are
            // written even when zero.
            detImpostoIcmsTributadoIntegralmente.vCredICMSSN = linha.ValorCredSn.ParseToString(2);

            return detImpostoIcmsTributadoIntegralmente;
        }

        /// <summary>
        /// Numero 500
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN500 GetDetImpostoIcms500(Models.NotaFiscalLinha linha, Models.NotaFiscalOpcoes opcoes)
        {
            // CSOSN 500 follows the same steps as the CST 60 builder: the retained ST fields,
            // optional retained FCP-ST, effective ICMS under NT 2018.005, then replacement of the
            // line's records. One difference is that retained FCP-ST needs TemImposto here, with
            // no fallback on the FCP rate.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN500 detImpostoIcmsSt = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN500();

            detImpostoIcmsSt.orig = GetDetImpostoIcmsOrig(linha);

            detImpostoIcmsSt.CSOSN = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN500CSOSN.Item500;
            detImpostoIcmsSt.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsSt.pST = linha.IcmsRetidoSt.Aliquota.ParseToString(2);
            detImpostoIcmsSt.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2);

            //FCPST
            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto)
            {
                detImpostoIcmsSt.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsSt.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString(2);
                detImpostoIcmsSt.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString(2);
            }

            // Effective-ICMS fields need the NT 2018.005 option and a positive effective value.
            // With the option on and a zero value, they stay unset.
            if (opcoes.DeveConsiderarNt2018005 && linha.IcmsEfetivo.ValorImposto > decimal.Zero)
            {
                detImpostoIcmsSt.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString(2);
                detImpostoIcmsSt.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString(2);
                detImpostoIcmsSt.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString(2);
                detImpostoIcmsSt.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString(2);
            }

            if (opcoes.DeveConsiderarNt2018005)
            {
                // A positive ValorIcmsSubstituido wins, so 8.40 gives 8.40 whatever Icms holds;
                // zero or less falls back to Icms.ValorImposto. This read must happen before
                // linha.Icms is replaced just below.
                detImpostoIcmsSt.vICMSSubstituto = linha.ValorIcmsSubstituido > decimal.Zero ? linha.ValorIcmsSubstituido.ParseToString(2) : linha.Icms.ValorImposto.ParseToString(2);
                // Replacing linha.Icms changes the caller's line, so later readers see the freshly
                // created record.
                linha.Icms = new NotaFiscalImposto();
            }

            // IcmsSt and the FCP-ST record are replaced on every call, whether or not the NT
            // option is on.
            linha.IcmsSt = new InvoiceOne.DI.Models.NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new InvoiceOne.DI.Models.NotaFiscalImposto();

            return detImpostoIcmsSt;
        }

        /// <summary>
        /// Número 202 ou 203
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202 GetDetImpostoIcms202_203(Models.NotaFiscalLinha linha)
        {
            // CSOSN 202 and 203 share one group. The CSOSN is parsed from linha.CstSuffix rather
            // than fixed, so the line's own code decides which item is written. The group has no
            // own ICMS or credit fields.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202 detImpostoIcmsTributadoIntegralmente = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202();

            detImpostoIcmsTributadoIntegralmente.orig = GetDetImpostoIcmsOrig(linha);

            detImpostoIcmsTributadoIntegralmente.CSOSN = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202CSOSN>(linha.CstSuffix, "CSOSN", linha.TableName, FieldsName.CSTCode);

            detImpostoIcmsTributadoIntegralmente.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202ModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);

            // The margin is written only with a nonzero U_Lucro and the parsed ST mode Item4.
            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsTributadoIntegralmente.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN202ModBCST.Item4)
            {
                detImpostoIcmsTributadoIntegralmente.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsTributadoIntegralmente.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsTributadoIntegralmente.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            //FCPST
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                // FCP-ST needs TemImposto on the FCP-ST record, with no setting-based fallback.
                detImpostoIcmsTributadoIntegralmente.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            return detImpostoIcmsTributadoIntegralmente;
        }

        /// <summary>
        /// Número 201
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201 GetDetImpostoIcms201(Models.NotaFiscalLinha linha)
        {
            // CSOSN 201 has the same ST and FCP-ST fields as 202/203, with a fixed CSOSN and the
            // Simples Nacional credit added at the end.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201 detImpostoIcmsTributadoIntegralmente = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201();

            detImpostoIcmsTributadoIntegralmente.orig = GetDetImpostoIcmsOrig(linha);

            detImpostoIcmsTributadoIntegralmente.CSOSN = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201CSOSN.Item201;
            detImpostoIcmsTributadoIntegralmente.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201ModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsTributadoIntegralmente.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN201ModBCST.Item4)
            {
                detImpostoIcmsTributadoIntegralmente.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                // A zero ST reduction leaves pRedBCST unset.
                detImpostoIcmsTributadoIntegralmente.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsTributadoIntegralmente.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsTributadoIntegralmente.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            //FCPST
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                detImpostoIcmsTributadoIntegralmente.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                detImpostoIcmsTributadoIntegralmente.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            //Creditos de ICMS do Simples Nacional
            detImpostoIcmsTributadoIntegralmente.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            // Both credit fields are written last and unconditionally, even when zero.
            detImpostoIcmsTributadoIntegralmente.vCredICMSSN = linha.ValorCredSn.ParseToString(2);

            return detImpostoIcmsTributadoIntegralmente;
        }

        /// <summary>
        /// Número 102, 103, 300 ou 400
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN102 GetDetImpostoIcms102_103_300_400(Models.NotaFiscalLinha linha)
        {
            // One builder serves four codes because the CSOSN is parsed from CstSuffix. Only the
            // origin and the CSOSN are carried.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN102 detImpostoIcms = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN102
            {
                orig = GetDetImpostoIcmsOrig(linha),
                origSpecified = true,
                CSOSN = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN102CSOSN>(linha.CstSuffix, "CSOSN", linha.TableName, FieldsName.CSTCode),
            };

            return detImpostoIcms;
        }

        /// <summary>
        /// Número 101
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN101 GetDetImpostoIcms101(Models.NotaFiscalLinha linha)
        {
            // CSOSN 101 carries only the origin, the CSOSN and the credit rate and value taken
            // from the line.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN101 detImpostoIcmsSimplesNacional = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN101
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN101CSOSN.Item101,

                //Creditos de ICMS do Simples Nacional
                pCredSN = linha.AliquotaCredSn.ParseToString(2),
                vCredICMSSN = linha.ValorCredSn.ParseToString(2),
            };

            return detImpostoIcmsSimplesNacional;
        }

        #region Grupo 90

        /// <summary>
        /// Número 90
        /// </summary>
        private object GetDetImpostoIcms90(Models.NotaFiscalLinha linha)
        {
            // Lines flagged DeveInformaGrupoIcmsPart get the ICMSPart group with CST 90 instead,
            // which is why the declared return type is object.
            if (linha.DeveInformaGrupoIcmsPart)
            {
                return GetDetImpostoIcmsPart90(linha);
            }

            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90 detImpostoIcmsDiferido = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90();

            detImpostoIcmsDiferido.orig = GetDetImpostoIcmsOrig(linha);
            detImpostoIcmsDiferido.CST = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90CST.Item90;
            detImpostoIcmsDiferido.modBC = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90ModBC>(
                GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);

            // This group takes pRedBC from U_ReduICMS, while the ICMSPart and CST 70 groups read
            // U_Reducao1. A zero value leaves pRedBC unset.
            if (linha.Icms.U_ReduICMS != default(decimal))
            {
                detImpostoIcmsDiferido.pRedBC = linha.Icms.U_ReduICMS.ParseToString(2);
            }

            detImpostoIcmsDiferido.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            detImpostoIcmsDiferido.pICMS = linha.Icms.Aliquota.ParseToString(2);
            detImpostoIcmsDiferido.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            //FCP
            if (linha.ICMSFCombatePobreza.TemImposto)
            {
                // FCP here needs TemImposto only. The FCP-ST test further down also accepts the
                // rate-plus-setting fallback.
                detImpostoIcmsDiferido.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                detImpostoIcmsDiferido.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                detImpostoIcmsDiferido.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            detImpostoIcmsDiferido.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90ModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);


            // The margin goes out only when U_Lucro is nonzero and the parsed ST mode is Item4.
            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsDiferido.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS90ModBCST.Item4)
            {
                detImpostoIcmsDiferido.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsDiferido.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsDiferido.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsDiferido.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsDiferido.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            // Without exemption these fields are not cleared here, unlike CST 70, so they stay as
            // the new group object had them. indDeduzDeson needs the NT 2023.004 option.
            if (linha.Icms.TemDesoneracao)
            {
                detImpostoIcmsDiferido.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                detImpostoIcmsDiferido.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                detImpostoIcmsDiferido.indDeduzDeson = _opcoes.DeveConsiderarNt2023004 ? linha.Icms.IndicadorIcmsDesonerado : null;
            }

            // FCP-ST is written when the FCP-ST record has tax. It is also written when the non-ST
            // ICMSFCombatePobreza record has a nonzero rate and ExibirFCPsemPercentualTributado is
            // on.
            if (linha.ICMSFCombatePobrezaSt.TemImposto || (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                detImpostoIcmsDiferido.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsDiferido.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                detImpostoIcmsDiferido.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // The ST exemption depends on TemDesoneracaoSt and is cleared explicitly otherwise.
            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                detImpostoIcmsDiferido.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString(2);
                detImpostoIcmsDiferido.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                detImpostoIcmsDiferido.vICMSSTDeson = null;
                detImpostoIcmsDiferido.motDesICMSST = null;
            }

            // Entry-complement zeroing of vBC and pICMS; it runs last so it overrides the values
            // set above.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                detImpostoIcmsDiferido.vBC = 0m.ParseToString(_decimalForTotal);
                detImpostoIcmsDiferido.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return detImpostoIcmsDiferido;
        }

        /// <summary>
        /// Número 90
        /// </summary>
        private object GetDetImpostoIcmsPart90(Models.NotaFiscalLinha linha)
        {
            // The ICMSPart group for CST 90 mirrors GetDetImpostoIcmsPart10, but with CST 90 and
            // two-decimal formatting. It has no FCP or exemption fields.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPart detImpostoIcmsDiferido = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPart
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPartCST.Item90,
                modBC = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPartModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2),
            };

            // The own-operation reduction comes from U_Reducao1 and is written only when nonzero.
            if (linha.Icms.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsDiferido.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsDiferido.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPartModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);

            // The margin needs a nonzero U_Lucro and the parsed ST mode Item4.
            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsDiferido.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSPartModBCST.Item4)
            {
                detImpostoIcmsDiferido.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsDiferido.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsDiferido.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsDiferido.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsDiferido.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            // pBCOp comes from PercentualOpPropria on the Icms record. UFST is the delivery
            // address state in _notaFiscal parsed into TUf, so LocalEntrega and Endereco must be
            // set.
            detImpostoIcmsDiferido.pBCOp = linha.Icms.PercentualOpPropria.ParseToString(2);
            detImpostoIcmsDiferido.UFST = EnumExtention.ParseEnum<Nfe_400_RTrib.TUf>(_notaFiscal.LocalEntrega.Endereco.State, "icms.UFST", County.Definition.TableName, County.FieldsName.State);
            return detImpostoIcmsDiferido;
        }

        #endregion


        #region Grupo 70

        /// <summary>
        /// Número 70
        /// </summary>
        private object GetDetImpostoIcms70(Models.NotaFiscalLinha linha)
        {
            // CST 70 writes the reduced ICMS base, FCP, ST, FCP-ST, and both the regular and ST
            // exemption fields.
            Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70 detImpostoIcmsRedBC = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70();

            detImpostoIcmsRedBC.orig = GetDetImpostoIcmsOrig(linha);
            detImpostoIcmsRedBC.CST = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70CST.Item70;
            detImpostoIcmsRedBC.modBC = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70ModBC>(
                GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            detImpostoIcmsRedBC.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            // pRedBC is written even when the reduction is zero, unlike CST 90 and the ICMSPart
            // group.
            detImpostoIcmsRedBC.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            detImpostoIcmsRedBC.pICMS = linha.Icms.Aliquota.ParseToString(2);
            detImpostoIcmsRedBC.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            // FCP is written when the FCP record has tax, or when its rate is nonzero and
            // ExibirFCPsemPercentualTributado is on.
            if (linha.ICMSFCombatePobreza.TemImposto || (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                detImpostoIcmsRedBC.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                detImpostoIcmsRedBC.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                detImpostoIcmsRedBC.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            detImpostoIcmsRedBC.modBCST = EnumExtention.ParseEnumItem<Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70ModBCST>(
                GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha), "modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != default(decimal) && detImpostoIcmsRedBC.modBCST == Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70ModBCST.Item4)
            {
                detImpostoIcmsRedBC.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != default(decimal))
            {
                detImpostoIcmsRedBC.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            detImpostoIcmsRedBC.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsRedBC.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            detImpostoIcmsRedBC.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            // The FCP-ST fallback also tests the rate of the non-ST ICMSFCombatePobreza record,
            // not the FCP-ST record.
            if (linha.ICMSFCombatePobrezaSt.TemImposto || (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                detImpostoIcmsRedBC.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsRedBC.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                detImpostoIcmsRedBC.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // Regular exemption fields are written only with TemDesoneracao and cleared explicitly
            // otherwise. indDeduzDeson also needs the NT 2023.004 option.
            if (linha.Icms.TemDesoneracao)
            {
                detImpostoIcmsRedBC.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                detImpostoIcmsRedBC.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                detImpostoIcmsRedBC.indDeduzDeson = _opcoes.DeveConsiderarNt2023004 ? linha.Icms.IndicadorIcmsDesonerado : null;
            }
            else
            {
                detImpostoIcmsRedBC.vICMSDeson = null;
                detImpostoIcmsRedBC.motDesICMS = null;
                detImpostoIcmsRedBC.indDeduzDeson = null;
            }

            // ST exemption depends on TemDesoneracaoSt on the ST record and is cleared otherwise.
            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                detImpostoIcmsRedBC.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString(2);
                detImpostoIcmsRedBC.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                detImpostoIcmsRedBC.vICMSSTDeson = null;
                detImpostoIcmsRedBC.motDesICMSST = null;
            }

            // Entry-complement zeroing of vBC and pICMS, which runs last to override the values
            // above; vICMS keeps its value.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                detImpostoIcmsRedBC.vBC = 0m.ParseToString(_decimalForTotal);
                detImpostoIcmsRedBC.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return detImpostoIcmsRedBC;
        }

        #endregion

        #region Grupo 60

        /// <summary>
        /// Número 60
        /// </summary>
        private object GetDetImpostoCombIcms60(Models.NotaFiscalLinha linha, Models.NotaFiscalOpcoes opcoes)
        {
            // The fuel variant of CST 60 is reached from GetDetImpostoIcms60 when IcmsStComb is
            // set. It fills the ICMSST group with CST 60 and adds the destination ST values to the
            // retained-ST fields.
            var detImpostoIcmsRedST = new Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSST();

            detImpostoIcmsRedST.orig = GetDetImpostoIcmsOrig(linha);
            detImpostoIcmsRedST.CST = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSTCST.Item60;
            detImpostoIcmsRedST.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2);
            detImpostoIcmsRedST.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2);

            detImpostoIcmsRedST.pST = linha.IcmsRetidoSt.Aliquota.ParseToString(2);

            // Retained FCP-ST is written when its record has tax, or when the non-ST FCP rate is
            // nonzero and ExibirFCPsemPercentualTributado is on.
            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto || (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                detImpostoIcmsRedST.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString(2);
                detImpostoIcmsRedST.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString(2);
                detImpostoIcmsRedST.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString(2);
            }

            // Effective-ICMS fields need the NT 2018.005 option from the opcoes parameter and a
            // positive effective value.
            if (opcoes.DeveConsiderarNt2018005 && linha.IcmsEfetivo.ValorImposto > decimal.Zero)
            {
                detImpostoIcmsRedST.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString(2);
                detImpostoIcmsRedST.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString(2);
                detImpostoIcmsRedST.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString(2);
                detImpostoIcmsRedST.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString(2);
            }

            // The destination ST base and value from IcmsStDest are written on every call, even
            // when zero.
            detImpostoIcmsRedST.vBCSTDest = linha.IcmsStDest.BaseCalculo.ParseToString(2);
            detImpostoIcmsRedST.vICMSSTDest = linha.IcmsStDest.ValorImposto.ParseToString(2);

            if (opcoes.DeveConsiderarNt2018005)
            {
                // A positive ValorIcmsSubstituido wins; otherwise Icms.ValorImposto is used. This
                // read must precede the replacement of linha.Icms below.
                detImpostoIcmsRedST.vICMSSubstituto = linha.ValorIcmsSubstituido > decimal.Zero ? linha.ValorIcmsSubstituido.ParseToString(2) : linha.Icms.ValorImposto.ParseToString(2);
                linha.Icms = new NotaFiscalImposto();
            }

            // IcmsSt and the FCP-ST record of the caller's line are replaced on every call,
            // whatever the NT option.
            linha.IcmsSt = new InvoiceOne.DI.Models.NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new InvoiceOne.DI.Models.NotaFiscalImposto();

            return detImpostoIcmsRedST;
        }

        #endregion

        #endregion
    }
}
