/*
 * Builds the per-item tax groups of an NF-e 4.00 line from a NotaFiscalLinha: ICMS, IPI, II,
 * ISSQN, PIS and COFINS. GetDetImpostoPis and GetDetImpostoIcms read the line's CST and pick a
 * builder method that fills the matching group type. The other builders fill one group directly.
 * Money values are written with 2 decimals and quantity-based values with _decimalForQuantity.
 * Where a tax doesn't apply, the builder returns null so the caller can leave that group out. The
 * instance fields _tipoNf, _opcoes, _decimalForTotal and _decimalForQuantity are shared with the
 * rest of the partial class.
 */
#region Namespace Class Imports

using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;
using InvoiceOne.DI.Models;
using static Nampula.DI.B1.Documents.Line;
using Nfe_400_RTrib;
using TIpi = Nfe_400_RTrib.TIpi;
using TIpiIPINT = Nfe_400_RTrib.TIpiIPINT;
using TIpiIPINTCST = Nfe_400_RTrib.TIpiIPINTCST;
using TIpiIPITrib = Nfe_400_RTrib.TIpiIPITrib;
using TIpiIPITribCST = Nfe_400_RTrib.TIpiIPITribCST;
using static System.Environment;

#endregion

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Fills the rate-based COFINS group: CST from CstCofins, then base, rate and amount, each
        /// with 2 decimals. For an incoming document (Entrada) with the
        /// NFeComplementoOutrasEscrituracao option set, the base is then replaced by zero,
        /// formatted with _decimalForTotal. The rate and amount are kept.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSAliq GetDetImpostoCofinsAliq(NotaFiscalLinha linha)
        {
            var cofins = new TNFeInfNFeDetImpostoCOFINSCOFINSAliq();
            cofins.CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST>("CST", linha.TableName, FieldsName.CSTfCOFINS);
            cofins.vBC = linha.Cofins.BaseCalculo.ParseToString(2);
            cofins.pCOFINS = linha.Cofins.Aliquota.ParseToString(2);
            cofins.vCOFINS = linha.Cofins.ValorImposto.ParseToString(2);
            if ((_tipoNf == TipoDocumentoFiscalEnum.Entrada) && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                cofins.vBC = 0m.ParseToString(_decimalForTotal);
            }
            return cofins;
        }

        /// <summary>
        /// Quantity-based COFINS: qBCProd holds the quantity and vAliqProd the amount per unit, so
        /// both use the quantity precision. Only the tax amount is a 2-decimal money value.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSQtde GetDetImpostoCofinsQtde(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSQtde
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST>("CST", linha.TableName, FieldsName.CSTfCOFINS),
                qBCProd = linha.Cofins.BaseCalculo.ParseToString(_decimalForQuantity),
                vAliqProd = linha.Cofins.Aliquota.ParseToString(_decimalForQuantity),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// The non-taxed COFINS group carries only the CST.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSNT GetDetImpostoCofinsNT(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSNT
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSNTCST>("CST", linha.TableName, FieldsName.CSTfCOFINS)
            };
        }

        /// <summary>
        /// ItemsElementName and Items are parallel arrays. Index 0 pairs vBC with the base and
        /// index 1 pairs pCOFINS with the rate, so reordering one array without the other would
        /// mislabel the values.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSOutr GetDetImpostoCofinsOutr(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSOutr
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST>("CST", linha.TableName, FieldsName.CSTfCOFINS),
                ItemsElementName = new List<ItemsChoiceType3> { ItemsChoiceType3.vBC, ItemsChoiceType3.pCOFINS }.ToArray(),
                Items = new List<string> { linha.Cofins.BaseCalculo.ParseToString(2), linha.Cofins.Aliquota.ParseToString(2) }.ToArray(),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Returns null unless PIS ST applies and has a positive amount. A line flagged as taxed
        /// with a zero amount therefore produces no PISST group.
        /// </summary>
        private TNFeInfNFeDetImpostoPISST GetDetImpostoPisSt(NotaFiscalLinha linha)
        {
            var pisST = new TNFeInfNFeDetImpostoPISST();
            if (linha.PisSt.TemImposto && linha.PisSt.ValorImposto > 0)
            {
                // The element-name list and the value list must stay in the same order: vBC is the
                // base and pPIS is the rate.
                pisST.ItemsElementName = new List<ItemsChoiceType2> { ItemsChoiceType2.vBC, ItemsChoiceType2.pPIS }.ToArray();
                pisST.Items = new List<string> { linha.PisSt.BaseCalculo.ParseToString(2), linha.PisSt.Aliquota.ParseToString(2) }.ToArray();
                pisST.vPIS = linha.PisSt.ValorImposto.ParseToString(2);
                // indSomaPISST is copied as-is. GetValoDoItem adds the PIS ST amount to the item
                // value only when IndSomaSt is "1".
                pisST.indSomaPISST = linha.PisSt.IndSomaSt;
            }
            else
            {
                pisST = null;
            }
            return pisST;
        }

        /// <summary>
        /// Selects the PIS group from CstPis: "01"/"02" go to the rate group, "03" to the quantity
        /// group, "04" to "09" to the non-taxed group, and any other code (for example "49" or
        /// "99") to the "other" group. A line with no PIS CST gets no PIS group at all.
        /// </summary>
        private TNFeInfNFeDetImpostoPIS GetDetImpostoPis(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(linha.CstPis))
            {
                return null;
            }

            var pis = new TNFeInfNFeDetImpostoPIS();

            switch (linha.CstPis)
            {
                case "01":
                case "02":
                    pis.Item = GetDetImpostoPISAliq(linha);
                    break;
                case "03":
                    pis.Item = GetDetImpostoPisQtde(linha);
                    break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    pis.Item = GetDetImpostoPisNT(linha);
                    break;
                default:
                    pis.Item = GetDetImpostoPisOutr(linha);
                    break;
            }
            return pis;
        }

        private TNFeInfNFeDetImpostoPISPISAliq GetDetImpostoPISAliq(NotaFiscalLinha linha)
        {
            var pisAliq = new TNFeInfNFeDetImpostoPISPISAliq();
            pisAliq.CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISAliqCST>("CST", linha.TableName, FieldsName.CSTfPIS);
            pisAliq.vBC = linha.Pis.BaseCalculo.ParseToString(2);
            // The rate gets 4 decimals only when it has more than two decimal places, otherwise 2.
            // For example, 1.65 is written as "1.65" and 1.6525 as "1.6525". The COFINS rate above
            // is always written with 2 decimals.
            pisAliq.pPIS = PisComMaisDe2CasasDecimais(linha) ? linha.Pis.Aliquota.ParseToString(4) : linha.Pis.Aliquota.ParseToString(2);
            pisAliq.vPIS = linha.Pis.ValorImposto.ParseToString(2);

            // Same rule as in GetDetImpostoCofinsAliq: for an incoming document with the
            // NFeComplementoOutrasEscrituracao option, the base is zeroed while the rate and
            // amount stay.
            if ((_tipoNf == TipoDocumentoFiscalEnum.Entrada) && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                pisAliq.vBC = 0m.ParseToString(_decimalForTotal);
            }

            return pisAliq;
        }

        /// <summary>
        /// Multiplies the rate by 100 and checks for a fractional remainder. For 1.65, 165 % 1 is
        /// 0, so the result is false. For 1.6525, 165.25 % 1 is 0.25, so the result is true.
        /// </summary>
        private static bool PisComMaisDe2CasasDecimais(NotaFiscalLinha linha)
        {
            return (linha.Pis.Aliquota * 100) % 1 != 0;
        }

        /// <summary>
        /// Mirrors the COFINS quantity group: quantity and per-unit value use the quantity
        /// precision, and the amount uses 2 decimals.
        /// </summary>
        private TNFeInfNFeDetImpostoPISPISQtde GetDetImpostoPisQtde(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISQtde
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISQtdeCST>("CST", linha.TableName, FieldsName.CSTfPIS),
                qBCProd = linha.Pis.BaseCalculo.ParseToString(_decimalForQuantity),
                vAliqProd = linha.Pis.Aliquota.ParseToString(_decimalForQuantity),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        private TNFeInfNFeDetImpostoPISPISNT GetDetImpostoPisNT(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISNT
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISNTCST>("CST", linha.TableName, FieldsName.CSTfPIS)
            };
        }

        /// <summary>
        /// The fallback group for PIS CSTs not listed in GetDetImpostoPis. Its two parallel arrays
        /// pair vBC with the base and pPIS with the rate.
        /// </summary>
        private TNFeInfNFeDetImpostoPISPISOutr GetDetImpostoPisOutr(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISOutr
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISOutrCST>("CST", linha.TableName, FieldsName.CSTfPIS),
                ItemsElementName = new List<ItemsChoiceType1> { ItemsChoiceType1.vBC, ItemsChoiceType1.pPIS }.ToArray(),
                Items = new List<string> { linha.Pis.BaseCalculo.ParseToString(2), linha.Pis.Aliquota.ParseToString(2) }.ToArray(),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Returns null when the line has no import tax. vDespAdu is read from the line's
        /// customs-expense value, not from the Ii object.
        /// </summary>
        private object GetDetImpostoIi(NotaFiscalLinha linha)
        {
            var ii = new TNFeInfNFeDetImpostoII();
            if (linha.Ii.TemImposto)
            {
                ii.vBC = linha.Ii.BaseCalculo.ParseToString(2);
                ii.vII = linha.Ii.ValorImposto.ParseToString(2);
                ii.vIOF = linha.Ii.ValorIof.ParseToString(2);
                ii.vDespAdu = linha.ValorDespAduaneira.ParseToString(2);
            }
            else
            {
                ii = null;
            }

            return ii;
        }

        /// <summary>
        /// Returns null when the line has no IPI. Otherwise cEnq is the line's legal-framework
        /// code, or "999" when that code is empty.
        /// </summary>
        private object GetDetImpostoIpi(NotaFiscalLinha linha)
        {
            var ipi = new TIpi();

            if (!linha.Ipi.TemImposto)
            {
                ipi = null;
            }
            else
            {
                ipi.cEnq = string.IsNullOrEmpty(linha.Ipi.EnquadramentoLegalIpi) ? "999" : linha.Ipi.EnquadramentoLegalIpi;

                // CSTs 00, 49, 50 and 99 get the taxed IPI group.
                if (new List<string>
                    {
                        "00", "49", "50", "99"
                    }.Any(pC => pC == linha.CstIpi))
                {
                    var ipiTrib = new TIpiIPITrib();
                    ipiTrib.CST = linha.CstIpi.ParseEnumItem<TIpiIPITribCST>("CST", linha.TableName, FieldsName.CSTfIPI);
                    // Choosing the per-unit form writes quantity and unit value (qUnid/vUnid) in
                    // place of base and rate (vBC/pIPI). Only one pair is emitted, and its element
                    // names and values must stay in the same order.
                    if (linha.Ipi.UnTribPorPauta)
                    {
                        ipiTrib.ItemsElementName = new[] { ItemsChoiceType.qUnid, ItemsChoiceType.vUnid };
                        ipiTrib.Items = new List<string> { linha.Ipi.QuantidadeTribPauta.ParseToString(_decimalForQuantity), linha.Ipi.ValorPorUnTribPauta.ParseToString(4) }.ToArray();
                    }
                    else
                    {
                        ipiTrib.ItemsElementName = new[] { ItemsChoiceType.vBC, ItemsChoiceType.pIPI };
                        ipiTrib.Items = new List<string> { linha.Ipi.BaseCalculo.ParseToString(2), linha.Ipi.Aliquota.ParseToString(2) }.ToArray();
                    }
                    ipiTrib.vIPI = linha.Ipi.ValorImposto.ParseToString(2);

                    ipi.Item = ipiTrib;
                }
                else if (new List<string>
                    {
                        "01", "02", "03", "04", "05", "51", "52", "53", "54", "55"
                    }.All(c => c != linha.CstIpi))
                {
                    return ipi;
                }
                else
                {
                    var ipiNT = new TIpiIPINT();
                    ipiNT.CST = linha.CstIpi.ParseEnumItem<TIpiIPINTCST>("CST", linha.TableName, FieldsName.CSTfIPI);
                    ipi.Item = ipiNT;
                }
            }

            return ipi;
        }

        /// <summary>
        /// Builds the per-item ISSQN group. The retained ISS amount equals the ISS amount when the
        /// tax is retained and is zero otherwise.
        /// </summary>
        private TNFeInfNFeDetImpostoISSQN GetDetImpostoIssQn(NotaFiscalLinha linha, string codigoIbge)
        {
            var issqn = new TNFeInfNFeDetImpostoISSQN();
            var issqnIndISS = ObterIndIss(linha);
            var issqnIndIncentivo = ObterIndIncentivo(linha);
            var valorIssRetido = linha.Iss.IsImpostoRetido ? linha.Iss.ValorImposto : 0;

            issqn.vBC = linha.Iss.BaseCalculo.ParseToString(2);
            issqn.vAliq = linha.Iss.Aliquota.ParseToString(2);
            issqn.vISSQN = linha.Iss.ValorImposto.ParseToString(2);
            // The municipality code is passed through NoSimbols and then MaxLength(7).
            issqn.cMunFG = codigoIbge.NoSimbols().MaxLength(7);
            issqn.cListServ = linha.ServicoPrestado;
            // Each optional amount is left null when it is zero, so a zero deduction, other
            // retention, discount or retained ISS writes no value.
            issqn.vDeducao = (linha.Iss.ValorDeducao == 0) ? null : linha.Iss.ValorDeducao.ParseToString(2);
            issqn.vOutro = (linha.Iss.ValorOutrasRetencoes == 0) ? null : linha.Iss.ValorOutrasRetencoes.ParseToString(2);
            issqn.vDescIncond = (linha.Iss.ValorDescontoIncondicionado == 0) ? null : linha.Iss.ValorDescontoIncondicionado.ParseToString(2);
            issqn.vDescCond = (linha.Iss.ValorDescontoCondicionado == 0) ? null : linha.Iss.ValorDescontoCondicionado.ParseToString(2);
            issqn.vISSRet = (valorIssRetido == 0) ? null : valorIssRetido.ParseToString(2);
            issqn.indISS = issqnIndISS;
            issqn.indIncentivo = issqnIndIncentivo;

            return issqn;
        }

        /// <summary>
        /// Defaults to Item1. IndicadorIncentivoFiscal Sim maps to Item0 and Nao maps to Item1, so
        /// any other value also ends as Item1.
        /// </summary>
        private TNFeInfNFeDetImpostoISSQNIndIncentivo ObterIndIncentivo(NotaFiscalLinha linha)
        {
            var issqnIndIncentivo = TNFeInfNFeDetImpostoISSQNIndIncentivo.Item1;

            switch (linha.Iss.IndicadorIncentivoFiscal)
            {
                case IndicadorIncentivoFiscalEnum.Sim:
                    issqnIndIncentivo = TNFeInfNFeDetImpostoISSQNIndIncentivo.Item0;
                    break;
                case IndicadorIncentivoFiscalEnum.Nao:
                    issqnIndIncentivo = TNFeInfNFeDetImpostoISSQNIndIncentivo.Item1;
                    break;
            }

            return issqnIndIncentivo;
        }

        /// <summary>
        /// Maps the exigibility indicator one-to-one onto Item0 through Item6, in the order the
        /// cases are listed. A value not listed keeps the Item0 default, the same as Exigivel.
        /// </summary>
        private TNFeInfNFeDetImpostoISSQNIndISS ObterIndIss(NotaFiscalLinha linha)
        {
            var issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item0;

            switch (linha.Iss.IndicadorExigibilidadeIss)
            {
                case IndicadorExigibilidadeIssEnum.Exigivel:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item0;
                    break;
                case IndicadorExigibilidadeIssEnum.NaoIncidencia:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item1;
                    break;
                case IndicadorExigibilidadeIssEnum.Isencao:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item2;
                    break;
                case IndicadorExigibilidadeIssEnum.Exportacao:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item3;
                    break;
                case IndicadorExigibilidadeIssEnum.Imunidade:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item4;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoJudicial:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item5;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoProcessoAdministrativo:
                    issqnIndISS = TNFeInfNFeDetImpostoISSQNIndISS.Item6;
                    break;
            }

            return issqnIndISS;
        }

        /// <summary>
        /// Dispatches on CstSuffix to the builder for that ICMS situation and wraps the result in
        /// the ICMS group. An unlisted suffix, or a builder that returns null, makes the method
        /// return null, so the caller adds no ICMS group. Service items on a combined NF-e
        /// (NfeConjugada) also return null.
        /// </summary>
        private object GetDetImpostoIcms(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            object det = null;

            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                return null;
            }

            switch (linha.CstSuffix)
            {
                case "00":
                    det = GetDetImpostoIcms00(linha);
                    break;

                case "10":
                    det = GetDetImpostoIcms10(linha);
                    break;

                case "20":
                    det = GetDetImpostoIcms20(linha);
                    break;

                case "30":
                    det = GetDetImpostoIcms30(linha);
                    break;

                case "40":
                case "41":
                case "50":
                    // Suffixes 40, 41 and 50 share one group type. The CST is parsed here from the
                    // suffix and passed in, so the builder knows which of the three codes to
                    // write.
                    det = GetDetImpostoIcms40_41_50(linha, linha.CstSuffix.ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS40CST>("CST", linha.TableName, FieldsName.CSTCode));
                    break;

                case "51":
                    det = GetDetImpostoIcms51(linha);
                    break;
                    
                case "60":
                    det = GetDetImpostoIcms60(linha, opcoes);
                    break;

                case "70":
                    det = GetDetImpostoIcms70(linha);
                    break;

                case "90":
                    det = GetDetImpostoIcms90(linha);
                    break;

                case "101":
                    det = GetDetImpostoIcms101(linha);
                    break;

                case "102":
                case "103":
                case "300":
                case "400":
                    det = GetDetImpostoIcms102_103_300_400(linha);
                    break;

                case "201":
                    det = GetDetImpostoIcms201(linha);
                    break;

                case "202":
                case "203":
                    det = GetDetImpostoIcms202_203(linha);
                    break;

                case "500":
                    det = GetDetImpostoIcms500(linha, opcoes);
                    break;

                //Novas Tags
                case "02":
                    det = GetDetImpostoIcms02(linha, opcoes);
                    break;

                case "15":
                    det = GetDetImpostoIcms15(linha, opcoes);
                    break;

                case "53":
                    det = GetDetImpostoIcms53(linha, opcoes);
                    break;

                case "61":
                    det = GetDetImpostoIcms61(linha, opcoes);
                    break;

                case "900":
                    det = GetDetImpostoIcms900(linha);
                    break;
            }

            if (det != null)
            {
                return new TNFeInfNFeDetImpostoICMS { Item = det };
            }

            return null;
        }

        /// <summary>
        /// Used in place of GetDetImpostoIcms when the document reports ICMS expected on advance
        /// payment. The only value it writes is the line's ICMS amount, as vICMSPrevisto.
        /// </summary>
        private static TNFeInfNFeDetImpostoICMS GetDetImpostoIcmsPrevisto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                return null;
            }

            return new TNFeInfNFeDetImpostoICMS
            {
                Item = new TNFeInfNFeDetImpostoICMSICMSPrevistoPagtoAntecip
                {
                    vICMSPrevisto = linha.Icms.ValorImposto.ParseToString(2)
                }
            };
        }

        /// <summary>
        /// Single-phase ICMS: qBCMono is the taxed quantity and adRemICMS the per-unit rate, both
        /// with the quantity precision. Only the tax amount uses 2 decimals. The opcoes parameter
        /// is not read.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMS02 GetDetImpostoIcms02(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            return new TNFeInfNFeDetImpostoICMSICMS02
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS02CST.Item02,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2),
            };
        }

        private TNFeInfNFeDetImpostoICMSICMS53 GetDetImpostoIcms53(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var icms = new TNFeInfNFeDetImpostoICMSICMS53
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS53CST.Item53,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoOp = linha.IcmsMonofasicoDif.ValorOperacaoDif.ParseToString(2),
                vICMSMonoDif = linha.IcmsMonofasicoDif.ValorDiferimento.ParseToString(2),
            };

            // vICMSMono comes from IcmsMonofasico and pDif from its ValorAliquotaFcpDif, while the
            // operation and deferred amounts come from IcmsMonofasicoDif.
            icms.vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2);
            icms.pDif = linha.IcmsMonofasico.ValorAliquotaFcpDif.ParseToString(2);

            return icms;
        }

        /// <summary>
        /// Combines own single-phase ICMS (IcmsMonofasico) with retained single-phase ICMS
        /// (IcmsMonofasicoReten). The reduction percentage is written only when U_Reducao1 is
        /// positive, and its reason only when a description exists.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMS15 GetDetImpostoIcms15(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            return new TNFeInfNFeDetImpostoICMSICMS15
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS15CST.Item15,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2),
                qBCMonoReten = linha.IcmsMonofasicoReten.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMSReten = linha.IcmsMonofasicoReten.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoReten = linha.IcmsMonofasicoReten.ValorImposto.ParseToString(2),
                pRedAdRem = linha.IcmsMonofasico.U_Reducao1 > 0 ? linha.IcmsMonofasico.U_Reducao1.ParseToString(2) : null,
                motRedAdRem = string.IsNullOrEmpty(linha.IcmsMonofasico.DescricaoDaDesoneracao) ? null : linha.IcmsMonofasico.DescricaoDaDesoneracao
            };
        }

        /// <summary>
        /// Single-phase ICMS previously retained: every value comes from IcmsMonofasicoRet, with
        /// the same quantity and money precisions as the other single-phase groups.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMS61 GetDetImpostoIcms61(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            return new TNFeInfNFeDetImpostoICMSICMS61
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS61CST.Item61,
                qBCMonoRet = linha.IcmsMonofasicoRet.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMSRet = linha.IcmsMonofasicoRet.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoRet = linha.IcmsMonofasicoRet.ValorImposto.ParseToString(2),
            };
        }
    }
}
