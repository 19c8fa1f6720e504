/*
 * Turns a received fiscal document, stored as compressed XML, into the list of import lines used
 * to build the entry document, and supplies helpers that decompress that XML and name temporary
 * XML files. GetLinesBy has two paths. For a CTe it emits one line per resolved item, valued from
 * the XML's vComp entries or from the document total, plus an optional toll line. For every other
 * model it emits one line per det product, resolving the item, batches, usage and taxes, then
 * filters, remaps and groups the lines. The field _contItensCte is advanced by
 * ObterValorItensPorVComp and reset at the end of the CTe path.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Settings;
using System.Globalization;
using TaxOne.Comum;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Importers.Infra;
using Newtonsoft.Json;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Decompresses the XmlFileRet of the event history returned for the document. Returns an
        /// empty string, not null, when there is no history. Model "99" content is also passed
        /// through ConvertNullCharacterToEmpty.
        /// </summary>
        private string ObterXmlXCancelado(DocReceived docReceived)
        {
            var docReceivedEventHist = _queryService.GetDocEventHistXmlRet(docReceived.Id);

            if (docReceivedEventHist is null)
                return string.Empty;

            string xmlRetCompleto = docReceivedEventHist.XmlFileRet.UnZipStr();

            if (docReceived.Modelo != "99")
                return xmlRetCompleto;
            else
                return xmlRetCompleto.ConvertNullCharacterToEmpty();
        }

        /// <summary>
        /// Builds a path in the user temp folder from the model and the access key. Models "67" and
        /// "57" get the CTe prefix, "99" gets NFSe, and any other model gets NFe. ehCancelado
        /// inserts "Cancel" after the prefix, so model 57 with key K and ehCancelado true gives
        /// &lt;temp&gt;/CTeCancelK.xml.
        /// </summary>
        private string NomeDoArquivo(DocReceived docReceive, bool ehCancelado)
        {
            switch (docReceive.Modelo)
            {
                case "67":
                case "57":
                    return Path.Combine(Path.GetTempPath(), ehCancelado ? "CTeCancel" + docReceive.KeyNfe + ".xml" : "CTe" + docReceive.KeyNfe + ".xml");
                case "99":
                    return Path.Combine(Path.GetTempPath(), ehCancelado ? "NFSeCancel" + docReceive.KeyNfe + ".xml" : "NFSe" + docReceive.KeyNfe + ".xml");
                default:
                    return Path.Combine(Path.GetTempPath(), ehCancelado ? "NFeCancel" + docReceive.KeyNfe + ".xml" : "NFe" + docReceive.KeyNfe + ".xml");
            }
        }

        /// <summary>
        /// For documents imported from ApiNfse, XmlFileNfse is preferred and XmlFile is the
        /// fallback when that decompresses to null or empty. Every other source reads XmlFile
        /// directly.
        /// </summary>
        private string ObterArquivoXml(DocReceived docReceive)
        {
            if (docReceive.ImportSource == ImportSourceEnum.ApiNfse)
            {

                string xmlNfse = ObterXmlDoDocumento(docReceive, docReceive.XmlFileNfse);

                if (string.IsNullOrEmpty(xmlNfse))
                    return ObterXmlDoDocumento(docReceive, docReceive.XmlFile);

                return xmlNfse;
            }

            return ObterXmlDoDocumento(docReceive, docReceive.XmlFile);
        }

        /// <summary>
        /// Shared by ObterArquivoXml for both stored XML fields. Only model "99" gets the extra
        /// ConvertNullCharacterToEmpty pass, as in ObterXmlXCancelado.
        /// </summary>
        private string ObterXmlDoDocumento(DocReceived docReceive, byte[] xmlCompactado)
        {

            string xml = xmlCompactado.UnZipStr();

            if (docReceive.Modelo != "99")
                return xml;
            else
                return xml.ConvertNullCharacterToEmpty();
        }

        /// <summary>
        /// Unlike NomeDoArquivo, this uses the caller's folder and has no cancelled variant. Model
        /// "99" falls through to the NFe prefix here.
        /// </summary>
        private string ObterNomeDoArquivo(DocReceived docReceive, string path)
        {
            if (docReceive.Modelo.Equals("57") || docReceive.Modelo.Equals("67"))
                return Path.Combine(path, "CTe" + docReceive.KeyNfe + ".xml");

            return Path.Combine(path, "NFe" + docReceive.KeyNfe + ".xml");
        }

        /// <summary>
        /// Entry point returning the lines for one document. CTe documents return early from their
        /// own branch. Other models run a per-product loop. NCM validation messages are collected
        /// during the loop and thrown together afterwards, and the post-processing steps run in a
        /// fixed order: model filter, catalog remap, lot-aware grouping, then cost grouping.
        /// </summary>
        public List<ImportLine> GetLinesBy(DocReceived docReceived, bool verificarItensDodPedido = false)
        {
            LOG.DebugFormat("Obtendo Linhas para o documento [{0}]", docReceived.KeyNfe);
            // _Importers is instance state, so it is emptied at the start of every call.
            _Importers.Clear();

            CompanySource company = GetCompanyBy(docReceived.CompanyId);
            IXml xmlProc = GetXmlProc(docReceived);
            ReceiptSetting receiptSetting = GetRecepitSettingOrEmpty(company.Id);
            // The CFOP setting supplies the default CFOP, usage and warehouse that every line
            // starts with. Later mappings may override the usage.
            ReceiptSettingCfop operacao = GetDocObjTo(company, xmlProc, docReceived.InOrOut, true);

            // Rows stored for this access key. They drive each line's AgruparCusto flag and the
            // final decision to group by cost.
            List<ItemByChaveAcesso> todosItensPorChaveAcesso = AllItemsByChaveAcessos(company.Id, docReceived.KeyNfe);
            // True when the connection user name starts with "Serviço". In that case the catalog
            // remap step near the end is skipped.
            var hasServiceLayer = Nampula.DI.Connection.Instance.ConnectionParameter.UserName.StartsWith("Serviço");
            var newLines = new List<ImportLine>();

            //Calcular as linhas do CTe
            if (docReceived.XmlTypeEnum.IsCte())
            {
                List<string> codigosProsObs = ObterCodigoProdObs(xmlProc);
                // Each tuple pairs the product code read from the XML with the resolved item and
                // the method that found it.
                List<(string CodigoProdXml, Item ItemEncontrado, FoundByEnum MetodoDeProcura)> itensCte = ObterItensResolvidosCte(codigosProsObs, company, docReceived, receiptSetting);

                foreach ((string CodigoProdXml, Item ItemEncontrado, FoundByEnum MetodoDeProcura) in itensCte)
                {
                    Item item = ItemEncontrado;
                    NCMCode ncmCode = new NCMCode();
                    // -1 means the item has no NCM, so the lookup is skipped and an empty NCMCode
                    // is used.
                    if (item.NCMCode != -1)
                        ncmCode = B1Helper.GetNCMCode(item.NCMCode, company.CompanyDb);

                    // With no cProd codes in the observations, each line takes the whole DocTotal.
                    // Otherwise each call to ObterValorItensPorVComp may advance _contItensCte, so
                    // the nth item in itensCte pairs with the nth Comp entry.
                    decimal valorItemCte = codigosProsObs.IsEmpty() ? docReceived.DocTotal : ObterValorItensPorVComp(xmlProc, itensCte.Count);
                    // Falls back to the resolved item code when the XML gave no product code for
                    // this entry.
                    string cprod = string.IsNullOrWhiteSpace(CodigoProdXml) ? item.ItemCode : CodigoProdXml;

                    var newLine = new ImportLine()
                    {
                        ObjType = (eDocumentObjectType)docReceived.DocTypeId,
                        ItemCode = item.ItemCode,
                        Dscription = item.ItemName,
                        xProd = item.ItemName.MaxLength(100),
                        cProd = cprod,
                        CardCode = docReceived.CardCode,

                        Ean = item.CodeBars,
                        Ncm = ncmCode.NcmCode,
                        unitMsr = item.BuyUnitMsr,

                        Quantity = decimal.One,
                        CFOPCode = operacao.Cfop,
                        PriceBefDi = valorItemCte,
                        Price = valorItemCte,
                        LineTotal = valorItemCte,

                        Usage = operacao.UsageId,
                        WhsCode = operacao.WhsCode,
                        FoundBy = MetodoDeProcura
                    };
                    if (receiptSetting.DeveConsiderarCstIcmsDoXml(docReceived.Modelo))
                    {
                        newLine.CSTCode = xmlProc.CstForIcms;
                    }
                    newLines.Add(newLine);
                }

                CheckfIfItemForPedagioExist(receiptSetting);

                // The toll line is added only when the setting uses a specific toll item, the XML
                // has a toll tag, and TpCTe is not "1".
                if (receiptSetting.ItemEspecificoPedagio && ExisteTagDePedagio(xmlProc) && xmlProc.TpCTe != "1")
                {
                    decimal valorPedagio = PegaValorPedagioDoXML(xmlProc);
                    var itemPedagio = B1Helper.GetItem(receiptSetting.ItemPedagioCode, company.CompanyDb);

                    var newLinePedagio = new ImportLine()
                    {
                        ObjType = (eDocumentObjectType)docReceived.DocTypeId,
                        ItemCode = receiptSetting.ItemPedagioCode,
                        Dscription = receiptSetting.ItemPedagioName,
                        cProd = receiptSetting.ItemPedagioCode,
                        xProd = receiptSetting.ItemName.MaxLength(100),
                        CardCode = docReceived.CardCode,

                        Quantity = decimal.One,
                        PriceBefDi = valorPedagio,
                        Price = valorPedagio,
                        LineTotal = valorPedagio,

                        Usage = newLines.FirstOrDefault()?.Usage ?? operacao.UsageId,
                        WhsCode = operacao.WhsCode
                    };

                    // The toll value is moved out of the first CTe line only, so the sum stays the
                    // same. For example, a first line of 500 with a toll of 80 becomes 420, plus a
                    // toll line of 80.
                    var linhaCte = newLines.FirstOrDefault();
                    if (linhaCte is not null)
                    {
                        linhaCte.PriceBefDi -= valorPedagio;
                        linhaCte.Price -= valorPedagio;
                        linhaCte.LineTotal -= valorPedagio;
                    }

                    // FirstOrDefault on the tuple list yields a default tuple with a null item
                    // when the list is empty, hence the fallback to the toll item. Usages must
                    // match a non-blank CFOP equal to the XML CFOP, the item source and the
                    // company. When nothing matches, the usage set earlier is kept.
                    if (receiptSetting.DocInUsageByItemSourceEnabled)
                    {
                        Item? itemDeFrete = itensCte.FirstOrDefault().ItemEncontrado ?? itemPedagio;
                        var usagemPedagio = receiptSetting.Usages.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.Cfop) && c.ItemSource == itemPedagio.ProductSrc && c.Cfop == xmlProc.Cfop && c.EntityId == docReceived.CompanyId);
                        var usagemFrete = receiptSetting.Usages.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.Cfop) && c.ItemSource == itemDeFrete.ProductSrc && c.Cfop == xmlProc.Cfop && c.EntityId == docReceived.CompanyId);

                        if (usagemPedagio is not null)
                        {
                            newLinePedagio.Usage = usagemPedagio.UsageId;
                        }

                        if (usagemFrete is not null && linhaCte is not null)
                        {
                            linhaCte.Usage = usagemFrete.UsageId;
                        }
                    }

                    newLines.Add(newLinePedagio);
                }

                // Resets the Comp index so the next CTe processed starts again at Comp[0].
                _contItensCte = 0;
                return newLines;
            }

            var prods = xmlProc.Det;
            // Items for all products are loaded once, up front, with the configured search
            // methods. They are then matched per product inside the loop.
            var metodoPesquisarItens = ObterModoDePesquisaDeItensHabilitados(receiptSetting, docReceived.InOrOut).ToList();
            var itensPorTodosOsMetodos = LoadAllItens(company, metodoPesquisarItens, docReceived.CardCode, docReceived.KeyNfe, prods, receiptSetting.NaoProcurarProdutoInativo, docReceived.Id, false);
            var ncmPorCodigo = LoadAllNcmsCodes(company, prods.Select(c => c.NCM).ToArray());
            // Position of the current product in Det, passed to CarregarDi.
            var index = 0;
            // Accumulates NCM validation messages from every product, so all mismatches surface in
            // one exception after the loop.
            var msgResult = string.Empty;

            var itensPorTodosOsMetodosInativos = LoadAllItens(company, SearchItemsAllMethods, docReceived.CardCode, docReceived.KeyNfe, prods, false, docReceived.Id, false);
            var itemAdicionadosNaListDoSAP = new List<string>();

            foreach (var detProd in prods)
            {

                var newLine = new ImportLine
                {
                    ObjType = (eDocumentObjectType)docReceived.DocTypeId
                };

                var prod = detProd;
                // Worked example: qCom 10 and vUnCom 5 give valrProd 50. With vProd 50 and vDesc
                // 5, valorDesc is 50 - 45 = 5, which is a 10% discount. Any gap between
                // qCom*vUnCom and vProd is also counted as discount.
                var valrProd = prod.qCom * prod.vUnCom;
                var valorDesc = valrProd - (prod.vProd - prod.vDesc);
                var percentDesc = PreencherPercentualDeDesconto(valrProd, valorDesc, receiptSetting.DesconsiderarDescontoNaLinhaDoItem);

                newLine.cProd = prod.cProd;
                newLine.xProd = prod.xProd.MaxLength(100);
                newLine.CardCode = docReceived.CardCode;

                newLine.Ean = prod.cEAN;
                newLine.EanTrib = prod.cEANTrib;
                newLine.Ncm = prod.NCM;
                newLine.CFOPCode = prod.CFOP;
                newLine.CdAnvisa = (prod.Med.FirstOrDefault()?.cProdANVISA ?? string.Empty);
                newLine.DiscPrcnt = percentDesc;
                newLine.LineTotal = prod.vProd - prod.vDesc;
                newLine.FreeTxt = detProd.infAdProd ?? string.Empty;

                newLine.PriceBefDi = prod.vUnCom;
                // Continuing the example, Price = (50 - 5) / 10 = 4.5, rounded to 10 decimals.
                // When qCom is zero, Price is left unset.
                if (prod.qCom > 0) // Evita divisão por zero.
                    newLine.Price = Math.Round(((prod.vUnCom * prod.qCom) - prod.vDesc) / prod.qCom, 10);

                newLine.Usage = operacao.UsageId;
                newLine.WhsCode = operacao.WhsCode;

                newLine.ChaveAcesso = docReceived.KeyNfe;
                // Set when any stored row for this key has the same product code and is flagged
                // for cost grouping.
                newLine.AgruparCusto = todosItensPorChaveAcesso.Any(c => c.CodigoDoItem == prod.cProd && c.AgruparCusto);
                newLine.XPed = prod.xPed;
                newLine.NItemPed = prod.nItemPed;
                newLine.cClassTrib = prod.Imposto.cClassTrib;
                newLine.cClassTribReg = prod.Imposto.cClassTribReg;


                PreencherDespesasAdicionais(prod, receiptSetting, newLine);
                TryGetNcm(newLine, ncmPorCodigo);

                var found = false;
                //Verificar através dos metodos de pesquisa configurados
                if (ExistsItem(itensPorTodosOsMetodos, prod, itemAdicionadosNaListDoSAP, newLine, out var currentItem))
                {
                    msgResult += ValidarNcm(receiptSetting, company.CompanyDb, currentItem, newLine);

                    LOG.DebugFormat("Item encontrado [{2}:{3}] : para o produto [{0}:{1}]", newLine.cProd, newLine.xProd, newLine.ItemCode, newLine.Dscription);
                    found = true;
                }




                // When the decision allows, the item is inserted and its code recorded on success.
                // The code list is passed to ExistsItem. The product is then reloaded alone and
                // matched again, because the up-front load was done before the insert. This
                // re-match runs even when InserirItemNoSap returns false.
                if (DeveIncluirOItemNoSap(receiptSetting, found, docReceived, false))
                {
                    if (InserirItemNoSap(prod, company, receiptSetting, docReceived))
                    {
                        itemAdicionadosNaListDoSAP.Add(prod.cProd);
                    }

                    var prods2 = new[] { prod };
                    var itemsSap = LoadAllItens(company, metodoPesquisarItens, docReceived.CardCode, docReceived.KeyNfe, prods2, receiptSetting.NaoProcurarProdutoInativo, docReceived.Id, false);

                    if (ExistsItem(itemsSap, prod, itemAdicionadosNaListDoSAP, newLine, out currentItem))
                    {
                        msgResult += ValidarNcm(receiptSetting, company.CompanyDb, currentItem, newLine);

                        LOG.DebugFormat("Item encontrado [{2}:{3}] : para o produto [{0}:{1}]", newLine.cProd, newLine.xProd, newLine.ItemCode, newLine.Dscription);
                        found = true;
                    }
                }

                // Batches are attached only when the document is not a purchase order and the
                // line's ManBtchNum flag is set. That flag is read after item resolution has run.
                var incluirNumeroDeSerieDoLote = docReceived.DocTypeId != Convert.ToInt32(eDocumentObjectType.oPurchaseOrders) && newLine.ManBtchNum;
                List<BatchNumber> fromMed = detProd.Med.Select(c => new BatchNumber { BatchNum = c.nLote, ExpDate = c.dVal, PrdDate = c.dFab, Quantity = c.qLote }).ToList();

                if (fromMed.Any() && incluirNumeroDeSerieDoLote)
                    newLine.BatchNumbes.AddRange(fromMed);

                var fromGroup = new List<BatchNumber>();
                // Quantities for rastro batches come from ObterQuantidadeLote, which receives the
                // product qCom and the full InfRastro list. Both Med and rastro batches can end up
                // on the same line.
                if (!receiptSetting.DesconsiderarGrupoRastro)
                {
                    fromGroup = detProd.InfRastro.Select(c => new BatchNumber
                    {
                        BatchNum = c.nLote,
                        Quantity = ObterQuantidadeLote(docReceived, receiptSetting, newLine.ItemCode, company.CompanyDb, c.qLote, prod.qCom, detProd.InfRastro),
                        PrdDate = c.dFab,
                        ExpDate = c.dVal,
                        Notes = c.cAgreg
                    }).ToList();
                }

                SetInfComb(newLine, detProd, company);
                if (fromGroup.Any() && incluirNumeroDeSerieDoLote)
                    newLine.BatchNumbes.AddRange(fromGroup);

                SetUnitAndQuantity(docReceived, prod, newLine, company.CompanyDb);

                var impostosNode = detProd.Imposto;
                // The CST from the XML is copied only when the setting allows it for this model.
                if (receiptSetting.DeveConsiderarCstIcmsDoXml(docReceived.Modelo))
                {
                    newLine.CSTCode = impostosNode.CstForIcms;
                }

                // The item source is the first character of the ICMS CST, so "090" gives 0 and
                // "200" gives 2. A mapping with an exact CFOP, source and direction wins.
                // Otherwise a mapping with a blank CFOP is used. With neither, the operation usage
                // stays.
                if (!string.IsNullOrWhiteSpace(impostosNode.CstForIcms))
                {
                    var itemSource = impostosNode.CstForIcms[0].ToString(CultureInfo.InvariantCulture).To<int>();
                    var mapUsage = receiptSetting.Usages.FirstOrDefault(c => c.Cfop == newLine.CFOPCode && c.ItemSource == itemSource && c.InOrOutEnum == docReceived.InOrOut);

                    if (mapUsage is not null)
                    {
                        newLine.Usage = mapUsage.UsageId;
                    }
                    else
                    {
                        var mapUsageWithoutCfop = receiptSetting.Usages.FirstOrDefault(c => string.IsNullOrWhiteSpace(c.Cfop) && c.ItemSource == itemSource && c.InOrOutEnum == docReceived.InOrOut);
                        if (mapUsageWithoutCfop is not null)
                            newLine.Usage = mapUsageWithoutCfop.UsageId;
                    }
                }

                TryAddBaseLineByIfNeeded(xmlProc, docReceived, newLine, receiptSetting, prod.xPed, prod.nItemPed, verificarItensDodPedido);
                //Verificar se o parceiro tem o catalogo
                TenteVincularPorCatalogo(xmlProc, docReceived, newLine, receiptSetting, verificarItensDodPedido);

                SetTaxAmountLines(newLine, detProd.Imposto, company);

                // This overrides the item description with the XML text, capped at 200 characters,
                // while xProd stays capped at 100.
                if (receiptSetting.ConsiderarDescricaoDoItemDoXmlNaNota)
                    newLine.Dscription = prod.xProd.MaxLength(200);

                CarregarDi(company, docReceived, prod, index);
                index++;
                newLines.Add(newLine);
            }

            // Thrown only after every product has been processed, so no lines are returned when
            // any NCM check failed.
            if (!string.IsNullOrEmpty(msgResult))
                throw new Exception(msgResult);

            //Filtra os itens que foram encontrados pelo metodoDePesquisa apenas os encontrados pela None
            if (docReceived.Modelo != "55")
                newLines = ObterLinhasMetodoPesquisaNone(newLines);

            // Needs both the setting and a non-service user, as computed for hasServiceLayer.
            if (receiptSetting.PermitirAlterarItem && !hasServiceLayer)
                newLines = AtualizarLinhasPorCatologo(newLines, prods, docReceived, receiptSetting);

            //Agrupar linhas que não possuem LOTE, não é permitido agrupar mais de um item na mesma entrada de nota se o item estiver com algum lote.
            newLines = ObterLinhasAgrupadasSeNecessario(newLines, receiptSetting);

            LOG.DebugFormat("Retornando as Linhas para o documento [{0}]", docReceived.KeyNfe);
            // Cost grouping applies when any stored row for the key has AgruparCusto set, even if
            // no line in this call matched it.
            return todosItensPorChaveAcesso.Any(c => c.AgruparCusto) ? GetNewGroupedLine(newLines, receiptSetting) : newLines;
        }
        
        /// <summary>
        /// Returns the discount as a percentage of the gross value, e.g. 5 of 50 gives 10. Returns
        /// zero when the flag says to ignore line discounts or when the gross value is zero, which
        /// avoids a division by zero.
        /// </summary>
        private static decimal PreencherPercentualDeDesconto(decimal valrProd, decimal valorDesc, bool desconsiderarDescontoNaLinhaDoItem)
        {
            return !desconsiderarDescontoNaLinhaDoItem && valrProd != decimal.Zero ? (valorDesc / valrProd) * 100 : decimal.Zero;
        }

        /// <summary>
        /// When the Comp count differs from qtdItens, the total ValueTotalPrest is converted,
        /// divided by qtdItens and then by 100. For example, "15000" with 3 items gives 50. This
        /// branch does not move _contItensCte. When the counts match, it returns
        /// Comp[_contItensCte] and advances the index, so calls must follow item order.
        /// </summary>
        private decimal ObterValorItensPorVComp(IXml xmlProc, int qtdItens)
        {
            if (xmlProc.VPrest.Comp.Length < qtdItens || xmlProc.VPrest.Comp.Length > qtdItens)
            {
                decimal valorItem = xmlProc.VPrest.ValueTotalPrest.To<decimal>() / qtdItens / 100;
                return valorItem;
            }
            else
            {
                var valorItem = xmlProc.VPrest.Comp[_contItensCte].vComp.ParseDecimalXml();
                _contItensCte++;
                return valorItem;

            }
        }

        /// <summary>
        /// Mutates and returns the same list. For each line not found by partner catalog whose
        /// ItemCode appears in the catalog, it copies item data from a line that was found by
        /// catalog. That source line must match the row's ItemCode, or failing that its Substitute.
        /// It returns early when there is no CardCode, the catalog is empty, or no line was found
        /// by catalog.
        /// </summary>
        private List<ImportLine> AtualizarLinhasPorCatologo(List<ImportLine> lines, IXmlDet[] prods, DocReceived docReceived, ReceiptSetting receiptSetting)
        {
            //Todos os produtos do XML
            var allProdsFromXml = prods.Select(c => c.cProd).ToArray();

            var company = GetCompanyBy(docReceived.CompanyId);
            if (string.IsNullOrEmpty(docReceived.CardCode)) return lines;
            var catalogo = _itemService.ObterCatalogoParceiro(company.CompanyDb, docReceived.CardCode, receiptSetting, allProdsFromXml);
            if (catalogo.IsEmpty()) return lines;
            var listItemCodes = catalogo.Select(c => c["ItemCode"]).ToList();
            var listSubstitutes = catalogo.Select(c => c["Substitute"]).ToList();

            // Lista apenas com o FoundByEnum.ByPartnerCatalog igual a Es_CatalogProducts do Banco
            var linesContainsPartnerCatalog = lines.Where(c => c.FoundBy == FoundByEnum.ByPartnerCatalog).ToList();

            if (!linesContainsPartnerCatalog.Any()) return lines;

            foreach (var line in lines)
            {
                if (line.FoundBy == FoundByEnum.ByPartnerCatalog) continue;
                if (!listItemCodes.Contains(line?.ItemCode)) continue;
                //pegar codigos
                var rowsByPartner = catalogo.FirstOrDefault(r => r.Field<string>("ItemCode") == line?.ItemCode);
                var itemCodse = rowsByPartner["ItemCode"];
                var substitutes = rowsByPartner["Substitute"];

                var linhaPorCatalogo = linesContainsPartnerCatalog.FirstOrDefault(c => c.ItemCode == (string)itemCodse);
                if (linhaPorCatalogo is null)
                {
                    linhaPorCatalogo = linesContainsPartnerCatalog.FirstOrDefault(c => c.ItemCode == (string)substitutes);
                }

                if (linhaPorCatalogo is not null)
                {
                    line.FoundBy = linhaPorCatalogo.FoundBy;
                    line.ItemCode = linhaPorCatalogo.ItemCode;
                    line.Dscription = linhaPorCatalogo.Dscription;
                    line.CodeBars = linhaPorCatalogo.CodeBars;
                    line.SubCatNum = linhaPorCatalogo.SubCatNum;
                    line.ManBtchNum = linhaPorCatalogo.ManBtchNum;
                }
            }

            return lines;
        }

        /// <summary>
        /// Collects product codes from ObsCont entries whose field is "cProd" (case-insensitive),
        /// trimmed, non-blank and distinct in first-seen order. For a CTe with none, it falls back
        /// to the single CodigoProdObs. Any exception is logged and the codes gathered so far,
        /// possibly none, are returned. An empty result makes GetLinesBy value lines from DocTotal.
        /// </summary>
        private List<string> ObterCodigoProdObs(IXml xmlProc)
        {
            var codigosEncontrados = new List<string>();

            try
            {
                // 1) Via ObsCont (genérico para CTe e NFS-e)
                List<(string campo, string texto)> obs = xmlProc?.ObsCont ?? new List<(string campo, string texto)>();
                if (obs.Count > 0)
                {
                    codigosEncontrados = obs
                        .Where(o => !string.IsNullOrWhiteSpace(o.campo) &&
                                    o.campo.Equals("cProd", StringComparison.OrdinalIgnoreCase))
                        .Select(o => o.texto?.Trim())
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .Distinct()
                        .ToList();
                }

                // 2) Fallback específico CTe simples (1 item)
                if (!codigosEncontrados.Any() && xmlProc is IXmlCte cteDocument)
                {
                    var codigoCte = cteDocument.CodigoProdObs?.Trim();
                    if (!string.IsNullOrWhiteSpace(codigoCte))
                        codigosEncontrados.Add(codigoCte);
                }

                LOG.DebugFormat("cProd obtidos de ObsCont: {0}", string.Join(", ", codigosEncontrados));
            }
            catch (Exception ex)
            {
                LOG.ErrorFormat("Erro em ObterCodigoProdObs: {0}", ex.Message);
            }

            return codigosEncontrados;
        }


        /// <summary>
        /// True when partner-catalog search is enabled for the document's direction, or when item
        /// changes are allowed.
        /// </summary>
        private bool DeveBuscarCatalogoParceiroCte(ReceiptSetting receiptSetting, DocReceived docReceived)
        {
            return receiptSetting.ProductByCatalogPartnerEnabled(docReceived.InOrOut) || receiptSetting.PermitirAlterarItem;
        }

        /// <summary>
        /// Returns null for a null or empty dictionary. Otherwise it returns the first item under
        /// chaveBusca when that key has items. If not, it falls back to the first item of whichever
        /// list the dictionary enumerates first.
        /// </summary>
        private static Item? ObterPrimeiroItemDoCatalogo(Dictionary<string, List<Item>> catalogoPorSubstitute, string chaveBusca)
        {
            if (catalogoPorSubstitute == null || !catalogoPorSubstitute.Any())
                return null;

            // 1) tentativa direta pela chave pedida
            if (!string.IsNullOrWhiteSpace(chaveBusca) &&
                catalogoPorSubstitute.TryGetValue(chaveBusca, out var itensPorChave) &&
                itensPorChave.Any())
            {
                return itensPorChave.First();
            }

            // 2) fallback: primeiro item de qualquer chave do catálogo
            return catalogoPorSubstitute.Values.SelectMany(c => c).FirstOrDefault();
        }
    }
}
