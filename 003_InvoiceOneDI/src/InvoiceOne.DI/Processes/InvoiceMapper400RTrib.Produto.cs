/*
 * Builds the product group of one NF-e item from a NotaFiscalLinha and the invoice options, then
 * attaches its optional sub-groups: batch traceability, the medicine, weapon, vehicle or fuel item
 * choice, import declarations with their additions, export details and presumed credit. GetDetProd
 * is the entry point, and each helper turns one collection on the line into an array of the
 * generated schema types. The helpers read decimal-place settings, the document type and the
 * current invoice from instance state held elsewhere in the partial class. Several branches write
 * the same Items property, so of the item choices that apply, the last one assigned is the one
 * kept.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using static InvoiceOne.DI.Settings.Importer;
using Nfe_400_RTrib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Schema;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Fills the identification fields first, because every path needs them. Three option
        /// checks then return early with all quantities and values zeroed and indTot set to Item1.
        /// Only the normal path copies real amounts and adds the optional sub-groups.
        /// </summary>
        private TNFeInfNFeDetProd GetDetProd(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            // cProd has accents and symbols stripped and is trimmed, NCM is cut to 8 characters,
            // and empty barcodes are left null rather than empty.
            var detProd = new TNFeInfNFeDetProd()
            {
                cProd = linha.CodigoItem.NoAccents().ToParserSimbol().SafeTrim(),
                cEAN = linha.Ean,
                cEANTrib = linha.EanTrib,
                cBarra = string.IsNullOrEmpty(linha.CodigoDeBarras) ? null : linha.CodigoDeBarras,
                cBarraTrib = string.IsNullOrEmpty(linha.CodigoDeBarrasTrib) ? null : linha.CodigoDeBarrasTrib,
                xProd = linha.Descricao.SafeTrim(),
                NCM = linha.Ncm.MaxLength(8)
            };

            if (!string.IsNullOrEmpty(linha.Cest))
            {
                detProd.CEST = linha.Cest;
            }

            // indEscala always gets S or N here, but it is only marked as specified when the scale
            // flag equals 1 and a CEST was set above. So an N value is never flagged, and neither
            // value is flagged for an item without a CEST.
            if (linha.IndicadorDeRelevanciaItem != null)
            {
                detProd.indEscala = linha.IndicadorDeRelevanciaItem.EscalaRelevante == 1 ? TNFeInfNFeDetProdIndEscala.S : TNFeInfNFeDetProdIndEscala.N;
                detProd.indEscalaSpecified = linha.IndicadorDeRelevanciaItem.EscalaRelevante == 1 && !string.IsNullOrEmpty(detProd.CEST);

                // The manufacturer CNPJ also depends on a CEST being present. It is reduced to at
                // most 14 characters with accents and symbols removed.
                if (!string.IsNullOrEmpty(linha.IndicadorDeRelevanciaItem.CnpjFabricante) && !string.IsNullOrEmpty(detProd.CEST))
                {
                    detProd.CNPJFab = linha.IndicadorDeRelevanciaItem.CnpjFabricante.NoAccents().NoSimbols().MaxLength(14);
                }

                if (!string.IsNullOrEmpty(linha.IndicadorDeRelevanciaItem.BeneficiarioFiscalCode))
                {
                    detProd.cBenef = linha.IndicadorDeRelevanciaItem.BeneficiarioFiscalCode.SafeTrim();
                }
            }

            // Runs after the relevance block, so a non-empty CodigoDoBeneficioFiscal replaces any
            // cBenef taken from the relevance indicator.
            if (!string.IsNullOrEmpty(linha.CodigoDoBeneficioFiscal))
            {
                detProd.cBenef = linha.CodigoDoBeneficioFiscal.SafeTrim();
            }

            detProd.CFOP = linha.Cfop.Code.SafeTrim();
            detProd.uCom = linha.UnidadeCom.SafeTrim();

            // A reimbursement of ICMS-ST keeps the codes and the tax unit, but every quantity and
            // value becomes zero in the configured number of decimals.
            if (opcoes.IsRessarcimentoIcmsSt)
            {
                detProd.qCom = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnCom = 0.0M.ParseToString(_decimalForPrice);
                detProd.vProd = 0.0M.ParseToString(_decimalForTotal);
                detProd.uTrib = linha.UnidadeTrib;
                detProd.qTrib = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnTrib = 0.0M.ParseToString(_decimalForPrice);
                detProd.indTot = TNFeInfNFeDetProdIndTot.Item1;

                return detProd;
            }

            if (opcoes.IsNfeAjuste || opcoes.IsNfeAjusteCiapOuDifal)
            {
                detProd.qCom = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnCom = 0.0M.ParseToString(_decimalForPrice);
                detProd.vProd = 0.0M.ParseToString(_decimalForTotal);
                detProd.uTrib = linha.UnidadeTrib;
                detProd.qTrib = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnTrib = 0.0M.ParseToString(_decimalForPrice);
                detProd.indTot = TNFeInfNFeDetProdIndTot.Item1;

                return detProd;
            }

            // Applies only to entry documents. An outbound document with the same option falls
            // through to the normal path.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                detProd.qCom = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnCom = 0.0M.ParseToString(_decimalForPrice);
                detProd.vProd = 0.0M.ParseToString(_decimalForTotal);
                detProd.uTrib = linha.UnidadeTrib;
                detProd.qTrib = 0.0M.ParseToString(_decimalForQuantity);
                detProd.vUnTrib = 0.0M.ParseToString(_decimalForPrice);
                detProd.indTot = TNFeInfNFeDetProdIndTot.Item1;

                return detProd;
            }

            detProd.qCom = linha.QuantidadeCom.ParseToString(_decimalForQuantity);
            detProd.vUnCom = linha.ValorUnitarioCom.ParseToString(_decimalForPrice);
            detProd.vUnTrib = linha.ValorUnitarioTrib.ParseToString(_decimalForPrice);

            // Only the unit prices are zeroed for tax complements or transfers. qCom, qTrib and
            // vProd still carry the line's real figures.
            if (opcoes.IsTaxComplOrTransf)
            {
                detProd.vUnCom = 0.0M.ParseToString(_decimalForPrice);
                detProd.vUnTrib = 0.0M.ParseToString(_decimalForPrice);
            }

            detProd.vProd = linha.ValorProduto.ParseToString(_decimalForTotal);

            if (_notaFiscal.InformaValorLiquido())
            {
                // In the tax complement or transfer case this uses the price decimals for zero
                // instead of the fixed precision.
                detProd.vUnComLiq = opcoes.IsTaxComplOrTransf ? 0.0M.ParseToString(_decimalForPrice) : linha.ValorUnitarioLiquido.ParseToString(10); // Valor unitario sempre tendo 10 casas decimais.
                detProd.vProdLiq = linha.ValorLiquido.ParseToString(_decimalForTotal);
            }

            detProd.uTrib = linha.UnidadeTrib;
            detProd.qTrib = linha.QuantidadeTrib.ParseToString(_decimalForQuantity);

            // Freight and insurance are written with 2 decimals, and only when positive. Zero or
            // negative amounts leave the elements unset.
            if (linha.ValorFrete > 0)
            {
                detProd.vFrete = linha.ValorFrete.ParseToString(2);
            }

            if (linha.ValorSeguro > 0)
            {
                detProd.vSeg = linha.ValorSeguro.ParseToString(2);
            }

            // The discount is tested after rounding to 2 places. For example, 0.004 rounds to
            // 0.00, so no vDesc is written even though the raw value is positive.
            if (Math.Round(linha.ValorDesconto, 2) > 0)
            {
                detProd.vDesc = linha.ValorDesconto.ParseToString(2);
            }

            // Unlike freight and insurance, other expenses are written whenever non-zero,
            // including negative amounts.
            if (linha.ValorOutros > 0 || linha.ValorOutros < 0)
            {
                detProd.vOutro = linha.ValorOutros.ParseToString(2);
            }

            detProd.indTot = linha.NaoCompoeValorTotal() ? TNFeInfNFeDetProdIndTot.Item0 : TNFeInfNFeDetProdIndTot.Item1;

            if (!string.IsNullOrWhiteSpace(linha.ExIpi))
            {
                detProd.EXTIPI = linha.ExIpi;
            }

            detProd.xPed = string.IsNullOrEmpty(linha.xPed) ? null : linha.xPed;
            detProd.nItemPed = string.IsNullOrEmpty(linha.nItemPed) ? null : linha.nItemPed;

            // Traceability needs at least one lot and either the options' traceability flag or the
            // medicine flag, unless the line suppresses it.
            if (!linha.NaoGerarRastroPorUtilizacao)
            {
                if ((linha.Lotes.Any() && opcoes.GerarRastreabilidade) || (linha.Lotes.Any() && linha.DevePreencherTagMed))
                {
                    detProd.rastro = GetRastro(linha);
                }
            }

            // Medicine, weapon, vehicle and fuel all assign Items in this order. When more than
            // one condition holds, the fuel data, or the latest one that applies, is what remains.
            if (linha.DevePreencherTagMed && linha.Lotes.Any())
            {
                detProd.Items = GetMed(linha);
            }

            if (linha.DeveInformarTipoArma)
            {
                detProd.Items = GetArmaProd(linha);
            }

            // Vehicle data is added only when the option is on and the new-vehicle record has a
            // non-blank engine number.
            if (opcoes.InformarVendasVeiculosNovos && linha.VeiculoNovo != null && !String.IsNullOrWhiteSpace(linha.VeiculoNovo.NumeroDeMotor))
            {
                detProd.Items = GetVeicProd(linha.VeiculoNovo);
            }

            if (linha.DeclaracoesImportacao.Any())
            {
                detProd.DI = GetDi(linha, opcoes);
            }

            if (!string.IsNullOrWhiteSpace(linha.NumeroFci))
            {
                detProd.nFCI = linha.NumeroFci;
            }            

            if (linha.ExportacaoItem.Any())
            {
                detProd.detExport = GetDetExport(linha.ExportacaoItem);
            }

            if (linha.TemCombustivel)
            {
                detProd.Items = GetCombustivelProd(linha);
            }

            // Produces a single-element gCred array. When the line asks not to show the presumed
            // rate and value, both are written as zero, using 4 and 2 decimals.
            if (linha.ICMSCreditoPresumido.GerarCreditoPresumido)
            {
                detProd.gCred = new List<TNFeInfNFeDetProdGCred>() { new TNFeInfNFeDetProdGCred()
                {
                    cCredPresumido = linha.ICMSCreditoPresumido.CodigoCreditoPresumido,
                    pCredPresumido = linha.ICMSCreditoPresumido.NaoDestacarTagPcVcPresumido ? 0.0M.ParseToString(4) : linha.ICMSCreditoPresumido.Aliquota.ParseToString(4),
                    vCredPresumido = linha.ICMSCreditoPresumido.NaoDestacarTagPcVcPresumido ? 0.0M.ParseToString(2) : linha.ICMSCreditoPresumido.ValorImposto.ParseToString(2)
                } }.ToArray();
            }

            return detProd;
        }

        /// <summary>
        /// Maps each weapon on the line to the schema type, turning the weapon type into its enum
        /// through ParseEnum with the field labels shown. A null TiposArma list yields an empty
        /// array instead of null.
        /// </summary>
        private object[] GetArmaProd(NotaFiscalLinha linha)
        {
            return linha.TiposArma?.Select(arma => new TNFeInfNFeDetProdArma
            {
                tpArma = arma.TipoArma.ParseEnum<TNFeInfNFeDetProdArmaTpArma>("tpArma", "TipoArma", "Codigo"),
                nSerie = arma.NumeroSerieArma,
                nCano = arma.NumeroSerieCano,
                descr = arma.DescricaoArma
            }).ToArray() ?? Array.Empty<object>();
        }

        /// <summary>
        /// Produces one rastro entry per lot, in the lots' own order. Quantity uses 3 decimals and
        /// both dates are formatted as yyyy-MM-dd. cAgreg is set only when the lot has an
        /// aggregation code.
        /// </summary>
        private TNFeInfNFeDetProdRastro[] GetRastro(NotaFiscalLinha linha)
        {
            var rastros = new List<TNFeInfNFeDetProdRastro>();

            foreach (var lote in linha.Lotes)
            {
                var rastro = new TNFeInfNFeDetProdRastro
                {
                    nLote = lote.NumeroLote,
                    qLote = lote.Quantidade.ParseToString(3),
                    dFab = lote.DataFabricacao.ToString("yyyy-MM-dd"),
                    dVal = lote.DataValidade.ToString("yyyy-MM-dd")
                };

                if (!string.IsNullOrEmpty(lote.CdAgregacao))
                {
                    rastro.cAgreg = lote.CdAgregacao;
                }

                rastros.Add(rastro);
            }

            return rastros.ToArray();
        }

        /// <summary>
        /// Always returns a one-element array holding the fuel group. The GLP, natural gas and
        /// starting-value fields are written only when positive, with 4 decimals for percentages
        /// and 2 for the value.
        /// </summary>
        private object[] GetCombustivelProd(NotaFiscalLinha linha)
        {
            var comb = new List<TNFeInfNFeDetProdComb>();

            var prodComb = new TNFeInfNFeDetProdComb();
            prodComb.cProdANP = linha.CodigoProdANP;
            prodComb.descANP = linha.DescProdANP.NoSimbols();

            if (linha.PercentualGlp > 0)
            {
                prodComb.pGLP = linha.PercentualGlp.ParseToString(4);
            }

            if (linha.PercentualGnn > 0)
            {
                prodComb.pGNn = linha.PercentualGnn.ParseToString(4);
            }

            if (linha.PercentualGni > 0)
            {
                prodComb.pGNi = linha.PercentualGni.ParseToString(4);
            }

            if (linha.ValorDePartida > 0)
            {
                prodComb.vPart = linha.ValorDePartida.ParseToString(2);
            }

            prodComb.qTemp = linha.QuantidadeTemp;
            prodComb.UFCons = linha.UFCons;
            
            // CIDE and fuel origin may come back null, which leaves those sub-groups unset.
            prodComb.CIDE = ObterCide(linha);
            
            // A zero biodiesel percentage is left null instead of being written as 0.000.
            prodComb.pBio = linha.PecMisturaBio == 0 ? null : linha.PecMisturaBio.ParseToString(3);
            prodComb.origComb = GetOrigemComb(linha);
            
            comb.Add(prodComb);

            var objComb = comb.ToArray();

            return objComb;

        }

        /// <summary>
        /// Returns null when the line has no CIDE tax. Otherwise base and rate use 4 decimals and
        /// the tax value uses 2.
        /// </summary>
        private TNFeInfNFeDetProdCombCIDE ObterCide(NotaFiscalLinha linha)
        {
            if (!linha.IcmsCide.TemImposto)
            {
                return null; 
            }

            return new TNFeInfNFeDetProdCombCIDE()
            {
                qBCProd = linha.IcmsCide.ValorBaseCalculoCide.ParseToString(4),
                vAliqProd = linha.IcmsCide.ValorAliquotaCide.ParseToString(4),
                vCIDE = linha.IcmsCide.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// A null or empty origin list yields null, not an empty array. In each entry, empty
        /// strings become null and a zero percentage is left out.
        /// </summary>
        private TNFeInfNFeDetProdCombOrigComb[] GetOrigemComb(NotaFiscalLinha linha)
        {
            if (linha.OregemCombustivel == null || !linha.OregemCombustivel.Any())
            {
                return null;
            }

            var comb = new List<TNFeInfNFeDetProdCombOrigComb>();
            foreach (var itemOrigem in linha.OregemCombustivel)
            {
                comb.Add(new TNFeInfNFeDetProdCombOrigComb()
                {
                    indImport = string.IsNullOrEmpty(itemOrigem.IndImport) ? null : itemOrigem.IndImport,
                    cUFOrig = string.IsNullOrEmpty(itemOrigem.UfOrig) ? null : itemOrigem.UfOrig,
                    pOrig = itemOrigem.PercOrig == 0 ? null : itemOrigem.PercOrig.ParseToString(3),
                });
            }

            return comb.ToArray();
        }

        /// <summary>
        /// Builds one detExport per export item. The indirect-export subgroup is created only when
        /// the item asks for it, with the access key and registration number stripped of spaces and
        /// symbols and the quantity written with 4 decimals.
        /// </summary>
        private TNFeInfNFeDetProdDetExport[] GetDetExport(List<NotaFiscalLinhaExportacaoItem> exportacaoItem)
        {
            var detExport = new List<TNFeInfNFeDetProdDetExport>();
            foreach (var detExp in exportacaoItem)
            {
                detExport.Add(new TNFeInfNFeDetProdDetExport()
                {
                    nDraw = string.IsNullOrEmpty(detExp.nDraw) ? null : detExp.nDraw,

                    exportInd = detExp.DeveInformarExportInd ? new TNFeInfNFeDetProdDetExportExportInd()
                    {
                        chNFe = detExp.ChaveNfe.NoSpaces().NoSimbols(),
                        nRE = detExp.nRE.NoSpaces().NoSimbols(),
                        qExport = detExp.QuantidadeExportada.ParseToString(4),
                    } : null
                });
            }

            return detExport.ToArray();
        }

        /// <summary>
        /// Builds one DI per import declaration on the line. Text fields have accents and symbols
        /// removed and are cut to the schema lengths, dates are written as yyyy-MM-dd, and the UFs
        /// are parsed with the importer table name for error context.
        /// </summary>
        TNFeInfNFeDetProdDI[] GetDi(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            List<TNFeInfNFeDetProdDI> retDi = new List<TNFeInfNFeDetProdDI>();

            foreach (var linhaDi in linha.DeclaracoesImportacao)
            {
                TNFeInfNFeDetProdDI di = new TNFeInfNFeDetProdDI();
                di.nDI = linhaDi.NumDi.NoSimbols().NoAccents().MaxLength(15);
                di.dDI = linhaDi.DataDi.ToString("yyyy-MM-dd");
                di.xLocDesemb = linhaDi.LocalDesembaraco.NoAccents().NoSimbols().MaxLength(60);
                di.UFDesemb = linhaDi.UfLocalDesembaraco.ParseEnum<TUfEmi>("UFDesemb", opcoes.ImporterTableName, FieldsName.PlaceState);
                di.dDesemb = linhaDi.DataDesembaraco.ToString("yyyy-MM-dd");
                di.cExportador = linhaDi.CodigoExportador.NoAccents().NoSimbols().MaxLength(60);
                
                di.tpViaTransp = GetViaTransp(linhaDi.ViaDeTransporte);
            
                // The AFRMM value is filled only for maritime transport. Other transport modes
                // leave it unset.
                if (linhaDi.ViaDeTransporte == ViaDeTransporteEnum.Maritima)
                {
                    di.vAFRMM = linhaDi.ValorAfrmm.ParseToString(2);
                }

                di.tpIntermedio = GetTipoIntermedio(linhaDi.TipoDeIntermedio);

                // Tells CPF from CNPJ by the stripped length. For example, a 14-digit value counts
                // as a CNPJ and is kept at up to 14 characters, while an 11-digit value counts as
                // a CPF, capped at 11.
                string cpfCnpj = linhaDi.CnpjCpfAdiquirente.NoAccents().NoSimbols();
                bool isJuridical = cpfCnpj.Length > 11;

                if (!string.IsNullOrEmpty(cpfCnpj))
                {
                    di.ItemElementName = isJuridical ? ItemChoiceType6.CNPJ : ItemChoiceType6.CPF;
                    di.Item = cpfCnpj.MaxLength(isJuridical ? 14 : 11);
                }

                // Both UFTerceiro and its Specified flag are set only when a buyer UF exists, so
                // the element is otherwise not flagged.
                if (!string.IsNullOrEmpty(linhaDi.UfAdiquirente))
                {
                    di.UFTerceiroSpecified = true;
                    di.UFTerceiro = linhaDi.UfAdiquirente.ParseEnum<TUfEmi>("UFTerceiro", opcoes.ImporterTableName, FieldsName.StateBuyer);
                }

                var addList = new List<TNFeInfNFeDetProdDIAdi>();
                // Additions are written in ascending addition number. nAdicao is left unset for
                // numbers of zero or below, the sequence is cut to 5 characters, and the DI
                // discount is written only when non-zero.
                foreach (var adicao in linhaDi.Adicoes.OrderBy(c => c.NumeroAdicao))
                {
                    var nfeAdicao = new TNFeInfNFeDetProdDIAdi();

                    if (adicao.NumeroAdicao > 0)
                    {
                        nfeAdicao.nAdicao = adicao.NumeroAdicao.ToString(CultureInfo.InvariantCulture).MaxLength(3);
                    }

                    nfeAdicao.nSeqAdic = adicao.NumeroSequencialItem.ToString(CultureInfo.InvariantCulture).MaxLength(5);
                    nfeAdicao.cFabricante = adicao.CodigoFabricante.NoAccents().NoSimbols().MaxLength(60);
                    if (adicao.ValorDescontoDi != 0)
                    {
                        nfeAdicao.vDescDI = adicao.ValorDescontoDi.ParseToString(2);
                    }

                    if(!string.IsNullOrWhiteSpace(adicao.NumeroDrawback))
                    {
                        nfeAdicao.nDraw = adicao.NumeroDrawback;
                    }

                    addList.Add(nfeAdicao);
                }

                di.adi = addList.ToArray();

                retDi.Add(di);
            }
            return retDi.ToArray();
        }

        /// <summary>
        /// Any value not listed falls back to Item1, the same as own-account.
        /// </summary>
        TNFeInfNFeDetProdDITpIntermedio GetTipoIntermedio(TipoDeIntermedioEnum tipoDeIntermedioEnum)
        {
            switch (tipoDeIntermedioEnum)
            {
                case TipoDeIntermedioEnum.PorContaPropria:
                    return TNFeInfNFeDetProdDITpIntermedio.Item1;
                case TipoDeIntermedioEnum.PorContaEOrdem:
                    return TNFeInfNFeDetProdDITpIntermedio.Item2;
                case TipoDeIntermedioEnum.PorEncomenda:
                    return TNFeInfNFeDetProdDITpIntermedio.Item3;
                default:
                    return TNFeInfNFeDetProdDITpIntermedio.Item1;
            }
        }

        /// <summary>
        /// Any transport mode not listed falls back to Item4, the same code used for air transport.
        /// </summary>
        TNFeInfNFeDetProdDITpViaTransp GetViaTransp(ViaDeTransporteEnum viaDeTransporteEnum)
        {
            switch (viaDeTransporteEnum)
            {
                case ViaDeTransporteEnum.Maritima:
                return TNFeInfNFeDetProdDITpViaTransp.Item1;
                case ViaDeTransporteEnum.Fluvial:
                return TNFeInfNFeDetProdDITpViaTransp.Item2;
                case ViaDeTransporteEnum.Lacustre:
                return TNFeInfNFeDetProdDITpViaTransp.Item3;
                case ViaDeTransporteEnum.Aerea:
                return TNFeInfNFeDetProdDITpViaTransp.Item4;
                case ViaDeTransporteEnum.Postal:
                return TNFeInfNFeDetProdDITpViaTransp.Item5;
                case ViaDeTransporteEnum.Ferroviaria:
                return TNFeInfNFeDetProdDITpViaTransp.Item6;
                case ViaDeTransporteEnum.Rodoviaria:
                return TNFeInfNFeDetProdDITpViaTransp.Item7;
                case ViaDeTransporteEnum.CondutoRedeTransmissao:
                return TNFeInfNFeDetProdDITpViaTransp.Item8;
                case ViaDeTransporteEnum.MeiosProprios:
                return TNFeInfNFeDetProdDITpViaTransp.Item9;
                case ViaDeTransporteEnum.EntradaSaidaFicta:
                return TNFeInfNFeDetProdDITpViaTransp.Item10;
                case ViaDeTransporteEnum.Courier:
                return TNFeInfNFeDetProdDITpViaTransp.Item11;
                case ViaDeTransporteEnum.Handcarry:
                return TNFeInfNFeDetProdDITpViaTransp.Item12;
                case ViaDeTransporteEnum.PorReboque:
                return TNFeInfNFeDetProdDITpViaTransp.Item13;
                default:
                return TNFeInfNFeDetProdDITpViaTransp.Item4;
           }
        }
    }
}
