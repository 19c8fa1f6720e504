/*
 * Resolves the ERP business partner and the items for a received fiscal document parsed from XML,
 * and records each outcome in the document's history. TrySetPartner runs a chain of partner
 * lookups: tax id, a CARDCODE tag, name, stored card code and exporter code. If nothing is found
 * it can create the partner from the party that GetEmitterBy picks out of the XML. GetEmitterBy
 * builds a Receiver from the emitter, recipient or taker fields and then fills in CNAE, country
 * and county ids from the company database. CadastrarItem matches each XML detail line to an item
 * and can insert missing ones. TrySetPartner keeps the receipt settings in the shared
 * _receiptSetting field, and GetDddPhone keeps the entity in _entidade.
 */
using Nampula.DI.B1;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Countries;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.CTeOS300;
using InvoiceOne.DI.Processes;
using System.Security.Cryptography;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Utilizado para atribui o Sn_parceiro em DocReceived pesquisando sempre existências de duplicidades, para se atualizar apenas o sn_parceiro quando for emissão propria
        /// </summary>
        public bool TrySetPartner(CompanySource company, DocReceived docReceved, InOrOutEnum inOrOut = InOrOutEnum.Entrada,
            string cardCodeExportador = "", bool throwErrorIfDuplicatedCardCode = true)
        {
            ///metodo para validar se a xml é nfe/cte/nota de serviço para validar se o fornecedor do xml existe, caso não exista realizar a criação caso ajuste esteja inativo
            XmlTypeEnum[] xmlValidType = {
                XmlTypeEnum.Nfe400,
                XmlTypeEnum.Cte400,
                XmlTypeEnum.Cte300,
                XmlTypeEnum.Nfcom
            };

            // This shared field is overwritten on every call and is read by the later steps of
            // this method, so it always holds the settings of the company from the latest call.
            _receiptSetting = GetRecepitSettingOrEmpty(company.Id);

            // The XML is loaded once here, and its ObsCont pairs feed the card code tag lookup
            // below.
            IXml xmlProc = GetXmlProc(docReceved);
            // The first lookup uses the card type derived from the document and its TaxId, passing
            // the DesconsiderarPnInativo flag through. Each later step may replace partner, so the
            // last lookup that runs decides the result.
            var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved), docReceved.TaxId, _receiptSetting.DesconsiderarPnInativo);
            var foundPartner = partner != null;

            #region Busca por n° PN no xml após todos os metodos de busca
            // When enabled, a CARDCODE pair in ObsCont overrides the tax id match. If the tag is
            // absent or empty, partner keeps its earlier value, and foundPartner is recomputed
            // either way.
            if (_receiptSetting.ProcurarPnPorTagTexto)
            {
                if (!xmlProc.ObsCont.IsEmpty())
                {
                    var cardCode = ObterCardCodeByTag(xmlProc.ObsCont);
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        // If the tagged code does not exist, partner becomes null even when the
                        // tax id lookup had found one.
                        partner = _partnerService.GetPartnerByCardCode(company.CompanyDb, cardCode);
                    }
                }

                foundPartner = partner != null;
            }
            #endregion

            // For import or export documents, a search by the document's CardName runs only when
            // nothing has been found so far.
            if (docReceved.ImportOrExport && !foundPartner)
            {
                partner = _partnerService.GetPartnerByName(company.CompanyDb, GetCardType(docReceved),
                    docReceved.CardName);
                foundPartner = partner != null;
            }

            #region throw error por PN duplicado encontrado realizar tratativa
            // This runs only when the caller allows it, the setting asks for manual selection and
            // a partner was found. It then counts every partner registered under the same tax id.
            if (throwErrorIfDuplicatedCardCode && _receiptSetting.SelecaoManualFornecedorDuplicado & foundPartner)
            {
                var listOfCardCodes =
                    _partnerService.GetPartnerListCount(company.CompanyDb, GetCardType(docReceved), docReceved.TaxId);
                // Example: two partners share the tax id. Both codes are written to history and
                // the method returns false without touching CardCode, which leaves the choice to
                // the user.
                if (listOfCardCodes.Count > 1)
                {
                    var cardCodes = string.Join(", ", listOfCardCodes.Select(x => x));
                    var historic =
                        $"Parametro para selecionar manualmente caso encontre mais de um PN para {docReceved.TaxId}. PNs encontrados: [{cardCodes}]";

                    _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);

                    foundPartner = false;
                    return foundPartner;
                }
            }
            #endregion

            // For model "65" documents, the fallback is the card code already stored on the
            // document.
            if (!foundPartner && docReceved.Modelo == "65")
            {
                partner = _partnerService.GetPartnerByCardCode(company.CompanyDb, docReceved.CardCode);
                foundPartner = partner != null;
            }

            // A non-empty exporter card code replaces any earlier result, even a successful one,
            // and marks the document as own issue when it exists. If it does not exist,
            // foundPartner becomes false and the auto-creation step below may run.
            if (!string.IsNullOrEmpty(cardCodeExportador))
            {
                partner = _partnerService.GetPartnerByCardCode(company.CompanyDb, cardCodeExportador);
                foundPartner = partner != null;

                if (foundPartner)
                {
                    docReceved.DocDiEmiPropria = true;
                }
            }

            // Automatic creation happens only when nothing was found, the setting allows it, and
            // the XML type is one of the four in xmlValidType.
            if (!foundPartner && _receiptSetting.CadastrarPnXmlAutomatico && xmlValidType.Contains(docReceved.XmlTypeEnum))
            {
                // GetEmitterBy chooses which XML party becomes the new partner, based on the
                // document type and its direction.
                Receiver receiver = GetEmitterBy(docReceved);
                try
                {
                    // A creation failure is written to history and not rethrown. The lookup below
                    // decides the result either way.
                    _partnerService.AddPatnerBussiness(company, receiver, inOrOut, ObterCamposDeUsuarios(receiver.Xml));
                }
                catch (Exception ex)
                {
                    string historic = "Não foi possível cadastrar novo parceiro. Erro: " + ex.Message;
                    _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
                }

                // This lookup passes false instead of the DesconsiderarPnInativo setting used by
                // the first search.
                partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved), docReceved.TaxId, false);
                foundPartner = partner != null;

                if (foundPartner)
                {
                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound, $"O parceiro de negócio {partner.CardName} com CNPJ/CPF {docReceved.TaxId} foi cadastrado com sucesso!");
                }
            }

            #region Dados do PN existente

            // With the setting on, a found partner can still be rejected by its validity fields.
            // ValidarPnInativo also sets the status to DataNotFound when that happens.
            if (_receiptSetting.DesconsiderarPnInativo & foundPartner)
            {
                foundPartner = ValidarPnInativo(docReceved, partner, foundPartner);
            }

            // The document's CardCode and CardName are overwritten only on success. On failure
            // they keep whatever values they already held.
            if (foundPartner)
            {
                docReceved.CardCode = partner.CardCode;
                docReceved.CardName = partner.CardName;
            }
            #endregion

            return foundPartner;
        }

        /// <summary>
        /// ObsCont holds (name, value) pairs, and the first pair whose name is exactly "CARDCODE"
        /// supplies the value. With no match, FirstOrDefault yields the default tuple, so Item2 is
        /// null, which the caller treats as not found.
        /// </summary>
        private string ObterCardCodeByTag(List<(string, string)> obsCont)
        {
            return obsCont.FirstOrDefault(c => c.Item1 == "CARDCODE").Item2;
        }

        /// <summary>
        /// A validFrom or validTo equal to DateTime.MinValue counts as open-ended. Otherwise each
        /// date goes through the IsSmallDateTimeNow or IsGreaterTimeNow extension. The partner is
        /// rejected when validFor is not Yes or when either date check fails. Example: validFor Yes
        /// with both dates at MinValue gives minDate and maxDate both true, so foundPartner is
        /// returned unchanged.
        /// </summary>
        private bool ValidarPnInativo(DocReceived docReceved, BusinessPartner partner, bool foundPartner)
        {
            bool MinDate(DateTime x) => x == DateTime.MinValue;

            var minDate = MinDate(partner.validFrom) || partner.validFrom.IsSmallDateTimeNow();
            var maxDate = MinDate(partner.validTo) || partner.validTo.IsGreaterTimeNow();

            var isValid = partner.validFor == eYesNo.Yes;
            // The expression is equivalent to !isValid || !minDate || !maxDate.
            var isInValid = !isValid || (isValid && !minDate) || (isValid && !maxDate);
            if (isInValid)
            {
                UpdateStatus(docReceved, DocReceivedStatusEnum.DataNotFound, $"O parceiro de negócio {partner.CardName} com CNPJ/CPF " +
                    $"{docReceved.TaxId} foi encontrado mas se encontra como inativo no SAP, ative-o novamente para que" +
                    $" haja vinculo com o documento.");
                foundPartner = false;
            }

            return foundPartner;
        }

        /// <summary>
        /// Loads the matching candidates for all XML lines at once, then builds an ImportLine for
        /// each line and tries to match it. When no match is found and DeveIncluirOItemNoSap allows
        /// it, the item is inserted and searched again for that line only. Any exception stops the
        /// remaining lines and is written to history as a single entry.
        /// </summary>
        public void CadastrarItem(DocReceived docReceved, bool ehManual)
        {
            CompanySource company = GetCompanyBy(docReceved.CompanyId);
            IXml xmlProc = GetXmlProc(docReceved);
            ReceiptSetting receiptSetting = GetRecepitSettingOrEmpty(company.Id);
            try
            {
                var xmlDet = xmlProc.Det;
                // The search receives the document's current CardCode and KeyNfe along with the
                // inactive-product setting.
                var itens = LoadAllItens(company,
                                        SearchItemsAllMethods,
                                        docReceved.CardCode,
                                        docReceved.KeyNfe,
                                        xmlDet,
                                        receiptSetting.NaoProcurarProdutoInativo,
                                        docReceved.Id);

                // Holds the cProd codes inserted during this call. It is passed to ExistsItem for
                // every later line.
                List<string> itemsAdded = new List<string>();
                foreach (var xmlProcDet in xmlDet)
                {
                    ImportLine importLine = new()
                    {
                        ObjType = (eDocumentObjectType)docReceved.DocTypeId
                    };

                    // Gross value is quantity times unit price. Example: qCom 10 and vUnCom 5 give
                    // vBruto 50. With vProd 50 and a discount of 5, vDesc = 50 - (50 - 5) = 5.
                    var vBruto = xmlProcDet.qCom * xmlProcDet.vUnCom;
                    var vDesc = vBruto - (xmlProcDet.vProd - xmlProcDet.vDesc);
                    PreencherPercentualDeDesconto(vBruto, vDesc, receiptSetting.DesconsiderarDescontoNaLinhaDoItem);

                    importLine.cProd = xmlProcDet.cProd;
                    // The description is cut to 100 characters through the MaxLength extension.
                    importLine.xProd = xmlProcDet.xProd.MaxLength(100);
                    importLine.CardCode = docReceved.CardCode;
                    importLine.Ean = xmlProcDet.cEAN;
                    importLine.EanTrib = xmlProcDet.cEANTrib;
                    importLine.Ncm = xmlProcDet.NCM;
                    // NCM codes for every detail line are loaded, and TryGetNcm matches the
                    // current line's NCM against them.
                    var ncmsCodes = LoadAllNcmsCodes(company, xmlDet.Select(c => c.NCM).ToArray());
                    string validacaoNcm = string.Empty;
                    TryGetNcm(importLine, ncmsCodes);

                    bool foundItem = false;

                    LOG.DebugFormat("Methodo de Busca : [{0}] para o produto [{1}:{2}]", importLine.cProd, importLine.xProd);
                    // On a match, ExistsItem fills importLine, including ItemCode and Dscription,
                    // and returns the matched item through itemFound, which ValidarNcm then
                    // checks.
                    if (ExistsItem(itens, xmlProcDet, itemsAdded, importLine, out var itemFound))
                    {
                        validacaoNcm = ValidarNcm(receiptSetting, company.CompanyDb, itemFound, importLine);

                        LOG.DebugFormat("Item encontrado [{2}:{3}] : para o produto [{0}:{1}]", importLine.cProd, importLine.xProd, importLine.ItemCode, importLine.Dscription);
                        foundItem = true;
                    }

                    if (foundItem)
                    {
                        // Only manual runs report an item that already exists. Automatic runs log
                        // nothing for it.
                        if (ehManual)
                        {
                            var historic = $"O item {xmlProcDet.cProd} - {xmlProcDet.xProd} já existe na base de dados, caso não esteja encontrando " +
                                $"verifique se a parametrização de busca de produtos está correta nas configurações de recebimento";
                            _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
                        }
                    }
                    else if (DeveIncluirOItemNoSap(receiptSetting, foundItem, docReceved, ehManual))
                    {
                        // Only an insert reported as successful is added to itemsAdded.
                        if (InserirItemNoSap(xmlProcDet, company, receiptSetting, docReceved))
                        {
                            itemsAdded.Add(xmlProcDet.cProd);
                        }

                        // The search repeats for this single line so that a newly inserted item
                        // can be found. It runs even when InserirItemNoSap returned false.
                        var itensCadastrados = LoadAllItens(company,
                            SearchItemsAllMethods,
                            docReceved.CardCode,
                            docReceved.KeyNfe,
                            new[] { xmlProcDet },
                            receiptSetting.NaoProcurarProdutoInativo, docReceved.Id);

                        if (ExistsItem(itensCadastrados, xmlProcDet, itemsAdded, importLine, out itemFound))
                        {
                            validacaoNcm += ValidarNcm(receiptSetting, company.CompanyDb, itemFound, importLine);

                            LOG.DebugFormat("Item encontrado [{2}:{3}] : para o produto [{0}:{1}]", importLine.cProd, importLine.xProd, importLine.ItemCode, importLine.Dscription);
                            foundItem = true;
                            var historic = $"O item {importLine.ItemCode} foi cadastrado com sucesso para o produto {xmlProcDet.cProd} - {xmlProcDet.xProd}.";
                            _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
                        }

                        // If the second search also misses, a failure entry is written and the
                        // loop moves on to the next line.
                        if (!foundItem)
                        {
                            var historic = $"Não foi possível cadastrar o item {xmlProcDet.cProd} - {xmlProcDet.xProd}!";
                            _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure on any line ends the loop, and a single history entry is written for
                // the whole call.
                string historic = "Não foi possível cadastrar o item. Erro: " + ex.Message;
                _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
            }
        }

        /// <summary>
        /// Returns an empty string when there is nothing to report, or a message ending in a
        /// newline that callers append with +=. A null item and service-class items are skipped.
        /// </summary>
        public string ValidarNcm(ReceiptSetting receiptSetting, string companyDb, Item item, ImportLine importLine)
        {
            if (item == null)
                return string.Empty;

            if (item.ItemClass == ItemClassType.Services)
                return string.Empty;

            if (receiptSetting.ValidarCodigoNcm)
            {
                // Fetches the NCM registered for the item's NCMCode and compares it with the NCM
                // taken from the XML line.
                string exceptionNcm = _ncmService.GetNcmByItem(companyDb, item.NCMCode.To<string>());

                if (importLine.Ncm != exceptionNcm)
                {
                    bool validarPosicaoNcm = false;
                    // Position validation applies only when the item's MatType matches a
                    // TipoMaterial code registered for the settings' entity.
                    if (receiptSetting.ValidarPosicaoNcm)
                    {
                        var materialTypes = DBInvOne.GetAll<TipoMaterial>().Where(c => c.EntityId == receiptSetting.EntityId);

                        validarPosicaoNcm = materialTypes.Any(c => c.Codigo == item.MatType.To<int>());
                    }

                    if (validarPosicaoNcm)
                    {
                        // Under position validation only the first four characters must agree.
                        // Example: "84713012" and "84719012" share "8471", so no message is
                        // returned.
                        if (exceptionNcm.Substring(0, 4) != importLine.Ncm.Substring(0, 4))
                        {
                            var exception = $"O item do XML [{importLine.ItemCode}] com NCM [{importLine.Ncm}] é divergente do NCM do cadastro do item [{exceptionNcm}]\n";

                            return exception;
                        }
                    }
                    else
                    {
                        // Without position validation, any difference between the two NCMs
                        // produces the divergence message.
                        var exception = $"O item do XML [{importLine.ItemCode}] com NCM [{importLine.Ncm}] é divergente do NCM do cadastro do item [{exceptionNcm}]\n";

                        return exception;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles a user-triggered partner registration. It looks up the partner by tax id, then
        /// by name for import or export documents, then by the stored card code for model "65". If
        /// the partner exists, it links it only when the document has no CardCode yet. Otherwise,
        /// and only when the settings allow it, it creates the partner from the XML.
        /// </summary>
        public void CadastrarParceiro(DocReceived docReceved)
        {
            try
            {
                CompanySource company = _companyService.GetByKeyTaxOne(docReceved.CompanyId);

                var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved), docReceved.TaxId, false);
                // For import or export documents, the name search replaces the tax id result
                // without conditions.
                if (docReceved.ImportOrExport)
                {
                    partner = _partnerService.GetPartnerByName(company.CompanyDb,
                        GetCardType(docReceved), docReceved.CardName);
                }

                var foundPartner = partner != null;
                if (!foundPartner && docReceved.Modelo == "65")
                {
                    partner = _partnerService.GetPartnerByCardCode(company.CompanyDb, docReceved.CardCode);
                    foundPartner = partner != null;
                }

                if (foundPartner)
                {
                    string historic = $"O parceiro de negócio [{partner.CardCode}] - [{partner.CardName}] com CNPJ/CPF [{docReceved.TaxId}] " +
                               $"já existe na base de dados!";
                    _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);

                    // A document that already has a CardCode keeps it, even when it differs from
                    // the partner just found.
                    if (!string.IsNullOrEmpty(docReceved.CardCode))
                        return;

                    docReceved.CardCode = partner.CardCode;
                    docReceved.CardName = partner.CardName;

                    historic = $"Parceiro de negócio [{partner.CardCode}] - [{partner.CardName}] vínculado no documento.";
                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound, historic);
                    return;
                }

                // The settings are read directly by CompanyId. A missing row falls back to a new
                // ReceiptSetting instance.
                ReceiptSetting config = DBInvOne.GetByKey<ReceiptSetting>(docReceved.CompanyId) ?? new ReceiptSetting();

                if (!config.CadastrarPnXmlAutomatico)
                {
                    string historic = $"Não foi encontrada configurações de cadastro do parceiro na empresa [{company.Id}] - [{company.Name}]!";
                    _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
                    return;
                }

                Receiver receiver = GetEmitterBy(docReceved);

                // Creation uses the document's own InOrOut direction.
                _partnerService.AddPatnerBussiness(company, receiver, docReceved.InOrOut, ObterCamposDeUsuarios(receiver.Xml));

                // This search confirms the creation. If it finds nothing, neither the status nor
                // the history changes here.
                partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved), docReceved.TaxId, false);
                foundPartner = partner != null;

                if (foundPartner)
                {
                    docReceved.CardCode = partner.CardCode;
                    docReceved.CardName = partner.CardName;

                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound, $"O parceiro de negócio [{partner.CardCode}] - [{partner.CardName}] com CNPJ/CPF [{docReceved.TaxId}] " +
                                $"foi cadastrado com sucesso!");
                }
            }
            catch (Exception ex)
            {
                // This catch also covers failures in the company lookup and in GetEmitterBy.
                string historic = "Não foi possível cadastrar novo parceiro. Erro: " + ex.Message;
                _histStore.AddHistoricBy(docReceved.Id, historic, docReceved.StatusEnum);
            }
        }

        /// <summary>
        /// Builds the user-field values sent with a new partner. TX_IndFinal and TX_IndIEDest are
        /// added only when the XML value is non-empty, so the list can be empty.
        /// </summary>
        private List<ReceiptSettingUserField> ObterCamposDeUsuarios(IXml xml)
        {
            List<ReceiptSettingUserField> camposUser = new();

            if (!string.IsNullOrEmpty(xml.indFinal))
            {
                camposUser.Add(new ReceiptSettingUserField()
                {
                    UserFieldName = "TX_IndFinal",
                    UserFieldValue = xml.indFinal
                });
            }

            if (!string.IsNullOrEmpty(xml.DestIndIe))
            {
                camposUser.Add(new ReceiptSettingUserField()
                {
                    UserFieldName = "TX_IndIEDest",
                    UserFieldValue = xml.DestIndIe
                });
            }

            return camposUser;
        }

        /// <summary>
        /// For NfeDI400 XML without an access key, stores a user-field record named nNFDI for the
        /// company and XML type, with XPath set to the XML's Serial. It is persisted at once
        /// through Add().
        /// </summary>
        private void AdicionaNumNFDI(IXml xml, int companyId)
        {
            if (xml.XmlType == XmlTypeEnum.NfeDI400 && string.IsNullOrEmpty(xml.ChNFe))
            {
                var campoUsuario = DBInvOne.CreateObject<ReceiptSettingUserField>();
                campoUsuario.EntityId = companyId;
                campoUsuario.XmlTypeId = (int)xml.XmlType;
                campoUsuario.UserFieldName = "nNFDI";
                campoUsuario.XPath = xml.Serial.ToString();
                campoUsuario.Add();
            }
        }

        /// <summary>
        /// Loads the document by key, passing the label "Documento Recebido" to the lookup.
        /// </summary>
        public DocReceived GetDocReceivedBy(int docReceivedId)
        {
            return DBInvOne.GetByKey<DocReceived>(docReceivedId, "Documento Recebido");
        }

        /// <summary>
        /// Branch order matters: CTe-OS, then CTe, then NFC-e, then NfeDI, then output documents
        /// under the emitter setting, and finally the emitter for everything else. After any
        /// branch, the receiver is enriched with database ids and given the parsed XML.
        /// </summary>
        public Receiver GetEmitterBy(DocReceived docReceived)
        {
            CompanySource company = GetCompanyBy(docReceived.CompanyId);
            IXml xmlProc = GetXmlProc(docReceived);
            ///CTe é a versão com destinatario
            ///CTeOS 103 tem a mesma estrutura do CTe
            ///CTeOS300 na versao 3.00 tem o destinatario
            ///NfDi
            IXmlCte xmlProcCte = xmlProc as IXmlCte;
            IXmlCteOs xmlProcCteOs = xmlProc as IXmlCteOs;
            var isNfeDi = xmlProc.XmlType == XmlTypeEnum.NfeDI400;

            Receiver receiver = new Receiver();

            // This is true only when the XML implements IXmlCte and its type is a CTe.
            bool temDestinatario = xmlProcCte != null && xmlProcCte.XmlType.IsCte();
            if (xmlProcCteOs != null && xmlProcCteOs.XmlType.IsCte())
            {
                // For CTe-OS, an entry uses the emitter and an output uses the taker. Any other
                // InOrOut value leaves the empty Receiver.
                switch (docReceived.InOrOut)
                {
                    case InOrOutEnum.Entrada:
                        receiver = GetReceiverByEmit(docReceived, xmlProcCteOs);
                        break;
                    case InOrOutEnum.Saida:
                        receiver = GetReceiverByTomador(docReceived, xmlProcCteOs);
                        break;
                }
            }
            else if (temDestinatario)
            {
                if (docReceived.InOrOut == InOrOutEnum.Entrada)
                {
                    receiver = GetReceiverByEmit(docReceived, xmlProcCte);
                }

                // The taker flags are checked in sequence and each true one overwrites the
                // previous choice, so when several are set, the last one checked wins.
                if (docReceived.InOrOut == InOrOutEnum.Saida)
                {
                    if (xmlProcCte.IsTomadorExpeditor)
                    {
                        receiver = xmlProcCte.Expedidor;
                    }
                    if (xmlProcCte.IsTomadorRemetente)
                    {
                        receiver = xmlProcCte.Remetente;
                    }
                    if (xmlProcCte.IsTomadorRecebedor)
                    {
                        receiver = xmlProcCte.Recebedor;
                    }
                    if (xmlProcCte.IsTomadorDestinatario)
                    {
                        receiver = xmlProcCte.Destinatario;
                    }
                    if (xmlProcCte.IsTomadorOutros)
                    {
                        receiver = xmlProcCte.Outros;
                    }

                    // A chosen party may be null, so it is replaced by an empty Receiver. A blank
                    // BacenCode then defaults to "1058" and a blank CardCode to the document's
                    // CardCode.
                    receiver ??= new Receiver();
                    if (string.IsNullOrEmpty(receiver.BacenCode)) receiver.BacenCode = "1058";
                    if (string.IsNullOrEmpty(receiver.CardCode)) receiver.CardCode = docReceived.CardCode;
                }
            }
            else if (xmlProc.IsNfce)
            {
                // An NFC-e output uses the XML recipient when one is present and
                // ValidarClienteNfce is on. Otherwise it uses the configured default NFC-e
                // customer, which is also written onto the document.
                if (docReceived.IsOutput)
                {
                    ReceiptSetting receiptSetting = GetRecepitSettingOrEmpty(company.Id);

                    if (xmlProc.TemDestinatario && receiptSetting.ValidarClienteNfce)
                    {
                        receiver = GetReceiverByDest(docReceived, xmlProc);
                    }
                    else
                    {
                        receiver = ObterClienteNfce(docReceived);
                        docReceived.CardCode = receiver.CardCode;
                        docReceived.CardName = receiver.CardName;
                    }
                }
                else
                {
                    receiver = GetReceiverByEmit(docReceived, xmlProc);
                }
            }
            //Nfe de ajuste, reposição e recomplemento
            else if (isNfeDi)
            {
                receiver = GetReceiverByDest(docReceived, xmlProc);
            }
            else if (docReceived.IsOutput && IsGeneralSettingEmitter())
            {
                receiver = GetReceiverByDest(docReceived, xmlProc);
            }
            else
            {
                receiver = GetReceiverByEmit(docReceived, xmlProc);
            }

            // The enrichment runs for every branch. Xml is set last so that ObterCamposDeUsuarios
            // can read it from the receiver during creation.
            TryGetCnae(company, receiver);
            TryGetCountry(company, receiver);
            TryGetCounty(company, receiver);
            receiver.FormatNumber();
            receiver.FillAddrTypeByStreetIfNull();
            receiver.Xml = xmlProc;

            return receiver;
        }

        /// <summary>
        /// Builds a Receiver from the partner configured in ClienteNfce. The steps chain: fiscal
        /// ids by card code, the bill-to address named by ShipToDef, the county from that address's
        /// County as int, and the country from the county.
        /// </summary>
        private Receiver ObterClienteNfce(DocReceived docReceived)
        {
            ReceiptSetting receiptSetting = GetRecepitSettingOrEmpty(docReceived.CompanyId);
            CompanySource company = GetCompanyBy(docReceived.CompanyId);

            BusinessPartner partner = B1Helper.GetBusinessPartner(receiptSetting.ClienteNfce, company.CompanyDb);
            BusinessPartnerFiscalID fiscalId = B1Helper.GetBusinessPartnerFiscalId(partner.CardCode, company.CompanyDb);
            BusinessPartnerAddress businessPartnerAddress =
                B1Helper.GetBusinessPartnerAddress(partner.CardCode, partner.ShipToDef, eAdresType.atBillTo, company.CompanyDb);
            County county = B1Helper.GetCounty(businessPartnerAddress.County.To<int>(), company.CompanyDb);
            Country country = B1Helper.GetCountry(county.Country, company.CompanyDb);

            return new Receiver()
            {
                CardCode = partner.CardCode,
                CardName = partner.CardName,
                CardFName = partner.CardFName,
                Phone1 = partner.Phone1,
                AddrType = string.Empty,
                Street = businessPartnerAddress.Street,
                StreetNo = businessPartnerAddress.StreetNo,
                Building = businessPartnerAddress.Building,
                Block = businessPartnerAddress.Block,
                IbgeCode = county.IbgeCode,
                CountyName = county.Name,
                ZipCode = businessPartnerAddress.ZipCode,
                State = businessPartnerAddress.State,
                TaxId1 = fiscalId.TaxId1,
                TaxId3 = fiscalId.TaxId3,
                TaxId2 = fiscalId.TaxId2,
                BacenCode = country.Code,
                CountryName = country.Name,
                Cnae = String.Empty,
                TaxId0 = fiscalId.TaxId0,
                TaxId4 = fiscalId.TaxId4
            };
        }

        /// <summary>
        /// Maps the XML recipient fields. CardCode comes from the document, and Phone1 is copied as
        /// is with no area-code split. When the country is specified, the text "Item" is removed
        /// from DestcPais; otherwise BacenCode and CountryName stay empty.
        /// </summary>
        private static Receiver GetReceiverByDest(DocReceived docReceived, IXml xmlProc)
        {
            return new Receiver()
            {
                CardCode = docReceived.CardCode,
                CardName = xmlProc.DestName,
                CardFName = string.Empty,
                Phone1 = xmlProc.DestFone,
                AddrType = string.Empty,
                Street = xmlProc.DestLgr,
                StreetNo = xmlProc.DestNro,
                Building = xmlProc.DestCpl,
                Block = xmlProc.DestBairro,
                IbgeCode = xmlProc.DestcMun,
                CountyName = xmlProc.DestxMun,
                ZipCode = xmlProc.DestCep,
                State = xmlProc.DestUf,
                TaxId1 = xmlProc.DestIe,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = xmlProc.DestEmail,
                BacenCode = xmlProc.DestPaisSpecified ? xmlProc.DestcPais.Replace("Item", "") : string.Empty,
                CountryName = xmlProc.DestPaisSpecified ? xmlProc.DestxPais : string.Empty,
                Cnae = String.Empty,
                TaxId0 = xmlProc.DestCnpj,
                TaxId4 = xmlProc.DestCpf
            };
        }

        /// <summary>
        /// Maps the CTe-OS taker fields. BacenCode is always the fixed "1058", and CardCode comes
        /// from the document.
        /// </summary>
        private Receiver GetReceiverByTomador(DocReceived docReceived, IXmlCteOs xmlProc)
        {
            return new Receiver()
            {
                CardCode = docReceived.CardCode,
                CardName = xmlProc.TomaNome,
                CardFName = xmlProc.TomaNomeFant,
                Phone1 = xmlProc.TomaFone,
                AddrType = string.Empty,
                Street = xmlProc.TomaXLgr,
                StreetNo = xmlProc.TomaNro,
                Building = xmlProc.TomaXCompl,
                Block = xmlProc.TomaBairro,
                IbgeCode = xmlProc.TomaCMun,
                CountyName = xmlProc.TomaXMun,
                ZipCode = xmlProc.TomaCep,
                State = xmlProc.TomaUf,
                TaxId1 = xmlProc.TomaIe,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                BacenCode = "1058",
                CountryName = xmlProc.TomaXPais,
                Cnae = String.Empty,
                TaxId0 = xmlProc.TomaCnpj,
                TaxId4 = xmlProc.TomaCpf
            };
        }

        /// <summary>
        /// Maps the emitter fields, defaulting a blank country code to "1058". GetDddPhone then
        /// fills Phone1 and Phone2.
        /// </summary>
        private Receiver GetReceiverByEmit(DocReceived docReceived, IXml xmlProc)
        {
            Receiver receiver = new Receiver()
            {
                CardCode = docReceived.CardCode,
                CardName = xmlProc.EmitterName,
                CardFName = xmlProc.EmitterFant,
                AddrType = string.Empty,
                Street = xmlProc.EmitterLgr,
                StreetNo = xmlProc.EmitterNro,
                Building = xmlProc.EmitterCpl,
                Block = xmlProc.EmitterBairro,
                IbgeCode = xmlProc.EmittercMun,
                CountyName = xmlProc.EmitterxMun,
                ZipCode = xmlProc.EmitterCep,
                State = xmlProc.EmitterUf,
                TaxId1 = xmlProc.EmitterIe,
                TaxId3 = xmlProc.EmitterIm,
                TaxId2 = xmlProc.EmitterIest,
                BacenCode = string.IsNullOrEmpty(xmlProc.EmittercPais) ? "1058" : xmlProc.EmittercPais,
                CountryName = xmlProc.EmitterxPais,
                Cnae = xmlProc.EmitterCnae,
                TaxId0 = xmlProc.EmitterCnpj,
                TaxId4 = xmlProc.EmitterCpf,
            };

            GetDddPhone(docReceived, xmlProc, receiver);

            return receiver;
        }

        /// <summary>
        /// Splits EmitterFone into area code and number with DddPhonePartner and orders them by the
        /// entity's PartnerTelEnum. Any other value keeps the full number in Phone1 and an empty
        /// Phone2. With no phone it returns early and leaves both fields untouched. The entity is
        /// reloaded on every call into _entidade.
        /// </summary>
        private void GetDddPhone(DocReceived docReceived, IXml xmlProc, Receiver business)
        {
            if (string.IsNullOrEmpty(xmlProc?.EmitterFone))
                return;

            String emitterFone = xmlProc.EmitterFone;

            var (ddd, phone) = emitterFone.DddPhonePartner();
            string partnerPhone1 = string.Empty;
            string partnerPhone2 = string.Empty;

            _entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId, "Entidade");

            switch (_entidade.PartnerTelEnum)
            {
                case PartnerTelephoneEnum.Ddd_Numero:
                    partnerPhone1 = ddd;
                    partnerPhone2 = phone;
                    break;
                case PartnerTelephoneEnum.Numero_Ddd:
                    partnerPhone1 = phone;
                    partnerPhone2 = ddd;
                    break;
                default:
                    partnerPhone1 = emitterFone;
                    break;
            }

            business.Phone1 = partnerPhone1;
            business.Phone2 = partnerPhone2;
        }

        #region Metodos Auxiliares
        /// <summary>
        /// Returns true when the current general setting's EntityBy equals the emitter value.
        /// </summary>
        private static bool IsGeneralSettingEmitter()
        {
            return GeneralSetting.GetSettingCurrent().EntityBy == (int)EntityByEnum.emitter;
        }

        /// <summary>
        /// Looks up the county from the receiver through CountyStore. When nothing is found,
        /// CountyId becomes 0 and County becomes empty.
        /// </summary>
        private void TryGetCounty(CompanySource company, Receiver business)
        {
            var stor = new CountyStore();
            var county = stor.GetByIbgeCode(company.CompanyDb, business);
            if (county != null)
            {
                business.CountyId = county.AbsId;
                business.County = county.Code;
                return;
            }

            business.CountyId = 0;
            business.County = string.Empty;
        }

        /// <summary>
        /// When no country matches, CountryId falls back to the receiver's own BacenCode and
        /// CountryName keeps its current value, using empty strings for nulls.
        /// </summary>
        private void TryGetCountry(CompanySource company, Receiver business)
        {
            var stor = new CountryStore();
            var country = stor.GetByBacenCode(company.CompanyDb, business);

            business.CountryId = country != null ? country.Code : business?.BacenCode ?? string.Empty;
            business.CountryName = country != null ? country.Name : business?.CountryName ?? string.Empty;
        }

        /// <summary>
        /// When no CNAE matches, CnaeId becomes -1 and CnaeName becomes "Não Informado".
        /// </summary>
        private void TryGetCnae(CompanySource company, Receiver business)
        {
            CNAE cnae = _cneeService.GetByCode(company.CompanyDb, business.Cnae);
            if (cnae != null)
            {
                business.CnaeId = cnae.AbsId;
                business.CnaeName = cnae.Descrip;
                return;
            }

            business.CnaeId = -1;
            business.CnaeName = "Não Informado";
        }

        public CompanySource GetCompanyBy(int companyId)
        {
            return _companyService.GetByKey(companyId);
        }

        /// <summary>
        /// Pushes the receiver's fiscal ids to the partner service, then records a history message
        /// while keeping the current status.
        /// </summary>
        public void UpdateSboFiscalIds(DocReceived docReceived, Receiver partner)
        {
            _partnerService.UpdateFiscalIds(docReceived.CompanyId, partner);

            UpdateStatus(docReceived, docReceived.StatusEnum, $"Atualizado dados fiscais do parceiro de negócio.");
        }

        /// <summary>
        /// Updates or adds the ship-to address from the receiver, then records history while
        /// keeping the status.
        /// </summary>
        public void UpdateSboAdress(DocReceived docReceive, Receiver businessPartner)
        {
            _partnerService.UpdateOrAddShipToAddress(docReceive.CompanyId, businessPartner);

            UpdateStatus(docReceive, docReceive.StatusEnum, $"Atualizado endereço do parceiro de negócio.");
        }

        /// <summary>
        /// Updates the partner's name and phone from the receiver, then records history while
        /// keeping the status.
        /// </summary>
        public void UpdateSboNameAndPhone(DocReceived docReceive, Receiver businessPartner)
        {
            _partnerService.UpdateNameAndPhone(docReceive.CompanyId, businessPartner);

            UpdateStatus(docReceive, docReceive.StatusEnum, $"Atualizado o nome e o telefone do parceiro de negócio.");
        }

        /// <summary>
        /// Pushes all receiver data to the existing partner, then records history while keeping the
        /// status.
        /// </summary>
        public void UpdateSboAll(DocReceived docReceive, Receiver businessPartner)
        {
            _partnerService.UpdateAll(docReceive.CompanyId, businessPartner);

            UpdateStatus(docReceive, docReceive.StatusEnum, $"Atualizado todos os dados do parceiro de negócio existente no xml.");
        }

        /// <summary>
        /// Loads the document by id, builds the file name under path, and returns whatever
        /// WriteFile returns.
        /// </summary>
        public string SaveXmlIn(int docReceivedId, string path)
        {
            var docReceive = GetDocReceivedBy(docReceivedId);

            var filePath = ObterNomeDoArquivo(docReceive, path);
            var xmlFile = ObterArquivoXml(docReceive);

            return _fileService.WriteFile(filePath, xmlFile);
        }

        /// <summary>
        /// Writes either the cancellation XML or the document XML. When that content is empty, it
        /// returns an empty string and writes no file.
        /// </summary>
        public string SaveArquivoXml(DocReceived docReceived, bool ehVisualizarCancelamento)
        {
            var filePath = NomeDoArquivo(docReceived, ehVisualizarCancelamento);

            var arquivoXml = ehVisualizarCancelamento
                ? ObterXmlXCancelado(docReceived)
                : ObterArquivoXml(docReceived);

            if (string.IsNullOrEmpty(arquivoXml))
                return string.Empty;

            return _fileService.WriteFile(filePath, arquivoXml);
        }
        #endregion
    }
}
