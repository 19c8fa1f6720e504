/*
 * Imports NFS-e XML files into a table of received documents and then posts them as SAP documents.
 * Folder files run through ProcessXmlFile: the IBGE code is taken from the XML, AddBy stores a
 * DocReceived row (zipped XML, key, totals, partner data, status history), and TryAddSboDoc
 * rebuilds a Document from that stored XML through GetDocForImport, GetLinesBy, SetTaxInfo and
 * PreencherListaDeParcelas before AddSboDoc posts it. Lot files use IncluirPorLote and
 * TenteIncluirNoSap, and integrations use AddBy4Unity. Every status change goes through
 * UpdateStatus, which writes a history entry and then saves the row. The receipt settings are read
 * by company id at each step rather than kept in a field.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.BlanketAgreements;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Countries;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.PaymentTerms;
using Nampula.DI.B1.WithholdingTaxes;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Extentions;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using TaxOne.DI;
using TaxOne.DI.Sbo;
using TaxOne.DI.Entidades;
using TaxOne.DI.Servicos;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;
using InvoiceOne.DI.Importers.Xmls.NFSe;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// The stores and services below are created once per instance and reused across calls; _xDoc
    /// is also instance state, reloaded by every SetEndXml call.
    /// </summary>
    public class NfseImporterService
    {
        /// <summary>
        /// Readonly collaborators, so every method of one instance works against the same store
        /// objects.
        /// </summary>
        private readonly FileService _fileService = new FileService();
        private readonly CompanySourceService _companyService = new CompanySourceService();
        private readonly XmlProcService _xmlService = new XmlProcService();
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        private readonly PartnerStore _partnerService = new PartnerStore();
        private readonly ItemStore _itemService = new ItemStore();
        private readonly DocumentStore _docService = new DocumentStore();
        private readonly CamposDeUsuarioDoXml _camposDeUsuariosDoXml = new CamposDeUsuarioDoXml();
        private readonly CnaeStore _cneeService = new CnaeStore();

        /// <summary>
        /// Scratch document used only by SetEndXml, which reloads it three times per call; the
        /// other methods parse into local XmlDocument objects.
        /// </summary>
        private readonly XmlDocument _xDoc = new XmlDocument();
        /// <summary>
        /// Model code written to every DocReceived row this class creates, and compared as an
        /// integer with ModelXml when fiscal models are enabled in GetDocForImport.
        /// </summary>
        private const string MODELO_NFSE = "99";
        private const int NfseNcional = 0;
        private static readonly ILog Log = LogFactory.GetLog<NfseImporterService>();
        /// <summary>
        /// Static, so all instances share one PDF print service; TenteSalvarPdf is its only user
        /// here.
        /// </summary>
        private static readonly ServicoDeImpressaoPdf SERVICO_DE_IMPRESSAO = new ServicoDeImpressaoPdf();

        /// <summary>
        /// Processes one folder file end to end inside a ConnTrans. Returns true only after an
        /// OutOfMemoryException, which also returns before conn.Commit; every other failure is
        /// logged, added to the row's history when the row exists, and the method returns false.
        /// count belongs to the caller and carries across calls.
        /// </summary>
        public bool ProcessXmlFile(InOrOutEnum isOutput, ReceiptSetting receiptSetting, FileInfo fileInfo, string nomeUsuario, ref int count)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.InfoFormat("Inicio do Processamento do Arquivo do XML NFS-e : [{0}]", fileInfo.Name);

            using (var conn = new ConnTrans())
            {
                DocReceived doc = null;
                try
                {
                    // With count starting at 0, the 51st call pushes it past 50, queues a
                    // background memory clean-up and sets it back to 0, so the clean-up runs once
                    // every 51 files.
                    count++;
                    if (count > 50)
                    {
                        ThreadPool.QueueUserWorkItem(o => { Win32Api.ClearMemory(); });
                        count = 0;
                    }

                    // The setting's EntityId is the key of the entity the file belongs to.
                    var companySource = _companyService.GetByKey(receiptSetting.EntityId);

                    // Worked out before any row exists; a national-layout file switches every
                    // later parse to the national code.
                    var ibgeCode = ObterIbgeCodeXml(fileInfo, companySource);

                    // Runs only when the setting asks for it; on a mismatch the file is moved and
                    // the exception reaches the outer catch, so no row is created and
                    // MoveToProcessed is skipped.
                    ValidateTaxIdAreIqual(isOutput, receiptSetting, fileInfo, companySource, ibgeCode);

                    var codedocObjTo = GetDocObjTo(companySource, isOutput);

                    var docType = codedocObjTo.DocType;
                    var draft = codedocObjTo.Draft;

                    // AddBy moves the file and throws on a duplicate key; when it returns, the
                    // partner step has already set the row to DataFound or DataNotFound.
                    doc = AddBy(fileInfo.FullName, docType, draft, isOutput, ibgeCode, companySource);

                    try
                    {
                        // The first posting attempt runs in its own transaction scope. An
                        // ExceptionSapDi gets one retry in a fresh scope; if the retry throws too,
                        // that exception leaves this try and reaches the outer catch, which skips
                        // MoveToProcessed.
                        using (var trans = TransManager.GetTrans())
                        {
                            TryAddSboDoc(companySource, doc, nomeUsuario);

                            trans.Complete();
                        }
                    }
                    catch (ExceptionSapDi)
                    {
                        using (var trans = TransManager.GetTrans())
                        {
                            TryAddSboDoc(companySource, doc, nomeUsuario);

                            trans.Complete();
                        }

                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        // Failures other than DI errors keep the row's current status and only add
                        // the message to its history; the file is still moved to processed below.
                        if (doc != null)
                        {
                            UpdateStatus(doc, doc.StatusEnum, ex.Message);
                        }

                        Log.InfoFormat("Erro ao tentar enviar documento para o SAP : [{0}]", fileInfo.FullName);
                        Log.Error(ex.Message, ex);

                        GC.Collect();
                    }

                    // Reached after a successful post, after a retry that succeeded, or after a
                    // caught non-DI failure, so such files leave the input folder even when
                    // nothing was posted.
                    _fileService.MoveToProcessed(fileInfo.FullName);
                }
                catch (OutOfMemoryException ex)
                {
                    Log.InfoFormat("Estouro de memória derrubando aplicativo : [{0}]", fileInfo.FullName);
                    Log.Error(ex.Message, ex);

                    GC.Collect();
                    return true;
                }
                catch (Exception ex)
                {
                    if (doc != null)
                    {
                        UpdateStatus(doc, doc.StatusEnum, ex.Message);
                    }

                    Log.InfoFormat("Erro ao processaro arquivo : [{0}]", fileInfo.FullName);
                    Log.Fatal(ex.Message, ex);

                    GC.Collect();
                }

                // Committed both on success and after a caught exception, so rows and history
                // entries written before the failure go through the same commit.
                conn.Commit();
            }

            sw.Stop();
            Log.InfoFormat("Fim do Processamento do Arquivo do XML : [{0}] - Tempo Total [ {1} ]", fileInfo.Name, sw.Elapsed);

            return false;
        }

        /// <summary>
        /// Parses the file a second time only to look for an nDFSe element. A non-empty value marks
        /// the national layout and returns NotaNacional as an int; when the element is absent or
        /// empty, the entity's own IbgeCode is returned. The number is then passed to every
        /// XmlProcService parser call for this file.
        /// </summary>
        private int ObterIbgeCodeXml(FileInfo fileInfo, CompanySource companySource)
        {
            var xml = _fileService.Read(fileInfo.FullName);

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            var nDfse = xmlDoc.GetElementsByTagName("nDFSe")[0]?.InnerText;

            if (!string.IsNullOrEmpty(nDfse))
                return MunicipioDfeEnum.NotaNacional.To<int>();

            return companySource.IbgeCode.To<int>();
        }

        /// <summary>
        /// Checks the settings and the built document before posting. When neither NFS-e input nor
        /// output import is enabled, folder processing returns without doing anything, but lot
        /// imports (dadosDeImportacao not null) still go on. The document must have at least one
        /// line, an ItemCode on every line and a CardCode; otherwise a history entry keeps the
        /// current status and a plain Exception is thrown, which callers handle as a non-DI
        /// failure.
        /// </summary>
        private void TryAddSboDoc(CompanySource companySource, DocReceived docReceived, string nomeUsuario, DadosDeImportacaoEmLote dadosDeImportacao = null)
        {
            var recepitSetting = GetRecepitSettingOrEmpty(companySource.Id);

            if (!recepitSetting.DocNfseInputEnabled && !recepitSetting.DocNfseOutputEnabled && dadosDeImportacao == null) return;

            var doc = GetDocForImport(docReceived.Id, recepitSetting, dadosDeImportacao);

            // Lines that GetLinesBy built without any SAP item match carry no ItemCode, so such
            // documents are stopped here.
            if (!doc.Lines.Any() || doc.Lines.Any(c => string.IsNullOrWhiteSpace(c.ItemCode)))
            {
                _histStore.AddHistoricBy(docReceived.Id, "O documento não pode ser inserido pois não foram encontrado todos os itens.", docReceived.StatusEnum);

                throw new Exception("O documento não pode ser inserido pois não foram encontrado todos os itens.");
            }

            if (string.IsNullOrWhiteSpace(doc.CardCode))
            {
                _histStore.AddHistoricBy(docReceived.Id, "O documento não pode ser inserido pois não foi encontrado parceiro.", docReceived.StatusEnum);

                throw new Exception("O documento não pode ser inserido pois não foi encontrado parceiro.");
            }

            // Attachments stored earlier by SalvarAnexo for this row and company are sent along
            // with the document.
            var listAttach = ObterAnexosDoDocumentoRecebido(docReceived);

            AddSboDoc(docReceived, listAttach, doc, nomeUsuario);
        }

        /// <summary>
        /// Posts the document inside one transaction scope. A draft that was already posted is
        /// deleted first through RemoveSboDraft, which runs in its own ConnTrans and leaves the row
        /// at DataFound with DocEntry 0. If the key then already exists in the company database,
        /// the row is set to Error with a message and nothing is added; otherwise DocEntry, DocNum,
        /// posting date and user are stored on the row and its status becomes DraftImported or
        /// Imported.
        /// </summary>
        public void AddSboDoc(DocReceived docReceive, List<DocReceivedAttach> listAttach, Document doc, string nomeUsuario)
        {
            using (var trans = TransManager.GetTrans())
            {
                var company = GetCompanyBy(docReceive.CompanyId);

                // Apagar documento caso o mesmo esteja na base
                if (docReceive.IsDraftImported() && docReceive.DocEntry != 0)
                    RemoveSboDraft(docReceive.Id);

                // Documento já existe na entidade
                if (_docService.ObterDocEntryPorChave(docReceive, company, true) > 0)
                {
                    var message = $"Documento [{Nampula.DI.B1.Documents.DocumentObjectType.GetName(doc.ObjType)}] Com a Chave [{docReceive.KeyNfe}], Serial [{docReceive.Serial}] e Parceiro [{docReceive.CardCode}] " +
                                  $"já foi importado na empresa [{company.Id}-{company.CompanyDb}] ";

                    UpdateStatus(docReceive, DocReceivedStatusEnum.Error, message);
                }
                else
                {
                    // Only the DocEntry comes back from the add; DocNum and the posting date are
                    // read back from the stored document instead of being taken from doc.
                    var docEntry = _docService.AddSboDoc(docReceive, listAttach, doc);

                    docReceive.DocEntry = docEntry;

                    var documentoId = _docService.ObterDadosDoDocumento(docReceive, company);

                    docReceive.DocNum = documentoId.DocNum;

                    docReceive.DataDeLancamentoSap = documentoId.DocDate;
                    docReceive.UsuarioLancamentoSap = nomeUsuario;
                    docReceive.Update();

                    // IsDraft changes only the wording and the final status; the type name comes
                    // from doc.ObjType, which GetDocForImport sets to the row's target type even
                    // for drafts.
                    var messageHis = $"O Xml foi Importado para um {(docReceive.IsDraft ? "rascunho do" : string.Empty)} " +
                                     $"documento de [{Nampula.DI.B1.Documents.DocumentObjectType.GetName(doc.ObjType)}] na empresa [{company.Id}-{company.CompanyDb}] ";

                    var statusEnum = docReceive.IsDraft ? DocReceivedStatusEnum.DraftImported : DocReceivedStatusEnum.Imported;
                    UpdateStatus(docReceive, statusEnum, messageHis);
                }

                trans.Complete();
            }
        }

        /// <summary>
        /// Deletes the posted draft or document in SAP and returns the row to DataFound so it can
        /// be imported again. Throws unless IsDraftImported holds. DocEntry is cleared before
        /// UpdateStatus, whose Update call saves it together with the new status.
        /// </summary>
        public void RemoveSboDraft(int docReceivetId)
        {
            using (var conn = new ConnTrans())
            {
                var doc = GetDocReceivedBy(docReceivetId);

                if (!doc.IsDraftImported())
                    throw new Exception(
                        "Somente documento que já foi importado e documento de rascunho que já foi importado pode ser removido.");

                var company = GetCompanyBy(doc.CompanyId);

                _docService.RemoveSboDoc(doc.CompanyId, doc.DocEntry, doc.DocTypeId, doc.EstaComoRascunhoNoSap());

                var message = $"Foi removido o documento de rascunho de [{Nampula.DI.B1.Documents.DocumentObjectType.GetName((eDocumentObjectType)doc.DocTypeId)}] " +
                              $"na empresa [{company.Id}-{company.CompanyDb}] com o código [{doc.DocEntry}] ";

                doc.DocEntry = 0;

                UpdateStatus(doc, DocReceivedStatusEnum.DataFound, message);

                conn.Commit();
            }
        }

        /// <summary>
        /// Reloads the row, refuses rows that are already imported, unzips the stored XML and
        /// parses it again with the row's IbgeCode: rows created from a lot use
        /// ObterNfseEmitidaEmLote and all others GetXmlNfse. The other overload builds the
        /// document, then the lot data is applied on top, so lot values replace those taken from
        /// the XML and the settings.
        /// </summary>
        public Document GetDocForImport(int docReceivedId, ReceiptSetting settingReceiv, DadosDeImportacaoEmLote dadosDeImportacao)
        {
            var docReceived = GetDocReceivedBy(docReceivedId);

            if (docReceived.IsImported())
                throw new Exception("O documento selecionado já foi importado, Chave da Nfe [" + docReceived.KeyNfe + "].");

            var company = GetCompanyBy(docReceived.CompanyId);

            var xml = docReceived.XmlFile.UnZipStr();

            var xmlDoc = docReceived.DocInseridoPorLote ? _xmlService.ObterNfseEmitidaEmLote(xml, docReceived.IbgeCode) : _xmlService.GetXmlNfse(xml, docReceived.IbgeCode);

            var doc = GetDocForImport(docReceived, settingReceiv, company, xmlDoc);

            PreencherDadosImportacaoEmLote(doc, company, dadosDeImportacao, settingReceiv, xmlDoc, docReceived);

            return doc;
        }

        /// <summary>
        /// Does nothing when dadosDeImportacao is null, as in the folder flow. Otherwise applies
        /// the values entered for the lot: comments (cut to 254 and trimmed), header and line user
        /// fields that have a value, due and posting dates later than DateTime.MinValue, usage,
        /// warehouse and the five cost-center codes. An empty string keeps the value already built
        /// from the XML and the settings.
        /// </summary>
        private void PreencherDadosImportacaoEmLote(Document doc, CompanySource companySource, DadosDeImportacaoEmLote dadosDeImportacao, ReceiptSetting settingReceiv, IXmlNfse xmlDoc, DocReceived docReceived)
        {
            if (dadosDeImportacao == null) return;

            if (!string.IsNullOrEmpty(dadosDeImportacao.Observacoes))
                doc.Comments = dadosDeImportacao.Observacoes.MaxLength(254).SafeTrim();

            // Campos de usuário de cabeçalho de documento
            var userFieldsDoc = dadosDeImportacao.CamposDeUsuario.Where(c => c.UserFieldTableEnum == UserTableTypeEnum.Document && !string.IsNullOrEmpty(c.UserFieldValue)).ToList();

            foreach (var userField in userFieldsDoc.ToList())
            {
                var column = ObterUserField(doc.DBName, doc.TableName, userField.UserFieldName);
                column.Value = userField.UserFieldValue;

                doc.Collumns.Add(column);
            }

            // Campos de usuário de itens de documento
            var userFieldsLines = dadosDeImportacao.CamposDeUsuario.Where(c => c.UserFieldTableEnum == UserTableTypeEnum.LineOfDocument && !string.IsNullOrEmpty(c.UserFieldValue)).ToList();

            if (dadosDeImportacao.DataVencimento > DateTime.MinValue)
            {
                // A manual due date throws away the installments built by PreencherListaDeParcelas
                // and sets their count to 0, so that date alone is sent.
                doc.DocDueDate = dadosDeImportacao.DataVencimento;

                if (doc.Installments.Cast<Installment>().Any())
                {
                    doc.Installments = new List<Installment>();
                    doc.Installmnt = 0;
                }
            }

            if (dadosDeImportacao.DataLancamento > DateTime.MinValue)
                doc.DocDate = dadosDeImportacao.DataLancamento;

            foreach (var line in doc.Lines)
            {
                // A usage override also sets the header MainUsage and, except for integration
                // rows, runs SetTaxInfo again, which replaces the line's withholding list.
                if (dadosDeImportacao.UsageId.HasValue)
                {
                    line.Usage = dadosDeImportacao.UsageId.Value;

                    doc.TaxExtension.MainUsage = line.Usage.ToString();

                    if (docReceived.ImportSource != ImportSourceEnum.Integracao)
                        SetTaxInfo(doc, line, xmlDoc, docReceived, companySource, settingReceiv);
                }

                line.WhsCode = !string.IsNullOrEmpty(dadosDeImportacao.WhsCode) ? dadosDeImportacao.WhsCode : line.WhsCode;

                line.OcrCode = !string.IsNullOrEmpty(dadosDeImportacao.OcrCode) ? dadosDeImportacao.OcrCode : line.OcrCode;
                line.OcrCode2 = !string.IsNullOrEmpty(dadosDeImportacao.OcrCode2) ? dadosDeImportacao.OcrCode2 : line.OcrCode2;
                line.OcrCode3 = !string.IsNullOrEmpty(dadosDeImportacao.OcrCode3) ? dadosDeImportacao.OcrCode3 : line.OcrCode3;
                line.OcrCode4 = !string.IsNullOrEmpty(dadosDeImportacao.OcrCode4) ? dadosDeImportacao.OcrCode4 : line.OcrCode4;
                line.OcrCode5 = !string.IsNullOrEmpty(dadosDeImportacao.OcrCode5) ? dadosDeImportacao.OcrCode5 : line.OcrCode5;

                if (!userFieldsLines.Any()) continue;

                // ObterUserField runs again for each line, so every line gets its own column
                // objects instead of sharing one instance.
                foreach (var userField in userFieldsLines)
                {
                    var column = ObterUserField(doc.DBName, line.TableName, userField.UserFieldName);
                    column.Value = userField.UserFieldValue;

                    line.Collumns.Add(column);
                }
            }
        }

        /// <summary>
        /// Builds the header from the row, the parsed XML and the settings. CheckObjTypeIfNeed may
        /// change docReceived.DocTypeId first; drafts are created as oDrafts and ObjType is set
        /// back to the row's type later. Partner defaults (sales employee, payment terms and
        /// method, addresses) are read from SAP only for a non-generic partner with a CardCode, and
        /// then CardCode and CardName are taken from the row. Lines, taxes, partner usage,
        /// installments and user fields follow in that order; PreencherListaDeParcelas needs the
        /// lines and GroupNum already set.
        /// </summary>
        public Document GetDocForImport(DocReceived docReceived, ReceiptSetting settingReceiv, CompanySource company, IXmlNfse xmlDoc)
        {
            CheckObjTypeIfNeed(docReceived, settingReceiv);
            var docType = docReceived.IsDraft ? eDocumentObjectType.oDrafts : (eDocumentObjectType)docReceived.DocTypeId;
            var doc = new Document(company.CompanyDb, docType) { ObjType = docType };
            var businessPartner = GetEmitterBy(docReceived, xmlDoc);

            doc.CardCode = businessPartner.CardCode;

            if (docReceived.ParceiroGenerico)
            {
                // Generic-partner rows get the B address fields from the taker data in the XML
                // instead of SAP partner defaults.
                SetEndXml(doc, docReceived);
            }
            else if (!string.IsNullOrWhiteSpace(doc.CardCode))
            {
                var partner = B1Helper.GetBusinessPartner(doc.CardCode, company.CompanyDb);

                doc.SlpCode = partner.SlpCode;
                doc.GroupNum = partner.GroupNum;
                doc.PeyMethod = partner.PymCode;
                doc.ShipToCode = partner.ShipToDef;
                doc.PayToCode = partner.BillToDef;
            }

            doc.CardCode = docReceived.CardCode;
            doc.CardName = docReceived.CardName;

            if (company.BPLId != 0)
                doc.BPLId = company.BPLId;

            // With no project code on the entity, the project becomes the string "0".
            doc.Project = !string.IsNullOrWhiteSpace(company.PrjCode) ? company.PrjCode : "0";

            doc.DocDate = DataBaseAdapter.GetServerDate();
            doc.TaxDate = xmlDoc.DataNfse;
            doc.DocDueDate = docReceived.DataDeVencimento;

            // DocDate stays at the server date unless the setting for the row's direction is on
            // (ConsiderarDataDoDocumentoNfse for output, ConsiderarDataDoDocumentoNfseEntrada for
            // input); then it becomes the NFS-e date already held in TaxDate.
            if ((docReceived.InOrOut == InOrOutEnum.Saida && settingReceiv.ConsiderarDataDoDocumentoNfse) || (docReceived.InOrOut == InOrOutEnum.Entrada && settingReceiv.ConsiderarDataDoDocumentoNfseEntrada))
            {
                doc.DocDate = doc.TaxDate;
            }

            doc.DocTotal = xmlDoc.ValorTotal;
            // Comments come from the first XML item only; an XML without items makes First() throw
            // InvalidOperationException.
            doc.Comments = xmlDoc.Items.First().DescricaoServico.MaxLength(254).Trim();
            doc.SeqCode = docReceived.InOrOut == InOrOutEnum.Saida ? -1 : -2;
            doc.Serial = xmlDoc.NumeroNfse.To<int>();
            doc.SeriesStr = NormalizarSerieNfse(xmlDoc.SerieNfse);
            doc.SubStr = xmlDoc.SubStr;

            // With fiscal models enabled, a model entry for MODELO_NFSE is required: a missing
            // entry or an empty AbsEntry throws with directions to the settings screen. Otherwise
            // the fixed default 46 is used.
            var defaultModel = 46;

            if (settingReceiv.HabilitarModeloFiscal)
            {
                var model = settingReceiv.ModelosFiscais.Where(c =>
                    c.ModelXml.To<int>() == MODELO_NFSE.To<int>()).FirstOrDefault();

                if (model == null || string.IsNullOrEmpty(model.AbsEntry))
                    throw new Exception(
                        "Não encontrada configuração de Modelo Fiscal.\nAcesse as Configurações de recebimento, aba Modelos Fiscais para definir.");

                doc.Model = (eDocumentModelID)model.AbsEntry.To<int>();
            }
            else
            {
                doc.Model = (eDocumentModelID)defaultModel;
            }

            // GetLinesBy unzips and parses the XML again and calls CheckObjTypeIfNeed once more;
            // its ImportLine objects are cast to Line for the document.
            doc.Lines = GetLinesBy(docReceived, settingReceiv).Cast<Line>().ToList();

            foreach (var line in doc.Lines)
            {
                SetTaxInfo(doc, line, xmlDoc, docReceived, company, settingReceiv);
            }

            PreencherUtilizacaoDoParceiro(doc, company);

            // ObjType is set back to the row's type, so a document built as oDrafts still carries
            // the target type used in messages and installments.
            doc.ObjType = (eDocumentObjectType)docReceived.DocTypeId;

            // parcelas
            PreencherListaDeParcelas(doc, xmlDoc, settingReceiv, company, docReceived);

            PreencherCamposDeUsuarios(settingReceiv, docReceived, xmlDoc, doc);

            return doc;
        }

        /// <summary>
        /// Fills usage only on lines with Usage 0 and no base document, using the partner's main
        /// usage from PartnerStore; a 0 result changes nothing. The header MainUsage is set only
        /// when it currently converts to 0.
        /// </summary>
        private void PreencherUtilizacaoDoParceiro(Document doc, CompanySource company)
        {
            if (string.IsNullOrWhiteSpace(doc.CardCode)) return;

            var linhasSemUtilizacao = doc.Lines.Where(c => c.Usage == 0 && c.BaseEntry == 0).ToList();

            if (!linhasSemUtilizacao.Any()) return;

            var utilizacaoDoParceiro = _partnerService.ObterUsoPrincipal(company.CompanyDb, doc.CardCode);

            if (utilizacaoDoParceiro == 0) return;

            foreach (var line in linhasSemUtilizacao)
            {
                line.Usage = utilizacaoDoParceiro;
            }

            if (doc.TaxExtension.MainUsage.To<int>() == 0) doc.TaxExtension.MainUsage = utilizacaoDoParceiro.ToString();
        }

        /// <summary>
        /// Blank or null series become an empty string; any other value is trimmed and passed
        /// through MaxLength(3).
        /// </summary>
        private static string NormalizarSerieNfse(string serieNfse)
        {
            if (string.IsNullOrWhiteSpace(serieNfse)) return string.Empty;

            var serieNormalizada = serieNfse
                .SafeTrim()
                .MaxLength(3);

            return serieNormalizada;
        }

        /// <summary>
        /// Changes docReceived in place: when import for the row's direction is enabled but no
        /// document type is set (zero or null), DocTypeId falls back to oInvoices for output or
        /// oPurchaseInvoices for input. The change is only stored if the row is saved later, as
        /// AddSboDoc does.
        /// </summary>
        private static void CheckObjTypeIfNeed(DocReceived docReceived, ReceiptSetting settingReceiv)
        {
            if (docReceived.IsOutput && settingReceiv.DocNfseOutputEnabled && settingReceiv.DocOutputDocTypeNfseId.IsZeroOrNull())
                docReceived.DocTypeId = (int)eDocumentObjectType.oInvoices;

            if (!docReceived.IsOutput && settingReceiv.DocNfseInputEnabled && settingReceiv.DocInputDocTypeNfseId.IsZeroOrNull())
                docReceived.DocTypeId = (int)eDocumentObjectType.oPurchaseInvoices;
        }

        /// <summary>
        /// Reads the configured user-field values for this row's XmlTypeId from the raw XML. Each
        /// result is a tuple of setting, line index and value: header fields go into doc.Collumns,
        /// and line fields go to the line whose position in doc.Lines equals the index, skipping
        /// null values. Example: a tuple with index 1 lands on the second line.
        /// </summary>
        private void PreencherCamposDeUsuarios(ReceiptSetting settingReceiv, DocReceived docReceived, IXmlNfse xmlProc, Document doc)
        {
            var camposDeUsuariosParaConsiderar = settingReceiv.UserFields.Where(c => c.XmlTypeId == docReceived.XmlTypeId).ToList();

            var camposEncontrados = _camposDeUsuariosDoXml.ObterValoresDoCabecalho(xmlProc.XmlString, camposDeUsuariosParaConsiderar);

            IncluirCamposDeUsuarioNoDocumento(doc.DBName, doc.TableName, UserTableTypeEnum.Document, doc.Collumns, camposEncontrados);

            foreach (var line in doc.Lines)
            {
                var numeroDaLinha = doc.Lines.IndexOf(line);

                var camposEncontradosDaLinha = camposEncontrados.Where(c => c.Item2 == numeroDaLinha && c.Item3 != null).ToList();

                IncluirCamposDeUsuarioNoDocumento(doc.DBName, line.TableName, UserTableTypeEnum.LineOfDocument, line.Collumns, camposEncontradosDaLinha);
            }
        }

        /// <summary>
        /// Keeps only the tuples for the given table type and adds one typed column per tuple with
        /// its value; nothing is added when none match.
        /// </summary>
        private void IncluirCamposDeUsuarioNoDocumento(string companyDb, string tableName, UserTableTypeEnum userTableType, List<TableAdapterField> collumns, List<Tuple<ReceiptSettingUserField, int, object>> camposEncontrados)
        {
            var camposEncontradosDoDocumento = camposEncontrados.Where(c => c.Item1.UserFieldTableEnum == userTableType).ToList();

            if (!camposEncontradosDoDocumento.Any()) return;

            foreach (var tuple in camposEncontradosDoDocumento)
            {
                var column = ObterUserField(companyDb, tableName, tuple.Item1.UserFieldName);
                column.Value = tuple.Item3;

                collumns.Add(column);
            }
        }

        /// <summary>
        /// Builds the installment schedule, trying sources in order and stopping at the first that
        /// yields installments: the payment terms of a base order or blanket agreement, then the
        /// partner's payment terms (only with the fixed payment day setting on), then one
        /// installment for the whole XML total. With ConsidarVliqNfseImpostoRetido on, nothing is
        /// built and the existing installments and due date stay. A non-zero fixed day moves due
        /// dates onto that day of the month.
        /// </summary>
        public void PreencherListaDeParcelas(Document doc, IXmlNfse xmlDoc, ReceiptSetting settingReceiv, CompanySource company, DocReceived docReceived)
        {
            if (settingReceiv.ConsidarVliqNfseImpostoRetido) return;

            var novasParcelas = new List<Installment>();

            var deveAlterarDataVencimento = false;
            var diaFixoPn = 0;
            var foiPorPedido = false;

            if (settingReceiv.ConsiderarDataPgtFixaSap)
            {
                diaFixoPn = ObterDataFixaPagamento(doc, docReceived);

                // The due date is kept when the partner has no fixed day or the date is still
                // DateTime.MinValue; otherwise AlterarDia moves it onto the fixed day.
                doc.DocDueDate = diaFixoPn.IsZeroOrNull() || doc.DocDueDate == DateTime.MinValue ? doc.DocDueDate : doc.DocDueDate.AlterarDia(diaFixoPn);
            }

            deveAlterarDataVencimento = settingReceiv.ConsiderarDataPgtFixaSap && !diaFixoPn.IsZeroOrNull();

            // Base types that count as an order: for output, sales orders and blanket agreements;
            // for input, purchase orders, purchase delivery notes and blanket agreements.
            var typeDocBaseEntry = docReceived.InOrOut == InOrOutEnum.Saida ? new List<eDocumentObjectType> { eDocumentObjectType.oOrders, eDocumentObjectType.oBlanketAgreements } : new List<eDocumentObjectType> { eDocumentObjectType.oPurchaseOrders, eDocumentObjectType.oPurchaseDeliveryNotes, eDocumentObjectType.oBlanketAgreements };

            // Any ImportLine with AgrNo above 0 forces the blanket agreement branch even when the
            // order-installments setting is off.
            var possuiAgrupamento = doc.Lines.OfType<ImportLine>().Any(c => c.AgrNo > 0);

            if (((docReceived.InOrOut == InOrOutEnum.Saida ? settingReceiv.UsarParcelasDoPedidoDeVenda : settingReceiv.UsarParcelasDoPedidoDeCompra) &&
                doc.Lines.Any(c => typeDocBaseEntry.Contains(c.BaseType))) || possuiAgrupamento)
            {
                // Distinct non-zero BaseEntry values; when no line has a base, this branch adds
                // nothing and the flow goes on to the partner or single-installment step.
                var codigosDosPedidos = doc.Lines.Where(c => c.BaseEntry != 0).GroupBy(c => c.BaseEntry).Select(c => c.Key).ToList();

                if (codigosDosPedidos.Any())
                {
                    // The base type comes from the first line only, with None mapped to purchase
                    // orders; a grouped line switches to blanket agreements with the first AgrNo
                    // found.
                    var baseType = doc.Lines.Select(c => c.BaseType).FirstOrDefault();
                    var docType = (baseType == eDocumentObjectType.None ? eDocumentObjectType.oPurchaseOrders : baseType);
                    var agrNo = 0;

                    if (possuiAgrupamento)
                    {
                        docType = eDocumentObjectType.oBlanketAgreements;
                        agrNo = doc.Lines.OfType<ImportLine>().FirstOrDefault(c => c.AgrNo > 0).AgrNo;
                    }

                    var docuBase = ObterDocBase(settingReceiv, company, docReceived, codigosDosPedidos, docType, agrNo);

                    var quandoParcelasDiferenteUsarDocBase = docReceived.InOrOut == InOrOutEnum.Saida
                        ? settingReceiv.QuandoParcelasDiferenteDoXmlUsarPedidoDeVenda
                        : settingReceiv.QuandoParcelasDiferenteDoXmlUsarPedidoDeCompra;

                    // Whenever ObterDocBase returned a document, its GroupNum is expanded into
                    // installments against the document total and dates, and foiPorPedido blocks
                    // the partner step further down.
                    if (docuBase != null && (
                            !(novasParcelas.Any() & quandoParcelasDiferenteUsarDocBase) ||
                            doc.DownPaymentsToDraw.Any()
                        )
                    )
                    {

                        novasParcelas = ObterNovasParcelasDaCondicao(company, docuBase.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, diaFixoPn, deveAlterarDataVencimento);
                        foiPorPedido = true;

                    }

                    // GroupNum and payment method are overwritten even when no base document was
                    // found, becoming 0 and null, and the installment list is replaced by whatever
                    // was built, possibly empty. The due date follows the last installment.
                    doc.GroupNum = docuBase?.GroupNum ?? 0;
                    doc.PeyMethod = docuBase?.PeyMethod;

                    doc.Installments = novasParcelas;
                    doc.Installmnt = novasParcelas.Count;

                    if (novasParcelas.Any())
                    {
                        doc.DocDueDate = novasParcelas.LastOrDefault().DueDate;
                    }
                }

                // Returns only when installments were built; otherwise the later steps run with
                // GroupNum possibly already reset to 0.
                if (novasParcelas.Any()) return;
            }

            // Partner terms are used only with the fixed-day setting on, a CardCode on the row and
            // no schedule from an order; a partner GroupNum of -1 skips this step.
            if (settingReceiv.ConsiderarDataPgtFixaSap && !string.IsNullOrEmpty(docReceived.CardCode) && !foiPorPedido)
            {
                var businessPartner = B1Helper.GetBusinessPartner(docReceived.CardCode, doc.DBName);

                if (businessPartner.GroupNum != -1)
                {
                    novasParcelas = ObterNovasParcelasDaCondicao(company, businessPartner.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, diaFixoPn, deveAlterarDataVencimento);

                    if (!novasParcelas.IsEmpty())
                    {
                        doc.DocDueDate = novasParcelas.LastOrDefault().DueDate;
                        doc.Installments = novasParcelas;
                        doc.Installmnt = novasParcelas.Count;
                    }
                }

                if (novasParcelas.Any()) return;
            }


            // Fallback: one installment for xmlDoc.ValorTotal, due on the first date derived from
            // GroupNum and moved to the fixed day when one applies; the document due date follows
            // it.
            var primeiroVencimento = ObterVencimentoDaPrimeiraParcela(doc, xmlDoc, company, docReceived);

            var list = new List<Installment>
            {
                new Installment(doc.DBName, doc.ObjType)
                {
                    InstlmntID = 1,
                    DueDate = deveAlterarDataVencimento ? primeiroVencimento.AlterarDia(diaFixoPn) : primeiroVencimento,
                    InsTotal = xmlDoc.ValorTotal
                }
            };

            doc.Installments = list;
            doc.Installmnt = list.Count;
            doc.DocDueDate = list.First().DueDate;
        }

        /// <summary>
        /// Without payment terms (GroupNum 0), returns the row's due date, or the NFS-e date when
        /// the row has none. Otherwise takes the base date from the term's start rule, adds
        /// ExtraDays and ExtraMonth, then the first term line's InstMonth and InstDays if there is
        /// a line. Example: base date on day 5, ExtraDays 10, ExtraMonth 1 and a first line of 0
        /// months and 30 days gives day 15 of the following month plus 30 days.
        /// </summary>
        private static DateTime ObterVencimentoDaPrimeiraParcela(Document doc, IXmlNfse xmlDoc, CompanySource company, DocReceived docReceived)
        {
            var vencimentoPadrao = docReceived.DataDeVencimento != DateTime.MinValue ? docReceived.DataDeVencimento : xmlDoc.DataNfse;

            if (doc.GroupNum == 0)
            {
                return vencimentoPadrao;
            }

            var condicao = B1Helper.GetPaymentTerm(doc.GroupNum, company.CompanyDb);

            var parcelas = B1Helper.GetPaymentTermLines(doc.GroupNum, company.CompanyDb);

            var parcelaUnica = parcelas.FirstOrDefault();

            var dataBase = CondicaoPagamentoInicioDeSap.ObterDataBaseVencimento(company.CompanyDb, doc.GroupNum, doc.DocDate, doc.TaxDate);

            dataBase = dataBase.AddDays(condicao.ExtraDays);
            var data1 = dataBase.AddMonths(condicao.ExtraMonth);

            if (parcelaUnica != null)
            {
                dataBase = data1.AddMonths(parcelaUnica.InstMonth);

                return dataBase.AddDays(parcelaUnica.InstDays);
            }

            return data1;
        }

        /// <summary>
        /// Returns 0, meaning no fixed day, when the row has no CardCode or no received date;
        /// otherwise passes the day of the month of DateReceived to PartnerStore and returns what
        /// it gives back.
        /// </summary>
        private int ObterDataFixaPagamento(Document doc, DocReceived docReceived)
        {
            if (string.IsNullOrWhiteSpace(docReceived.CardCode) || docReceived.DateReceived == DateTime.MinValue)
                return 0;

            var dataDeRecimento = docReceived.DateReceived.Day;

            return _partnerService.GetDataPagamentoParceiro(doc.DBName, docReceived.CardCode, dataDeRecimento);
        }

        /// <summary>
        /// Expands payment term codigoDaCondicao into installments. A term with InstNum 0 and no
        /// lines becomes one 100% line using ExtraMonth and ExtraDays. Each due date is the base
        /// date plus InstMonth months and InstDays days, moved to the fixed day only when required
        /// and the term's start rule does not already set the day. Percentages are made to total
        /// 100 by adding the gap to the last line, then each amount is total times percent over
        /// 100, rounded to 2 places. Example: 30/30/30 becomes 30/30/40, and 1000 gives 300, 300,
        /// 400.
        /// </summary>
        private static List<Installment> ObterNovasParcelasDaCondicao(CompanySource company, int codigoDaCondicao, decimal totalDoPedido, DateTime docDate, DateTime taxDate, int diaFixoPn, bool deveAlterarDataVencimento)
        {
            var novaLista = new List<Installment>();

            var condicao = B1Helper.GetPaymentTerm(codigoDaCondicao, company.CompanyDb);

            var condicaoLines = B1Helper.GetPaymentTermLines(codigoDaCondicao, company.CompanyDb);

            if (condicao.InstNum == 0 && !condicaoLines.Any())
            {
                condicaoLines.Add(new PaymentTermsLine { InstPrcnt = 100, InstMonth = condicao.ExtraMonth, InstDays = condicao.ExtraDays });
            }

            var dataBase = CondicaoPagamentoInicioDeSap.ObterDataBaseVencimento(company.CompanyDb, codigoDaCondicao, docDate, taxDate);

            var condicaoDefineODia = CondicaoPagamentoInicioDeSap.CondicaoDefineODia(CondicaoPagamentoInicioDeSap.ObterInicioDe(company.CompanyDb, codigoDaCondicao));

            int numeroSequencial = 1;

            foreach (var condicaoLine in condicaoLines)
            {
                var newDueDate = dataBase.AddMonths(condicaoLine.InstMonth).AddDays(condicaoLine.InstDays);

                var variableInstallment = new Installment
                {
                    InstlmntID = numeroSequencial++,
                    InstPrcnt = condicaoLine.InstPrcnt,
                    DueDate = deveAlterarDataVencimento && !condicaoDefineODia ? newDueDate.AlterarDia(diaFixoPn) : newDueDate
                };

                novaLista.Add(variableInstallment);
            }

            var somaParcelas = 100 - novaLista.Sum(c => c.InstPrcnt);

            if (somaParcelas != 0 && novaLista.Any())
                novaLista.Last().InstPrcnt = novaLista.Last().InstPrcnt + somaParcelas;

            foreach (var item in novaLista)
            {
                // Lines at 0% keep their default InsTotal instead of a computed 0.
                if (item.InstPrcnt != 0)
                    item.InsTotal = Math.Round(totalDoPedido * (item.InstPrcnt / 100), 2);
            }


            return novaLista;
        }

        /// <summary>
        ///     Altera as configurações padrões para o doc base a ser usado no documento
        /// </summary>
        /// <param name="settingReceiv"></param>
        /// <param name="company"></param>
        /// <param name="docReceived"></param>
        /// <param name="codigosDosPedidos"></param>
        /// <param name="docType"></param>
        /// <returns></returns>
        private Document ObterDocBase(ReceiptSetting settingReceiv, CompanySource company, DocReceived docReceived,
            List<int> codigosDosPedidos, eDocumentObjectType docType, int idContrato)
        {
            // For blanket agreements only GroupNum and PayMethod of agreement idContrato are
            // needed, wrapped in a new Document; if the agreement is not found, the code falls
            // through to the document query below with the same type.
            if (docType == eDocumentObjectType.oBlanketAgreements)
            {
                var ga = _docService.ObterContratoGuardaChuva(company, docType, idContrato);

                if (ga != null)
                {
                    return new Document
                    {
                        GroupNum = (int)ga.GroupNum,
                        PeyMethod = ga.PayMethod
                    };
                }
            }

            // With one base entry or none, the first document found (or null) is returned. With
            // several, the setting for the direction decides: newest or oldest by DocDate, each
            // noted in history; any other value notes it and returns null, which later leaves
            // GroupNum at 0 in PreencherListaDeParcelas.
            var orders = _docService.ObterDocumentos(company, docType, codigosDosPedidos);

            if (codigosDosPedidos.Count <= 1) return orders.FirstOrDefault();

            var paraONota = docReceived.InOrOut == InOrOutEnum.Saida ? settingReceiv.MaisDeUmPedidoDeVendaUsarEnum : settingReceiv.MaisDeUmPedidoDeCompraUsarEnum;

            switch (paraONota)
            {
                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisRecente:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais recente.", DocReceivedStatusEnum.None);
                    return orders.OrderByDescending(c => c.DocDate).FirstOrDefault();
                case MaisDeUmPedidoDeCompraUsarEnum.UsarOMaisAntigo:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi usar o mais antigo.", DocReceivedStatusEnum.None);
                    return orders.OrderBy(c => c.DocDate).FirstOrDefault();
                default:
                    _histStore.AddHistoricBy(docReceived.Id, "Foi encontrado mais de um pedido base e a opção foi não considerar o pedido", DocReceivedStatusEnum.None);
                    return null;
            }
        }

        /// <summary>
        /// Copies the taker's address from the stored XML into the tax extension's B fields for
        /// generic-partner rows. It keeps only TomadorServico, then wraps the inner content of its
        /// first Endereco element in an Endereco1 root, so the next lookup of Endereco finds the
        /// nested street element instead of the container. State is written only when not blank;
        /// the other fields are assigned even when their tag is absent, which gives null.
        /// </summary>
        public void SetEndXml(Document doc, DocReceived docReceived)
        {
            var xml = docReceived.XmlFile.UnZipStr();

            _xDoc.LoadXml(xml);

            xml = _xDoc.GetElementsByTagName("TomadorServico")?.Item(0)?.OuterXml;

            _xDoc.LoadXml(xml);

            xml = "<Endereco1>" + _xDoc.GetElementsByTagName("Endereco")?.Item(0)?.InnerXml + "</Endereco1>";

            _xDoc.LoadXml(xml);

            var endereco = _xDoc.GetElementsByTagName("Endereco")?.Item(0)?.InnerXml;
            var numero = _xDoc.GetElementsByTagName("Numero")?.Item(0)?.InnerXml;
            var complemento = _xDoc.GetElementsByTagName("Complemento")?.Item(0)?.InnerXml;
            var bairro = _xDoc.GetElementsByTagName("Bairro")?.Item(0)?.InnerXml;
            var uf = _xDoc.GetElementsByTagName("Uf")?.Item(0)?.InnerXml;
            var cep = _xDoc.GetElementsByTagName("Cep")?.Item(0)?.InnerXml;

            doc.TaxExtension.BlockB = bairro;
            doc.TaxExtension.BuildingB = complemento;

            if (!string.IsNullOrWhiteSpace(uf))
            {
                doc.TaxExtension.StateB = uf;
            }

            doc.TaxExtension.StreetB = endereco;
            doc.TaxExtension.StreetNoB = numero;
            doc.TaxExtension.ZipCodeB = cep;
        }

        /// <summary>
        /// Builds one ImportLine per matched SAP item. Items are collected per FoundByEnum: taken
        /// from a base purchase order for integration rows with BaseDocIntegration above 0, or
        /// looked up per XML item otherwise; a reimbursement item may be added after that. With no
        /// match at all, lines are built from the XML descriptions without an ItemCode, and
        /// TryAddSboDoc later rejects them.
        /// </summary>
        public List<ImportLine> GetLinesBy(DocReceived docReceived, ReceiptSetting settingReceiv)
        {
            Log.DebugFormat("Obtendo Linhas para o documento [{0}]", docReceived.KeyNfe);
            CheckObjTypeIfNeed(docReceived, settingReceiv);

            var company = GetCompanyBy(docReceived.CompanyId);
            var xml = docReceived.XmlFile.UnZipStr();

            var xmlDoc = docReceived.DocInseridoPorLote ? _xmlService.ObterNfseEmitidaEmLote(xml, docReceived.IbgeCode) : _xmlService.GetXmlNfse(xml, docReceived.IbgeCode);
            var codedocObjTo = GetDocObjTo(company, docReceived.InOrOut);

            var items = new Dictionary<FoundByEnum, List<Item>>();
            var itensBase = new List<Line>();

            var copiarDeOutroPedido = docReceived.ImportSource == ImportSourceEnum.Integracao && docReceived.BaseDocIntegration > 0;

            if (copiarDeOutroPedido)
            {
                AddItensDoDocumentoBaseDaIntegracao(docReceived, company, items, itensBase);
            }
            else
            {
                // Output tries the item code mapping first and input tries the partner catalog
                // first; for each XML item only the first method that finds something adds items.
                var foundBy = docReceived.InOrOut == InOrOutEnum.Saida
                    ? new List<FoundByEnum> { FoundByEnum.ByItemCode, FoundByEnum.ByPartnerCatalog }
                    : new List<FoundByEnum> { FoundByEnum.ByPartnerCatalog, FoundByEnum.ByItemCode };

                foreach (var itemXml in xmlDoc.Items)
                {
                    foreach (var founByEnum in foundBy)
                    {
                        var itemFoun = false;

                        switch (founByEnum)
                        {
                            case FoundByEnum.ByPartnerCatalog:
                                itemFoun = AddItemsByPartnerCatalog(docReceived, settingReceiv, company, items, itemXml, founByEnum);
                                break;
                            case FoundByEnum.ByItemCode:
                                itemFoun = TryAddItemByItemCode(docReceived, settingReceiv, company, items, itemXml);
                                break;
                        }

                        if (itemFoun) break;
                    }
                }
            }

            // The reimbursement item is kept under FoundByEnum.None, the same key used for
            // integration base items.
            AddItemReembolso(settingReceiv, xmlDoc, company, items);

            var itensEncontrados = items
                .SelectMany(x => x.Value.Select(item => (x.Key, item)))
                .ToList();

            var lines = new List<ImportLine>();

            // With more than one matched item, each line uses its own AvgPrice, which the finders
            // set to the XML unit value; with exactly one, the line takes the whole DocTotal.
            // Example: items at 40 and 60 give lines of 40 and 60, while a single item on a 100
            // invoice gives a line of 100.
            var mspreservarValorXml = itensEncontrados.Count() > 1;

            var indexItemBase = 0;

            // With no match, each XML item becomes a line of quantity 1 priced at the whole
            // DocTotal, with the configured CFOP, usage and warehouse and no ItemCode.
            if (itensEncontrados.IsEmpty())
            {
                foreach (var itemXml in xmlDoc.Items)
                {
                    var line = new ImportLine { ObjType = (eDocumentObjectType)docReceived.DocTypeId };

                    line.Dscription = itemXml.DescricaoServico;

                    line.cProd = itemXml.CodigoServico;
                    line.xProd = line.Dscription.MaxLength(100);

                    line.CardCode = docReceived.CardCode;
                    line.Quantity = 1;
                    line.CFOPCode = codedocObjTo.Cfop;
                    line.PriceBefDi = docReceived.DocTotal;
                    line.Price = docReceived.DocTotal;
                    line.LineTotal = docReceived.DocTotal;
                    line.Usage = codedocObjTo.UsageId;
                    line.WhsCode = codedocObjTo.WhsCode;
                    line.NumPerMsr = 1;

                    lines.Add(line);
                }

                return lines;
            }

            foreach (var item in itensEncontrados)
            {
                var encontradoPor = item.Item1;
                var b1Item = item.Item2;

                var line = new ImportLine { ObjType = (eDocumentObjectType)docReceived.DocTypeId };
                var ncmCode = new NCMCode();

                // For NCMCode -1 no lookup is done and the NcmCode of a new NCMCode object is
                // used.
                if (b1Item.NCMCode != -1)
                {
                    ncmCode = B1Helper.GetNCMCode(b1Item.NCMCode, company.CompanyDb);
                }

                line.ItemCode = b1Item.ItemCode;
                line.Dscription = b1Item.ItemName;
                line.cProd = line.ItemCode;
                line.xProd = line.Dscription.MaxLength(100);

                line.CardCode = docReceived.CardCode;
                line.Ean = b1Item.CodeBars;
                line.Ncm = ncmCode.NcmCode;
                line.unitMsr = b1Item.BuyUnitMsr;
                line.Quantity = 1;
                line.CFOPCode = codedocObjTo.Cfop;
                line.PriceBefDi = mspreservarValorXml ? b1Item.AvgPrice : docReceived.DocTotal;
                line.Price = mspreservarValorXml ? b1Item.AvgPrice : docReceived.DocTotal;
                line.LineTotal = mspreservarValorXml ? b1Item.AvgPrice : docReceived.DocTotal;
                line.Usage = codedocObjTo.UsageId;
                line.WhsCode = codedocObjTo.WhsCode;
                line.NumPerMsr = 1;
                line.FoundBy = encontradoPor;

                // Integration lines are paired with the base order lines by position: the i-th
                // found item takes the i-th base line's DocEntry, LineNum and prices, with the
                // base type set to purchase order. Items past the number of base lines go on to
                // the base-document search below.
                if (copiarDeOutroPedido && indexItemBase < itensBase.Count)
                {
                    var itemBase = itensBase[indexItemBase];

                    line.BaseType = eDocumentObjectType.oPurchaseOrders;
                    line.BaseEntry = itemBase.DocEntry;
                    line.BaseLine = itemBase.LineNum;
                    line.PriceBefDi = itemBase.PriceBefDi;
                    line.Price = itemBase.Price;
                    line.LineTotal = itemBase.LineTotal;

                    lines.Add(line);

                    indexItemBase++;

                    continue;
                }

                // Every base document type allowed for the line's type is searched, first by
                // partner and document total, then by partner, item and line total; both may set a
                // base, so a match from the second search replaces one from the first.
                var docTypes = line.ObjType == eDocumentObjectType.None ?
                              new List<eDocumentObjectType>() :
                              new DocTypeBaseService().GetBaseDocsBy(line.ObjType);

                foreach (var docType in docTypes)
                {
                    var doc = new Document(company.CompanyDb, docType);

                    SetPedidoPorPnETotalDoDocumento(xmlDoc, doc, docType, line, docReceived, settingReceiv);

                    SetPedidoPorPnEItemEValorLinha(company.CompanyDb, docType, line, docReceived, settingReceiv);
                }

                lines.Add(line);

                indexItemBase++;
            }

            return lines;
        }

        /// <summary>
        /// Looks up catalog items for the partner and the XML service code, honouring the
        /// inactive-items setting. Each returned item gets the XML unit value in AvgPrice and is
        /// added under metodoPesquisa. Returns false only when the lookup returns no groups.
        /// </summary>
        private bool AddItemsByPartnerCatalog(DocReceived docReceived, ReceiptSetting settingReceiv, CompanySource company, Dictionary<FoundByEnum, List<Item>> items, IXmlItem itemXml, FoundByEnum metodoPesquisa)
        {
            var itemsByCatalog = _itemService
                .GetByCatalogBySubstititute(company.CompanyDb, docReceived.CardCode, settingReceiv.NaoProcurarProdutoInativo, company.Id, docReceived.Id, metodoPesquisa == FoundByEnum.ByPartnerCatalog, itemXml.CodigoServico)
                .Values;

            if (!itemsByCatalog.Any())
                return false;

            foreach (var it in itemsByCatalog)
            {
                it.ForEach(c =>
                {
                    c.AvgPrice = itemXml.ValorUnitario;
                });

                if (items.TryGetValue(metodoPesquisa, out var lt))
                {
                    lt.AddRange(it);
                }
                else
                {
                    items[metodoPesquisa] = new List<Item>(it);
                }
            }

            return true;
        }

        /// <summary>
        /// Maps the XML code to an item through the entity's service code table, by activity code
        /// or by service code as the XML item says. For input rows a mapped item must also be in
        /// the partner's catalog, or it is dropped. If nothing is left, the XML service code is
        /// tried directly as an item code. The item is then read from SAP, a null ItemCode returns
        /// false, and the XML unit value goes into AvgPrice.
        /// </summary>
        private bool TryAddItemByItemCode(DocReceived docReceived, ReceiptSetting settingReceiv, CompanySource company, Dictionary<FoundByEnum, List<Item>> items, IXmlItem itemXml)
        {
            var itemCode = itemXml.ObterItemPeloCodAtividade ? GetItemCodeForActivit(settingReceiv.EntityId, itemXml.CodigoServico) : GetItemCode(settingReceiv.EntityId, itemXml.CodigoServico);

            var isInput = docReceived.InOrOut == InOrOutEnum.Entrada;

            if (!string.IsNullOrEmpty(itemCode) & isInput)
            {
                if (!ItemEstaNoCatalogoDoParceiro(docReceived.CardCode, settingReceiv, company, itemCode))
                    itemCode = null;
            }

            if (string.IsNullOrEmpty(itemCode))
            {
                itemCode = _itemService
                    .GetByItemCode(company.CompanyDb, settingReceiv.NaoProcurarProdutoInativo, itemXml.CodigoServico)
                    .Keys.FirstOrDefault();
            }

            if (string.IsNullOrEmpty(itemCode)) return false;

            var found = B1Helper.GetItem(itemCode, company.CompanyDb);

            if (found.ItemCode == null) return false;

            found.AvgPrice = itemXml.ValorUnitario;

            if (items.TryGetValue(FoundByEnum.ByItemCode, out var lt))
            {
                lt.Add(found);
            }
            else
            {
                items[FoundByEnum.ByItemCode] = new List<Item> { found };
            }

            return true;
        }

        /// <summary>
        /// False when the row has no CardCode; otherwise true when a catalog row's ItemCode equals
        /// itemCode, ignoring case.
        /// </summary>
        private bool ItemEstaNoCatalogoDoParceiro(string cardCode, ReceiptSetting settingReceiv, CompanySource company, string itemCode)
        {
            if (string.IsNullOrWhiteSpace(cardCode)) return false;

            var rows = _itemService.ObterCatalogoParceiroPorItemCode(company.CompanyDb, cardCode, settingReceiv, itemCode);

            return rows.Any(c => string.Equals(c["ItemCode"] as string, itemCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the configured reimbursement item unless VerifyIfAddReembolso says to skip it. Its
        /// price is the reimbursed value minus the invoice total: ValorReembolsado 1200 with
        /// ValorTotal 1000 gives a line of 200. A null item from GetItem adds nothing.
        /// </summary>
        private void AddItemReembolso(ReceiptSetting settingReceiv, IXmlNfse xml, CompanySource company, Dictionary<FoundByEnum, List<Item>> items)
        {
            if (VerifyIfAddReembolso(settingReceiv, xml, "SP"))
                return;

            var itemReemb = B1Helper.GetItem(settingReceiv.ItemCodeReembolsoNfse, company.CompanyDb);

            if (itemReemb == null)
                return;

            itemReemb.AvgPrice = xml.ValorReembolsado - xml.ValorTotal;

            if (items.TryGetValue(FoundByEnum.None, out var lt))
            {
                lt.Add(itemReemb);
                return;
            }

            items[FoundByEnum.None] = new List<Item> { itemReemb };
        }

        /// <summary>
        /// Finds the purchase order whose DocNum equals BaseDocIntegration and reloads it by
        /// DocEntry; if either step fails, nothing is added and GetLinesBy has no base items. Only
        /// lines whose LineNum is listed in the stored integration base rows are copied, and no
        /// stored rows throws. Each copied line goes into itensBase in order and its item under
        /// FoundByEnum.None.
        /// </summary>
        private void AddItensDoDocumentoBaseDaIntegracao(DocReceived docReceived, CompanySource company, Dictionary<FoundByEnum, List<Item>> items, List<Line> itensBase)
        {
            var basePedido = new Document(company.CompanyDb, eDocumentObjectType.oPurchaseOrders);
            var pedido = ObterPedidoPorDocNum(docReceived, basePedido);

            if (pedido == null || !basePedido.GetByKey(pedido.DocEntry)) return;

            // Lines are cleared before FillLines so the order's lines are loaded from the
            // database.
            basePedido.Lines = null;
            basePedido.FillLines();

            var listaDocumentAtachBase = DBInvOne.GetAll<DocReceivedIntegrationDocumentsBase>(new KeyValuePair<string, object>(DocReceivedIntegrationDocumentsBase.FieldsName.DocReceivedID, docReceived.Id));

            if (!listaDocumentAtachBase.Any())
                throw new Exception("Não encontrado linha do documento base");

            var itensBasePedido = basePedido.Lines
                                    .Where(c => listaDocumentAtachBase.Any(d => d.BaseLineNum == c.LineNum));

            foreach (var line in itensBasePedido)
            {
                if (line == null)
                    throw new Exception("Não encontrado linha do documento base");

                itensBase.Add(line);

                var item = B1Helper.GetItem(line.ItemCode, company.CompanyDb);

                if (items.TryGetValue(FoundByEnum.None, out var lt))
                {
                    lt.Add(item);
                }
                else
                {
                    items[FoundByEnum.None] = new List<Item> { item };
                }
            }
        }

        /// <summary>
        /// Returns true when no reimbursement item may be added: the provider state differs from
        /// MUNICIPIO_SP (case-insensitive), the reimbursement setting is off, or the reimbursed
        /// value is not positive.
        /// </summary>
        private static bool VerifyIfAddReembolso(ReceiptSetting settingReceiv, IXmlNfse xml, string MUNICIPIO_SP)
        {
            return string.Compare(xml.UfPrestador, MUNICIPIO_SP, StringComparison.OrdinalIgnoreCase) != 0 || !settingReceiv.ReembolsoNfse ||
                   xml.ValorReembolsado <= 0;
        }

        /// <summary>
        ///     Adiciona ao doc base o item e valor do item do documento
        /// </summary>
        /// <param name="objtType"></param>
        /// <param name="newLine"></param>
        /// <param name="docReceived"></param>
        /// <param name="receiptSetting"></param>
        private void SetPedidoPorPnEItemEValorLinha(string companyDb, eDocumentObjectType objtType, ImportLine newLine, DocReceived docReceived, ReceiptSetting receiptSetting)
        {
            // Skipped when the setting is off, for purchase delivery notes, for type None or
            // without a company database. Among the partner's open documents with a line of the
            // same item and line total, the lowest DocEntry is chosen, and its lines are cleared
            // so SetBaseDocByItemEValorLinha loads them fresh.
            if (!receiptSetting.ProcurarPedidoNfsePorPnItemEValorLinha || objtType == eDocumentObjectType.oPurchaseDeliveryNotes ||
                objtType == eDocumentObjectType.None || string.IsNullOrWhiteSpace(companyDb)) return;

            var docs = ObterPedidoPorPnEItemEValorLinha(docReceived, companyDb, objtType, newLine);

            if (docs.Any())
            {
                var docEntry = docs.Min(c => c.DocEntry);
                var doc = new Document(companyDb, objtType);

                if (doc.GetByKey(docEntry))
                {
                    doc.Lines = null;

                    SetBaseDocByItemEValorLinha(doc, newLine, docReceived);
                }
            }
        }

        /// <summary>
        /// Links to the first open line that matches both item code and line total exactly; without
        /// such a line the import line keeps no base.
        /// </summary>
        private void SetBaseDocByItemEValorLinha(Document doc, ImportLine newLine, DocReceived docReceived)
        {
            if (doc.Lines.IsEmpty()) doc.FillLines();

            var lineN =
                doc.Lines.FirstOrDefault(
                    c => c.ItemCode == newLine.ItemCode && c.LineTotal == newLine.LineTotal && c.LineStatus != eDocStatus.Close);

            if (lineN != null) SetBaseDocBy(lineN, newLine, docReceived);
        }

        /// <summary>
        /// Two queries: lines of objtType with the item and line total give the distinct DocEntry
        /// values, then documents among those entries that belong to the row's partner and are
        /// open. Types without a table suffix, and empty results, return an empty list.
        /// </summary>
        public List<Document> ObterPedidoPorPnEItemEValorLinha(DocReceived docReceived, string companyDb, eDocumentObjectType objtType, ImportLine newLine)
        {
            if (objtType == eDocumentObjectType.None || string.IsNullOrWhiteSpace(companyDb))
                return new List<Document>();

            if (DocumentObjectType.GetTableNameSufix(objtType).SafeTrim().Length == 0) return new List<Document>();

            var line = new Line(companyDb, objtType);
            var lineQuery = new TableQuery(line);

            lineQuery.Where.Add(new QueryParam(line.Collumns[Line.FieldsName.ItemCode], newLine.ItemCode));
            lineQuery.Where.Add(new QueryParam(line.Collumns[Line.FieldsName.LineTotal], newLine.LineTotal));

            var docEntrys = line.FillCollection<Line>(lineQuery).Select(c => c.DocEntry).Distinct().ToList();
            if (!docEntrys.Any()) return new List<Document>();

            var doc = new Document(companyDb, objtType);
            var query = new TableQuery(doc);

            query.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocEntry], eCondition.In, docEntrys));
            query.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.CardCode], docReceived.CardCode));
            query.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocStatus],
                DocStatus.ToDocStatusString(eDocStatus.Open)));

            return doc.FillCollection<Document>(query);
        }

        /// <summary>
        ///     Adiciona ao doc base o item e total do documento
        /// </summary>
        /// <param name="objtType"></param>
        /// <param name="newLine"></param>
        /// <param name="docReceived"></param>
        /// <param name="receiptSetting"></param>
        private void SetPedidoPorPnETotalDoDocumento(IXmlNfse xmlProc, Document doc, eDocumentObjectType objtType, ImportLine newLine, DocReceived docReceived, ReceiptSetting receiptSetting)
        {
            // The passed doc is both the query template and the object that receives the chosen
            // document. Skipped when the setting is off or for delivery notes. The partner's open
            // documents whose DocTotal equals the XML total are found, the lowest DocEntry is
            // loaded, and SetBaseDocBy links the first open line with the same item, whatever its
            // value.
            if (!receiptSetting.ProcurarPedidoNfsePorTotalECodigoPn || objtType == eDocumentObjectType.oPurchaseDeliveryNotes) return;

            var docs = ObterPedidoPorPnETotalDoDocumento(xmlProc, docReceived, doc);

            if (docs.Any())
            {
                var docEntry = docs.Min(c => c.DocEntry);

                if (doc.GetByKey(docEntry))
                {
                    doc.Lines = null;

                    SetBaseDocBy(doc, newLine, docReceived);
                }
            }
        }

        /// <summary>
        /// Unlike the item-and-value search, only the item code and open status are compared here.
        /// </summary>
        private void SetBaseDocBy(Document doc, ImportLine newLine, DocReceived docReceived)
        {
            if (doc.Lines.IsEmpty()) doc.FillLines();

            var lineN = doc.Lines.FirstOrDefault(c =>
                c.ItemCode == newLine.ItemCode && c.LineStatus != eDocStatus.Close);

            if (lineN != null) SetBaseDocBy(lineN, newLine, docReceived);
        }

        /// <summary>
        /// Links targetLine to baseLine. Batch or serial data on the target is dropped, with a
        /// history note, when the base item manages neither. The base usage is copied, the pair is
        /// checked by ValidadeBaseDoc except for integration rows (a failed check throws out of
        /// GetLinesBy), then the base reference is set; the warehouse follows the base when
        /// BaseWhsToDestination is on.
        /// </summary>
        public void SetBaseDocBy(Line baseLine, Line targetLine, DocReceived docReceived)
        {
            if (targetLine.BatchNumbes.Any())
            {
                var item = B1Helper.GetItem(baseLine.ItemCode, baseLine.DBName);

                if (item.ManBtchNum != eYesNo.Yes && item.ManSerNum != eYesNo.Yes)
                {
                    var message = $"Não encontrada configurações de lote / série para o item [{baseLine.ItemCode}].\n" +
                                  $"As informações do lote serão desconsideradas.";

                    _histStore.AddHistoricBy(docReceived.Id, message, docReceived.StatusEnum);

                    targetLine.BatchNumbes = new List<BatchNumber>();
                }
            }

            var settingReceiv = GetRecepitSettingOrEmpty(docReceived.CompanyId);

            targetLine.Usage = baseLine.Usage;

            if (docReceived.ImportSource != ImportSourceEnum.Integracao)
                ValidadeBaseDoc(baseLine, targetLine, settingReceiv);

            targetLine.BaseType = baseLine.ObjType;
            targetLine.BaseEntry = baseLine.DocEntry;
            targetLine.BaseLine = baseLine.LineNum;

            if (settingReceiv.BaseWhsToDestination && !string.IsNullOrEmpty(baseLine.WhsCode))
                targetLine.WhsCode = baseLine.WhsCode;
        }

        /// <summary>
        /// Matches CardCode, a DocTotal exactly equal to the XML total, and open status.
        /// </summary>
        public List<Document> ObterPedidoPorPnETotalDoDocumento(IXmlNfse xmlProc, DocReceived docReceived, Document doc)
        {
            var where = new TableQuery(doc);
            where.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.CardCode], docReceived.CardCode));
            where.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocTotal], xmlProc.ValorTotal));
            where.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocStatus], DocStatus.ToDocStatusString(eDocStatus.Open)));

            return doc.FillCollection<Document>(where);
        }

        /// <summary>
        /// Matches DocNum against BaseDocIntegration and returns null when no document has that
        /// number.
        /// </summary>
        public Document ObterPedidoPorDocNum(DocReceived docReceived, Document doc)
        {
            var _where = new TableQuery(doc);
            _where.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocNum], docReceived.BaseDocIntegration));

            return doc.FillCollection<Document>(_where).FirstOrDefault();
        }

        /// <summary>
        /// Maps an activity code to an item code through the service code table, limited to the
        /// entity and its municipality; the first match wins, and no match returns an empty string,
        /// which TryAddItemByItemCode treats as not found.
        /// </summary>
        private string GetItemCodeForActivit(int entityId, string serviceCode)
        {
            var entity = DBTaxOne.GetByKey<Entidade>(entityId, "Entidades");

            var code = DBTaxOne.CreateObject<CodigoServico>();

            var query = new TableQuery(code);
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.EntidadeId], entityId));
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.NumeroCodigoAtividade], serviceCode));
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.CountyId], entity.Municipio));

            var list = code.FillCollection<CodigoServico>(query);

            if (list.Any())
            {
                return list.First().ItemCode;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetItemCodeForActivit, but matching NumeroCodigoServico.
        /// </summary>
        private string GetItemCode(int entityId, string serviceCode)
        {
            var entity = DBTaxOne.GetByKey<Entidade>(entityId, "Entidades");

            var code = DBTaxOne.CreateObject<CodigoServico>();

            var query = new TableQuery(code);
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.EntidadeId], entityId));
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.NumeroCodigoServico], serviceCode));
            query.Where.Add(new QueryParam(code.Collumns[CodigoServico.FieldsName.CountyId], entity.Municipio));

            var list = code.FillCollection<CodigoServico>(query);

            if (list.Any())
            {
                return list.First().ItemCode;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the line's tax code and rebuilds its withholding list from scratch on each call.
        /// The non-withheld code is matched on the first item's service rate. Each withheld tax
        /// present in the XML (ISS summed over items, then INSS, IR, COFINS, PIS, CSLL) is added
        /// only when a code exists for its rate, taken as amount over ValorTotal times 100.
        /// Example: ISS 50 on 1000 gives 5. A positive amount with ValorTotal 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static void SetTaxInfo(Document doc, Line line, IXmlNfse xml, DocReceived docReceived, CompanySource company, ReceiptSetting receiptSetting)
        {

            Log.DebugFormat("Atribuindo O Código de Imposto para o item [{0}:{1}]", line.ItemCode, line.Dscription);

            var taxInCommadty = xml.Items.Sum(c => c.ValorIssrf);

            var taxReceiptSettingNotWithheldTax = GetTaxCodeNotWithheld(receiptSetting.EntityId, docReceived.IsOutput, xml.Items.First().AliquotaServico);
            line.TaxCode = taxReceiptSettingNotWithheldTax.TaxCode;
            line.WithholdingTaxes = new List<DocumentWithholdingTax>();

            if (taxInCommadty > 0)
            {
                // The ISS rate is not rounded here, while the other taxes are first rounded to
                // four places; GetTaxCodeWithheld then rounds all of them to two.
                var rateTaxCode = (taxInCommadty / xml.ValorTotal) * 100;

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, rateTaxCode, docReceived.IsOutput, WtTypeEnum.Iss);

                if (!string.IsNullOrEmpty(taxReceiptSetting.TaxCode))
                {
                    var withHolding = new DocumentWithholdingTax
                    {
                        WTCode = taxReceiptSetting.TaxCode,
                        TaxbleAmnt = xml.ValorTotal,
                        WTAmnt = taxInCommadty
                    };

                    line.WithholdingTaxes.Add(withHolding);
                }
            }

            if (xml.ValorInss > 0)
            {
                var rateTaxCode = Math.Round((xml.ValorInss / xml.ValorTotal) * 100, 4, MidpointRounding.AwayFromZero);

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, rateTaxCode, docReceived.IsOutput, WtTypeEnum.Inss);

                if (!string.IsNullOrEmpty(taxReceiptSetting.TaxCode))
                {
                    var taxInss = new DocumentWithholdingTax
                    {
                        WTCode = taxReceiptSetting.TaxCode,
                        TaxbleAmnt = xml.ValorTotal,
                        WTAmnt = xml.ValorInss
                    };

                    line.WithholdingTaxes.Add(taxInss);
                }
            }

            if (xml.ValorIr > 0)
            {
                var taxRate = Math.Round((xml.ValorIr / xml.ValorTotal) * 100, 4, MidpointRounding.AwayFromZero);

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Irrf);

                if (!string.IsNullOrEmpty(taxReceiptSetting.TaxCode))
                {
                    var withHolding = new DocumentWithholdingTax
                    {
                        WTCode = taxReceiptSetting.TaxCode,
                        TaxbleAmnt = xml.ValorTotal,
                        WTAmnt = xml.ValorIr
                    };

                    line.WithholdingTaxes.Add(withHolding);
                }
            }

            if (xml.ValorCofins > 0)
            {
                var taxRate = Math.Round((xml.ValorCofins / xml.ValorTotal) * 100, 4, MidpointRounding.AwayFromZero);

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Cofins);

                if (!string.IsNullOrEmpty(taxReceiptSetting.TaxCode))
                {
                    var withHolding = new DocumentWithholdingTax
                    {
                        WTCode = taxReceiptSetting.TaxCode,
                        TaxbleAmnt = xml.ValorTotal,
                        WTAmnt = xml.ValorCofins
                    };

                    line.WithholdingTaxes.Add(withHolding);
                }
            }

            if (xml.ValorPis > 0)
            {
                var taxRate = Math.Round((xml.ValorPis / xml.ValorTotal) * 100, 4, MidpointRounding.AwayFromZero);

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Pis);

                if (!string.IsNullOrEmpty(taxReceiptSetting.TaxCode))
                {
                    var withHolding = new DocumentWithholdingTax
                    {
                        WTCode = taxReceiptSetting.TaxCode,
                        TaxbleAmnt = xml.ValorTotal,
                        WTAmnt = xml.ValorPis
                    };

                    line.WithholdingTaxes.Add(withHolding);
                }
            }

            if (xml.ValorCsll > 0)
            {
                var taxRate = Math.Round((xml.ValorCsll / xml.ValorTotal) * 100, 4, MidpointRounding.AwayFromZero);

                var taxReceiptSetting = GetTaxCodeWithheld(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Csll);

                // CSLL is handled last, so returning when it has no code skips only the CSLL
                // entry.
                if (string.IsNullOrEmpty(taxReceiptSetting.TaxCode)) return;

                var withHolding = new DocumentWithholdingTax
                {
                    WTCode = taxReceiptSetting.TaxCode,
                    TaxbleAmnt = xml.ValorTotal,
                    WTAmnt = xml.ValorCsll
                };

                line.WithholdingTaxes.Add(withHolding);
            }
        }

        /// <summary>
        /// Loads the withholding settings for the entity, direction and tax type, then takes the
        /// first whose TaxRate rounded to two places (away from zero) equals the given rate rounded
        /// the same way. Example: 4.655 and 4.66 both become 4.66 and match. No match returns an
        /// empty setting, whose TaxCode the callers test with IsNullOrEmpty.
        /// </summary>
        private static TaxReceiptSetting GetTaxCodeWithheld(int entityId, decimal taxRate, bool isOutPut, WtTypeEnum wtType)
        {
            var taxReceiptSetting = DBInvOne.CreateObject<TaxReceiptSetting>();
            var query = new TableQuery(taxReceiptSetting);
            taxRate = Math.Round(taxRate, 2, MidpointRounding.AwayFromZero);

            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.EntityId], entityId));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.InOrOut], isOutPut));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.IsWithholdingTax], true));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.WtType], wtType.To<int>()));

            var taxReceiptSettingList = taxReceiptSetting.FillCollection<TaxReceiptSetting>(query);

            if (!taxReceiptSettingList.Any()) return new TaxReceiptSetting();

            taxRate = Math.Round(taxRate, 2, MidpointRounding.AwayFromZero);

            var taxReceiptSettingEncontrado = taxReceiptSettingList.FirstOrDefault(c => Math.Round(c.TaxRate, 2, MidpointRounding.AwayFromZero) == taxRate);

            return taxReceiptSettingEncontrado ?? new TaxReceiptSetting();
        }

        /// <summary>
        /// The rate is part of the query here, so the stored TaxRate must equal the XML rate
        /// exactly; no match returns a setting with an empty TaxCode, which is then written to the
        /// line.
        /// </summary>
        private static TaxReceiptSetting GetTaxCodeNotWithheld(int entityId, bool isOutPut, decimal taxRate)
        {
            var taxReceiptSetting = DBInvOne.CreateObject<TaxReceiptSetting>();
            var query = new TableQuery(taxReceiptSetting);

            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.EntityId], entityId));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.InOrOut], isOutPut));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.IsWithholdingTax], false));
            query.Where.Add(new QueryParam(taxReceiptSetting.Collumns[TaxReceiptSetting.FieldsName.TaxRate], taxRate));

            var taxReceiptSettingList = taxReceiptSetting.FillCollection<TaxReceiptSetting>(query).FirstOrDefault();

            if (taxReceiptSettingList == null)
            {
                taxReceiptSettingList = new TaxReceiptSetting { TaxCode = string.Empty };
            }

            return taxReceiptSettingList;
        }

        /// <summary>
        /// Looks up the entity with the taker's data on input and the provider's on output, using
        /// both CPF/CNPJ and state registration. companySource is always assigned, either the
        /// entity found or a placeholder holding only the tax id, and the result is true when its
        /// Id is not 0.
        /// </summary>
        public bool ExisteEntidade(IXmlNfse xml, out CompanySource companySource, InOrOutEnum inOrOut)
        {
            var taxId = GetCpfCnpj(xml, inOrOut);
            var ie = GetIe(xml, inOrOut);

            var parametros = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = taxId,
                InscricaoEstadual = ie
            };

            var company = _companyService.ObterEntidadePorCpfCnpjIe(parametros);

            if (company == null) company = new CompanySource { TaxId1 = taxId };

            companySource = company;

            return companySource.Id != 0;
        }

        /// <summary>
        /// Works like ExisteEntidade but from a file: it checks the file first, which may move it,
        /// and pads a 13-character CPF/CNPJ with one leading zero, so "1234567890123" is searched
        /// as "01234567890123". The placeholder keeps the unpadded value.
        /// </summary>
        public bool WasCompanyForFound(string fileName, out CompanySource companySource, InOrOutEnum inOrOut, int ibgeCode, bool servico = false)
        {
            Log.DebugFormat("Buscando a empresa do XML do Arquivo : [{0}]", fileName);

            CheckIfXmlIsValid(fileName, ibgeCode, servico);

            var xml = _fileService.Read(fileName);

            var nfse = _xmlService.GetXmlNfse(xml, ibgeCode);

            var taxId = GetCpfCnpj(nfse, inOrOut);
            var ie = GetIe(nfse, inOrOut);

            var parametros = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = taxId,
                InscricaoEstadual = ie
            };

            if (parametros.CpfCnpj.Length == 13)
            {
                parametros.CpfCnpj = string.Join("", "0", parametros.CpfCnpj);
            }

            var company = _companyService.ObterEntidadePorCpfCnpjIe(parametros);

            if (company == null) company = new CompanySource { TaxId1 = taxId };

            companySource = company;

            return companySource.Id != 0;
        }

        /// <summary>
        /// Throws when the file does not exist. An unsupported file is moved to the invalid-XML
        /// folder and then throws: with servico the message reports an IBGE mismatch, otherwise it
        /// lists the expected root tags and the new path.
        /// </summary>
        private void CheckIfXmlIsValid(string fileName, int ibgeCode, bool servico)
        {
            if (!File.Exists(fileName)) throw new Exception("Arquivo não existe no caminho " + fileName + ".");
            if (_xmlService.IsXmlNfseSuported(fileName, ibgeCode)) return;

            var caminho = _fileService.MoveToNotValidXml(fileName);

            if (servico)
                throw new Exception($"Código IBGE {ibgeCode} da entidade configurada não corresponde ao XML");

            var tags = _xmlService.GetAllRootTagsNfse(ibgeCode);

            throw new Exception("Xml de recebimento está fora da estrutura suportada pelo importador, pois não possui as tags: [" +
                                tags + "]\nArquivo movido para : " + caminho);
        }

        /// <summary>
        /// Creates a row from XML already held in memory; the empty fileName makes MoveFileIfExists
        /// skip the duplicate check, so no file is moved and no duplicate exception is raised.
        /// </summary>
        public DocReceived AddDfe(IXmlNfse xml, CompanySource company, string xmlString, int ibgeCode, InOrOutEnum inOrOut)
        {
            Log.DebugFormat("Incluindo registro na tabela de documento recebido");

            using (var trans = TransManager.GetTrans())
            {
                var codedocObjTo = GetDocObjTo(company, inOrOut);

                var docReceived = AddBy("", codedocObjTo.DocType, codedocObjTo.Draft, xml, company, xmlString, inOrOut, ibgeCode);

                trans.Complete();

                return docReceived;
            }
        }


        /// <summary>
        /// Reads and parses the file, resolves the entity by tax id when none is given (moving the
        /// file and throwing if none matches) and hands over to the overload inside one transaction
        /// scope.
        /// </summary>
        public DocReceived AddBy(string fileName, eDocumentObjectType docType, bool isDraft, InOrOutEnum isOutPut, int ibgeCode, CompanySource companySource = null)
        {
            Log.DebugFormat("Incluindo registro na tabela de documento recebido");

            using (var trans = TransManager.GetTrans())
            {
                var xml = _fileService.Read(fileName);
                var nfse = _xmlService.GetXmlNfse(xml, ibgeCode);

                if (companySource == null)
                {
                    var taxId = GetCpfCnpj(nfse, isOutPut);
                    companySource = GetCompanyOrMoveFileIfNotFound(fileName, taxId);
                }

                var docReceived = AddBy(fileName, docType, isDraft, nfse, companySource, xml, isOutPut, ibgeCode);

                trans.Complete();

                return docReceived;
            }
        }

        /// <summary>
        /// Creates the DocReceived row. The XML is stored zipped, so later steps parse it from the
        /// row, not from the file. The literal "&lt;nDFSe&gt;" tag marks the national layout. A key
        /// already received for the company moves the file and throws before any insert. The
        /// partner is resolved from the XML to fill TaxId, ImportOrExport and CardName; after Add,
        /// national files also get PDF and XML copies, then the status goes to Received and on to
        /// DataFound or DataNotFound, giving two history entries.
        /// </summary>
        public DocReceived AddBy(string fileName, eDocumentObjectType docType, bool isDraft, IXmlNfse xml, CompanySource company, string xmlString, InOrOutEnum inOrOut, int ibgeCode)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();

            var isNacional = xmlString.Contains("<nDFSe>");

            docReceived.Modelo = MODELO_NFSE;
            docReceived.IbgeCode = ibgeCode;
            docReceived.XmlFile = xmlString.ZipStr();
            docReceived.KeyNfe = xml.ChaveNfse;
            docReceived.DateReceived = xml.DataNfse;
            docReceived.DocDateReceived = xml.DataNfse;
            docReceived.SefazId = string.Empty;
            docReceived.ProtocolNumber = string.Empty;
            docReceived.IsOutput = inOrOut == InOrOutEnum.Saida;
            docReceived.Serial = xml.NumeroNfse;
            docReceived.Serie = xml.SerieNfse;
            docReceived.CompanyId = company.Id;
            docReceived.Comments = xml.Items.First().DescricaoServico.MaxLength(254).SafeTrim();
            docReceived.XmlTypeEnum = xml.XmlType;
            docReceived.DocTotal = xml.ValorTotal;
            docReceived.LocalPrestacaoNfse = xml.LocalPrestacao;

            if (MoveFileIfExists(fileName, docReceived.KeyNfe, company.Id))
                return null;

            docReceived.DocTypeId = docType.To<int>();
            docReceived.IsDraft = isDraft;
            docReceived.ImportSource = ImportSourceEnum.Pasta;
            docReceived.ParceiroXml = inOrOut == InOrOutEnum.Saida ? xml.CpfCnpjTomador : xml.CpfCnpjPrestador;
            docReceived.NomeParceiroXml = inOrOut == InOrOutEnum.Saida ? xml.NomeFantasiaTomador : xml.NomeFantasiaPrestador;
            docReceived.EndEntidadeXml = GetEnderecoEntidade(xml, inOrOut);

            var businessPartner = GetEmitterBy(docReceived, xml);
            // UseCnpj picks TaxId0 or TaxId4; GetReceiver puts a 14-character document into TaxId0
            // and any other length into TaxId4.
            docReceived.TaxId = businessPartner.UseCnpj() ? businessPartner.TaxId0 : businessPartner.TaxId4;
            // State "EX", compared in upper case, sets ImportOrExport, which makes TrySetPartner
            // search by CardName instead of tax id.
            docReceived.ImportOrExport = businessPartner.State != null && businessPartner.State.ToUpperInvariant() == "EX";
            docReceived.CardName = businessPartner.CardName;

            docReceived.Add();

            if (isNacional)
                TenteSalvarArquivosNacional(company, docReceived, isNacional);

            UpdateStatus(docReceived, DocReceivedStatusEnum.Received, "O documento xml recebido com sucesso.");

            return UpdateStatusIfParterNotFound(company, docReceived, inOrOut);
        }

        /// <summary>
        /// Creates a row for an integration call. Unlike AddBy it reads no file and checks no
        /// duplicate, uses DateTime.Now when the XML has no date, stores the caller's due date,
        /// base document number and integration id, marks the source as Integracao, and for
        /// national XML archives only the PDF.
        /// </summary>
        public DocReceived AddBy4Unity(eDocumentObjectType docType, bool isDraft, IXmlNfse xml, CompanySource company, string xmlString, InOrOutEnum inOrOut, int ibgeCode, DateTime dataDeVencimento, int baseDocNum, string idIntegracao)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();

            var isNacional = xmlString.Contains("<nDFSe>");

            docReceived.Modelo = MODELO_NFSE;
            docReceived.IbgeCode = ibgeCode;
            docReceived.XmlFile = xmlString.ZipStr();
            docReceived.KeyNfe = xml.ChaveNfse;
            docReceived.DateReceived = xml.DataNfse == DateTime.MinValue ? DateTime.Now : xml.DataNfse;
            docReceived.DocDateReceived = xml.DataNfse == DateTime.MinValue ? DateTime.Now : xml.DataNfse;
            docReceived.SefazId = string.Empty;
            docReceived.ProtocolNumber = string.Empty;
            docReceived.IsOutput = inOrOut == InOrOutEnum.Saida;
            docReceived.Serial = xml.NumeroNfse;
            docReceived.CompanyId = company.Id;
            docReceived.Comments = xml.Items.First().DescricaoServico.MaxLength(254).SafeTrim();
            docReceived.XmlTypeEnum = xml.XmlType;
            docReceived.DocTotal = xml.ValorTotal;
            docReceived.LocalPrestacaoNfse = xml.LocalPrestacao;

            docReceived.DocTypeId = docType.To<int>();
            docReceived.IsDraft = isDraft;
            docReceived.ImportSource = ImportSourceEnum.Integracao;
            docReceived.DataDeVencimento = dataDeVencimento;
            docReceived.ParceiroXml = inOrOut == InOrOutEnum.Saida ? xml.CpfCnpjTomador : xml.CpfCnpjPrestador;
            docReceived.NomeParceiroXml = inOrOut == InOrOutEnum.Saida ? xml.NomeFantasiaTomador : xml.NomeFantasiaPrestador;
            docReceived.EndEntidadeXml = GetEnderecoEntidade(xml, inOrOut);

            var businessPartner = GetEmitterBy(docReceived, xml);
            docReceived.TaxId = businessPartner.UseCnpj() ? businessPartner.TaxId0 : businessPartner.TaxId4;
            docReceived.ImportOrExport = businessPartner.State != null && businessPartner.State.ToUpperInvariant() == "EX";
            docReceived.CardName = businessPartner.CardName;
            docReceived.BaseDocIntegration = baseDocNum;
            docReceived.IntegracaoId = idIntegracao;

            docReceived.Add();

            if (isNacional)
                TenteSalvarPdf(company, docReceived, isNacional, GetRecepitSettingOrEmpty(company.Id));

            UpdateStatus(docReceived, DocReceivedStatusEnum.Received, "O documento xml recebido com sucesso.");

            return UpdateStatusIfParterNotFound(company, docReceived, inOrOut);
        }

        /// <summary>
        /// Archives the PDF only when ArquivarPdfNsu is on, named Nfse plus the key, in
        /// ArquivoPdfNsuPath. The print service returns the final path, which is attached only when
        /// AttachAuthorizedPdf is on. Any error, including a bad name from CombinarNaPasta, becomes
        /// a history entry and nothing is attached.
        /// </summary>
        private void TenteSalvarPdf(CompanySource company, DocReceived doc, bool isNacional, ReceiptSetting setting)
        {
            if (!setting.ArquivarPdfNsu) return;

            var nomePdf = $"Nfse{doc.KeyNfe}.pdf";
            var caminhoCompletoDoArquivoParaSalvar = "";
            try
            {
                _fileService.CreateFolderIfNotExists(setting.ArquivoPdfNsuPath);

                caminhoCompletoDoArquivoParaSalvar = CombinarNaPasta(setting.ArquivoPdfNsuPath, nomePdf);

                caminhoCompletoDoArquivoParaSalvar = SERVICO_DE_IMPRESSAO.ObterArquivoPdf(doc, false, caminhoCompletoDoArquivoParaSalvar, isNacional);
            }
            catch (Exception ex)
            {
                var messageHist = "Erro ao inserir arquivo PDF do documento no disco.\n " + ex.Message;
                _histStore.AddHistoricBy(doc.Id, messageHist, DocReceivedStatusEnum.None);
                return;
            }
            if (!setting.AttachAuthorizedPdf) return;

            SalvarAnexo(doc, caminhoCompletoDoArquivoParaSalvar);
        }

        /// <summary>
        ///     Salva PDF e XML da NFS-e nacional nas pastas configuradas.
        /// </summary>
        private void TenteSalvarArquivosNacional(CompanySource company, DocReceived docReceived, bool isNacional)
        {
            // Reads the setting once for both saves; a PDF failure does not stop the XML save,
            // because TenteSalvarPdf catches its own errors.
            var receiptSetting = GetRecepitSettingOrEmpty(company.Id);
            TenteSalvarPdf(company, docReceived, isNacional, receiptSetting);
            TenteSalvarXml(receiptSetting, company, docReceived);
        }

        /// <summary>
        /// Only with AttachAuthorizedXml on, writes the unzipped XML as NFSE plus the key with .xml
        /// under the entity's NFSE folder and records it as an attachment. A failed unzip or an
        /// empty XML leaves a history note and writes nothing; any other error goes to history and
        /// the log.
        /// </summary>
        private void TenteSalvarXml(ReceiptSetting receiptSetting, CompanySource company, DocReceived doc)
        {
            if (!receiptSetting.AttachAuthorizedXml)
                return;

            // O XML fica em ENTIDADE_{id}/NFSE dentro do caminho configurado
            var pastaNfse = Path.Combine(
                Path.Combine(receiptSetting.CaminhoXmlNsu, $"ENTIDADE_{company.Id}"),
                "NFSE");

            try
            {
                var caminhoArquivo = CombinarNaPasta(pastaNfse, $"NFSE{doc.KeyNfe}.xml");

                _fileService.CreateFolderIfNotExists(pastaNfse);

                var xml = string.Empty;
                try
                {
                    xml = doc.XmlFile?.UnZipStr();
                }
                catch
                {
                    xml = string.Empty;
                }

                if (string.IsNullOrWhiteSpace(xml))
                {
                    _histStore.AddHistoricBy(doc.Id, "XML não encontrado/está vazio. Não foi possível salvar o anexo XML.", DocReceivedStatusEnum.None);
                    return;
                }

                // Encoding.UTF8 writes a byte order mark before the text.
                File.WriteAllText(caminhoArquivo, xml, System.Text.Encoding.UTF8);

                SalvarAnexo(doc, caminhoArquivo);
            }
            catch (Exception ex)
            {
                var messageHist = "Erro ao salvar XML da NFS-e no disco: " + ex.Message;
                _histStore.AddHistoricBy(doc.Id, messageHist, DocReceivedStatusEnum.None);
                Log.Error(messageHist, ex);
            }
        }

        /// <summary>
        /// Rejects an empty name, a name with invalid file-name characters, or one that carries a
        /// directory part, so the result always lies directly inside pasta. Example: "NFSE123.xml"
        /// passes, while a name with a directory separator throws.
        /// </summary>
        private static string CombinarNaPasta(string pasta, string nomeArquivo)
        {
            if (string.IsNullOrEmpty(nomeArquivo) ||
                nomeArquivo.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                nomeArquivo != Path.GetFileName(nomeArquivo))
                throw new Exception("Nome de arquivo inválido: [" + nomeArquivo + "].");

            return Path.Combine(pasta, nomeArquivo);
        }

        /// <summary>
        /// Attachments are matched on row id and company; a null result becomes an empty list.
        /// </summary>
        private List<DocReceivedAttach> ObterAnexosDoDocumentoRecebido(DocReceived docReceived)
        {
            return DBInvOne.GetAll<DocReceivedAttach>(
                       new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.DocReceivedId, docReceived.Id),
                       new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.CompanyId, docReceived.CompanyId)) ??
                   new List<DocReceivedAttach>();
        }

        /// <summary>
        /// Records an attachment from a full path: for a file NFSE1.xml it stores the folder,
        /// "NFSE1" and ".xml", with today's date and no time.
        /// </summary>
        private void SalvarAnexo(DocReceived doc, string fileName)
        {
            var docAttach = DBInvOne.CreateObject<DocReceivedAttach>();
            var file = new FileInfo(fileName);

            docAttach.DocReceivedId = doc.Id;
            docAttach.CompanyId = doc.CompanyId;
            docAttach.FilePath = file.DirectoryName;
            docAttach.FileName = Path.GetFileNameWithoutExtension(file.Name);
            docAttach.FileExt = file.Extension;
            docAttach.DateAdd = DateTime.Now.Date;

            docAttach.Add();
        }

        /// <summary>
        /// Joins trimmed parts with single spaces: for input the provider's complement, district
        /// and state; for output the taker's street, the provider's complement and the taker's
        /// district.
        /// </summary>
        private static string GetEnderecoEntidade(IXmlNfse xml, InOrOutEnum inOrOut)
        {
            return inOrOut == InOrOutEnum.Entrada
                ? xml.ComplementoPrestador.SafeTrim() + ' ' + xml.BairroPrestador.SafeTrim() + ' ' +
                  xml.UfPrestador.SafeTrim()
                : xml.LogradouroTomador.SafeTrim() + ' ' + xml.ComplementoPrestador.SafeTrim() + ' ' +
                  xml.BairroTomador.SafeTrim();
        }

        /// <summary>
        /// Parses the row's stored XML with the parser its origin calls for, then resolves the
        /// partner from it.
        /// </summary>
        public Receiver GetEmitterBy(DocReceived docReceived)
        {
            var xml = docReceived.XmlFile.UnZipStr();

            var xmlDoc = docReceived.DocInseridoPorLote ? _xmlService.ObterNfseEmitidaEmLote(xml, docReceived.IbgeCode) : _xmlService.GetXmlNfse(xml, docReceived.IbgeCode);

            return GetEmitterBy(docReceived, xmlDoc);
        }

        /// <summary>
        /// Resolves the counterparty as a Receiver and, as a side effect, sets
        /// docReceived.ParceiroGenerico: true only for output rows whose TipoIdentificacaoTomador
        /// is not "J" when the generic partner is enabled and configured. Generic rows get the
        /// configured partner, unknown partners are built from the XML, and known ones from SAP
        /// data and their default ship-to address; CNAE, country and county are then looked up and
        /// number and address type normalised.
        /// </summary>
        private Receiver GetEmitterBy(DocReceived docReceived, IXmlNfse xml)
        {
            var company = GetCompanyBy(docReceived.CompanyId);
            var inOrOut = docReceived.IsOutput ? InOrOutEnum.Saida : InOrOutEnum.Entrada;

            var cpfCnpjPartner = GetCpfCnpjPartner(xml, inOrOut);

            var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceived), cpfCnpjPartner);

            var recepitSetting = GetRecepitSettingOrEmpty(company.Id);

            docReceived.ParceiroGenerico = docReceived.IsOutput && !xml.TipoIdentificacaoTomador.Equals("J") && recepitSetting.HabilitarParceiroGenerico && !string.IsNullOrEmpty(recepitSetting.ParceiroGenerico);

            if (docReceived.ParceiroGenerico)
            {
                return ObterParceiroGenerico(company, xml, recepitSetting, docReceived, cpfCnpjPartner);
            }

            if (partner == null)
            {
                var receiver = GetReceiver(docReceived, xml, 14, cpfCnpjPartner);

                TryGetCnae(company, receiver);

                TryGetCountry(company, receiver);

                TryGetCounty(company, receiver);

                receiver.FormatNumber();
                receiver.FillAddrTypeByStreetIfNull();

                return receiver;
            }

            // Without a default ship-to address, a new address holding only DBName is used, so its
            // address fields keep their defaults.
            var address = new BusinessPartnerAddress { DBName = partner.DBName };

            if (!string.IsNullOrEmpty(partner.ShipToDef))
            {
                address =
                    B1Helper.GetBusinessPartnerAddress(partner.CardCode, partner.ShipToDef,
                        eAdresType.eatShipTo, partner.DBName);
            }

            var taxId = B1Helper.GetBusinessPartnerFiscalId(partner.CardCode, partner.DBName);

            var business = new Receiver
            {
                CardCode = partner.CardCode,
                CardName = partner.CardName,
                CardFName = partner.CardFName,
                Phone1 = partner.Phone1,
                AddrType = string.Empty,
                Street = address.Street,
                StreetNo = address.StreetNo,
                Building = address.Building,
                Block = address.Block,
                ZipCode = address.ZipCode,
                State = address.State,
                CountryId = address.Country,
                TaxId1 = taxId.TaxId1,
                TaxId3 = taxId.TaxId3,
                TaxId2 = taxId.TaxId2,
                County = address.City,
                Cnae = string.Empty,
                TaxId0 = taxId.TaxId0,
                TaxId4 = taxId.TaxId4
            };

            TryGetCnae(company, business);

            TryGetCountry(company, business);

            TryGetCounty(company, business);

            business.FormatNumber();
            business.FillAddrTypeByStreetIfNull();

            return business;
        }

        /// <summary>
        /// Builds a Receiver from the XML, taking the taker's data on output and the provider's on
        /// input. NacionalMapper also supplies municipal registration, street number, IBGE codes
        /// and the taker's email. Other layouts leave TaxId3 empty, fill street and number only on
        /// output, and always take CountyId from the provider's IBGE code. A document of
        /// LENGHT_CNPJ characters goes into TaxId0 and any other length into TaxId4.
        /// </summary>
        private Receiver GetReceiver(DocReceived docReceived, IXmlNfse xml, int LENGHT_CNPJ, string cpfCnpjPartner)
        {
            if (xml is NacionalMapper nacionalMapper)
            {
                var receiverNacional = new Receiver
                {
                    TaxId3 = (docReceived.IsOutput) ? nacionalMapper.InscricaoMunicipalTomador : nacionalMapper.InscricaoMunicipalPrestador,
                    CardName = (docReceived.IsOutput) ? nacionalMapper.RazaoSocialTomador : nacionalMapper.RazaoSocialPrestador,
                    CardFName = (docReceived.IsOutput) ? nacionalMapper.NomeFantasiaTomador : nacionalMapper.NomeFantasiaPrestador,
                    Phone1 = (docReceived.IsOutput) ? nacionalMapper.TelefoneComercialTomador : nacionalMapper.TelefonePrestador,
                    AddrType = string.Empty,
                    Street = (docReceived.IsOutput) ? nacionalMapper.LogradouroTomador : nacionalMapper.LogradouroPrestador,
                    StreetNo = (docReceived.IsOutput) ? nacionalMapper.NumeroRuaTomador : nacionalMapper.NumeroRuaPrestador,
                    Building = (docReceived.IsOutput) ? nacionalMapper.ComplementoTomador : nacionalMapper.ComplementoPrestador,
                    Block = (docReceived.IsOutput) ? nacionalMapper.BairroTomador : nacionalMapper.BairroPrestador,
                    IbgeCode = (docReceived.IsOutput) ? nacionalMapper.CodigoIbgeTomador : nacionalMapper.CodigoIbgePrestador,
                    CountyName = (docReceived.IsOutput) ? nacionalMapper.CidadeTomador : nacionalMapper.CidadePrestador,
                    ZipCode = (docReceived.IsOutput) ? nacionalMapper.CepTomador : nacionalMapper.CepPrestador,
                    State = (docReceived.IsOutput) ? nacionalMapper.UfTomador : nacionalMapper.UfPrestador,
                    CountyId = (docReceived.IsOutput) ? nacionalMapper.CodigoIbgeTomador.To<int>() : nacionalMapper.CodigoIbgePrestador.To<int>(),
                    TaxId0 = (cpfCnpjPartner.Length == LENGHT_CNPJ ? cpfCnpjPartner : string.Empty),
                    EMail = (docReceived.IsOutput) ? nacionalMapper.EmailTomador : string.Empty,
                    TaxId4 = (cpfCnpjPartner.Length == LENGHT_CNPJ ? string.Empty : cpfCnpjPartner)
                };

                return receiverNacional;
            }
            else
            {
                var receiver = new Receiver
                {
                    Building = (docReceived.IsOutput ? xml.ComplementoTomador : xml.ComplementoPrestador),
                    TaxId3 = string.Empty,
                    CardName = (docReceived.IsOutput ? xml.RazaoSocialTomador : xml.RazaoSocialPrestador),
                    CardFName = (docReceived.IsOutput ? xml.NomeFantasiaTomador : xml.NomeFantasiaPrestador),
                    Phone1 = (docReceived.IsOutput ? xml.TelefoneComercialTomador : xml.TelefonePrestador),
                    AddrType = string.Empty,
                    Street = (docReceived.IsOutput ? xml.LogradouroTomador : string.Empty),
                    Block = (docReceived.IsOutput ? xml.BairroTomador : xml.BairroPrestador),
                    IbgeCode = (docReceived.IsOutput ? null : xml.CodigoIbgePrestador),
                    CountyName = (docReceived.IsOutput ? xml.CidadeTomador : xml.CidadePrestador),
                    ZipCode = (docReceived.IsOutput ? xml.CepTomador : xml.CepPrestador),
                    State = (docReceived.IsOutput ? xml.UfTomador : xml.UfPrestador),
                    CountyId = xml.CodigoIbgePrestador.To<int>(),
                    StreetNo = (docReceived.IsOutput ? xml.LougradoroNumeroTomador : string.Empty),
                    TaxId0 = (cpfCnpjPartner.Length == LENGHT_CNPJ ? cpfCnpjPartner : string.Empty),
                    TaxId4 = (cpfCnpjPartner.Length == LENGHT_CNPJ ? string.Empty : cpfCnpjPartner)
                };

                return receiver;
            }
        }

        /// <summary>
        /// Uses the configured generic partner code with the taker's name from the XML, where the
        /// fantasy name wins over the corporate name when both exist, and an empty State. The code
        /// is also written to docReceived.CardCode, which GetDocForImport reads, because
        /// TrySetPartner does no search for generic rows.
        /// </summary>
        private Receiver ObterParceiroGenerico(CompanySource company, IXmlNfse xml, ReceiptSetting receiptSetting, DocReceived docReceived, string cpfCnpj)
        {
            var partner = B1Helper.GetBusinessPartner(receiptSetting.ParceiroGenerico, company.CompanyDb);

            var cardName = string.Empty;

            if (!string.IsNullOrEmpty(xml.RazaoSocialTomador))
            {
                cardName = xml.RazaoSocialTomador;
            }

            if (!string.IsNullOrEmpty(xml.NomeFantasiaTomador))
            {
                cardName = xml.NomeFantasiaTomador;
            }

            var business = new Receiver
            {
                CardCode = partner.CardCode,
                CardName = cardName,
                TaxId4 = cpfCnpj,
                State = string.Empty
            };

            docReceived.CardCode = business.CardCode;

            business.FormatNumber();
            business.FillAddrTypeByStreetIfNull();

            return business;
        }

        /// <summary>
        /// When no CNAE matches, CnaeId becomes -1 and the name "Não Informado".
        /// </summary>
        private void TryGetCnae(CompanySource company, Receiver business)
        {
            var cnae =  _cneeService.GetByCode(company.CompanyDb,business.Cnae);
            if (cnae != null)
            {
                business.CnaeId = cnae.AbsId;
                business.CnaeName = cnae.Descrip;
                return;
            }

            business.CnaeId = -1;
            business.CnaeName = "Não Informado";
        }

        /// <summary>
        /// Country fields are cleared when nothing matches; CountryId and BacenCode both receive
        /// the country's Code.
        /// </summary>
        private void TryGetCountry(CompanySource company, Receiver business)
        {
            var store = new CountryStore();
            var country = store.GetByBacenCode(company.CompanyDb, business);

            business.CountryId = country != null ? country.Code : string.Empty;
            business.BacenCode = country != null ? country.Code : string.Empty;
            business.CountryName = country != null ? country.Name : string.Empty;
        }

        /// <summary>
        /// County fields take the found county's values or are cleared with CountyId 0, so values
        /// from the XML do not survive a failed lookup.
        /// </summary>
        private void TryGetCounty(CompanySource company, Receiver business)
        {
            var store = new CountyStore();
            var county = store.GetByIbgeCode(company.CompanyDb, business);

            business.CountyId = county != null ? county.AbsId : 0;
            business.County = county != null ? county.Code : string.Empty;
            business.IbgeCode = county != null ? county.IbgeCode : string.Empty;
            business.CountyName = county != null ? county.Name : string.Empty;
        }

        /// <summary>
        /// The partner is the other side of the NFS-e: the provider on input and the taker on
        /// output; GetCpfCnpj and GetIe return the opposite side, the entity itself.
        /// </summary>
        private static string GetCpfCnpjPartner(IXmlNfse xml, InOrOutEnum inOrOut)
        {
            return inOrOut == InOrOutEnum.Entrada ? xml.CpfCnpjPrestador : xml.CpfCnpjTomador;
        }

        /// <summary>
        /// Any exception from the XML accessors is replaced by an Exception saying the XML does not
        /// match the configured entity, without the original as inner exception.
        /// </summary>
        public string GetCpfCnpj(IXmlNfse xml, InOrOutEnum inOrOut)
        {
            try
            {
                return inOrOut == InOrOutEnum.Entrada ? xml.CpfCnpjTomador : xml.CpfCnpjPrestador;
            }
            catch (Exception)
            {
                throw new Exception("XML não corresponde a entidade configurada.");
            }
        }

        private static string GetIe(IXmlNfse xml, InOrOutEnum inOrOut)
        {
            return inOrOut == InOrOutEnum.Entrada ? xml.IeTomador : xml.IePrestador;
        }

        /// <summary>
        /// Searches by tax id only, with an empty state registration; no match moves the file to
        /// the entity-not-found folder and throws with the new path.
        /// </summary>
        private CompanySource GetCompanyOrMoveFileIfNotFound(string fileName, string taxId)
        {
            var parameters = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = taxId,
                InscricaoEstadual = string.Empty
            };

            var companySource = _companyService.ObterEntidadePorCpfCnpjIe(parameters);

            if (companySource != null) return companySource;

            var moveTo = _fileService.MoveToDidntFindEntity(fileName);
            throw new Exception("Não foi encontrada empresa com o CNPJ : [" + taxId +
                                "].\nArquivo movido para [" + moveTo + "]");
        }

        /// <summary>
        /// Returns false for an empty fileName or a new key; a key already received for the company
        /// moves the file to the duplicates folder and throws.
        /// </summary>
        private bool MoveFileIfExists(string fileName, string keyNfe, int companyId)
        {
            if (string.IsNullOrEmpty(fileName) || !Exists(keyNfe, companyId))
                return false;

            var caminho = _fileService.MoveToDuplicate(fileName);

            throw new Exception("O arquivo [" + fileName + "] com a chave [" + keyNfe +
                                "] já existe na lista de documentos recebidos.\nArquivo movido para [" + caminho + "]");
        }

        /// <summary>
        /// True when any received row has the same key and company; only the key column is
        /// selected.
        /// </summary>
        public bool Exists(string keyNfe, int companyId)
        {
            var doc = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(doc, false, "T0");

            query.Fields.Add(doc.Collumns[DocReceived.FieldsName.KeyNfe]);
            query.Where.Add(new QueryParam(doc.Collumns[DocReceived.FieldsName.KeyNfe], keyNfe));
            query.Where.Add(new QueryParam(doc.Collumns[DocReceived.FieldsName.CompanyId], companyId));

            return doc.GetData(query).Rows.Count > 0;
        }

        /// <summary>
        /// Sets DataFound or DataNotFound from TrySetPartner's result, each with its own history
        /// entry, and returns the same row.
        /// </summary>
        public DocReceived UpdateStatusIfParterNotFound(CompanySource company, DocReceived docReceved, InOrOutEnum inOrOut, IXmlNfse xml = null)
        {
            if (!TrySetPartner(company, docReceved, inOrOut, xml))
            {
                UpdateStatus(docReceved, DocReceivedStatusEnum.DataNotFound,
                    "Não foi encontrado o parceiro de negócio no banco de dados.");
            }
            else
            {
                UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound,
                    "O parceiro de negócio foi encontrado.");
            }

            return docReceved;
        }

        /// <summary>
        /// Writes history first, then sets StatusEnum and saves the whole row, so other fields
        /// changed on docReceved before the call are saved too; RemoveSboDraft and TrySetPartner's
        /// callers rely on this.
        /// </summary>
        private void UpdateStatus(DocReceived docReceved, DocReceivedStatusEnum receivedStatusEnum, string messageHist)
        {
            _histStore.AddHistoricBy(docReceved.Id, messageHist, receivedStatusEnum);
            docReceved.StatusEnum = receivedStatusEnum;
            docReceved.Update();
        }

        /// <summary>
        /// Generic rows pass without a search. Otherwise the partner is searched by TaxId, or by
        /// CardName for ImportOrExport rows. When none is found and automatic registration is on,
        /// the partner is registered from the XML data (with TX_SN only when xml is passed),
        /// failures go to history, and the search is repeated by TaxId. On success CardCode and
        /// CardName are copied to the row but saved only by the caller's UpdateStatus.
        /// </summary>
        public bool TrySetPartner(CompanySource company, DocReceived docReceved, InOrOutEnum inOrOut, IXmlNfse xml = null)
        {
            if (docReceved.ParceiroGenerico) return true;

            var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved),
                docReceved.TaxId);

            if (docReceved.ImportOrExport)
                partner = _partnerService.GetPartnerByName(company.CompanyDb, GetCardType(docReceved),
                    docReceved.CardName);

            var found = partner != null;

            var setting = GetRecepitSettingOrEmpty(docReceved.CompanyId);

            if (!found && setting.CadastrarPnXmlAutomatico)
            {
                var businessPartner = GetEmitterBy(docReceved);

                try
                {
                    var campos = xml == null ? new List<ReceiptSettingUserField>() : ObterCamposDeUsuarios(xml, inOrOut);

                    _partnerService.AddPatnerBussiness(company, businessPartner, inOrOut, campos);
                }
                catch (Exception ex)
                {
                    var messageHist = $"Não foi possível cadastrar novo parceiro. Erro: {ex.Message}";
                    _histStore.AddHistoricBy(docReceved.Id, messageHist, docReceved.StatusEnum);
                }

                partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(docReceved),
                    docReceved.TaxId);

                found = partner != null;

                if (found)
                {
                    UpdateStatus(docReceved, DocReceivedStatusEnum.DataFound,
                        $"O parceiro de negócio {partner.CardName} com CNPJ/CPF {docReceved.TaxId} foi cadastrado com sucesso!");
                }
            }

            if (!found)
                return false;

            docReceved.CardCode = partner.CardCode;
            docReceved.CardName = partner.CardName;

            return true;
        }

        /// <summary>
        /// Sends the partner side's Simples Nacional value (provider on input, taker on output) as
        /// user field TX_SN; nothing is added when it is empty.
        /// </summary>
        private List<ReceiptSettingUserField> ObterCamposDeUsuarios(IXmlNfse xml, InOrOutEnum inOrOut)
        {
            var list = new List<ReceiptSettingUserField>();

            var valueSimples = inOrOut == InOrOutEnum.Entrada
                ? xml.SimplesNacionalPrestador
                : xml.SimplesNacionalTomador;

            if (!string.IsNullOrEmpty(valueSimples))
                list.Add(new ReceiptSettingUserField { UserFieldName = "TX_SN", UserFieldValue = valueSimples });

            return list;
        }

        public eCardType GetCardType(DocReceived docReceived)
        {
            return DocumentObjectType.GetCardTypeBy((eDocumentObjectType)docReceived.DocTypeId);
        }

        public CompanySource GetCompanyBy(int companyId)
        {
            return _companyService.GetByKey(companyId);
        }

        public DocReceived GetDocReceivedBy(int docReceivedId)
        {
            return DBInvOne.GetByKey<DocReceived>(docReceivedId, "Documento Recebido");
        }

        /// <summary>
        /// The setting is keyed by company id; a missing setting yields a new ReceiptSetting, so
        /// every flag reads as its default and EntityId as 0.
        /// </summary>
        public ReceiptSetting GetRecepitSettingOrEmpty(int companyId)
        {
            var setting = DBInvOne.GetByKey<ReceiptSetting>(companyId);

            return setting ?? new ReceiptSetting();
        }

        /// <summary>
        /// Without a saved setting (EntityId 0) or with NFS-e import off for the direction, returns
        /// DocType purchase invoice for input or invoice for output with Draft true. Otherwise
        /// returns the configured document type id, draft flag, usage and warehouse for that
        /// direction.
        /// </summary>
        public ReceiptSettingCfop GetDocObjTo(CompanySource companySource, InOrOutEnum inOrOut)
        {
            var setting = GetRecepitSettingOrEmpty(companySource.Id);

            var configInOut = (inOrOut == InOrOutEnum.Entrada
                ? eDocumentObjectType.oPurchaseInvoices
                : eDocumentObjectType.oInvoices);

            var receiptSettingCfop = new ReceiptSettingCfop { DocType = configInOut, Draft = true };

            var possuiConfigCadastrada =
                inOrOut == InOrOutEnum.Entrada ? setting.DocNfseInputEnabled : setting.DocNfseOutputEnabled;

            if (setting.EntityId == 0 || !possuiConfigCadastrada) return receiptSettingCfop;

            if (inOrOut == InOrOutEnum.Entrada)
            {
                receiptSettingCfop = new ReceiptSettingCfop
                {
                    DocTypeId = setting.DocInputDocTypeNfseId,
                    Draft = setting.DocInputDocDraftNfse,
                    UsageId = setting.DocInputUsageNfseId,
                    WhsCode = setting.DocInputWhsCodeNfseId
                };
            }
            else
            {
                receiptSettingCfop = new ReceiptSettingCfop
                {
                    DocTypeId = setting.DocOutputDocTypeNfseId,
                    Draft = setting.DocOutputDocDraftNfse,
                    UsageId = setting.DocOutputUsageIdNfseId,
                    WhsCode = setting.DocOutputWhsCodeNfseId
                };
            }

            return receiptSettingCfop;
        }

        /// <summary>
        /// Runs only with FolderOnlyTaxIdEqualEntity. The entity found from the file (servico mode,
        /// so an unsupported file throws the IBGE message) is compared with the configured one on
        /// TaxId1 without symbols, and no entity found counts as an empty tax id. A mismatch moves
        /// the file to the entity-not-found folder and throws.
        /// </summary>
        private void ValidateTaxIdAreIqual(InOrOutEnum isOutput, ReceiptSetting receiptSetting, FileInfo fileInfo, CompanySource companySource, int ibgeCode)
        {
            if (!receiptSetting.FolderOnlyTaxIdEqualEntity) return;

            if (!WasCompanyForFound(fileInfo.FullName, out var fileInfoCompany, isOutput, ibgeCode, true))
                fileInfoCompany = new CompanySource { TaxId1 = string.Empty };

            var taxIdCompanySource = companySource.TaxId1.NoSimbols();
            var taxIdFileInfo = fileInfoCompany.TaxId1.NoSimbols();

            if (taxIdCompanySource == taxIdFileInfo) return;

            _fileService.MoveToDidntFindEntity(fileInfo.FullName);
            throw new Exception($"O CNPJ do XML [{taxIdFileInfo}] é diferente do configurado para a Entidade [{taxIdCompanySource}].");
        }

        /// <summary>
        /// Adds one note from a lot inside its own transaction scope with the configured type and
        /// draft flag; returns null for a key already received.
        /// </summary>
        public DocReceived IncluirPorLote(IXmlNfse notaFiscal, CompanySource company, InOrOutEnum inOrOut, int codigoIbge, ImportSourceEnum importSourceEnum = ImportSourceEnum.Pasta)
        {
            var codedocObjTo = GetDocObjTo(company, inOrOut);

            var docType = codedocObjTo.DocType;
            var draft = codedocObjTo.Draft;

            using (var trans = TransManager.GetTrans())
            {
                var docReceived = IncluirPorLote(docType, draft, notaFiscal, company, inOrOut, codigoIbge, importSourceEnum);

                trans.Complete();

                return docReceived;
            }
        }

        /// <summary>
        /// Adds all notes of a lot in one transaction scope. A failing note is logged and skipped
        /// so the others are still added; the scope is then completed and the source file, when
        /// given, moved to processed.
        /// </summary>
        public void IncluirPorLoteByService(IXmlNfse[] listaDeNotas, CompanySource company, InOrOutEnum inOrOut, int codigoIbge, ImportSourceEnum importSourceEnum = ImportSourceEnum.Pasta, FileInfo fileInfo = null)
        {
            var codedocObjTo = GetDocObjTo(company, inOrOut);

            var docType = codedocObjTo.DocType;
            var draft = codedocObjTo.Draft;

            using (var trans = TransManager.GetTrans())
            {
                foreach (var notaFiscal in listaDeNotas)
                {
                    try
                    {
                        IncluirPorLote(docType, draft, notaFiscal, company, inOrOut, codigoIbge, importSourceEnum);
                    }
                    catch (Exception ex)
                    {
                        Log.InfoFormat("Erro ao tentar inserir o arquivo Excel no Add-On: [{0}]", fileInfo?.FullName);
                        Log.Error(ex.Message, ex);

                        GC.Collect();
                    }
                }

                trans.Complete();

                if (fileInfo != null)
                    _fileService.MoveToProcessed(fileInfo.FullName);
            }
        }

        /// <summary>
        /// Builds the row from one lot note. DocInseridoPorLote makes every later parse of this row
        /// use ObterNfseEmitidaEmLote. Unlike AddBy, a key already received is only logged and
        /// returns null, nothing is archived, and xml is passed to the partner step so TX_SN can go
        /// along on automatic registration.
        /// </summary>
        private DocReceived IncluirPorLote(eDocumentObjectType docType, bool isDraft, IXmlNfse xml, CompanySource company, InOrOutEnum inOrOut, int codigoIbge, ImportSourceEnum importSourceEnum = ImportSourceEnum.Pasta)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();
         
            docReceived.IbgeCode = codigoIbge;
            docReceived.XmlFile = xml.ObterXml().ZipStr();
            docReceived.KeyNfe = xml.ChaveNfse;
            docReceived.DateReceived = xml.DataNfse;
            docReceived.DocDateReceived = xml.DataNfse;
            docReceived.SefazId = string.Empty;
            docReceived.ProtocolNumber = string.Empty;
            docReceived.IsOutput = inOrOut == InOrOutEnum.Saida;
            docReceived.Serial = xml.NumeroNfse;
            docReceived.Serie = xml.SerieNfse;
            docReceived.CompanyId = company.Id;
            docReceived.Comments = xml.Items.First().DescricaoServico.MaxLength(254).Trim();
            docReceived.XmlTypeEnum = xml.XmlType;
            docReceived.DocTotal = xml.ValorTotal;
            docReceived.ImportSource = importSourceEnum;
            docReceived.DocInseridoPorLote = true;
            docReceived.Modelo = MODELO_NFSE;

            if (Exists(docReceived.KeyNfe, company.Id))
            {
                Log.Info($"Documento com a chave [{xml.ChaveNfse}] já existe na lista de documentos recebidos. Ignorando...");
                return null;
            }

            docReceived.DocTypeId = docType.To<int>();
            docReceived.IsDraft = isDraft;

            var businessPartner = GetEmitterBy(docReceived, xml);
            docReceived.TaxId = businessPartner.UseCnpj() ? businessPartner.TaxId0 : businessPartner.TaxId4;
            docReceived.ImportOrExport = businessPartner.State != null && businessPartner.State.ToUpperInvariant() == "EX";
            docReceived.CardName = businessPartner.CardName;

            docReceived.Add();

            UpdateStatus(docReceived, DocReceivedStatusEnum.Received, "O documento xml recebido com sucesso.");

            return UpdateStatusIfParterNotFound(company, docReceived, inOrOut, xml);
        }

        /// <summary>
        /// Checks the file as a lot for the IBGE code (moving an unsupported file) and returns its
        /// parsed notes.
        /// </summary>
        public IXmlNfse[] ObterNotasDoLote(string caminhoDoArquivo, int codigoIbge)
        {
            ValidarLoteDoArquivo(caminhoDoArquivo, codigoIbge);

            var xml = _fileService.Read(caminhoDoArquivo);

            return _xmlService.ObterXmlDoLoteNfse(xml, codigoIbge).ListaDeNotas;
        }

        /// <summary>
        /// Same checks as CheckIfXmlIsValid, but against the lot format; an unsupported file is
        /// moved and the message lists the expected root tags.
        /// </summary>
        private void ValidarLoteDoArquivo(string caminhoDoArquivo, int codigoIbge)
        {
            if (!File.Exists(caminhoDoArquivo))
                throw new Exception("Arquivo não existe no caminho " + caminhoDoArquivo + ".");

            if (_xmlService.SuportaXmlEmlote(caminhoDoArquivo, codigoIbge))
                return;

            var caminho = _fileService.MoveToNotValidXml(caminhoDoArquivo);

            var tags = _xmlService.GetAllRootTagsNfse(codigoIbge);

            throw new Exception("Xml de recebimento está fora da estrutura suportada pelo importador, pois não possui as tags: [" +
                                tags + "]\nArquivo movido para : " + caminho);
        }

        /// <summary>
        /// Entry point for posting a lot row: resolves the entity from the row and posts with the
        /// lot data applied.
        /// </summary>
        public void ImcluirEmLoteNoSap(DocReceived doc, DadosDeImportacaoEmLote dadosDeImportacao, string nomeUsuario)
        {
            var companySource = _companyService.GetByKey(doc.CompanyId);

            TenteIncluirNoSap(companySource, doc, nomeUsuario, dadosDeImportacao);
        }

        /// <summary>
        /// Follows ProcessXmlFile's pattern with one retry after ExceptionSapDi. A non-DI failure
        /// sets the row to Error with the message, and the connection is still committed. If the
        /// retry throws too, the exception leaves the method before conn.Commit.
        /// </summary>
        public void TenteIncluirNoSap(CompanySource companySource, DocReceived docReceived, string nomeUsuario, DadosDeImportacaoEmLote dadosDeImportacao = null)
        {
            using (var conn = new ConnTrans())
            {
                try
                {
                    using (var trans = TransManager.GetTrans())
                    {
                        TryAddSboDoc(companySource, docReceived, nomeUsuario, dadosDeImportacao);

                        trans.Complete();
                    }
                }
                catch (ExceptionSapDi)
                {
                    using (var trans = TransManager.GetTrans())
                    {
                        TryAddSboDoc(companySource, docReceived, nomeUsuario, dadosDeImportacao);

                        trans.Complete();
                    }

                    GC.Collect();
                }
                catch (Exception ex)
                {
                    if (docReceived != null)
                    {
                        UpdateStatus(docReceived, DocReceivedStatusEnum.Error, ex.Message);
                    }

                    Log.InfoFormat("Erro ao tentar enviar documento para o SAP : [{0}]", docReceived.KeyNfe);
                    Log.Error(ex.Message, ex);

                    GC.Collect();
                }

                conn.Commit();
            }
        }

        /// <summary>
        /// Builds a typed column for a SAP user field from its EditType: "D" date, "B" decimal, "N"
        /// Int32 and anything else string; the column takes nomeDoCampo and the field's Descr.
        /// </summary>
        private TableAdapterField ObterUserField(string bancoDeDados, string tableName, string nomeDoCampo)
        {
            var userField = B1Helper.GetUserField(tableName, nomeDoCampo, bancoDeDados);

            DbType dbType;

            switch (userField.EditType)
            {
                case "D": dbType = DbType.Date; break;
                case "B": dbType = DbType.Decimal; break;
                case "N": dbType = DbType.Int32; break;
                default: dbType = DbType.String; break;
            }

            return new TableAdapterField(nomeDoCampo, userField.Descr, dbType);
        }

        /// <summary>
        /// Rules for linking a base line: both lines given, same item, base line not closed, a
        /// lower quantity only with PartialDelivey, a higher one only with
        /// PermitirQuantidadeDoXmlMaiorQueDoPedido, then the price check. Lines built from an NFS-e
        /// have quantity 1, so a base line with quantity 2 fails unless partial delivery is
        /// allowed.
        /// </summary>
        private void ValidadeBaseDoc(Line baseLine, Line targetLine, ReceiptSetting settingReceiv)
        {
            if (baseLine == null || targetLine == null)
                throw new Exception("A linha do documento base e a linha do documento devem ser informadas para atribuir documento base.");

            if (baseLine.ItemCode != targetLine.ItemCode)
                throw new Exception(
                    "O item do documento base não é igual ao documento de destino. É necessário que seja o mesmo item.");

            if (baseLine.LineStatus == eDocStatus.Close)
                throw new Exception("A linha do documento base está fechada.");

            if (!settingReceiv.PartialDelivey && targetLine.Quantity < baseLine.Quantity)
                throw new Exception("Quantidade do xml é menor que a quantidade do documento base");

            if (!settingReceiv.PermitirQuantidadeDoXmlMaiorQueDoPedido && targetLine.Quantity > baseLine.Quantity)
                throw new Exception("Quantidade do xml é maior que a quantidade do documento base");

            ValidatePriceForBaseDoc(settingReceiv, baseLine, targetLine);
        }

        /// <summary>
        /// With PartialPrice, compares unit values (line total over quantity, also divided by
        /// NumPerMsr unless NaoAtribuirUnidadeMedidaXML) as a percentage gap, checked against
        /// PartialPriceMinValue below and PartialPriceMaxValue above; NumPerMsr 0 is set to 1 on
        /// the lines themselves. Example: base 100 and target 105 give +5%, rejected when the
        /// maximum is 3. Without PartialPrice, Price must match within 0.0001.
        /// </summary>
        private void ValidatePriceForBaseDoc(ReceiptSetting settingReceiv, Line baseLine, Line targetLine)
        {
            if (settingReceiv.PartialPrice)
            {
                if (baseLine.NumPerMsr == 0) baseLine.NumPerMsr = 1;
                if (targetLine.NumPerMsr == 0) targetLine.NumPerMsr = 1;

                var lineTotalBaseDoc = settingReceiv.NaoAtribuirUnidadeMedidaXML ? baseLine.LineTotal / baseLine.Quantity : (baseLine.LineTotal / (baseLine.Quantity * baseLine.NumPerMsr));
                var lineTotalTargetDoc = settingReceiv.NaoAtribuirUnidadeMedidaXML ? targetLine.LineTotal / targetLine.Quantity : (targetLine.LineTotal / (targetLine.Quantity * targetLine.NumPerMsr));
                if (lineTotalBaseDoc == lineTotalTargetDoc) return;

                var diffBaseAndTarge = ((lineTotalTargetDoc / lineTotalBaseDoc) - 1) * 100;

                if (diffBaseAndTarge < 0 && Math.Abs(diffBaseAndTarge) > settingReceiv.PartialPriceMinValue)
                    throw new Exception("O preço do documento não atende a configuração de variação mínima de valor.");

                if (diffBaseAndTarge > 0 && diffBaseAndTarge > settingReceiv.PartialPriceMaxValue)
                    throw new Exception("O preço do documento não atende a configuração de variação máxima de valor.");

                return;
            }

            if (Math.Abs(baseLine.Price - targetLine.Price) > 0.0001M)
                throw new Exception("O preço do documento base não é o mesmo do documento de destino. É necessário que seja o mesmo para ambos.");
        }

        /// <summary>
        /// Registers the partner from the stored XML on request, without user fields, reading the
        /// entity through GetByKeyTaxOne. When the new partner is then found by TaxId, its code and
        /// name are saved with DataFound; any error becomes a history entry that keeps the current
        /// status.
        /// </summary>
        public void CadastrarParceiro(DocReceived doc)
        {
            try
            {
                var company = _companyService.GetByKeyTaxOne(doc.CompanyId);
                var businessPartner = GetEmitterBy(doc);
                var campos = new List<ReceiptSettingUserField>();

                _partnerService.AddPatnerBussiness(company, businessPartner, doc.InOrOut, campos);

                var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(doc), doc.TaxId);

                if (partner != null)
                {
                    doc.CardCode = partner.CardCode;
                    doc.CardName = partner.CardName;
                    UpdateStatus(doc, DocReceivedStatusEnum.DataFound,
                        $"O parceiro de negócio [{partner.CardCode}] - [{partner.CardName}] com CNPJ/CPF [{doc.TaxId}] foi cadastrado com sucesso!");
                }
            }
            catch (Exception ex)
            {
                var messageHist = $"Não foi possível cadastrar novo parceiro. Erro: {ex.Message}";
                _histStore.AddHistoricBy(doc.Id, messageHist, doc.StatusEnum);
            }
        }

        public void CheckIFXmlIsValidEmail(string xmlString)
        {
            _xmlService.ValidarXmlNfsePorArquivo(xmlString, 0);
        }

        /// <summary>
        /// Treats an emailed XML as input, so the entity is the taker side; when no entity matches,
        /// the Id of the placeholder is returned.
        /// </summary>
        public int GetCompanyFoundByEmail(string xmlString)
        {
            Log.DebugFormat("Buscando a empresa do XML do Arquivo");

            var nfse = _xmlService.GetXmlNfse(xmlString, 0);

            var parameters = ObterParametrosDaEntidade(nfse, InOrOutEnum.Entrada);

            var company = _companyService.ObterEntidadePorCpfCnpjIe(parameters);

            if (company == null) company = new CompanySource { TaxId1 = parameters.CpfCnpj };

            return company.Id;
        }

        /// <summary>
        /// Pairs the entity side's CPF/CNPJ and state registration for the given direction.
        /// </summary>
        private ParametrosDeConsultaEntidade ObterParametrosDaEntidade(IXmlNfse nfse, InOrOutEnum entrada)
        {
            string taxId = GetCpfCnpj(nfse, entrada);
            string ie = GetIe(nfse, entrada);

            var parameters = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = taxId,
                InscricaoEstadual = ie
            };
            return parameters;
        }
    }
}
