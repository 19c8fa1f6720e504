/*
 * Builds the purchase document for a received XML. When the settings ask for it, it takes the
 * business partner address whose U_TX_IE value matches the emitter's IE and checks that address
 * against the base purchase order and the emitter data in the XML. The public GetDocForImport
 * loads the received record, company and parsed XML, builds the document, then runs the IE address
 * step, the batch-import data and the base-document existence check, in that order. The chosen
 * address code is shared through the _payToCode field: ObterEndercoPorIe clears it,
 * PreencherEndPorIe sets it, and ValidarEnderecoDoPedido compares it with the order's PayToCode.
 * Validation failures set the received record to Error status and throw either always or only when
 * validarEnderecoPedido is true, depending on the check.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Xmls;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.Extentiosn;
using System;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        #region Dependecies

        /// <summary>
        /// Returns the text of the first element named by setting.TagCte, or an empty string when
        /// there is no company, the XML is not a CT-e, the setting is off, or the tag is absent.
        /// Namespaces are removed before loading so that GetElementsByTagName can match the plain
        /// tag name given in the settings.
        /// </summary>
        private string GetIfExistTagForCte(String xmlString, CompanySource company, IXml xml,
            ReceiptSetting setting)
        {
            if (company == null || !xml.XmlType.IsCte()) return string.Empty;
            if (!setting.PreencherTagCte) return string.Empty;
            var xmlDoc = new XmlDocument();
            var xmlRealString = xmlString.RemoverNameSpaces();
            xmlDoc.LoadXml(xmlRealString);
            // The tag name is trimmed in both lookups, so stray spaces in the setting still match
            // the element.
            if (xmlDoc.GetElementsByTagName(setting.TagCte.Trim()).Count <= 0)
                return string.Empty;
            string valor = xmlDoc.GetElementsByTagName(setting.TagCte.Trim()).Item(0)?.InnerText ?? string.Empty;
            return valor;
        }


        /// <summary>
        /// Imports the same file a second time into the entity set in DuplicateXmlEntityId, using
        /// ImportSourceEnum.Pasta, but only when the company's receipt setting has DuplicateXml.
        /// Any failure, including one from the setting lookup, is rethrown with a fixed message,
        /// and the cause is kept as the inner exception.
        /// </summary>
        private void AddDuplicateReceived(string fileName, IXml xml, CompanySource company, string xmlString,
            InOrOutEnum inOrOut, string xmlSemFormat)
        {
            try
            {
                var setting = GetRecepitSettingOrEmpty(company.Id);
                if (!setting.DuplicateXml)
                    return;
                var entidade = GetCompanyBy(setting.DuplicateXmlEntityId);
                // The document object type is resolved for the duplicate entity, not for the
                // original company, so the two imports can produce different document types.
                var cfop = GetDocObjTo(fileName, entidade, inOrOut);
                AddBy(fileName, cfop, xml, entidade, xmlString, inOrOut, xmlSemFormat, ImportSourceEnum.Pasta);
            }
            catch (Exception ex)
            {
                throw new Exception("Não foi possível adicionar o arquivo de xml duplicado.", ex);
            }
        }

        #endregion Dependecies

        #region GetDocForImport

        /// <summary>
        /// Builds the document with the last argument set to true, where the public GetDocForImport
        /// passes false. It skips the IE address step, the batch data and the base-document check.
        /// xped receives the greatest xPed value across the XML's item lines, converted to a
        /// string.
        /// </summary>
        public Document ObterDocumento(int docReceivedId, ReceiptSetting settingReceiv, out string xped)
        {
            xped = string.Empty;
            var docReceived = GetDocReceivedBy(docReceivedId);
            var company = GetCompanyBy(docReceived.CompanyId);
            var xmlProc = GetXmlProc(docReceived);
            xped = xmlProc.Det.Max(c => c.xPed).To<string>();

            var doc = GetDocForImport(docReceived, settingReceiv, company, xmlProc, true);

            return doc;
        }


        /// <summary>
        /// The order matters here. The IE address step fills doc.PayToCode and _payToCode before
        /// the batch data is applied, and the base-document existence check runs last, so a missing
        /// order throws only after the address has been handled.
        /// </summary>
        public Document GetDocForImport(int docReceivedId, ReceiptSetting settingReceiv,
            bool validarEnderecoPedido = true, DadosDeImportacaoEmLote dadosDeImportacao = null)
        {
            var docReceived = GetDocReceivedBy(docReceivedId);
            var company = GetCompanyBy(docReceived.CompanyId);
            var xmlProc = GetXmlProc(docReceived);
            var doc = GetDocForImport(docReceived, settingReceiv, company, xmlProc, false);

            PreencherEndPorIe(settingReceiv, validarEnderecoPedido, company, doc, docReceived, xmlProc);

            PreencherDadosImportacaoEmLote(doc, company, dadosDeImportacao, settingReceiv, docReceived);

            ValidarExisteDocBase(xmlProc, settingReceiv, company, doc, docReceived);
            return doc;
        }

        /// <summary>
        /// This check is skipped for the three CT-e models or when ValidarExistenciaDocBase is off.
        /// Otherwise it needs a purchase order reached through the lines' BaseEntry values. Unlike
        /// the address checks, it marks the record as Error and throws whatever
        /// validarEnderecoPedido says.
        /// </summary>
        private void ValidarExisteDocBase(IXml xmlProc, ReceiptSetting settingReceiv, CompanySource company,
            Document doc, DocReceived docReceived)
        {
            var ehModeloCte = xmlProc.XmlType == XmlTypeEnum.Cte104 || xmlProc.XmlType == XmlTypeEnum.Cte300 ||
                              xmlProc.XmlType == XmlTypeEnum.CteOs300;
            if (!settingReceiv.ValidarExistenciaDocBase || ehModeloCte)
                return;
            var pedido = ObterDocumentoBase(settingReceiv, company, doc, docReceived);
            if (pedido != null)
                return;
            UpdateStatus(docReceived, DocReceivedStatusEnum.Error, "Não foi encontrado o documento base.");
            throw new Exception("Não foi encontrado o documento base.");
        }
        private void PreencherEndPorIe(ReceiptSetting settingReceiv, bool validarEnderecoPedido,
            CompanySource company, Document doc, DocReceived docReceived, IXml xmlProc)
        {
            // Nothing happens without the setting, a CardCode on the document and an emitter IE.
            // ObterEndercoPorIe repeats this same guard.
            if (!settingReceiv.IdentificarEnderecoPnPorIe || string.IsNullOrEmpty(doc.CardCode) || string.IsNullOrEmpty(xmlProc.EmitterIe))
                return;

            var enderePorIe = ObterEndercoPorIe(settingReceiv, company, doc, xmlProc);

            PreencherEndPorIe(doc, enderePorIe);

            ValidarEnderecoDoPedido(settingReceiv, validarEnderecoPedido, company, doc, docReceived, xmlProc, enderePorIe);
        }

        /// <summary>
        /// Copies the matched address into the TaxExtension fields ending in B. Country, County and
        /// State are written only when they are not blank, so values already on the document
        /// survive. An address with an empty Address, such as the empty fallback from
        /// ObterEndercoPorIe, changes nothing, and _payToCode then stays empty.
        /// </summary>
        private void PreencherEndPorIe(Document doc, BusinessPartnerAddress addreas)
        {
            if (string.IsNullOrEmpty(addreas.Address))
                return;

            doc.TaxExtension.AddrTypeB = addreas.AddrType;
            doc.TaxExtension.BlockB = addreas.Block;
            doc.TaxExtension.BuildingB = addreas.Building;
            doc.TaxExtension.CityB = addreas.City;
            if (!string.IsNullOrWhiteSpace(addreas.Country))
                doc.TaxExtension.CountryB = addreas.Country;
            if (!string.IsNullOrWhiteSpace(addreas.County))
                doc.TaxExtension.CountyB = addreas.County;
            if (!string.IsNullOrWhiteSpace(addreas.State))
                doc.TaxExtension.StateB = addreas.State;
            doc.TaxExtension.StreetB = addreas.Street;
            doc.TaxExtension.StreetNoB = addreas.StreetNo;
            doc.TaxExtension.ZipCodeB = addreas.ZipCode;

            _payToCode = addreas.Address;
        }

        /// <summary>
        /// Loads every address of doc.CardCode in the company database, together with the extra
        /// U_TX_IE column. It then filters in memory, comparing that column with the emitter IE
        /// after applying NoSimbols to both sides. It returns the first match, or a new empty
        /// address when none matches.
        /// </summary>
        private BusinessPartnerAddress ObterEndercoPorIe(ReceiptSetting settingReceiv, CompanySource company, Document doc, IXml xmlProc)
        {
            if (!settingReceiv.IdentificarEnderecoPnPorIe || string.IsNullOrEmpty(doc.CardCode) || string.IsNullOrEmpty(xmlProc.EmitterIe))
                return new BusinessPartnerAddress();

            // Clearing the field here keeps an address code left over from an earlier document
            // from reaching the order comparison when this document has no match.
            _payToCode = string.Empty;
            var address = new BusinessPartnerAddress(company.CompanyDb);
            var fieldIe = new TableAdapterField("U_TX_IE", "Inscrição Estadual", 30);
            var q = new TableQuery(address, false)
            {
                Fields =
                {
                    fieldIe
                },
                Where =
                {
                    new QueryParam(address.Collumns[BusinessPartnerAddress.FieldsName.CardCode], doc.CardCode)
                }
            };


            // U_TX_IE is not one of the standard address columns, so the callback reads it from
            // each row and adds it to the item's columns. The Where filter below looks it up
            // through fieldIe.Name.
            return address.FillCollection<BusinessPartnerAddress>(q, (reader, item1) =>
            {
                var field = new TableAdapterField(fieldIe);
                field.Value = reader.Field<string>(field.Name);
                item1.Collumns.Add(field);
            })
                .Where(c => c.Collumns[fieldIe.Name].GetString().NoSimbols() == xmlProc.EmitterIe.NoSimbols())
                .ToList().FirstOrDefault() ?? new BusinessPartnerAddress();
        }

        /// <summary>
        /// Skipped for CT-e models or when ValidarDocumentoBase is off. When no purchase order is
        /// found, the record is marked as Error. With validarEnderecoPedido false it returns
        /// quietly, leaving PayToCode and TaxId1 unset.
        /// </summary>
        private void ValidarEnderecoDoPedido(ReceiptSetting settingReceiv, bool validarEnderecoPedido,
            CompanySource company, Document doc, DocReceived docReceived, IXml xmlProc, BusinessPartnerAddress enderePorIe)
        {
            var ehModeloCte = xmlProc.XmlType == XmlTypeEnum.Cte104 || xmlProc.XmlType == XmlTypeEnum.Cte300 ||
                              xmlProc.XmlType == XmlTypeEnum.CteOs300;
            if (!settingReceiv.ValidarDocumentoBase || ehModeloCte)
                return;
            var pedido = ObterDocumentoBase(settingReceiv, company, doc, docReceived);
            if (pedido == null)
            {
                UpdateStatus(docReceived, DocReceivedStatusEnum.Error, "Não foi encontrado o documento base.");
                if (validarEnderecoPedido)
                    throw new Exception("Não foi encontrado o documento base.");
                return;
            }

            ValidarEnderecoDoPedido(settingReceiv, validarEnderecoPedido, doc, docReceived, xmlProc, enderePorIe, pedido);
        }

        /// <summary>
        /// First requires an IE address when ValidarEndIeDocBase is on, then checks the XML emitter
        /// data. Finally it accepts the document only when the order's PayToCode equals _payToCode.
        /// Example: an order with PayToCode "ENTREGA" and a matched address "ENTREGA" sets TaxId1
        /// to the emitter IE after NoSimbols, and sets doc.PayToCode.
        /// </summary>
        private void ValidarEnderecoDoPedido(ReceiptSetting settingReceiv, bool validarEnderecoPedido, Document doc, DocReceived docReceived, IXml xmlProc, BusinessPartnerAddress enderePorIe, Document pedido)
        {
            if (string.IsNullOrEmpty(enderePorIe.Address) && settingReceiv.ValidarEndIeDocBase)
            {
                string msg = "Não encontrado endereço do parceiro " + doc.CardCode + " para IE " + xmlProc.EmitterIe;
                UpdateStatus(docReceived, DocReceivedStatusEnum.Error, msg);
                if (validarEnderecoPedido)
                    throw new Exception(msg);
                return;
            }

            ValidarEnderecoDoXml(docReceived, settingReceiv, xmlProc, enderePorIe, validarEnderecoPedido);

            // When no address was matched and ValidarEndIeDocBase is off, _payToCode is empty. The
            // comparison then passes only for an order whose PayToCode is also empty.
            if (pedido.PayToCode.Equals(_payToCode))
            {
                doc.TaxExtension.TaxId1 = xmlProc.EmitterIe.NoSimbols();
                doc.PayToCode = enderePorIe.Address;

                return;
            }

            {
                string msg = "Endereço diferente do endereço do pedido.";
                UpdateStatus(docReceived, DocReceivedStatusEnum.Error, msg);
                if (validarEnderecoPedido)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// Does nothing unless ValidarEndIeDocBase is on. The address is divergent if its State
        /// differs from EmitterUf, its ZipCode differs from EmitterCep once both are passed through
        /// RemoverFormatacao, or its county's IbgeCode differs from EmittercMun. All three
        /// comparisons ignore case.
        /// </summary>
        private void ValidarEnderecoDoXml(DocReceived docReceived, ReceiptSetting settingReceiv, IXml xmlProc, BusinessPartnerAddress enderePorIe, bool validarEnderecoPedido)
        {
            if (!settingReceiv.ValidarEndIeDocBase)
                return;

            var divergente = !string.Equals(enderePorIe.State, xmlProc.EmitterUf, StringComparison.CurrentCultureIgnoreCase)
                || !string.Equals(enderePorIe.ZipCode.RemoverFormatacao(), xmlProc.EmitterCep.RemoverFormatacao(), StringComparison.CurrentCultureIgnoreCase);

            // The county lookup runs even when state or ZIP already differ. County is stored as a
            // code and is converted to int for the lookup in the address's own database.
            var county = B1Helper.GetCounty(enderePorIe.County.To<int>(), enderePorIe.DBName);
            if (!string.Equals(county.IbgeCode, xmlProc.EmittercMun, StringComparison.CurrentCultureIgnoreCase))
                divergente = true;

            if (!divergente)
                return;

            string msg = "Endereço do XML diferente do endereço do parceiro.";
            UpdateStatus(docReceived, DocReceivedStatusEnum.Error, msg);
            if (validarEnderecoPedido)
                throw new Exception(msg);
        }

        /// <summary>
        /// Collects the distinct non-zero BaseEntry values of the lines and looks for a purchase
        /// order among them. Returns null when no line has a base entry.
        /// </summary>
        private Document ObterDocumentoBase(ReceiptSetting settingReceiv, CompanySource company, Document doc, DocReceived docReceived)
        {
            var baseEntry = doc.Lines.Where(c => c.BaseEntry != 0).GroupBy(c => c.BaseEntry).Select(c => c.Key).ToList();
            if (!baseEntry.Any())
                return null;
            return ObterDocBase(settingReceiv, company, docReceived, baseEntry, eDocumentObjectType.oPurchaseOrders, 0);
        }

        /// <summary>
        /// Valida se o grupo do PN associado ao documento bate com o grupo configurado no CFOP.
        /// Quando divergente, lanca excecao para o documento recebido nao ser importado.
        /// </summary>
        private static void ValidarGrupoDoPnPorCfop(ReceiptSetting settingReceiv, IXml xmlProc,
            BusinessPartner partner, DocReceived docReceived)
        {
            if (!settingReceiv.DocInByCfopEnabled)
                return;

            var grupoConfigurado = ObterGrupoPnConfiguradoPorCfop(settingReceiv, docReceived, xmlProc);
            // No matching CFOP entry, or an entry with a blank group, means there is no group rule
            // to enforce.
            if (string.IsNullOrWhiteSpace(grupoConfigurado))
                return;

            var grupoDoDocumento = partner.GroupCode;
            // A configured group that is not an integer never equals the partner's group, so it
            // always ends in the exception. Example: the configured value " 102 " is trimmed and
            // parsed to 102, and passes only when partner.GroupCode is 102.
            if (int.TryParse(grupoConfigurado.Trim(), out var grupoEsperado) && grupoEsperado == grupoDoDocumento)
                return;

            var mensagem = $"Documento não importado: o grupo do parceiro de negócio [{grupoDoDocumento}] " +
                           $"difere do Grupo do PN configurado [{grupoConfigurado}] para o CFOP [{xmlProc.Cfop}].";

            LOG.Debug($"[Grupo do PN por CFOP] {mensagem} Chave [{docReceived.KeyNfe}].");

            throw new Exception(mensagem);
        }

        /// <summary>
        /// Removes any "Item" text from the XML CFOP, then takes the first configured CFOP entry
        /// with the same direction (InOrOut) and the same code. Returns its GrupoPN, or null when
        /// no entry matches.
        /// </summary>
        private static string ObterGrupoPnConfiguradoPorCfop(ReceiptSetting settingReceiv, DocReceived docReceived, IXml xmlProc)
        {
            var cfopDoDocumento = (xmlProc.Cfop ?? string.Empty).Replace("Item", "");

            var cfopConfigurado = settingReceiv.Cfops.FirstOrDefault(c =>
                c.InOrOutEnum == docReceived.InOrOut && c.Cfop == cfopDoDocumento);

            return cfopConfigurado?.GrupoPN;
        }

        /// <summary>
        /// Applies only to CT-e models with automatic weight filling on, and only when the XML
        /// object is an IXmlCte. Each weight is copied only when it is positive, so a zero in the
        /// XML does not overwrite the document.
        /// </summary>
        private void PreencherPesoDaCargaCte(Document doc, IXml xmlProc, ReceiptSetting settingReceiv,
            bool ehModeloCte)
        {
            if (!ehModeloCte || !settingReceiv.PreencherPesoBrutoLiquidoAutomatico)
                return;
            var xmlCtge = xmlProc as IXmlCte;
            if (xmlCtge == null)
                return;
            decimal peso1 = xmlCtge.PesoBrutoCarga;
            decimal peso2 = xmlCtge.PesoLiquidoCarga;
            if (peso1 > 0)
                doc.TaxExtension.GrsWeight = peso1;
            if (peso2 > 0)
                doc.TaxExtension.NetWeight = peso2;
        }



        #endregion
    }
}
