/*
 * Builds the per-item tax groups of an NF-e 4.00 invoice (COFINS, PIS, PIS-ST, II, IPI, ISSQN and
 * ICMS) from a NotaFiscalLinha. Dispatcher methods pick a schema variant from the line's CST code
 * and hand the line to a builder that copies base, rate and value into string fields through
 * ParseToString. A null result means the group is left out of the item. Several builders read the
 * instance fields _tipoNf, _opcoes, _decimalForTotal and _decimalForQuantity. Schema choice
 * elements are filled through paired ItemsElementName and Items arrays.
 */
using InvoiceOne.DI.Models;
using NfeOobj400;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;
using Nampula.DI.B1;
using System.Security.Policy;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Returns the COFINS group for the line, or null when the line has no COFINS CST, so the
        /// caller can leave the group out.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoCOFINS GetDetImpostoCofins(NotaFiscalLinha linha)
        {
            // Both null and "" count as no CST, so no COFINS element is built and none of the
            // variant builders runs.
            if (string.IsNullOrEmpty(linha.CstCofins))
            {
                return null;
            }

            global::NfeOobj400.TNFeInfNFeDetImpostoCOFINS det = new global::NfeOobj400.TNFeInfNFeDetImpostoCOFINS();

            // The CST decides which of four variants fills det.Item: "01"/"02" use rate on value,
            // "03" uses quantity, "04" to "09" carry only the CST, and everything else goes to the
            // "other" variant.
            switch (linha.CstCofins)
            {
                case "01":
                case "02":
                    det.Item = GetDetImpostoCofinsAliq(linha);
                    break;

                case "03":
                    det.Item = GetDetImpostoCofinsQtde(linha);
                    break;

                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    det.Item = GetDetImpostoCofinsNT(linha);
                    break;

                // "99" and any code not listed above, such as "49", share the default branch and
                // go to GetDetImpostoCofinsOutr, whose CST parse then receives that code.
                case "99":
                default:
                    det.Item = GetDetImpostoCofinsOutr(linha);
                    break;
            }

            return det;
        }
        /// <summary>
        /// Fills the rate-based COFINS variant: base and tax value are formatted with 2 digits, and
        /// the rate uses the ParseToString overload without a digit count.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSAliq GetDetImpostoCofinsAliq(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSAliq cofinsAliq = new global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSAliq();
            // ParseEnumItem receives the table and field name of the COFINS CST, so any problem
            // reported for an unknown code can point at the source field.
            cofinsAliq.CST = linha.CstCofins.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfCOFINS);
            cofinsAliq.vBC = linha.Cofins.BaseCalculo.ParseToString(2);
            cofinsAliq.pCOFINS = linha.Cofins.Aliquota.ParseToString();
            cofinsAliq.vCOFINS = linha.Cofins.ValorImposto.ParseToString(2);
            // For exit documents with the complement option set, the base already written above is
            // replaced by zero, formatted with _decimalForTotal. Rate and tax value keep their
            // computed amounts, so this step must stay after the three assignments.
            if (_tipoNf == TipoDocumentoFiscalEnum.Saida && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                cofinsAliq.vBC = 0.0m.ParseToString(_decimalForTotal);
            }
            return cofinsAliq;
        }

        /// <summary>
        /// Fills the quantity-based COFINS variant. Here BaseCalculo is written as the product
        /// quantity and Aliquota as an amount per unit, so both use _decimalForQuantity instead of
        /// 2 digits.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSQtde  GetDetImpostoCofinsQtde(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSQtde cofinsQtde = new global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSQtde();
            cofinsQtde.CST = linha.CstCofins.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfCOFINS);
            cofinsQtde.qBCProd = linha.Cofins.BaseCalculo.ParseToString(_decimalForQuantity);
            cofinsQtde.vAliqProd = linha.Cofins.Aliquota.ParseToString(_decimalForQuantity);
            cofinsQtde.vCOFINS = linha.Cofins.ValorImposto.ParseToString(2);
            return cofinsQtde;
        }

        /// <summary>
        /// Non-taxed COFINS variants carry only the CST, parsed into that variant's own CST enum.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSNT GetDetImpostoCofinsNT(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSNT cofinsNT = new global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSNT();
            cofinsNT.CST = linha.CstCofins.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSNTCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfCOFINS);
            return cofinsNT;
        }

        /// <summary>
        /// Fills the "other" COFINS variant, in which base and rate are written through the generic
        /// choice arrays rather than named properties.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSOutr GetDetImpostoCofinsOutr(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSOutr cofinsOutr = new global::NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSOutr();
            cofinsOutr.CST = linha.CstCofins.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfCOFINS);
            // ItemsElementName and Items are read position by position, so vBC pairs with the base
            // and pCOFINS with the rate. Both lists must keep the same order and length.
            cofinsOutr.ItemsElementName = new List<ItemsChoiceType4> { ItemsChoiceType4.vBC, ItemsChoiceType4.pCOFINS }.ToArray();
            // Unlike the rate-based variant, the rate here is always formatted with 2 digits.
            cofinsOutr.Items = new List<string> { linha.Cofins.BaseCalculo.ParseToString(2), linha.Cofins.Aliquota.ParseToString(2) }.ToArray();
            cofinsOutr.vCOFINS = linha.Cofins.ValorImposto.ParseToString(2);
            return cofinsOutr;
        }

        /// <summary>
        /// Returns the PIS-ST group, or null when the line has no substitution PIS to report.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPISST GetDetImpostoPisSt(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoPISST pisSt = new global::NfeOobj400.TNFeInfNFeDetImpostoPISST();

            // Both tests must pass: a line flagged TemImposto with ValorImposto 0 still gets null.
            // The object created above is then dropped.
            if (linha.PisSt.TemImposto && linha.PisSt.ValorImposto > 0)
            {
                // The choice arrays hold vBC then pPIS, paired in order with the base and the rate
                // in the next line.
                pisSt.ItemsElementName = new List<ItemsChoiceType3> { ItemsChoiceType3.vBC, ItemsChoiceType3.pPIS }.ToArray();
                pisSt.Items = new List<string> { linha.PisSt.BaseCalculo.ParseToString(2), linha.PisSt.Aliquota.ParseToString(2) }.ToArray();
                pisSt.vPIS = linha.PisSt.ValorImposto.ParseToString(2);
                // indSomaPISST is copied from the line as it stands.
                pisSt.indSomaPISST = linha.PisSt.IndSomaSt;
            }
            else
            {
                pisSt = null;
            }
            return pisSt;
        }

        /// <summary>
        /// Same dispatch as COFINS, keyed on CstPis: an empty CST gives null, and "99" or any
        /// unlisted code falls to the "other" variant.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPIS GetDetImpostoPis(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(linha.CstPis)) return null;

            global::NfeOobj400.TNFeInfNFeDetImpostoPIS pis = new global::NfeOobj400.TNFeInfNFeDetImpostoPIS();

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

                case "99":
                default:
                    pis.Item = GetDetImpostoPisOutr(linha);
                    break;
            }

            return pis;
        }

        /// <summary>
        /// Fills the rate-based PIS variant. The rate precision depends on
        /// PisComMaisDe2CasasDecimais, and the base is zeroed afterwards for exit documents with
        /// the complement option, as for COFINS.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPISPISAliq GetDetImpostoPISAliq(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoPISPISAliq pisAliq = new global::NfeOobj400.TNFeInfNFeDetImpostoPISPISAliq();
            pisAliq.CST = linha.CstPis.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoPISPISAliqCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfPIS);
            pisAliq.vBC = linha.Pis.BaseCalculo.ParseToString(2);
            // A rate of 0.7625 has more than 2 decimals, so it is written with 4 digits. A rate of
            // 1.65 uses the overload without a digit count.
            pisAliq.pPIS = PisComMaisDe2CasasDecimais(linha) ? linha.Pis.Aliquota.ParseToString(4) : linha.Pis.Aliquota.ParseToString();
            pisAliq.vPIS = linha.Pis.ValorImposto.ParseToString(2);

            if (_tipoNf == TipoDocumentoFiscalEnum.Saida && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                pisAliq.vBC = 0.0m.ParseToString(_decimalForTotal);
            }
            return pisAliq;
        }

        /// <summary>
        /// Multiplies the rate by 100 and tests for a fraction. For 1.65, 165 % 1 is 0, giving
        /// false. For 0.7625, 76.25 % 1 is 0.25, giving true.
        /// </summary>
        private static bool PisComMaisDe2CasasDecimais(NotaFiscalLinha linha)
        {
            return linha.Pis.Aliquota * 100 % 1 != 0;
        }

        /// <summary>
        /// Quantity-based PIS: quantity and per-unit rate use _decimalForQuantity, and only the tax
        /// value uses 2 digits.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPISPISQtde GetDetImpostoPisQtde(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoPISPISQtde pisQtde = new global::NfeOobj400.TNFeInfNFeDetImpostoPISPISQtde();
            pisQtde.CST = linha.CstPis.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoPISPISQtdeCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfPIS);
            pisQtde.qBCProd = linha.Pis.BaseCalculo.ParseToString(_decimalForQuantity);
            pisQtde.vAliqProd = linha.Pis.Aliquota.ParseToString(_decimalForQuantity);
            pisQtde.vPIS = linha.Pis.ValorImposto.ParseToString(2);
            return pisQtde;
        }

        /// <summary>
        /// Non-taxed PIS variants carry only the parsed CST.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPISPISNT GetDetImpostoPisNT(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoPISPISNT pisNT = new global::NfeOobj400.TNFeInfNFeDetImpostoPISPISNT();
            pisNT.CST = linha.CstPis.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoPISPISNTCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfPIS);
            return pisNT;
        }

        /// <summary>
        /// Fills the "other" PIS variant through the choice arrays. The rate is fixed at 2 digits
        /// here, whatever PisComMaisDe2CasasDecimais would report.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoPISPISOutr GetDetImpostoPisOutr(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoPISPISOutr pisOut = new global::NfeOobj400.TNFeInfNFeDetImpostoPISPISOutr();
            pisOut.CST = linha.CstPis.ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoPISPISOutrCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfPIS);
            // Element names and values are paired by position: vBC with the base, then pPIS with
            // the rate.
            pisOut.ItemsElementName = new List<ItemsChoiceType2> { ItemsChoiceType2.vBC, ItemsChoiceType2.pPIS }.ToArray();
            pisOut.Items = new List<string> { linha.Pis.BaseCalculo.ParseToString(2), linha.Pis.Aliquota.ParseToString(2) }.ToArray();
            pisOut.vPIS = linha.Pis.ValorImposto.ParseToString(2);
            return pisOut;
        }
        /// <summary>
        /// Returns the import tax (II) group as object, or null when the line's II is not flagged
        /// TemImposto.
        /// </summary>
        private object GetDetImpostoIi(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoII ii = new global::NfeOobj400.TNFeInfNFeDetImpostoII();

            if (linha.Ii.TemImposto)
            {
                ii.vBC = linha.Ii.BaseCalculo.ParseToString(2);
                ii.vII = linha.Ii.ValorImposto.ParseToString(2);
                ii.vIOF = linha.Ii.ValorIof.ParseToString(2);
                // The customs expense is taken from the line itself rather than from the Ii tax
                // data.
                ii.vDespAdu = linha.ValorDespAduaneira.ParseToString(2);
            }
            else
            {
                ii = null;
            }
            return ii;
        }

        /// <summary>
        /// Returns the IPI group as object, or null when the line has no IPI. The CST decides
        /// whether Item holds a taxed (IPITrib) or a non-taxed (IPINT) element.
        /// </summary>
        private object GetDetImpostoIpi(NotaFiscalLinha linha)
        {
            global::NfeOobj400.TIpi ipi = new global::NfeOobj400.TIpi();
            if (linha.Ipi.TemImposto)
            {
                // An empty legal framing code is replaced by "999", so cEnq is never left empty
                // while IPI applies.
                ipi.cEnq = string.IsNullOrEmpty(linha.Ipi.EnquadramentoLegalIpi) ? "999" : linha.Ipi.EnquadramentoLegalIpi;

                // Taxed CSTs take the IPITrib branch. The list shares no code with cstOutrasList
                // below, so at most one of the two Item assignments runs for a given CST.
                List<string> cstList = new List<string> {"00", "49", "50", "99" };
                if (cstList.Any(pC => pC == linha.CstIpi))
                {
                    global::NfeOobj400.TIpiIPITrib cst = new global::NfeOobj400.TIpiIPITrib();
                    cst.CST = linha.CstIpi.ParseEnumItem<NfeOobj400.TIpiIPITribCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfIPI);
                    // For a per-unit (pauta) rate, the choice arrays hold quantity and unit value,
                    // with the unit value at 4 digits. Otherwise they hold base and percentage at
                    // 2 digits each.
                    if (linha.Ipi.UnTribPorPauta)
                    {
                        cst.ItemsElementName = new List<ItemsChoiceType> { ItemsChoiceType.qUnid, ItemsChoiceType.vUnid }.ToArray();
                        cst.Items = new List<string> { linha.Ipi.QuantidadeTribPauta.ParseToString(_decimalForQuantity), linha.Ipi.ValorPorUnTribPauta.ParseToString(4) }.ToArray();
                    }
                    else
                    {
                        cst.ItemsElementName = new List<ItemsChoiceType> { ItemsChoiceType.vBC, ItemsChoiceType.pIPI }.ToArray();
                        cst.Items = new List<string> { linha.Ipi.BaseCalculo.ParseToString(2), linha.Ipi.Aliquota.ParseToString(2) }.ToArray();
                    }
                    cst.vIPI = linha.Ipi.ValorImposto.ParseToString(2);
                    ipi.Item = cst;
                }
                
                // These CSTs build the non-taxed IPINT element.
                List<string> cstOutrasList =  new List<string> { "01", "02", "03", "04", "05", "51", "52", "53", "54", "55" };

                // When the CST is not in this list the method returns here. For a taxed CST, Item
                // already holds IPITrib. A CST found in neither list leaves with only cEnq set.
                if ( cstOutrasList.All(c => c != linha.CstIpi))
                {
                    return ipi;
                }
                // Only codes from cstOutrasList reach this point, so the IPINT CST parse sees one
                // of those ten values.
                global::NfeOobj400.TIpiIPINT cstNt = new global::NfeOobj400.TIpiIPINT();
                cstNt.CST = linha.CstIpi.ParseEnumItem<NfeOobj400.TIpiIPINTCST>("CST", linha.TableName, Nampula.DI.B1.Documents.Line.FieldsName.CSTfIPI);
                ipi.Item = cstNt;
            }
            else
            {
                ipi = null;
            }

            return ipi;
        }
        /// <summary>
        /// Builds the ISSQN group for a service line. The municipality code comes from the caller,
        /// and the optional amounts go into a seven-slot choice array.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoISSQN GetDetImpostoIssQn(NotaFiscalLinha linha, string codigoIbge)
        {
            global::NfeOobj400.TNFeInfNFeDetImpostoISSQN iss = new global::NfeOobj400.TNFeInfNFeDetImpostoISSQN();
            // The IBGE code is passed through NoSimbols and then MaxLength(7) before use as
            // cMunFG.
            iss.cMunFG = codigoIbge.NoSimbols().MaxLength(7);
            iss.cListServ = linha.ServicoPrestado;
            iss.vBC = linha.Iss.BaseCalculo.ParseToString(2);
            iss.vAliq = linha.Iss.Aliquota.ParseToString(2);
            iss.vISSQN = linha.Iss.ValorImposto.ParseToString(2);
            // These seven names fix the order of the Items array built at the end of the method.
            // Adding, removing or moving a name requires the same change there.
            iss.ItemsElementName = new List<ItemsChoiceType1>
            {ItemsChoiceType1.vDeducao,ItemsChoiceType1.vDescCond,ItemsChoiceType1.vDescIncond,
                ItemsChoiceType1.vISSRet,ItemsChoiceType1.vOutro,ItemsChoiceType1.indISS,ItemsChoiceType1.indIncentivo}.ToArray();

            // Starts at Item1, the same value as Exigivel, so an enum value not matched below
            // still yields Item1.
            global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item1;
            switch (linha.Iss.IndicadorExigibilidadeIss)
            {
                case IndicadorExigibilidadeIssEnum.Exigivel:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item1;
                    break;
                case IndicadorExigibilidadeIssEnum.NaoIncidencia:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item2;
                    break;
                case IndicadorExigibilidadeIssEnum.Isencao:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item3;
                    break;
                case IndicadorExigibilidadeIssEnum.Exportacao:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item4;
                    break;
                case IndicadorExigibilidadeIssEnum.Imunidade:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item5;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoJudicial:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item6;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoProcessoAdministrativo:
                    issStatus = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndISS.Item7;
                    break;
            }

            // Defaults to Item2, the same as Nao, for any incentive value other than Sim.
            global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndIncentivo issIncentivo = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndIncentivo.Item2;
            switch (linha.Iss.IndicadorIncentivoFiscal)
            {
                case IndicadorIncentivoFiscalEnum.Sim:
                    issIncentivo = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndIncentivo.Item1;
                    break;
                case IndicadorIncentivoFiscalEnum.Nao:
                    issIncentivo = global::NfeOobj400.TNFeInfNFeDetImpostoISSQNIndIncentivo.Item2;
                    break;
            }

            // The retained ISS amount is reported only when IsImpostoRetido is set. A non-retained
            // tax of 50.00 becomes 0 here, and so a null in the vISSRet slot.
            var valorImposto = linha.Iss.IsImpostoRetido ? linha.Iss.ValorImposto : 0.00M;

            // Each zero amount becomes a null entry instead of a formatted "0", so its slot stays
            // in place and keeps the later values aligned with their names. The two indicators are
            // always present.
            iss.Items = new List<object>
            {
                linha.Iss.ValorDeducao == 0.00M ? null : linha.Iss.ValorDeducao.ParseToString(2),
                linha.Iss.ValorDescontoCondicionado == 0.00M ? null : linha.Iss.ValorDescontoCondicionado.ParseToString(2),
                linha.Iss.ValorDescontoIncondicionado == 0.00M ? null : linha.Iss.ValorDescontoIncondicionado.ParseToString(2),
                valorImposto == 0.00M ? null : valorImposto.ParseToString(2),
                linha.Iss.ValorOutrasRetencoes == 0.00M ? null : linha.Iss.ValorOutrasRetencoes.ParseToString(2),
                issStatus,
                issIncentivo
            }.ToArray();


            return iss;
        }

        /// <summary>
        /// Returns the ICMS group for the line by choosing a builder from CstSuffix, or null when
        /// no group applies.
        /// </summary>
        private object GetDetImpostoIcms(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            object icmsItem = null;

            // In a conjugated NF-e, service items get no ICMS group at all.
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                return null;
            }

            // The suffix covers both regular two-digit CSTs and three-digit CSOSN codes, plus the
            // single-phase fuel codes "02", "15", "53" and "61".
            switch (linha.CstSuffix)
            {
                case "00":
                    icmsItem = GetDetImpostoIcms00(linha);
                    break;

                case "10":
                    icmsItem = GetDetImpostoIcms10(linha);
                    break;

                case "20":
                    icmsItem = GetDetImpostoIcms20(linha);
                    break;

                case "30":
                    icmsItem = GetDetImpostoIcms30(linha);
                    break;

                case "40":
                case "41":
                case "50":
                    // Codes "40", "41" and "50" share one builder. The matching CST value is
                    // parsed from the suffix using the ICMS40 CST enum and passed in.
                    icmsItem = GetDetImpostoIcms40_41_50(linha, linha.CstSuffix.ParseEnumItem<global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS40CST>("CST", tableName: linha.TableName, fieldName: Nampula.DI.B1.Documents.Line.FieldsName.CSTCode));
                    break;

                case "51":
                    icmsItem = GetDetImpostoIcms51(linha);
                    break;

                case "60":
                    icmsItem = GetDetImpostoIcms60(linha, opcoes);
                    break;

                case "70":
                    icmsItem = GetDetImpostoIcms70(linha);
                    break;

                case "90":
                    icmsItem = GetDetImpostoIcms90(linha);
                    break;

                case "101":
                    icmsItem = GetDetImpostoIcms101(linha);
                    break;

                case "102":
                case "103":
                case "300":
                case "400":
                    icmsItem = GetDetImpostoIcms102_103_300_400(linha);
                    break;

                case "201":
                    icmsItem = GetDetImpostoIcms201(linha);
                    break;

                case "202":
                case "203":
                    icmsItem = GetDetImpostoIcms202_203(linha);
                    break;

                case "500":
                    icmsItem = GetDetImpostoIcms500(linha, opcoes);
                    break;

                case "02":
                    icmsItem = GetDetImpostoIcms02(linha, opcoes);
                    break;

                case "15":
                    icmsItem = GetDetImpostoIcms15(linha, opcoes);
                    break;

                case "53":
                    icmsItem = GetDetImpostoIcms53(linha, opcoes);
                    break;

                case "61":
                    icmsItem = GetDetImpostoIcms61(linha, opcoes);
                    break;

                case "900":
                    icmsItem = GetDetImpostoIcms900(linha);
                    break;
            }

            // A suffix with no case, such as an empty one, leaves icmsItem null. The method then
            // returns null instead of an empty ICMS wrapper.
            if (icmsItem != null)
            {
                return new global::NfeOobj400.TNFeInfNFeDetImpostoICMS { Item = icmsItem };
            }

            return null;
        }
        /// <summary>
        /// Builds an ICMS group holding only the expected advance-payment amount, taken from the
        /// line's ICMS value. Like GetDetImpostoIcms, it returns null for service items in a
        /// conjugated NF-e.
        /// </summary>
        private static global::NfeOobj400.TNFeInfNFeDetImpostoICMS GetDetImpostoIcmsPrevisto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                return null;
            }

            return new global::NfeOobj400.TNFeInfNFeDetImpostoICMS
            {
                Item = new global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPrevistoPagtoAntecip
                {
                    vICMSPrevisto = linha.Icms.ValorImposto.ParseToString(2)
                }
            };
        }
        /// <summary>
        /// Single-phase ICMS with CST fixed at 02. The base is a quantity and the rate is an ad rem
        /// amount, both with _decimalForQuantity, and the tax value uses 2 digits.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS02 GetDetImpostoIcms02(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var icms02 = new global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS02
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS02CST.Item02,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2)
            };

            return icms02;
        }

        /// <summary>
        /// Single-phase ICMS with CST fixed at 53. Base and rate come from IcmsMonofasico, while
        /// the operation and deferred amounts come from IcmsMonofasicoDif.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS53 GetDetImpostoIcms53(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var icms53 = new global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS53
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS53CST.Item53,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoOp = linha.IcmsMonofasicoDif.ValorOperacaoDif.ParseToString(2),
                vICMSMonoDif = linha.IcmsMonofasicoDif.ValorDiferimento.ParseToString(2)
            };

            // Tax value and deferral percentage are set after the initializer. pDif is read from
            // ValorAliquotaFcpDif of IcmsMonofasico, not of IcmsMonofasicoDif.
            icms53.vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2);
            icms53.pDif = linha.IcmsMonofasico.ValorAliquotaFcpDif.ParseToString(2);
            return icms53;
        }
        private global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS15 GetDetImpostoIcms15(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            // Single-phase ICMS with CST fixed at 15, holding both the own amounts and the
            // retention amounts from IcmsMonofasicoReten. The reduction percentage is set only
            // when U_Reducao1 is above 0, and the reduction reason only when
            // DescricaoDaDesoneracao is not empty. Otherwise both are null.
            var icms15 = new global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS15
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS15CST.Item15,
                qBCMono = linha.IcmsMonofasico.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMS = linha.IcmsMonofasico.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMono = linha.IcmsMonofasico.ValorImposto.ParseToString(2),
                qBCMonoReten = linha.IcmsMonofasicoReten.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMSReten = linha.IcmsMonofasicoReten.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoReten = linha.IcmsMonofasicoReten.ValorImposto.ParseToString(2),
                pRedAdRem = linha.IcmsMonofasico.U_Reducao1 > 0 ? linha.IcmsMonofasico.U_Reducao1.ParseToString(2) : null,
                motRedAdRem = string.IsNullOrEmpty(linha.IcmsMonofasico.DescricaoDaDesoneracao) ? null : linha.IcmsMonofasico.DescricaoDaDesoneracao
            };

            return icms15;
        }
        /// <summary>
        /// Single-phase ICMS with CST fixed at 61, filled only from IcmsMonofasicoRet: quantity and
        /// ad rem rate use _decimalForQuantity, and the value uses 2 digits.
        /// </summary>
        private global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS61 GetDetImpostoIcms61(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var icms61 = new global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS61
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = global::NfeOobj400.TNFeInfNFeDetImpostoICMSICMS61CST.Item61,
                qBCMonoRet = linha.IcmsMonofasicoRet.BaseCalculo.ParseToString(_decimalForQuantity),
                adRemICMSRet = linha.IcmsMonofasicoRet.Aliquota.ParseToString(_decimalForQuantity),
                vICMSMonoRet = linha.IcmsMonofasicoRet.ValorImposto.ParseToString(2)
            };


            return icms61;
        }
    }
}
