/*
 * Builds the per-item ICMS group objects of the NF-e 4.00 model from a NotaFiscalLinha's tax
 * records: Simples Nacional CSOSN codes 101, 102/103/300/400, 201, 202/203, 500 and 900, and the
 * normal-regime CST groups 90, 90 shared (ICMSPart), 70 and 60. Each builder creates one schema
 * object, fills the origin and code, then copies base, rate and amount values through
 * ParseToString(2). Optional fields are filled only when their source value is nonzero or a
 * TemImposto/TemDesoneracao flag is set; otherwise those strings stay null. The builders read the
 * instance fields _tipoNf, _opcoes, _setting, _notaFiscal and _decimalForTotal, so these must be
 * set before any call. The 500 and 60 builders also replace the line's ICMS-ST and FCP-ST records,
 * and under the 2018.005 option its ICMS record as well, with new empty NotaFiscalImposto objects,
 * so anything that reads those records on the same line afterwards sees empty taxes.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using NfeOobj400;
using static Nampula.DI.B1.Documents.Line;
using Nampula.DI.B1.Counties;
using TaxOne.Tipos;
using TaxOne.Comum;
using Lib = Nampula.DI;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        #region [DetImpostoIcms]

        /// <summary>
        /// Fills the CSOSN 900 group, which carries own ICMS, ICMS-ST, FCP-ST and Simples Nacional
        /// credit fields. modBC comes from GetDetImpostoIcmsmodBC and is converted to the schema
        /// enum by ParseEnumItem, which receives the tag name and the source table name.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN900 GetDetImpostoIcms900(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN900 det = new TNFeInfNFeDetImpostoICMSICMSSN900();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN900CSOSN.Item900;
            det.modBC = GetDetImpostoIcmsmodBC(linha.Icms)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN900ModBC>("modBC", linha.Icms.TableName);
            det.vBC = linha.Icms.BaseCalculo.ParseToString(2);

            // pRedBC is set only for a nonzero reduction. At zero it stays null, and a null string
            // is left out of the serialized XML.
            if (linha.Icms.U_Reducao1 != 0)
                det.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);

            det.pICMS = linha.Icms.Aliquota.ParseToString(2);
            det.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN900ModBCST>("modBCST", linha.IcmsSt.TableName);

            // pMVAST is written only when the margin is nonzero and the ST base mode resolved
            // above is Item4. The enum check therefore depends on modBCST being assigned first.
            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMSSN900ModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            // The three FCP-ST fields are written together or not at all, driven by the record's
            // TemImposto flag rather than by its individual values.
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                det.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                det.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                det.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // For an inbound note with the complement-for-other-bookkeeping option, vBC and pICMS
            // are overwritten with zero using _decimalForTotal. This must run after the
            // assignments above, which it replaces. vICMS keeps the line's value.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                det.vBC = 0m.ParseToString(_decimalForTotal);
                det.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            // The credit rate and amount are written whatever their value, so a zero credit is
            // still emitted.
            det.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            det.vCredICMSSN = linha.ValorCredSn.ParseToString(2);
            return det;
        }

        /// <summary>
        /// Fills the CSOSN 500 group from the retained-ST record (IcmsRetidoSt) and its FCP record.
        /// It takes the options as a parameter instead of reading _opcoes, and it mutates the line
        /// it is given.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN500 GetDetImpostoIcms500(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            TNFeInfNFeDetImpostoICMSICMSSN500 det = new TNFeInfNFeDetImpostoICMSICMSSN500();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN500CSOSN.Item500;
            det.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2);
            det.pST = linha.IcmsRetidoSt.Aliquota.ParseToString(2);
            det.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto)
            {
                det.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString(2);
                det.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString(2);
                det.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString(2);
            }

            // The effective-ICMS block needs both the 2018.005 option and an effective tax value
            // above zero. An option that is on but has a zero effective value leaves all four
            // fields null.
            if (opcoes.DeveConsiderarNt2018005 && linha.IcmsEfetivo.ValorImposto > 0)
            {
                det.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString(2);
                det.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString(2);
                det.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString(2);
                det.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString(2);
            }

            if (opcoes.DeveConsiderarNt2018005)
            {
                // vICMSSubstituto uses ValorIcmsSubstituido when it is positive; otherwise it
                // falls back to the line's own ICMS amount. For example, a substituted value of 0
                // with Icms.ValorImposto of 12.5 emits the 12.5.
                det.vICMSSubstituto = linha.ValorIcmsSubstituido > 0
                                    ? linha.ValorIcmsSubstituido.ParseToString(2)
                                    : linha.Icms.ValorImposto.ParseToString(2);

                // The ICMS record is cleared only after its value was read on the line above, so
                // swapping these two steps would always emit a zero fallback.
                linha.Icms = new NotaFiscalImposto();
            }

            // The ST and FCP-ST records are reset on every call, with or without the option, so
            // their values no longer reach anything that reads them from this line later.
            linha.IcmsSt = new NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto();

            return det;
        }

        /// <summary>
        /// Serves both CSOSN 202 and 203: the code is parsed from linha.CstSuffix, so an unexpected
        /// suffix fails in ParseEnumItem for the CSTCode field. Unlike 201 and 900, this group
        /// carries no credit fields.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN202 GetDetImpostoIcms202_203(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN202 det = new TNFeInfNFeDetImpostoICMSICMSSN202();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = linha.CstSuffix
                        .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN202CSOSN>("CSOSN", linha.TableName, FieldsName.CSTCode);

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN202ModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMSSN202ModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                det.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                det.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                det.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }
            return det;
        }

        /// <summary>
        /// Same ICMS-ST and FCP-ST logic as the 202/203 builder, but with a fixed CSOSN 201, plus
        /// the Simples Nacional credit rate and amount.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN201 GetDetImpostoIcms201(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN201 det = new TNFeInfNFeDetImpostoICMSICMSSN201();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN201CSOSN.Item201;

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN201ModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMSSN201ModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                det.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                det.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                det.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            det.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            det.vCredICMSSN = linha.ValorCredSn.ParseToString(2);
            return det;
        }

        /// <summary>
        /// Covers CSOSN 102, 103, 300 and 400 with one schema type, writing only the origin and the
        /// code parsed from CstSuffix. No tax values are emitted for these codes.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN102 GetDetImpostoIcms102_103_300_400(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN102 det = new TNFeInfNFeDetImpostoICMSICMSSN102();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = linha.CstSuffix
                        .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN102CSOSN>("CSOSN", linha.TableName, FieldsName.CSTCode);

            return det;
        }

        /// <summary>
        /// CSOSN 101 carries only the origin, the fixed code and the credit rate and amount.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN101 GetDetImpostoIcms101(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN101 det = new TNFeInfNFeDetImpostoICMSICMSSN101();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN101CSOSN.Item101;
            det.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            det.vCredICMSSN = linha.ValorCredSn.ParseToString(2);

            return det;
        }

        /// <summary>
        /// Returns object because it yields either an ICMS90 group or, when the line says
        /// DeveInformaGrupoIcmsPart, the ICMSPart group built by GetDetImpostoIcmsPart90. In the
        /// second case none of the code below runs.
        /// </summary>
        private object GetDetImpostoIcms90(NotaFiscalLinha linha)
        {
            if (linha.DeveInformaGrupoIcmsPart)
                return GetDetImpostoIcmsPart90(linha);

            TNFeInfNFeDetImpostoICMSICMS90 det = new TNFeInfNFeDetImpostoICMSICMS90();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CST = TNFeInfNFeDetImpostoICMSICMS90CST.Item90;
            det.modBC = GetDetImpostoIcmsmodBC(linha.Icms)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS90ModBC>("modBC", linha.Icms.TableName);

            // This group reads the reduction from U_ReduICMS, whereas the 900, 70 and ICMSPart
            // builders read U_Reducao1. It is written only when that value is nonzero.
            if (linha.Icms.U_ReduICMS != 0)
                det.pRedBC = linha.Icms.U_ReduICMS.ParseToString(2);

            det.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            det.pICMS = linha.Icms.Aliquota.ParseToString(2);
            det.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            // FCP is emitted when the tax exists, or when its rate is nonzero and the
            // ExibirFCPsemPercentualTributado setting is on. In the second case a rate can appear
            // with a zero base and amount.
            if (linha.ICMSFCombatePobreza.TemImposto ||
               (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                det.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                det.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                det.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS90ModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMS90ModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            // The exemption value and reason are written only for an exempted line. indDeduzDeson
            // is filled from the line only under the 2023.004 option and is null otherwise.
            if (linha.Icms.TemDesoneracao)
            {
                det.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                det.motDesICMS = linha.Icms.DescricaoDaDesoneracao;

                det.indDeduzDeson = _opcoes.DeveConsiderarNt2023004
                    ? linha.Icms.IndicadorIcmsDesonerado
                    : null;
            }

            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                det.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                det.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                det.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // The ST exemption fields are nulled explicitly when there is no ST exemption, keeping
            // the value and reason tags absent together.
            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                det.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString(2);
                det.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                det.vICMSSTDeson = null;
                det.motDesICMSST = null;
            }

            // Same inbound-complement override as the 900 group: it must come after the vBC and
            // pICMS assignments it replaces.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                det.vBC = 0m.ParseToString(_decimalForTotal);
                det.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return det;
        }

        /// <summary>
        /// Fills the ICMSPart group with fixed CST 90, own ICMS and ICMS-ST values, plus pBCOp
        /// taken from PercentualOpPropria.
        /// </summary>
        private object GetDetImpostoIcmsPart90(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSPart det = new TNFeInfNFeDetImpostoICMSICMSPart();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CST = TNFeInfNFeDetImpostoICMSICMSPartCST.Item90;
            det.modBC = GetDetImpostoIcmsmodBC(linha.Icms)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSPartModBC>("modBC", linha.Icms.TableName);
            det.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            det.pICMS = linha.Icms.Aliquota.ParseToString(2);
            det.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            if (linha.Icms.U_Reducao1 != 0)
                det.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSPartModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMSPartModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            det.pBCOp = linha.Icms.PercentualOpPropria.ParseToString(2);

            // UFST is parsed from the delivery address state of _notaFiscal, not from the line.
            // _notaFiscal and its LocalEntrega address must therefore be set, and a state that is
            // not a valid TUf fails in ParseEnum.
            det.UFST = _notaFiscal.LocalEntrega.Endereco.State.
                        ParseEnum<TUf>("icms.UFST", Nampula.DI.B1.Counties.County.Definition.TableName, Nampula.DI.B1.Counties.County.FieldsName.State);

            return det;
        }

        /// <summary>
        /// Fills the CST 70 group. Unlike the 90 group, pRedBC is always written here, even when
        /// the reduction is zero.
        /// </summary>
        private object GetDetImpostoIcms70(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS70 det = new TNFeInfNFeDetImpostoICMSICMS70();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CST = TNFeInfNFeDetImpostoICMSICMS70CST.Item70;

            det.modBC = GetDetImpostoIcmsmodBC(linha.Icms)
                            .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS70ModBC>("modBC", linha.Icms.TableName);
            det.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            det.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            det.pICMS = linha.Icms.Aliquota.ParseToString(2);
            det.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobreza.TemImposto ||
               (!linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() && _setting.ExibirFCPsemPercentualTributado))
            {
                det.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                det.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                det.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            det.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha)
                .ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS70ModBCST>("modBCST", linha.IcmsSt.TableName);

            if (linha.IcmsSt.U_Lucro != 0 && det.modBCST == TNFeInfNFeDetImpostoICMSICMS70ModBCST.Item4)
                det.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);

            if (linha.IcmsSt.U_Reducao1 != 0)
                det.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);

            det.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            det.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            det.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                det.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                det.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                det.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // Either all three exemption fields are filled, or all three are nulled explicitly.
            // indDeduzDeson is still only filled under the 2023.004 option.
            if (linha.Icms.TemDesoneracao)
            {
                det.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                det.motDesICMS = linha.Icms.DescricaoDaDesoneracao;

                det.indDeduzDeson = _opcoes.DeveConsiderarNt2023004
                    ? linha.Icms.IndicadorIcmsDesonerado
                    : null;
            }
            else
            {
                det.vICMSDeson = null;
                det.motDesICMS = null;
                det.indDeduzDeson = null;
            }

            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                det.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString(2);
                det.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                det.vICMSSTDeson = null;
                det.motDesICMSST = null;
            }

            // Inbound-complement zeroing of vBC and pICMS, done last so that it overrides the
            // values written above.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada &&
                _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                det.vBC = 0m.ParseToString(_decimalForTotal);
                det.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return det;
        }

        /// <summary>
        /// Fills the ICMSST group with CST 60, using the same retained-ST, FCP and effective-ICMS
        /// logic as the CSOSN 500 builder. It also always writes the destination-state ST base and
        /// amount from IcmsStDest.
        /// </summary>
        private object GetDetImpostoCombIcms60(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            TNFeInfNFeDetImpostoICMSICMSST det = new TNFeInfNFeDetImpostoICMSICMSST();

            det.orig = GetDetImpostoIcmsOrig(linha);
            det.CST = TNFeInfNFeDetImpostoICMSICMSSTCST.Item60;

            det.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2);
            det.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2);
            det.pST = linha.IcmsRetidoSt.Aliquota.ParseToString(2);

            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto)
            {
                det.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString(2);
                det.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString(2);
                det.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString(2);
            }

            if (opcoes.DeveConsiderarNt2018005 && linha.IcmsEfetivo.ValorImposto > 0)
            {
                det.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString(2);
                det.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString(2);
                det.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString(2);
                det.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString(2);
            }

            det.vBCSTDest = linha.IcmsStDest.BaseCalculo.ParseToString(2);
            det.vICMSSTDest = linha.IcmsStDest.ValorImposto.ParseToString(2);

            // As in the 500 builder, the substitute value is read before linha.Icms is cleared,
            // and the ST and FCP-ST records are reset unconditionally afterwards.
            if (opcoes.DeveConsiderarNt2018005)
            {
                det.vICMSSubstituto = linha.ValorIcmsSubstituido > 0
                                    ? linha.ValorIcmsSubstituido.ParseToString(2)
                                    : linha.Icms.ValorImposto.ParseToString(2);

                linha.Icms = new NotaFiscalImposto();
            }

            linha.IcmsSt = new NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto();

            return det;
        }

        #endregion [DetImpostoIcms]

    }
}
