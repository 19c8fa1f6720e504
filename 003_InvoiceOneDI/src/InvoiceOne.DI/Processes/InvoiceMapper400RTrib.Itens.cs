/*
 * Builds the item (det) array of an NF-e 4.00 that carries the IBS/CBS tax reform groups, and the
 * ISSQN total. GetDet walks the lines in LineId order and fills each item's product data,
 * return-IPI data, observations, item value and referenced document. For taxes it calls
 * GetDetImposto. That method fills the traditional taxes through PreencherImpostos, then the IS
 * group, then the IBS/CBS group through ObterImpostoCbs. ObterImpostoCbs derives the CST from
 * cClassTrib, loads the sub-group for its CST group, and finally adds the presumed-credit group.
 * The public static presumed-credit helpers share one rule: a value or percentage set on the tax
 * code wins, and the other figure is derived from the base.
 */
using Nampula.DI;
using Nfe_400_RTrib;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using TaxOne.Comum;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Returns null unless the document is a combined NF-e or an NFC-e. vServ, vPIS and vCOFINS
        /// sum only service items, while vBC, vISS, deductions, other retentions and discounts sum
        /// every line. Each sum that is zero is left null.
        /// </summary>
        private TNFeInfNFeTotalISSQNtot GetIssQnTot(InvoiceOne.DI.Models.NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.IsNfeConjugada && !notaFiscal.Opcoes.IsNfce)
            {
                return null;
            }

            TNFeInfNFeTotalISSQNtot iss = new TNFeInfNFeTotalISSQNtot();

            var vServSum = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.ValorProduto);
            iss.vServ = vServSum == 0 ? null : vServSum.ParseToString();

            var vBCSum = notaFiscal.Linhas.Sum(v => v.Iss.BaseCalculo);
            iss.vBC = vBCSum == 0 ? null : vBCSum.ParseToString();

            var vISSSum = notaFiscal.Linhas.Sum(v => v.Iss.ValorImposto);
            iss.vISS = vISSSum == 0 ? null : vISSSum.ParseToString();

            var vPISSum = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Pis.ValorImposto);
            iss.vPIS = vPISSum == 0 ? null : vPISSum.ParseToString();

            var vCOFINSSum = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto);
            iss.vCOFINS = vCOFINSSum == 0 ? null : vCOFINSSum.ParseToString();

            // The competence date is the latest service date across all lines, written as
            // yyyy-MM-dd.
            iss.dCompet = notaFiscal.Linhas.Max(v => v.Iss.DataPrestacaoServico).ToString("yyyy-MM-dd");

            var vDeducaoSum = notaFiscal.Linhas.Sum(v => v.Iss.ValorDeducao);
            iss.vDeducao = vDeducaoSum == 0 ? null : vDeducaoSum.ParseToString();

            var vOutroSum = notaFiscal.Linhas.Sum(v => v.Iss.ValorOutrasRetencoes);
            iss.vOutro = vOutroSum == 0 ? null : vOutroSum.ParseToString();

            var vDescIncondSum = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoIncondicionado);
            iss.vDescIncond = vDescIncondSum == 0 ? null : vDescIncondSum.ParseToString();

            var vDescCondSum = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoCondicionado);
            iss.vDescCond = vDescCondSum == 0 ? null : vDescCondSum.ParseToString();

            var vISSRetSum = notaFiscal.Linhas.Where(v => v.Iss.IsImpostoRetido).Sum(v => v.Iss.ValorImposto);
            iss.vISSRet = vISSRetSum == 0 ? null : vISSRetSum.ParseToString();

            // cRegTrib is emitted only for a nonzero ISS tax regime code on the issuer. The code
            // is converted to int and parsed into the enum.
            iss.cRegTribSpecified = notaFiscal.Emitente.FiscalIds.CodigoRegimeTributarioIss != 0;
            if (iss.cRegTribSpecified)
            {
                iss.cRegTrib = EnumExtention.ParseEnumItem<TNFeInfNFeTotalISSQNtotCRegTrib>(notaFiscal.Emitente.FiscalIds.CodigoRegimeTributarioIss.To<int>(), "ISSQNtot.cRegTrib", notaFiscal.TableName, SettingCompany.FieldsName.TaxRegimeIssId);
                iss.cRegTribSpecified = true;
            }

            // The total is kept only when services, PIS, COFINS or ISS sum to nonzero. Lines with
            // only a base or a deduction still yield null.
            return vServSum != 0 || vPISSum != 0 || vCOFINSSum != 0 || vISSSum != 0 ? iss : null;
        }

        /// <summary>
        /// Computes the item total (vItem) only when the ConsiderarNtRefTributaria option is set,
        /// and returns null otherwise. The total is the product value plus ICMS ST, retained
        /// single-phase ICMS, ST poverty-fund ICMS, freight, insurance, other charges, II, IPI and
        /// returned IPI, minus the discount. For example, product 100 plus IPI 10 plus freight 5,
        /// less a discount of 3, gives 112.
        /// </summary>
        private string GetValoDoItem(NotaFiscalLinha linha, NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria)
            {
                return null;
            }

            var desconto = linha.ValorDesconto;
            var valorProduto = linha.ValorProduto;
            var valorIcmsSt = linha.IcmsSt.ValorImposto;
            var valorIcmsMonofasicoReten = linha.IcmsMonofasicoReten.ValorImposto;
            var valorIcmsFCombatePobrezaSt = linha.ICMSFCombatePobrezaSt.ValorImposto;
            var valorFrete = linha.ValorFrete;
            var valorSeguro = linha.ValorSeguro;
            var valorOutros = linha.ValorOutros;
            var valorIi = linha.Ii.ValorImposto;
            var valorIpi = linha.Ipi.ValorImposto;
            var valIpiDevol = linha.ValIpiDevol;
            decimal valorPisSt;
            // PIS ST and COFINS ST join the total only when their IndSomaSt flag is exactly "1".
            // Any other value contributes zero.
            valorPisSt = (linha.PisSt.IndSomaSt == "1") ? linha.PisSt.ValorImposto : 0;
            decimal valorCofinsSt;
            valorCofinsSt = (linha.CofinsSt.IndSomaSt == "1") ? linha.CofinsSt.ValorImposto : 0;

            return (valorProduto
                + valorIcmsSt
                + valorIcmsMonofasicoReten
                + valorIcmsFCombatePobrezaSt
                + valorFrete
                + valorSeguro
                + valorOutros
                + valorIi
                + valorIpi
                + valIpiDevol
                + valorPisSt
                + valorCofinsSt
                - desconto).ParseToString();
        }

        private TNFeInfNFeDet[] GetDet(InvoiceOne.DI.Models.NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            var detList = new List<TNFeInfNFeDet>();

            // Items are ordered by LineId, and the same LineId, in invariant culture, becomes
            // nItem.
            foreach (var linha in notaFiscal.Linhas.OrderBy(c => c.LineId))
            {
                var det = new TNFeInfNFeDet
                {
                    nItem = linha.LineId.ToString(CultureInfo.InvariantCulture),
                    prod = GetDetProd(linha, notaFiscal.Opcoes),
                    imposto = GetDetImposto(linha, notaFiscal.Opcoes, notaFiscal.CodigoIbge, notaFiscal),
                    impostoDevol = GetDetImpostoDevol(linha, ide)
                };

                if (!string.IsNullOrEmpty(linha.InformacoesAdicionaisProduto))
                {
                    // Additional product information goes through CommentsAndMaxLength(500),
                    // escaped unless NaoRealizarEscapeObsItem is set, and then has its line breaks
                    // removed. A result that ends up empty is set to null on the next step.
                    det.infAdProd = linha.InformacoesAdicionaisProduto.CommentsAndMaxLength(500, notaFiscal.Opcoes.NaoRealizarEscapeObsItem).ObterTextoSemQuebraDeLinha();
                }
                if (string.IsNullOrEmpty(det.infAdProd))
                {
                    det.infAdProd = null;
                }
                // This check runs after imposto is built, because it reads the IBS/CBS CST. An
                // item whose IBS/CBS CST is "800" gets indTot Item0 in its product data.
                if (det?.imposto?.IBSCBS?.CST == "800")
                {
                    det.prod.indTot = TNFeInfNFeDetProdIndTot.Item0;
                }
                det.obsItem = this.ObterObsItem(linha);
                det.vItem = this.GetValoDoItem(linha, notaFiscal);
                det.DFeReferenciado = this.GetNRef(linha);
                detList.Add(det);
            }

            return detList.ToArray();
        }

        /// <summary>
        /// Returns no reference when the line has no referenced access key. The referenced item
        /// number is optional and stays null when empty.
        /// </summary>
        private TNFeInfNFeDetDFeReferenciado GetNRef(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(linha.ChaveAcessoReferencia))
            {
                return null;
            }

            return new TNFeInfNFeDetDFeReferenciado()
            {
                chaveAcesso = linha.ChaveAcessoReferencia,
                nItem = string.IsNullOrEmpty(linha.nItemReferencia) ? null : linha.nItemReferencia
            };
        }

        /// <summary>
        /// Returns null when the line has no observations, or when both the field name and the text
        /// are empty. Otherwise xCampo is cut to 20 characters and xTexto to 60, and each is
        /// trimmed.
        /// </summary>
        private TNFeInfNFeDetObsItem ObterObsItem(NotaFiscalLinha linha)
        {
            if (linha?.Observacoes == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(linha?.Observacoes?.XCampo) && string.IsNullOrEmpty(linha?.Observacoes?.XTexto))
            {
                return null;
            }

            TNFeInfNFeDetObsItem obsItem = new TNFeInfNFeDetObsItem();

            obsItem.obsCont = new TNFeInfNFeDetObsItemObsCont
            {
                xCampo = string.IsNullOrEmpty(linha.Observacoes.XCampo) ? null : linha.Observacoes.XCampo.MaxLength(20).SafeTrim(),
                xTexto = string.IsNullOrEmpty(linha.Observacoes.XTexto) ? null : linha.Observacoes.XTexto.MaxLength(60).SafeTrim()
            };

            return obsItem;
        }

        /// <summary>
        /// The return-IPI group is written only when the line must report returned IPI and the
        /// document purpose (finNFe) is Item4. Both conditions are needed.
        /// </summary>
        private TNFeInfNFeDetImpostoDevol GetDetImpostoDevol(NotaFiscalLinha linha, TNFeInfNFeIde ide)
        {
            if (!linha.DeveInformarDevolucaoIPI || ide.finNFe != TFinNFe.Item4)
            {
                return null;
            }

            var impostoDevol = new TNFeInfNFeDetImpostoDevol
            {
                pDevol = linha.PercIpiDevol.ParseToString(),
                IPI = new TNFeInfNFeDetImpostoDevolIPI
                {
                    vIPIDevol = linha.ValIpiDevol.ParseToString()
                }
            };

            return impostoDevol;
        }


        /// <summary>
        /// For MG special-regime lines, AjustarValoresRegimeEspecialMG is called before the taxes
        /// are filled. The traditional tax groups collected in list become imposto.Items, in the
        /// order they were added: ICMS first, then ISSQN, or IPI and II.
        /// </summary>
        private TNFeInfNFeDetImposto GetDetImposto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes, string codigoIbge, NotaFiscal notaFiscal)
        {
            var imposto = new TNFeInfNFeDetImposto();
            var list = new List<object>();
            if (linha.IsNFeRegimeEspecialTributacao)
            {
                AjustarValoresRegimeEspecialMG(linha);
            }

            PreencherImpostos(linha, opcoes, codigoIbge, imposto, list,notaFiscal);

            imposto.IS = this.GetDetImpostoIs(linha);

            imposto.IBSCBS = ObterImpostoCbs(linha, notaFiscal);
            imposto.Items = list.ToArray();

            return imposto;
        }

        private void PreencherImpostos(
            NotaFiscalLinha linha,
            NotaFiscalOpcoes opcoes,
            string codigoIbge,
            TNFeInfNFeDetImposto imposto,
            List<object> list,
            NotaFiscal notaFiscal)
        {
            // For debit or credit notes where the option suppresses taxes, traditional taxes are
            // removed. IPI and PIS/COFINS can still be allowed back individually by the note's own
            // checks.
            bool removerImpostosTradicionais = DeveRemoverImpostosTradicionais(notaFiscal, opcoes);
            bool permiteIpi = !removerImpostosTradicionais || notaFiscal.PermiteIpiNaNotaDebitoCredito();
            bool permitePisCofins = !removerImpostosTradicionais || notaFiscal.PermitePisCofinsNaNotaDebitoCredito();

            // ICMS expected on advance payment takes priority and is added even when traditional
            // taxes are removed. Otherwise regular ICMS is added only when they are kept.
            if (notaFiscal.InformaIcmsPrevistoNoPagamentoAntecipado())
            {
                TNFeInfNFeDetImpostoICMS icmsPrevisto = GetDetImpostoIcmsPrevisto(linha, opcoes);
                if (icmsPrevisto != null)
                {
                    list.Add(icmsPrevisto);
                }
            }
            else if (!removerImpostosTradicionais)
            {
                object icms = GetDetImpostoIcms(linha, opcoes);
                if (icms != null)
                {
                    list.Add(icms);
                }
            }

            // Service items on a combined NF-e or NFC-e get ISSQN in place of IPI and II.
            // Non-service items on an NFC-e get neither IPI nor II.
            if ((opcoes.IsNfeConjugada || opcoes.IsNfce) && linha.IsServiceItem())
            {
                if (!removerImpostosTradicionais)
                {
                    TNFeInfNFeDetImpostoISSQN issqn = this.GetDetImpostoIssQn(linha, codigoIbge);
                    if (issqn != null)
                    {
                        list.Add(issqn);
                    }
                }
            }
            else
            {
                if (!opcoes.IsNfce)
                {
                    if (permiteIpi)
                    {
                        object ipi = GetDetImpostoIpi(linha);
                        if (ipi != null)
                        {
                            list.Add(ipi);
                        }
                    }

                    if (!removerImpostosTradicionais)
                    {
                        object ii = GetDetImpostoIi(linha);
                        if (ii != null)
                        {
                            list.Add(ii);
                        }
                    }
                }
            } 

            // PIS, PIS ST, COFINS and COFINS ST are set directly on imposto, not added to list,
            // and only when PIS/COFINS are allowed.
            if (permitePisCofins)
            {
                imposto.PIS = this.GetDetImpostoPis(linha);
                imposto.PISST = this.GetDetImpostoPisSt(linha);
                imposto.COFINS = this.GetDetImpostoCofins(linha);
                imposto.COFINSST = this.GetDetImpostoCofinsSt(linha);
            }

            // Removing traditional taxes also skips the approximate total tax (vTotTrib) and the
            // destination-state ICMS group.
            if (removerImpostosTradicionais)
            {
                return;
            }

            imposto.vTotTrib = linha.ValorTotalImpostosTributados == 0 ? null : linha.ValorTotalImpostosTributados.ParseToString();
            if (linha.InformarIcmsOperacaoInterestadual)
            {
                // GetDetImpostoIcmsUfDest receives imposto, so this call stays after the other
                // groups have been filled.
                imposto.ICMSUFDest = GetDetImpostoIcmsUfDest(linha, imposto);
            }
        }

        private static bool DeveRemoverImpostosTradicionais(NotaFiscal notaFiscal, NotaFiscalOpcoes opcoes)
        {
            // Removal needs all three conditions: the note is a debit or credit note, the
            // NaoGerarImpostosNotasDebitoCredito option is set, and the note does not allow
            // traditional taxes.
            return notaFiscal.EhDebitoOuCredito && opcoes.NaoGerarImpostosNotasDebitoCredito && !notaFiscal.PermiteImpostosTradicionaisNaNotaDebitoCredito();
        }

        /// <summary>
        /// Returns null when the line has no CBS. CST is the first three characters of cClassTrib,
        /// so "000001" gives CST "000". That CST, as an int, looks up its group in Consts.GrupoCst.
        /// A CST with no group entry keeps only CST, cClassTrib, the donation flag and any presumed
        /// credit.
        /// </summary>
        public TTribNFe ObterImpostoCbs(NotaFiscalLinha linha, NotaFiscal notaFiscal)
        {
            if (!linha.CBS.TemImposto)
            {
                return null;
            }

            var imposto = new TTribNFe
            {
                CST = linha.CBS.CclassTrib.MaxLength(3),
                cClassTrib = linha.CBS.CclassTrib
            };

            CarregarIndicadorDeDoacao(linha, imposto);

            if (Consts.GrupoCst.TryGetValue(imposto.CST.To<int>(), out var grupoCst))
            {
                switch (grupoCst)
                {
                    case "410": CarregarEstornoDeCredito(linha, imposto); break;
                    case "000":
                    case "200":
                    case "510":
                    case "515":
                    case "550":
                    case "830": CarregarTcibs(linha, imposto, grupoCst, notaFiscal); break;
                    case "620": CarregarTcibsMonofasico(linha, imposto, notaFiscal); break;
                    case "800": CarregarTcibsTransferencia(linha, imposto, grupoCst); break;
                    case "810": CarregarAjustZfm(linha, imposto, grupoCst); break;
                    case "811": CarregarAjusteCompet(linha, imposto, grupoCst, notaFiscal); break;
                }
            }

            // This runs after the group-specific loaders and does nothing if one of them already
            // filled Item1, as CarregarAjustZfm does.
            CarregarCreditoPresumidoOperacao(linha, imposto, notaFiscal);

            return imposto;
        }

        /// <summary>
        /// The donation indicator is set, together with its Specified flag, only when the
        /// observations' IndDoacao trims to "1".
        /// </summary>
        private static void CarregarIndicadorDeDoacao(NotaFiscalLinha linha, TTribNFe imposto)
        {
            if (linha?.Observacoes?.IndDoacao.SafeTrim() != "1")
            {
                return;
            }

            imposto.indDoacao = TIndDoacao.Item1;
            imposto.indDoacaoSpecified = true;
        }

        /// <summary>
        /// Skipped for NFC-e, when Item1 is already filled, or when no presumed-credit code is
        /// found. The group is built only when at least one of the IBS or CBS sub-groups has a
        /// positive percentage or value.
        /// </summary>
        private static void CarregarCreditoPresumidoOperacao(NotaFiscalLinha linha, TTribNFe imposto, NotaFiscal notaFiscal)
        {
            if (notaFiscal.Opcoes.IsNfce || imposto.Item1 != null)
            {
                return;
            }

            string codigoCreditoPresumido = ObterCodigoCreditoPresumidoOperacao(linha);
            if (string.IsNullOrEmpty(codigoCreditoPresumido))
                return;

            var gIBSCredPres = ObterGrupoCreditoPresumido(ObterPercentualCreditoPresumidoIbs(linha), ObterValorCreditoPresumidoOperacaoIbs(linha));
            var gCBSCredPres = ObterGrupoCreditoPresumido(ObterPercentualCreditoPresumidoCbs(linha), ObterValorCreditoPresumidoOperacaoCbs(linha));

            if (gIBSCredPres == null && gCBSCredPres == null)
            {
                return;
            }

            imposto.Item1 = new TCredPresOper
            {
                vBCCredPres = ObterBaseCreditoPresumidoOperacao(linha).ParseToString(),
                cCredPres = codigoCreditoPresumido,
                gIBSCredPres = gIBSCredPres,
                gCBSCredPres = gCBSCredPres
            };
        }

        /// <summary>
        /// Returns null when both figures are zero or negative. The percentage is written with 4
        /// decimals, and the value goes into the vCredPres choice.
        /// </summary>
        private static TCredPres ObterGrupoCreditoPresumido(decimal pCredPres, decimal vCredPres)
        {
            if (pCredPres <= 0 && vCredPres <= 0)
            {
                return null;
            }

            return new TCredPres
            {
                pCredPres = pCredPres.ParseToString(4),
                Item = vCredPres.ParseToString(),
                ItemElementName = ItemChoiceType8.vCredPres
            };
        }

        /// <summary>
        /// Only cClassTrib codes listed in Consts.GrupoCclassTribCredPresOper have a code. The
        /// first source found wins: the tax-code value (CBS, then IBS UF, then IBS municipal),
        /// left-padded to two digits so "1" becomes "01"; then the Consts.CredPresPorCclassTrib
        /// entry, used unpadded; then CBS.CodigoCreditoPresumido, padded the same way.
        /// </summary>
        public static string ObterCodigoCreditoPresumidoOperacao(NotaFiscalLinha linha)
        {
            string cclassTrib = linha.CBS.CclassTrib.SafeTrim();
            if (string.IsNullOrEmpty(cclassTrib) || !Consts.GrupoCclassTribCredPresOper.Contains(cclassTrib))
            {
                return null;
            }

            string codigoDoCodigoDeImposto = ObterCodigoCredPresDoCodigoDeImposto(linha);
            if (!string.IsNullOrEmpty(codigoDoCodigoDeImposto))
            {
                return codigoDoCodigoDeImposto.PadLeft(2, '0');
            }

            if (Consts.CredPresPorCclassTrib.TryGetValue(cclassTrib, out var codigoNormativo))
            {
                return codigoNormativo;
            }

            string codigoInformado = linha.CBS.CodigoCreditoPresumido.SafeTrim();
            return string.IsNullOrEmpty(codigoInformado) ? null : codigoInformado.PadLeft(2, '0');
        }

        private static string ObterCodigoCredPresDoCodigoDeImposto(NotaFiscalLinha linha)
        {
            string codigoCbs = linha.CBS.CodigoCredPresOper.SafeTrim();
            if (!string.IsNullOrEmpty(codigoCbs))
                return codigoCbs;

            string codigoIbsUf = linha.IBSUF?.CodigoCredPresOper.SafeTrim();
            if (!string.IsNullOrEmpty(codigoIbsUf))
                return codigoIbsUf;

            return linha.IBSMUN?.CodigoCredPresOper.SafeTrim();
        }

        /// <summary>
        /// Uses the CBS base when positive, otherwise the IBS UF base, or 0 when the line has no
        /// IBS UF.
        /// </summary>
        public static decimal ObterBaseCreditoPresumidoOperacao(NotaFiscalLinha linha)
        {
            return linha.CBS.BaseCalculo > 0 ? linha.CBS.BaseCalculo : linha.IBSUF?.BaseCalculo ?? 0m;
        }

        public static decimal ObterPercentualCreditoPresumidoCbs(NotaFiscalLinha linha)
        {
            return ObterPercentualCreditoPresumido(linha.CBS.PercentualCredPresOper, linha.CBS.ValorCredPresOper, ObterBaseCreditoPresumidoOperacao(linha));
        }

        /// <summary>
        /// For IBS, the percentage is the UF percentage when positive, otherwise the municipal one.
        /// The value is the sum of the UF and municipal values.
        /// </summary>
        public static decimal ObterPercentualCreditoPresumidoIbs(NotaFiscalLinha linha)
        {
            return ObterPercentualCreditoPresumido(
                ObterPercentualCredPresIbsDoCodigoDeImposto(linha),
                ObterValorCredPresIbsDoCodigoDeImposto(linha),
                ObterBaseCreditoPresumidoOperacao(linha));
        }

        /// <summary>
        /// Returns zero when the line has no presumed-credit code, so a value configured on a line
        /// without a valid cClassTrib is never emitted.
        /// </summary>
        public static decimal ObterValorCreditoPresumidoOperacaoCbs(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(ObterCodigoCreditoPresumidoOperacao(linha)))
            {
                return 0m;
            }

            return ObterValorCreditoPresumido(linha.CBS.PercentualCredPresOper, linha.CBS.ValorCredPresOper, ObterBaseCreditoPresumidoOperacao(linha));
        }

        public static decimal ObterValorCreditoPresumidoOperacaoIbs(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(ObterCodigoCreditoPresumidoOperacao(linha)))
            {
                return 0m;
            }

            return ObterValorCreditoPresumido(
                ObterPercentualCredPresIbsDoCodigoDeImposto(linha),
                ObterValorCredPresIbsDoCodigoDeImposto(linha),
                ObterBaseCreditoPresumidoOperacao(linha));
        }

        private static decimal ObterPercentualCredPresIbsDoCodigoDeImposto(NotaFiscalLinha linha)
        {
            decimal percentualUf = linha.IBSUF?.PercentualCredPresOper ?? 0m;
            if (percentualUf > 0)
            {
                return percentualUf;
            }

            return linha.IBSMUN?.PercentualCredPresOper ?? 0m;
        }

        private static decimal ObterValorCredPresIbsDoCodigoDeImposto(NotaFiscalLinha linha)
        {
            decimal valorUf = linha.IBSUF?.ValorCredPresOper ?? 0m;
            decimal valorMun = linha.IBSMUN?.ValorCredPresOper ?? 0m;
            return valorUf + valorMun;
        }

        /// <summary>
        /// A configured percentage wins. Otherwise it is derived as value divided by base times 100
        /// and rounded to 4 places. For example, a value of 3 on a base of 200 gives 1.5. A zero
        /// value or zero base gives 0.
        /// </summary>
        private static decimal ObterPercentualCreditoPresumido(decimal percentualDoCodigoDeImposto, decimal valorDoCodigoDeImposto, decimal baseDeCalculo)
        {
            if (percentualDoCodigoDeImposto > 0)
            {
                return percentualDoCodigoDeImposto;
            }

            if (valorDoCodigoDeImposto <= 0 || baseDeCalculo <= 0)
            {
                return 0m;
            }

            decimal percentualDerivado = valorDoCodigoDeImposto / baseDeCalculo * 100m;
            return Math.Round(percentualDerivado, 4);
        }

        /// <summary>
        /// A configured value wins. Otherwise it is derived as base times percentage divided by 100
        /// and rounded to 2 places, with Math.Round's default rounding of midpoints to even. For
        /// example, a base of 200 at 1.5% gives 3.00. A zero percentage gives 0.
        /// </summary>
        private static decimal ObterValorCreditoPresumido(decimal percentualDoCodigoDeImposto, decimal valorDoCodigoDeImposto, decimal baseDeCalculo)
        {
            if (valorDoCodigoDeImposto > 0)
            {
                return valorDoCodigoDeImposto;
            }

            if (percentualDoCodigoDeImposto <= 0)
            {
                return 0m;
            }

            decimal valorDerivado = baseDeCalculo * percentualDoCodigoDeImposto / 100m;
            return Math.Round(valorDerivado, 2);
        }

        /// <summary>
        /// Tests the line's cClassTrib, not the CST, against Consts.GrupoCstEstorno. A line without
        /// CBS passes null to the lookup.
        /// </summary>
        public static bool EhLinhaDeEstornoDeCredito(NotaFiscalLinha linha)
        {
            return Consts.GrupoCstEstorno.Contains(linha.CBS?.CclassTrib);
        }

        /// <summary>
        /// Reached for CST group "410". The credit-reversal group is added only when the cClassTrib
        /// itself is in the reversal list.
        /// </summary>
        private void CarregarEstornoDeCredito(NotaFiscalLinha linha, TTribNFe tIbs)
        {
            if (EhLinhaDeEstornoDeCredito(linha))
            {
                CarregarEstornoCred(linha, tIbs);
            }
        }

        private void CarregarEstornoCred(NotaFiscalLinha linha, TTribNFe tIbs)
        {
            // The IBS reversal is the municipal plus the UF IBS amount, and the CBS reversal is
            // the CBS amount.
            tIbs.gEstornoCred = new TEstornoCred
            {
                vIBSEstCred = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(),
                vCBSEstCred = linha.CBS.ValorImposto.ParseToString()
            };

            return;
        }

        private void CarregarAjustZfm(
            NotaFiscalLinha linha,
            TTribNFe imposto,
            string grupoCst)
        {
            // Fills Item1, which makes CarregarCreditoPresumidoOperacao skip this line. The period
            // is the database server's current date as yyyy-MM, and the type and value are fixed
            // at "0" and "0.00".
            imposto.Item1 = new TCredPresIBSZFM
            {
                competApur = DataBaseAdapter.GetServerDate().ToString("yyyy-MM"),
                tpCredPresIBSZFM = "0",
                vCredPresIBSZFM= "0.00"
            };

        }

        private void CarregarAjusteCompet(
            NotaFiscalLinha linha,
            TTribNFe imposto,
            string grupoCst,
            NotaFiscal notaFiscal)
        {
            // A retroactive competence date left at DateTime.MinValue means none was given, so the
            // database server's current date is used for competApur.
            var dataCompetenciaApuracaoRetroativa = notaFiscal.DataCompetenciaApuracaoRetroativa;
            if (dataCompetenciaApuracaoRetroativa == DateTime.MinValue)
            {
                dataCompetenciaApuracaoRetroativa = DataBaseAdapter.GetServerDate();
            }

            // The IBS adjustment adds the municipal and UF IBS amounts. This group fills Item, not
            // Item1, so a presumed credit can still be added afterwards.
            imposto.Item = new TAjusteCompet
            {
                competApur = dataCompetenciaApuracaoRetroativa.ToString("yyyy-MM"),
                vIBS = (linha.IBSMUN.ValorImposto + linha.IBSUF.ValorImposto).ParseToString(),
                vCBS = linha.CBS.ValorImposto.ParseToString()
            };

            return;
        }
    }
}
