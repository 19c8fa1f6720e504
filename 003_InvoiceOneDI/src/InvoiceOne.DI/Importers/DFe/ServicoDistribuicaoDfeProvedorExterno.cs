/*
 * Connects companies to an external DF-e provider to download received documents and their events,
 * register them as DocReceived records, send or poll manifest events, and report when integration
 * finished. A download runs from DownloadDeEventosProvedorExterno through AddPorModelo to one of
 * four per-item handlers, chosen by document model and by whether the batch holds events. The
 * handlers share ObterDocumentoPorChave, so a document already stored for the same key and company
 * is found rather than added twice. AddDoc may move a new document to another company through
 * ValidarEntidade. Every status change passes through the UpdateStatus overloads, which write a
 * history row before saving the document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.DFe.ProvedorExterno;
using InvoiceOne.DI.Importers.DFe.ProvedorExterno.Api;
using InvoiceOne.DI.Importers.DFe.ProvedorExterno.Api.Arquivei;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using static System.StringComparison;

namespace InvoiceOne.DI.Importers.DFe
{
    /// <summary>
    /// Keeps no call state outside its service fields, and each public method loads its company's
    /// ReceiptSetting itself, so callers need no set-up calls or fixed call order.
    /// </summary>
    public class ServicoDistribuicaoDfeProvedorExterno
    {
        
        /// <summary>
        /// Parses raw text into IXml or IXmlNfse; every handler treats a null result as
        /// unrecognised content and skips that item without an error.
        /// </summary>
        private readonly XmlProcService _xmlService = new XmlProcService();
        /// <summary>
        /// History writer shared by both UpdateStatus overloads, AddHistoricoEvento and
        /// AtualizarEntidade, so every recorded change of a document goes through this one store.
        /// </summary>
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        /// <summary>
        /// Supplies the XML company data, the entity check, AddBySefaz, the purchase order lookup
        /// in ValidarEntidade and the local PDF save used by AddDoc.
        /// </summary>
        private readonly ImportService _importDocumentService = new ImportService();
        private readonly CompanySourceService _companyService = new CompanySourceService();
        /// <summary>
        /// Used in the catch block of each per-item handler to write the failing provider item to
        /// disk, so its path can be logged.
        /// </summary>
        private readonly ServicoAuxiliarProvedorExterno _servicoAuxiliar = new ServicoAuxiliarProvedorExterno();
        private static readonly ILog Log = LogFactory.GetLog<ServicoDistribuicaoDfeNfe>();
        private readonly NfseImporterService _importServiceNfse = new NfseImporterService();
        /// <summary>
        /// Static, so every instance of this class shares one cancellation service; it runs only
        /// when the receipt settings ask for documents to be cancelled on a cancellation event.
        /// </summary>
        private static readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe = new ServicoDeCancelamentoDfe();

        /// <summary>
        /// Rejection status that the manifest methods store when the provider reports an error for
        /// that event. Only these four events are keys, so a lookup for any other event, such as
        /// DowloadNsu, throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<DocReceivedEventEnum, DocReceivedStatusEnum> StatusDeErroPorEvento
            = new Dictionary<DocReceivedEventEnum, DocReceivedStatusEnum>
            {
                { DocReceivedEventEnum.CienciaDaOperacao            , DocReceivedStatusEnum.RejectManifestCiencia },
                { DocReceivedEventEnum.ConfirmacaoDaOperacao        , DocReceivedStatusEnum.RejectManifestConfirmacao },
                { DocReceivedEventEnum.DesconhecimentoDaOperacao    , DocReceivedStatusEnum.RejectManifestDesconhecimento },
                { DocReceivedEventEnum.OperacaoNaoRealizada         , DocReceivedStatusEnum.RejectManifestOpNaoRealizada }
            };

        /// <summary>
        /// AddDocEvento compares the event XML's TipoEvento with this code and ignores every NF-e
        /// or CT-e event of any other type.
        /// </summary>
        private const string EVENTO_CANCELAMENTO = "110111";

        /// <summary>
        /// A key must have exactly this length before its integration can be reported; a null key
        /// counts as length 0 and is rejected.
        /// </summary>
        private const int TAMANHO_DA_CHAVE_DE_ACESSO = 44;
        /// <summary>
        /// Tax id length threshold: a value longer than this is compared with a company's CNPJ, and
        /// a value this long or shorter is compared with its CPF.
        /// </summary>
        private const int TAMANHO_DO_CPF = 11;

        /// <summary>
        /// Reports integration to the provider and records the outcome only in
        /// StatusIntegracaoIdEnum; StatusEnum keeps its value. Provider errors and exceptions
        /// inside the try both become ErroAoConfirmarOperacao with a history message, so the caller
        /// sees no exception from the provider call.
        /// </summary>
        public void InformarConclusaoDaIntegracao(DocReceived doc)
        {
            // Documents that fail the guard are left unchanged, with no history and no provider
            // call.
            if (!PodeInformarConclusaoDaIntegracao(doc)) return;

            var configuracoes = ObterConfiguracoes(doc.CompanyId);
            var retorno = new TransmitirManifestoRetorno();
            ObterEntidade(configuracoes.EntityId);
            try
            {
                // A new communicator is built from the settings on every call, so no provider
                // session is kept between documents.
                retorno = ObterComunicadorExterno(configuracoes).InformarConclusaoDaIntegracao(doc.KeyNfe);

                if (retorno.Erro)
                {
                    UpdateStatus(doc, DocReceivedStatusIntegracaoEnum.ErroAoConfirmarOperacao,
                        retorno.Mensagem);
                    return;
                }
                UpdateStatus(doc, DocReceivedStatusIntegracaoEnum.ConfirmadaIntegracao,
                        retorno.Mensagem);
            }
            catch (Exception ex)
            {
                // The exception text goes into the history through UpdateStatus, so the failure is
                // visible on the document and not only in the log.
                var mensagem = "Erro no processo de manifestação.\n" + "Erro: " + ex.Message;
                Log.Error(mensagem);
                UpdateStatus(doc, DocReceivedStatusIntegracaoEnum.ErroAoConfirmarOperacao, mensagem);
            }
        }

        /// <summary>
        /// Passes only when SincValido holds and the key has exactly 44 characters; a 43-character
        /// key or a null key returns false.
        /// </summary>
        private bool PodeInformarConclusaoDaIntegracao(DocReceived doc)
        {
            if (!doc.SincValido()) return false;
            if ((doc.KeyNfe ?? string.Empty).Length != TAMANHO_DA_CHAVE_DE_ACESSO) return false;
            return true;
        }

        /// <summary>
        /// If a manifest is already pending (AwaitingReturnManifest), this polls the provider with
        /// the stored protocol instead of sending the event again, so calling it again on each
        /// cycle moves the document toward a final status without duplicate transmissions.
        /// </summary>
        public void TransmitirManifesto(DocReceived doc, DocReceivedEventEnum eventoEnum)
        {
            if (doc.StatusEnum == DocReceivedStatusEnum.AwaitingReturnManifest)
            {
                PedidoDeConsultaDoManifesto(doc, eventoEnum);
                return;
            }

            PedidoDeTransmissaoDoManifesto(doc, eventoEnum);
        }

        /// <summary>
        /// Polls the provider for a manifest sent earlier. A provider error stores the rejection
        /// status for that event; success keeps AwaitingReturnManifest and writes the returned
        /// RequestId and event code to history; an exception keeps the current status but records
        /// its message.
        /// </summary>
        public void PedidoDeConsultaDoManifesto(DocReceived doc, DocReceivedEventEnum eventoEnum)
        {
            var configuracoes = ObterConfiguracoes(doc.CompanyId);
            var retorno = new TransmitirManifestoRetorno();
            ObterEntidade(configuracoes.EntityId);
            try
            {
                // comProtocolo makes the request carry the protocol from the latest pending
                // history row, which is empty if no such row exists.
                var transmitirManifestoEnvio = ObterRequisicaoManifesto(doc, eventoEnum,comProtocolo:true);
                retorno = ObterComunicadorExterno(configuracoes).ConsultarManifestoDfe(transmitirManifestoEnvio);

                if (retorno.Erro)
                {
                    var statusDeErro = ObterStatusDeErroPorEvento(eventoEnum);
                    UpdateStatus(doc, statusDeErro, retorno.Mensagem, string.Empty, eventoEnum, string.Empty, string.Empty);
                    return;
                }
                // This history row has status AwaitingReturnManifest and carries RequestId as its
                // protocol, so ObterProtocoloDoManifesto returns it on the next poll.
                UpdateStatus(doc, DocReceivedStatusEnum.AwaitingReturnManifest, retorno.Mensagem, string.Empty, eventoEnum, string.Empty, string.Empty, true,
                    retorno.RequestId, transmitirManifestoEnvio.CodigoDoEvento);
            }
            catch (Exception ex)
            {
                var mensagem = "Erro no processo de manifestação.\n" + "Erro: " + ex.Message;
                Log.Error(mensagem);
                // Saving the document's own current status records the error without changing
                // state, so a later run retries the same step.
                UpdateStatus(doc, doc.StatusEnum, mensagem, string.Empty, eventoEnum, string.Empty, string.Empty);
            }
        }
        

        /// <summary>
        /// Sends a manifest event with no protocol. Results are handled as in
        /// PedidoDeConsultaDoManifesto: a provider error stores the event's rejection status,
        /// success leaves the document AwaitingReturnManifest with RequestId saved as protocol, and
        /// an exception keeps the current status.
        /// </summary>
        public void PedidoDeTransmissaoDoManifesto(DocReceived doc, DocReceivedEventEnum eventoEnum)
        {
            var configuracoes = ObterConfiguracoes(doc.CompanyId);
            var retorno = new TransmitirManifestoRetorno();
            ObterEntidade(configuracoes.EntityId);
            try
            {
                var transmitirManifestoEnvio = ObterRequisicaoManifesto(doc, eventoEnum);
                retorno = ObterComunicadorExterno(configuracoes).TransmitirManifestoDfe(transmitirManifestoEnvio);

                if (retorno.Erro)
                {
                    var statusDeErro = ObterStatusDeErroPorEvento(eventoEnum);
                    UpdateStatus(doc, statusDeErro, retorno.Mensagem,string.Empty, eventoEnum, string.Empty,string.Empty);
                    return;
                }
                // After success the document is AwaitingReturnManifest, so the next
                // TransmitirManifesto call for it goes to the consultation path.
                UpdateStatus(doc, DocReceivedStatusEnum.AwaitingReturnManifest, retorno.Mensagem,string.Empty, eventoEnum, string.Empty,string.Empty, true,
                    retorno.RequestId, transmitirManifestoEnvio.CodigoDoEvento);
            }
            catch (Exception ex)
            {
                var mensagem = "Erro no processo de manifestação.\n" + "Erro: " + ex.Message;
                Log.Error(mensagem);
                UpdateStatus(doc, doc.StatusEnum, mensagem,string.Empty, eventoEnum, string.Empty,string.Empty);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an event outside the four manifest events; inside the
        /// manifest methods this is caught by their own catch blocks.
        /// </summary>
        private DocReceivedStatusEnum ObterStatusDeErroPorEvento(DocReceivedEventEnum eventEnum)
        {
            return StatusDeErroPorEvento[eventEnum];
        }

        /// <summary>
        /// Both manifest paths build the request here; only the consultation path passes
        /// comProtocolo true.
        /// </summary>
        private TransmitirManifestoEnvio ObterRequisicaoManifesto(DocReceived doc, DocReceivedEventEnum eventoEnum,
            bool comProtocolo = false)
        {
            var codigoDoManifesto = ObterCodigoDoManifesto(eventoEnum);
            return new TransmitirManifestoEnvio
            {
                EntidadeId = doc.CompanyId,
                ChaveDeAcesso = doc.KeyNfe,
                EventoEnum = eventoEnum,
                CodigoDoEvento = codigoDoManifesto,
                ProtocoloDoEvento = comProtocolo ? ObterProtocoloDoManifesto(doc.Id) : string.Empty
            };
        }

        /// <summary>
        /// Turns a manifest event into the code string the provider expects. Any event outside the
        /// four cases throws, which the calling manifest method catches and records.
        /// </summary>
        private string ObterCodigoDoManifesto(DocReceivedEventEnum eventoEnum)
        {
            switch (eventoEnum)
            {
                case DocReceivedEventEnum.CienciaDaOperacao:
                    return "210210";
                case DocReceivedEventEnum.ConfirmacaoDaOperacao:
                    return "210200";
                case DocReceivedEventEnum.DesconhecimentoDaOperacao:
                    return "210220";
                case DocReceivedEventEnum.OperacaoNaoRealizada:
                    return "210240";
            }

            throw new Exception("Tipo do Evento não encontrado!");
        }

        /// <summary>
        /// Looks up this document's history rows that have status AwaitingReturnManifest, ordered
        /// by DateAdd ascending, and returns ProtocoloEvento of the last row, which is the most
        /// recent pending request. Returns an empty string when no such row exists.
        /// </summary>
        private string ObterProtocoloDoManifesto(int receivedId)
        {
            var docReceivedEventHist = DBInvOne.CreateObject<DocReceivedEventHist>();
            var query = new TableQuery(docReceivedEventHist,false);
            query.Where.Add(new QueryParam(docReceivedEventHist.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], receivedId));
            query.Where.Add(new QueryParam(docReceivedEventHist.Collumns[DocReceivedEventHist.FieldsName.StatusId], DocReceivedStatusEnum.AwaitingReturnManifest));
            query.OrderBy.Add(new OrderBy(new QueryParam(docReceivedEventHist.Collumns[DocReceivedEventHist.FieldsName.DateAdd])));
            var historicos = docReceivedEventHist.FillCollection<DocReceivedEventHist>(query);

            if (!historicos.Any())
                return string.Empty;

            return historicos.LastOrDefault().ProtocoloEvento;
        }

        #region DownloadNsu

        /// <summary>
        /// Returns the provider's own result. Any exception is rethrown as a new Exception carrying
        /// only the original message with a prefix.
        /// </summary>
        public bool TestarConexao(int entidadeId)
        {
            var configuracoes = ObterConfiguracoes(entidadeId);
            try
            {
                return ObterComunicadorExterno(configuracoes).TestarConexao();
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao testar conexão. Erro: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs one provider query for the given document model and company. Loading the settings
        /// and the entity happens outside the try, so failures there reach the caller. Provider
        /// errors and exceptions during processing come back as Erro plus a message prefixed with
        /// the entity id and trade name.
        /// </summary>
        public RetornoDaConsultaDfe DownloadDeEventosProvedorExterno(ModeloDocumentoDfe documento)
        {
            var configuracoes = ObterConfiguracoes(documento.EntityId);
            var retorno = new RetornoDaConsultaDfe();

            var entidade = ObterEntidade(configuracoes.EntityId);

            try
            {
                var retornoDaRequisicao = ObterComunicadorExterno(configuracoes).ConsultaDfe(documento);

                // An empty list covers both a query with nothing new and a failed query; the
                // provider's Erro flag decides whether the result is logged as info or as an
                // error.
                if (!retornoDaRequisicao.XmlDfe.Any())
                {
                    var sucesso = retornoDaRequisicao.Erro == false;
                    retorno.Erro = !sucesso;
                    retorno.Menssagem = string.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia,
                        retornoDaRequisicao.Mensagem);

                    if (sucesso)
                    {
                        Log.Info($"Retorno do processo de integração: {retorno.Menssagem}");
                    }
                    else
                    {
                        Log.Error($"Falha no processo de integração: {retorno.Menssagem}");
                    }
                    return retorno;
                }

                // If the provider reports an error while still returning items, those items are
                // dropped without being processed.
                if (retornoDaRequisicao.Erro)
                {
                    retorno.Erro = true;
                    retorno.Menssagem = string.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia,
                        retornoDaRequisicao.Mensagem);
                    Log.Error($"Falha no processo de integração: {retorno.Menssagem}");
                    return retorno;
                }

                var docs = AddPorModelo(configuracoes, retornoDaRequisicao, entidade);
                // The per-item handlers return an empty DocReceived for skipped or failed items,
                // so filtering on KeyNfe keeps only documents that were added or already stored,
                // including ones found as existing duplicates.
                retorno.DocReceiveds = docs.Where(c => !string.IsNullOrEmpty(c.KeyNfe)).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao realizar download NSU.\n " + ex.Message, ex);
                retorno.Erro = true;
                retorno.Menssagem = string.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia,
                    ex.Message);
            }
            
            return retorno;
        }

        /// <summary>
        /// Sends each item to the handler for its model. Event batches are handled only for their
        /// side effects, so they add nothing to the returned list. Item errors are caught inside
        /// the handlers; only errors outside them reach this catch, which logs and rethrows with
        /// the message text only.
        /// </summary>
        private List<DocReceived> AddPorModelo(ReceiptSetting receiptSetting,
        RequisicaoRetorno retornoDaRequisicao, Entidade entidade)
        {
            var documents = new List<DocReceived>();

            try
            {
                // When this model is set to be kept only in the provider directory, nothing is
                // registered and the list comes back empty.
                if (DeveApenasArmazenarNoDiretorioPorModelo(receiptSetting, retornoDaRequisicao.ModeloDfe))
                {
                    Log.InfoFormat(
                        "Modelo [{0}] configurado para armazenamento exclusivo no diretório do provedor externo. " +
                        "Documentos capturados não serão registrados na Administração de DF-e.",
                        retornoDaRequisicao.ModeloDfe);
                    return documents;
                }

                switch (retornoDaRequisicao.ModeloDfe)
                {
                case ModeloIntegracaoDfeEnum.NFe:
                case ModeloIntegracaoDfeEnum.NFCe:
                case ModeloIntegracaoDfeEnum.CTe:
                case ModeloIntegracaoDfeEnum.CTeOs:
                case ModeloIntegracaoDfeEnum.NFCom:
                    // NFe, NFCe, CTe, CTeOs and NFCom share the same document and event handlers;
                    // the handlers read the model from the response where behaviour differs.
                    if (retornoDaRequisicao.IsEvento())
                    {
                        retornoDaRequisicao.XmlDfe.ForEach(xml => AddDocEvento(receiptSetting, xml, retornoDaRequisicao, entidade));
                        break;
                    }
                
                    var docs = retornoDaRequisicao.XmlDfe.Select(xml => AddDoc(receiptSetting, xml, retornoDaRequisicao,entidade)).ToList();
                    documents.AddRange(docs);

                    break;
                case ModeloIntegracaoDfeEnum.NFSe:
                    if (retornoDaRequisicao.IsEvento())
                    {
                        retornoDaRequisicao.XmlDfe.ForEach(xml => AddDocNfseEvento(receiptSetting,xml, retornoDaRequisicao, entidade));
                        break;
                    }
                    var docsNfse = retornoDaRequisicao.XmlDfe.Select(xml => AddDocNfse(receiptSetting, xml, retornoDaRequisicao, entidade)).ToList();
                    documents.AddRange(docsNfse);
                    break;
                default:
                    // An unlisted model throws, and the catch below turns this into the rethrown
                    // "Erro ao adicionar por schema" exception.
                    throw new Exception("Modelo do Documento não encontrado!");
                }
            }
            catch (Exception ex)
            {
                var mensagem = "Erro ao adicionar por schema.\n" + ex.Message;
                Log.Error(mensagem, ex);
                throw new Exception(mensagem);
            }
            
            return documents;
        }

        /// <summary>
        /// Returns false unless HabilitaInclusaoDeDocumentosDeMarketing is set; otherwise returns
        /// the flag for the model. CTe and CTeOs share one flag, and NFCe and any other model
        /// always return false.
        /// </summary>
        private bool DeveApenasArmazenarNoDiretorioPorModelo(ReceiptSetting receiptSetting, ModeloIntegracaoDfeEnum modelo)
        {
            if (!receiptSetting.HabilitaInclusaoDeDocumentosDeMarketing)
            {
                return false;
            }

            switch (modelo)
            {
                case ModeloIntegracaoDfeEnum.NFe:
                    return receiptSetting.AdicionarDocumentoNFeQive;
                case ModeloIntegracaoDfeEnum.NFSe:
                    return receiptSetting.AdicionarDocumentoNFSeQive;
                case ModeloIntegracaoDfeEnum.CTe:
                case ModeloIntegracaoDfeEnum.CTeOs:
                    return receiptSetting.AdicionarDocumentoCTeQive;
                case ModeloIntegracaoDfeEnum.NFCom:
                    return receiptSetting.AdicionarDocumentoNFComQive;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Registers one NF-e-style document. It removes the pipe characters, parses the XML, skips
        /// a document already stored for this company, and checks that the XML belongs to the
        /// entity. It then adds the document, under the company chosen by ValidarEntidade if one
        /// was found, sets the status fields and saves attachments. Errors are logged and the
        /// failing item is written to disk.
        /// </summary>
        private DocReceived AddDoc(ReceiptSetting receiptSetting,
            RetornoDfe retornoDfe, RequisicaoRetorno retornoDaRequisicao, Entidade entidade)
        {
            var doc = DBInvOne.CreateObject<DocReceived>();
            try
            {
                // Casts the numeric value of TipoDocEnum to InOrOutEnum, so the two enums must
                // keep matching numeric values.
                var ioe = (InOrOutEnum) ((int) retornoDaRequisicao.TipoDocEnum).To<int>();
                // Every '|' is removed before parsing, and this stripped text is also what the
                // history stores as the returned XML.
                var xml = retornoDfe.Xml.Replace("|", "");
                var xmlFull = _xmlService.GetXml(xml);

                if (xmlFull is null)
                    return doc;

                // Duplicate check on key and company; a stored match is returned unchanged, so a
                // repeated download does not add it again.
                doc = ObterDocumentoPorChave(xmlFull.ChNFe, entidade.ID);

                if (!string.IsNullOrEmpty(doc.KeyNfe))
                    return doc;

                var parametrosDoDocumento = _importDocumentService.ObterDadosEmpresa(xml, ioe);
                parametrosDoDocumento.CompanyDb = entidade.CompanyDb;
                
                // Failing the entity check returns the empty lookup result, which
                // DownloadDeEventosProvedorExterno then filters out.
                if (!_importDocumentService.ValidaEntidadeDoXml(parametrosDoDocumento, entidade.ID))
                    return doc;
                
                var dadosDeValidacao = ValidarEntidade(xmlFull, entidade, doc, receiptSetting, parametrosDoDocumento);

                if (dadosDeValidacao.DeveAtualizaDocumento)
                {
                    // When the document is moved to another company, the duplicate check is run
                    // again for the target company before anything is added.
                    doc = ObterDocumentoPorChave(xmlFull.ChNFe, dadosDeValidacao.Entidade.ID);

                    if (!string.IsNullOrEmpty(doc.KeyNfe))
                        return doc;
                      
                    doc = _importDocumentService.AddBySefaz(xml, ioe, dadosDeValidacao.Entidade.ID);
                    AtualizarEntidade(doc, dadosDeValidacao);
                    // From here the target company's settings decide the attachment and PDF steps
                    // below.
                    receiptSetting = dadosDeValidacao.ReceiptSetting;
                }
                else
                {
                    doc = _importDocumentService.AddBySefaz(xml, ioe, entidade.ID);
                }

                // Written before StatusEnum changes, so this history row carries the status
                // AddBySefaz left, with the provider cursor stored as the NSU.
                AddHistoricoEvento(doc, "O documento xml recebido com sucesso.",
                DocReceivedEventEnum.DowloadNsu, retornoDaRequisicao.Cursor.To<string>(), string.Empty, xml);

                doc.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
                doc.IntegracaoId = retornoDfe.ChaveDeAcesso;
                // Only NFe documents wait for an integration report, which
                // InformarConclusaoDaIntegracao later sends; every other model gets Nenhum.
                doc.StatusIntegracaoIdEnum = retornoDaRequisicao.ModeloDfe == ModeloIntegracaoDfeEnum.NFe ? DocReceivedStatusIntegracaoEnum.AguardandoConfirmacaoDaIntegracao : DocReceivedStatusIntegracaoEnum.Nenhum;
                doc.Update();

                if (receiptSetting.AttachAuthorizedXml)
                    SalvarEmAnexo(doc, retornoDfe.CaminhoDoAnexoXml);

                // When external DANFE download is off, a PDF is written locally and the method
                // returns, so AttachAuthorizedPdf only takes effect when
                // HabilitarDownloadDanfeExterno is on.
                if (!receiptSetting.HabilitarDownloadDanfeExterno)
                {
                    _importDocumentService.SalvarPdfNoDisco(doc, receiptSetting);
                    return doc;
                }

                if (receiptSetting.AttachAuthorizedPdf)
                    SalvarEmAnexo(doc, retornoDfe.CaminhoDoAnexoPdf);
            }
            catch (Exception ex)
            {
                // The returned doc may already be a stored record if the error came after
                // AddBySefaz; its KeyNfe decides whether the caller keeps it.
                var comErroPath =
                    _servicoAuxiliar.SalvarArquivoComErroNoDisco(retornoDaRequisicao, retornoDfe, receiptSetting);
                Log.Error("Erro ao inserir o documento. Erro: " + ex.Message + "\n" + "Arquivo com erro salvo em: " + comErroPath);
            }

            return doc;
        }

        /// <summary>
        /// Registers one NFS-e. It parses with the NfseAbrasf layout code, checks the service taker
        /// for incoming documents, skips a document already stored for this company, and adds it
        /// through the NFS-e importer. It then sets the NFS-e fields and saves XML and PDF
        /// attachments; unlike AddDoc, the PDF attachment does not depend on the DANFE download
        /// setting.
        /// </summary>
        private DocReceived AddDocNfse(ReceiptSetting receiptSetting, RetornoDfe retornoDfe, RequisicaoRetorno retornoDaRequisicao, Entidade entidade)
        {
            var doc = DBInvOne.CreateObject<DocReceived>();
            try
            {
                var ioe = (InOrOutEnum) ((int) retornoDaRequisicao.TipoDocEnum).To<int>();
                var xmlOriginal = retornoDfe.Xml;
                var xml = xmlOriginal.Replace("|", "");
                var xmlNfse = _xmlService.GetXmlNfse(xml, MunicipioDfeEnum.NfseAbrasf.To<int>());

                if (xmlNfse is null)
                    return doc;
                

                // The taker check runs only for incoming (Entrada) documents; outgoing documents
                // go straight to the duplicate check.
                if (ioe == InOrOutEnum.Entrada && !EntidadeTomadora(entidade, xmlNfse))
                    return doc;

                doc = ObterDocumentoPorChave(xmlNfse.ChaveNfse, entidade.ID);

                if (!string.IsNullOrEmpty(doc.KeyNfe))
                    return doc;

                var companySource = _companyService.GetByKey(entidade.ID);
                
                // The importer gets the unstripped original XML and the provider's IBGE code,
                // while the history below stores the stripped text.
                doc = _importServiceNfse.AddDfe(xmlNfse, companySource, xmlOriginal, xmlNfse.CodigoIbgePrestador.To<int>(), ioe);
                AddHistoricoEvento(doc, "O documento xml recebido com sucesso.", DocReceivedEventEnum.DowloadNsu, retornoDaRequisicao.Cursor.To<string>(), string.Empty, xml);
                
                doc.IncludeDocument = receiptSetting.IncluirNoSapAposIntegracaoNfse;
                // The authorization XML is stored compressed through ZipStr, separate from the XML
                // given to the importer.
                doc.XmlFileNfse = retornoDfe.XmlDeAutorizacao.ZipStr();
                doc.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
                doc.ImportSource = ImportSourceEnum.Sefaz;
                // IbgeCode is set to the NfseAbrasf code, not to the provider's IBGE code passed
                // to AddDfe.
                doc.IbgeCode = MunicipioDfeEnum.NfseAbrasf.To<int>();
                doc.IntegracaoId = retornoDfe.ChaveDeAcesso;
                doc.StatusIntegracaoIdEnum = DocReceivedStatusIntegracaoEnum.Nenhum;
                doc.Update();

                if (receiptSetting.AttachAuthorizedXml)
                    SalvarEmAnexo(doc, retornoDfe.CaminhoDoAnexoXml);

                if (receiptSetting.AttachAuthorizedPdf)
                    SalvarEmAnexo(doc, retornoDfe.CaminhoDoAnexoPdf);
            }
            catch (Exception ex)
            {
                var comErroPath =
                    _servicoAuxiliar.SalvarArquivoComErroNoDisco(retornoDaRequisicao, retornoDfe, receiptSetting);
                Log.Error("Erro ao inserir o documento. Erro: " + ex.Message + "\n" + "Arquivo com erro salvo em: " +
                          comErroPath);
            }

            return doc;
        }

        /// <summary>
        /// Returns true when the taker id matches the entity, and also when the XML has no taker
        /// id, so documents without one are accepted with an info log. A 14-character id is longer
        /// than 11 and is compared with the entity CNPJ; an 11-character id is compared with its
        /// CPF. Both sides have symbols removed and are compared ignoring case.
        /// </summary>
        private bool EntidadeTomadora(Entidade entidade, IXmlNfse nfeProc)
        {
            var cpfCnpjDoTomador = ObterCpfCnpjDoTomador(nfeProc);

            if (string.IsNullOrEmpty(cpfCnpjDoTomador))
            {
                Log.Info($"Documento [{nfeProc.ChaveNfse}] sem identificação do tomador. " +
                         $"Não foi possível validar a entidade [{entidade.ID}] - [{entidade.NomeFantasia}].");
                return true;
            }

            var comparacaoCpfCnpj = cpfCnpjDoTomador.Length > TAMANHO_DO_CPF
                ? entidade.CNPJ.NoSimbols()
                : entidade.CPF.NoSimbols();

            if (cpfCnpjDoTomador.Equals(comparacaoCpfCnpj, OrdinalIgnoreCase))
                return true;

            Log.Info($"Documento [{nfeProc.ChaveNfse}] ignorado para a entidade [{entidade.ID}] - [{entidade.NomeFantasia}]. " +
                     $"O tomador do serviço [{cpfCnpjDoTomador}] não corresponde ao CPF/CNPJ cadastrado [{comparacaoCpfCnpj}].");
            
            return false;
        }

        /// <summary>
        /// Any exception while reading or normalising the taker id gives an empty string, which
        /// EntidadeTomadora treats as a missing taker and accepts.
        /// </summary>
        private string ObterCpfCnpjDoTomador(IXmlNfse nfeProc)
        {
            try
            {
                return nfeProc.CpfCnpjTomador.NoSimbols();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Handles an event for a document that is already stored and not yet cancelled, and only
        /// when its type is EVENTO_CANCELAMENTO. It copies the XML Stat into SefazId, records
        /// Canceled with the event XML in history, and then cancels the document through the
        /// cancellation service if the settings ask for it. Any model other than NFe gets the CT-e
        /// message and the Cte setting.
        /// </summary>
        private void AddDocEvento(ReceiptSetting receiptSetting, RetornoDfe xml, RequisicaoRetorno retornoDaRequisicao, Entidade entidade)
        {
            var xmlConvertido = xml.Xml.Replace("|", "");
            IXml xmlCompleto = null;

            try
            {
                xmlCompleto = _xmlService.GetXml(xmlConvertido);

                if(xmlCompleto is null)
                    return;

                var doc = ObterDocumentoPorChave(xmlCompleto.ChNFe, entidade.ID);

                // An event whose document has not been downloaded yet is ignored and is not stored
                // for later.
                if (string.IsNullOrEmpty(doc.KeyNfe)) 
                    return;

                if (doc.StatusEnum == DocReceivedStatusEnum.Canceled) 
                    return;

                if (!xmlCompleto.TipoEvento.Equals(EVENTO_CANCELAMENTO)) 
                    return;

                doc.SefazId = xmlCompleto.Stat;

                var mensagemEvento = retornoDaRequisicao.ModeloDfe == ModeloIntegracaoDfeEnum.NFe
                    ? "NF-e Cancelada na Sefaz."
                    : "CT-e Cancelada na Sefaz.";

                UpdateStatus(doc, DocReceivedStatusEnum.Canceled, mensagemEvento, retornoDaRequisicao.Cursor.To<string>(), DocReceivedEventEnum.DowloadNsu, string.Empty, xmlConvertido);

                var deveCancelarDocumento = retornoDaRequisicao.ModeloDfe == ModeloIntegracaoDfeEnum.NFe 
                    ? receiptSetting.DeveCanelarNfeNoSapViaEventoSefaz 
                    : receiptSetting.DeveCanelarCteNoSapViaEventoSefaz;

                if (!deveCancelarDocumento)
                    return;

                _servicoDeCancelamentoDfe.CancelarNfeNoSap(doc, false);
            }
            catch (Exception ex)
            {
                var comErroPath = _servicoAuxiliar.SalvarArquivoComErroNoDisco(retornoDaRequisicao, xml, receiptSetting);
                // The log uses the parsed key when parsing succeeded and otherwise the key
                // reported by the provider.
                var chaveDeAcesso = xmlCompleto == null ? xml.ChaveDeAcesso : xmlCompleto.ChNFe;
                Log.Error($"Erro ao adicionar evento [{chaveDeAcesso}]. Erro: " + ex.Message + "\n" + "Arquivo com erro salvo em: " + comErroPath);
            }
        }

        /// <summary>
        /// Treats every recognised event for a stored NFS-e that is not yet cancelled as a
        /// cancellation; no event type is checked. Parsing with the EventoNacional code runs before
        /// the try, so a parse exception goes up to AddPorModelo, which rethrows it and stops the
        /// rest of the batch.
        /// </summary>
        private void AddDocNfseEvento(ReceiptSetting receiptSetting, RetornoDfe xml, RequisicaoRetorno retornoDaRequisicao, Entidade entidade)
        {
            var xmlConvertido = xml.Xml.Replace("|", "");
            var xmlNfse = _xmlService.GetXmlNfse(xmlConvertido, MunicipioDfeEnum.EventoNacional.To<int>());
            try
            {
                if(xmlNfse is null)
                    return;

                var doc = ObterDocumentoPorChave(xmlNfse.ChaveNfse, entidade.ID);

                if (string.IsNullOrEmpty(doc.KeyNfe))
                    return;

                if (doc.StatusEnum == DocReceivedStatusEnum.Canceled) 
                    return;

                // SefazId is set to the fixed value "101", not read from the event XML.
                doc.SefazId = "101";

                UpdateStatus(doc, DocReceivedStatusEnum.Canceled, "NFS-e Cancelada na Sefaz.", retornoDaRequisicao.Cursor.To<string>(), DocReceivedEventEnum.DowloadNsu, string.Empty, xmlConvertido);

                // NFS-e cancellation follows the DeveCanelarNfeNoSapViaEventoSefaz setting, the
                // same one NFe uses in AddDocEvento.
                if (!receiptSetting.DeveCanelarNfeNoSapViaEventoSefaz)
                    return;

                _servicoDeCancelamentoDfe.CancelarNfeNoSap(doc, false);
            }
            catch (Exception ex)
            {
                var comErroPath = _servicoAuxiliar.SalvarArquivoComErroNoDisco(retornoDaRequisicao, xml, receiptSetting);
                Log.Error($"Erro ao adicionar evento [{xmlNfse.ChaveNfse}]. Erro: " + ex.Message + "\n" + "Arquivo com erro salvo em: " + comErroPath);
            }
        }

        /// <summary>
        /// Salva documento em Anexos Administrador DF-e.
        /// </summary>
        private static void SalvarEmAnexo(DocReceived doc, string nomeArquivo)
        {
            // An empty path means the provider gave no file, so no attachment row is created.
            if (string.IsNullOrEmpty(nomeArquivo))
                return;

            var docReceivedAttach = DBInvOne.CreateObject<DocReceivedAttach>();
            try
            {
                // The path is stored in three parts; for example "C:\dfe\a.xml" gives FilePath
                // "C:\dfe", FileName "a" and FileExt ".xml". DateAdd keeps the date without the
                // time.
                var f = new FileInfo(nomeArquivo);

                docReceivedAttach.DocReceivedId = doc.Id;
                docReceivedAttach.CompanyId = doc.CompanyId;
                docReceivedAttach.FilePath = f.DirectoryName;
                docReceivedAttach.FileName = Path.GetFileNameWithoutExtension(f.Name);
                docReceivedAttach.FileExt = f.Extension;
                docReceivedAttach.DateAdd = DateTime.Now.Date;
                docReceivedAttach.Add();
            }
            catch (Exception ex)
            {
                // Attachment errors are only logged, so a failed attachment does not undo the
                // document that was already saved.
                Log.Error("Erro ao anexar documento.\n " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds a new ComunicadorArquivei from the given settings on every call; callers use it
        /// for a single request.
        /// </summary>
        private IFabricaDeProvedor ObterComunicadorExterno(ReceiptSetting configuracoes)
        {
            var integracao = configuracoes.ProvedorExternoEnum;

            return new ComunicadorArquivei(configuracoes);
        }

        #endregion

        #region Métodos auxiliares dFe

        /// <summary>
        /// Loads ReceiptSetting by company id. ObterDadosDaEntidade and ValidarInscricaoEstadual
        /// check for null; the public methods use the result directly.
        /// </summary>
        private ReceiptSetting ObterConfiguracoes(int companyId)
        {
            return DBInvOne.GetByKey<ReceiptSetting>(companyId, null);
        }

        /// <summary>
        /// Loads the entity by id from the "Entidade" table of the TaxOne database.
        /// </summary>
        public Entidade ObterEntidade(int entidadeId)
        {
            return DBTaxOne.GetByKey<Entidade>(entidadeId, "Entidade");
        }

        /// <summary>
        /// Decides whether a new document belongs to another company, in two stages. First, a
        /// single company matching the receiver's CPF/CNPJ, IE and address data causes a move.
        /// Then, if AtualizarEntidadePorDocBase is set and the items carry an order number, the
        /// order's branch id may point to another matching company. A move is reported through
        /// DeveAtualizaDocumento.
        /// </summary>
        private DadosDeValidacao ValidarEntidade(
            IXml xml, 
            Entidade entidade, 
            DocReceived doc,
            ReceiptSetting setting,
            ParametrosDeConsultaEntidade parametrosDoDocumento)
        {
            var retornoDaValidacao = new DadosDeValidacao
            {
                DeveAtualizaDocumento = false
            };

            var appSetting = GeneralSetting.GetSettingCurrent();

            // CT-e documents use the search data from the import service unchanged; other types
            // build it from the receiver fields, with null values turned into empty strings and
            // CNPJ preferred over CPF.
            var parametrosDeConsultaEntidade = xml.XmlType.IsCte()
                ? parametrosDoDocumento
                : new ParametrosDeConsultaEntidade
                {
                    CriterioDeConsulta = appSetting.CriterioEnum,
                    CpfCnpj = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj,
                    InscricaoEstadual = string.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe,
                    Logradouro = string.IsNullOrEmpty(xml.DestLgr) ? string.Empty : xml.DestLgr,
                    Cep = string.IsNullOrEmpty(xml.DestCep) ? string.Empty : xml.DestCep,
                    Telefone = string.IsNullOrEmpty(xml.DestFone) ? string.Empty : xml.DestFone,
                    CompanyDb = entidade.CompanyDb
                };

            // NotSearchForIe clears the IE only for non-CT-e documents, so CT-e searches always
            // include it.
            if (appSetting.NotSearchForIe && !xml.XmlType.IsCte())
                parametrosDeConsultaEntidade.InscricaoEstadual = string.Empty;

            var companySources = _companyService.ObterEntidadesPorCpfCnpjIeCompanyDb(parametrosDeConsultaEntidade);

            var dadosRetornoValidacaoIE = ValidarInscricaoEstadual(entidade, retornoDaValidacao, companySources);

            // Takes the highest xPed among the items as the order reference; an empty value skips
            // the order-based stage.
            var pedidoMaxNumber = xml.Det.Max(c => c.xPed).To<string>();

            if (setting.AtualizarEntidadePorDocBase && !string.IsNullOrEmpty(pedidoMaxNumber))
            {
                // A document not yet saved gets its company, draft flag and type from
                // ObterDocProc, because the order lookup below works on the document.
                if (doc.Id <= 0)
                {
                    var docProc = ObterDocProc(setting, xml, InOrOutEnum.Entrada);
                    doc.CompanyId = setting.EntityId;
                    doc.IsDraft = docProc.Draft;
                    doc.DocTypeId = docProc.DocType.To<int>();
                }

                var tuplaPedido = _importDocumentService.ObterPedido(doc, pedidoMaxNumber,false);

                // Item1 of the order tuple is used as its branch id and Item2 as the order number
                // passed on to ObterDadosDaEntidade; a branch id of zero or below leaves the
                // first-stage result unchanged.
                var emptyBPLId = tuplaPedido.Item1;

                if (emptyBPLId > 0)
                {
                    var outraEntidade = DBTaxOne.CreateObject<Entidade>();

                    // With no move from the first stage, the check is made against the current
                    // entity: the same branch keeps it; otherwise the branch match is searched,
                    // falling back to the current entity, which ObterDadosDaEntidade leaves
                    // unchanged.
                    if (dadosRetornoValidacaoIE.Entidade is null)
                    {
                        if (entidade.BusinessPlaceId == emptyBPLId)
                            return dadosRetornoValidacaoIE;

                        outraEntidade = ObterEntidadePorBplId(xml, emptyBPLId, companySources);
                        var entidadeDestino = outraEntidade ?? entidade;

                        return ObterDadosDaEntidade(entidadeDestino, entidade, dadosRetornoValidacaoIE, tuplaPedido);
                    }

                    // After a first-stage move, the moved-to company is kept if it already has the
                    // order's branch; otherwise the branch match is searched, falling back to that
                    // company.
                    if (dadosRetornoValidacaoIE.Entidade.BusinessPlaceId == emptyBPLId)
                        return dadosRetornoValidacaoIE;

                    outraEntidade = ObterEntidadePorBplId(xml, emptyBPLId, companySources);
                    var companyDest = outraEntidade ?? dadosRetornoValidacaoIE.Entidade;
                    return ObterDadosDaEntidade(companyDest, entidade, dadosRetornoValidacaoIE, tuplaPedido);
                }
            }

            return dadosRetornoValidacaoIE;
        }

        /// <summary>
        /// Picks the processing rule for a document: purchase invoice with DocDraftService by
        /// default, replaced by the DocIn settings when EntityId is non-zero and DocInEnabled is
        /// set. If DocInByCfopEnabled is set, the first CFOP rule with the same direction whose
        /// code equals the XML CFOP wins.
        /// </summary>
        private ReceiptSettingCfop ObterDocProc(ReceiptSetting receiptSetting, IXml iXml, InOrOutEnum inOrOut)
        {
            var cfop = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oPurchaseInvoices,
                Draft = receiptSetting.DocDraftService
            };

            if (receiptSetting.EntityId != 0 && receiptSetting.DocInEnabled)
            {
                cfop = new ReceiptSettingCfop
                {
                    DocTypeId = receiptSetting.DocInDocTypeId,
                    Draft = receiptSetting.DocInDraft,
                    UsageId = receiptSetting.DocInUsageId,
                    WhsCode = receiptSetting.DocInWhsCode
                };
            }

            if (!receiptSetting.DocInByCfopEnabled) return cfop;

            foreach (var cfopItem in receiptSetting.Cfops.Where(c => c.InOrOutEnum == inOrOut))
            {
                // "Item" is removed from the XML CFOP before comparing, so for example "Item1234"
                // matches a rule stored as "1234".
                var cfopXml = iXml.Cfop.Replace("Item", "");
                if (cfopXml == cfopItem.Cfop)
                    return cfopItem;
            }

            return cfop;
        }

        private DocReceived ObterDocReceived(ReceiptSetting receiptSetting)
        {
            var cfop = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oPurchaseInvoices,
                Draft = receiptSetting.DocDraftService
            };

            if (receiptSetting.EntityId != 0 && receiptSetting.DocInEnabled)
            {
                cfop = new ReceiptSettingCfop
                {
                    DocTypeId = receiptSetting.DocInDocTypeId,
                    Draft = receiptSetting.DocInDraft
                };
            }

            var doc = DBInvOne.CreateObject<DocReceived>();
            doc.DocTypeId = cfop.DocTypeId;
            doc.IsDraft = cfop.Draft;
            return doc;
        }

        /// <summary>
        /// Returns the input unchanged when the target is the origin entity or has no receipt
        /// settings; otherwise returns a move marked AtualizarPorBplId with Item2 of the order as
        /// text, which selects the branch-based history message in AtualizarEntidade.
        /// </summary>
        private DadosDeValidacao ObterDadosDaEntidade(Entidade entDest, Entidade entOrigem,
            DadosDeValidacao dadosDeValidacao, Tuple<int, int> pedido)
        {
            if (entOrigem.ID == entDest.ID)
                return dadosDeValidacao;

            var setting = ObterConfiguracoes(entDest.ID);

            if (setting is null) return dadosDeValidacao;

            return new DadosDeValidacao
            {
                DeveAtualizaDocumento = true,
                Entidade = entDest,
                ReceiptSetting = setting,
                AtualizarPorBplId = true,
                NumeroDoPedido = pedido.Item2.To<string>()
            };
        }

        /// <summary>
        /// Moves the document only when exactly one company matches and it is a different entity
        /// that has receipt settings; no match or several matches leave DeveAtualizaDocumento
        /// false.
        /// </summary>
        private DadosDeValidacao ValidarInscricaoEstadual(Entidade entidade, DadosDeValidacao dadosDeValidacao,
            List<CompanySource> entidades)
        {
            if (entidades.Count > 1) return dadosDeValidacao;

            var companyOutra = entidades.FirstOrDefault();
            if (companyOutra is null) return dadosDeValidacao;

            var entidadeOutra = ObterEntidade(companyOutra.Id);

            if (entidade.ID == entidadeOutra.ID) return dadosDeValidacao;

            var setting = ObterConfiguracoes(entidadeOutra.ID);

            if (setting is null) return dadosDeValidacao;

            return new DadosDeValidacao
            {
                DeveAtualizaDocumento = true,
                Entidade = entidadeOutra,
                ReceiptSetting = setting
            };
        }

        /// <summary>
        /// Returns the first company in list order whose tax ids and branch id match the document
        /// receiver, loaded as Entidade, or null. The CPF/CNPJ and branch must match, plus the IE
        /// when the XML has one. For receivers of 11 or fewer characters, TaxIdCpf is also tried
        /// together with IE and branch.
        /// </summary>
        public Entidade ObterEntidadePorBplId(IXml xml, int bplId, List<CompanySource> entidades)
        {
            var cpfCnpj = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
            var inscricao = xml.DestIe;

            foreach (var entidade in entidades)
            {
                // Both sides go through NoSimbols and MaxLength(14) and are then compared with the
                // current culture, ignoring case.
                var cpfCnpjCompany = string.Equals(entidade.TaxId1.NoSimbols().MaxLength(14), cpfCnpj.NoSimbols().MaxLength(14), CurrentCultureIgnoreCase);

                var bplIdCompany = entidade.BPLId == bplId;

                if (!string.IsNullOrEmpty(inscricao))
                {
                    var inscricaoCompany = string.Equals(entidade.TaxId2.NoSimbols(), inscricao.NoSimbols(), CurrentCultureIgnoreCase);

                    if(cpfCnpjCompany && inscricaoCompany && bplIdCompany)
                        return ObterEntidade(entidade.Id);
                }
                else
                {
                    if(cpfCnpjCompany && bplIdCompany)
                        return ObterEntidade(entidade.Id);
                }

                // This second check lets a CPF receiver match a company whose CPF is kept in
                // TaxIdCpf rather than TaxId1.
                if (cpfCnpj.NoSimbols().Length <= TAMANHO_DO_CPF)
                {
                    var cpfCompanySource = string.Equals(entidade.TaxIdCpf.NoSimbols().MaxLength(TAMANHO_DO_CPF), cpfCnpj.NoSimbols().MaxLength(TAMANHO_DO_CPF), CurrentCultureIgnoreCase);
                    var inscricaoCompany = string.Equals(entidade.TaxId2.NoSimbols(), inscricao.NoSimbols(), CurrentCultureIgnoreCase);
                    
                    if(cpfCompanySource && inscricaoCompany && bplIdCompany)
                        return ObterEntidade(entidade.Id);
                }
            }

            return null;
        }

        /// <summary>
        /// Moves a saved document to the target entity. The origin is read from entidadeId when it
        /// is positive, otherwise from doc.CompanyId, and it is read before the record is reloaded.
        /// The method then sets CompanyId and CompanyUpdate, saves, and writes a history message
        /// whose wording depends on AtualizarPorBplId.
        /// </summary>
        private void AtualizarEntidade(DocReceived doc, DadosDeValidacao dadosDeValidacao, int entidadeId = 0)
        {
            var entidadeDeOrigem = ObterEntidade(entidadeId > 0 ? entidadeId : doc.CompanyId);
            var entidadeDeDestino = dadosDeValidacao.Entidade;

            // Reloads the stored record before changing the company, so the save starts from what
            // AddBySefaz stored.
            doc.GetByKey();

            doc.CompanyId = entidadeDeDestino.ID;
            doc.CompanyUpdate = true;
            doc.Update();

            var msgHist =
                dadosDeValidacao.AtualizarPorBplId
                    ? "Alterada Entidade do documento devido à Validação por BPLId do Pedido com Número Interno: [" +
                      dadosDeValidacao.NumeroDoPedido + "]. " +
                      $"Entidade de origem [{entidadeDeOrigem.ID}] - [{entidadeDeOrigem.RazaoSocial}] " +
                      $"destino [{entidadeDeDestino.ID}] - [{entidadeDeDestino.RazaoSocial}]."
                    : "Alterada Entidade do documento devido à Validação CNPJ/CPF/IE. " +
                      $"Entidade de origem [{entidadeDeOrigem.ID}] - [{entidadeDeOrigem.RazaoSocial}] " +
                      $"destino [{entidadeDeDestino.ID}] - [{entidadeDeDestino.RazaoSocial}].";

            _histStore.AddHistoricBy(doc.Id, msgHist, doc.StatusEnum);
        }

        /// <summary>
        /// Writes an event history row with the document's current status and empty protocol and
        /// event code, unlike UpdateStatus, which records the new status.
        /// </summary>
        private void AddHistoricoEvento(DocReceived docReceved, string messageHist, DocReceivedEventEnum eventEnum, string cdNsu, string xmlEnvio, string xmlRetorno)
        {
            _histStore.AddHistoricEventBy(docReceved.Id, messageHist, docReceved.StatusEnum, eventEnum, cdNsu, xmlEnvio, xmlRetorno, "", "");
        }

        /// <summary>
        /// Returns the first stored document with this key for this company, or a new unsaved
        /// DocReceived with an empty KeyNfe; callers test KeyNfe to tell the two apart. The query
        /// has no ordering, so with several matches any one may be returned.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(string chaveNfe, int entidadeId)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();

            var queryDoc = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(queryDoc, false);
            query.Where.Add(new QueryParam(queryDoc.Collumns[DocReceived.FieldsName.KeyNfe], chaveNfe));
            query.Where.Add(new QueryParam(queryDoc.Collumns[DocReceived.FieldsName.CompanyId], entidadeId));
            var allDoc = queryDoc.FillCollection<DocReceived>(query);

            if (!allDoc.Any())
                return docReceived;

            docReceived = allDoc.First();
            return docReceived;

        }

        /// <summary>
        /// Writes the history row with the new status first and then saves the status on the
        /// document. Every caller in this class leaves deveAtualizarEvento true, so each status
        /// change here leaves a history row.
        /// </summary>
        private void UpdateStatus(DocReceived docReceved, DocReceivedStatusEnum receivedStatusEnum, string messageHist, string cdNsu, DocReceivedEventEnum eventEnum, string xmlEnv,
            string xmlRet, bool deveAtualizarEvento = true, string protocoloEvento = "", string codigoEvento = "")
        {
            if (deveAtualizarEvento)
                _histStore.AddHistoricEventBy(docReceved.Id, messageHist, receivedStatusEnum, eventEnum, cdNsu, xmlEnv, xmlRet, protocoloEvento, codigoEvento);

            docReceved.StatusEnum = receivedStatusEnum;
            docReceved.Update();
        }

        /// <summary>
        /// Records the message against the unchanged StatusEnum, reloads the stored record, and
        /// changes only the integration status before saving.
        /// </summary>
        private void UpdateStatus(DocReceived doc, DocReceivedStatusIntegracaoEnum integracaoEnum, string mensagem)
        {
            _histStore.AddHistoricBy(doc.Id, mensagem, doc.StatusEnum);
            doc.GetByKey();
            doc.StatusIntegracaoIdEnum = integracaoEnum;
            doc.Update();
        }
        
        /// <summary>
        /// A value type, so each return hands back a copy. With the default values,
        /// DeveAtualizaDocumento is false and Entidade is null, which means the document stays with
        /// its current company.
        /// </summary>
        private struct DadosDeValidacao
        {
            public bool DeveAtualizaDocumento { get; set; }
            public Entidade Entidade { get; set; }
            public ReceiptSetting ReceiptSetting { get; set; }
            public bool AtualizarPorBplId { get; set; }
            public string NumeroDoPedido { get; set; }
        }

        #endregion
    }
}
