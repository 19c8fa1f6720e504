/*
 * Helpers of the partial ImportService that turn parsed fiscal XML item data into import lines.
 * They set each line's unit of measure and conversion factor, convert batch quantities, attach
 * freight, insurance and other expenses, find toll components in transport documents, and
 * bulk-load candidate items for every enabled search method. The helpers share the receipt
 * settings, the DBInvOne tables, the item, NCM and unit-of-measure services, and the Item lookup
 * by key. SetUnitAndQuantity applies its rules in a fixed sequence where later matches overwrite
 * earlier ones. GetNewGroupedLine relies on the per-line vFrete, vSeg and vOutro values that
 * PreencherDespesasAdicionais stores.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Itens;
using System.Collections.Generic;
using InvoiceOne.DI.Importers.Infra;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Companies;
using System.Linq;
using System;
using TaxOne.Tipos;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Maps one of five fixed field names to the matching property of the fuel group; any other
        /// name, including differently cased ones, yields null.
        /// </summary>
        private string ObterValorCampo(string campo, IXmlComb comb)
        {
            switch (campo)
            {
                case "TX_pGLP":
                    return comb.pGLP;
                case "TX_pGNn":
                    return comb.pGNn;
                case "TX_pGNi":
                    return comb.pGNi;
                case "TX_vPart":
                    return comb.vPart;
                case "TX_UFCons":
                    return comb.UFCons;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns qLote unchanged unless the setting is on, the traceability lots add up exactly
        /// to qCom and the item exists. Only then is qLote scaled by the item's purchase or sales
        /// factor, chosen by document direction.
        /// </summary>
        private decimal ObterQuantidadeLote(DocReceived docReceived, ReceiptSetting receiptSetting, string itemCode, string companyDb, decimal qLote, decimal qCom, IXmlRastro[] infRastro)
        {
            if (!receiptSetting.CalcularQuantidadeDoLote)
                return qLote;

            // Example: lots of 5 and 5 with qCom 10 pass on to conversion, while lots of 5 and 3
            // with qCom 10 return qLote as is.
            var sumLote = infRastro.Sum(c => c.qLote);

            if (sumLote != qCom)
                return qLote;

            // Stays zero and is returned as zero when the document type is in neither the entry
            // nor the exit set.
            var qloteResult = default(decimal);
            var item = new Item(companyDb) { ItemCode = itemCode };
            var exist = item.GetByKey();

            if (!exist)
                return qLote;

            // Example: qLote 2 on an entry document with NumInBuy 12 gives 24.
            if (EDocumentoEntrada(docReceived.DocTypeId))
                qloteResult = qLote * item.NumInBuy;
            else if (EDocumentoSaida(docReceived.DocTypeId))
                qloteResult = qLote * item.NumInSale;

            return qloteResult;
        }

        /// <summary>
        /// True when any service component's name contains the toll term; shares its search with
        /// PegaValorPedagioDoXML, so both see the same component.
        /// </summary>
        private bool ExisteTagDePedagio(IXml xmlProc)
        {
            var compPedagio = ObterComponenteDePedagio(xmlProc);

            return compPedagio != null;
        }

        /// <summary>
        /// Parses vComp of the first toll component with ParseDecimalXml and returns zero when
        /// there is none. If several components match, only the first one's value counts.
        /// </summary>
        private decimal PegaValorPedagioDoXML(IXml xmlProc)
        {
            var compPedagio = ObterComponenteDePedagio(xmlProc);

            if (compPedagio == null)
                return decimal.Zero;

            return compPedagio.vComp.ParseDecimalXml();
        }

        /// <summary>
        /// Returns null when the document, its service value block or its component list is absent,
        /// so callers need only one null check.
        /// </summary>
        private InfCteVPrestComp ObterComponenteDePedagio(IXml xmlProc)
        {
            if (xmlProc == null || xmlProc.VPrest == null || xmlProc.VPrest.Comp == null)
                return null;

            return xmlProc.VPrest.Comp.FirstOrDefault(EhComponenteDePedagio);
        }

        /// <summary>
        /// Static predicate used by FirstOrDefault; components with a null or blank name never
        /// match.
        /// </summary>
        private static bool EhComponenteDePedagio(InfCteVPrestComp comp)
        {
            if (comp == null || string.IsNullOrWhiteSpace(comp.xNome))
                return false;

            // Accents are stripped before the comparison so accented and unaccented spellings of
            // the name both match TERMO_DE_PEDAGIO, in any letter case.
            var textoNormalizado = comp.xNome.RemoverAcentos();

            return textoNormalizado.IndexOf(TERMO_DE_PEDAGIO, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Adds one additional-expense entry for each non-zero freight, insurance and other value
        /// of the XML item, with base groups 0, 1 and 2. Negative values also count as non-zero.
        /// </summary>
        private static void PreencherDespesasAdicionais(IXmlDet prod, ReceiptSetting receiptSetting, ImportLine newLine)
        {
            if (prod.vFrete != decimal.Zero)
            {
                // Throws before anything is added when the freight expense code is not configured,
                // so a line never carries an expense without a code.
                CheckIfSettingExpenses(receiptSetting.ExpnsFreightId, "Frete");

                newLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                {
                    BaseGroup = 0,
                    LineTotal = prod.vFrete,
                    ExpnsCode = receiptSetting.ExpnsFreightId
                });

                // Stored on the line so GetNewGroupedLine can later re-sum freight across merged
                // lines.
                newLine.vFrete = prod.vFrete;
            }

            if (prod.vSeg != decimal.Zero)
            {
                CheckIfSettingExpenses(receiptSetting.ExpnsInsuranceId, "Seguro");

                newLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                {
                    BaseGroup = 1,
                    LineTotal = prod.vSeg,
                    ExpnsCode = receiptSetting.ExpnsInsuranceId
                });

                newLine.vSeg = prod.vSeg;
            }

            if (prod.vOutro != decimal.Zero)
            {
                CheckIfSettingExpenses(receiptSetting.ExpnsOthersId, "Outros");

                newLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                {
                    BaseGroup = 2,
                    LineTotal = prod.vOutro,
                    ExpnsCode = receiptSetting.ExpnsOthersId
                });

                newLine.vOutro = prod.vOutro;
            }
        }

        private Dictionary<string, int> LoadAllNcmsCodes(CompanySource company, string[] ncmCodes)
        {
            // Logs the requested NCM codes, then fetches all of them in one service call.
            LOG.DebugFormat("Obtendo list de codigos NCM`s para todos os itens código NCM para o item : [{0}]", ncmCodes);

            return _ncmService.GetNcmBy(company.CompanyDb, ncmCodes);
        }

        /// <summary>
        /// Runs one bulk lookup per search method in the given order and returns results keyed
        /// first by method, then by the searched value. Dictionary.Add throws if the same method
        /// appears twice, and enum values not covered by the switch add no entry.
        /// </summary>
        private Dictionary<FoundByEnum, Dictionary<string, List<Item>>>
            LoadAllItens(CompanySource company, IEnumerable<FoundByEnum> listaDeMetodosDePesquisas, string cardCode, string chaveAcesso, IXmlDet[] prods, bool naoProcurarProdutoInativo,int docReceveidId , bool isService = false)
        {
            var allItems = new Dictionary<FoundByEnum, Dictionary<string, List<Item>>>();

            // The product code of the XML item is used as the key for partner catalog,
            // manufacturer catalog, item code and access-key searches.
            var supplierCatalogs = prods.Select(c => c.cProd).ToArray();
            var xProds = prods.Select(c => c.xProd).ToArray();

            foreach (var foundBy in listaDeMetodosDePesquisas)
            {
                switch (foundBy)
                {
                    case FoundByEnum.ByCodeBar:
                        // Empty barcodes and the literal "SEM GTIN" are left out so they are never
                        // sent as search values.
                        var codigosBarras = prods.Where(d => !string.IsNullOrEmpty(d.cEAN) && d.cEAN != "SEM GTIN")
                            .Select(c => c.cEAN).ToArray();
                        allItems.Add(FoundByEnum.ByCodeBar,
                            _itemService.GetByCodBar(company.CompanyDb, naoProcurarProdutoInativo, codigosBarras));
                        break;
                    case FoundByEnum.ByCodeBarTrib:
                        var codigosBarrasTrib = prods.Where(d => !string.IsNullOrEmpty(d.cEANTrib) && d.cEANTrib != "SEM GTIN").Select(c => c.cEANTrib).ToArray();
                        allItems.Add(FoundByEnum.ByCodeBarTrib, _itemService.GetByCodBarTrib(company.CompanyDb, naoProcurarProdutoInativo, codigosBarrasTrib));
                        break;
                    case FoundByEnum.ByPartnerCatalog:
                        allItems.Add(FoundByEnum.ByPartnerCatalog, _itemService.GetByCatalogBySubstititute(company.CompanyDb, cardCode, naoProcurarProdutoInativo, company.Id, docReceveidId, isService,
                            supplierCatalogs));
                        break;
                    case FoundByEnum.BySuppCatNum:
                        allItems.Add(FoundByEnum.BySuppCatNum,
                            _itemService.GetBySuppCatNum(company.CompanyDb, naoProcurarProdutoInativo, supplierCatalogs));
                        break;
                    case FoundByEnum.ByItemCode:
                        allItems.Add(FoundByEnum.ByItemCode,
                            _itemService.GetByItemCode(company.CompanyDb, naoProcurarProdutoInativo, supplierCatalogs));
                        break;
                    case FoundByEnum.ByItensChaveAcesso:
                        allItems.Add(FoundByEnum.ByItensChaveAcesso,
                            _itemService.GetByChaveAcesso(company.Id, company.CompanyDb, chaveAcesso,
                                naoProcurarProdutoInativo, supplierCatalogs));
                        break;
                    case FoundByEnum.ByItemName:
                        allItems.Add(FoundByEnum.ByItemName,
                            _itemService.GetByItemName(company.CompanyDb, naoProcurarProdutoInativo, xProds));
                        break;
                }
            }

            return allItems;
        }

        /// <summary>
        /// Merges lines flagged AgruparCusto into one line per ItemCode, each copied from the
        /// group's first line. Lines without the flag are appended unchanged after all merged
        /// lines, so the output order can differ from the input.
        /// </summary>
        public List<ImportLine> GetNewGroupedLine(List<ImportLine> groupLine, ReceiptSetting receiptSetting)
        {
            var groupByCode = groupLine.Where(c => c.AgruparCusto).GroupBy(c => c.ItemCode);
            var newImportLinesGrouped = new List<ImportLine>();

            foreach (var ntItens in groupByCode)
            {
                var first = ntItens.First();
                var newImportLine = new ImportLine();

                newImportLine.CopyBy(first);

                var sumQuantity = ntItens.Sum(v => v.Quantity);
                // A group whose quantities add up to zero divides by one instead, which avoids
                // division by zero.
                sumQuantity = sumQuantity == decimal.Zero ? decimal.One : sumQuantity;

                // Quantity-weighted average price. Example: 2 at 10 and 3 at 20 give (20 + 60) / 5
                // = 16.
                newImportLine.Price = ntItens.Sum(v => v.Price * v.Quantity) / sumQuantity;
                newImportLine.LineTotal = ntItens.Sum(c => c.LineTotal);

                // Expenses are rebuilt from the summed per-line values and use the same codes and
                // base groups as PreencherDespesasAdicionais.
                if (ntItens.Sum(c => c.vFrete) != decimal.Zero)
                {
                    CheckIfSettingExpenses(receiptSetting.ExpnsFreightId, "Frete");

                    newImportLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                    {
                        BaseGroup = 0,
                        LineTotal = ntItens.Sum(c => c.vFrete),
                        ExpnsCode = receiptSetting.ExpnsFreightId
                    });
                }

                if (ntItens.Sum(c => c.vSeg) != decimal.Zero)
                {
                    CheckIfSettingExpenses(receiptSetting.ExpnsInsuranceId, "Seguro");

                    newImportLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                    {
                        BaseGroup = 1,
                        LineTotal = ntItens.Sum(c => c.vSeg),
                        ExpnsCode = receiptSetting.ExpnsInsuranceId
                    });
                }

                if (ntItens.Sum(c => c.vOutro) != decimal.Zero)
                {
                    CheckIfSettingExpenses(receiptSetting.ExpnsOthersId, "Outros");

                    newImportLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                    {
                        BaseGroup = 2,
                        LineTotal = ntItens.Sum(c => c.vOutro),
                        ExpnsCode = receiptSetting.ExpnsOthersId
                    });
                }
                
                newImportLinesGrouped.Add(newImportLine);
            }

            newImportLinesGrouped.AddRange(groupLine.Where(c => !c.AgruparCusto));

            return newImportLinesGrouped;
        }

        private List<ItemByChaveAcesso> AllItemsByChaveAcessos(int companyId, string chaveDeAcesso)
        {
            // Filters stored item links by company and by access key, and returns every matching
            // row.
            return DBInvOne.GetAll<ItemByChaveAcesso>(new[]
            {
                new KeyValuePair<string, object>(ItemByChaveAcesso.FieldsName.EntityId, companyId),
                new KeyValuePair<string, object>(ItemByChaveAcesso.FieldsName.ChaveNfe, chaveDeAcesso),
            });
        }

        /// <summary>
        /// Builds the ordered list of item search methods. Advanced mode reads the configured
        /// entries, while the simple mode starts from every FoundByEnum value and drops some of
        /// them based on flags.
        /// </summary>
        private static IEnumerable<FoundByEnum> ObterModoDePesquisaDeItensHabilitados(ReceiptSetting receiptSetting, InOrOutEnum inOrOutEnum)
        {
            if (receiptSetting.ProductFoundByAdvanced)
            {
                // Only enabled entries for the requested direction are kept, sorted by OrderId,
                // which sets the search order.
                var listsOfFoundByInOut = receiptSetting.ListsOfFoundBy
                    .Where(c => c.InOrOutEnum == inOrOutEnum && c.Enabled)
                    .OrderBy(c => c.OrderId).ToList();

                var listsOfEnabledMethodOfSearch = new List<ReceiptSettingProductFoundBy>();

                foreach (var item in listsOfFoundByInOut)
                {
                    // Removes duplicate FoundById values. A method keeps the position of its first
                    // entry, but LastOrDefault stores that method's last entry in the sorted list.
                    if (!listsOfEnabledMethodOfSearch.Where(c => c.FoundById == item.FoundById).ToList().Any())
                    {
                        var foundBy = listsOfFoundByInOut
                            .LastOrDefault(c => c.FoundById == item.FoundById);

                        listsOfEnabledMethodOfSearch.Add(foundBy);
                    }
                }

                return listsOfEnabledMethodOfSearch.Select(c => c.FoundByEnum);
            }

            // Without advanced mode the order follows the enum declaration.
            var allMethodsToSearch = Enum.GetValues(typeof(FoundByEnum)).Cast<FoundByEnum>().ToList();

            // A true flag removes its method here, and ByItemName has no flag so it is always kept
            // in this mode.
            if (receiptSetting.ProductByBarCode)
                allMethodsToSearch.Remove(FoundByEnum.ByCodeBar);

            if (receiptSetting.ProductByBarCodeTrib)
                allMethodsToSearch.Remove(FoundByEnum.ByCodeBarTrib);

            if (receiptSetting.ProductByCatalogManufacturer)
                allMethodsToSearch.Remove(FoundByEnum.BySuppCatNum);

            if (receiptSetting.ProductByCatalogPartner)
                allMethodsToSearch.Remove(FoundByEnum.ByPartnerCatalog);

            if (receiptSetting.ProductByItemCode)
                allMethodsToSearch.Remove(FoundByEnum.ByItemCode);

            if (receiptSetting.ProductByItensChaveAcesso)
                allMethodsToSearch.Remove(FoundByEnum.ByItensChaveAcesso);

            return allMethodsToSearch;
        }

        /// <summary>
        /// Fills unitMsr, Quantity, NumPerMsr and UomEntry for a line. It starts from the XML
        /// commercial unit and quantity with a factor of 1 and stops there if the item is not
        /// found. Later steps can overwrite values set by earlier ones.
        /// </summary>
        private void SetUnitAndQuantity(DocReceived docReceived, IXmlDet prod, ImportLine newLine, string companyDb)
        {
            LOG.DebugFormat("Atribuindo a unidade e quantidade de fator multiplo para o produto [{0}:{1}]", newLine.cProd, newLine.xProd);

            // Settings are fetched for each call using the document's company.
            var receiptSetting = GetRecepitSettingOrEmpty(docReceived.CompanyId);

            newLine.unitMsr = prod.uCom;
            newLine.Quantity = prod.qCom;
            newLine.NumPerMsr = decimal.One;


            var item = new Item(companyDb) { ItemCode = newLine.ItemCode };
            var exist = item.GetByKey();

            if (!exist)
                return;

            // Direction-based factor: the purchase unit and NumInBuy for entries, NumInSale for
            // exits, each gated by its own setting.
            if (EDocumentoEntrada(docReceived.DocTypeId) && receiptSetting.QuantidadeItemPorUnidadeCompra)
            {
                if (item.PUoMEntry > 0)
                    newLine.UomEntry = item.PUoMEntry;

                newLine.NumPerMsr = item.NumInBuy;
            }
            else if (EDocumentoSaida(docReceived.DocTypeId) && receiptSetting.QuantidadeItemPorUnidadeVenda)
            {
                newLine.NumPerMsr = item.NumInSale;
            }

            // Transport documents skip this step. A UgpEntry of -1 keeps the XML unit; otherwise
            // the item's unit group must contain the XML unit or the import fails, unless
            // assigning the XML unit is disabled.
            if (receiptSetting.ConsiderarUmComercialDoXmlNaNota && !docReceived.XmlTypeEnum.IsCte())
            {
                if (item.UgpEntry == -1)
                {
                    newLine.unitMsr = prod.uCom;
                }
                else
                {
                    if (!receiptSetting.NaoAtribuirUnidadeMedidaXML)
                    {
                        var unitMeasureGroup = UomCodeService.GetUomCodeItemCode(companyDb, newLine.ItemCode, prod.uCom);
                        if (!unitMeasureGroup.Any())
                        {
                            throw new Exception("Não encontrado um Grupo UM de acordo a tag do xml. " + prod.uCom);
                        }

                        newLine.UomEntry = unitMeasureGroup.First().Key;
                        newLine.NumPerMsr = unitMeasureGroup.First().Value;
                    }
                }
            }

            // Supplier-specific unit rules come next and override everything above, tried in
            // priority order.
            var unitSupplier = GetUnitSupplier(docReceived.CardCode, newLine.ItemCode, docReceived.CompanyId, prod.uCom, prod.cProd);

            // A catalog match on the product code wins. It takes its factor from the unit entry's
            // base quantity when one is set, otherwise from the stored quantity.
            if (unitSupplier.VendorCatalogQuantity && unitSupplier.VendorCatalog == prod.cProd)
            {
                newLine.unitMsr = unitSupplier.UnitItem;
                newLine.NumPerMsr = unitSupplier.UomEntry > 0 ? UomCodeService.GetBaseQuantityFromUomCode(companyDb, item.ItemCode, unitSupplier.UomEntry) : unitSupplier.Quantity;
                newLine.UomEntry = unitSupplier.UomEntry;
            }
            else if (unitSupplier.UomEntry > 0)
            {
                newLine.UomEntry = unitSupplier.UomEntry;
                newLine.NumPerMsr = UomCodeService.GetBaseQuantityFromUomCode(companyDb, item.ItemCode, unitSupplier.UomEntry);
            }
            else if (unitSupplier.Quantity > decimal.Zero && !unitSupplier.VendorCatalogQuantity && !unitSupplier.XMLTaxedQuantity)
            {
                newLine.unitMsr = unitSupplier.UnitItem;
                newLine.NumPerMsr = unitSupplier.Quantity;
            }
            else
            {
                // Fallback: an item unit code matching the XML unit ends the method at once,
                // unless assigning the XML unit is disabled.
                var unitMeasureGroup = UomCodeService.GetUomCodeItemCode(companyDb, newLine.ItemCode, prod.uCom);
                
                if (unitMeasureGroup.Any() && !receiptSetting.NaoAtribuirUnidadeMedidaXML)
                {
                    newLine.UomEntry = unitMeasureGroup.First().Key;
                    newLine.NumPerMsr = unitMeasureGroup.First().Value;
                    return;
                }

                if (unitSupplier.XMLTaxedQuantity)
                {
                    newLine.unitMsr = unitSupplier.UnitItem;

                    // The factor is taxed quantity over commercial quantity, guarded against qCom
                    // of zero. Example: qCom 2 boxes and qTrib 24 units give 12.
                    if (prod.qCom > decimal.Zero)
                        newLine.NumPerMsr = prod.qTrib / prod.qCom;
                }

                // A factor stored for this access key, product, unit and quantity overwrites the
                // taxed ratio when it is positive.
                var unitByKey = GetUnitByKey(docReceived.KeyNfe, prod.cProd, prod.uCom, prod.qCom);

                if (unitByKey.FatorMultiplo > decimal.Zero)
                {
                    newLine.unitMsr = prod.uCom;
                    newLine.NumPerMsr = unitByKey.FatorMultiplo;
                }
            }
        }

        /// <summary>
        /// Exit document type IDs. Types found in neither this set nor the entry set get no
        /// direction-based conversion.
        /// </summary>
        private bool EDocumentoSaida(int docTypeId)
        {
            return docTypeId == 13 ||
                   docTypeId == 14 ||
                   docTypeId == 15 ||
                   docTypeId == 16 ||
                   docTypeId == -13;
        }

        private bool EDocumentoEntrada(int docTypeId)
        {
            return docTypeId == 18 ||
                   docTypeId == 19 ||
                   docTypeId == 20 ||
                   docTypeId == 21 || 
                   docTypeId == -18;
        }

        /// <summary>
        /// Fails early when CT-e import has no configured item code; a null setting raises
        /// ArgumentNullException instead.
        /// </summary>
        private static void CheckfIfItemForCteExists(ReceiptSetting receiptSetting)
        {
            if (receiptSetting == null)
                throw new ArgumentNullException(nameof(receiptSetting));

            if (string.IsNullOrWhiteSpace(receiptSetting.ItemCode))
                throw new Exception("O item para CTE não foi configurado, acesse Configurações de Recebimento.");
        }

        /// <summary>
        /// Only checked when a specific toll item is required by the settings.
        /// </summary>
        private static void CheckfIfItemForPedagioExist(ReceiptSetting receiptSetting)
        {
            if (receiptSetting.ItemEspecificoPedagio && string.IsNullOrWhiteSpace(receiptSetting.ItemPedagioCode))
                throw new Exception("O item específico para pedágio não foi configurado, acesse Configurações de Recebimento.");
        }

        /// <summary>
        /// Matches on all four fields exactly and takes the first row. With no match it returns a
        /// new record whose factor is zero, so callers test for a positive value instead of null.
        /// </summary>
        private UnitMeasureByKeyNfe GetUnitByKey(string chaveNfe, string xPrdo, string unitMsr, decimal quantity)
        {
            var listFatorMultiple = DBInvOne.GetAll<UnitMeasureByKeyNfe>(new[] {
                new KeyValuePair<string, object> (UnitMeasureByKeyNfe.FieldsName.ChaveNfe, chaveNfe),
                new KeyValuePair<string, object> (UnitMeasureByKeyNfe.FieldsName.XProd, xPrdo),
                new KeyValuePair<string, object> (UnitMeasureByKeyNfe.FieldsName.UnidadeMedida, unitMsr),
                new KeyValuePair<string, object> (UnitMeasureByKeyNfe.FieldsName.Quantity, quantity)
            }).FirstOrDefault();

            if (listFatorMultiple == null)
            {
                listFatorMultiple = new UnitMeasureByKeyNfe();
                listFatorMultiple.FatorMultiplo = decimal.Zero;
            }

            return listFatorMultiple;
        }

        /// <summary>
        /// Chooses one supplier unit rule from all rows for the business partner, item and company,
        /// trying in turn: the catalog entry for cProd, any taxed-quantity rule, a rule whose
        /// supplier unit equals the XML unit, and any rule with a unit entry.
        /// </summary>
        private UnitMeasureBySupplier GetUnitSupplier(string cardCode, string itemCode, int companyId, string unitMsr, string cProd)
        {
            var allUnitSuppliers = DBInvOne.GetAll<UnitMeasureBySupplier>(new[]{
                new KeyValuePair<string, object>(UnitMeasureBySupplier.FieldsName.CardCode, cardCode),
                new KeyValuePair<string, object>(UnitMeasureBySupplier.FieldsName.ItemCode, itemCode),
                new KeyValuePair<string, object>(UnitMeasureBySupplier.FieldsName.CompanyId, companyId),
            }).ToList();

            var unitSupplier = allUnitSuppliers.FirstOrDefault(c => c.VendorCatalogQuantity && c.VendorCatalog == cProd);

            if(unitSupplier == null)
            {
                unitSupplier = allUnitSuppliers.FirstOrDefault(c => c.XMLTaxedQuantity == true);
               if(unitSupplier == null)
                {
                    unitSupplier = allUnitSuppliers.FirstOrDefault(c => c.UnitSupplier == unitMsr);

                    if (unitSupplier == null)
                    {
                        unitSupplier = allUnitSuppliers.FirstOrDefault(c => c.UomEntry > 0);

                        if (unitSupplier == null)
                        {
                            // Default when nothing matches: the XML unit with zero quantity and no
                            // unit entry, which sends SetUnitAndQuantity to its fallback branch.
                            unitSupplier = new UnitMeasureBySupplier();
                            unitSupplier.UnitItem = unitMsr;
                            unitSupplier.Quantity = decimal.Zero;
                            unitSupplier.UomEntry = 0;
                        }
                    }
                }
            }

            return unitSupplier;
        }

        /// <summary>
        /// Shared by the freight, insurance and other expense checks despite the parameter name.
        /// Zero raises a message naming the expense, and a negative code raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void CheckIfSettingExpenses(int expnsFreightId, string expnsDescription)
        {
            if(expnsFreightId == 0)
                throw new Exception("Não foi configurada despesa adicional para o " + expnsDescription);

            if(expnsFreightId <= 0)
                throw new ArgumentOutOfRangeException(nameof(expnsFreightId));
        }
    }
}
