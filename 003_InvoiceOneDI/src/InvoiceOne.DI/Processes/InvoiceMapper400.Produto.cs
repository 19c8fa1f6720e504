/*
 * Builds the product block (TNFeInfNFeDetProd) of one invoice line, copying codes, units,
 * quantities and values from a NotaFiscalLinha and formatting numbers through ParseToString with
 * the mapper's decimal-place fields. GetDetProd is the entry point. It fills the identification
 * fields first. It then either returns early with zeroed quantities and values for adjustment-like
 * options, or goes on to values, optional charges and the nested groups. The helpers each turn one
 * child collection of the line (lots, weapons, fuel, import declarations, export items) into
 * arrays of tag objects. Several of them write the same prod.Items property, so the call order
 * decides which group survives.
 */
#region

using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using static InvoiceOne.DI.Settings.Importer;
using NfeOobj400;
using Nampula.DI.B1.Counties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;

#endregion

namespace InvoiceOne.DI.Processes;

public partial class InvoiceMapper400 : IInvoiceMapper
{
    /// <summary>
    /// Reads the line, the per-invoice options and the mapper fields _tipoNf, _notaFiscal and the
    /// _decimalFor* precisions, and returns a newly created product tag. Code, description, NCM,
    /// CEST, benefit code, CFOP and commercial unit are set before any early return, so even zeroed
    /// lines keep them.
    /// </summary>
    private TNFeInfNFeDetProd GetDetProd(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
    {
        var prod = new TNFeInfNFeDetProd();

        prod.cProd = linha.CodigoItem.NoAccents().ToParserSimbol(false).SafeTrim();


        prod.cEAN = linha.Ean;
        prod.cEANTrib = linha.EanTrib;
        // Blank barcodes are mapped to null, so the tag never holds an empty string for them.
        prod.cBarra = string.IsNullOrEmpty(linha.CodigoDeBarras) ? null : linha.CodigoDeBarras;
        prod.cBarraTrib = string.IsNullOrEmpty(linha.CodigoDeBarrasTrib) ? null : linha.CodigoDeBarrasTrib;
        prod.xProd = linha.Descricao.SafeTrim();
        prod.NCM = linha.Ncm.MaxLength(8);

        if (!string.IsNullOrEmpty(linha.Cest))
        {
            prod.CEST = linha.Cest;
        }

        if (linha.IndicadorDeRelevanciaItem != null)
        {
            // indEscala takes S only when EscalaRelevante is 1, but its Specified flag is true
            // only for S with a CEST already set. The N value is therefore never marked as
            // specified, and a relevance of 1 without a CEST is not flagged either.
            prod.indEscala = linha.IndicadorDeRelevanciaItem.EscalaRelevante == 1 ? TNFeInfNFeDetProdIndEscala.S : TNFeInfNFeDetProdIndEscala.N;
            prod.indEscalaSpecified = linha.IndicadorDeRelevanciaItem.EscalaRelevante == 1 && !string.IsNullOrEmpty(prod.CEST);

            // The manufacturer CNPJ also depends on CEST, which is why CEST must be assigned above
            // this block.
            if (!string.IsNullOrEmpty(linha.IndicadorDeRelevanciaItem.CnpjFabricante) && !string.IsNullOrEmpty(prod.CEST))
                prod.CNPJFab = linha.IndicadorDeRelevanciaItem.CnpjFabricante.NoAccents().NoSimbols().MaxLength(14);

            if (!string.IsNullOrEmpty(linha.IndicadorDeRelevanciaItem.BeneficiarioFiscalCode))
                prod.cBenef = linha.IndicadorDeRelevanciaItem.BeneficiarioFiscalCode.SafeTrim();
        }

        // This runs after the relevance block, so a line-level benefit code overwrites the one
        // taken from IndicadorDeRelevanciaItem when both are filled.
        if (!string.IsNullOrEmpty(linha.CodigoDoBeneficioFiscal))
        {
            prod.cBenef = linha.CodigoDoBeneficioFiscal.SafeTrim();
        }

        prod.CFOP = linha.Cfop.Code.SafeTrim();
        prod.uCom = linha.UnidadeCom.SafeTrim();

        // The three early-return branches below write the same zeroed quantity, unit-price and
        // total fields, keep the taxable unit and set indTot to Item1. Returning here skips
        // freight, insurance, discount, other charges, net values, lots, DI, export, fuel and
        // presumed credit entirely.
        if (opcoes.IsRessarcimentoIcmsSt)
        {
            prod.qCom = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnCom = decimal.Zero.ParseToString(_decimalForPrice);
            prod.vProd = decimal.Zero.ParseToString(_decimalForTotal);
            prod.uTrib = linha.UnidadeTrib;
            prod.qTrib = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnTrib = decimal.Zero.ParseToString(_decimalForPrice);
            prod.indTot = TNFeInfNFeDetProdIndTot.Item1;
            return prod;
        }

        if (opcoes.IsNfeAjuste || opcoes.IsNfeAjusteCiapOuDifal)
        {
            prod.qCom = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnCom = decimal.Zero.ParseToString(_decimalForPrice);
            prod.vProd = decimal.Zero.ParseToString(_decimalForTotal);
            prod.uTrib = linha.UnidadeTrib;
            prod.qTrib = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnTrib = decimal.Zero.ParseToString(_decimalForPrice);
            prod.indTot = TNFeInfNFeDetProdIndTot.Item1;
            return prod;
        }

        // This zeroed path applies only to inbound documents; an outbound document with the same
        // option falls through to the normal value mapping.
        if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && opcoes.IsNFeComplementoOutrasEscrituracao)
        {
            prod.qCom = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnCom = decimal.Zero.ParseToString(_decimalForPrice);
            prod.vProd = decimal.Zero.ParseToString(_decimalForTotal);
            prod.uTrib = linha.UnidadeTrib;
            prod.qTrib = decimal.Zero.ParseToString(_decimalForQuantity);
            prod.vUnTrib = decimal.Zero.ParseToString(_decimalForPrice);
            prod.indTot = TNFeInfNFeDetProdIndTot.Item1;
            return prod;
        }

        prod.qCom = linha.QuantidadeCom.ParseToString(_decimalForQuantity);
        prod.vUnCom = linha.ValorUnitarioCom.ParseToString(_decimalForPrice);
        prod.vUnTrib = linha.ValorUnitarioTrib.ParseToString(_decimalForPrice);

        //TaxComplement não informa ValorUnitarioCom e ValorUnitarioTrib
        if (opcoes.IsTaxComplOrTransf)
        {
            // Only the unit prices are zeroed; qCom, qTrib and vProd still come from the line.
            prod.vUnCom = decimal.Zero.ParseToString(_decimalForPrice);
            prod.vUnTrib = decimal.Zero.ParseToString(_decimalForPrice);
        }

        prod.vProd = linha.ValorProduto.ParseToString(_decimalForTotal);

        // Net values are emitted only when the invoice asks for them. vUnComLiq uses a fixed 10
        // decimal places instead of _decimalForPrice, while the tax-complement or transfer case
        // writes a zero at _decimalForPrice precision.
        if (_notaFiscal.InformaValorLiquido())
        {
            prod.vUnComLiq = opcoes.IsTaxComplOrTransf ? decimal.Zero.ParseToString(_decimalForPrice) : linha.ValorUnitarioLiquido.ParseToString(10);
            prod.vProdLiq = linha.ValorLiquido.ParseToString(_decimalForTotal);
        }

        prod.uTrib = linha.UnidadeTrib;
        prod.qTrib = linha.QuantidadeTrib.ParseToString(_decimalForQuantity);

        // Freight and insurance appear only when strictly positive, so zero and negative amounts
        // leave the fields unset.
        if (linha.ValorFrete > 0)
        {
            prod.vFrete = linha.ValorFrete.ParseToString(2);
        }

        if (linha.ValorSeguro > 0)
        {
            prod.vSeg = linha.ValorSeguro.ParseToString(2);
        }

        // The discount is tested after rounding to two places, so tiny amounts vanish. 0.004
        // rounds to 0.00 and is omitted, while 0.006 rounds to 0.01 and is written. Math.Round
        // defaults to banker's rounding, so 0.005 also becomes 0.00 and is omitted.
        if (Math.Round(linha.ValorDesconto, 2) > 0)
        {
            prod.vDesc = linha.ValorDesconto.ParseToString(2);
        }

        // Unlike freight and discount, other charges are written for any non-zero value, negatives
        // included.
        if (linha.ValorOutros != decimal.Zero)
        {
            prod.vOutro = linha.ValorOutros.ParseToString(2);
        }

        // Item0 marks a line whose value stays out of the invoice total; every other line that
        // reaches this point gets Item1.
        prod.indTot = linha.NaoCompoeValorTotal() ? TNFeInfNFeDetProdIndTot.Item0 : TNFeInfNFeDetProdIndTot.Item1;

        if (!string.IsNullOrWhiteSpace(linha.ExIpi))
        {
            prod.EXTIPI = linha.ExIpi;
        }


        prod.xPed = string.IsNullOrEmpty(linha.xPed) ? null : linha.xPed;
        prod.nItemPed = string.IsNullOrEmpty(linha.nItemPed) ? null : linha.nItemPed;

        // Lots feed the rastro group only when all of these hold: the line allows usage-based
        // traceability, at least one lot exists, and either the options request traceability or
        // the medicine tag is needed.
        if (!linha.NaoGerarRastroPorUtilizacao)
        {
            if ((linha.Lotes.Any() && opcoes.GerarRastreabilidade) || (linha.Lotes.Any() && linha.DevePreencherTagMed))
            {
                prod.rastro = GetRastro(linha);
            }
        }

        // prod.Items is a single slot shared by the medicine, weapon, vehicle and fuel groups.
        // Each later assignment overwrites the earlier one, so with several flags set the fuel
        // group wins, then vehicle, then weapon, then medicine.
        if (linha.DevePreencherTagMed && linha.Lotes.Any())
        {
            prod.Items = GetMed(linha);
        }

        // When DeveInformarTipoArma is set but TiposArma is null, GetArmaProd returns an empty
        // array, which still replaces any medicine group assigned just above.
        if (linha.DeveInformarTipoArma)
        {
            prod.Items = GetArmaProd(linha);
        }

        // A new-vehicle group needs both the option and a non-blank engine number; otherwise
        // prod.Items keeps whatever earlier steps put there.
        if (opcoes.InformarVendasVeiculosNovos && linha.VeiculoNovo != null)
        {
            if (!string.IsNullOrWhiteSpace(linha.VeiculoNovo.NumeroDeMotor))
            {
                prod.Items = GetVeicProd(linha.VeiculoNovo);
            }
        }

        if (linha.DeclaracoesImportacao.Any())
        {
            prod.DI = GetDi(linha, opcoes);
        }

        if (!string.IsNullOrWhiteSpace(linha.NumeroFci))
        {
            prod.nFCI = linha.NumeroFci;
        }

        if (linha.ExportacaoItem.Any())
        {
            prod.detExport = GetDetExport(linha.ExportacaoItem);
        }

        if (linha.TemCombustivel)
        {
            prod.Items = GetCombustivelProd(linha);
        }

        // Builds a single-entry gCred array. When NaoDestacarTagPcVcPresumido is set, the credit
        // code is still sent, but the rate and amount are written as zero with four and two
        // decimals.
        if (linha.ICMSCreditoPresumido.GerarCreditoPresumido) // CreditoPresumido
        {
            prod.gCred = new[] { new TNFeInfNFeDetProdGCred
                         {
                             cCredPresumido = linha.ICMSCreditoPresumido.CodigoCreditoPresumido,
                             pCredPresumido = linha.ICMSCreditoPresumido.NaoDestacarTagPcVcPresumido
                                                  ? decimal.Zero.ParseToString(4)
                                                  : linha.ICMSCreditoPresumido.Aliquota.ParseToString(4),
                             vCredPresumido = linha.ICMSCreditoPresumido.NaoDestacarTagPcVcPresumido
                                                  ? decimal.Zero.ParseToString(2)
                                                  : linha.ICMSCreditoPresumido.ValorImposto.ParseToString(2)
                         } };
        }



        return prod;
    }

    /// <summary>
    /// Maps each weapon type to a tag, parsing TipoArma into the schema enum with the tag and
    /// source names passed along. A null TiposArma yields an empty array rather than null.
    /// </summary>
    private object[] GetArmaProd(NotaFiscalLinha linha)
    {
        return linha.TiposArma?.Select(
            arma => new TNFeInfNFeDetProdArma
                    {
                        tpArma = arma.TipoArma.ParseEnum<TNFeInfNFeDetProdArmaTpArma>("tpArma", "TipoArma", "Codigo"),
                        nSerie = arma.NumeroSerieArma,
                        nCano = arma.NumeroSerieCano,
                        descr = arma.DescricaoArma
                    }).ToArray() ?? Array.Empty<object>();
    }

    /// <summary>
    /// Produces one rastro entry per lot in list order, with the quantity at three decimals and
    /// both dates as yyyy-MM-dd; the aggregation code is set only when non-empty. An empty Lotes
    /// gives an empty array, but GetDetProd only calls this after checking Any.
    /// </summary>
    private TNFeInfNFeDetProdRastro[] GetRastro(NotaFiscalLinha linha)
    {
        var rastro = new List<TNFeInfNFeDetProdRastro>();

        foreach (var lote in linha.Lotes)
        {
            var tagRastro = new TNFeInfNFeDetProdRastro
                            {
                                nLote = lote.NumeroLote,
                                qLote = lote.Quantidade.ParseToString(3),
                                dFab = lote.DataFabricacao.ToString("yyyy-MM-dd"),
                                dVal = lote.DataValidade.ToString("yyyy-MM-dd")
                            };

            if (!string.IsNullOrEmpty(lote.CdAgregacao))
            {
                tagRastro.cAgreg = lote.CdAgregacao;
            }

            rastro.Add(tagRastro);
        }

        return rastro.ToArray();
    }

    /// <summary>
    /// Builds exactly one fuel entry and returns it inside an object array so it can sit in
    /// prod.Items. Percentages and the starting value are written only when greater than zero. CIDE
    /// comes from ObterCide and fuel origins from GetOrigemComb, and either may be null.
    /// </summary>
    private object[] GetCombustivelProd(NotaFiscalLinha linha)
    {
        var tagCombustivel = new List<TNFeInfNFeDetProdComb>();

        var comb = new TNFeInfNFeDetProdComb();

        comb.cProdANP = linha.CodigoProdANP;
        comb.descANP = linha.DescProdANP.NoSimbols();

        if (linha.PercentualGlp > decimal.Zero)
        {
            comb.pGLP = linha.PercentualGlp.ParseToString(4);
        }

        if (linha.PercentualGnn > decimal.Zero)
        {
            comb.pGNn = linha.PercentualGnn.ParseToString(4);
        }

        if (linha.PercentualGni > decimal.Zero)
        {
            comb.pGNi = linha.PercentualGni.ParseToString(4);
        }

        if (linha.ValorDePartida > decimal.Zero)
        {
            comb.vPart = linha.ValorDePartida.ParseToString(2);
        }

        comb.qTemp = linha.QuantidadeTemp;


        // UFCons is parsed into the TUf enum, with the county table and state field names passed
        // alongside the tag name.
        comb.UFCons = linha.UFCons.ParseEnum<TUf>("UFCons", County.Definition.TableName, County.FieldsName.State);

        comb.CIDE = ObterCide(linha);

        // A zero biodiesel percentage leaves pBio null; any other value is written with three
        // decimals.
        comb.pBio = linha.PecMisturaBio == decimal.Zero ? null : linha.PecMisturaBio.ParseToString(3);
        comb.origComb = GetOrigemComb(linha);
        tagCombustivel.Add(comb);

        var tagCombustivelArray = tagCombustivel.ToArray();

        return tagCombustivelArray;
    }

    /// <summary>
    /// Returns null when the line carries no CIDE tax, so the CIDE group is left out. Otherwise the
    /// base and rate go out at four decimals and the tax amount at two.
    /// </summary>
    private TNFeInfNFeDetProdCombCIDE ObterCide(NotaFiscalLinha linha)
    {
        if (!linha.IcmsCide.TemImposto)
        {
            return null;
        }

        return new TNFeInfNFeDetProdCombCIDE
               {
                   qBCProd = linha.IcmsCide.ValorBaseCalculoCide.ParseToString(4),
                   vAliqProd = linha.IcmsCide.ValorAliquotaCide.ParseToString(4),
                   vCIDE = linha.IcmsCide.ValorImposto.ParseToString(2)
               };
    }

    /// <summary>
    /// Returns null, not an empty array, for a missing or empty origin list. Within each entry, a
    /// blank import indicator, a blank state or a zero percentage becomes null.
    /// </summary>
    private TNFeInfNFeDetProdCombOrigComb[] GetOrigemComb(NotaFiscalLinha linha)
    {
        if (linha.OregemCombustivel == null || !linha.OregemCombustivel.Any())
        {
            return null;
        }

        var listOriginCombTagCreated = new List<TNFeInfNFeDetProdCombOrigComb>();

        foreach (var combustivel in linha.OregemCombustivel)
        {
            listOriginCombTagCreated.Add(new TNFeInfNFeDetProdCombOrigComb()
                                         {
                                             indImport = string.IsNullOrEmpty(combustivel.IndImport) ? null : combustivel.IndImport,
                                             cUFOrig = string.IsNullOrEmpty(combustivel.UfOrig) ? null : combustivel.UfOrig,
                                             pOrig = combustivel.PercOrig == decimal.Zero ? null : combustivel.PercOrig.ParseToString(3)
                                         });
        }

        return listOriginCombTagCreated.ToArray();
    }

    /// <summary>
    /// Creates one detExport per export item in input order. exportInd is built only when
    /// DeveInformarExportInd is set, with the access key and registration number stripped of spaces
    /// and symbols and the exported quantity at four decimals. A blank drawback number becomes
    /// null.
    /// </summary>
    private TNFeInfNFeDetProdDetExport[] GetDetExport(List<NotaFiscalLinhaExportacaoItem> exportacaoItem)
    {
        var listExportCreated = new List<TNFeInfNFeDetProdDetExport>();

        foreach (var export in exportacaoItem)
        {
            listExportCreated.Add(new TNFeInfNFeDetProdDetExport()
                                  {
                                      exportInd = !export.DeveInformarExportInd
                                                      ? null
                                                      : new TNFeInfNFeDetProdDetExportExportInd()
                                                        {
                                                            chNFe = export.ChaveNfe.NoSpaces().NoSimbols(),
                                                            nRE = export.nRE.NoSpaces().NoSimbols(),
                                                            qExport = export.QuantidadeExportada.ParseToString(4)
                                                        },
                                      nDraw = string.IsNullOrEmpty(export.nDraw) ? null : export.nDraw
                                  });
        }

        return listExportCreated.ToArray();
    }

    /// <summary>
    /// Builds one DI tag per import declaration. Texts are cleaned and limited through MaxLength,
    /// dates are formatted as yyyy-MM-dd, and the AFRMM value is filled only for maritime
    /// transport. Additions are sorted by NumeroAdicao before mapping, so the adi array follows
    /// addition number, not input order.
    /// </summary>
    private TNFeInfNFeDetProdDI[] GetDi(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
    {
        var declaracoes = new List<TNFeInfNFeDetProdDI>();

        foreach (var linhaDi in linha.DeclaracoesImportacao)
        {
            var declaracao = new TNFeInfNFeDetProdDI();

            declaracao.nDI = linhaDi.NumDi.NoSimbols().NoAccents().MaxLength(15);
            declaracao.dDI = linhaDi.DataDi.ToString("yyyy-MM-dd");
            declaracao.xLocDesemb = linhaDi.LocalDesembaraco.NoAccents().NoSimbols().MaxLength(60);
            declaracao.UFDesemb = linhaDi.UfLocalDesembaraco.ParseEnum<TUfEmi>("UFDesemb", opcoes.ImporterTableName, FieldsName.PlaceState);
            declaracao.dDesemb = linhaDi.DataDesembaraco.ToString("yyyy-MM-dd");
            declaracao.cExportador = linhaDi.CodigoExportador.NoAccents().NoSimbols().MaxLength(60);
            declaracao.tpViaTransp = GetViaTransp(linhaDi.ViaDeTransporte);
            if (linhaDi.ViaDeTransporte == ViaDeTransporteEnum.Maritima)
            {
                declaracao.vAFRMM = linhaDi.ValorAfrmm.ParseToString(2);
            }
            declaracao.tpIntermedio = GetTipoIntermedio(linhaDi.TipoDeIntermedio);
            var cnpjCpfAdiquirente = linhaDi.CnpjCpfAdiquirente.NoAccents().NoSimbols();
            // Length after cleaning decides the document type: a 14-digit value goes to CNPJ and
            // an 11-digit value goes to CPF. Anything longer than 11 characters counts as a CNPJ.
            var isCnpj = cnpjCpfAdiquirente.Length > 11;
            if (!string.IsNullOrEmpty(cnpjCpfAdiquirente))
            {
                declaracao.CNPJ = isCnpj ? cnpjCpfAdiquirente.MaxLength(14) : null;
                declaracao.CPF = isCnpj ? null : cnpjCpfAdiquirente.MaxLength(11);
            }

            if (!string.IsNullOrEmpty(linhaDi.UfAdiquirente))
            {
                // The Specified flag is raised together with the value, so UFTerceiro is marked
                // only when an acquirer state exists.
                declaracao.UFTerceiroSpecified = true;
                declaracao.UFTerceiro = linhaDi.UfAdiquirente.ParseEnum<TUfEmi>("UFTerceiro", opcoes.ImporterTableName, FieldsName.StateBuyer);
            }

            var itens = new List<TNFeInfNFeDetProdDIAdi>();
            foreach (var linhaDiItem in linhaDi.Adicoes.OrderBy(c => c.NumeroAdicao))
            {
                var tagAdi = new TNFeInfNFeDetProdDIAdi();

                // A zero or negative addition number leaves nAdicao unset; positive values are
                // written as invariant-culture text passed through MaxLength(3).
                if (linhaDiItem.NumeroAdicao > 0)
                {
                    tagAdi.nAdicao = linhaDiItem.NumeroAdicao.ToString(CultureInfo.InvariantCulture).MaxLength(3);
                }

                tagAdi.nSeqAdic = linhaDiItem.NumeroSequencialItem.ToString(CultureInfo.InvariantCulture).MaxLength(5);
                tagAdi.cFabricante = linhaDiItem.CodigoFabricante.NoAccents().NoSimbols().MaxLength(60);

                // The DI discount is written for any non-zero value and left unset when zero.
                if (linhaDiItem.ValorDescontoDi != decimal.Zero)
                {
                    tagAdi.vDescDI = linhaDiItem.ValorDescontoDi.ParseToString(2);
                }

                if (!string.IsNullOrWhiteSpace(linhaDiItem.NumeroDrawback))
                {
                    tagAdi.nDraw = linhaDiItem.NumeroDrawback;
                }

                itens.Add(tagAdi);
            }

            declaracao.adi = itens.ToArray();

            declaracoes.Add(declaracao);
        }

        return declaracoes.ToArray();
    }

    /// <summary>
    /// Maps the local intermediary enum onto the schema values; any unlisted value falls back to
    /// Item1, the same result as PorContaPropria.
    /// </summary>
    private TNFeInfNFeDetProdDITpIntermedio GetTipoIntermedio(TipoDeIntermedioEnum tipoDeIntermedioEnum)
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
    /// Maps each local transport value to one of Item1 through Item13; any unlisted value falls
    /// back to Item4, the same result as Aerea.
    /// </summary>
    private TNFeInfNFeDetProdDITpViaTransp GetViaTransp(ViaDeTransporteEnum viaDeTransporteEnum)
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
