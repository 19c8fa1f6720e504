/*
 * Builds the ICMS tax group of one invoice line for the normal tax regime, for CST 00, 10, 20, 30,
 * 40/41/50, 51 and 60, and turns each amount into text through ParseToString. Each builder reads
 * the line's tax records (Icms, IcmsSt, the FCP records, IcmsEfetivo, IcmsRetidoSt) together with
 * the class-wide _setting, _opcoes, _tipoNf, _decimalForTotal and _notaFiscal state. Three shared
 * helpers at the end supply the origin and the base-calculation modes: GetDetImpostoIcmsOrig,
 * GetDetImpostoIcmsmodBC and GetDetImpostoIcmsmodBcSt. The CST 60 builder also replaces tax
 * records on the line it is given, so that line is changed by the call, not only read.
 */
using InvoiceOne.DI.Models;
using Nampula.DI.B1.Counties;
using Nfe_400_RTrib;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {

        /// <summary>
        /// Lines flagged IcmsStComb are handed to GetDetImpostoCombIcms60, which returns a
        /// different group type, so the declared return type is object. The NT 2018.005 checks here
        /// use the opcoes parameter, while other builders read the _opcoes field.
        /// </summary>
        private object GetDetImpostoIcms60(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            if (linha.IcmsStComb)
            {
                return GetDetImpostoCombIcms60(linha, opcoes);
            }

            TNFeInfNFeDetImpostoICMSICMS60 icms = new TNFeInfNFeDetImpostoICMSICMS60();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS60CST.Item60;
            icms.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString();
            icms.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString();
            icms.pST = linha.IcmsRetidoSt.Aliquota.ParseToString();

            // Because && binds tighter than ||, the retained FCP-ST fields are written in two
            // cases. One is when the retained record has tax. The other is when
            // ICMSFCombatePobreza, the non-ST record, has a nonzero rate and
            // ExibirFCPsemPercentualTributado is on. Otherwise the three fields stay unset.
            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString();
                icms.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString();
                icms.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString();
            }

            // Effective-ICMS fields need both the NT 2018.005 option and a positive effective tax
            // value. With the option on and a value of zero, they stay unset.
            if (opcoes.DeveConsiderarNt2018005 &&
                linha.IcmsEfetivo.ValorImposto > 0)
            {
                icms.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString();
                icms.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString();
                icms.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString();
                icms.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString();
            }

            if (opcoes.DeveConsiderarNt2018005)
            {
                // A positive ValorIcmsSubstituido is used as is; otherwise the line's own ICMS
                // value is the fallback. For example, ValorIcmsSubstituido 0 and Icms.ValorImposto
                // 12.50 give the text of 12.50. This read must come before linha.Icms is replaced
                // on the next step.
                icms.vICMSSubstituto = linha.ValorIcmsSubstituido > 0
                    ? linha.ValorIcmsSubstituido.ParseToString()
                    : linha.Icms.ValorImposto.ParseToString();

                // Replacing linha.Icms changes the caller's line. Anything that reads the line
                // later sees the freshly created record, and a second call would take the fallback
                // from that new record.
                linha.Icms = new NotaFiscalImposto();
            }

            // IcmsSt and the FCP-ST record are replaced on every path, whatever the NT option. The
            // retained-ST values written above come from IcmsRetidoSt and are not touched.
            linha.IcmsSt = new NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto();

            return icms;
        }

        /// <summary>
        /// Builds the CST 51 group in four parts: the regular ICMS fields, FCP with optional
        /// deferred FCP, the deferral fields, and then two late overrides (the entry-complement
        /// zeroing and the benefit code).
        /// </summary>
        private object GetDetImpostoIcms51(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS51 icms = new TNFeInfNFeDetImpostoICMSICMS51();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS51CST.Item51;
            icms.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS51ModBC>("modBC", linha.Icms.TableName);
            icms.modBCSpecified = true;
            icms.pRedBC = linha.Icms.U_Reducao1.ParseToString();
            icms.vBC = linha.Icms.BaseCalculo.ParseToString();
            icms.pICMS = linha.Icms.Aliquota.ParseToString();
            icms.vICMS = linha.Icms.ValorImposto.ParseToString();

            if (linha.ICMSFCombatePobreza.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString();
                icms.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString();
                icms.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString();

                // Deferred FCP is nested inside the FCP test, so it is never written when that
                // outer test fails. vFCPEfet is left null when ValorFcpEfetivo is zero or
                // negative.
                if (linha.ICMSFCombatePobreza.TemFcpDif)
                {
                    icms.pFCPDif = linha.ICMSFCombatePobreza.ValorAliquotaFcpDif.ParseToString();
                    icms.vFCPDif = linha.ICMSFCombatePobreza.ValorFcpDif.ParseToString();
                    icms.vFCPEfet = linha.ICMSFCombatePobreza.ValorFcpEfetivo > 0
                        ? linha.ICMSFCombatePobreza.ValorFcpEfetivo.ParseToString()
                        : null;
                }
            }

            if (linha.Icms.TemDiferimento)
            {
                icms.vICMSOp = linha.Icms.ValorOperacaoDif.ParseToString();
                icms.vICMSDif = linha.Icms.ValorDiferimento.ParseToString();

                // With NaoAplicarArrendondamentoDif on, the stored ValorAliquotaFcpDif of the Icms
                // record is taken as is. Otherwise the percentage is recomputed as
                // ValorDiferimento / ValorOperacaoDif * 100, so 33.33 deferred of 100.00 gives
                // 33.33. An operation value of zero gives 0 instead of dividing by zero.
                decimal percDif = _setting.NaoAplicarArrendondamentoDif
                    ? linha.Icms.ValorAliquotaFcpDif
                    : linha.Icms.ValorOperacaoDif > 0
                        ? (linha.Icms.ValorDiferimento / linha.Icms.ValorOperacaoDif) * 100
                        : 0;

                icms.vICMS = linha.Icms.ValorImposto.ParseToString();
                // pDif is the only field here formatted with precision 4; the others use
                // ParseToString's default.
                icms.pDif = percDif.ParseToString(4);
            }
            else
            {
                // Without deferral the three fields are written as fixed text rather than left
                // unset.
                icms.vICMSOp = "0.00";
                icms.pDif = "100.0000";
                icms.vICMSDif = "0.00";
            }

            // For an entry document flagged IsNFeComplementoOutrasEscrituracao, vBC and pICMS are
            // overwritten with zero formatted to _decimalForTotal. This step must stay after the
            // regular assignments, and vICMS keeps its value.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms.vBC = 0m.ParseToString(_decimalForTotal);
                icms.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            // cBenefRBC is written only when a presumed credit is to be generated and its benefit
            // code is neither null nor empty.
            if (linha.ICMSCreditoPresumido.GerarCreditoPresumido &&
                !string.IsNullOrEmpty(linha.ICMSCreditoPresumido.CodigoBeneficioRbc))
            {
                icms.cBenefRBC = linha.ICMSCreditoPresumido.CodigoBeneficioRbc;
            }

            return icms;
        }

        /// <summary>
        /// Shared by CST 40, 41 and 50, with the caller passing the CST item. The group carries
        /// only the origin and the exemption fields, which stay unset when the line has no
        /// exemption. indDeduzDeson stays null unless the NT 2023.004 option is on.
        /// </summary>
        private object GetDetImpostoIcms40_41_50(NotaFiscalLinha linha, TNFeInfNFeDetImpostoICMSICMS40CST pCstSuffix)
        {
            TNFeInfNFeDetImpostoICMSICMS40 icms = new TNFeInfNFeDetImpostoICMSICMS40();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = pCstSuffix;

            if (linha.Icms.TemDesoneracao)
            {
                icms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                icms.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString();
                icms.indDeduzDeson = _opcoes.DeveConsiderarNt2023004
                    ? linha.Icms.IndicadorIcmsDesonerado
                    : null;
            }

            return icms;
        }

        /// <summary>
        /// CST 30 carries no own ICMS base or value, only the ST, FCP-ST and exemption fields.
        /// </summary>
        private object GetDetImpostoIcms30(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS30 icms = new TNFeInfNFeDetImpostoICMSICMS30();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS30CST.Item30;
            icms.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS30ModBCST>("modBCST", linha.TableName);

            // pMVAST needs both a nonzero U_Lucro and the parsed mode Item4. A margin under any
            // other ST mode is not written.
            if (linha.IcmsSt.U_Lucro != 0 &&
                 icms.modBCST == TNFeInfNFeDetImpostoICMSICMS30ModBCST.Item4)
            {
                icms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString();
            }

            // pRedBCST is left unset when the ST reduction is zero.
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString();
            }

            icms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString();
            icms.pICMSST = linha.IcmsSt.Aliquota.ParseToString();

            if (linha.ICMSFCombatePobrezaSt.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString();
                icms.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString();
                icms.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString();
            }

            icms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString();

            // The else branch clears all three exemption fields, so none is written for a line
            // without exemption.
            if (linha.Icms.TemDesoneracao)
            {
                icms.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString();
                icms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                icms.indDeduzDeson = _opcoes.DeveConsiderarNt2023004
                    ? linha.Icms.IndicadorIcmsDesonerado
                    : null;
            }
            else
            {
                icms.vICMSDeson = null;
                icms.motDesICMS = null;
                icms.indDeduzDeson = null;
            }

            return icms;
        }

        /// <summary>
        /// CST 20 writes pRedBC even when the reduction is zero, unlike the ICMSPart group, which
        /// skips a zero reduction.
        /// </summary>
        private object GetDetImpostoIcms20(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS20 icms = new TNFeInfNFeDetImpostoICMSICMS20();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS20CST.Item20;
            icms.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS20ModBC>("modBC", linha.Icms.TableName);
            icms.pRedBC = linha.Icms.U_Reducao1.ParseToString();
            icms.vBC = linha.Icms.BaseCalculo.ParseToString();
            icms.pICMS = linha.Icms.Aliquota.ParseToString();
            icms.vICMS = linha.Icms.ValorImposto.ParseToString();

            if (linha.ICMSFCombatePobreza.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString();
                icms.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString();
                icms.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString();
            }

            if (linha.Icms.TemDesoneracao)
            {
                icms.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString();
                icms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                icms.indDeduzDeson = _opcoes.DeveConsiderarNt2023004
                    ? linha.Icms.IndicadorIcmsDesonerado
                    : null;
            }
            else
            {
                icms.vICMSDeson = null;
                icms.motDesICMS = null;
                icms.indDeduzDeson = null;
            }

            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms.vBC = 0m.ParseToString(_decimalForTotal);
                icms.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return icms;
        }

        private object GetDetImpostoIcms10(NotaFiscalLinha linha)
        {
            // Lines flagged DeveInformaGrupoIcmsPart get the ICMSPart group with CST 10 instead of
            // the CST 10 group.
            if (linha.DeveInformaGrupoIcmsPart)
            {
                return GetDetImpostoIcmsPart10(linha);
            }

            TNFeInfNFeDetImpostoICMSICMS10 icms = new TNFeInfNFeDetImpostoICMSICMS10();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS10CST.Item10;
            icms.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS10ModBC>("modBC", linha.Icms.TableName);
            icms.vBC = linha.Icms.BaseCalculo.ParseToString();
            icms.pICMS = linha.Icms.Aliquota.ParseToString();
            icms.vICMS = linha.Icms.ValorImposto.ParseToString();

            if (linha.ICMSFCombatePobreza.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString();
                icms.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString();
                icms.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString();
            }

            icms.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS10ModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 &&
                 icms.modBCST == TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item4)
            {
                icms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString();
            }

            // A zero ST reduction leaves pRedBCST unset, the same as in CST 30.
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString();
            }

            icms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString();
            icms.pICMSST = linha.IcmsSt.Aliquota.ParseToString();
            icms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString();

            if (linha.ICMSFCombatePobrezaSt.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString();
                icms.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString();
                icms.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString();
            }

            // This group checks TemDesoneracaoSt on the ST record and clears the ST exemption
            // fields otherwise. The regular ICMS exemption is not written in CST 10.
            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                icms.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString();
                icms.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                icms.vICMSSTDeson = null;
                icms.motDesICMSST = null;
            }

            // Entry-complement zeroing of vBC and pICMS; it runs last so it overrides the values
            // set above.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms.vBC = 0m.ParseToString(_decimalForTotal);
                icms.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return icms;
        }

        /// <summary>
        /// Builds the ICMSPart group for CST 10. It carries the same ICMS and ST fields as CST 10,
        /// adds pBCOp and UFST, and has no FCP or exemption fields. pRedBC is written only when
        /// nonzero.
        /// </summary>
        private object GetDetImpostoIcmsPart10(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSPart icms = new TNFeInfNFeDetImpostoICMSICMSPart
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMSPartCST.Item10,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSPartModBC>("modBC", linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(),
                pICMS = linha.Icms.Aliquota.ParseToString(),
                vICMS = linha.Icms.ValorImposto.ParseToString()
            };

            if (linha.Icms.U_Reducao1 != 0)
            {
                icms.pRedBC = linha.Icms.U_Reducao1.ParseToString();
            }

            icms.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSPartModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 &&
                 icms.modBCST == TNFeInfNFeDetImpostoICMSICMSPartModBCST.Item4)
            {
                icms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString();
            }

            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString();
            }

            icms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString();
            icms.pICMSST = linha.IcmsSt.Aliquota.ParseToString();
            icms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString();
            icms.pBCOp = linha.Icms.PercentualOpPropria.ParseToString();
            // UFST is the state of the delivery address in _notaFiscal, parsed into TUf. This
            // builder therefore relies on LocalEntrega and its Endereco being set.
            icms.UFST = _notaFiscal.LocalEntrega.Endereco.State
                .ParseEnum<TUf>("icms.UFST", County.Definition.TableName, County.FieldsName.State);

            return icms;
        }

        private TNFeInfNFeDetImpostoICMSICMS00 GetDetImpostoIcms00(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS00 icms = new TNFeInfNFeDetImpostoICMSICMS00();

            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = TNFeInfNFeDetImpostoICMSICMS00CST.Item00;
            icms.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS00ModBC>("modBC", linha.Icms.TableName);
            icms.vBC = linha.Icms.BaseCalculo.ParseToString();
            icms.pICMS = linha.Icms.Aliquota.ParseToString();
            icms.vICMS = linha.Icms.ValorImposto.ParseToString();

            // CST 00 writes pFCP and vFCP under the same FCP test as the other groups, but never
            // vBCFCP.
            if (linha.ICMSFCombatePobreza.TemImposto ||
                !linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() &&
                 _setting.ExibirFCPsemPercentualTributado)
            {
                icms.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString();
                icms.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString();
            }

            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms.vBC = 0m.ParseToString(_decimalForTotal);
                icms.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return icms;
        }

        /// <summary>
        /// Returns the ICMS base mode. A non-empty ModalidadeBc is converted and returned directly.
        /// Otherwise the result is 3, or 0 when U_Lucro is positive, or else 1 when U_PrecoMin is
        /// positive. U_Lucro wins when both are set: U_Lucro 30 with U_PrecoMin 5 gives 0, and
        /// negative values fall through to 3.
        /// </summary>
        private int GetDetImpostoIcmsmodBC(NotaFiscalImposto pIcms)
        {
            if (!string.IsNullOrEmpty(pIcms.ModalidadeBc))
            {
                return pIcms.ModalidadeBc.To<int>();
            }

            int modBC = 3; // Valor na Operação.
            if (pIcms.U_Lucro > 0)
            {
                modBC = 0; // Margem de Valor Agregado (%).
            }
            else if (pIcms.U_PrecoMin > 0)
            {
                modBC = 1; // Pauta (Valor).
            }

            return modBC;
        }

        /// <summary>
        /// Returns the ST base mode. An explicit ModalidadeBc returns at once and skips the
        /// automatic step below. Otherwise the default is 0, and the StaCode slice tests for "+1"
        /// and "-1" (giving 1 and 2) take priority over the U_Lucro test (4) and the U_PrecoMin
        /// test (5).
        /// </summary>
        private int GetDetImpostoIcmsmodBcSt(NotaFiscalImposto pIcmsSt, NotaFiscalLinha linha)
        {
            if (!string.IsNullOrEmpty(pIcmsSt.ModalidadeBc))
            {
                return pIcmsSt.ModalidadeBc.To<int>();
            }

            int modBCST = 0; // Preço tabelado ou máximo sugerido – valor; ou
            if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "+1")
            {
                modBCST = 1; // Lista Negativa(valor); ou
            }
            else if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "-1")
            {
                modBCST = 2; // Lista Positiva(valor); ou
            }
            else if (pIcmsSt.U_Lucro > 0)
            {
                modBCST = 4; // Margem de Valor Agregado (%)
            }
            else if (pIcmsSt.U_PrecoMin > 0)
            {
                modBCST = 5; // Pauta(valor)
            }

            // With DefinicaoModBCSTAutomatico the mode is redone from the unit price.
            // ValorUnitarioCom 10, U_PrecoMin 8 and U_Lucro 40 give 4, and ValorUnitarioCom 7 with
            // U_PrecoMin 8 gives 5. ValorUnitarioCom 10, U_PrecoMin 8 and U_Lucro 0 match neither
            // branch, so the earlier value stays. A price of 0 with a minimum of 0 also gives 5.
            if (linha.DefinicaoModBCSTAutomatico)
            {
                if (linha.ValorUnitarioCom > pIcmsSt.U_PrecoMin &&
                    pIcmsSt.U_Lucro > 0)
                {
                    modBCST = 4; // Margem de Valor Agregado (%)
                }
                else if (linha.ValorUnitarioCom <= pIcmsSt.U_PrecoMin)
                {
                    modBCST = 5; // Pauta(valor)
                }
            }

            return modBCST;
        }

        /// <summary>
        /// The origin is the part of CstCode that BeforeOrEmpty returns for ".", parsed into Torig.
        /// A failed parse is reported against the line's table and the CSTCode field.
        /// </summary>
        private Torig GetDetImpostoIcmsOrig(NotaFiscalLinha linha)
        {
            return linha.CstCode.BeforeOrEmpty(".")
                .ParseEnumItem<Torig>("orig", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTCode);
        }
    }
}
