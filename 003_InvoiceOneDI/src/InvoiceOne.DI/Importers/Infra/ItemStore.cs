/*
 * Looks up SAP Business One items by barcode, tax barcode, item code, supplier catalog number,
 * name, partner catalog number or document access key, and updates or creates item master data and
 * partner catalog entries. Most lookups end in GetByItemFildName, which runs one IN query over the
 * Item table and groups the matching items by the searched column's value. Item-code inputs first
 * pass through GetItemCodesMerged, which can add numeric forms without leading zeros. Updates go
 * through Update, which loads the item through the DI API, runs the fill delegates in the order
 * given and saves once inside a ConnTrans. AddItem builds the item from converter XML and then
 * tries to register the partner catalog entry, recording catalog errors in the document history
 * instead of failing.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Itens;
using Nampula.DI.Extentiosn;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Infra
{
    internal class ItemStore
    {
        /// <summary>
        /// Used only by CadastrarCataloPn, to log catalog insert errors before they are written to
        /// the document history.
        /// </summary>
        private static readonly TaxOne.Tipos.Log.ILog LOG = TaxOne.Tipos.Log.LogFactory.GetLog<ItemStore>();
        /// <summary>
        /// Length limits passed to the MaxLength extension: SUBSTITUTE for catalog lookups,
        /// SUPPCATNUM for SupplierCatalogNo and new Substitute values, ITEM for ItemName.
        /// </summary>
        public const int SUBSTITUTE_MAX_LENGTH = 50;
        public const int SUPPCATNUM_MAX_LENGTH = 50;
        public const int ITEM_MAX_LENGTH = 100;
        public const int ANVISA_MAX_LENGTH = 100;

        /// <summary>
        /// Added to every item query in GetByItemFildName, so each returned Item carries its tax
        /// EAN; GetByCodBarTrib also searches by this column's name.
        /// </summary>
        private static readonly TableAdapterField _fieldCodEanTrib = new TableAdapterField("U_TX_CodEANTrib", "Código CEAN Tributável", 20);
        private static readonly TableAdapterField _fieldClassTrib = new TableAdapterField("U_TX_cclasstr", "Classificação Tributária", 20);
        private static readonly TableAdapterField _fieldClassTribReg = new TableAdapterField("U_TX_cclasstrreg", "Classificação Tributária (Tributação Regular) ", 20);
        /// <summary>
        /// _settService reads a business partner user field, _conversorDeXml builds the item and
        /// catalog XML, and _histStore writes messages to the received document's history.
        /// </summary>
        private readonly SettingService _settService = new SettingService();
        private readonly ConversorDeXmlDoDfe _conversorDeXml = new ConversorDeXmlDoDfe();
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();

        /// <summary>
        /// Blank codes are dropped but the others are not trimmed. The result is keyed by the
        /// CodeBars value stored on the item.
        /// </summary>
        public Dictionary<string, List<Item>> GetByCodBar(string pCompanyDb, bool naoProcurarProdutoInativo, params string[] codBar)
        {
            var itens = codBar.Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();


            var pesquisarPorItem = GetByItemFildName(pCompanyDb, Item.FieldsName.CodeBars, naoProcurarProdutoInativo, itens);

            return pesquisarPorItem;
        }

        /// <summary>
        /// Searches the tax EAN user field first and the regular barcode second.
        /// </summary>
        public Dictionary<string, List<Item>> GetByCodBarTrib(string pCompanyDb, bool naoProcurarProdutoInativo, params string[] codBar)
        {
            var itens = codBar.Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();


            Dictionary<string, List<Item>> pesquisarPorItem = GetByItemFildName(pCompanyDb, "U_TX_CodEANTrib", naoProcurarProdutoInativo, itens);

            // Falls back only when no code matched anything on the tax field. If even one code
            // matches there, the remaining codes are never tried against CodeBars.
            if (pesquisarPorItem.IsEmpty())
                return GetByItemFildName(pCompanyDb, Item.FieldsName.CodeBars, naoProcurarProdutoInativo, itens);


            return pesquisarPorItem;
        }

        /// <summary>
        /// Codes are merged without a length limit (maxLength -1), so numeric codes also match when
        /// stored without leading zeros.
        /// </summary>
        public Dictionary<string, List<Item>> GetByItemCode(string pCompanyDb, bool naoProcurarProdutoInativo, params string[] itemCodes)
        {
            var itensMerge = GetItemCodesMerged(itemCodes);

            var pesquisarPorItem = GetByItemFildName(pCompanyDb, Item.FieldsName.ItemCode, naoProcurarProdutoInativo, itensMerge);

            return pesquisarPorItem;
        }
        /// <summary>
        /// Returns the non-blank codes, then their integer forms. Example: ["123","00045"] gives
        /// ["123","00045","123","45"], and repeats are kept. Example: ["ABC","0012"] gives
        /// ["ABC","0012","12"]. A null or empty input returns an empty array.
        /// </summary>
        public static string[] GetItemCodesMerged(string[] itemCodes, int maxLength = -1)
        {
            if (itemCodes == null || itemCodes.Length == 0)
            {
                return Array.Empty<string>();
            }

            // A null code stays null and is filtered out later. With -1 the code is used as-is.
            // Otherwise it goes through MaxLength(maxLength).
            Func<string, string> getMaxLength = itemCode => itemCode == null ? null : maxLength == -1 ? itemCode : itemCode.MaxLength(maxLength);

            var primaryItemCodes = itemCodes.Select(getMaxLength).Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();

            // Only codes that int.TryParse accepts produce an alternate. Anything non-numeric, or
            // outside the int range, yields null and is dropped. int.ToString removes leading
            // zeros, so "007" becomes "7".
            var alternateItenItemCode = itemCodes.Select(itemCode =>
            {
                if (!int.TryParse(itemCode, out var inum)) return null;

                var alternativeItemCode = getMaxLength(inum.ToString());

                return alternativeItemCode;

            }).Where(c => !string.IsNullOrWhiteSpace(c));

            var primeiroItemCodePrimario = primaryItemCodes.FirstOrDefault();

            // Only the first non-blank code decides. When it starts with "0", no integer
            // alternates are added for any code, including later codes that have leading zeros.
            if (primeiroItemCodePrimario?.StartsWith("0") ?? false)
            {
                return primaryItemCodes;
            }

            var itemCodes2 = primaryItemCodes.Concat(alternateItenItemCode).ToArray();

            return itemCodes2;
        }

        /// <summary>
        /// Maps each partner catalog number (OSCN.Substitute) of cardCode to the items it points
        /// to. Keys are the Substitute values found, not the input codes, and a Substitute whose
        /// item is missing or filtered out maps to an empty list.
        /// </summary>
        public Dictionary<string, List<Item>> GetByCatalogBySubstititute(string pCompanyDb, string cardCode, bool naoProcurarProdutoInativo, int companyId, int docReceivedId,bool isService = false, params string[] itemCode)
        {
            var itensMerge = GetItemCodesMerged(itemCode, SUBSTITUTE_MAX_LENGTH);

            if (itensMerge.IsEmpty())
                return new Dictionary<string, List<Item>>();

            if (itensMerge.IsEmpty())
                return new Dictionary<string, List<Item>>();

            // Its PermitirAlterarItem flag decides, in ValidateCatalogIems, whether a Substitute
            // that is repeated is tolerated.
            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(companyId);

            // A connection user name that starts with "Serviço" turns off the tolerant mode in
            // ValidateCatalogIems.
            var isServico = Nampula.DI.Connection.Instance.ConnectionParameter.UserName.StartsWith("Serviço");

            // Each code is wrapped in single quotes, with embedded quotes doubled, to form the IN
            // list.
            string catalogItensList = string.Join(",", itensMerge.Select(c => "'" + c.Replace("'", "''") + "'").ToArray());

            // HANA needs quoted identifiers and a schema prefix; SQL Server uses the
            // database..table form with nolock.
            var queryCatalogoParceiro = Nampula.DI.Connection.Instance.IsHana
                ? @"Select ""ItemCode"", ""Substitute"" From ""{0}"".""OSCN"" T0 "
                    + @" Where T0.""CardCode"" = '{1}' And T0.""Substitute"" In ({2})"
                : @"Select ItemCode, Substitute From [{0}]..OSCN T0 with(nolock) "
                    + @"Where T0.CardCode = '{1}' And T0.Substitute In ({2})";

            string sql = string.Format(queryCatalogoParceiro, pCompanyDb, cardCode?.Replace("'", "''"), catalogItensList);

            List<DataRow> rows = Nampula.DI.Connection.Instance.SqlServerQuery(sql).AsEnumerable().ToList();

            // May throw when a Substitute is repeated; otherwise returns the rows to use, one per
            // Substitute in tolerant mode.
            ValidateCatalogIems(rows, cardCode, docReceivedId, receiptSetting,isServico, out var catologoItens);

            // ToDictionary requires unique Substitute keys, which is why the rows are validated or
            // made distinct first.
            var dicSubstituteAndItemCode = catologoItens.ToDictionary(d => d["Substitute"] as string, c => c["ItemCode"] as string);

            var itens = GetByItemFildName(pCompanyDb, Item.FieldsName.ItemCode, naoProcurarProdutoInativo, dicSubstituteAndItemCode.Values.ToArray());

            // TryGetValue keeps each Substitute in the result even when its ItemCode returned no
            // item, for example an inactive item when naoProcurarProdutoInativo is true.
            return dicSubstituteAndItemCode.ToDictionary(c => c.Key, d => itens.TryGetValue(d.Value, out List<Item> item) ? item : new List<Item>());
        }

        /// <summary>
        /// Checks that each Substitute appears only once. Tolerant mode (PermitirAlterarItem and
        /// not a service user) reduces the rows to one per Substitute. Otherwise the first repeat
        /// throws.
        /// </summary>
        private void ValidateCatalogIems(List<DataRow> catalogItems, string cardCode, int docReceivedId, ReceiptSetting receiptSetting, 
            bool ehServico , out List<DataRow> catologoItens)
        {
            var catalogItensMerged = new List<string>();

            // Loaded before the loop because it is needed only when a history message has to be
            // written.
            var doc = DBInvOne.GetByKey<DocReceived>(docReceivedId);

            bool alterarItemNoCatalogo = receiptSetting.PermitirAlterarItem && !ehServico;

            foreach (var catalog in catalogItems)
            {
                // Contains<object> compares the raw cell value with the strings already seen,
                // using case-sensitive string equality.
                if (!catalogItensMerged.Contains<object>(catalog["Substitute"]))
                {
                    catalogItensMerged.Add(catalog["Substitute"].To<string>());
                }
                else if (!alterarItemNoCatalogo)
                {
                    var msgDuplicidade = string.Format("O Nº de catálogo [{0}] foi informado para mais de um item para o parceiro [{1}]\n Acesse a aba Número de catálogo de parceiro de negócios para corrigir!", catalog["Substitute"], cardCode);
                    // Inside this branch PermitirAlterarItem can only be true for a service user,
                    // so the error is added to the history only in that case before the exception
                    // is thrown.
                    if (receiptSetting.PermitirAlterarItem)
                    {
                        _histStore.AddHistoricBy(doc.Id, msgDuplicidade, doc.StatusEnum);
                    }
                    throw new Exception(msgDuplicidade);
                }
            }

            if (alterarItemNoCatalogo)
            {
                var catalogosDistinct = catalogItems.Distinct(c => c["Substitute"]);

                catologoItens = catalogosDistinct.ToList();
            }
            else
            {
                catologoItens = catalogItems;
            }
        }

        /// <summary>
        /// Blank values are dropped, then MaxLength(SUPPCATNUM_MAX_LENGTH) is applied so the values
        /// match what FillSuppCatNum stores.
        /// </summary>
        public Dictionary<string, List<Item>> GetBySuppCatNum(string pCompanyDb, bool naoProcurarProdutoInativo, params string[] suppCatanums)
        {
            var itens = suppCatanums.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.MaxLength(SUPPCATNUM_MAX_LENGTH)).ToArray();

            var pesquisarPorItem = GetByItemFildName(pCompanyDb, Item.FieldsName.SuppCatNum, naoProcurarProdutoInativo, itens);

            return pesquisarPorItem;
        }

        /// <summary>
        /// Exact match through IN, so names must equal the stored ItemName value for value.
        /// </summary>
        public Dictionary<string, List<Item>> GetByItemName(string pCompanyDb, bool naoProcurarProdutoInativo, params string[] itenNames)
        {
            var itens = itenNames.Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();

            var pesquisarPorItem = GetByItemFildName(pCompanyDb, Item.FieldsName.ItemName, naoProcurarProdutoInativo, itens);

            return pesquisarPorItem;
        }

        /// <summary>
        /// fieldName must resolve in item.Collumns, which also holds the added tax EAN field. Empty
        /// values return an empty dictionary without running a query. Result keys are the stored
        /// column values, grouped by GetString.
        /// </summary>
        private static Dictionary<string, List<Item>> GetByItemFildName(string companyDb, string fieldName, bool naoProcurarProdutoInativo, params string[] values)
        {
            if (values.IsEmpty())
                return new Dictionary<string, List<Item>>();

            var item = new Item(companyDb);

            var query = new TableQuery(item, false);

            query.Fields.Add(_fieldCodEanTrib);
            // Adding the field to the item's columns lets Collumns["U_TX_CodEANTrib"] resolve when
            // GetByCodBarTrib searches on it.
            item.Collumns.Add(_fieldCodEanTrib);

            query.Where.Add(new QueryParam(item.Collumns[fieldName], eCondition.In, values));

            if (naoProcurarProdutoInativo)
            {
                // When requested, only items with validFor = Yes are returned.
                query.Where.Add(new QueryParam(item.Collumns["validFor"], YesNoClass.ToYesNoString(eYesNo.Yes)));
            }

            var select = item.FillCollection<Item>(query, (reader, item1) =>
            {
                // Each loaded item gets a new TableAdapterField built from the static definition,
                // holding that row's tax EAN read by name.
                var field = new TableAdapterField(_fieldCodEanTrib);
                item1.Collumns.Add(field);
                field.Value = reader.Field<string>(field.Name);
            }).GroupBy(c => c.Collumns[fieldName].GetString()).ToDictionary(c => c.Key, d => d.ToList());

            return select;
        }

        public int contadorInsert = 0;

        /// <summary>
        /// Applies barcode, name, optional supplier catalog number, NCM and tax classification in a
        /// single DI Update. The outer ConnTrans wraps the one that Update opens.
        /// </summary>
        internal void UpdateItem(int companyId, ImportLine importLine, bool suppCatEnabled)
        {
            using (var trans = new ConnTrans())
            {
                if (suppCatEnabled)
                {
                    Update(companyId, importLine, FillCodeBar, FillItemName, FillSuppCatNum, FillNcmItem, FillClassTrib);
                }
                else
                {
                    Update(companyId, importLine, FillCodeBar, FillItemName, FillNcmItem, FillClassTrib);
                }

                trans.Commit();
            }
        }

        internal void UpdateCodAnvisa(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillCodeAnvisa);
        }

        internal void UpdateDescription(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillItemName);
        }

        internal void UpdateCodeBars(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillCodeBar);
        }

        internal void UpdateSuppCatNum(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillSuppCatNum);
        }

        public void UpdateNcmItem(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillNcmItem);
        }

        public void UpdateClassTrib(int companyId, ImportLine importLine)
        {
            Update(companyId, importLine, FillClassTrib);
        }

        /// <summary>
        /// An empty or null classification leaves the existing user field value unchanged.
        /// </summary>
        private void FillClassTrib(Items items, ImportLine importLine)
        {
            if (!string.IsNullOrEmpty(importLine.cClassTrib))
            {
                FillUserField(items.UserFields, "TX_cclasstr", importLine.cClassTrib);
            }

            if (!string.IsNullOrEmpty(importLine.cClassTribReg))
            {
                FillUserField(items.UserFields, "TX_cclasstrreg", importLine.cClassTribReg);
            }
        }

        /// <summary>
        /// -1 marks "no NCM", and the item's current NCMCode is kept.
        /// </summary>
        private void FillNcmItem(Items items, ImportLine importLine)
        {
            if(importLine.NcmId != -1)
            {
                items.NCMCode = importLine.NcmId;
            }
        }

        /// <summary>
        /// Loads the item by importLine.ItemCode and runs the fill actions in order before a single
        /// Update. A non-zero result throws through ThrowLastError, so Commit is not reached.
        /// </summary>
        private void Update(int companyId, ImportLine importLine, params Action<Items, ImportLine>[] fill)
        {
            using (var trans = new ConnTrans())
            {
                var company = companyId.Connect();

                var items = company.GetSboItem(importLine.ItemCode);

                foreach (var act in fill)
                {
                    act(items, importLine);
                }

                if (items.Update() != 0)
                    company.ThrowLastError("Erro ao atualizar dados do item");

                trans.Commit();
            }
        }

        /// <summary>
        /// A null code leaves the field unchanged, but an empty string is written.
        /// </summary>
        private void FillCodeAnvisa(Items items, ImportLine importLine)
        {
            FillUserField(items.UserFields, "TX_CodAnvi", importLine.CdAnvisa);
        }

        /// <summary>
        /// The EAN is assigned as given, without a blank check.
        /// </summary>
        private void FillCodeBar(Items items, ImportLine importLine)
        {
            items.BarCode = importLine.Ean;
        }

        private void FillItemName(SAPbobsCOM.Items tems, ImportLine line)
        {
            // The description is passed through MaxLength(100) before it is assigned.
            tems.ItemName = line.xProd.MaxLength(ITEM_MAX_LENGTH);
        }

        private void FillSuppCatNum(SAPbobsCOM.Items items, ImportLine importLine)
        {
            // Uses the same 50 limit that the substitute lookups apply, so the stored value can be
            // found again.
            items.SupplierCatalogNo = importLine.cProd.MaxLength(SUPPCATNUM_MAX_LENGTH);
        }

        /// <summary>
        /// Returns true when cProd is linked, or becomes linked, to importLine.ItemCode for the
        /// card code. If cProd already exists under another item, it returns false and inserts
        /// nothing.
        /// </summary>
        internal bool AddAlternateCatNumIfDosentExsits(int docReceivedId, int companyId, string companyDb, ImportLine importLine,
            bool naoProcurarProdutoInativo = false)
        {
            bool result = false;

            //fazemos isso para poder verificar se já não existe o substitute

            var dic = GetByCatalogBySubstititute(companyDb, importLine.CardCode, naoProcurarProdutoInativo, companyId,docReceivedId, false, importLine.cProd);

            // Any existing key stops the insert. Example: the entry points to an inactive item
            // while inactive items are skipped; the key maps to an empty list, so the result is
            // false.
            if (dic.Count > 0)
            {
                // Item codes are compared ignoring case.
                return dic.SelectMany(c => c.Value).Any(c => string.Equals(c.ItemCode, importLine.ItemCode, StringComparison.OrdinalIgnoreCase));
            }

            using (var trans = new ConnTrans())
            {
                var company = companyId.Connect();

                var ncat = company.CreateSboAlternateCatNum();

                // Checked after connecting and creating the catalog object, and before any field
                // is set.
                if (string.IsNullOrEmpty(importLine.CardCode)) throw new Exception("Fornecedor não vinculado!");

                ncat.CardCode = importLine.CardCode;

                ncat.ItemCode = importLine.ItemCode;

                // Cut to the same 50 limit used by the lookup above, so a later call finds this
                // entry.
                ncat.Substitute = importLine.cProd.MaxLength(SUPPCATNUM_MAX_LENGTH);

                if (ncat.Add() != 0)
                    company.ThrowLastError("Erro ao inserir o N° do Catálogo do Item");

                trans.Commit();

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reads the stored item links for the entity, access key and supplier codes, then loads
        /// those items by ItemCode. The result is keyed by CodigoDoItem, and ToDictionary throws if
        /// two rows share one.
        /// </summary>
        public Dictionary<string, List<Item>> GetByChaveAcesso(int entidadeId, string companyDb, string chaveNfe, bool naoProcurarProdutoInativo, string[] cProds)
        {
            var tableAdap = DBInvOne.CreateObject<ItemByChaveAcesso>();

            var query = new TableQuery(tableAdap, false);

            query.Where.Add(new QueryParam(tableAdap.Collumns[ItemByChaveAcesso.FieldsName.EntityId], entidadeId));
            query.Where.Add(new QueryParam(tableAdap.Collumns[ItemByChaveAcesso.FieldsName.ChaveNfe], chaveNfe));
            query.Where.Add(new QueryParam(tableAdap.Collumns[ItemByChaveAcesso.FieldsName.CodigoDoItem], eCondition.In, cProds));

            List<ItemByChaveAcesso> filliAllTableAdapters = tableAdap.FillCollection<ItemByChaveAcesso>(query);

            var pesquisarPorItem = GetByItemFildName(companyDb, Item.FieldsName.ItemCode, naoProcurarProdutoInativo,
                filliAllTableAdapters.Select(c => c.ItemCode).ToArray());

            // A stored link whose item is missing or inactive maps to an empty list instead of
            // being dropped.
            return filliAllTableAdapters.ToDictionary(c => c.CodigoDoItem, d => pesquisarPorItem.TryGetValue(d.ItemCode, out List<Item> item) ? item : new List<Item>());
        }

        /// <summary>
        /// Prefixes "U_" to the name and skips null values. A COM error is rethrown with a message
        /// asking to restart SAP; any other error asks to check that the field exists.
        /// </summary>
        private static void FillUserField(UserFields userFields, string userField, object value)
        {
            try
            {
                if (value != null)
                {
                    userFields.Fields.Item("U_" + userField).Value = value;
                }
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                throw new Exception(
                    "Erro ao tentar atribuir o campo [" + userField + "] " +
                    "é possível que o campo tenha sido criado recentemente. " +
                    "Por favor, reinicie o SAP.", exc);
            }
            catch (Exception exc)
            {
                throw new Exception("Erro ao tentar atribuir o campo [" + userField + "] " +
                    "verifique se o campo de usuário existe.", exc);
            }
        }

        /// <summary>
        /// Creates the item from converter XML inside the "default" TransManager transaction, which
        /// commits only at Complete. The lot-management value comes from the partner's user field,
        /// and only when that field exists and the document has a card code; otherwise it stays
        /// empty.
        /// </summary>
        internal bool AddItem(IXmlDet prod, CompanySource company, ReceiptSetting receiptSetting, DocReceived docReceved)
        {
            try
            {
                using (var shadow = Nampula.DI.TransManager.GetTrans("default", true))
                {
                    var sboCompany = company.Id.Connect();
                    var item = sboCompany.GetSboItem();

                    string admPorLote = string.Empty;

                    if (VerificarExisteCampoUserNaTabela(company.CompanyDb) && !string.IsNullOrEmpty(docReceved.CardCode))
                    {
                        admPorLote = _settService.GetUserFieldValue("U_TX_ItemAdmPorLote", company.CompanyDb, BusinessPartner.Definition.TableName, docReceved.CardCode);
                    }

                    var strXmlItem = _conversorDeXml.ObterXmlDoItem(prod, company, receiptSetting, docReceved.IsOutput, admPorLote);

                    item.Browser.ReadXml(strXmlItem, 0);

                    if (item.Add() != 0)
                        sboCompany.ThrowLastError("Erro ao inserir Item");

                    // GetNewObjectKey returns the code of the item just added, which the catalog
                    // entry needs.
                    string codeNew = sboCompany.GetNewObjectKey();

                    // Catalog errors are caught inside CadastrarCataloPn, so they do not stop
                    // Complete.
                    CadastrarCataloPn(sboCompany, codeNew, docReceved, prod, receiptSetting);

                    shadow.Complete();

                    return true;
                }
            }
            catch(Exception exc)
            {
                // Rethrows with the same message, keeping the original as the inner exception.
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Adds the partner catalog entry for the new item. It is skipped when the setting is off,
        /// for output documents, or when the (item, card, cProd) key already exists. Every error,
        /// including a missing card code, goes to the log and the document history instead of being
        /// thrown.
        /// </summary>
        private void CadastrarCataloPn(SAPbobsCOM.Company company, string itemCode, DocReceived docReceved, IXmlDet prod, ReceiptSetting receiptSetting)
        {
            try
            {
                if (!receiptSetting.CadastrarItemNoCatalogDoPn || docReceved.IsOutput) return;

                var ncat = company.CreateSboAlternateCatNum();

                if (string.IsNullOrEmpty(docReceved.CardCode)) throw new Exception("Fornecedor não vinculado!");

                // The key check uses the raw cProd, without the 50-character limit applied by the
                // lookups.
                if (ncat.GetByKey(itemCode, docReceved.CardCode, prod.cProd))
                {
                    return;
                }

                var strNcatXml = _conversorDeXml.ObterXmlDoCatalogo(prod, itemCode, docReceved.CardCode);

                ncat.Browser.ReadXml(strNcatXml, 0);

                if (ncat.Add() != 0)
                    company.ThrowLastError("Erro ao inserir o N° do Catálogo do Item");
            }
            catch (Exception exc)
            {
                var msgErro = "Erro ao inserir catálogo do parceiro. " +
                                         "Erro: " + exc.Message;

                LOG.ErrorFormat(msgErro, exc);

                _histStore.AddHistoricBy(docReceved.Id, msgErro, docReceved.StatusEnum);
            }
        }

        /// <summary>
        /// Checks that the business partner table has the TX_ItemAdmPorLote user field before
        /// AddItem reads it.
        /// </summary>
        private bool VerificarExisteCampoUserNaTabela(string pCompanyDb)
        {
            var _taxStore = new TaxStore();
            var table = BusinessPartner.Definition.TableName;
            var campo = "TX_ItemAdmPorLote";
            return _taxStore.ExisteTabelaUser(pCompanyDb, table, campo);
        }

        /// <summary>
        /// Returns the raw OSCN rows whose Substitute matches the merged codes for the card code.
        /// Unlike GetByCatalogBySubstititute, it does no duplicate check, so one Substitute may
        /// appear in several rows.
        /// </summary>
        public List<DataRow> ObterCatalogoParceiro(string pCompanyDb, string cardCode, ReceiptSetting receiptSetting, params string[] itemCode)
        {
            var naoProcurarInativo = receiptSetting.NaoProcurarProdutoInativo;

            string sql = string.Empty;

            var itensMerge = GetItemCodesMerged(itemCode, SUBSTITUTE_MAX_LENGTH);

            if (itensMerge.IsEmpty())
                return new List<DataRow>();

            string catalogItensList = string.Join(",", itensMerge.Select(c => "'" + c.Replace("'", "''") + "'").ToArray());

            var cardCodeSql = cardCode?.Replace("'", "''");

            // Joining OITM keeps only catalog rows whose item has validFor = 'Y'.
            if (naoProcurarInativo)
            {
                 sql = Nampula.DI.Connection.Instance.IsHana
                    ? $@"Select T0.""ItemCode"", T0.""Substitute"" From ""{pCompanyDb}"".""OSCN"" T0 " +
                         $@"INNER JOIN ""{pCompanyDb}"".""OITM"" T1 ON T1.""ItemCode"" = T0.""ItemCode"" " +
                         $@"Where T0.""CardCode"" = '{cardCodeSql}' And T0.""Substitute"" In ({catalogItensList}) " +
                         $@"And T1.""validFor"" = 'Y'"
                    : $@"Select T0.ItemCode, T0.Substitute From [{pCompanyDb}]..OSCN T0 with(nolock) " +
                         $@"INNER JOIN [{pCompanyDb}]..OITM T1 with(nolock) ON T1.ItemCode = T0.ItemCode " +
                         $@"Where T0.CardCode = '{cardCodeSql}' And T0.Substitute In ({catalogItensList}) " +
                         $@"And T1.validFor = 'Y'";

            }
            else
            {
                sql = Nampula.DI.Connection.Instance.IsHana
                    ? $@"Select ""ItemCode"", ""Substitute"" From ""{pCompanyDb}"".""OSCN"" T0  " +
                         $@"Where T0.""CardCode"" = '{cardCodeSql}' And T0.""Substitute"" In ({catalogItensList})"
                    : $@"Select ItemCode, Substitute From [{pCompanyDb}]..OSCN T0 with(nolock) " +
                         $@"Where T0.CardCode = '{cardCodeSql}' And T0.Substitute In ({catalogItensList})";
            }
            var catalogItens = Nampula.DI.Connection.Instance.SqlServerQuery(sql).AsEnumerable();

            return catalogItens.ToList();

        }

        /// <summary>
        /// Same as ObterCatalogoParceiro, but it filters on OSCN.ItemCode. The codes still go
        /// through GetItemCodesMerged with the substitute limit of 50.
        /// </summary>
        public List<DataRow> ObterCatalogoParceiroPorItemCode(string pCompanyDb, string cardCode, ReceiptSetting receiptSetting, params string[] itemCode)
        {
            var itensMerge = GetItemCodesMerged(itemCode, SUBSTITUTE_MAX_LENGTH);

            if (itensMerge.IsEmpty())
                return new List<DataRow>();

            string catalogItensList = string.Join(",", itensMerge.Select(c => "'" + c.Replace("'", "''") + "'").ToArray());

            var cardCodeSql = cardCode?.Replace("'", "''");

            string sql = string.Empty;

            // Inactive items are excluded through the OITM join only when the receipt setting asks
            // for it.
            if (receiptSetting.NaoProcurarProdutoInativo)
            {
                sql = Nampula.DI.Connection.Instance.IsHana
                    ? $@"Select T0.""ItemCode"", T0.""Substitute"" From ""{pCompanyDb}"".""OSCN"" T0 " +
                         $@"INNER JOIN ""{pCompanyDb}"".""OITM"" T1 ON T1.""ItemCode"" = T0.""ItemCode"" " +
                         $@"Where T0.""CardCode"" = '{cardCodeSql}' And T0.""ItemCode"" In ({catalogItensList}) " +
                         $@"And T1.""validFor"" = 'Y'"
                    : $@"Select T0.ItemCode, T0.Substitute From [{pCompanyDb}]..OSCN T0 with(nolock) " +
                         $@"INNER JOIN [{pCompanyDb}]..OITM T1 with(nolock) ON T1.ItemCode = T0.ItemCode " +
                         $@"Where T0.CardCode = '{cardCodeSql}' And T0.ItemCode In ({catalogItensList}) " +
                         $@"And T1.validFor = 'Y'";

            }
            else
            {
                sql = Nampula.DI.Connection.Instance.IsHana
                    ? $@"Select ""ItemCode"", ""Substitute"" From ""{pCompanyDb}"".""OSCN"" T0 " +
                         $@"Where T0.""CardCode"" = '{cardCodeSql}' And T0.""ItemCode"" In ({catalogItensList})"
                    : $@"Select ItemCode, Substitute From [{pCompanyDb}]..OSCN T0 with(nolock) " +
                         $@"Where T0.CardCode = '{cardCodeSql}' And T0.ItemCode In ({catalogItensList})";
            }
            var catalogItens = Nampula.DI.Connection.Instance.SqlServerQuery(sql).AsEnumerable();

            return catalogItens.ToList();

        }
    }
}
