/*
 * Turns each line of the source document into a NotaFiscalLinha and appends it to
 * _notaFiscal.Linhas. PreencheLinhas loads the lines, preloads NCM codes and the usages that skip
 * traceability, and takes totals before any line is changed. For each line it then applies
 * discounts, units, lookups, barcodes, quantities, values, taxes, CEST, batches and fuel data. The
 * helper methods query the company database or adjust freight, batches and benefit codes. State is
 * shared through instance fields such as _notaFiscal, _doc, _settingCompany, _ehItemGratuito and
 * _utilizacoesSemRastro, so CarregarUtilizacoesSemRastro must run before any line is checked
 * against that set.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.Usages;
using Nampula.DI.SqlDialects;
using TaxOne.Comum;
using Ninject;
using TaxOne.Nfe.Sefaz;
using TaxOne.Nfe.Sefaz.Servicos;
using TaxOne.Tipos;
using System.Web.UI;
using Document = Nampula.DI.B1.Documents.Document;
using System.Web.Services.Protocols;
using TaxOne.DI.Cest;
using RestSharp;
using TaxOne.DI.Entidades;
using TaxOne.Dominio;
using TaxOne.Sefaz;

#endregion

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        private void PreencheLinhas()
        {
            // One-based LineId for the models. It only advances after a line has been fully built
            // and added, so the IDs stay consecutive.
            var line = 1;

            LOG.Debug("Inicio da geração das linhas.");

            // CarregarUtilizacoesSemRastro fills the set that
            // VerificarUtilizacaoParaRastreabilidade reads inside the loop, so it has to run
            // first.
            var linhas = GetLines();
            SetNcmCodeIfExists(linhas);
            CarregarUtilizacoesSemRastro(linhas);
            // The three column checks run once per note and are then passed to GetCodigoCest for
            // every line. The third one checks OITM for the SAP-named CEST field.
            var _existeFieldCestInOitm = ExistColumnInSboTable("OITM",
                CodigoCestService.CodigoCestFieldName);
            var _existeFieldCestInOncm = ExistColumnInSboTable("ONCM", CodigoCestService.CodigoCestFieldName);
            var _existeFieldCestinOync = ExistColumnInSboTable("OITM",
                CodigoCestService.CodigoCestSapFieldName);

            // Summed from the untouched line totals, before the loop zeroes or recalculates
            // LineTotal.
            _notaFiscal.TotalSoImposto = linhas
                .Where(c => c.TaxOnly == eYesNo.ynYes)
                .Sum(d => d.LineTotal);

            // Taken once before the loop, so every line shares the footer discount against the
            // same original document total, even though LineTotal is rewritten line by line.
            var headerTotal = linhas.Sum(c => c.LineTotal);

            foreach (var linha in linhas)
            {
                LOG.DebugFormat("Preenchendo a linha [{0}] do item [{1}:{2}].", linha.LineNum, linha.ItemCode,
                    linha.Dscription);


                // Bracket- and quote-free table name, later passed to the user-field lookups for
                // xPed and nItemPed.
                linha.TableName = DocumentObjectType.GetTableNameLines(linha.ObjType)
                    .RemoveCharacter("[]")
                    .RemoveCharacter("\"");

                // Shared field overwritten on each iteration and copied to ItemGratuito at the end
                // of the loop. When the company ignores the order discount on free items, it also
                // switches off that line's footer discount share.
                _ehItemGratuito = GetGratuidade(linha);
                var isIgnorarDescontoPedidoSobreLinhaComBonificacao =
                    _ehItemGratuito && _settingCompany.NaoConsiderarDescontoItemGratuito;

                // Every configured pattern except ItemCode overwrites its column with rendered
                // text. Leaving ItemCode out keeps the _items lookup below keyed on the document's
                // own code.
                foreach (var pattern in
                    _pattern.Where(c => c.FieldName != Nampula.DI.B1.Documents.Line.FieldsName.ItemCode))
                    linha.Collumns[pattern.FieldName].Value =
                        _settService.GetPatternText(pattern.TextPattern,
                            linha.DBName,
                            DocumentObjectType.GetTableNameLines(linha.ObjType)
                                .RemoveCharacter("[]"),
                            linha.DocEntry,
                            linha.LineNum);

                // For tax complements or transfers the total is zeroed before Discount reads the
                // line, so the later values are built on zero.
                if (_notaFiscal.Opcoes.IsTaxComplOrTransf)
                    linha.LineTotal = 0;

                var desconto = new Discount(linha, _doc.DiscPrcnt, _settingCompany,
                    _notaFiscal.Opcoes.decimalForPrice, _notaFiscal.Opcoes.decimalForTotal,
                    _notaFiscal.Opcoes.decimalForQuantity);

                // Price, footer share and new line total all come from the same Discount instance.
                // LineTotal is replaced only after both discount parts have been taken from the
                // original line.
                linha.Price = desconto.GetNewUnitPrice();
                var descontoLinha = desconto.GetDiscountFromLine();
                var linhaTotal = headerTotal;
                var descontoRateadoSobreRodape = desconto.GetDiscountFromLineFooter(_doc.DiscSum, linhaTotal,
                    _notaFiscal.NaoDestacarDescontoDeRodape, isIgnorarDescontoPedidoSobreLinhaComBonificacao);
                // Running total of the footer discount spread over all lines. DiscSumTemp keeps
                // this line's own discount plus its footer share, and it later becomes
                // ValorDesconto.
                _notaFiscal.ValorDescontoRodape += descontoRateadoSobreRodape;
                linha.DiscSumTemp = descontoLinha + descontoRateadoSobreRodape;
                
                linha.LineTotal = desconto.GetNewLineTotal();

                // The document's UoM code replaces unitMsr only on SAP 9 PL4 or later, when the
                // entity does not force the SAP 8 default and the line has a UoM entry (not -1).
                if (!_entidade.UsarUnidadeMedidaPadraoSap8 && _equalOrMoreThenSap9Pl4 && linha.UomEntry != -1)
                    linha.unitMsr = linha.UomCode;

                // An empty unit falls back to "UN".
                if (string.IsNullOrEmpty(linha.unitMsr))
                    linha.unitMsr = "UN";

                // CFOP, usage and item come from preloaded lists by FirstOrDefault. A missing
                // match leaves null, and the checks further down throw on it.
                var linhaModelo = new NotaFiscalLinha
                {
                    TableName = linha.TableName,
                    LineId = line,
                    Cfop = _cfops.FirstOrDefault(c => c.Code == linha.CFOPCode),
                    Utilizacao = _usages.FirstOrDefault(c => c.ID == linha.Usage),
                    Item = _items.FirstOrDefault(c => c.ItemCode == linha.ItemCode),
                    LineNum = linha.LineNum,
                    
                    BaseType = linha.BaseType,
                    BaseEntry = linha.BaseEntry,
                    BaseLine = linha.BaseLine
                    
                };
                
                
                linhaModelo.CodigoAnvisa = linhaModelo.Item.Collumns[_fieldCodAnvi.Name]
                                       .GetString().NoSpaces();
                
                // Barcode and taxable barcode user fields are read only when the barcode
                // configuration exists. Spaces are removed from both.
                if (_existeConfiguracaoCdBarras)
                {
                    linhaModelo.CodigoDeBarras =
                        linhaModelo.Item.Collumns[_fieldCodBarra.Name].GetString().NoSpaces();
                    linhaModelo.CodigoDeBarrasTrib =
                        linhaModelo.Item.Collumns[_fieldCodBarraTrib.Name].GetString().NoSpaces();
                }
                
                if (_existeCampoUsuarioItemCstCbsIbsIs)
                { 
                    linhaModelo.CampoUsuarioItemCstCbsIbsIs =
                        linhaModelo.Item.Collumns[_campoUsuarioItemCstCbsIbsIs.Name].GetString().NoSpaces();
                    
                    linhaModelo.CampoUsuarioItemCstCbsIbsIsRegular =
                        linhaModelo.Item.Collumns[_campoUsuarioItemCstCbsIbsIsRegular.Name].GetString().NoSpaces();
                }



                // The ANVISA exemption reason keeps its spaces, unlike the other item user fields.
                if (_considerarConfiguracaoIsencaoAnvisa)
                {
                    linhaModelo.MotivoIsencaoAnvisa =
                        linhaModelo.Item.Collumns[_fieldMotIsencaoAnvisa.Name].GetString();
                }

                linhaModelo.CodigoItem = GetItemCode(linha, linhaModelo.Item);

                // Any failed lookup throws and aborts the whole note. Nothing is added for this
                // line or for later lines.
                if (linhaModelo.Item == null)
                    throw new Exception("Algo de errado aconteceu com o carregamento dos itens !! Código [" +
                                        linha.ItemCode + "]");

                if (linhaModelo.Utilizacao == null)
                    throw new Exception(string.Format("Algo de errado aconteceu com o carregamento das utilizações !! Código [{0}]", linha.Usage));

                if (linhaModelo.Cfop == null)
                    throw new Exception("Algo de errado aconteceu com o carregamento dos CFOP's !! Código [" +
                                        linha.CFOPCode + "]");

                // Takes the first entry with this LineNum, or an empty object when none matches.
                // If the list is empty, Observacoes keeps its default.
                if (_notaFiscalCamposLinha.Any())
                    linhaModelo.Observacoes = _notaFiscalCamposLinha.Where(c => c.LineNum == linha.LineNum)?.FirstOrDefault() ?? new NotaFiscalCamposLinha();

                // The GTIN data supplies the taxable EAN, unit, quantity and unit value used
                // below.
                var tribGtin = GetTributacaoGtin(linhaModelo, linha);

                // On the NFe 4.00 path, the EAN from GetCodigoEan is tried only when barcodes come
                // neither from the line nor from a changed source. Otherwise GetCodeBars is used,
                // and the result is also written back to Item.CodeBars. If both the EAN and the
                // taxable EAN end up empty, each becomes "SEM GTIN".
                if (_deveGerarParametrosNfe400)
                {
                    var ean = string.Empty;
                    if (!_settingCompany.CodeBarFromLine && !_settingCompany.CodeBarSourceChanged)
                    {
                        ean = GetCodigoEan(linha);
                    }

                    linhaModelo.Ean = linhaModelo.Item.CodeBars = !string.IsNullOrEmpty(ean)
                        ? ean
                        : GetCodeBars(linhaModelo.Item, linha);
                    // The taxable EAN is filled from the GTIN data only when the taxable unit is
                    // allowed and a GTIN exists. When GTIN is not considered, an empty taxable EAN
                    // copies the commercial EAN.
                    if (tribGtin.PermitirUnidadeTributavel && tribGtin.TemGtin)
                        linhaModelo.EanTrib = tribGtin.CodigoEanTributavel;

                    if (!_deveConsiderarGtin && string.IsNullOrEmpty(linhaModelo.EanTrib))
                        linhaModelo.EanTrib = linhaModelo.Ean;

                    if (string.IsNullOrEmpty(linhaModelo.Ean))
                        linhaModelo.Ean = "SEM GTIN";

                    if (string.IsNullOrEmpty(linhaModelo.EanTrib))
                        linhaModelo.EanTrib = "SEM GTIN";
                }
                else
                {
                    // Before 4.00, one barcode value fills Ean, EanTrib and Item.CodeBars, with no
                    // placeholder when it is empty.
                    linhaModelo.EanTrib = linhaModelo.Ean =
                        linhaModelo.Item.CodeBars = GetCodeBars(linhaModelo.Item, linha);
                }

                // The description comes from item master data or from the line text, with symbols
                // stripped when configured.
                if (_settingCompany.RemoveCaractEspItem)
                    linhaModelo.Descricao = _settingCompany.GetItemFromMasterData
                        ? linhaModelo.Item.ItemName.NoSimbols()
                        : linha.Dscription.NoSimbols();
                else
                    linhaModelo.Descricao = _settingCompany.GetItemFromMasterData
                        ? linhaModelo.Item.ItemName
                        : linha.Dscription;

                // The foreign name overrides the description above, and symbol removal is not
                // applied to it.
                if (_entidade.ConsiderarNomeEstrangeiroParaDescricaoDoItem)
                {
                    linhaModelo.Descricao = linhaModelo.Item.FrgnName;
                }


                // The cleaned NCM feeds the relevance indicator and the CEST lookup.
                linhaModelo.Ncm = GetNcm(linhaModelo).NoSimbols();

                linhaModelo.IndicadorDeRelevanciaItem = GetIndRelevancia(linha, linhaModelo.Ncm);
                linhaModelo.CodigoDoBeneficioFiscal = ObterCodigoDoBeneficioFiscal(linha, linhaModelo.Item.ItmsGrpCod);

                if (!_settingCompany.NotGenerateTagExTipi)
                    linhaModelo.ExIpi = linhaModelo.Item.Collumns[_fieldExpIpi.Name].GetString().NoSpaces();

                linhaModelo.UnidadeCom = linha.unitMsr;
                linhaModelo.UnidadeTrib = tribGtin.UnidadeTributacao;


                // For complements with InfTagsNfeComplementoValor, quantity or value complements
                // carry full quantities, and other complements leave them untouched. Without that
                // setting, a quantity complement keeps only the commercial quantity and every
                // other complement gets zeros. Outside complements, tax complements and transfers
                // get zeros and normal notes get both quantities.
                if (_notaFiscal.Opcoes.IsNfeComplemento)
                {
                    if (_settingCompany.InfTagsNfeComplementoValor)
                    {
                        if (_notaFiscal.Opcoes.IsNfeComplementoDeQuantidade ||
                            _notaFiscal.Opcoes.IsNfeComplementoDeValor)
                        {
                            linhaModelo.QuantidadeCom = linha.Quantity;
                            linhaModelo.QuantidadeTrib = tribGtin.QuantidadeTributada;
                        }
                    }
                    else if (_notaFiscal.Opcoes.IsNfeComplementoDeQuantidade)
                    {
                        linhaModelo.QuantidadeCom = linha.Quantity;
                        linhaModelo.QuantidadeTrib = 0;
                    }
                    else
                    {
                        linhaModelo.QuantidadeCom = 0;
                        linhaModelo.QuantidadeTrib = 0;
                    }
                }
                else
                {
                    if (_notaFiscal.Opcoes.IsTaxComplOrTransf)
                    {
                        linhaModelo.QuantidadeCom = 0;
                        linhaModelo.QuantidadeTrib = 0;
                    }

                    else
                    {
                        linhaModelo.QuantidadeCom = linha.Quantity;
                        linhaModelo.QuantidadeTrib = tribGtin.QuantidadeTributada;
                    } 
                }

                linhaModelo.ValorUnitarioCom = linha.Price;
                linhaModelo.ValorUnitarioTrib = tribGtin.ValorUnidadeTributada;

                // When quantity and unit match on both sides, the taxable unit value is forced to
                // the commercial price. For example, 10 UN commercial and 10 UN taxable means
                // ValorUnitarioTrib equals Price.
                if (linhaModelo.QuantidadeCom == linhaModelo.QuantidadeTrib &&
                    linhaModelo.UnidadeCom == linhaModelo.UnidadeTrib)
                {
                    linhaModelo.ValorUnitarioTrib = linha.Price;
                }

                // The product value is the total after Discount recalculated it, and the discount
                // is the line part plus the footer part.
                linhaModelo.ValorProduto = linha.LineTotal;
                linhaModelo.ValorFrete = GetAdditionalFreight(linha, ExpensesFreightTypeEnum.expFreight);
                linhaModelo.ValorSeguro = GetAdditionalFreight(linha, ExpensesFreightTypeEnum.expInsurance);
                linhaModelo.ValorDesconto = linha.DiscSumTemp;
                linhaModelo.ValorOutros = GetAdditionalFreight(linha, ExpensesFreightTypeEnum.expTotalExpns);

                if (_settingCompany.GenerateTagXPedAndNItemPed)
                {
                    linhaModelo.xPed = _settService.GetUserFieldValue(_settingCompany.TagXPedFieldName,
                        _settingCompany.CompanyDb, linha.TableName, linha.DocEntry, linha.LineNum);
                    linhaModelo.nItemPed = _settService.GetUserFieldValue(_settingCompany.TagNItemPedFieldName,
                        _settingCompany.CompanyDb, linha.TableName, linha.DocEntry, linha.LineNum);
                }

                if (linhaModelo.IsServiceItem())
                    linhaModelo.ServicoPrestado = GetServicoPrestado(linha);

                // Fills the line's taxes. This must run before the ICMS relief check near the end
                // of the loop reads linhaModelo.Icms.
                GetlImpostosByLine(linhaModelo, linha);

                if (DeveConsiderarFci(linhaModelo))
                {
                    linhaModelo.NumeroFci = ObterFci(linha);
                }

                if (DeveInormarCodigoCestParaLinha(linhaModelo))
                {
                    linhaModelo.Cest = _codigoCestService.GetCodigoCest(_doc.DBName, linhaModelo.Item.NCMCode, linhaModelo.Ncm,
                        linhaModelo.Item.ItemCode,
                        _existeFieldCestInOncm,
                        _existeFieldCestInOitm,
                        _existeFieldCestinOync)
                        .NoSpaces().NoSimbols();
                }

                // The CEST is validated only when a relevance indicator was found.
                if (linhaModelo.IndicadorDeRelevanciaItem != null)
                {
                    ValidarCodigoCest(linhaModelo, linha);
                }

                linhaModelo.DeclaracoesImportacao = GetDi(linha);
                linhaModelo.DevePreencherTagMed = DevePreencherTagMed(linhaModelo);

                // Serial-based and regular batch fills run in this order, and both may add to
                // Lotes.
                if (DeveriaPreencherLotePorSerie(linhaModelo))
                {
                    FillLotesPorSerie(linhaModelo, linha);
                }

                if (DeveriaPreencherLote(linhaModelo))
                {
                    FillLotes(linhaModelo, linha);
                }

                if (DeveriaPreencherTipoArma(linhaModelo))
                {
                    FillTpArma(linhaModelo, linha);
                }

                linhaModelo.InformacoesAdicionaisProduto =
                    ObterInformacoesAdicionaisDaLinha(linhaModelo, linha).SemQuebraDeLinhaNoInicio();

                // The usage check only flags the line. The NCM check can then clear Lotes, and
                // because CheckDateLote re-tests Lotes afterwards, cleared batches skip the date
                // validation.
                if (_existeCampoGerarRastroUtilizacao && !linhaModelo.Lotes.IsEmpty())
                {
                    VerificarUtilizacaoParaRastreabilidade(linhaModelo, linha);
                }
                
                if (_settingCompany.ConsiderarNcmRastro && !linhaModelo.Lotes.IsEmpty())
                {
                    VerificarNcmParaPreenchimentoLote(linhaModelo, linha);
                }
                
                if (_settingCompany.CreateBatchTagProd && !linhaModelo.Lotes.IsEmpty())
                {
                    CheckDateLote(linhaModelo);
                }

                // New-vehicle data applies only to serial-managed items, with the setting on and a
                // warehouse that is not direct shipment.
                if (linhaModelo.Item.ManSerNum == eYesNo.ynYes && _settingCompany.InformarVendasVeiculosNovos && !DepositoDefinicaoMapper.EhExpedicaoDireta(_doc.DBName, linha.WhsCode))
                    FillDadosVeiculosNovos(linhaModelo, linha);

                linhaModelo.ExportacaoItem = GetDetExportItem(linha);
                linhaModelo.IndTot = ObterIndTot(linha);
                linhaModelo.ValorDespAduaneira = ObterDespAduaneira(linha);
                linhaModelo.TemCombustivel = linhaModelo.Item.FuelCode > 0;

                // Fuel data applies only to items with a FuelCode above zero. The ANP code gets an
                // "Item" prefix outside the NFe 4.00 path.
                if (linhaModelo.TemCombustivel)
                {
                    var brazilFuelIndexer =
                        B1Helper.GetByKey<BrazilFuelIndexer>(_notaFiscal.CompanyDb, linhaModelo.Item.FuelCode,
                            "Configuração de Combustível");

                    string ufCons = string.Empty;
                    
                    if (_considerarUfConsumidoraLinha)
                    {
                        ufCons = _settService.GetUserFieldValueUfCons(_entidade, linha);
                    }

                    linhaModelo.CodigoProdANP = _deveGerarParametrosNfe400 ? brazilFuelIndexer.Code : "Item" + brazilFuelIndexer.Code;
                    linhaModelo.DescProdANP = brazilFuelIndexer.Descr;

                    // The formatted fuel quantity is set only for a positive commercial quantity,
                    // and stays null otherwise.
                    linhaModelo.QuantidadeTemp = linhaModelo.QuantidadeCom > 0
                        ? linhaModelo.QuantidadeCom.ParseToString(Consts.DecimalForQuantityCombustivel)
                        : null;

                    // The consumer UF from the line's user field wins. If it is empty, the
                    // recipient's address state is used.
                    linhaModelo.UFCons = !string.IsNullOrEmpty(ufCons)
                        ? ufCons
                        : _notaFiscal.Destinatario.Endereco.State;

                    if (_considerarTagsDeCombustivel)
                    {
                        _settService.SetUserFieldValueComb(linhaModelo, _entidade, linha);
                    }

                   linhaModelo.IcmsStComb = ConsideraIcmsStComb(linhaModelo);

                   linhaModelo.OregemCombustivel = ObterOrigemComb(linha);
                   
                }

                // A null list of special-regime usages counts as not special.
                linhaModelo.IsNFeRegimeEspecialTributacao = _UtilizacoesRegimeEspecial?.Exists(x => x.UsageId == linha.Usage) ?? false;
                linhaModelo.DefinicaoModBCSTAutomatico = _settingCompany.DefinicaoModBCSTAutomatico;
                
                linhaModelo.DeveInformaGrupoIcmsPart = DeveInformaGrupoIcmsPart(linhaModelo);

                // When configured, the discount is dropped for lines with ICMS relief, but only if
                // the document has a footer discount and the relief value is positive.
                if (_settingCompany.NaoIncluirDesonDescontoNoXml)
                {
                    if (linhaModelo.Icms.TemDesoneracaoCodigoDeImposto && _doc.DiscSum > 0 && linhaModelo.Icms.ValorDesoneracao > 0)
                    {
                        linhaModelo.ValorDesconto = 0;
                    }
                }

                linhaModelo.ItemGratuito = _ehItemGratuito;

                AtualizarFreteSemDistrb(linhaModelo);

                line++;
                _notaFiscal.Linhas.Add(linhaModelo);
            }

            LOG.Debug("Fim da geração das linhas.");
        }

        private void AtualizarFreteSemDistrb(NotaFiscalLinha linha)
        {
            if (linha.LineNum == 0)
            {
                if (_docAdditionalExpensesesAux.IsEmpty())
                    return;

                decimal totalFreteSemDistrb = _docAdditionalExpensesesAux
                    .Where(c => c.Collumns[AdditionalExpense.FieldsName.ExpnsType].Value.To<int>() == ExpensesFreightTypeEnum.expFreight.To<int>())
                    .Sum(c => c.LineTotal);

                if (!totalFreteSemDistrb.IsZeroOrNull())
                {
                    linha.ValorFrete = totalFreteSemDistrb;
                }
            }
        }
        
        /// <summary>
        /// Validates the manufacturing and expiry dates of each batch, naming the item code in the
        /// message. A null Lotes list does nothing.
        /// </summary>
        private void CheckDateLote(NotaFiscalLinha linha)
        {
                linha.Lotes?.ForEach(lote =>
                {
                    CheckDateValid(lote.DataFabricacao, "Data de Fabricação do Lote inválida para o produto " + linha.CodigoItem);
                    CheckDateValid(lote.DataValidade, "Data de Vencimento do Lote inválida para o produto " + linha.CodigoItem);
                });

        }

        /// <summary>
        /// Clears the line's batches when the item's NCM record is marked with "2". If the entity
        /// fields are missing, it only logs and the batches stay.
        /// </summary>
        private void VerificarNcmParaPreenchimentoLote(NotaFiscalLinha linha, Nampula.DI.B1.Documents.Line line)
        {
            if (!_existeCampoConsiderarNcmRastro)
            {
                LOG.Debug("O Parâmetro 'Considerar os NCMs selecionados no cadastro de NCM' se encontra ativo porém não foi criado os campos no cadastro de Entidade.");
                return;
            }

            var generator = SqlDialectFactory.Generator;

            var tableNcm = generator.MakeFullTableName(_companySource.CompanyDb, "ONCM");

            // Looks up the NCM by AbsEntry using the item's NCMCode as a string literal. When no
            // row is found, the result is not "2", so the batches are kept.
            var query = $@"Select {generator.SetQuote("U_TX_GerarRastreabilidade")}
                                 From {tableNcm}
                                 Where {generator.SetQuote("AbsEntry")} = '{linha.Item.NCMCode}'";

            var nFCamposLinha = Connection.Instance.SqlExecuteScalar<string>(query);

            if("2".Equals(nFCamposLinha))//foi selecionado no cadastro de NCM para não gerar o rastro
            {
                linha.Lotes = Enumerable.Empty<NotaFiscalLinhaLote>().ToList();
            }
        }
        
        


        /// <summary>
        /// Rebuilds the set of usage IDs whose traceability field is "2". It is reset first so it
        /// is never null and holds nothing from an earlier call.
        /// </summary>
        private void CarregarUtilizacoesSemRastro(List<Nampula.DI.B1.Documents.Line> linhas)
        {
            _utilizacoesSemRastro = new HashSet<string>();

            if (!_existeCampoGerarRastroUtilizacao)
                return;

            // The distinct usages of all lines go into one IN query. For example, usages 9 and 12
            // with only 12 marked "2" give the set {"12"}.
            var utilizacoesDasLinhas = linhas.Select(l => l.Usage.To<string>()).Distinct().ToList();
            if (utilizacoesDasLinhas.IsEmpty())
                return;

            var generator = SqlDialectFactory.Generator;
            var tabelaOusg = generator.MakeFullTableName(_companySource.CompanyDb, "OUSG");
            var campoRastro = "U_TX_GerarRastroUtil";
            var valores = string.Join(", ", utilizacoesDasLinhas.Select(u => "'" + u + "'"));

            var query = $@"Select {generator.SetQuote("ID")}, {generator.SetQuote(campoRastro)}
                                 From {tabelaOusg}
                                 Where {generator.SetQuote("ID")} In ({valores})";

            var dt = Connection.Instance.SqlServerQuery(query);

            foreach (DataRow row in dt.AsEnumerable())
            {
                var codigoUtilizacao = row["ID"].To<string>();
                // A null field reads as empty, so that usage stays out of the set.
                var valorRastro = row.IsNull(campoRastro) ? string.Empty : row[campoRastro].To<string>();

                if ("2".Equals(valorRastro))
                {
                    _utilizacoesSemRastro.Add(codigoUtilizacao);
                }
            }
        }

        /// <summary>
        /// Only marks the line as having no traceability by usage. Its batches are left as they
        /// are.
        /// </summary>
        private void VerificarUtilizacaoParaRastreabilidade(NotaFiscalLinha linha, Nampula.DI.B1.Documents.Line line)
        {
            var codigoUtilizacao = line.Usage.To<string>();

            if (_utilizacoesSemRastro.Contains(codigoUtilizacao))
            {
                linha.NaoGerarRastroPorUtilizacao = true;
            }
        }

        /// <summary>
        /// Returns the fuel origin rows linked to this document line, or an empty list when
        /// monophasic ICMS is off, the query fails or no rows match.
        /// </summary>
        private List<NotaFiscalOrigemCombustivel> ObterOrigemComb(Nampula.DI.B1.Documents.Line line)
        {
            List<NotaFiscalOrigemCombustivel> itensOrigemCombustivel = new List<NotaFiscalOrigemCombustivel>();

            if (!_entidade.ConsiderarIcmsMonofasico)
                return itensOrigemCombustivel;

            var tableNameSufix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            var generator = SqlDialectFactory.Generator;

            // The lines table name is the document's table suffix followed by '1'. It is joined
            // through U_TX_OrComb to the origin header, then to the origin lines.
            var tableDocs = generator.MakeFullTableName(_doc.DBName, tableNameSufix + '1');
            var tableOigemCombCab = generator.MakeFullTableName(_doc.DBName, "@TX_ORGCOMB");
            var tableOrigemCombLinha = generator.MakeFullTableName(_doc.DBName, "@TX_ORGCOMBLINHA");

            // HANA uses IfNull and other dialects use IsNull, so empty UF or import flags come
            // back as '' and a missing percentage as 0.
            var funcIsNull = Connection.Instance.IsHana ? "IfNull" : "IsNull";

            var query = $@"Select {funcIsNull}(T2.{generator.SetQuote("U_TX_Uf")}, '') AS {generator.SetQuote("Uf")}, " +
                        $@"{funcIsNull}(T2.{generator.SetQuote("U_TX_IndImp")}, '') AS {generator.SetQuote("IndImp")}, " +
                        $@"{funcIsNull}(T2.{generator.SetQuote("U_TX_PercUf")}, 0) AS {generator.SetQuote("PercUf")} " +
                        $@"From {tableDocs} T0 " +
                        $@"Inner Join {tableOigemCombCab} T1 On T0.{generator.SetQuote("U_TX_OrComb")} = T1.{generator.SetQuote("DocEntry")} " +
                        $@"Inner Join {tableOrigemCombLinha} T2 On T1.{generator.SetQuote("DocEntry")} = T2.{generator.SetQuote("DocEntry")} " +
                        $@"Where T0.{generator.SetQuote("DocEntry")} = {line.DocEntry} " +
                        $@"and T0.{generator.SetQuote("LineNum")} = {line.LineNum} ";

            DataTable dt = new DataTable();

            try
            {
                dt = Connection.Instance.SqlServerQuery(query);
            }

            catch (Exception ex)
            {
                // A failed query is only logged, and the empty DataTable then leads to an empty
                // list.
                LOG.InfoFormat("Erro: " + ex.Message + " :: Query: " + query);
            }

            if (dt.Rows.Count <= 0)
                return itensOrigemCombustivel;

            itensOrigemCombustivel = (from item in dt.AsEnumerable()
                select new NotaFiscalOrigemCombustivel()
                {
                    UfOrig = item.IsNull("Uf") ? string.Empty : item.Field<string>("Uf"),
                    IndImport = item.IsNull("IndImp") ? string.Empty : item.Field<string>("IndImp"),
                    PercOrig = item.IsNull("PercUf") ? 0.ToDecimal() : item.Field<decimal>("PercUf")
                }).ToList();

            return itensOrigemCombustivel;
        }

        /// <summary>
        /// Returns the benefit code of the first group rule matching the item group, the CST part
        /// after ".", the entity's UF and an effective date on or before the document date. It
        /// returns an empty string when the setting is off or nothing matches. With several valid
        /// dates, list order decides the match.
        /// </summary>
        private string ObterCodigoDoBeneficioFiscal(Nampula.DI.B1.Documents.Line line, int grupoItem)
        {
            if (!_settingCompany.ConsiderarBeneficioPorGrupo)
                return string.Empty;

            var beneficio = _beneficioFiscalGrup.Where(c => (c.GrupoItem == grupoItem) &&
                                                            (c.Cst == line.CSTCode.AfterOrEmpty(".")) &&
                                                            (c.Uf == _entidade.UF)  &&
                                                            _doc.DocDate >= c.Vigencia).FirstOrDefault();
            if(beneficio == null)
            {
                beneficio = new BeneficioFiscalGrupo();
                beneficio.CodBeneficio = string.Empty;
            }

           return beneficio.CodBeneficio;
        }
    }
}
