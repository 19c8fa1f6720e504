/*
 * Receives fiscal XML documents, either through API calls or as files picked up from a folder, and
 * turns each into a received-document record that can then be posted as a business document. API
 * and file paths share the same order of steps: check the XML, find the owning company, handle
 * cancellation events by cancelling the matching document, reject keys already received, then
 * create the DocReceived through AddBy inside an atomic transaction. Posting runs through
 * TenteIncluirNoSap or TryAdd3Times, which wrap TryAddSboDoc in fresh transactions and retry on
 * ExceptionSapDi. TryAddSboDoc builds the Document from the company's receipt settings, checks it,
 * optionally updates partner and item master data, and hands it with its attachments to AddSboDoc.
 * The collaborators and _payToCode live on the instance, so they are shared by every call made on
 * one ImportService.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using System.IO;
using TaxOne.DI.Entidades;
using InvoiceOne.DI.Importers.DFe;
using TaxOne.Nfe.Sefaz;
using DocReceived = InvoiceOne.DI.Importers.DocReceived;
using String = System.String;


namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        #region Variaveis
        private bool _ehNfseNacional;
        private int _contItensCte;
        private const string TERMO_DE_PEDAGIO = "PEDAGIO";

        /// <summary>
        /// Each collaborator is created once per ImportService and reused by every call on that
        /// instance; none is passed in from outside.
        /// </summary>
        private readonly XmlProcService _xmlService = new XmlProcService();
        private readonly FileService _fileService = new FileService();
        private readonly CompanySourceService _companyService = new CompanySourceService();
        private readonly PartnerStore _partnerService = new PartnerStore();
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        private readonly CnaeStore _cneeService = new CnaeStore();
        private readonly ItemStore _itemService = new ItemStore();
        private readonly NcmStore _ncmService = new NcmStore();
        private readonly DocumentStore _docService = new DocumentStore();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        private readonly CamposDeUsuarioDoXml _camposDeUsuariosDoXml = new CamposDeUsuarioDoXml();
        private readonly ImportQueryService _queryService = new ImportQueryService();
        private readonly ServicoDeCamposDeUsuarioDoLayout _servicoCamposUsuarios = new ServicoDeCamposDeUsuarioDoLayout();
        private readonly ServicoDeDocumentosDeReferencia _servicoDeDocumentosDeReferencia = new ServicoDeDocumentosDeReferencia();
        private readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe = new ServicoDeCancelamentoDfe();
        /// <summary>
        /// Set by TryAddSboDoc to the emitter's address name when addresses are updated for a
        /// supplier, so the value carries over to later calls on the same instance.
        /// </summary>
        private string _payToCode = string.Empty;
        private ReceiptSetting _receiptSetting = new ReceiptSetting();
        /// <summary>
        /// Holds every value defined in FoundByEnum, built once per instance.
        /// </summary>
        private List<FoundByEnum> SearchItemsAllMethods = ((FoundByEnum[])Enum.GetValues(typeof(FoundByEnum))).Cast<FoundByEnum>().ToList();
        private List<Settings.Importer> _Importers;
        private List<(int LineNum, int DocEntry)> _lineNuns;
        private List<AdditionalExpense> _despesadDoSap;
        private List<DocumentAdditionalExpenses> _despesadDoDocumento;
        private DateTime _dataLancRecebimento;
        /// <summary>
        /// These two fields are static, so their values are shared by all ImportService instances
        /// in the process rather than kept per import.
        /// </summary>
        private static bool _deveAlterarDataVencimento;
        private static DateTime _dataVencimento;
        private readonly Dictionary<int, ReceiptSetting> _receiptSettings = new Dictionary<int, ReceiptSetting>();
        private Entidade _entidade;

        #endregion
        /// <summary>
        /// Only these three lists are created here; _despesadDoDocumento and _entidade stay null
        /// until something assigns them.
        /// </summary>
        public ImportService()
        {
            _Importers = new List<Settings.Importer>();
            _lineNuns = new List<(int, int)>();
            _despesadDoSap = new List<AdditionalExpense>();
        }

        /// <summary>
        /// Looks up the company by the document's CompanyId and delegates. The non-null batch data
        /// makes TryAddSboDoc go ahead even when DeveInserirDocumento would skip the document. Most
        /// errors are recorded on the document by TenteIncluirNoSap, but a failure on its retry
        /// attempt still reaches this caller.
        /// </summary>
        public void ImcluirEmLoteNoSap(DocReceived doc, DadosDeImportacaoEmLote dadosDeImportacao, string usuario)
        {
            CompanySource companySource = _companyService.GetByKey(doc.CompanyId);
            TenteIncluirNoSap(companySource, doc, usuario, dadosDeImportacao);
        }

        /// <summary>
        /// NFS-e entry point for API-driven integration. It follows the same flow as AddByApi but
        /// takes the company from the entity id rather than from the XML's tax ids, and it takes
        /// the cancellation flag from the caller. It also stores the NFS-e XML, protocol and
        /// identifier on the record. Any failure is rethrown as a new exception that keeps only the
        /// original message, prefixed with the document key.
        /// </summary>
        public void AddNfseByApi(DadadosImportacao dadosImp, InOrOutEnum isOutPut, long integracaoId, int entidadeId)
        {
            LOG.DebugFormat("Incluindo registro na tabela de documento recebido");
            string identNfse = string.Empty;
            try
            {
                // The empty first argument means support is judged from the XML content alone,
                // against the root tags the importer knows.
                if (!_xmlService.IsXmlSuported("", dadosImp.XmlNfe))
                {
                    var tagsSuportadas = _xmlService.GetAllRootTags();
                    throw new Exception($"Arquivo não é um xml de recebimento válido, pois não foi encontrado tag suportada pelo Importador : [{tagsSuportadas}]");
                }

                IXml xml = _xmlService.GetXml(dadosImp.XmlNfe);
                identNfse = xml.ChNFe;
                var companySource = _companyService.GetByKeyTaxOne(entidadeId);
                // A cancelled note creates no DocReceived. The existing document is located from
                // the XML, must have a non-zero DocEntry, and is cancelled through the
                // cancellation service with SefazId "101".
                if (dadosImp.NotaCancelada)
                {
                    var doc = ObterDocPorEvento(xml, isOutPut);
                    if (doc.DocEntry == 0)
                    {
                        throw new Exception("Não encontrado Nº Interno do documento.");
                    }
                    doc.SefazId = "101";
                    _servicoDeCancelamentoDfe.CancelarNfeNoSap(doc, true);
                    return;
                }

                // Unlike AddByApi, a duplicate key here is an error that propagates to the caller
                // instead of becoming a failure response.
                if (Exists(xml.ChNFe, companySource.Id))
                {
                    throw new Exception($"Documento com a chave [{xml.ChNFe}] já existe na lista de documentos recebidos.");
                }

                // Pipe characters are stripped from the copy that is parsed and stored. The
                // untouched dadosImp.XmlNfe is still passed to AddBy as the original text, and the
                // key used in messages comes from the unstripped parse.
                string xmlString = dadosImp.XmlNfe.Replace("|", "");
                var xmlDoRecebimento = _xmlService.GetXml(xmlString);
                // NFS-e uses the per-company NFS-e document settings instead of the XML-based
                // GetDocObjTo used by AddByApi.
                var receiptSettingCfop = ObterConfiguracaoNfse(companySource, isOutPut);
                DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();

                // The record is created and committed in its own transaction before any status
                // change, so a later failure leaves the record in place.
                using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                {
                    docReceived = AddBy(string.Empty, receiptSettingCfop, xmlDoRecebimento, companySource, xmlString, isOutPut,
                        dadosImp.XmlNfe, ImportSourceEnum.ApiNfse);
                    transManager.Complete();
                }
                // Only a record that AddBy left at DataFound is moved to DocReceivedApi; any other
                // status AddBy produced is kept.
                if (docReceived.StatusEnum == DocReceivedStatusEnum.DataFound)
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.DocReceivedApi, $"Documento [{xml.ChNFe}] recebido via API.");
                }

                ReceiptSetting recepitSetting = GetRecepitSettingOrEmpty(companySource.Id);

                // A second transaction stores the NFS-e specific data. The NFS-e XML is zipped
                // before storage, and SalvarXlmNfseNoDisco unzips it again.
                using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                {
                    docReceived.IncludeDocument = recepitSetting.IncluirNoSapAposIntegracaoNfse;
                    docReceived.XmlFileNfse = dadosImp.XmlNfse.ZipStr();
                    docReceived.ProtocoloNfse = dadosImp.Protocolo;
                    docReceived.IdentificadorNfse = dadosImp.Identificador;
                    docReceived.ServicoTomadoId = integracaoId;
                    docReceived.Update();
                    transManager.Complete();
                }

                // Runs after both commits. Disk errors inside it are written to the history and do
                // not make this call fail.
                SalvarXlmNfseNoDisco(docReceived, recepitSetting);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao inserir documento [{identNfse}]. :: Erro: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the NFS-e document settings for one direction. The default is a draft, with a
        /// purchase invoice for Entrada and an invoice for any other direction. This default is
        /// returned when the company has no receipt setting (EntityId 0) or when NFS-e is disabled
        /// for that direction. Example: Entrada with DocNfseInputEnabled false gives a draft
        /// purchase invoice.
        /// </summary>
        public ReceiptSettingCfop ObterConfiguracaoNfse(CompanySource companySource, InOrOutEnum inOrOut)
        {
            ReceiptSetting recepitSetting = GetRecepitSettingOrEmpty(companySource.Id);

            ReceiptSettingCfop result = new ReceiptSettingCfop
            {
                DocType = inOrOut == InOrOutEnum.Entrada ? eDocumentObjectType.oPurchaseInvoices : eDocumentObjectType.oInvoices,
                Draft = true
            };

            bool configuracaoDocAtiva = inOrOut == InOrOutEnum.Entrada ? recepitSetting.DocNfseInputEnabled : recepitSetting.DocNfseOutputEnabled;

            if (recepitSetting.EntityId == 0 || !configuracaoDocAtiva)
            {
                return result;
            }

            // When the setting is active, the result is rebuilt from the configured values. These
            // branches set DocTypeId, Draft, UsageId and WhsCode, leaving DocType at the default
            // of a fresh ReceiptSettingCfop.
            if (inOrOut == InOrOutEnum.Entrada)
            {
                result = new ReceiptSettingCfop
                {
                    DocTypeId = recepitSetting.DocInputDocTypeNfseId,
                    Draft = recepitSetting.DocInputDocDraftNfse,
                    UsageId = recepitSetting.DocInputUsageNfseId,
                    WhsCode = recepitSetting.DocInputWhsCodeNfseId
                };
            }
            else
            {
                result = new ReceiptSettingCfop
                {
                    DocTypeId = recepitSetting.DocOutputDocTypeNfseId,
                    Draft = recepitSetting.DocOutputDocDraftNfse,
                    UsageId = recepitSetting.DocOutputUsageIdNfseId,
                    WhsCode = recepitSetting.DocOutputWhsCodeNfseId
                };
            }

            return result;
        }

        /// <summary>
        /// Writes the stored NFS-e XML as "NFSe{KeyNfe}.xml" under the configured folder, creating
        /// the folder first, but only when the setting asks for it. An existing file is left
        /// untouched. The XML is written as UTF-8 without a byte-order mark after RemoverEncondeXml
        /// is applied. Any failure is logged to the document history and the method returns before
        /// attaching, so nothing is thrown to the caller.
        /// </summary>
        public void SalvarXlmNfseNoDisco(DocReceived doc, ReceiptSetting recepitSetting)
        {
            if (!recepitSetting.SalvarXmlNfseApi) return;

            string newPath;
            try
            {
                _fileService.CreateFolderIfNotExists(recepitSetting.CaminhoXmlNfseApi);
                newPath = Path.Combine(recepitSetting.CaminhoXmlNfseApi, $"NFSe{doc.KeyNfe}.xml");
                string xmlString = doc.XmlFileNfse.UnZipStr();
                xmlString = xmlString.RemoverEncondeXml();
                if (!File.Exists(newPath))
                {
                    File.WriteAllText(newPath, xmlString, new UTF8Encoding(false));
                }
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao inserir arquivo XML do documento no disco.\n {ex.Message}";
                _histStore.AddHistoricBy(doc.Id, msg, doc.StatusEnum);
                return;
            }
            // The attachment step still runs when the file already existed, pointing at that
            // existing file.
            if (!recepitSetting.AttachAuthorizedXml) return;

            SalvarAnexo(doc, newPath);
        }

        /// <summary>
        /// Makes at most two posting attempts, each in its own atomic transaction so the first
        /// attempt's work is rolled back before the second. Only ExceptionSapDi triggers the second
        /// attempt. An exception thrown by the second attempt is not handled by the sibling catch
        /// below and propagates to the caller. Any other exception from the first attempt sets the
        /// document to Error with the message, is logged, and is swallowed.
        /// </summary>
        public void TenteIncluirNoSap(CompanySource companySource, DocReceived docReceived, string usuario, DadosDeImportacaoEmLote dadosDeImportacao = null)
        {
            LOG.InfoFormat("Tentativa 1 de tentar enviar documento para o SAP : [{0}]", docReceived?.KeyNfe ?? "Sem Chave");
            try
            {
                using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                {
                    TryAddSboDoc(companySource, docReceived, usuario, dadosDeImportacao);
                    transManager.Complete();
                }
            }
            catch (ExceptionSapDi)
            {
                LOG.InfoFormat("Tentativa 2 de tentar enviar documento para o SAP : [{0}]", docReceived?.KeyNfe ?? "Sem Chave");
                using (var transManager = TransManager.GetTrans("default", atomic: true))
                {
                    TryAddSboDoc(companySource, docReceived, usuario, dadosDeImportacao);
                    transManager.Complete();
                }
            }
            catch (Exception ex)
            {
                if (docReceived != null)
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.Error, ex.Message);
                }
                LOG.InfoFormat("Erro ao tentar enviar documento para o SAP : [{0}]", docReceived?.KeyNfe ?? "Sem Chave");
                LOG.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// REST entry point for a raw NF-e or CT-e XML. It never throws; every outcome, including
        /// failures, is returned as the XML produced by ObterRetornoDaApi. The company is found
        /// from the tax ids in the XML. Cancellation events cancel the existing document, duplicate
        /// keys return a failure response, and anything else is recorded and saved to disk.
        /// </summary>
        public string AddByApi(string xmlString, InOrOutEnum isOutPut)
        {
            LOG.DebugFormat("Incluindo registro na tabela de documento recebido");
            string ident = string.Empty;
            try
            {
                if (!_xmlService.IsXmlSuported("", xmlString))
                {
                    var tagsSuportadas = _xmlService.GetAllRootTags();

                    throw new Exception($"Arquivo não é um xml de recebimento válido, pois não foi encontrado tag suportada pelo Importador : [{tagsSuportadas}]");
                }

                IXml xml = _xmlService.GetXml(xmlString);
                ident = xml.ChNFe;
                // When no company matches, companySource is the placeholder built by ObterEmpresa,
                // so the message shows the tax id read from the XML.
                if (!ObterEmpresa(xml, out CompanySource companySource, out bool evento, isOutPut))
                {
                    throw new Exception(StringExtentions.Fmt("Não foi encontrada empresa com o CNPJ/CPF : [{0}]",
                        companySource.TaxId1 ?? companySource.TaxIdCpf));
                }

                // evento is true only for the cancellation event type. An event of another type
                // whose company was found continues into the normal receipt path below.
                if (evento)
                {
                    var doc = ObterDocPorEvento(xml, isOutPut);
                    if (doc.DocEntry == 0)
                    {
                        throw new Exception("Não encontrado Nº Interno do documento.");
                    }

                    doc.SefazId = "101";
                    _servicoDeCancelamentoDfe.CancelarNfeNoSap(doc, true);
                    var msgCanc = $"Documento [{xml.ChNFe}] cancelado com sucesso.";
                    return ObterRetornoDaApi(true, msgCanc);
                }

                if (Exists(xml.ChNFe, companySource.Id))
                {
                    var msg = $"Documento com a chave [{xml.ChNFe}] já existe na lista de documentos recebidos.";
                    return ObterRetornoDaApi(false, msg);
                }

                // The raw text, pipes included, is kept as the original XML; the pipe-free copy is
                // the one parsed and stored.
                string xmlOrigin = xmlString;
                xmlString = xmlString.Replace("|", "");
                var xmlDoRecebimento = _xmlService.GetXml(xmlString);
                // Document type and related settings are chosen from the parsed XML and the
                // direction.
                ReceiptSettingCfop myReceiptSettingCfop = GetDocObjTo(companySource, xmlDoRecebimento, isOutPut);
                DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();

                using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                {
                    docReceived = AddBy(string.Empty, myReceiptSettingCfop, xmlDoRecebimento, companySource, xmlString, isOutPut,
                        xmlOrigin, ImportSourceEnum.Api);
                    transManager.Complete();
                }
                if (docReceived.StatusEnum == DocReceivedStatusEnum.DataFound)
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.DocReceivedApi, $"Documento [{xml.ChNFe}] recebido via API.");
                }

                ReceiptSetting recepitSetting = GetRecepitSettingOrEmpty(companySource.Id);

                // Whether the record is queued for posting comes from
                // IncluirNoSapAposRecebimentoApi, applied after the record is committed.
                using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                {
                    docReceived.IncludeDocument = recepitSetting.IncluirNoSapAposRecebimentoApi;
                    docReceived.Update();
                    transManager.Complete();
                }

                // Both disk writes handle their own errors through the document history, so the
                // success response is returned even if a write fails.
                SalvarXlmNoDisco(docReceived, recepitSetting);
                SalvarPdfNoDisco(docReceived, recepitSetting);

                var successMsg = $"Documento [{xml.ChNFe}] recebido com sucesso.";

                return ObterRetornoDaApi(true, successMsg);
            }
            catch (Exception ex)
            {
                string msg = $"Erro ao inserir documento [{ident}]. :: Erro: {ex.Message}";
                return ObterRetornoDaApi(false, msg);
            }
        }

        /// <summary>
        /// Wraps the flag and message in a RetornoRecebimento and returns its XML form, which is
        /// the only kind of value AddByApi returns.
        /// </summary>
        private string ObterRetornoDaApi(bool sucesso, string mensagem)
        {
            var retorno = new RetornoRecebimento
            {
                Sucesso = sucesso,
                Mensagem = mensagem
            };
            return retorno.ObterXmlDoRetorno();
        }

        /// <summary>
        /// Looks up the entity by the CPF/CNPJ/IE parameters taken from the XML for the given
        /// direction. When nothing matches, it returns a placeholder holding only the XML's CpfCnpj
        /// in TaxId1, so callers can report which tax id failed. The result is true only when a
        /// stored company with a non-zero Id was found.
        /// </summary>
        public bool ObterEmpresa(IXml xml, out CompanySource companySource, InOrOutEnum inOrOut)
        {
            LOG.DebugFormat("Buscando a empresa do XML.");
            var paramEntidade = ObterParametrosDaEntidade(xml, inOrOut);

            companySource = _companyService.ObterEntidadePorCpfCnpjIe(paramEntidade)
                            ?? new CompanySource { TaxId1 = paramEntidade.CpfCnpj };
            return companySource.Id != 0;
        }

        /// <summary>
        /// Event XMLs resolve their company through ObterPorEvento. evento becomes true only when
        /// TipoEvento is "110111"; other event types are logged as not cancellations. The return
        /// value still reports whether a company was found, independently of evento. Non-event XMLs
        /// follow the same lookup as the other overload.
        /// </summary>
        public bool ObterEmpresa(IXml xml, out CompanySource companySource, out bool evento, InOrOutEnum inOrOut)
        {
            evento = false;
            LOG.DebugFormat("Buscando a empresa do XML.");
            if (xml.XmlType.IsEvento())
            {
                companySource = ObterPorEvento(xml, inOrOut);
                evento = xml.TipoEvento == "110111";
                if (!evento)
                {
                    LOG.DebugFormat("Arquivo não é um evento de cancelamento.");
                }

                return companySource.Id != 0;
            }

            var paramEntidade = ObterParametrosDaEntidade(xml, inOrOut);

            companySource = _companyService.ObterEntidadePorCpfCnpjIe(paramEntidade)
                            ?? new CompanySource { TaxId1 = paramEntidade.CpfCnpj };
            return companySource.Id != 0;
        }

        /// <summary>
        /// Writes the stored NF-e XML as "Nfe{KeyNfe}.xml" when SalvarXmlApiRest is set. Unlike the
        /// NFS-e version, an existing file is overwritten and RemoverEncondeXml is not applied. A
        /// failure is recorded in the history and skips the attachment step.
        /// </summary>
        public void SalvarXlmNoDisco(DocReceived doc, ReceiptSetting recepitSetting)
        {
            if (!recepitSetting.SalvarXmlApiRest) return;

            string newPath;
            try
            {

                _fileService.CreateFolderIfNotExists(recepitSetting.CaminhoDoXmlApiRest);
                newPath = Path.Combine(recepitSetting.CaminhoDoXmlApiRest, $"Nfe{doc.KeyNfe}.xml");
                string xmlString = doc.XmlFile.UnZipStr();
                File.WriteAllText(newPath, xmlString, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao inserir arquivo XML do documento no disco.\n {ex.Message}";
                _histStore.AddHistoricBy(doc.Id, msg, doc.StatusEnum);
                return;
            }
            if (!recepitSetting.AttachAuthorizedXml) return;

            SalvarAnexo(doc, newPath);
        }

        /// <summary>
        /// Processes one folder file end to end: count, validate the tax id, cancel if it is an
        /// event, otherwise record it and post it. When ehservico is true, errors are only logged
        /// and recorded. When it is false, they are rethrown together as an AggregateException
        /// after the timing log. OutOfMemoryException is logged and rethrown in both modes.
        /// </summary>
        public void ProcessXmlFile(InOrOutEnum isOutput, ReceiptSetting receiptSetting, FileInfo fileInfo, ref int count,
            string usuario, bool ehservico)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            List<Exception> exceptions = new List<Exception>();

            LOG.InfoFormat("Inicio do Processamento do Arquivo do XML : [{0}]", fileInfo.Name);
            DocReceived docReceived = null;
            try
            {
                // count is shared across calls through ref. Example: a call entering with 50
                // raises it to 51, which queues a background memory cleanup and resets it to 0, so
                // the next call starts again at 1.
                count++;

                if (count > 50)
                {
                    
                    ThreadPool.QueueUserWorkItem((o) => { Win32Api.ClearMemory(); });
                    count = 0;
                }

                CompanySource companySource = _companyService.GetByKey(receiptSetting.EntityId);

                // Throws after moving the file aside when the file's tax id does not match the
                // configured entity. docReceived is still null at that point, so no status is
                // updated.
                ValidateTaxIdAreIqual(isOutput, receiptSetting, fileInfo, companySource, out bool evento, out bool isNfce);
                if (evento)
                {
                    // A cancellation event creates no record. This return also skips the timing
                    // log at the end of the method.
                    CancelarPorEvento(fileInfo.FullName, isOutput, true);
                    return;
                }

                var myReceiptSettingCfop = GetDocObjTo(fileInfo.FullName, companySource, isOutput);
                docReceived = AddBy(fileInfo.FullName, myReceiptSettingCfop, isOutput, companySource);

                // When posting fails for good, the file is still moved to the processed folder and
                // the attachment paths are repointed before the error is wrapped and rethrown.
                try
                {
                    TryAdd3Times(fileInfo, companySource, docReceived, receiptSetting, usuario);
                }
                catch (Exception e)
                {
                    var msg = $"Erro ao tentar enviar documento para o SAP [{fileInfo.FullName}] :\n{e.Message}";

                    string processedPath = _fileService.MoveToProcessed(fileInfo.FullName);
                    AtualizarCaminhoDoAnexo(processedPath, docReceived, receiptSetting, fileInfo.Name);

                    throw new Exception(msg, e);
                }
            }
            catch (OutOfMemoryException e)
            {
                LOG.InfoFormat("Estouro de memória derrubando aplicativo : [{0}]", fileInfo.FullName);
                LOG.Error(e.Message, e);
                throw;
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
                if (docReceived != null)
                {
                    // The status is kept as it was; only the error message is added through
                    // UpdateStatus.
                    UpdateStatus(docReceived, docReceived.StatusEnum, ex.Message);
                }
                LOG.InfoFormat("Erro ao processaro arquivo : [{0}]", fileInfo.FullName);
                LOG.Fatal(ex.Message, ex);
            }
            watch.Stop();
            LOG.InfoFormat("Fim do Processamento do Arquivo do XML : [{0}] - Tempo Total [ {1} ]", fileInfo.Name, watch.Elapsed);
            if (!ehservico)
            {
                if (exceptions.Any())
                {
                    throw new AggregateException(exceptions);
                }
            }
        }

        /// <summary>
        /// Makes up to three posting attempts, each in a fresh atomic transaction, and retries only
        /// on ExceptionSapDi. Any other exception escapes at once without moving the file. On
        /// success the file is moved to the processed folder and the loop ends. If all three
        /// attempts fail, an AggregateException with the three errors is thrown. The logged attempt
        /// numbers start at 0.
        /// </summary>
        private void TryAdd3Times(FileInfo fileInfo, CompanySource companySource, DocReceived docReceived, ReceiptSetting receiptSetting, string usuario)
        {
            List<Exception> exceptions = new List<Exception>();
            var movedPath = string.Empty;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    using (TransManager transManager = TransManager.GetTrans("default", atomic: true))
                    {
                        TryAddSboDoc(companySource, docReceived, usuario);
                        transManager.Complete();
                    }

                    movedPath = _fileService.MoveToProcessed(fileInfo.FullName);
                    // Earlier failed attempts are discarded once one succeeds, so the check below
                    // does not throw.
                    exceptions.Clear();
                    break;
                }
                catch (ExceptionSapDi e)
                {
                    LOG.InfoFormat($"Tentativa [{i}]: [{fileInfo.FullName}]\nErro no documento para o SAP : [{e}]");
                    exceptions.Add(e);
                }
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            AtualizarCaminhoDoAnexo(movedPath, docReceived, receiptSetting, fileInfo.Name);
        }

        /// <summary>
        /// Repoints the XML attachments of this record to the folder the file now sits in, only
        /// when AttachAuthorizedXml is set. Matches use the record id, the company, the ".xml"
        /// extension and the file name with ".xml" removed; for example "Nfe123.xml" is looked up
        /// as "Nfe123". Every ".xml" occurrence in the name is removed, not just the extension.
        /// </summary>
        private void AtualizarCaminhoDoAnexo(string caminhoArquivo, DocReceived docReceived, ReceiptSetting receiptSetting, string nomeArquivo)
        {
            if (!receiptSetting.AttachAuthorizedXml)
            {
                return;
            }

            var diretorioFinal = _fileService.ObterDiretorioDoArquivo(caminhoArquivo);
            var anexos = DBInvOne.GetAll<DocReceivedAttach>(new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.DocReceivedId, docReceived.Id),
                                                                new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.CompanyId, docReceived.CompanyId),
                                                                new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.FileExt, ".xml"),
                                                                new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.FileName, nomeArquivo.Replace(".xml", "")))
                                                                ?? new List<DocReceivedAttach>();

            foreach (var anexo in anexos)
            {
                anexo.FilePath = diretorioFinal;
                anexo.Update();
            }
        }

        /// <summary>
        /// Checks that a folder file belongs to the configured entity. When
        /// FolderOnlyTaxIdEqualEntity is false, the XML is validated and a non-event file returns
        /// here without any tax id check; event files go on so that evento is set. Events and NFC-e
        /// files skip the comparison.
        /// </summary>
        private void ValidateTaxIdAreIqual(InOrOutEnum isOutput, ReceiptSetting receiptSetting, FileInfo fileInfo, CompanySource companySource, out bool evento, out bool isNfce)
        {
            evento = false;
            isNfce = false;
            if (!receiptSetting.FolderOnlyTaxIdEqualEntity)
            {
                CheckIfXmlIsValid(fileInfo.FullName);

                if (!CheckIfIsEvent(fileInfo.FullName, out evento))
                {
                    return;
                }
            }

            // A file whose company is not found gets an empty CNPJ placeholder, so the comparison
            // below fails unless the configured company also has no CNPJ.
            if (!WasCompanyFound(fileInfo.FullName, out CompanySource fileCompany, out evento, out isNfce, isOutput))
            {
                fileCompany = new CompanySource() { TaxId1 = String.Empty };
            }

            if (evento || isNfce)
            {
                return;
            }

            string companyCpf = companySource.TaxIdCpf.NoSimbols();
            string fileCpf = fileCompany.TaxIdCpf.NoSimbols();
            string companyCnpj = companySource.TaxId1.NoSimbols();
            string fileCnpj = fileCompany.TaxId1.NoSimbols();

            bool taxIdAreIqual;
            // CNPJs are compared after NoSimbols is applied, and CPFs are compared only when both
            // CNPJs are empty. Example: an empty company CNPJ against a file CNPJ is a mismatch,
            // while two empty CNPJs fall back to comparing CPFs.
            if (string.IsNullOrEmpty(companyCnpj) && string.IsNullOrEmpty(fileCnpj))
            {
                taxIdAreIqual = companyCpf == fileCpf;
            }
            else
            {
                taxIdAreIqual = companyCnpj == fileCnpj;
            }

            // On mismatch the file is moved out of the input folder before the exception is
            // thrown.
            if (!taxIdAreIqual)
            {
                _fileService.MoveToDidntFindEntity(fileInfo.FullName);
                throw new Exception("O CNPJ do XML [" + fileCnpj + "] é diferente do configurado para a Entidade [" +
                                    companyCnpj + "].");
            }
        }

        /// <summary>
        /// Reports whether the file parses as any of the three event types; the first one that
        /// validates wins. The out value and the return value are always the same. A missing file
        /// throws instead of returning false.
        /// </summary>
        private bool CheckIfIsEvent(string fileName, out bool evento)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception($"Arquivo não existe no caminho {fileName}.");
            }

            XmlTypeEnum[] tiposDeEvento =
            {
                XmlTypeEnum.EventCte,
                XmlTypeEnum.EventNfe,
                XmlTypeEnum.EventCte400,

            };

            string xmlString = FileService.ReadWithEncoding(fileName);
            foreach (var tipo in tiposDeEvento)
            {
                var xml = XmlFactory.CreateBy(tipo);
                xml.XmlString = xmlString;
                if (xml.IsValidXml())
                {
                    evento = true;
                    return evento;
                }
            }

            evento = false;
            return evento;
        }

        /// <summary>
        /// Builds and posts the document for one record. It must run inside the caller's atomic
        /// transaction, because any exception here aborts that transaction. The steps run in order:
        /// check the inclusion decision and restrictions, reject incomplete documents, optionally
        /// update partner and item master data, then post with the stored attachments.
        /// </summary>
        private void TryAddSboDoc(CompanySource companySource, DocReceived docReceived, string usuario, DadosDeImportacaoEmLote dadosDeImportacao = null)
        {
            ReceiptSetting recepitSetting = GetRecepitSettingOrEmpty(companySource.Id);

            // DeveInserirDocumento can veto posting only when no batch data is given; batch
            // imports always go ahead.
            if (!DeveInserirDocumento(docReceived, recepitSetting) && dadosDeImportacao == null)
            {
                return;
            }

            Document myDoc = GetDocForImport(docReceived.Id, recepitSetting, dadosDeImportacao: dadosDeImportacao);

            // For automatic inclusion under an active restriction on this document type, the
            // record is taken out of the queue (IncludeDocument false) and the method returns
            // without an error.
            if (RestricaoService.EhInclusaoAutomatica(usuario)
                && new RestricaoService().PossuiRestricaoAtiva(docReceived.CompanyId, (int)myDoc.ObjType))
            {
                docReceived.IncludeDocument = false;
                docReceived.Update();
                return;
            }

            // Any line without an ItemCode, or a missing CardCode below, is written to the history
            // and then thrown, so nothing is posted.
            if (myDoc.Lines.Any(c => String.IsNullOrWhiteSpace(c.ItemCode)))
            {
                LOG.Debug("O documento não pode ser inserido pois não foram encontrado todos os itens.");
                _histStore.AddHistoricBy(docReceived.Id, "O documento não pode ser inserido pois não foram encontrado todos os itens.", docReceived.StatusEnum);
                throw new Exception("O documento não pode ser inserido pois não foram encontrado todos os itens.");
            }

            if (String.IsNullOrWhiteSpace(myDoc.CardCode))
            {
                LOG.Debug("O documento não pode ser inserido pois não foi encontrado parceiro de negócios.");
                _histStore.AddHistoricBy(docReceived.Id, "O documento não pode ser inserido pois não foi encontrado parceiro de negócios.", docReceived.StatusEnum);
                throw new Exception("O documento não pode ser inserido pois não foi encontrado parceiro de negócios.");
            }



            if (recepitSetting.PartnerUpdate)
            {
                Receiver emitter = GetEmitterBy(docReceived);

                LOG.InfoFormat("Atualizando Parceiro de Negócio : [{0}-{1}]", emitter.CardCode, emitter.CardName);

                if (recepitSetting.PartnerUpdateFiscalIds)
                {
                    LOG.InfoFormat("Atualizando Dados Fiscais : [{0}] ", emitter.CardCode);
                    UpdateSboFiscalIds(docReceived, emitter);
                }

                if (recepitSetting.PartnerUpdateAddress)
                {
                    LOG.InfoFormat("Atualizando Dados do Endereço : [{0}] ", emitter.CardCode);
                    var sboBusinessPartner =
                        B1Helper.GetBusinessPartner(emitter.CardCode, companySource.CompanyDb);

                    // The bill-to default address of the partner is updated in place; a new
                    // address name is used only when the partner has none.
                    emitter.AddressName = string.IsNullOrEmpty(sboBusinessPartner.BillToDef) ? "Novo apartir do XML" : sboBusinessPartner.BillToDef;
                    UpdateSboAdress(docReceived, emitter);

                    // For suppliers the address becomes the pay-to code and is also kept in
                    // _payToCode; for other partners it becomes the ship-to code.
                    if (GetCardType(docReceived) == eCardType.cSupplier)
                    {
                        myDoc.PayToCode = emitter.AddressName;
                        _payToCode = emitter.AddressName;
                    }
                    else
                    {
                        myDoc.ShipToCode = emitter.AddressName;
                    }
                }

                if (recepitSetting.PartnerUpdateNameAndPhone)
                {
                    LOG.InfoFormat($"Atualização de Nome e Telefone do Parceiro");
                    UpdateSboNameAndPhone(docReceived, emitter);
                }
            }
            else
            {
                LOG.InfoFormat($"Atualização de Parceiro Foi Desativada");
            }

            // Item master updates never run for CT-e documents, and the ANVISA code update runs
            // only for Nfe400 XML.
            if (recepitSetting.ItemUpdate && !docReceived.XmlTypeEnum.IsCte())
            {
                var eLinesNfe = GetLinesBy(docReceived).ToArray();

                if (recepitSetting.ItemUpdateCodProdAnvisa && docReceived.XmlTypeEnum == XmlTypeEnum.Nfe400)
                {
                    UpdateSboCodAnvisaItem(docReceived, eLinesNfe);
                }

                if (recepitSetting.ItemUpdateDescriptionItem)
                {
                    UpdateSboDescriptionItem(docReceived, eLinesNfe);
                }

                if (recepitSetting.ItemUpdateCatalogPartner)
                {
                    AddSboItemToCatalogPartner(docReceived, eLinesNfe);
                }

                if (recepitSetting.ItemUpdateSuppCatNumItem)
                {
                    UpdateSboSuppCatNumItem(docReceived, eLinesNfe);
                }

                if (recepitSetting.ItemUpdateCodeBars)
                {
                    UpdateSboCodeBarsItem(docReceived, eLinesNfe);
                }

                if (recepitSetting.ItemUpdateNcmCode)
                {
                    UpdateSboNcmItem(docReceived, eLinesNfe);
                }
            }
            else
            {
                LOG.InfoFormat($"Atualização de Item Foi Desativada");
            }

            // Every attachment stored for this record and company is passed along; an absent
            // result becomes an empty list.
            var attachs = DBInvOne.GetAll<DocReceivedAttach>(new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.DocReceivedId, docReceived.Id),
                                                                   new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.CompanyId, docReceived.CompanyId))
                                                                   ?? new List<DocReceivedAttach>();

            AddSboDoc(docReceived, attachs, myDoc, usuario);
        }
    }
}
