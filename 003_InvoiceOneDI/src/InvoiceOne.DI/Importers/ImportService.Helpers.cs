/*
 * Helpers for the import flow work on ImportLine objects. ExistsItem matches an XML product
 * against precomputed lookup dictionaries and copies the found item's data onto the line.
 * Unmatched lines can inherit the first catalog match, and lines sharing item code and unit can be
 * merged into one weighted line when the setting asks for it. Item registration is decided and
 * attempted with errors recorded in history. DI import declarations are accumulated in _Importers
 * by CarregarDi and later stamped with the document's DocEntry and saved by AddImporter.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using BatchNumbers = Nampula.DI.B1.BatchNumbers;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Search methods are tried in the dictionary's enumeration order, and the first non-empty
        /// list found wins. A product whose cProd is already in itensCriados (case-insensitive)
        /// returns true at once, with item null and the line untouched.
        /// </summary>
        private bool ExistsItem(Dictionary<FoundByEnum, Dictionary<string, List<Item>>> metodosDePesquisa, IXmlDet detProd, List<string> itensCriados, ImportLine importLine, out Item item)
        {
            bool exists = false;
            var objItens = new List<Item>();

            bool foiCriado = itensCriados != null && itensCriados.Any(x => x.Equals(detProd.cProd, StringComparison.OrdinalIgnoreCase));

            item = null;

            if (foiCriado) return foiCriado;

            foreach (var keyValuePair in metodosDePesquisa)
            {
                // The inner loop variable is unused: a method whose dictionary is empty is
                // skipped, and otherwise the same lookup runs again for each entry.
                foreach (var dtView in keyValuePair.Value)
                {
                    switch (keyValuePair.Key)
                    {
                        // Each method looks up a different XML field: the name for ByItemName,
                        // cProd for the catalog, code and access-key methods, and the EAN fields
                        // for the barcode methods.
                        case FoundByEnum.ByItemName: exists = metodosDePesquisa[keyValuePair.Key].TryGetValue(detProd?.xProd, out objItens); break;
                        case FoundByEnum.ByPartnerCatalog:
                        case FoundByEnum.BySuppCatNum:
                        case FoundByEnum.ByItemCode:
                        case FoundByEnum.ByItensChaveAcesso: exists = metodosDePesquisa[keyValuePair.Key].TryGetValue(detProd?.cProd, out objItens); break;
                        case FoundByEnum.ByCodeBar:
                            // The EAN lookup runs only when cEAN is non-empty; otherwise exists
                            // keeps its earlier value.
                            if (!((string.IsNullOrEmpty(detProd.cEAN)))) exists = metodosDePesquisa[keyValuePair.Key].TryGetValue(detProd?.cEAN, out objItens); break;
                        case FoundByEnum.ByCodeBarTrib: exists = metodosDePesquisa[keyValuePair.Key].TryGetValue(detProd?.cEANTrib, out objItens); break;
                        default: exists = false; break;
                    }

                    if (exists && objItens != null && objItens.Any())
                    {
                        // The first item of the matching list supplies every field copied onto the
                        // line, including FoundBy and the batch-managed flag.
                        item = objItens.FirstOrDefault();
                        importLine.FoundBy = keyValuePair.Key;
                        importLine.ItemCode = item.ItemCode;
                        importLine.Dscription = item.ItemName;
                        importLine.CodeBars = item.CodeBars;
                        importLine.SubCatNum = item.SuppCatNum;
                        importLine.ManBtchNum = item.ManBtchNum == eYesNo.Yes;
                        return exists;
                    }
                }
            }
            // With no usable match the line is marked None, and the last lookup's result is
            // returned.
            importLine.FoundBy = FoundByEnum.None;
            return exists;
        }

        /// <summary>
        /// Lines are changed in place and the same list is returned. When at least one line is None
        /// and at least one is ByPartnerCatalog, every None line receives the first catalog line's
        /// item data, including its FoundBy.
        /// </summary>
        public List<ImportLine> ObterLinhasMetodoPesquisaNone(List<ImportLine> importLines)
        {
            if (!((importLines.Where(c => c.FoundBy == FoundByEnum.None).ToList().Any())))
            {
                return importLines;
            }

            var itemComCatalogo = importLines.Where(c => c.FoundBy == FoundByEnum.ByPartnerCatalog).ToList();

            if (!((itemComCatalogo.Any())))
            {
                return importLines;
            }

            var item = itemComCatalogo.First();

            foreach (var linha in importLines)
            {
                if (linha.FoundBy == FoundByEnum.None)
                {
                    linha.FoundBy = item.FoundBy;
                    linha.ItemCode = item.ItemCode;
                    linha.Dscription = item.Dscription;
                    linha.CodeBars = item.CodeBars;
                    linha.SubCatNum = item.SubCatNum;
                    linha.ManBtchNum = item.ManBtchNum;
                }
            }

            return importLines;
        }

        public List<ImportLine> ObterLinhasAgrupadasSeNecessario(List<ImportLine> importLines, ReceiptSetting receiptSetting)
        {
            // Merging runs only when GroupItemDocBase is on, every line is resolved, and some line
            // has BaseEntry > 0.
            if (!receiptSetting.GroupItemDocBase || importLines.Exists(x => x.FoundBy == FoundByEnum.None))
                return importLines;


            if (!((importLines.Where(c => c.BaseEntry > 0).ToList().Any())))
            {
                return importLines;
            }

            // Anonymous types compare by value, so the keys from GroupBy match the new { ItemCode,
            // unitMsr } values tested with Contains below.
            var itensRepetidos = importLines.GroupBy(x => new { x.ItemCode, x.unitMsr }).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

            if (!((itensRepetidos.Any())))
                return importLines;

            var itensRepetidosInCode = itensRepetidos.Select(c => c.ItemCode).ToList();


            var importLinesProd = importLines.Where(c => !(itensRepetidos.Contains(new { c.ItemCode, c.unitMsr }))).ToList();

            var duplicados = importLines.Where(c => itensRepetidos.Contains(new { c.ItemCode, c.unitMsr })).GroupBy(c => new { c.ItemCode, c.unitMsr });


            // Merged lines come first in the result, followed by the non-repeated lines in their
            // original order.
            List<ImportLine> importLinesAgregados = new List<ImportLine>();

            foreach (var item in duplicados)
            {
                var element = item.First();

                var novaLinha = new ImportLine();
                var taxas = new List<DocumentTaxAmount>();
                var lotes = new List<BatchNumbers.BatchNumber>();

                novaLinha.CopyBy(element);


                foreach (var linha in item)
                {
                    taxas.AddRange(linha.TaxAmounts);

                    if (linha.BatchNumbes.Any() && linha.BatchNumbes.Any())
                    {
                        lotes.AddRange(linha.BatchNumbes);
                    }
                }
               
                decimal quantity = item.Sum(v => v.Quantity);
                // A zero quantity total becomes 1 to avoid division by zero, so the merged line
                // then carries quantity 1.
                quantity = quantity == 0 ? 1 : quantity;
               
                novaLinha.Quantity = quantity;
                // Prices are weighted by quantity: for lines A (qty 2, price 10) and A (qty 3,
                // price 20), quantity is 5 and price is (20 + 60) / 5 = 16. LineTotal is a plain
                // sum.
                novaLinha.Price = item.Sum(v => v.Price * v.Quantity) / quantity;
                novaLinha.PriceBefDi = item.Sum(v => v.PriceBefDi * v.Quantity) /quantity;
                novaLinha.LineTotal = item.Sum(v => v.LineTotal);


                if (item.Sum(c => c.vFrete) != 0)
                {
                    // Each expense is added only when its summed value is non-zero, after checking
                    // the configured expense id. Freight uses BaseGroup 0, insurance 1 and others
                    // 2.
                    CheckIfSettingExpenses(receiptSetting.ExpnsFreightId, "Frete");

                    novaLinha.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses
                    {
                        BaseGroup = 0,
                        LineTotal = item.Sum(c => c.vFrete),
                        ExpnsCode = receiptSetting.ExpnsFreightId
                    });
                }

                if (item.Sum(c => c.vSeg) != 0)
                {
                    CheckIfSettingExpenses(receiptSetting.ExpnsInsuranceId, "Seguro");

                    novaLinha.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses()
                    {
                        BaseGroup = 1,
                        LineTotal = item.Sum(c => c.vSeg),
                        ExpnsCode = receiptSetting.ExpnsInsuranceId
                    });
                }

                if (item.Sum(c => c.vOutro) != 0)
                {
                    CheckIfSettingExpenses(receiptSetting.ExpnsOthersId, "Outros");

                    novaLinha.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses()
                    {
                        BaseGroup = 2,
                        LineTotal = item.Sum(c => c.vOutro),
                        ExpnsCode = receiptSetting.ExpnsOthersId
                    });
                }


                // Taxes are grouped by StcCode. U_Base, U_PrecoMin, TaxSum and BaseSum are summed,
                // while the other fields come from the group's first entry.
                var taxasAgregadas = taxas.GroupBy(c => c.StcCode).Select(x =>
                {
                    var t = x.FirstOrDefault() ?? new DocumentTaxAmount();
                    return new DocumentTaxAmount
                    {
                        DocEntry = t.DocEntry,
                        Exempt = t.Exempt,
                        TaxInPrice = t.TaxInPrice,
                        U_Base = x.Sum(s => s.U_Base),
                        U_Lucro = t.U_Lucro,
                        U_Reducao1 = t.U_Reducao1,
                        U_PrecoMin = x.Sum(s => s.U_PrecoMin),
                        TaxSum = x.Sum(s => s.TaxSum),
                        TaxRate = t.TaxRate,
                        BaseSum = x.Sum(s => s.BaseSum),
                        staType = t.staType,
                        StaCode = t.StaCode,
                        StcCode = t.StcCode,
                        RelateType = t.RelateType,
                        LineNum = t.LineNum,
                        U_ReduICMS = t.U_ReduICMS,
                        NonDdctPrc = t.NonDdctPrc
                    };
                }).ToList();

                // Batches with the same BatchNum are merged with their quantities summed; dates
                // and notes come from the first entry.
                var lotesAgregados = lotes.GroupBy(c => c.BatchNum).Select(x =>
                {
                    var u = x.FirstOrDefault() ?? new BatchNumbers.BatchNumber();
                    return new BatchNumbers.BatchNumber
                    {
                        BatchNum = u.BatchNum,
                        Quantity = x.Sum(s => s.Quantity),
                        PrdDate = u.PrdDate,
                        ExpDate = u.ExpDate,
                        Notes = u.Notes
                    };
                }).ToList();

                // These assignments replace whatever batch and tax lists the copy from the first
                // line had set.
                novaLinha.BatchNumbes = new List<BatchNumbers.BatchNumber>();
                novaLinha.BatchNumbes.AddRange(lotesAgregados);
                novaLinha.TaxAmounts = new List<DocumentTaxAmount>();
                novaLinha.TaxAmounts.AddRange(taxasAgregadas);

                importLinesAgregados.Add(novaLinha);
            }

            importLinesAgregados.AddRange(importLinesProd);
            return importLinesAgregados;
        }

        /// <summary>
        /// Returns false when the item exists. Otherwise it returns the direction's enable flag:
        /// output or entry, chosen by IsOutput. A manual call gets that flag unchanged. An
        /// automatic call is refused when the same direction is configured for manual item
        /// registration.
        /// </summary>
        private bool DeveIncluirOItemNoSap(ReceiptSetting receiptSetting, bool existeItem, DocReceived docReceved, bool ehManual = false)
        {
            if (existeItem)
                return false;

            bool incluirItem = docReceved.IsOutput ? receiptSetting.HabilitarInclusaoItemSaida : receiptSetting.HabilitarInclusaoItemEntrada;

            if (ehManual)
                return incluirItem;

            if (incluirItem && EhCadastroItemManual(docReceved.IsOutput, receiptSetting))
                return false;

            return incluirItem;
        }

        private bool EhCadastroItemManual(bool isOutput, ReceiptSetting receiptSetting)
        {
            if (isOutput)
                return receiptSetting.CadastrarItemManualSaida;

            return receiptSetting.CadastrarItemManualEntrada;
        }

        private bool InserirItemNoSap(IXmlDet prod, CompanySource company, ReceiptSetting receiptSetting, DocReceived docReceved)
        {
            // Any failure while adding the item is logged and written to the document's history
            // with its current status. The method then returns false, so the import can continue.
            try
            {
                return _itemService.AddItem(prod, company, receiptSetting, docReceved);
            }
            catch (Exception ex)
            {
                var msg = $"Não foi possível cadastrar o item [{prod.cProd}] - [{prod.xProd}]. Erro: {ex.Message}";
                LOG.ErrorFormat(msg, ex);
                _histStore.AddHistoricBy(docReceved.Id, msg, docReceved.StatusEnum);
                return false;
            }
        }

        /// <summary>
        /// Each DI in the product becomes one Importer with its additions, appended to _Importers
        /// for a later AddImporter call. lineNum is the caller's document line number.
        /// </summary>
        private void CarregarDi(CompanySource company, DocReceived docReceived, IXmlDet prod, int lineNum)
        {
            if (prod == null || prod.DI == null || !prod.DI.Any())
                return;

            foreach (var prodDi in prod.DI)
            {
                var dI = DBInvOne.CreateObject<Importer>();

                dI.CompanyId = company.Id;
                dI.ObjType = docReceived.DocTypeId;
                dI.DocEntry = docReceived.DocEntry;
                dI.LineNum = lineNum;
                dI.DocNum = prodDi.nDI;
                dI.DateRecord = System.Convert.ToDateTime(prodDi.dDI);
                dI.Place = prodDi.xLocDesemb;
                dI.PlaceState = prodDi.UFDesemb;
                dI.DateClearance = System.Convert.ToDateTime(prodDi.dDesemb);
                dI.ExporterCode = prodDi.cExportador;
                dI.IofValue = 0;
                dI.IntermediationType = prodDi.tpIntermedio;
                dI.EntradaDfe = true;
                dI.TransportVia = prodDi.tpViaTransp;

                foreach (var prodAdi in prodDi.adi)
                {
                    var adicao = DBInvOne.CreateObject<ImporterAddition>();
                    adicao.ImporterId = dI.Id;
                    adicao.Number = System.Convert.ToInt32(prodAdi.nAdicao);
                    adicao.NumberSeq = System.Convert.ToInt32(prodAdi.nSeqAdic);
                    adicao.SuppCode = prodAdi.cFabricante;
                    adicao.Discount = System.Convert.ToDecimal(prodAdi.vDescDI);
                    adicao.PurchaseId = "";
                    adicao.ItemId = prod.cProd.MaxLength(6);
                    adicao.nDraw = prodAdi.nDraw;
                    dI.Additions.Add(adicao);
                }
                _Importers.Add(dI);
            }
        }

        public void AddImporter(DocReceived docReceive)
        {
            if (!_Importers.Any())
                return;

            // Every collected importer gets the document's current DocEntry before all of them are
            // saved in one call, replacing the value set in CarregarDi.
            _Importers.ForEach(c => c.DocEntry = docReceive.DocEntry);

            DBInvOne.Save(_Importers);
        }
    }
}
