/*
 * Builds the installment list of an incoming purchase document, and adds helpers for duplicate
 * detection, company lookup, XML validation and status updates of received documents. Installments
 * come from one of three sources: an even split of the document total when the XML duplicates do
 * not add up to the invoice total, the XML duplicates themselves, or an SAP payment term taken
 * from a base order, blanket agreement or business partner. PreencherListaDeParcelasDeEntrada sets
 * the shared _deveAlterarDataVencimento flag before calling the split and payment-term helpers,
 * because both read it to decide whether to force the partner's fixed payment day. The
 * file-checking methods report failures by moving the file to a dedicated folder and then
 * throwing, so callers must treat an exception as "file handled and rejected".
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BlanketAgreements;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.PaymentTerms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using IO = System.IO;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        public void PreencherListaDeParcelasDeEntrada(ReceiptSetting settingReceiv, CompanySource company, Document doc, DocReceived docReceived,
            IXml xmlProc = null, bool aviseAtravesDeException = false)
        {
            // Falls back to unzipping and parsing the stored XML of the received document when the
            // caller did not pass an already parsed one.
            xmlProc = xmlProc ?? GetXmlProc(docReceived);
            List<Installment> novasParcelas = new List<Installment>();
            // Stays 0 unless the setting asks for the SAP fixed payment day; 0 is read everywhere
            // below as "no fixed day".
            int diaFixoPn = 0;
            bool parcelasCalculosPedido = false;
            if (settingReceiv.ConsiderarDataPgtFixaSap)
            {
                diaFixoPn = ObterDataFixaPagamento(doc, docReceived);
                // The header due date keeps _dataVencimento when there is no fixed day or no date
                // is set, otherwise it is moved with AlterarDia to the fixed day.
                doc.DocDueDate = diaFixoPn.IsZeroOrNull() || _dataVencimento == DateTime.MinValue ? _dataVencimento : _dataVencimento.AlterarDia(diaFixoPn);
            }
            // Shared with PreenchrRateioDeParcelas and ObterNovasParcelasDaCondicao, so it must be
            // assigned before either of them runs.
            _deveAlterarDataVencimento = settingReceiv.ConsiderarDataPgtFixaSap && !diaFixoPn.IsZeroOrNull();
            // The proportional split fully replaces the rest of this method, so purchase-order
            // terms and ValidarParcelas are skipped on this path.
            if (ConsiderarRateioNasParcelas(xmlProc, settingReceiv))
            {
                PreenchrRateioDeParcelas(xmlProc, novasParcelas, doc, diaFixoPn);
                return;
            }
            int instlmntId = 1;

            // Installment IDs follow the duplicate number order, starting at 1; each amount is the
            // net value (vLiq) or the duplicate value (vDup), depending on the setting.
            foreach (IXmlCobranca c in xmlProc.Cob.OrderBy(c => c.nDup))
            {
                Installment installment = new Installment(doc.DBName, doc.ObjType)
                {
                    InstlmntID = instlmntId++,
                    DueDate = _deveAlterarDataVencimento ? c.dVenc.ParseToDateTimeXml(doc.DocDate).AlterarDia(diaFixoPn) : c.dVenc.ParseToDateTimeXml(doc.DocDate),
                    InsTotal = settingReceiv.ConsiderarValorTagVLiq ? c.vLiq.ParseDecimalXml() : c.vDup.ParseDecimalXml()
                };
                novasParcelas.Add(installment);
            }
            var typeDocBaseEntry = new List<eDocumentObjectType> { eDocumentObjectType.oPurchaseOrders, eDocumentObjectType.oPurchaseDeliveryNotes, eDocumentObjectType.oBlanketAgreements };
            // A line carrying an agreement number forces the blanket-agreement path even when its
            // BaseType is not set.
            bool haveAgrNoInLines = doc.Lines.OfType<ImportLine>().Any(c => c.AgrNo > 0);
            int blanketAgreement = 0;

            // The installments are recalculated from a base document only when the setting is on
            // and some line comes from an order, a delivery note or a blanket agreement, or
            // carries an agreement number.
            bool addOrRemoveInstallments = settingReceiv.UsarParcelasDoPedidoDeCompra && (doc.Lines.Any(c => typeDocBaseEntry.Contains(c.BaseType)) || haveAgrNoInLines);
            if (addOrRemoveInstallments)
            {
                // Distinct non-zero base entries; more than one entry lets ObterDocBase apply the
                // "more than one order" setting.
                var listaCodigosDosPedidos = doc.Lines.Where(c => c.BaseEntry != 0).GroupBy(c => c.BaseEntry).Select(c => c.Key).ToList();
                if (listaCodigosDosPedidos.Any() || haveAgrNoInLines)
                {
                    eDocumentObjectType containerDocType = doc.Lines.Select(c => c.BaseType).FirstOrDefault();
                    // Precedence is agreement number first, then the first line's base type, with
                    // None treated as a purchase order; e.g. lines based on delivery notes and no
                    // AgrNo give oPurchaseDeliveryNotes.
                    eDocumentObjectType docType = haveAgrNoInLines ? eDocumentObjectType.oBlanketAgreements :
                                                                     containerDocType == eDocumentObjectType.None ? eDocumentObjectType.oPurchaseOrders : containerDocType;
                    if (haveAgrNoInLines)
                        blanketAgreement = doc.Lines.OfType<ImportLine>().FirstOrDefault(c => c.AgrNo > 0).AgrNo;

                    Document docBase = ObterDocBase(settingReceiv, company, docReceived, listaCodigosDosPedidos, docType, blanketAgreement);
                    // Payment-term installments replace the XML ones only when the base has a
                    // positive term and either is an agreement or has a positive total, and the
                    // document draws no down payments.
                    if (docBase != null && docBase.GroupNum > 0 && ((haveAgrNoInLines || docBase.DocTotal > 0) &&
                       !doc.DownPaymentsToDraw.Any()))
                    {
                        // Passes false so that dates computed from the order's term are not moved
                        // to the partner's fixed day.
                        novasParcelas = ObterNovasParcelasDaCondicao(company, docBase.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, diaFixoPn, false);
                        parcelasCalculosPedido = true;
                    }
                    if (docBase != null)
                    {
                        // The term and payment method are copied from the base even when its
                        // installments were not used.
                        doc.GroupNum = docBase.GroupNum;
                        doc.PeyMethod = docBase.PeyMethod;
                    }
                    if (novasParcelas.Any())
                    {
                        // The header due date follows the last installment, whether it came from
                        // the XML or from the base term.
                        doc.DocDueDate = novasParcelas.LastOrDefault().DueDate;
                    }
                }
            }
            // Caso não tenha sido feito o pedido de compra para gerar as
            // parcelas, aplica a condição de pagamento do SAP, linha a linha
            if (settingReceiv.ConsiderarDataPgtFixaSap
                && !string.IsNullOrEmpty(docReceived.CardCode)
                && !parcelasCalculosPedido)
            {
                BusinessPartner businessPartner = B1Helper.GetBusinessPartner(docReceived.CardCode, doc.DBName);
                // A GroupNum of -1 means the partner has no usable term, so the installments built
                // so far are kept.
                if (businessPartner.GroupNum != -1)
                {
                    novasParcelas = ObterNovasParcelasDaCondicao(company, businessPartner.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, diaFixoPn);
                    if (!novasParcelas.IsEmpty())
                        doc.DocDueDate = novasParcelas.LastOrDefault().DueDate;
                }
            }

            doc.Installments = novasParcelas;
            doc.Installmnt = novasParcelas.Count;
            // Down payments are only checked when no base-document recalculation was attempted.
            if (!addOrRemoveInstallments)
            {
                ValidarParcelas(company, doc, xmlProc);
            }
        }

        /// <summary>
        /// Clears all installments when the document draws down payments. This leaves the
        /// installment schedule empty for those documents.
        /// </summary>
        private void ValidarParcelas(CompanySource company, Document doc, IXml xmlProc)
        {
            if (doc.DownPaymentsToDraw != null && doc.DownPaymentsToDraw.Any())
            {
                doc.Installments = new List<Installment>();
                doc.Installmnt = 0;
            }

        }

        /// <summary>
        /// Splits the document total evenly across the XML duplicates, keeping only their due
        /// dates, and puts the rounding remainder on the last installment.
        /// </summary>
        private void PreenchrRateioDeParcelas(IXml xmlProc, List<Installment> novasParcelas, Document doc, int diaFixoPN)
        {
            if (xmlProc.Cob.IsEmpty() || xmlProc.Cob.Length == 0) return;
            DateTime vencimiento = DateTime.MinValue;

            int instlmntId = 1;
            // The quotient is an integer: 3 duplicates give 33 percent each.
            decimal proporcao = 100 / xmlProc.Cob.Length;
            decimal total = 0;
            foreach (IXmlCobranca c in xmlProc.Cob.OrderBy(c => c.nDup))
            {
                if (_deveAlterarDataVencimento)
                {
                    vencimiento = c.dVenc.ParseToDateTimeXml(doc.DocDate).AlterarDia(diaFixoPN);
                }
                Installment installment = new Installment(doc.DBName, doc.ObjType)
                {
                    InstlmntID = instlmntId++,
                    DueDate = _deveAlterarDataVencimento ? vencimiento : c.dVenc.ParseToDateTimeXml(doc.DocDate),
                    InstPrcnt = proporcao,
                    InsTotal = Math.Round(doc.DocTotal * (proporcao / 100), 2)
                };
                // Counts the installments built so far, so the last duplicate can be recognised.
                total++;
                if (total == xmlProc.Cob.Length)
                {
                    // With 3 duplicates, 100 - 33 * 3 = 1, so the last installment gets 34
                    // percent.
                    decimal total2 = 100 - proporcao * xmlProc.Cob.Length;
                    if (Math.Abs(total2) > 0)
                        installment.InstPrcnt = installment.InstPrcnt + Math.Abs(total2);
                    // The last amount absorbs the rounding: with a total of 1000.00 the first two
                    // get 330.00 each and the last gets 340.00, so the sum equals DocTotal
                    // exactly.
                    installment.InsTotal = doc.DocTotal - novasParcelas.Sum(p => p.InsTotal);
                }

                novasParcelas.Add(installment);
            }
            doc.Installments = novasParcelas;
            doc.Installmnt = novasParcelas.Count;
        }

        /// <summary>
        /// The split is used only when the setting allows it and the invoice total differs from the
        /// sum of the duplicate values; e.g. a total of 1000 with duplicates adding up to 950
        /// triggers it.
        /// </summary>
        private bool ConsiderarRateioNasParcelas(IXml xmlProc, ReceiptSetting settingReceiv)
        {
            if (!settingReceiv.FazerReteioDasParcelas) return false;
            decimal valorCount = xmlProc.Cob.Sum(c => c.vDup.ParseDecimalXml());

            bool aplicarRateio = xmlProc.TotalNf != valorCount;

            return aplicarRateio;
        }

        /// <summary>
        /// Turns an SAP payment term into installments for the given total. The due dates start at
        /// the base date chosen by the term's "start from" rule.
        /// </summary>
        private static List<Installment> ObterNovasParcelasDaCondicao(CompanySource company,
                                                                    int codigoDaCondicao,
                                                                    decimal totalDoPedido,
                                                                    DateTime docDate, DateTime taxDate, int diaFixoPn, bool aplicarDataFixaDoPn = true)
        {
            List<Installment> listInstallmnt = new List<Installment>();

            PaymentTerm condicao = B1Helper.GetPaymentTerm(codigoDaCondicao, company.CompanyDb);
            List<PaymentTermsLine> condicoes = B1Helper.GetPaymentTermLines(codigoDaCondicao, company.CompanyDb);
            // A term with no installment lines and InstNum 0 becomes one 100 percent installment
            // that is due after the term's extra months and days.
            if (condicao.InstNum == 0 && !condicoes.Any())
            {
                condicoes.Add(new PaymentTermsLine
                {
                    InstPrcnt = 100,
                    InstMonth = condicao.ExtraMonth,
                    InstDays = condicao.ExtraDays
                });
            }
            DateTime dataBase = CondicaoPagamentoInicioDeSap.ObterDataBaseVencimento(company.CompanyDb, codigoDaCondicao, docDate, taxDate);
            bool defineODia = CondicaoPagamentoInicioDeSap.CondicaoDefineODia(CondicaoPagamentoInicioDeSap.ObterInicioDe(company.CompanyDb, codigoDaCondicao));

            int instId = 1;

            foreach (PaymentTermsLine condicaoItem in condicoes)
            {
                // Each due date is the base date plus the line's months and then its days.
                DateTime vencimiento = dataBase.AddMonths(condicaoItem.InstMonth).AddDays(condicaoItem.InstDays);
                Installment parcela = new Installment()
                {
                    InstlmntID = instId++,
                    InstPrcnt = condicaoItem.InstPrcnt,
                    DueDate = aplicarDataFixaDoPn && _deveAlterarDataVencimento && !defineODia ? vencimiento.AlterarDia(diaFixoPn) : vencimiento,
                };
                listInstallmnt.Add(parcela);
            }
            // Puts any percentage shortfall on the last installment; e.g. three lines of 33.33 add
            // up to 99.99, so the last becomes 33.34.
            decimal total = new decimal(100) - listInstallmnt.Sum(c => c.InstPrcnt);
            if (total != 0 && listInstallmnt.Any())
                listInstallmnt.Last().InstPrcnt += total;
            foreach (Installment installment in listInstallmnt)
            {
                // Installments at zero percent keep no amount; the others are rounded to two
                // decimals separately.
                if (installment.InstPrcnt != 0)
                    installment.InsTotal = Math.Round(totalDoPedido * (installment.InstPrcnt / 100), 2);
            }
            return listInstallmnt;
        }

        /// <summary>
        /// Returns the document whose term and payment method the installments should follow, or
        /// null when there is none or the setting says to ignore multiple orders.
        /// </summary>
        private Document ObterDocBase(ReceiptSetting settingReceiv, CompanySource company, DocReceived docReceived, List<int> codigosDosPedidos, eDocumentObjectType docType = eDocumentObjectType.oPurchaseOrders, int idContrato = 0)
        {
            if (docType == eDocumentObjectType.oBlanketAgreements)
            {
                BlanketAgreement guardaChuva = _docService.ObterContratoGuardaChuva(company, docType, idContrato);
                if (guardaChuva != null)
                {
                    // A found blanket agreement yields a bare Document that carries only its term
                    // and payment method. When no agreement is found, the code falls through to
                    // the normal document query.
                    Document doc = new Document();
                    doc.GroupNum = (int)guardaChuva.GroupNum;
                    doc.PeyMethod = guardaChuva.PayMethod;
                    return doc;
                }
            }
            List<Document> docs = _docService.ObterDocumentos(company, docType, codigosDosPedidos);
            // With zero or one base entry no choice is needed, and an empty result gives null.
            if (codigosDosPedidos.Count <= 1) return docs.FirstOrDefault();
            // With several base documents, the setting picks the newest or oldest by DocDate, or
            // none at all, and the choice is written to the received document's history.
            switch (settingReceiv.MaisDeUmPedidoDeCompraUsarEnum)
            {
                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisRecente:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais recente.", docReceived.StatusEnum);
                    return docs.OrderByDescending(c => c.DocDate).FirstOrDefault();

                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisAntigo:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais antigo.", docReceived.StatusEnum);
                    return docs.OrderBy(c => c.DocDate).FirstOrDefault();

                case MaisDeUmPedidoDeCompraUsarEnum.NaoFazerNada:
                default:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi não considerar o pedido", docReceived.StatusEnum);
                    return null;
            }
        }

        /// <summary>
        /// Sales-order counterpart of ObterDocBase: the same selection by DocDate and the same
        /// history entries, driven by the sales-order setting.
        /// </summary>
        private Document ObterPedidoDeVenda(ReceiptSetting receiptSetting, CompanySource company, DocReceived docReceived, List<int> codigosDosPedidos)
        {
            List<Document> documents = this._docService.ObterDocumentos(company, eDocumentObjectType.oOrders, codigosDosPedidos);
            if (codigosDosPedidos.Count <= 1)
                return documents.FirstOrDefault();

            switch (receiptSetting.MaisDeUmPedidoDeVendaUsarEnum)
            {
                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisRecente:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais recente", docReceived.StatusEnum);
                    return documents.OrderByDescending(c => c.DocDate).FirstOrDefault();
                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisAntigo:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais antigo", docReceived.StatusEnum);
                    return documents.OrderBy(c => c.DocDate).FirstOrDefault();
                case MaisDeUmPedidoDeCompraUsarEnum.NaoFazerNada:
                default:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi não considerar o pedido", docReceived.StatusEnum);
                    return null;
            }
        }

        /// <summary>
        /// Copies the emitter's address into the document's B-side tax extension fields.
        /// </summary>
        public void SetEmiterAddress(Document doc, Receiver emitter)
        {
            doc.TaxExtension.AddrTypeB = emitter.AddrType;
            doc.TaxExtension.BlockB = emitter.Block;
            doc.TaxExtension.BuildingB = emitter.Building;
            // The city field receives the emitter's county name.
            doc.TaxExtension.CityB = emitter.CountyName;
            // Country, county and state are overwritten only when present, so values already on
            // the document survive blanks or a zero county.
            if (!string.IsNullOrWhiteSpace(emitter.CountryId))
                doc.TaxExtension.CountryB = emitter.CountryId;
            if (emitter.CountyId != 0) doc.TaxExtension.CountyB = emitter.CountyId.ToString(CultureInfo.InvariantCulture);
            if (!string.IsNullOrWhiteSpace(emitter.State))
                doc.TaxExtension.StateB = emitter.State;

            doc.TaxExtension.StreetB = emitter.Street;
            doc.TaxExtension.StreetNoB = emitter.StreetNo;
            doc.TaxExtension.ZipCodeB = emitter.ZipCode;
        }

        private IXml GetXmlProc(DocReceived docReceived)
        {
            string xmlFile = docReceived.XmlFile.UnZipStr();
            return _xmlService.GetXml(xmlFile);
        }

        private void MoveFileIfExists(string fileName, string keyNfe, int companyId, IXml xml)
        {
            // DI 4.00 XMLs without an access key are matched by serial, and all other XMLs by key,
            // within the same company.
            if (xml.XmlType == XmlTypeEnum.NfeDI400 && string.IsNullOrEmpty(keyNfe))
            {
                if (!ExistsDI(xml.Serial, companyId)) return;
            }
            else if (!Exists(keyNfe, companyId)) return;
            // With no file name there is nothing to move, so the duplicate is reported without
            // moving anything.
            if (string.IsNullOrEmpty(fileName)) throw new Exception("Documento com a chave [" + keyNfe + "] já existe na lista de documentos recebidos.");
            // A duplicate file is always moved to the duplicates folder before the exception, and
            // the message includes the new path.
            string dupPath = _fileService.MoveToDuplicate(fileName),
                   message = "O arquivo [" + fileName + "] com a chave [" + keyNfe + "] já existe na lista de documentos recebidos.\nArquivo movido para [" + dupPath + "]";
            throw new Exception(message);
        }

        /// <summary>
        /// True when a received document with this access key already exists for the company; only
        /// the key column is read.
        /// </summary>
        private bool Exists(string keyNfe, int companyId)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(docReceived, false, "T0") { Fields = { docReceived.Collumns[DocReceived.FieldsName.KeyNfe] } };
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.KeyNfe], keyNfe));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.CompanyId], companyId));
            return docReceived.GetData(query).Rows.Count > 0;
        }

        /// <summary>
        /// Same check as Exists, using the serial number for DI documents that have no key.
        /// </summary>
        private bool ExistsDI(int serial, int companyId)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(docReceived, false, "T0") { Fields = { docReceived.Collumns[DocReceived.FieldsName.Serial] } };
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Serial], serial));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.CompanyId], companyId));
            return docReceived.GetData(query).Rows.Count > 0;
        }

        /// <summary>
        /// Validates and parses the file, takes the CPF/CNPJ and state registration for the given
        /// direction, and resolves the company.
        /// </summary>
        public CompanySource GetCompany(string fileName, InOrOutEnum inOrOut)
        {
            LOG.DebugFormat("Buscando a empresa do XML do Arquivo : [{0}]", fileName);
            CheckIfXmlIsValid(fileName);
            string xmlContent = _fileService.Read(fileName);
            IXml xml = _xmlService.GetXml(xmlContent);
            ParametrosDeConsultaEntidade parametrosDeConsultaEntidade = ObterParametrosDaEntidade(xml, inOrOut);
            return GetCompanyOrMoveFileIfNotFound(fileName, parametrosDeConsultaEntidade.CpfCnpj, parametrosDeConsultaEntidade.InscricaoEstadual);
        }

        private CompanySource GetCompanyOrMoveFileIfNotFound(string fileName, string taxId, string taxId2)
        {
            ParametrosDeConsultaEntidade parametrosDeConsultaEntidade = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = taxId,
                InscricaoEstadual = taxId2
            };

            // Looks the company up by CPF/CNPJ and state registration together.
            CompanySource company = _companyService.ObterEntidadePorCpfCnpjIe(parametrosDeConsultaEntidade);

            if (company != null) return company;
            // An unknown company moves the file to the "entity not found" folder and throws. The
            // message shows only the CPF/CNPJ.
            string dupPath = _fileService.MoveToDidntFindEntity(fileName);
            throw new Exception("Não foi encontrada empresa com o CNPJ : [" + taxId + "].\nArquivo movido para [" + dupPath + "]");
        }

        /// <summary>
        /// Always throws after moving the file to the "entity not found" folder.
        /// </summary>
        public void MoveFileNotEntity(CompanySource company, string fileName)
        {
            string dupPath = _fileService.MoveToDidntFindEntity(fileName),
                    message = "Arquivo não pertence à empresa com o CNPJ : [" + company.TaxId1 + "].\nArquivo movido para [" + dupPath + "]";
            throw new Exception(message);
        }

        public void CheckIfXmlIsValid(string fileName)
        {
            // A missing file throws without moving anything, since there is nothing to move.
            if (!IO.File.Exists(fileName)) throw new Exception("Arquivo não existe no caminho " + fileName + ".");
            if (_xmlService.IsXmlSuported(fileName, "")) return;
            // An unsupported XML is moved to the invalid-XML folder, and the message lists the
            // root tags the importer accepts.
            string invalidXmlPath = _fileService.MoveToNotValidXml(fileName);
            string xmlRootNameSuported = _xmlService.GetAllRootTags();
            string message = "Arquivo não é um xml de recebimento válido, pois não foi encontrado tag suportada pelo Importador : ["
                    + (xmlRootNameSuported) + "]\nArquivo movido para : " + invalidXmlPath;
            throw new Exception(message);
        }

        /// <summary>
        /// Sets the status from the partner lookup and returns the same instance it received.
        /// </summary>
        public DocReceived UpdateStatusIfParterNotFound(CompanySource company, DocReceived docReceved, InOrOutEnum inOrOut = InOrOutEnum.Entrada
            , string cardCodeExportador = "", bool throwErrorIfDuplicatedCardCode = true, bool existeDocumentoMarketingValido = false)
        {
            if (!TrySetPartner(company, docReceved, inOrOut, cardCodeExportador, true))
            {
                // When manual selection of duplicate suppliers is on, a failed lookup leaves the
                // status unchanged so the user can choose the partner.
                if (!_receiptSetting.SelecaoManualFornecedorDuplicado)
                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataNotFound, "Não foi encontrado o parceiro de negócio no banco de dados.");
            }
            else
            {
                // A valid marketing document already present keeps its current status instead of
                // being reset to DataFound.
                if (!existeDocumentoMarketingValido)
                {
                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound, "O parceiro de negócio foi encontrado.");
                }
            }

            return docReceved;
        }

        /// <summary>
        /// Records history under the current status and persists the entity without changing the
        /// status.
        /// </summary>
        private void UpdateEntidade(DocReceived docReceved, string messageHist)
        {
            this._histStore.AddHistoricBy(docReceved.Id, messageHist, docReceved.StatusEnum);
            docReceved.Update();
        }

        private void UpdateStatus(DocReceived docReceived, DocReceivedStatusEnum receivedStatusEnum, string messageHist)
        {
            // History is written with the new status before it is assigned and saved.
            this._histStore.AddHistoricBy(docReceived.Id, messageHist, receivedStatusEnum);
            docReceived.StatusEnum = receivedStatusEnum;
            docReceived.Update();
        }

        /// <summary>
        /// Maps the stored document type id to its business partner card type.
        /// </summary>
        public eCardType GetCardType(DocReceived docReceived)
        {
            return DocumentObjectType.GetCardTypeBy((eDocumentObjectType)docReceived.DocTypeId);
        }
    }
}
