/*
 * Handles the receiving side of electronic invoices exchanged with Sefaz. An NSU-based
 * distribution query pulls batches of zipped documents, and each batch is split by schema into
 * full invoices, summaries and events. Each one creates or updates a DocReceived row, with partner
 * lookup, moving the document to another entity, automatic restrictions, disk archiving and
 * automatic item registration. Recipient manifest events and tax-reform credit events are built
 * from stored documents and sent with the entity's certificate through a Sefaz communicator
 * resolved from a Ninject kernel; replies are recorded as status changes and history rows. A blank
 * DocReceived with an empty KeyNfe is the shared marker for "nothing found or nothing added", and
 * the stored NSU is advanced only after a batch has been processed.
 */
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.DFe.Restricao;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Ninject;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using TaxOne.DI;
using TaxOne.Dominio.Nfe;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Entidade = TaxOne.DI.Entidades.Entidade;

namespace InvoiceOne.DI.Importers.DFe
{
    /// <summary>
    /// Holds no per-call state besides its service objects. Most public entry points reload the
    /// DocReceived and the receipt setting they need from storage by ID, so an object held by a
    /// caller can be out of date after a call. An instance is not tied to one entity: the entity
    /// comes from the document's CompanyId or from the caller.
    /// </summary>
    public class ServicoDistribuicaoDfeNfe
    {
        /// <summary>
        /// Built per instance in LoadServices and read once, in the constructor, to resolve the
        /// Sefaz communicator; it is null until LoadServices has run.
        /// </summary>
        private IKernel _kernel;

        private readonly XmlProcService _xmlService = new XmlProcService();
        /// <summary>
        /// Every Sefaz call in this class goes through this communicator: distribution queries
        /// (ConsultaDFe), recipient manifest requests and the tax-reform event requests.
        /// </summary>
        private readonly IComunicadorDaSefazDaNotaFiscal _servicoDeComunicacao;
        private readonly PartnerStore _partnerService = new PartnerStore();
        /// <summary>
        /// Every history row written here goes through this store, either as a plain row
        /// (AddHistoricBy) or as an event row carrying the sent and returned XML, the protocol and
        /// an event code (AddHistoricEventBy).
        /// </summary>
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        private static readonly ILog Log = LogFactory.GetLog<ServicoDistribuicaoDfeNfe>();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        /// <summary>
        /// Static, so one PDF printing service is shared by all instances of this class; used only
        /// by SalvarPdfNoDisco.
        /// </summary>
        private static readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();
        private readonly ServicoDoCertificado _servicoDoCertificado = new ServicoDoCertificado();
        private readonly ImportService _importDocumentService = new ImportService();
        private readonly NfseImporterService _nfseImporterService = new NfseImporterService();
        private readonly CompanySourceService _companyService = new CompanySourceService();
        private readonly DocumentStore _docService = new DocumentStore();
        /// <summary>
        /// Static and shared across instances; called only from AtualizarPorEvento, when a
        /// cancellation event arrives and the receipt setting asks for the downstream cancellation.
        /// </summary>
        private static readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe = new ServicoDeCancelamentoDfe();

        /// <summary>
        /// Compared against DocReceived.Modelo. MDELO_NFE is written into summaries by AddResNfe.
        /// The other two codes send a document to the separate IncluirDocAposDowloadCte rule in
        /// both TenteIncluirNoSap overloads.
        /// </summary>
        private const string MDELO_NFE = "55";
        private const string MDELO_CTE = "57";
        private const string MDELO_CTE_OS = "67";

        /// <summary>
        /// Compared with the TipoEvento of each procEvento document in AtualizarPorEvento; every
        /// other event type is ignored there.
        /// </summary>
        private const string EVENTO_CANCELAMENTO = "110111"; // Evento de cancelamento NF-e

        private const short AMBIENTE_PRODUCAO = 1;

        public ServicoDistribuicaoDfeNfe()
        {
            // Must run before the next line, which resolves the communicator from _kernel; every
            // other field is created by its initializer.
            LoadServices();
            _servicoDeComunicacao = _kernel.Get<IComunicadorDaSefazDaNotaFiscal>();
        }

        /// <summary>
        /// Runs one NSU distribution cycle for the entity of receiptSetting and returns the
        /// documents added or upgraded. The order is: licence check, query from the stored NSU, raw
        /// archive on disk, per-schema processing, then the returned NSU is saved. As a result the
        /// NSU never moves past a batch that failed to process. Failures come back in Erro and
        /// Menssagem instead of being thrown, except errors raised while loading the setting or the
        /// entity before the try block.
        /// </summary>
        public RetornoDaConsultaDfe DownloadDeEventosPorNsu(ReceiptSetting receiptSetting)
        {
            // The passed object is used only for its EntityId; a fresh copy is loaded from storage
            // and used from here on.
            receiptSetting = ObterConfiguracoes(receiptSetting.EntityId);

            var retornoDaConsulta = new RetornoDaConsultaDfe();
            // Loaded before the try block because the catch builds its message from entidade.ID
            // and NomeFantasia.
            var entidade = ObterEntidade(receiptSetting.EntityId);

            try
            {
                // Verifica se o licenciamento permite a executação da operação.
                if (NaoEstaLicenciadoParaBaixarDaSefaz(receiptSetting, entidade, retornoDaConsulta))
                    return retornoDaConsulta;

                // The request starts from the stored CodigoNsu and uses the environment configured
                // in AmbienteDfeSefaz.
                var requisicaoDaDistribuicaoDfe = ObterRequisicaoDaDistribuicaoDfe(receiptSetting, entidade);
                var retornoDaRequisicao = _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);
                // Read before SalvarUltimoNsu can change the setting. Every history row created
                // for this batch is therefore tagged with the NSU that was sent, not the one
                // returned.
                var codigoNsu = receiptSetting.CodigoNsu;

                // An empty docZip ends the cycle. Statuses 137 and 656 count as success here: Erro
                // stays false, an Info line is logged and AtualizarTempoDeConsulta also stamps
                // DataDoUltimoDocNfe. Any other status is an error. Example: cStat 656 gives Erro
                // false and the message "[id] - [name]" followed by "656 - xMotivo" on a new line.
                if (retornoDaRequisicao.docZip.IsEmpty())
                {
                    bool sucesso = retornoDaRequisicao.cStat == 137 ||  // Nenhum documento localizado.
                                   retornoDaRequisicao.cStat == 656;     // Consumo indevido.

                    retornoDaConsulta.Erro = !sucesso;
                    retornoDaConsulta.Menssagem = String.Format("[{0}] - [{1}]\n{2} - {3}", entidade.ID, entidade.NomeFantasia, retornoDaRequisicao.cStat, retornoDaRequisicao.xMotivo);
                    AtualizarTempoDeConsulta(receiptSetting, sucesso);

                    if (sucesso)
                        Log.Info("Retorno do processo de download por NSU: " + retornoDaConsulta.Menssagem);
                    else
                        Log.Error("Falha no processo de download por NSU: " + retornoDaConsulta.Menssagem);

                    return retornoDaConsulta;
                }

                // Reached only when documents came back. A batch whose cStat is neither 138 nor
                // 137 is reported as an error, and the stored NSU is left untouched.
                if (!SucessoSolicitacao(retornoDaRequisicao))
                {
                    retornoDaConsulta.Erro = true;
                    retornoDaConsulta.Menssagem = String.Format("[{0}] - [{1}]\n{2} - {3}", entidade.ID, entidade.NomeFantasia, retornoDaRequisicao.cStat, retornoDaRequisicao.xMotivo);
                    AtualizarTempoDeConsulta(receiptSetting, false);
                    Log.Error("Falha no processo de download por NSU: " + retornoDaConsulta.Menssagem);

                    return retornoDaConsulta;
                }

                // The raw archive is written before any processing, and its failures are rethrown.
                // A disk error therefore aborts the cycle before any DocReceived is created and
                // before the NSU moves.
                SalvarXmlNoDisco(receiptSetting, retornoDaRequisicao, entidade);

                // codigoNsu becomes the cdNsu recorded in each history row created while this
                // batch is processed.
                var docs = AddPorSchema(
                    receiptSetting,
                    retornoDaRequisicao,
                    entidade,
                    codigoNsu
                    );

                // Blank placeholders (empty KeyNfe) stand for documents skipped as duplicates or
                // addressed to another recipient, so they are dropped from the result.
                retornoDaConsulta.DocReceiveds = docs.Where(c => !String.IsNullOrEmpty(c.KeyNfe)).ToList();
                // Saved last on purpose: if AddPorSchema throws, this line is skipped and the next
                // cycle asks again from the old NSU.
                SalvarUltimoNsu(receiptSetting, retornoDaRequisicao);

            }
            catch (Exception exception)
            {
                // Covers licence, communication, archiving and processing failures alike. When the
                // failure happens before SalvarUltimoNsu, the NSU stays where it was.
                Log.Error("Erro ao realizar download NSU.\n " + exception.Message, exception);
                retornoDaConsulta.Erro = true;
                retornoDaConsulta.Menssagem = String.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia, exception.Message);
            }
            finally
            {
                // Runs on every path, including the early returns, and passes false, so it
                // refreshes only UltimaConsultaNfePorNsu. On the empty-batch and failed-status
                // paths the time is written twice. A DataDoUltimoDocNfe stamped just before is
                // kept, because each call reloads the row before updating it.
                AtualizarTempoDeConsulta(receiptSetting);
            }

            return retornoDaConsulta;
        }

        /// <summary>
        /// Returns true, after filling the error response with the entity and the licence message,
        /// when the licence check fails. A message from the check is logged as an error even when
        /// the licence is valid.
        /// </summary>
        private bool NaoEstaLicenciadoParaBaixarDaSefaz(ReceiptSetting receiptSetting, Entidade entidade, RetornoDaConsultaDfe retornoDaConsulta)
        {
            var estaLicenciado = LicenciamentoExtentions.VerificarLicenciamentoDfe(receiptSetting, out var mensagem);

            if (!string.IsNullOrEmpty(mensagem)) 
                Log.Error("Licenciamento do TaxPlus - DF-e: " + mensagem);

            if (estaLicenciado)
                return false;

            retornoDaConsulta.Erro = true;
            retornoDaConsulta.Menssagem = String.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia, mensagem);

            return true;
        }

        /// <summary>
        /// Persists the time of this query on the stored setting; with the flag set, the same
        /// instant is also stored as DataDoUltimoDocNfe. Exceptions are logged and swallowed, so a
        /// call inside a finally block cannot replace the exception already in flight.
        /// </summary>
        private void AtualizarTempoDeConsulta(ReceiptSetting receiptSetting, bool nehumDocEncontrado = false)
        {
            try
            {
                var now = DateTime.Now;
                // Reloads the row so the update starts from the stored values rather than from the
                // caller's copy.
                receiptSetting.GetByKey();
                receiptSetting.SetAutoLog(false);
                receiptSetting.UltimaConsultaNfePorNsu = now;
                if (nehumDocEncontrado)
                {
                    receiptSetting.DataDoUltimoDocNfe = now;
                }

                receiptSetting.Update();
            }
            catch (Exception exception)
            {
                Log.Error("Erro ao realizar atualização do tempo de consulta.\n " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Only these two distribution statuses count as a processed request; the same test guards
        /// AtualizarUltimoNsu.
        /// </summary>
        private bool SucessoSolicitacao(RetornoDistribuicaoDfe retornoDaRequisicao)
            => retornoDaRequisicao.cStat == 138 || // Documento(s) localizado(s).
               retornoDaRequisicao.cStat == 137;    // Nenhum documento localizado para o Destinatário.

        /// <summary>
        /// Sends event code "210210" for a stored document and maps the first event result to a
        /// status. 135, 573 and 655 give LinkedManifestCiencia, 650 gives Canceled and 596 gives
        /// the late-event status. Any other code, or a reply without event results, gives
        /// RejectManifestCiencia. Every outcome writes a history row with both XML messages through
        /// UpdateStatus, and the returned result mirrors the status written.
        /// </summary>
        public RetornoDoEventoDoDfe CienciaDaEmissao(int docReceivedId)
        {
            // Loaded outside the try block, so an exception from this lookup reaches the caller
            // instead of becoming a failed result.
            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);
                // The batch ID is the document ID, and the environment comes from the stored
                // document, not from the receipt setting.
                var requisicaoDoManifesto = new RequisicaoDoManifesto(ObterRequisicaoManifesto(docReceived, entidade, "210210"), certificado);
                var retornoDoManifesto = _servicoDeComunicacao.PedidoDeManifestoDoDestinatario(requisicaoDoManifesto);

                // A reply without per-event results carries only the batch-level cStat and
                // xMotivo; these feed both the history row and the result, with an empty protocol.
                if (!retornoDoManifesto.RetornosDosEventos.Any())
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestCiencia, retornoDoManifesto.xMotivo, String.Empty, DocReceivedEventEnum.CienciaDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);

                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, DocReceivedStatusEnum.RejectManifestCiencia, false, retornoDoManifesto.cStat, retornoDoManifesto.xMotivo, String.Empty);
                }

                // Only the first event result is inspected; ObterRequisicaoManifesto puts a single
                // access key in the request.
                var retornoDoEvento = retornoDoManifesto.RetornosDosEventos.First();

                switch (retornoDoEvento.cStat)
                {
                    case 135: // Evento registrado e vinculado a NF-e.
                    case 573: // Duplicidade de evento.
                    case 655: // Ja existe lote em processamento.
                        UpdateStatus(docReceived, DocReceivedStatusEnum.LinkedManifestCiencia, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.CienciaDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);

                        return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, DocReceivedStatusEnum.LinkedManifestCiencia, true, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);

                    case 650: // Evento para NF-e cancelada.
                        // The fixed SefazId is saved together with the Canceled status by the
                        // Update inside UpdateStatus.
                        docReceived.SefazId = "101";
                        UpdateStatus(docReceived, DocReceivedStatusEnum.Canceled, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.CienciaDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);

                        return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, DocReceivedStatusEnum.Canceled, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);

                    case 596: // Evento apresentado após o prazo permitido.
                        UpdateStatus(docReceived, DocReceivedStatusEnum.EventoApresentadoApOsOPrazoPermitido, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.CienciaDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);

                        return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, DocReceivedStatusEnum.EventoApresentadoApOsOPrazoPermitido, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);

                    default:
                        UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestCiencia, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.CienciaDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);

                        return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, DocReceivedStatusEnum.RejectManifestCiencia, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
                }
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de ciência da operação.\n" + exception.Message, exception);

                // The current status is kept; only a history row with the full exception text,
                // stack trace included, is added.
                if (docReceived != null)
                    UpdateStatus(docReceived, docReceived.StatusEnum, exception.ToString(), String.Empty, DocReceivedEventEnum.CienciaDaOperacao, String.Empty, String.Empty, true);

                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.CienciaDaOperacao, docReceived == null ? DocReceivedStatusEnum.Error : docReceived.StatusEnum, false, 0, exception.Message);
            }
        }

        /// <summary>
        /// Sends event code "210200". On 135 or 573 the document normally becomes
        /// LinkedManifestConfirmacao, but Imported, DraftImported and Canceled documents keep their
        /// status unless HabilitarConfirmacaoOpercaoAutomatico is on. Any other reply keeps the
        /// current status and is returned as a failure.
        /// </summary>
        public RetornoDoEventoDoDfe ConfirmacaoDaOperacao(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Confirmação da Operação.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);
                // Loaded only for the HabilitarConfirmacaoOpercaoAutomatico check below.
                var receiptSetting = ObterConfiguracoes(docReceived.CompanyId);

                Log.InfoFormat("Confirmando Operação para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);
                var requisicaoDoManifesto = new RequisicaoDoManifesto(ObterRequisicaoManifesto(docReceived, entidade, "210200"), certificado);

                Log.InfoFormat($"Processando o pedido de manifesto do destinatário.");
                var retornoDoManifesto = _servicoDeComunicacao.PedidoDeManifestoDoDestinatario(requisicaoDoManifesto);

                if (!retornoDoManifesto.RetornosDosEventos.Any())
                {
                    UpdateStatus(docReceived, docReceived.StatusEnum, retornoDoManifesto.xMotivo, String.Empty, DocReceivedEventEnum.ConfirmacaoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.ConfirmacaoDaOperacao, docReceived.StatusEnum, false, retornoDoManifesto.cStat, retornoDoManifesto.xMotivo, String.Empty);
                }

                var retornoDoEvento = retornoDoManifesto.RetornosDosEventos.First();
                // This changes only the in-memory object. It reaches storage through the Update
                // inside whichever UpdateStatus call follows, and every path below makes one.
                if (docReceived.IsImported())
                {
                    docReceived.EnvioConfirmacaoAuto = false;
                }

                if (retornoDoEvento.cStat == 573 || // DUPLICIDADE DE EVENTO.
                    retornoDoEvento.cStat == 135)   // EVENTO REGISTRADO E VINCULADO A NF-e
                {
                    var status = DocReceivedStatusEnum.LinkedManifestConfirmacao;
                    // Example: a Canceled document with the automatic setting off stays Canceled.
                    // With the setting on, it becomes LinkedManifestConfirmacao, although
                    // UpdateStatus still turns it into Imported when IsImported() is true.
                    if (docReceived.StatusEnum == DocReceivedStatusEnum.Imported ||
                        docReceived.StatusEnum == DocReceivedStatusEnum.DraftImported ||
                        docReceived.StatusEnum == DocReceivedStatusEnum.Canceled)
                    {
                        status = docReceived.StatusEnum;
                    }

                    if (receiptSetting.HabilitarConfirmacaoOpercaoAutomatico)
                    {
                        status = DocReceivedStatusEnum.LinkedManifestConfirmacao;
                    }

                    UpdateStatus(docReceived, status, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.ConfirmacaoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.ConfirmacaoDaOperacao, status, true, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
                }

                // Unlike the acknowledgement path, a refused confirmation does not set a rejection
                // status; the document keeps the status it had.
                UpdateStatus(docReceived, docReceived.StatusEnum, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.ConfirmacaoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.ConfirmacaoDaOperacao, docReceived.StatusEnum, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de confirmação da operação.\n" + exception.Message, exception);

                if (docReceived != null)
                    UpdateStatus(docReceived, docReceived.StatusEnum, exception.ToString(), String.Empty, DocReceivedEventEnum.ConfirmacaoDaOperacao, String.Empty, String.Empty, true);

                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.ConfirmacaoDaOperacao, docReceived == null ? DocReceivedStatusEnum.Error : docReceived.StatusEnum, false, 0, exception.Message);
            }
        }

        /// <summary>
        /// Sends event code "210220". 135 or 573 give LinkedManifestDesconhecimento; any other
        /// reply, or an empty event list, gives RejectManifestDesconhecimento. On an exception the
        /// history stores only the exception message, not the stack trace.
        /// </summary>
        public RetornoDoEventoDoDfe DesconhecimentoDaOperacao(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Desconhecimento da Operação.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);
                
                Log.InfoFormat("Desconhecimento da Operação para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicaoDaDistribuicaoDfe = new RequisicaoDoManifesto(ObterRequisicaoManifesto(docReceived, entidade, "210220"), certificado);
                Log.InfoFormat($"Processando o pedido de manifesto do destinatário.");

                var retornoDoManifesto = _servicoDeComunicacao.PedidoDeManifestoDoDestinatario(requisicaoDaDistribuicaoDfe);

                if (!retornoDoManifesto.RetornosDosEventos.Any())
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestDesconhecimento, retornoDoManifesto.xMotivo, String.Empty, DocReceivedEventEnum.DesconhecimentoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesconhecimentoDaOperacao, DocReceivedStatusEnum.RejectManifestDesconhecimento, false, retornoDoManifesto.cStat, retornoDoManifesto.xMotivo, String.Empty);
                }

                var retornoDoEvento = retornoDoManifesto.RetornosDosEventos.First();
                if (retornoDoEvento.cStat == 573 || // DUPLICIDADE DE EVENTO.
                    retornoDoEvento.cStat == 135)   // EVENTO REGISTRADO E VINCULADO A NF-e
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.LinkedManifestDesconhecimento, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.DesconhecimentoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesconhecimentoDaOperacao, DocReceivedStatusEnum.LinkedManifestDesconhecimento, true, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
                }

                UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestDesconhecimento, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.DesconhecimentoDaOperacao, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesconhecimentoDaOperacao, DocReceivedStatusEnum.RejectManifestDesconhecimento, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de desconhecimento da operação.\n" + exception.Message, exception);

                if(docReceived != null)
                    UpdateStatus(docReceived, docReceived.StatusEnum, exception.Message, String.Empty, DocReceivedEventEnum.DesconhecimentoDaOperacao, String.Empty, String.Empty, true);

                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesconhecimentoDaOperacao, docReceived == null ? DocReceivedStatusEnum.Error : docReceived.StatusEnum, false, 0, exception.Message);
            }
        }

        /// <summary>
        /// Sends event code "210240" together with a justification. The event is built inline
        /// instead of through ObterRequisicaoManifesto, because that helper cannot set xJust.
        /// </summary>
        public RetornoDoEventoDoDfe OperacaoNaoRealizada(int docReceivedId, string justOperacao)
        {
            Log.InfoFormat("Inicio do processo de Rejeição da Operação.");

            var docReceived = ObterDocReceived(docReceivedId);

            // An empty justification is replaced by a fixed text; any other is cut to 255
            // characters by MaxLength before it is sent and stored.
            justOperacao = String.IsNullOrEmpty(justOperacao)
                ? "Operacao não Realizada"
                : justOperacao.MaxLength(255);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Rejeição da Operação para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicaoDoManifesto = new RequisicaoDoManifesto(new EventoManifestoDestinatario()
                {
                    IdLote = docReceived.Id.To<ulong>(),
                    versao = "4.00",
                    cUF = 91,
                    tpAmb = docReceived.EnvironmentId.To<short>(),
                    versaoSchema = "PL_009",
                    CNPJ = entidade.CNPJ,
                    CPF = entidade.CPF,
                    ChaveDeAcesso = docReceived.KeyNfe,
                    TipoDoProcesso = "210240",
                    xJust = justOperacao
                }, certificado);

                Log.InfoFormat($"Processando o pedido de manifesto do destinatário.");

                var retornoDoManifesto = _servicoDeComunicacao.PedidoDeManifestoDoDestinatario(requisicaoDoManifesto);

                if (!retornoDoManifesto.RetornosDosEventos.Any())
                {
                    UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestOpNaoRealizada, retornoDoManifesto.xMotivo, String.Empty, DocReceivedEventEnum.OperacaoNaoRealizada, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.OperacaoNaoRealizada, DocReceivedStatusEnum.RejectManifestOpNaoRealizada, false, retornoDoManifesto.cStat, retornoDoManifesto.xMotivo, String.Empty);
                }

                var retornoDoEvento = retornoDoManifesto.RetornosDosEventos.First();

                if (retornoDoEvento.cStat == 573 ||   // DUPLICIDADE DE EVENTO.
                    retornoDoEvento.cStat == 135)     // EVENTO REGISTRADO E VINCULADO A NF-e
                {
                    // On success the justification is appended to the history message, so the
                    // stored text shows what was sent.
                    UpdateStatus(docReceived, DocReceivedStatusEnum.LinkedManifestOpNaoRealizada, retornoDoEvento.xMotivo + "\nJustificativa: " + justOperacao, String.Empty, DocReceivedEventEnum.OperacaoNaoRealizada, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.OperacaoNaoRealizada, DocReceivedStatusEnum.LinkedManifestOpNaoRealizada, true, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
                }

                UpdateStatus(docReceived, DocReceivedStatusEnum.RejectManifestOpNaoRealizada, retornoDoEvento.xMotivo, String.Empty, DocReceivedEventEnum.OperacaoNaoRealizada, retornoDoManifesto.XmlEnvio, retornoDoManifesto.XmlRetorno, true);
                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.OperacaoNaoRealizada, DocReceivedStatusEnum.RejectManifestOpNaoRealizada, false, retornoDoEvento.cStat, retornoDoEvento.xMotivo, retornoDoEvento.nProt);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de rejeição da operação.\n" + exception.Message, exception);

                if (docReceived != null)
                    UpdateStatus(docReceived, docReceived.StatusEnum, exception.Message, String.Empty, DocReceivedEventEnum.OperacaoNaoRealizada, String.Empty, String.Empty, true);

                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.OperacaoNaoRealizada, docReceived == null ? DocReceivedStatusEnum.Error : docReceived.StatusEnum, false, 0, exception.Message);
            }
        }

        /// <summary>
        /// Requests the presumed-credit appropriation event for the items that carry a
        /// gCredPresOper group. Unlike the manifest methods, it never changes the document's status
        /// and returns nothing. Each outcome, including a document without XML or without
        /// qualifying items, becomes one history row written by
        /// AddHistoricoEventoReformaTributaria.
        /// </summary>
        public void SolicitacaoDeApropriacaoDeCreditoPresumido(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Solicitação de Apropriação de Crédito Presumido.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Solicitação de Apropriação de Crédito Presumido para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoApropriacaoCreditoPresumido(
                    ObterEventoApropriacaoCreditoPresumido(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o pedido de apropriação de crédito presumido.");

                var retorno = _servicoDeComunicacao.PedidoEventoApropriacaoCreditoPresumido(requisicao);

                // Without per-event results, the batch-level status and both XML messages are
                // stored with no protocol. This attempt therefore does not count toward the next
                // sequence number.
                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoReformaTributaria(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                // 135 and 136 both count as success. On success the processed event XML replaces
                // the raw reply when present, and nProt is stored as the event protocol;
                // ObterProximoNumeroDeSequenciaDoEvento counts these protocols.
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoReformaTributaria(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Solicitação de Apropriação de Crédito Presumido.\n" + exception.Message, exception);

                // Exceptions, including the "no items" and "no XML" ones thrown while the event is
                // built, become history rows with empty XML and are not rethrown.
                if (docReceived != null)
                    AddHistoricoEventoReformaTributaria(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        /// <summary>
        /// Builds the presumed-credit payload and throws when no item qualifies; the caller records
        /// that in history. cUF comes from the entity's UF through CodigoDoEstado.codigosESiglas,
        /// and First throws when that UF is not in the table. TpAutor is fixed at 2.
        /// </summary>
        private EventoApropriacaoCreditoPresumido ObterEventoApropriacaoCreditoPresumido(DocReceived doc, Entidade entidade)
        {
            var itens = ObterItensComCreditoPresumido(doc);
            
            if (!itens.Any())
                throw new Exception($"O documento {doc.KeyNfe} não possui itens com crédito presumido (grupo gCredPresOper) para solicitar a apropriação.");
            
            return new EventoApropriacaoCreditoPresumido
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.ApropriacaoCreditoPresumido),
                TpAutor = 2, // 2 - Autor do evento é o Destinatário
                Itens = itens
            };
        }

        /// <summary>
        /// Unzips the stored XML and returns one item per det element that has a non-zero nItem and
        /// a gCredPresOper group anywhere below it; other det elements are skipped. Throws when no
        /// XML is stored; malformed XML throws from XDocument.Parse.
        /// </summary>
        private List<ItemApropriacaoCreditoPresumido> ObterItensComCreditoPresumido(DocReceived doc)
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var itens = new List<ItemApropriacaoCreditoPresumido>();

            if (doc.XmlFile == null || doc.XmlFile.Length == 0)
                throw new Exception($"O documento {doc.KeyNfe} não possui XML armazenado para leitura dos itens.");

            var xml = XDocument.Parse(doc.XmlFile.UnZipStr());
            var dets = xml.Descendants(ns + "det");

            foreach (var det in dets)
            {
                // A missing nItem attribute gives 0, and the item is skipped below.
                var nItem = det.Attribute("nItem")?.Value.To<int>() ?? 0;
                var gCredPresOper = det.Descendants(ns + "gCredPresOper").FirstOrDefault();

                if (nItem == 0 || gCredPresOper == null)
                    continue;

                // vBCCredPres defaults to 0 when absent, while the IBS and CBS values read below
                // become null when absent or zero.
                var item = new ItemApropriacaoCreditoPresumido
                {
                    NItem = nItem,
                    VBCCredPres = ObterDecimalDoXml(gCredPresOper.Element(ns + "vBCCredPres")),
                    CCredPres = gCredPresOper.Element(ns + "cCredPres")?.Value
                };

                // Both tax groups are optional; an item with neither group is still added, with
                // only its base and credit code.
                var gIBSCredPres = gCredPresOper.Element(ns + "gIBSCredPres");
                if (gIBSCredPres != null)
                {
                    item.PCredPresIBS = ObterDecimalDoXmlOuNulo(gIBSCredPres.Element(ns + "pCredPres"));
                    item.VCredPresIBS = ObterDecimalDoXmlOuNulo(gIBSCredPres.Element(ns + "vCredPres"));
                    item.VCredPresCondSusIBS = ObterDecimalDoXmlOuNulo(gIBSCredPres.Element(ns + "vCredPresCondSus"));
                }

                var gCBSCredPres = gCredPresOper.Element(ns + "gCBSCredPres");
                if (gCBSCredPres != null)
                {
                    item.PCredPresCBS = ObterDecimalDoXmlOuNulo(gCBSCredPres.Element(ns + "pCredPres"));
                    item.VCredPresCBS = ObterDecimalDoXmlOuNulo(gCBSCredPres.Element(ns + "vCredPres"));
                    item.VCredPresCondSusCBS = ObterDecimalDoXmlOuNulo(gCBSCredPres.Element(ns + "vCredPresCondSus"));
                }

                // Items keep their XML order, so the payload lists them in the same order as the
                // invoice.
                itens.Add(item);
            }

            return itens;
        }

        /// <summary>
        /// Missing or blank elements give 0. Any other text goes through ParseDecimalXml, so a
        /// malformed value throws and aborts the whole event build.
        /// </summary>
        private static decimal ObterDecimalDoXml(XElement elemento)
        {
            if (elemento == null || string.IsNullOrWhiteSpace(elemento.Value))
                return 0;

            return elemento.Value.ParseDecimalXml();
        }

        /// <summary>
        /// Maps missing elements and zero or negative values to null. Example: "0.00" gives null,
        /// "12.50" gives 12.50 and "-1" gives null.
        /// </summary>
        private static decimal? ObterDecimalDoXmlOuNulo(XElement elemento)
        {
            var valor = ObterDecimalDoXml(elemento);
            return valor > 0 ? valor : (decimal?)null;
        }

        /// <summary>
        /// Counts the earlier history rows of this document for the same event type that hold a
        /// protocol, and returns that count plus one as invariant-culture text. Example: two
        /// successful requests and one rejected one give "3", because rejected attempts are stored
        /// without a protocol.
        /// </summary>
        private string ObterProximoNumeroDeSequenciaDoEvento(DocReceived doc, DocReceivedEventEnum eventoEnum)
        {
            var historico = DBInvOne.GetAll<DocReceivedEventHist>(
                new KeyValuePair<string, object>(DocReceivedEventHist.FieldsName.DocReceivedId, doc.Id))
                .Where(hist => hist.EventIdEnum == eventoEnum && !String.IsNullOrEmpty(hist.ProtocoloEvento))
                .Count();

            return (historico + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every presumed-credit history row records the document's current status, the
        /// ApropriacaoCreditoPresumido event and history code "211110". protocoloEvento stays empty
        /// unless the caller passes the returned nProt.
        /// </summary>
        private void AddHistoricoEventoReformaTributaria(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.ApropriacaoCreditoPresumido, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211110");
        }

        /// <summary>
        /// Same flow as the presumed-credit request, for the goods-and-services credit
        /// appropriation. Items come from gIBSCBS, and history rows use
        /// ApropriacaoCreditoBensServicos with code "211150".
        /// </summary>
        public void SolicitacaoDeApropriacaoDeCreditoBensServicos(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Solicitação de Apropriação de Crédito para Bens e Serviços.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Solicitação de Apropriação de Crédito para Bens e Serviços para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoApropriacaoCreditoBensServicos(
                    ObterEventoApropriacaoCreditoBensServicos(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o pedido de apropriação de crédito para bens e serviços.");

                var retorno = _servicoDeComunicacao.PedidoEventoApropriacaoCreditoBensServicos(requisicao);

                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoCreditoBensServicos(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoCreditoBensServicos(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Solicitação de Apropriação de Crédito para Bens e Serviços.\n" + exception.Message, exception);

                if (docReceived != null)
                    AddHistoricoEventoCreditoBensServicos(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        /// <summary>
        /// Unlike the presumed-credit payload, no author type is set. The sequence number is
        /// counted separately for ApropriacaoCreditoBensServicos.
        /// </summary>
        private EventoApropriacaoCreditoBensServicos ObterEventoApropriacaoCreditoBensServicos(DocReceived doc, Entidade entidade)
        {
            var itens = ObterItensComCreditoIbsCbs(doc);

            if (!itens.Any())
                throw new Exception($"O documento {doc.KeyNfe} não possui itens com IBS/CBS (grupo gIBSCBS) para solicitar a apropriação de crédito.");

            return new EventoApropriacaoCreditoBensServicos
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.ApropriacaoCreditoBensServicos),
                Itens = itens
            };
        }

        /// <summary>
        /// Reads the first gIBSCBS group below each det and keeps the item only when vIBS or vCBS
        /// is non-zero. Example: vIBS missing and gCBS/vCBS "1.20" give an item with VCredIBS 0 and
        /// VCredCBS 1.20. When both are missing or zero, the item is dropped.
        /// </summary>
        private List<ItemApropriacaoCreditoBensServicos> ObterItensComCreditoIbsCbs(DocReceived doc)
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var itens = new List<ItemApropriacaoCreditoBensServicos>();

            if (doc.XmlFile == null || doc.XmlFile.Length == 0)
                throw new Exception($"O documento {doc.KeyNfe} não possui XML armazenado para leitura dos itens.");

            var xml = XDocument.Parse(doc.XmlFile.UnZipStr());
            var dets = xml.Descendants(ns + "det");

            foreach (var det in dets)
            {
                var nItem = det.Attribute("nItem")?.Value.To<int>() ?? 0;
                var gIBSCBS = det.Descendants(ns + "gIBSCBS").FirstOrDefault();

                if (nItem == 0 || gIBSCBS == null)
                    continue;

                var vIBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "vIBS"));
                // The null-conditional covers a missing gCBS group; ObterDecimalDoXml then reads
                // the null element as 0.
                var vCBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "gCBS")?.Element(ns + "vCBS"));

                if (vIBS == 0 && vCBS == 0)
                    continue;

                var item = new ItemApropriacaoCreditoBensServicos
                {
                    NItem = nItem,
                    VCredIBS = vIBS,
                    VCredCBS = vCBS
                };

                itens.Add(item);
            }

            return itens;
        }

        private void AddHistoricoEventoCreditoBensServicos(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.ApropriacaoCreditoBensServicos, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211150");
        }

        /// <summary>
        /// Sends the debit-acceptance event for a credit note. No item data is read, so this path
        /// works even when the stored document has no XML. History rows use AceiteDebitoNotaCredito
        /// with code "211128".
        /// </summary>
        public void AceiteDeDebitoNotaCredito(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Aceite de Débito na Apuração por Emissão de Nota de Crédito.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Aceite de Débito na Apuração por Emissão de Nota de Crédito para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoAceiteDebitoNotaCredito(
                    ObterEventoAceiteDebitoNotaCredito(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o pedido de aceite de débito na apuração por emissão de nota de crédito.");

                var retorno = _servicoDeComunicacao.PedidoEventoAceiteDebitoNotaCredito(requisicao);

                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoAceiteDebitoNotaCredito(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoAceiteDebitoNotaCredito(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Aceite de Débito na Apuração por Emissão de Nota de Crédito.\n" + exception.Message, exception);

                if (docReceived != null)
                    AddHistoricoEventoAceiteDebitoNotaCredito(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        /// <summary>
        /// IndAceitacao is fixed at 1, so this event can only accept the debit.
        /// </summary>
        private EventoAceiteDebitoNotaCredito ObterEventoAceiteDebitoNotaCredito(DocReceived doc, Entidade entidade)
        {
            return new EventoAceiteDebitoNotaCredito
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.AceiteDebitoNotaCredito),
                IndAceitacao = 1 // 1 - Empresa concorda com os dados informados para a apuração (aceita o débito)
            };
        }

        private void AddHistoricoEventoAceiteDebitoNotaCredito(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.AceiteDebitoNotaCredito, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211128");
        }

        /// <summary>
        /// Same flow for the fuel credit appropriation. Items also carry quantity and unit from
        /// prod, and history rows use ApropriacaoCreditoCombustivel with code "211140".
        /// </summary>
        public void SolicitacaoDeApropriacaoDeCreditoCombustivel(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Solicitação de Apropriação de Crédito de Combustível.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Solicitação de Apropriação de Crédito de Combustível para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoApropriacaoCreditoCombustivel(
                    ObterEventoApropriacaoCreditoCombustivel(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o pedido de apropriação de crédito de combustível.");

                var retorno = _servicoDeComunicacao.PedidoEventoApropriacaoCreditoCombustivel(requisicao);

                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoCreditoCombustivel(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoCreditoCombustivel(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Solicitação de Apropriação de Crédito de Combustível.\n" + exception.Message, exception);

                if (docReceived != null)
                    AddHistoricoEventoCreditoCombustivel(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        private EventoApropriacaoCreditoCombustivel ObterEventoApropriacaoCreditoCombustivel(DocReceived doc, Entidade entidade)
        {
            var itens = ObterItensCreditoCombustivel(doc);

            if (!itens.Any())
                throw new Exception($"O documento {doc.KeyNfe} não possui itens com IBS/CBS (grupo gIBSCBS) para solicitar a apropriação de crédito de combustível.");

            return new EventoApropriacaoCreditoCombustivel
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.ApropriacaoCreditoCombustivel),
                Itens = itens
            };
        }

        /// <summary>
        /// Requires a non-zero nItem, a gIBSCBS group and a prod element. Unlike
        /// ObterItensComCreditoIbsCbs, items whose tax values are all zero are still included.
        /// </summary>
        private List<ItemApropriacaoCreditoCombustivel> ObterItensCreditoCombustivel(DocReceived doc)
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var itens = new List<ItemApropriacaoCreditoCombustivel>();

            if (doc.XmlFile == null || doc.XmlFile.Length == 0)
                throw new Exception($"O documento {doc.KeyNfe} não possui XML armazenado para leitura dos itens.");

            var xml = XDocument.Parse(doc.XmlFile.UnZipStr());
            var dets = xml.Descendants(ns + "det");

            foreach (var det in dets)
            {
                var nItem = det.Attribute("nItem")?.Value.To<int>() ?? 0;
                var gIBSCBS = det.Descendants(ns + "gIBSCBS").FirstOrDefault();
                var prod = det.Element(ns + "prod");

                if (nItem == 0 || gIBSCBS == null || prod == null)
                    continue;

                var vIBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "vIBS"));
                var vCBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "gCBS")?.Element(ns + "vCBS"));
                // A missing qCom is sent as quantity 0.
                var qCom = ObterDecimalDoXml(prod.Element(ns + "qCom"));
                var uCom = prod.Element(ns + "uCom")?.Value ?? string.Empty;

                // The commercial unit is cut to six characters. Example: "LITROS1" becomes
                // "LITROS". A missing uCom is sent as an empty string.
                if (uCom.Length > 6)
                    uCom = uCom.Substring(0, 6);

                var item = new ItemApropriacaoCreditoCombustivel
                {
                    NItem = nItem,
                    VIBS = vIBS,
                    VCBS = vCBS,
                    QComb = qCom,
                    UComb = uCom
                };

                itens.Add(item);
            }

            return itens;
        }

        private void AddHistoricoEventoCreditoCombustivel(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.ApropriacaoCreditoCombustivel, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211140");
        }

        /// <summary>
        /// Same flow for the item immobilization event. Per-item values are read as in
        /// ObterItensCreditoCombustivel and placed in the Imobilizado fields; history rows use
        /// ImobilizacaoDeItem with code "211130".
        /// </summary>
        public void InformarImobilizacaoDeItem(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Imobilização de Item.");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Imobilização de Item para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoImobilizacaoDeItem(
                    ObterEventoImobilizacaoDeItem(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o evento de imobilização de item.");

                var retorno = _servicoDeComunicacao.PedidoEventoImobilizacaoDeItem(requisicao);

                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoImobilizacaoDeItem(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoImobilizacaoDeItem(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Imobilização de Item.\n" + exception.Message, exception);

                if (docReceived != null)
                    AddHistoricoEventoImobilizacaoDeItem(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        private EventoImobilizacaoDeItem ObterEventoImobilizacaoDeItem(DocReceived doc, Entidade entidade)
        {
            var itens = ObterItensImobilizacao(doc);

            if (!itens.Any())
                throw new Exception($"O documento {doc.KeyNfe} não possui itens com IBS/CBS (grupo gIBSCBS) para informar a imobilização de item.");

            return new EventoImobilizacaoDeItem
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.ImobilizacaoDeItem),
                Itens = itens
            };
        }

        /// <summary>
        /// Item rules match the fuel reader: nItem, gIBSCBS and prod are required, quantity and
        /// unit come from qCom and uCom, and the unit is cut to six characters.
        /// </summary>
        private List<ItemImobilizacao> ObterItensImobilizacao(DocReceived doc)
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var itens = new List<ItemImobilizacao>();

            if (doc.XmlFile == null || doc.XmlFile.Length == 0)
                throw new Exception($"O documento {doc.KeyNfe} não possui XML armazenado para leitura dos itens.");

            var xml = XDocument.Parse(doc.XmlFile.UnZipStr());
            var dets = xml.Descendants(ns + "det");

            foreach (var det in dets)
            {
                var nItem = det.Attribute("nItem")?.Value.To<int>() ?? 0;
                var gIBSCBS = det.Descendants(ns + "gIBSCBS").FirstOrDefault();
                var prod = det.Element(ns + "prod");

                if (nItem == 0 || gIBSCBS == null || prod == null)
                    continue;

                var vIBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "vIBS"));
                var vCBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "gCBS")?.Element(ns + "vCBS"));
                var qCom = ObterDecimalDoXml(prod.Element(ns + "qCom"));
                var uCom = prod.Element(ns + "uCom")?.Value ?? string.Empty;

                if (uCom.Length > 6)
                    uCom = uCom.Substring(0, 6);

                var item = new ItemImobilizacao
                {
                    NItem = nItem,
                    VIBS = vIBS,
                    VCBS = vCBS,
                    QImobilizado = qCom,
                    UImobilizado = uCom
                };

                itens.Add(item);
            }

            return itens;
        }

        private void AddHistoricoEventoImobilizacaoDeItem(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.ImobilizacaoDeItem, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211130");
        }

        /// <summary>
        /// Same flow for the perishing, loss, theft or robbery in transport event reported by the
        /// acquirer. History rows use PerecimentoPerdaTransporteAdquirente with code "211124".
        /// </summary>
        public void InformarPerecimentoPerdaTransporteAdquirente(int docReceivedId)
        {
            Log.InfoFormat("Inicio do processo de Perecimento, Perda, Roubo ou Furto no Transporte (Adquirente).");

            var docReceived = ObterDocReceived(docReceivedId);

            try
            {
                var entidade = ObterEntidade(docReceived.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat("Perecimento, Perda, Roubo ou Furto no Transporte (Adquirente) para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                var requisicao = new RequisicaoDoEventoPerecimentoPerdaTransporteAdquirente(
                    ObterEventoPerecimentoPerdaTransporteAdquirente(docReceived, entidade),
                    certificado);

                Log.InfoFormat($"Processando o evento de perecimento, perda, roubo ou furto no transporte contratado pelo adquirente.");

                var retorno = _servicoDeComunicacao.PedidoEventoPerecimentoPerdaTransporteAdquirente(requisicao);

                if (!retorno.RetornosDosEventos.Any())
                {
                    AddHistoricoEventoPerecimentoPerdaAdquirente(docReceived, $"{retorno.cStat} - {retorno.xMotivo}", retorno.XmlEnvio, retorno.XmlRetorno);
                    return;
                }

                var retornoDoEvento = retorno.RetornosDosEventos.First();
                bool sucesso = retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136;
                string xmlRetorno = sucesso && !string.IsNullOrEmpty(retorno.XmlProcEvento)
                    ? retorno.XmlProcEvento
                    : retorno.XmlRetorno;

                AddHistoricoEventoPerecimentoPerdaAdquirente(docReceived, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", retorno.XmlEnvio, xmlRetorno, sucesso ? retornoDoEvento.nProt : string.Empty);
            }
            catch (Exception exception)
            {
                Log.Error("Erro no processo de Perecimento, Perda, Roubo ou Furto no Transporte (Adquirente).\n" + exception.Message, exception);

                if (docReceived != null)
                    AddHistoricoEventoPerecimentoPerdaAdquirente(docReceived, exception.Message, String.Empty, String.Empty);
            }
        }

        private EventoPerecimentoPerdaTransporteAdquirente ObterEventoPerecimentoPerdaTransporteAdquirente(DocReceived doc, Entidade entidade)
        {
            var itens = ObterItensPerecimentoPerdaAdquirente(doc);

            if (!itens.Any())
                throw new Exception($"O documento {doc.KeyNfe} não possui itens com IBS/CBS (grupo gIBSCBS) para informar o perecimento, perda, roubo ou furto.");

            return new EventoPerecimentoPerdaTransporteAdquirente
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                nSeqEvento = ObterProximoNumeroDeSequenciaDoEvento(doc, DocReceivedEventEnum.PerecimentoPerdaTransporteAdquirente),
                Itens = itens
            };
        }

        /// <summary>
        /// Same item rules as the fuel and immobilization readers, with quantity and unit stored as
        /// QPerecimento and UPerecimento.
        /// </summary>
        private List<ItemPerecimentoPerdaTransporteAdquirente> ObterItensPerecimentoPerdaAdquirente(DocReceived doc)
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var itens = new List<ItemPerecimentoPerdaTransporteAdquirente>();

            if (doc.XmlFile == null || doc.XmlFile.Length == 0)
                throw new Exception($"O documento {doc.KeyNfe} não possui XML armazenado para leitura dos itens.");

            var xml = XDocument.Parse(doc.XmlFile.UnZipStr());
            var dets = xml.Descendants(ns + "det");

            foreach (var det in dets)
            {
                var nItem = det.Attribute("nItem")?.Value.To<int>() ?? 0;
                var gIBSCBS = det.Descendants(ns + "gIBSCBS").FirstOrDefault();
                var prod = det.Element(ns + "prod");

                if (nItem == 0 || gIBSCBS == null || prod == null)
                    continue;

                var vIBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "vIBS"));
                var vCBS = ObterDecimalDoXml(gIBSCBS.Element(ns + "gCBS")?.Element(ns + "vCBS"));
                var qCom = ObterDecimalDoXml(prod.Element(ns + "qCom"));
                var uCom = prod.Element(ns + "uCom")?.Value ?? string.Empty;

                if (uCom.Length > 6)
                    uCom = uCom.Substring(0, 6);

                var item = new ItemPerecimentoPerdaTransporteAdquirente
                {
                    NItem = nItem,
                    VIBS = vIBS,
                    VCBS = vCBS,
                    QPerecimento = qCom,
                    UPerecimento = uCom
                };

                itens.Add(item);
            }

            return itens;
        }

        private void AddHistoricoEventoPerecimentoPerdaAdquirente(DocReceived doc, string mensagem, string xmlEnvio, string xmlRetorno, string protocoloEvento = "")
        {
            _histStore.AddHistoricEventBy(doc.Id, mensagem, doc.StatusEnum, DocReceivedEventEnum.PerecimentoPerdaTransporteAdquirente, String.Empty, xmlEnvio, xmlRetorno, protocoloEvento, "211124");
        }
        /// <summary>
        /// Downloads the full XML of one stored document by its access key. When Sefaz returns a
        /// full invoice, it refreshes the document in this order: possible entity move, processing
        /// settings, header fields, partner, status, automatic restrictions, history, PDF and
        /// items. A summary reply marks the document as not found, and 653 marks it cancelled. An
        /// exception leaves the status as it was and adds a history row.
        /// </summary>
        public void ObterDocumentoDoManifesto(long docReceivedId)
        {
            var docReceived = ObterDocReceived(docReceivedId);
            // Loaded for the document's current company; it is replaced below when the document
            // moves to another entity.
            var receiptSetting = ObterConfiguracoes(docReceived.CompanyId);

            try
            {
                var retornoDaDistribuicaoDfe = ObterDocumentoSefaz(docReceived);

                switch (retornoDaDistribuicaoDfe.cStat)
                {
                    case 138: // 138: Documento(s) localizado(s)
                        // Only the first archive of the reply is read.
                        var arquivoZip = retornoDaDistribuicaoDfe.docZip.First();
                        // Pipe characters are removed only from the copy that is parsed; the
                        // stored XmlFile keeps the downloaded text as it is.
                        var xmlString = arquivoZip.ArquivoDescompactado.Replace("|", "");

                        docReceived.XmlFile = arquivoZip.ArquivoDescompactado.ZipStr();
                        var xml = _xmlService.GetXml(xmlString);

                        switch (xml.XmlType)
                        {
                            case XmlTypeEnum.Nfe400:
                                {
                                    // CompanyUpdate marks a document already moved by
                                    // AtualizarEntidade, so once moved a document is not validated
                                    // or moved again.
                                    if (!docReceived.CompanyUpdate)
                                    {
                                        var entidadePadrao = ObterEntidade(receiptSetting.EntityId);
                                        var dadosDeValidacao = ValidarEntidade(xml, entidadePadrao, docReceived, receiptSetting);
                                        if (dadosDeValidacao.DeveAtualizaDocumento)
                                        {
                                            // AtualizarEntidade reloads the document from storage,
                                            // which discards the XmlFile assigned above; XmlFile
                                            // is therefore assigned again further down. From here
                                            // on the destination entity's settings are used.
                                            AtualizarEntidade(docReceived, dadosDeValidacao, 0);
                                            receiptSetting = dadosDeValidacao.ReceiptSetting;
                                        }
                                    }

                                    // Picks document type and draft flag from the settings in
                                    // force after a possible move, including the CFOP mapping.
                                    var recepProc = ObterDocProc(receiptSetting, xml, InOrOutEnum.Entrada);

                                    docReceived.IsDocDate = recepProc.IsDocDate;
                                    docReceived.IncludeDocument = _importDocumentService.DeveInserirDocumento(docReceived, receiptSetting);

                                    docReceived.Modelo = xml.Model.To<string>();
                                    docReceived.Comments = (xml.InfAdFisco + "\n" + xml.InfCpl).MaxLength(4000).SafeTrim();
                                    docReceived.Serial = xml.Nf;
                                    docReceived.Serie = xml.SeriesStr;
                                    docReceived.IsDraft = recepProc.Draft;
                                    docReceived.DocTypeId = recepProc.DocType.To<int>();
                                    docReceived.XmlTypeEnum = xml.XmlType;
                                    docReceived.XmlFile = arquivoZip.ArquivoDescompactado.ZipStr();
                                    docReceived.NatOp = String.IsNullOrEmpty(xml.NatOp) ? String.Empty : xml.NatOp.MaxLength(100);
                                    docReceived.Cfop = string.IsNullOrEmpty(xml.Cfop) ? String.Empty : xml.Cfop;
                                    // Looks up, and possibly registers, the partner. The returned
                                    // message is added to history only after the restrictions have
                                    // run.
                                    var histMsg = AtualizarParceiro(docReceived, receiptSetting, ObterCamposDeUsuarios(xml));

                                    // The XML stored as the reply in this history row is the
                                    // downloaded invoice itself, not the Sefaz reply envelope.
                                    UpdateStatus(
                                        docReceived,
                                        DocReceivedStatusEnum.DocFoundSefaz,
                                        retornoDaDistribuicaoDfe.xMotivo,
                                        String.Empty,
                                        DocReceivedEventEnum.DowloadChNfe,
                                        retornoDaDistribuicaoDfe.XmlEnvio,
                                        docReceived.XmlFile.UnZipStr(),
                                        true);

                                    // Runs after the status has become DocFoundSefaz, so a
                                    // matching restriction can still move the document to Error.
                                    VerificarRestricoesAutomaticas(
                                        docReceived,
                                        String.Empty,
                                        docReceived.XmlFile.UnZipStr());

                                    _histStore.AddHistoricBy(docReceived.Id, histMsg, docReceived.StatusEnum);

                                    SalvarPdfNoDisco(docReceived);
                                    CadastrarItensAutomaticamente(docReceived, receiptSetting);
                                }
                                break;

                            // A summary reply is treated as not found. The status becomes
                            // DocNotFoundSefaz, and no history row is written because the last
                            // argument is false.
                            case XmlTypeEnum.ResNfe400:
                                {
                                    string msg = "Não encontrado xml de autorização na Sefaz para o documento " + docReceived.KeyNfe;
                                    UpdateStatus(
                                        docReceived,
                                        DocReceivedStatusEnum.DocNotFoundSefaz,
                                        msg,
                                        String.Empty,
                                        DocReceivedEventEnum.DowloadChNfe,
                                        retornoDaDistribuicaoDfe.XmlEnvio,
                                        docReceived.XmlFile.UnZipStr(),
                                        false);
                                }
                                break;
                        }

                        // Runs for every XML type returned under 138, so summaries are archived
                        // too.
                        SalvarXlmNoDisco(docReceived);
                        break;

                    // The cancellation is recorded under the DowloadNsu event. The reply XML
                    // stored is whatever XmlFile held before this call.
                    case 653: // Cancelamento de NF-e
                        UpdateStatus(
                            docReceived,
                            DocReceivedStatusEnum.Canceled,
                            "NF-e Cancelada na Sefaz.",
                            String.Empty,
                            DocReceivedEventEnum.DowloadNsu,
                            retornoDaDistribuicaoDfe.XmlEnvio,
                            docReceived.XmlFile.UnZipStr(),
                            true);
                        break;

                    // Any other status sets DocNotFoundSefaz without a history row.
                    default:
                        UpdateStatus(
                            docReceived,
                            DocReceivedStatusEnum.DocNotFoundSefaz,
                            retornoDaDistribuicaoDfe.xMotivo,
                            String.Empty,
                            DocReceivedEventEnum.DowloadChNfe,
                            retornoDaDistribuicaoDfe.XmlEnvio,
                            String.Empty,
                            false);
                        break;
                }
            }
            catch (Exception exception)
            {
                // The status is passed back unchanged, so this only adds a history row with the
                // message. As on every UpdateStatus call, an imported document is still forced to
                // Imported.
                Log.Error("Erro ao obter o documento do manifesto.\n" + exception.Message, exception);

                UpdateStatus(
                    docReceived,
                    docReceived.StatusEnum,
                    exception.Message,
                    String.Empty,
                    DocReceivedEventEnum.DowloadChNfe,
                    String.Empty,
                    String.Empty,
                    true);
            }
        }

        /// <summary>
        /// Batch variant for a caller that already holds the entity. The request uses that entity's
        /// certificate and settings, and no entity validation or move takes place. An unknown
        /// status goes through UpdateStatusConsulta, which writes a plain history row instead of an
        /// event row.
        /// </summary>
        public void ObterDocumento(long docReceivedId, Entidade entidade)
        {
            var docReceived = ObterDocReceived(docReceivedId);
            var receiptSetting = ObterConfiguracoes(entidade.ID);

            try
            {
                var retornoDaDistribuicaoDfe = ObterDocumentoSefazLote(docReceived, entidade);

                switch (retornoDaDistribuicaoDfe.cStat)
                {
                    case 138: // 138: Documento(s) localizado(s)
                        var arquivoZip = retornoDaDistribuicaoDfe.docZip.First();
                        var xmlString = arquivoZip.ArquivoDescompactado.Replace("|", "");
                        docReceived.XmlFile = arquivoZip.ArquivoDescompactado.ZipStr();
                        var xml = _xmlService.GetXml(xmlString);

                        switch (xml.XmlType)
                        {
                            case XmlTypeEnum.Nfe400:
                                {
                                    var recepProc = ObterDocProc(receiptSetting, xml, InOrOutEnum.Entrada);

                                    docReceived.IsDocDate = recepProc.IsDocDate;
                                    docReceived.IncludeDocument = _importDocumentService.DeveInserirDocumento(docReceived, receiptSetting);

                                    docReceived.Modelo = xml.Model.To<string>();
                                    docReceived.Comments = (xml.InfAdFisco + "\n" + xml.InfCpl).MaxLength(4000).SafeTrim();
                                    docReceived.Serial = xml.Nf;
                                    docReceived.Serie = xml.SeriesStr;
                                    docReceived.IsDraft = recepProc.Draft;
                                    docReceived.DocTypeId = recepProc.DocType.To<int>();
                                    docReceived.XmlTypeEnum = xml.XmlType;
                                    docReceived.XmlFile = arquivoZip.ArquivoDescompactado.ZipStr();
                                    docReceived.NatOp = String.IsNullOrEmpty(xml.NatOp) ? String.Empty : xml.NatOp.MaxLength(100);
                                    docReceived.Cfop = string.IsNullOrEmpty(xml.Cfop) ? String.Empty : xml.Cfop;
                                    var histMsg = AtualizarParceiro(docReceived, receiptSetting, ObterCamposDeUsuarios(xml));

                                    UpdateStatus(
                                        docReceived,
                                        DocReceivedStatusEnum.DocFoundSefaz,
                                        retornoDaDistribuicaoDfe.xMotivo,
                                        String.Empty,
                                        DocReceivedEventEnum.DowloadChNfe,
                                        retornoDaDistribuicaoDfe.XmlEnvio,
                                        docReceived.XmlFile.UnZipStr(),
                                        true);

                                    VerificarRestricoesAutomaticas(
                                        docReceived,
                                        String.Empty,
                                        docReceived.XmlFile.UnZipStr());

                                    _histStore.AddHistoricBy(docReceived.Id, histMsg, docReceived.StatusEnum);

                                    SalvarPdfNoDisco(docReceived);

                                    CadastrarItensAutomaticamente(docReceived, receiptSetting);
                                    
                                    break;
                                }
                            case XmlTypeEnum.ResNfe400:
                                {
                                    string msg = "Não encontrado xml de autorização na Sefaz par o documentonto " + docReceived.KeyNfe;
                                    UpdateStatus(
                                        docReceived,
                                        DocReceivedStatusEnum.DocNotFoundSefaz,
                                        msg,
                                        String.Empty,
                                        DocReceivedEventEnum.DowloadChNfe,
                                        retornoDaDistribuicaoDfe.XmlEnvio,
                                        docReceived.XmlFile.UnZipStr(),
                                        false);
                                    break;
                                }
                        }

                        SalvarXlmNoDisco(docReceived);

                        break;

                    case 653: // Cancelamento de NF-e
                        UpdateStatus(
                            docReceived,
                            DocReceivedStatusEnum.Canceled,
                            "NF-e Cancelada na Sefaz.",
                            String.Empty,
                            DocReceivedEventEnum.DowloadNsu,
                            retornoDaDistribuicaoDfe.XmlEnvio,
                            docReceived.XmlFile.UnZipStr(),
                            true);
                        break;

                    default:
                        // Unlike the single-document variant, the not-found case here does leave a
                        // plain history row with the previous status.
                        UpdateStatusConsulta(
                            docReceived,
                            DocReceivedStatusEnum.DocNotFoundSefaz,
                            retornoDaDistribuicaoDfe.xMotivo,
                            String.Empty,
                            DocReceivedEventEnum.DowloadChNfe,
                            retornoDaDistribuicaoDfe.XmlEnvio,
                            String.Empty,
                            false);
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Error("Erro ao obter o documento do manifesto.\n" + exception.Message, exception);

                UpdateStatus(
                    docReceived,
                    docReceived.StatusEnum,
                    exception.Message,
                    String.Empty,
                    DocReceivedEventEnum.DowloadChNfe,
                    String.Empty,
                    String.Empty,
                    true);
            }
        }

        /// <summary>
        /// Looks for the entity that is actually the invoice's recipient. First, the destination
        /// CNPJ or CPF, IE, street, CEP and phone are matched against entities of the same company
        /// database using the configured criterion; a single match that differs from the current
        /// entity becomes the target. Then, when AtualizarEntidadePorDocBase is on and the items
        /// carry an order number, the order's establishment can override that result.
        /// DeveAtualizaDocumento false means the document stays with the current entity.
        /// </summary>
        private DadosDeValidacao ValidarEntidade(IXml xml, Entidade entidade, DocReceived doc, ReceiptSetting setting)
        {
            var dadosDeValidacao = new DadosDeValidacao
            {
                DeveAtualizaDocumento = false,
            };
            
            // The search criterion and the IE switch come from the general settings, not from the
            // entity's receipt setting.
            var setingOfXml = GeneralSetting.GetSettingCurrent();

            var query = new ParametrosDeConsultaEntidade
            {
                CriterioDeConsulta = setingOfXml.CriterioEnum,
                CpfCnpj = String.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj,
                InscricaoEstadual = String.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe,
                Logradouro = String.IsNullOrEmpty(xml.DestLgr) ? string.Empty : xml.DestLgr,
                Cep = String.IsNullOrEmpty(xml.DestCep) ? string.Empty : xml.DestCep,
                Telefone = String.IsNullOrEmpty(xml.DestFone) ? string.Empty : xml.DestFone,
                CompanyDb = entidade.CompanyDb
            };

            // With NotSearchForIe set, the IE is blanked so it cannot narrow the search.
            if (setingOfXml.NotSearchForIe)
            {
                query.InscricaoEstadual = string.Empty;
            }

            // Candidates are limited to the current entity's company database.
            var entidades = _companyService.ObterEntidadesPorCpfCnpjIeCompanyDb(query);

            var dadosPorIe = ValidarInscricaoEstadual(entidade, dadosDeValidacao, entidades);

            // The largest xPed over all items is used as the order reference; when it comes out
            // empty, the order step is skipped.
            var pedido = xml.Det.Max(c => c.xPed).To<string>();
            
            if(setting.AtualizarEntidadePorDocBase && !String.IsNullOrEmpty(pedido))
            {
                // A document that is not yet saved (Id 0 or below) gets CompanyId, draft flag and
                // document type from the current settings before it is handed to the order lookup.
                if (doc.Id <= 0)
                {
                    var docProc = ObterDocProc(setting, xml, InOrOutEnum.Entrada);
                    doc.CompanyId = setting.EntityId;
                    doc.IsDraft = docProc.Draft;
                    doc.DocTypeId = docProc.DocType.To<int>();
                }

                // Item1 is the establishment number compared with BusinessPlaceId and BPLId; Item2
                // is the order number written into the history message.
                var pedidoInfo = _importDocumentService.ObterPedido(doc, pedido);
                var numeroDoEstabelecimento = pedidoInfo.Item1;

                if (numeroDoEstabelecimento > 0)
                {
                    Entidade entOrigem = DBTaxOne.CreateObject<Entidade>();

                    if (dadosPorIe.Entidade != null)
                    {
                        // Example: the IE search found an entity whose BusinessPlaceId equals the
                        // order's establishment, so that result stands. Otherwise an entity with
                        // the same tax ID and BPLId is searched, with the IE match as fallback.
                        if (dadosPorIe.Entidade.BusinessPlaceId == numeroDoEstabelecimento)
                            return dadosPorIe;

                        entOrigem = ObterEntidadePorBplId(xml, numeroDoEstabelecimento, entidades);

                        var entityDest = entOrigem ?? dadosPorIe.Entidade;

                        return ObterDadosDaEntidade(entityDest, entidade, dadosPorIe, pedidoInfo);
                    }
                    else if (entidade.BusinessPlaceId == numeroDoEstabelecimento)
                        return dadosPorIe;

                    // Reached with no IE match and a current entity in a different establishment.
                    // The BPLId search decides, and its fallback is the current entity, which
                    // ObterDadosDaEntidade treats as no change.
                    entOrigem = ObterEntidadePorBplId(xml, numeroDoEstabelecimento, entidades);

                    var entityOrigem = entOrigem ?? entidade;

                    return ObterDadosDaEntidade(entityOrigem, entidade, dadosPorIe, pedidoInfo);
                }
            }

            return dadosPorIe;
        }

        /// <summary>
        /// Returns a move to entDest based on the order's establishment. The given result comes
        /// back unchanged when entDest is the current entity or has no receipt setting.
        /// </summary>
        private DadosDeValidacao ObterDadosDaEntidade(Entidade entDest, Entidade entOrigem, DadosDeValidacao dadosDeValidacao, Tuple<int, int> pedido)
        {
            if (entOrigem.ID == entDest.ID)
                return dadosDeValidacao;

            var setting = ObterConfiguracoes(entDest.ID);

            if (setting == null)
                return dadosDeValidacao;
            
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
        /// Returns a move only when exactly one entity matched, that entity differs from the
        /// current one and it has a receipt setting. Zero or several matches keep the given result,
        /// so an ambiguous search never moves the document.
        /// </summary>
        private DadosDeValidacao ValidarInscricaoEstadual(Entidade entidade, DadosDeValidacao dadosDeValidacao, List<CompanySource> entidades)
        {
            if (entidades.Count > 1)
                return dadosDeValidacao;

            //Encontrar a entidade
            var ent = entidades.FirstOrDefault();

            if (ent == null)
                return dadosDeValidacao;

            var entity = ObterEntidade(ent.Id);

            if (entidade.ID == entity.ID)
                return dadosDeValidacao;

            var setting = ObterConfiguracoes(entity.ID);

            if(setting == null)
                return dadosDeValidacao;

            return new DadosDeValidacao
            {
                DeveAtualizaDocumento = true,
                Entidade = entity,
                ReceiptSetting = setting
            };
        }

        /// <summary>
        /// Returns the first candidate whose tax ID and BPLId match the invoice recipient, or null.
        /// Tax IDs are compared on their first 14 characters after NoSimbols, ignoring case. When
        /// the invoice has an IE, the candidate's TaxId2 must match it too.
        /// </summary>
        public Entidade ObterEntidadePorBplId(IXml xml, int bplId, List<CompanySource> entidades)
        {
            string cpfCnpj = String.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
            string ie = xml.DestIe;

            foreach (var item in entidades)
            {
                var delimitaCpfCnpj = string.Equals(
                    item.TaxId1.NoSimbols().MaxLength(14),
                    cpfCnpj.NoSimbols().MaxLength(14),
                    StringComparison.CurrentCultureIgnoreCase);

                var sameBplId = item.BPLId == bplId;

                if (!String.IsNullOrEmpty(ie))
                {
                    var delimitaIe = string.Equals(
                    item.TaxId2.NoSimbols(),
                    ie.NoSimbols(),
                    StringComparison.CurrentCultureIgnoreCase);

                    if (delimitaCpfCnpj && delimitaIe && sameBplId)
                        return ObterEntidade(item.Id);
                }
                else if (delimitaCpfCnpj && sameBplId)
                    return ObterEntidade(item.Id);

                // When the recipient ID has at most 11 characters after NoSimbols, the candidate's
                // TaxIdCpf is also tried on 11 characters. In this test the IE comparison applies
                // even when the invoice IE is empty.
                if (cpfCnpj.NoSimbols().Length <= 11)
                {
                    var delimitaCpf = string.Equals(
                        item.TaxIdCpf.NoSimbols().MaxLength(11),
                        cpfCnpj.NoSimbols().MaxLength(11),
                        StringComparison.CurrentCultureIgnoreCase);

                    var delimitaIE = string.Equals(
                    item.TaxId2.NoSimbols(),
                    ie.NoSimbols(),
                    StringComparison.CurrentCultureIgnoreCase);

                    if (delimitaCpf && delimitaIE && sameBplId)
                        return ObterEntidade(item.Id);
                }
            }

            return null;
        }

        /// <summary>
        /// Moves a saved document to dadosDeValidacao.Entidade and writes a history row naming
        /// origin and destination. The origin is entidadeId when positive, otherwise the document's
        /// current CompanyId; this is why AddProcNFe passes the entity it started with.
        /// </summary>
        private void AtualizarEntidade(DocReceived doc, DadosDeValidacao dadosDeValidacao, int entidadeId = 0)
        {
            var docOriginal = ObterEntidade(entidadeId > 0 ? entidadeId : doc.CompanyId);
            var docDestino = dadosDeValidacao.Entidade;

            // Reloads from storage before changing CompanyId, so unsaved in-memory changes on doc
            // are lost; callers set their own fields after this call.
            doc.GetByKey();
            doc.CompanyId = docDestino.ID;
            // Stops later downloads of the same document from running the entity validation again.
            doc.CompanyUpdate = true;
            doc.Update();

            // The message depends on whether the move came from the order's establishment, with
            // the order number included, or from the CNPJ/CPF/IE match.
            string msg = !dadosDeValidacao.AtualizarPorBplId ?
                ("Alterada Entidade do documento devido à Validação CNPJ/CPF/IE. " + $"Entidade de origem [{docOriginal.ID}] - [{docOriginal.RazaoSocial}] " + $"destino [{docDestino.ID}] - [{docDestino.RazaoSocial}].")
                : ("Alterada Entidade do documento devido à Validação por BPLId do Pedido com Número Interno: [" + dadosDeValidacao.NumeroDoPedido + "]. " + $"Entidade de origem [{docOriginal.ID}] - [{docOriginal.RazaoSocial}] " + $"destino [{docDestino.ID}] - [{docDestino.RazaoSocial}].");

            _histStore.AddHistoricBy(doc.Id, msg, doc.StatusEnum);
        }

        /// <summary>
        /// The receipt setting is keyed by the entity ID.
        /// </summary>
        private ReceiptSetting ObterConfiguracoes(int companyId)
            => DBInvOne.GetByKey<ReceiptSetting>(companyId);

        /// <summary>
        /// Downloads one invoice by key for the given entity, whether or not it is already stored,
        /// and returns it in the response. With 138, the batch goes through AddPorSchema in key
        /// mode, so an existing full document is returned as it is. Any other status returns the
        /// blank document marked DocNotFoundSefaz. Errors are returned in the response rather than
        /// thrown.
        /// </summary>
        public RetornoDaConsultaDfe ObterDocumentoDoManifesto(Entidade entidade, string chaveNfe)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();

            try
            {
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                Log.InfoFormat($"Download do documento autorizado [{chaveNfe}].");

                var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(entidade.ID);

                var requisicaoDaDistribuicaoDfe = ObterRequisicaoDaNfe(receiptSetting, entidade, certificado, chaveNfe);
                var retornoDaRequisicao = _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);

                if (retornoDaRequisicao.cStat == 138)
                {
                    // First() takes the result for the first full invoice, then NF3e, then
                    // summary. When the list is empty, for example when only events came back,
                    // First throws and the catch takes over.
                    docReceived = AddPorSchema(
                        receiptSetting,
                        retornoDaRequisicao,
                        entidade,
                        String.Empty,
                        true
                    )
                    .First();

                    // A blank result, such as one for a recipient mismatch, is filled with the
                    // entity, key and downloaded XML so the caller still gets the content; Add is
                    // not called for it here.
                    if (String.IsNullOrEmpty(docReceived.KeyNfe))
                    {
                        docReceived.CompanyId = entidade.ID;
                        docReceived.KeyNfe = chaveNfe;
                        docReceived.XmlFile = retornoDaRequisicao.docZip.First().ArquivoDescompactado.ZipStr();
                    }
                }

                // History is not written here (last argument false). The status is kept for a
                // found document and set to DocNotFoundSefaz otherwise.
                UpdateStatus(
                    docReceived,
                    retornoDaRequisicao.cStat == 138 ? docReceived.StatusEnum : DocReceivedStatusEnum.DocNotFoundSefaz,
                    retornoDaRequisicao.xMotivo,
                    String.Empty,
                    DocReceivedEventEnum.DowloadChNfe,
                    retornoDaRequisicao.XmlEnvio,
                    retornoDaRequisicao.XmlRetorno,
                    false);

                VerificarRestricoesAutomaticas(
                docReceived,
                String.Empty,
                docReceived.XmlFile.UnZipStr());
            }
            catch (Exception exception)
            {
                Log.Error("Erro ao obter o documento do manifesto.\n" + exception.Message, exception);

                // History is written only for a document that already has a stored Id.
                if (docReceived != null && docReceived.Id > 0)
                {
                    UpdateStatus(
                        docReceived,
                        docReceived.StatusEnum,
                        exception.Message,
                        String.Empty,
                        DocReceivedEventEnum.DowloadChNfe,
                        String.Empty,
                        String.Empty,
                        true);
                }

                return new RetornoDaConsultaDfe
                {
                    Erro = true,
                    Menssagem = String.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia, exception.Message),
                    DocReceived = docReceived
                };
            }

            return new RetornoDaConsultaDfe
            {
                Erro = false,
                Menssagem = String.Format("[{0}] - [{1}]\nOperação Finalizada!", entidade.ID, entidade.NomeFantasia),
                DocReceived = docReceived
            };
        }

        /// <summary>
        /// Certificate and settings come from the document's company; ObterDocumentoSefazLote does
        /// the same for an entity given by the caller.
        /// </summary>
        private RetornoDistribuicaoDfe ObterDocumentoSefaz(DocReceived doc)
        {
            var entidade = ObterEntidade(doc.CompanyId);
            var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

            Log.InfoFormat($"Download do documento autorizado [{doc.KeyNfe}].");

            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId);

            var requisicaoDaDistribuicaoDfe = ObterRequisicaoDaNfe(receiptSetting, entidade, certificado, doc.KeyNfe);
            return _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);
        }

        private RetornoDistribuicaoDfe ObterDocumentoSefazLote(DocReceived doc, Entidade entidade)
        {
            var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

            Log.InfoFormat($"Download do documento autorizado [{doc.KeyNfe}].");

            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(entidade.ID);
            var requisicaoDaDistribuicaoDfe = ObterRequisicaoDaNfe(receiptSetting, entidade, certificado, doc.KeyNfe);
            return _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);
        }

        /// <summary>
        /// Splits the batch by schema and processes full NF-e and NF3e documents, then summaries,
        /// then events. Events run last so that a cancellation event can find a document added
        /// earlier in the same batch. The returned list holds one entry per full document and
        /// summary, blanks included; event results are not added to it. Any failure is logged and
        /// rethrown as a new exception carrying the same message.
        /// </summary>
        private List<DocReceived> AddPorSchema(ReceiptSetting receiptSetting, RetornoDistribuicaoDfe retornoDaRequisicao, Entidade entidade, String cdNsu, bool consultaChave = false)
        {
            var docs = new List<DocReceived>();

            try
            {
                // Schema names are matched exactly; schemas not listed here, such as resEvento,
                // are not processed by this method.
                var nfes = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procNFe_v4.00.xsd")).ToList();
                var nf3e = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procNF3e_v1.00.xsd")).ToList();
                var resumo = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("resNFe_v1.01.xsd")).ToList();
                var eventos = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procEventoNFe_v1.00.xsd")).ToList();

                var nfesComSchemaProcNfe = nfes.Select(nfe => AddProcNFe(receiptSetting, nfe, retornoDaRequisicao, entidade, cdNsu, consultaChave)).ToList();
                docs.AddRange(nfesComSchemaProcNfe);

                // NF3e documents use the same handler as NF-e, so they are stored with XmlTypeEnum
                // Nfe400.
                var cteComSchemaProcNf3e = nf3e.Select(nfe => AddProcNFe(receiptSetting, nfe, retornoDaRequisicao, entidade, cdNsu, consultaChave)).ToList();
                docs.AddRange(cteComSchemaProcNf3e);

                var nfesComSchemaResNFe = resumo.Select(nfe => AddResNfe(receiptSetting, nfe, retornoDaRequisicao, entidade, cdNsu)).ToList();
                docs.AddRange(nfesComSchemaResNFe);

                var nfesComSchemaProcEventoNfe = eventos.Select(nfe => AddProcEvento(nfe, entidade, cdNsu, retornoDaRequisicao, receiptSetting)).ToList();
            }
            catch (Exception exception)
            {
                var msg = "Erro ao adicionar por schema.\n" + exception.Message;
                Log.Error(msg, exception);

                throw new Exception(msg);
            }

            return docs;
        }

        /// <summary>
        /// Finds the stored document for the event's key and environment and applies the event to
        /// it; returns the blank document when the key is unknown.
        /// </summary>
        private DocReceived AddProcEvento(ArquivoZipDaNfe docZip, Entidade entidade, string cdNsu, RetornoDistribuicaoDfe retornoDaRequisicao, ReceiptSetting receiptSetting)
        {
            var xmlString = docZip.ArquivoDescompactado.Replace("|", "");

            var xml = _xmlService.GetXml(xmlString);
            var doc = ObterDocumentoPorChave(xml.ChNFe, xml.TpAmb);

            if (string.IsNullOrEmpty(doc.KeyNfe))
                return doc;

            AtualizarPorEvento(doc, cdNsu, xmlString, retornoDaRequisicao, xml, receiptSetting);

            return doc;
        }

        /// <summary>
        /// Only cancellation events change anything, and only once. A document already Canceled
        /// returns early, so a repeated event neither writes history again nor cancels again
        /// downstream.
        /// </summary>
        private void AtualizarPorEvento(DocReceived docReceived, string cdNsu, string xmlRetorno, RetornoDistribuicaoDfe retornoDaRequisicao, IXml evento, ReceiptSetting receiptSetting)
        {
            if (docReceived.StatusEnum == DocReceivedStatusEnum.Canceled)
                return;

            if (!evento.TipoEvento.Equals(EVENTO_CANCELAMENTO))
                return;

            // The same fixed SefazId as the 650 case in CienciaDaEmissao. The event XML is stored
            // as the reply in history.
            docReceived.SefazId = "101";
            UpdateStatus(
                docReceived,
                DocReceivedStatusEnum.Canceled,
                "NF-e Cancelada na Sefaz.",
                cdNsu,
                DocReceivedEventEnum.DowloadNsu,
                retornoDaRequisicao.XmlEnvio,
                xmlRetorno,
                true);

            // The downstream cancellation runs only when DeveCanelarNfeNoSapViaEventoSefaz is on,
            // and after the Canceled status has already been saved.
            if (!receiptSetting.DeveCanelarNfeNoSapViaEventoSefaz)
                return;

            _servicoDeCancelamentoDfe.CancelarNfeNoSap(docReceived, false);

        }

        /// <summary>
        /// Adds a full invoice from the batch or completes a stored summary. A blank document comes
        /// back when the recipient is not this entity, or when the key already exists as a full
        /// document outside key mode. For a new document, ValidarEntidade may replace the entity
        /// and its settings before the row is built.
        /// </summary>
        private DocReceived AddProcNFe(ReceiptSetting receiptSetting, ArquivoZipDaNfe docZip, RetornoDistribuicaoDfe retornoDaRequisicao, Entidade entidade, String cdNsu, bool consultaChave = false)
        {
            // Kept because entidade may be replaced below; AtualizarEntidade needs the entity the
            // batch was requested for as the origin.
            var entityId = entidade.ID;
            var xmlString = docZip.ArquivoDescompactado.Replace("|", "");

            var xml = _xmlService.GetXml(xmlString);

            if (!ValidarEntidadeDestinatario(entidade, xml))
                return DBInvOne.CreateObject<DocReceived>();

            // The duplicate check uses the key and the environment written in the invoice itself.
            var existeDocumento = ObterDocumentoPorChave(xml, xml.TpAmb.To<short>());

            if (!String.IsNullOrEmpty(existeDocumento.KeyNfe))
            {
                // A stored summary is completed in place rather than added a second time.
                if (existeDocumento.XmlTypeEnum == XmlTypeEnum.ResNfe400)
                {
                    AtualizarDocumento(xml, existeDocumento, xmlString, receiptSetting, cdNsu, docZip);
                    return existeDocumento;
                }
                
                // Outside key mode, an existing full document yields a blank, so a repeated batch
                // does not report it again.
                return consultaChave
                    ? existeDocumento
                    : DBInvOne.CreateObject<DocReceived>();
            }

            // existeDocumento is the blank returned by the lookup. When its Id is not positive,
            // the order step of ValidarEntidade fills its company and type; the row added below is
            // a separate object.
            var dadosDeValidacao = ValidarEntidade(xml, entidade, existeDocumento, receiptSetting);
            if (dadosDeValidacao.DeveAtualizaDocumento)
            {
                entidade = dadosDeValidacao.Entidade;
                receiptSetting = dadosDeValidacao.ReceiptSetting;
            }

            // Built from the chosen entity's setting, so type and draft flag follow the
            // destination entity before ObterDocProc refines them.
            var docReceived = ObterDocReceived(receiptSetting);

            var cnpjOrCpf = String.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
            var docProc = ObterDocProc(receiptSetting, xml, InOrOutEnum.Entrada);

            docReceived.IsDraft = docProc.Draft;
            docReceived.DocTypeId = docProc.DocType.To<int>();
            docReceived.KeyNfe = xml.ChNFe;
            docReceived.CompanyId = entidade.ID;
            docReceived.ImportSource = ImportSourceEnum.Sefaz;
            docReceived.Serial = xml.Nf;
            docReceived.Serie = xml.SeriesStr;
            docReceived.Modelo = xml.Model.To<string>();
            docReceived.Comments = (xml.InfAdFisco + "\n" + xml.InfCpl).MaxLength(4000).SafeTrim();
            docReceived.DateAdd = DateTime.Now;
            docReceived.DateReceived = xml.DhEmi;
            docReceived.DocDateReceived = xml.DhRecbto;
            docReceived.TaxId = FormatarCpfCnpj(cnpjOrCpf);
            docReceived.DocTotal = xml.TotalNf;
            docReceived.ProtocolNumber = xml.Prot;
            docReceived.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
            // The environment comes from the response tpAmb: 1 means production, any other value
            // homologation.
            docReceived.EnvironmentEnum = retornoDaRequisicao.tpAmb == 1 ? ProcessEnviromentEnum.Production : ProcessEnviromentEnum.Homologation;
            docReceived.SefazId = retornoDaRequisicao.cStat.To<string>();
            docReceived.XmlFile = docZip.ArquivoDescompactado.ZipStr();
            docReceived.XmlTypeEnum = XmlTypeEnum.Nfe400;
            docReceived.IsDocDate = docProc.IsDocDate;
            docReceived.CodigoNsu = docZip.NSU;
            docReceived.NatOp = String.IsNullOrEmpty(xml.NatOp) ? String.Empty : xml.NatOp.MaxLength(100);
            docReceived.IsOutput = false;
            docReceived.Cfop = string.IsNullOrEmpty(xml.Cfop) ? String.Empty : xml.Cfop;
            // New documents are marked for automatic confirmation; ConfirmacaoDaOperacao clears
            // the flag for imported documents.
            docReceived.EnvioConfirmacaoAuto = true;
            docReceived.UFEmitente = xml?.EmitterUf;
            PreencherTransportadoraDoXml(xml, docReceived);

            var histMsg = AtualizarParceiro(docReceived, receiptSetting, ObterCamposDeUsuarios(xml));
            _importDocumentService.AtualizarParceioDoXml(docReceived, xml);
            
            // Runs before Add. When ValidExistDocPorCfop is on and the company database already
            // holds this key, the row is saved directly as Imported with its DocEntry, DocNum and
            // partner.
            VincularDocumentoExistente(receiptSetting, docReceived);
            // Add comes first so the document has an Id; IncludeDocument is decided afterwards and
            // saved with a second Update.
            docReceived.Add();
            docReceived.IncludeDocument = _importDocumentService.DeveInserirDocumento(docReceived, receiptSetting);
            docReceived.Update();

            AddHistoricoEvento(docReceived, "O documento xml recebido com sucesso." + "\n" + histMsg, DocReceivedEventEnum.DowloadNsu, cdNsu, retornoDaRequisicao.XmlEnvio, xmlString);

            Log.InfoFormat($"O arquivo com a chave [{xml.ChNFe}] foi adicionado aos documentos recebidos");

            // Only moves based on the order's establishment go through AtualizarEntidade, which
            // sets CompanyUpdate and writes the move to history. A move from the CNPJ/CPF/IE match
            // is already in CompanyId above, without that history row.
            if (dadosDeValidacao.DeveAtualizaDocumento && dadosDeValidacao.AtualizarPorBplId)
                AtualizarEntidade(docReceived, dadosDeValidacao, entityId);

            // Disk copies and item registration run only after the row is stored, because each of
            // them needs the document's Id or CompanyId.
            SalvarXlmNoDisco(docReceived);
            SalvarPdfNoDisco(docReceived);
            CadastrarItensAutomaticamente(docReceived, receiptSetting);

            return docReceived;
        }

        /// <summary>
        /// Turns a stored summary into a full document. Steps: optional entity move, processing
        /// settings, header fields, due date, freight, carrier, partner, then status, restrictions,
        /// history, disk copies and items. The order matches the refresh in
        /// ObterDocumentoDoManifesto.
        /// </summary>
        private void AtualizarDocumento(IXml xmlDoc, DocReceived doc, string xmlString, ReceiptSetting receiptSetting, string cdNsu, ArquivoZipDaNfe docZip)
        {
            if (!doc.CompanyUpdate)
            {
                var entidadePadrao = ObterEntidade(receiptSetting.EntityId);
                var dadosDeValidacao = ValidarEntidade(xmlDoc, entidadePadrao, doc, receiptSetting);
                if (dadosDeValidacao.DeveAtualizaDocumento)
                {
                    AtualizarEntidade(doc, dadosDeValidacao, 0);
                    receiptSetting = dadosDeValidacao.ReceiptSetting;
                }
            }

            // Assigned after the possible AtualizarEntidade call, whose reload would otherwise
            // discard it.
            doc.XmlFile = docZip.ArquivoDescompactado.ZipStr();
            var docProc = ObterDocProc(receiptSetting, xmlDoc, InOrOutEnum.Entrada);
            doc.IsDocDate = docProc.IsDocDate;
            doc.IncludeDocument = _importDocumentService.DeveInserirDocumento(doc, receiptSetting);
            doc.Modelo = xmlDoc.Model.To<string>();
            doc.Comments = (xmlDoc.InfAdFisco + "\n" + xmlDoc.InfCpl).MaxLength(4000).SafeTrim();
            doc.Serial = xmlDoc.Nf;
            doc.Serie = xmlDoc.SeriesStr;
            doc.IsDraft = docProc.Draft;
            doc.DocTypeId = docProc.DocType.To<int>();
            doc.XmlTypeEnum = xmlDoc.XmlType;
            doc.CodigoNsu = docZip.NSU;
            doc.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
            doc.NatOp = String.IsNullOrEmpty(xmlDoc.NatOp) ? String.Empty : xmlDoc.NatOp.MaxLength(100);
            doc.Cfop = string.IsNullOrEmpty(xmlDoc.Cfop) ? String.Empty : xmlDoc.Cfop;

            // Due date, freight mode and freight value are filled only on this upgrade path, not
            // for documents added directly by AddProcNFe.
            PreencherDataDeVencimento(xmlDoc, doc);
            PreencherModalidadeDoFrete(xmlDoc, doc);
            PreencherValorDoFrete(xmlDoc, doc);
            PreencherTransportadoraDoXml(xmlDoc, doc);
            var histMsg = AtualizarParceiro(doc, receiptSetting, ObterCamposDeUsuarios(xmlDoc));
            _importDocumentService.AtualizarParceioDoXml(doc, xmlDoc);

            // Written with an empty message and the batch NSU; the invoice XML is stored as the
            // reply.
            UpdateStatus(
                doc,
                DocReceivedStatusEnum.DocFoundSefaz,
                String.Empty,
                cdNsu,
                DocReceivedEventEnum.DowloadNsu,
                String.Empty,
                doc.XmlFile.UnZipStr(),
                true);

            VerificarRestricoesAutomaticas(
                doc,
                String.Empty,
                doc.XmlFile.UnZipStr());

            _histStore.AddHistoricBy(doc.Id, histMsg, doc.StatusEnum);

            SalvarXlmNoDisco(doc);
            SalvarPdfNoDisco(doc);
            CadastrarItensAutomaticamente(doc, receiptSetting);
        }

        /// <summary>
        /// Takes the earliest dVenc of the billing entries by string comparison, which matches date
        /// order for same-width year-month-day text. An unparsable value leaves DataDeVencimento as
        /// it was.
        /// </summary>
        private static void PreencherDataDeVencimento(IXml xml, DocReceived docReceived)
        {
            var possuiDataDeVencimento = xml.Cob != null && xml.Cob.Any();
            if (possuiDataDeVencimento)
            {
                var datas = xml.Cob.Min(c => c.dVenc);
                if (DateTime.TryParse(datas, out DateTime data))
                {
                    docReceived.DataDeVencimento = data;
                }
            }
        }

        /// <summary>
        /// Stores the freight mode code followed by its description. Example: ModFrete 1 with a
        /// TipoFrete description "X" gives "1 - X"; with no matching TipoFrete row it gives "1 - ".
        /// </summary>
        private static void PreencherModalidadeDoFrete(IXml xml, DocReceived docReceived)
        {
            if (xml == null || docReceived == null)
                return;

            var descricao = ObterDescricaoTipoFrete(xml.ModFrete);
            docReceived.ModalidadeFrete = string.Format("{0}{1}", xml.ModFrete, descricao);
        }

        /// <summary>
        /// Loads every TipoFrete row on each call and matches by ID.
        /// </summary>
        private static string ObterDescricaoTipoFrete(int modFrete)
        {
            var tipoFrete = DBInvOne
                .GetAll<TipoFrete>()
                .FirstOrDefault(c => (int)c.ID == modFrete);

            return $" - {tipoFrete?.Description}";
        }

        /// <summary>
        /// Reads vFrete from the ICMSTot group with invariant culture, so "12.50" gives 12.50. A
        /// missing element gives 0, and a malformed one throws to the caller.
        /// </summary>
        private static void PreencherValorDoFrete(IXml xml, DocReceived docReceived)
        {
            var docXml = XDocument.Parse(xml.XmlString);
            var xmlns = XNamespace.Get("http://www.portalfiscal.inf.br/nfe");
            var vFreteString = docXml.Descendants(xmlns + "ICMSTot").Elements(xmlns + "vFrete").FirstOrDefault()?.Value ?? "0.00";
            docReceived.ValorFrete = decimal.Parse(vFreteString, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills the carrier name and CNPJ/CPF from the first transporta element that has a name or
        /// a tax ID, falling back to any transporta element. Elements are matched by local name, so
        /// the namespace does not matter. Parse errors are swallowed and leave the carrier fields
        /// untouched.
        /// </summary>
        private static void PreencherTransportadoraDoXml(IXml xml, DocReceived docReceived)
        {
            if (xml == null || xml.XmlString == null || docReceived == null)
                return;

            try
            {
                var xDoc = System.Xml.Linq.XDocument.Parse(xml.XmlString);
                var transporta = xDoc.Descendants().FirstOrDefault(e => e.Name.LocalName == "transporta" && (e.Descendants().Any(x => x.Name.LocalName == "xNome") ||
                                                                                                             e.Descendants().Any(x => x.Name.LocalName == "CNPJ") ||
                                                                                                             e.Descendants().Any(x => x.Name.LocalName == "CPF")));
                if (transporta == null)
                    transporta = xDoc.Descendants().FirstOrDefault(e => e.Name.LocalName == "transporta");

                if (transporta == null)
                    return;

                string xNome = transporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "xNome")?.Value;
                string cnpj = transporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "CNPJ")?.Value;
                string cpf = transporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "CPF")?.Value;

                // A CNPJ wins over a CPF when it is not blank; the name is cut to 250 characters
                // and the tax ID to 20.
                string doc = !string.IsNullOrWhiteSpace(cnpj) ? cnpj : cpf;

                docReceived.Transportadora = xNome?.MaxLength(250).SafeTrim() ?? string.Empty;
                docReceived.CnpjCpfTransportadora = doc?.MaxLength(20).SafeTrim() ?? string.Empty;
            }
            catch
            {
                return;
            }
        }


        /// <summary>
        /// Applies the active automatic restrictions for the document's company and type, partner
        /// first and then items. Each one that fires sets TipoRestricao and StatusRestricao and
        /// moves the document to Error with a history row.
        /// </summary>
        private void VerificarRestricoesAutomaticas(DocReceived docReceived, string xmlEnvio, string xmlRetorno)
        {
            var receiptSetting = ObterConfiguracoes(docReceived.CompanyId);
            var restricao = DBInvOne.CreateObject<Restricao.Restricao>();

            VerificarRestricaoDeParceiroDeNegocio(docReceived, xmlEnvio, xmlRetorno, restricao);

            VerificarRestricaoDeItem(docReceived, xmlEnvio, xmlRetorno, receiptSetting, restricao);
        }
        /// <summary>
        /// Only the first active item restriction is considered. It fires when any XML line was
        /// matched to no item (FoundBy None).
        /// </summary>
        private void VerificarRestricaoDeItem(DocReceived docReceived, string xmlEnvio, string xmlRetorno, ReceiptSetting receiptSetting, Restricao.Restricao restricao)
        {
            var restricaoDoItem = restricao.ObterRestricoesAutomaticasDoItemAtivas(docReceived.CompanyId, docReceived.DocTypeId).FirstOrDefault();

            if (restricaoDoItem == null)
                return;

            var possuiLinhaSemItem = _importDocumentService.ObterLinhasDoXmlComVerificacao(docReceived, receiptSetting).Any(c => c.FoundBy == FoundByEnum.None);
            if (possuiLinhaSemItem)
            {
                docReceived.TipoRestricao = restricaoDoItem.TipoRegra;
                docReceived.StatusRestricao = restricaoDoItem.ID;
                UpdateStatus(
                    docReceived,
                    DocReceivedStatusEnum.Error,
                    "Restrição - Item não foi encontrado.",
                    String.Empty,
                    DocReceivedEventEnum.DowloadNsu,
                    xmlEnvio,
                    xmlRetorno,
                    true);
            }
        }

        /// <summary>
        /// Only the first active partner restriction is considered. It fires when the document has
        /// no CardCode.
        /// </summary>
        private void VerificarRestricaoDeParceiroDeNegocio(DocReceived docReceived, string xmlEnvio, string xmlRetorno, Restricao.Restricao restricao)
        {
            var restricaoDeParceiro = restricao.ObterRestricoesAutomaticasDoParceiroAtivas(docReceived.CompanyId, docReceived.DocTypeId).FirstOrDefault();
            if (restricaoDeParceiro == null)
                return;

            if (String.IsNullOrEmpty(docReceived.CardCode))
            {
                docReceived.TipoRestricao = restricaoDeParceiro.TipoRegra;
                docReceived.StatusRestricao = restricaoDeParceiro.ID;

                UpdateStatus(
                    docReceived,
                    DocReceivedStatusEnum.Error,
                    "Restrição - Parceiro não foi encontrado.",
                    String.Empty,
                    DocReceivedEventEnum.DowloadNsu,
                    xmlEnvio,
                    xmlRetorno,
                    true);
            }
        }


        /// <summary>
        /// Adds a summary as a PendingManifest document, or returns a blank when the key already
        /// exists. The note number comes from the key and the model is fixed to MDELO_NFE. Unlike
        /// AddProcNFe, there is no recipient check, no entity validation, no disk copy and no item
        /// registration.
        /// </summary>
        private DocReceived AddResNfe(ReceiptSetting receiptSetting, ArquivoZipDaNfe docZip, RetornoDistribuicaoDfe retornoDaRequisicao, Entidade entidade, String cdNsu)
        {
            var xmlString = docZip.ArquivoDescompactado.Replace("|", "");

            var xml = _xmlService.GetXml(xmlString);
            var numeroDaNota = ObterNumeroDaNotaPelaChave(xml.ChNFe);
            // The duplicate check uses the configured environment, whereas AddProcNFe uses the
            // environment written in the XML.
            var doc = ObterDocumentoPorChave(xml, receiptSetting.AmbienteDfeSefaz.To<short>());

            if (!String.IsNullOrEmpty(doc.KeyNfe))
                return DBInvOne.CreateObject<DocReceived>();

            var docReceived = ObterDocReceived(receiptSetting);

            var cpfCnpj = String.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
            docReceived.KeyNfe = xml.ChNFe;
            docReceived.CompanyId = entidade.ID;
            docReceived.ImportSource = ImportSourceEnum.Sefaz;
            docReceived.Modelo = MDELO_NFE;
            docReceived.Comments = (xml.InfAdFisco + "\n" + xml.InfCpl).MaxLength(4000).SafeTrim();
            docReceived.Serial = numeroDaNota;
            docReceived.Serie = xml.SeriesStr;
            docReceived.DateAdd = DateTime.Now;
            docReceived.DateReceived = xml.DhEmi;
            docReceived.DocDateReceived = xml.DhRecbto;
            docReceived.TaxId = FormatarCpfCnpj(cpfCnpj);
            docReceived.DocTotal = xml.TotalNf;
            docReceived.ProtocolNumber = xml.Prot;
            // Summaries start as PendingManifest; VincularDocumentoExistente below may still turn
            // this into Imported.
            docReceived.StatusEnum = DocReceivedStatusEnum.PendingManifest;
            docReceived.EnvironmentEnum = retornoDaRequisicao.tpAmb == 1 ? ProcessEnviromentEnum.Production : ProcessEnviromentEnum.Homologation;
            docReceived.SefazId = retornoDaRequisicao.cStat.To<string>();
            docReceived.XmlFile = docZip.ArquivoDescompactado.ZipStr();
            docReceived.XmlTypeEnum = xml.XmlType;
            docReceived.CodigoNsu = docZip.NSU;
            docReceived.IsOutput = false;
            docReceived.EnvioConfirmacaoAuto = true;
            PreencherTransportadoraDoXml(xml, docReceived);
            var histMsg = AtualizarParceiro(docReceived, receiptSetting, ObterCamposDeUsuarios(xml));

            VincularDocumentoExistente(receiptSetting, docReceived);
            docReceived.Add();

            AddHistoricoEvento(docReceived, "O documento xml recebido com sucesso." + "\n" + histMsg, DocReceivedEventEnum.DowloadNsu, cdNsu, retornoDaRequisicao.XmlEnvio, xmlString);

            return docReceived;
        }

        /// <summary>
        /// When ValidExistDocPorCfop is on and the company database already holds a document for
        /// this key, copies its numbers, partner and posting date onto docReceived and sets
        /// Imported. Callers rely only on these changes to docReceived.
        /// </summary>
        private DocReceivedStatusEnum VincularDocumentoExistente(ReceiptSetting setting, DocReceived docReceived)
        {
            var statusEnum = DocReceivedStatusEnum.Received;

            if (NaoValidarExistenciaDeDocumentoDeMarketing(setting))
                return statusEnum;

            var company = _companyService.GetByKey(docReceived.CompanyId);
            var documento = _docService.ObterDocumentoIdPorChave(docReceived, company);
            // A DocEntry of 0 or below means no matching document was found.
            if (documento.DocEntry <= 0)
                return statusEnum;

            docReceived.DocNum = documento.DocNum;
            docReceived.DocEntry = documento.DocEntry;
            docReceived.CardCode = documento.CardCode;
            docReceived.CardName = documento.CardName;
            docReceived.DataDeLancamentoSap = documento.DocDate;
            docReceived.StatusEnum = DocReceivedStatusEnum.Imported;

            return statusEnum;
        }

        private static bool NaoValidarExistenciaDeDocumentoDeMarketing(ReceiptSetting setting)
            => !setting.ValidExistDocPorCfop;

        /// <summary>
        /// Collects the XML's indFinal and recipient IE indicator as user fields for partner
        /// registration; empty values are left out.
        /// </summary>
        private List<ReceiptSettingUserField> ObterCamposDeUsuarios(IXml xml)
        {
            var userFields = new List<ReceiptSettingUserField>();

            if (!String.IsNullOrEmpty(xml.indFinal))
                userFields.Add(new ReceiptSettingUserField
                {
                    UserFieldName = "TX_IndFinal",
                    UserFieldValue = xml.indFinal,
                });

            if (!String.IsNullOrEmpty(xml.DestIndIe))
                userFields.Add(new ReceiptSettingUserField
                {
                    UserFieldName = "TX_IndIEDest",
                    UserFieldValue = xml.DestIndIe,
                });

            return userFields;
        }

        /// <summary>
        /// Checks that the invoice is addressed to the entity. The CNPJ is compared when present,
        /// otherwise the CPF, both after NoSimbols. An invoice with neither is rejected. Example: a
        /// CNPJ recipient is never compared by CPF, even when the entity has one.
        /// </summary>
        private bool ValidarEntidadeDestinatario(Entidade entidade, IXml docXml)
        {
            if (!String.IsNullOrEmpty(docXml.DestCnpj))
            {
                if (!docXml.DestCnpj.NoSimbols().Equals(entidade.CNPJ.NoSimbols()))
                    return false;
            }
            else if (!String.IsNullOrEmpty(docXml.DestCpf))
            {
                if (!docXml.DestCpf.NoSimbols().Equals(entidade.CPF.NoSimbols()))
                    return false;
            }
            else if (String.IsNullOrEmpty(docXml.DestCnpj) && String.IsNullOrEmpty(docXml.DestCpf))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes nine characters from index 25 of the key and drops leading zeros by converting to
        /// int and back. Example: "000001234" at that position gives "1234". A key shorter than 34
        /// characters throws.
        /// </summary>
        private string ObterNumeroDaNotaPelaChave(string chaveNfe)
        {
            if (!String.IsNullOrEmpty(chaveNfe))
            {
                return chaveNfe.Substring(25, 9).To<int>().To<String>();
            }

            return String.Empty;
        }

        /// <summary>
        /// Chooses document type and draft flag in three layers. The service default comes first.
        /// It is replaced by the inbound settings when the setting belongs to an entity and
        /// DocInEnabled is on. When DocInByCfopEnabled is on, it is replaced again by the first
        /// CFOP row of the given direction whose Cfop equals the XML Cfop with "Item" removed.
        /// </summary>
        private ReceiptSettingCfop ObterDocProc(ReceiptSetting receiptSetting, IXml iXml, InOrOutEnum inOrOut)
        {
            // Definit o tipo de Documento e Draft de acordo com a configuração
            var docProc = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oPurchaseInvoices,
                Draft = receiptSetting.DocDraftService,
            };

            if (receiptSetting.EntityId != 0)
            {
                if (receiptSetting.DocInEnabled)
                {
                    docProc = new ReceiptSettingCfop
                    {
                        DocTypeId = receiptSetting.DocInDocTypeId,
                        Draft = receiptSetting.DocInDraft,
                        UsageId = receiptSetting.DocInUsageId,
                        WhsCode = receiptSetting.DocInWhsCode
                    };
                }
            }

            if (!receiptSetting.DocInByCfopEnabled)
                return docProc;

            foreach (var cfop in receiptSetting.Cfops.Where(c => c.InOrOutEnum == inOrOut))
            {
                // The matching row is returned as it is, so all of its own fields replace the
                // defaults chosen above.
                if (iXml.Cfop.Replace("Item", "") == cfop.Cfop)
                {
                    // Realizar o pareameto entre o cfop nas configurações de recebimento e o cfop
                    return cfop;
                }
            }

            return docProc;
        }

        /// <summary>
        /// Creates an unsaved DocReceived with type and draft flag from the settings, without the
        /// CFOP step of ObterDocProc; AddProcNFe overwrites both fields afterwards.
        /// </summary>
        private DocReceived ObterDocReceived(ReceiptSetting receiptSetting)
        {
            var docProc = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oPurchaseInvoices,
                Draft = receiptSetting.DocDraftService,
            };
            if (receiptSetting.EntityId != 0)
            {
                if (receiptSetting.DocInEnabled)
                {
                    docProc = new ReceiptSettingCfop
                    {
                        DocTypeId = receiptSetting.DocInDocTypeId,
                        Draft = receiptSetting.DocInDraft,
                    };
                }
            }

            var docReceived = DBInvOne.CreateObject<DocReceived>();
            docReceived.DocTypeId = docProc.DocTypeId;
            docReceived.IsDraft = docProc.Draft;

            return docReceived;
        }

        /// <summary>
        /// Registers the document's items only for stored NF-e 4.00 documents, when item inclusion
        /// is enabled and the manual-registration flag for that direction is off. Errors are logged
        /// and never reach the caller.
        /// </summary>
        private void CadastrarItensAutomaticamente(DocReceived doc, ReceiptSetting receiptSetting)
        {
            try
            {
                if (doc == null || doc.Id <= 0)
                    return;

                if (doc.XmlTypeEnum != XmlTypeEnum.Nfe400)
                    return;

                var habilitarInclusaoItem = doc.IsOutput
                    ? receiptSetting.HabilitarInclusaoItemSaida
                    : receiptSetting.HabilitarInclusaoItemEntrada;

                var cadastrarItemAutomatico = doc.IsOutput
                    ? receiptSetting.CadastrarItemManualSaida
                    : receiptSetting.CadastrarItemManualEntrada;

                // Example: inbound inclusion on and CadastrarItemManualEntrada off registers the
                // items. With the manual flag on, or inclusion off, the method returns without
                // doing anything.
                if (!habilitarInclusaoItem || cadastrarItemAutomatico)
                    return;
                _importDocumentService.CadastrarItem(doc, false);
            }
            catch (Exception ex)
            {
                Log.Error("Não foi possível cadastrar os itens do documento " + doc?.KeyNfe + " automaticamente. Erro: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the history text for the partner result; CardCode and CardName are changed on
        /// doc but not saved here.
        /// </summary>
        public string AtualizarParceiro(DocReceived doc, ReceiptSetting receiptSetting, List<ReceiptSettingUserField> campos)
        {
            var company = _companyService.GetByKey(doc.CompanyId);
            return TrySetPartner(company, doc, receiptSetting, campos) ?
                "O parceiro de negócio foi encontrado." : "Não foi encontrado o parceiro de negócio no banco de dados.";
        }

        /// <summary>
        /// Sets CardCode and CardName from the partner found by tax ID, or by name for
        /// import/export documents. When none is found and CadastrarPnXmlAutomatico is on for an
        /// NF-e 4.00 document, the emitter is registered and looked up again by tax ID. Returns
        /// false, with both fields cleared, when still nothing is found.
        /// </summary>
        public bool TrySetPartner(CompanySource company, DocReceived doc, ReceiptSetting receiptSetting, List<ReceiptSettingUserField> campos)
        {
            var partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(doc), doc.TaxId);

            // For import/export documents the tax-ID result is discarded and the partner is
            // searched by CardName instead.
            if (doc.ImportOrExport)
                partner = _partnerService.GetPartnerByName(company.CompanyDb, GetCardType(doc), doc.CardName);

            var existPartner = partner != null;
            if (!existPartner && receiptSetting.CadastrarPnXmlAutomatico && doc.XmlTypeEnum == XmlTypeEnum.Nfe400)
            {
                var emitter = _importDocumentService.GetEmitterBy(doc);
                var inOrOut = InOrOutEnum.Entrada;
                try
                {
                    _partnerService.AddPatnerBussiness(company, emitter, inOrOut, campos);
                }
                catch (Exception ex)
                {
                    // A registration failure is only logged; the lookup below decides the outcome.
                    Log.ErrorFormat("Não foi possível cadastrar novo parceiro. Erro: " + ex.Message, ex);
                }

                partner = _partnerService.GetPartnerBy(company.CompanyDb, GetCardType(doc), doc.TaxId);

                existPartner = partner != null;
                if (existPartner)
                {
                    Log.InfoFormat("O parceiro de negócio " + partner?.CardFName + " com CNPJ/CPF " + doc?.TaxId + " foi cadastrado com sucesso!");
                }
            }

            if (!existPartner)
            {
                doc.CardCode = string.Empty;
                doc.CardName = string.Empty;
                return false;
            }

            doc.CardCode = partner.CardCode;
            doc.CardName = partner.CardName;
            return true;
        }

        /// <summary>
        /// The card type follows from the document type stored in DocTypeId.
        /// </summary>
        public eCardType GetCardType(DocReceived docReceived)
            => DocumentObjectType.GetCardTypeBy((eDocumentObjectType)docReceived.DocTypeId);

        /// <summary>
        /// Builds a dist_NSU request from the stored NSU with the entity's certificate. CnpjOrCpf
        /// is "CPF" when the entity has a CPF, otherwise "CNPJ". cUF and cUFAutor both come from
        /// the entity's UF, and First throws when that UF is not in the table.
        /// </summary>
        private RequisicaoDaDistribuicaoDfe ObterRequisicaoDaDistribuicaoDfe(ReceiptSetting receiptSetting, Entidade entidade)
        {
            var requisicaoDaDistribuicaoDfe = new RequisicaoDaDistribuicaoDfe(_servicoDoCertificado.CarregarCertificadoMais(entidade.ID))
            {
                cUFAutor = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                CnpjOrCpf = !string.IsNullOrEmpty(entidade.CPF) ? "CPF" : "CNPJ",
                CNPJInteressado = entidade.CNPJ.NoSimbols(),
                CPFInteressado = entidade.CPF.NoSimbols(),
                TipoDeConsulta = "dist_NSU",
                ultNSU = receiptSetting.CodigoNsu,
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = receiptSetting.AmbienteDfeSefaz.To<short>(),
                versaoSchema = "PL_009",
            };

            return requisicaoDaDistribuicaoDfe;
        }

        /// <summary>
        /// Common manifest payload: the batch ID is the document ID, the environment comes from the
        /// document, cUF is fixed at 91, and the event code is the one given.
        /// </summary>
        private EventoManifestoDestinatario ObterRequisicaoManifesto(DocReceived doc, Entidade entidade, string tipoDoProcesso)
        {
            return new EventoManifestoDestinatario
            {
                IdLote = doc.Id.To<ulong>(),
                versao = "4.00",
                cUF = 91,
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_009",
                CNPJ = entidade.CNPJ,
                CPF = entidade.CPF,
                ChaveDeAcesso = doc.KeyNfe,
                TipoDoProcesso = tipoDoProcesso,
            };
        }

        /// <summary>
        /// Builds a consChNFe request for one access key. It carries no NSU and uses the fixed cUF
        /// 91, while cUFAutor comes from the entity's UF.
        /// </summary>
        private RequisicaoDaDistribuicaoDfe ObterRequisicaoDaNfe(ReceiptSetting receiptSetting, Entidade entidade, X509Certificate2 certificado, string chNFe)
        {
            var requisicaoDaDistribuicaoDfe = new RequisicaoDaDistribuicaoDfe(certificado)
            {
                cUFAutor = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                CnpjOrCpf = !string.IsNullOrEmpty(entidade.CPF) ? "CPF" : "CNPJ",
                CNPJInteressado = entidade.CNPJ.NoSimbols(),
                CPFInteressado = entidade.CPF.NoSimbols(),
                TipoDeConsulta = "consChNFe",
                versao = "4.00",
                cUF = 91,
                tpAmb = receiptSetting.AmbienteDfeSefaz.To<short>(),
                versaoSchema = "PL_009",
                chNFe = chNFe
            };

            return requisicaoDaDistribuicaoDfe;
        }

        /// <summary>
        /// Central status write. When requested, the history row is written first with the
        /// requested status. Then, inside a transaction, a document for which IsImported() is true
        /// is forced to Imported before saving. Example: a rejected acknowledgement on an imported
        /// document records RejectManifestCiencia in history but keeps Imported on the document.
        /// </summary>
        private void UpdateStatus(DocReceived docReceved, DocReceivedStatusEnum receivedStatusEnum, string messageHist, string cdNsu, DocReceivedEventEnum eventEnum, string xmlEnv, string xmlRet, bool deveAtualizarEvento = true)
        {
            if (deveAtualizarEvento)
                _histStore.AddHistoricEventBy(docReceved.Id, messageHist, receivedStatusEnum, eventEnum, cdNsu, xmlEnv, xmlRet, "", "");

            using (var trans = TransManager.GetTrans("default"))
            {
                if (docReceved.IsImported())
                    receivedStatusEnum = DocReceivedStatusEnum.Imported;

                docReceved.StatusEnum = receivedStatusEnum;
                docReceved.Update();

                trans.Complete();
            }
        }

        /// <summary>
        /// Writes a plain history row with the status before the change, then saves the new status
        /// without a transaction and without the Imported override of UpdateStatus.
        /// </summary>
        private void UpdateStatusConsulta(DocReceived docReceved, DocReceivedStatusEnum receivedStatusEnum, string messageHist, string cdNsu, DocReceivedEventEnum eventEnum, string xmlEnv, string xmlRet, bool deveAtualizarEvento = true)
        {
            _histStore.AddHistoricBy(docReceved.Id, messageHist, docReceved.StatusEnum);
            docReceved.StatusEnum = receivedStatusEnum;
            docReceved.Update();
        }

        /// <summary>
        /// Queries dist_NSU from the stored NSU and returns the highest NSU Sefaz reports, or the
        /// stored one when maxNSU is empty; nothing is saved. Throws when the status is neither 137
        /// nor 138.
        /// </summary>
        public string AtualizarUltimoNsu(int entityId)
        {
            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(entityId);
            var entidade = ObterEntidade(entityId);

            var requisicaoDaDistribuicaoDfe = new RequisicaoDaDistribuicaoDfe(_servicoDoCertificado.CarregarCertificadoMais(entidade.ID))
            {
                cUFAutor = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                CnpjOrCpf = !string.IsNullOrEmpty(entidade.CPF) ? "CPF" : "CNPJ",
                CNPJInteressado = entidade.CNPJ.NoSimbols(),
                CPFInteressado = entidade.CPF.NoSimbols(),
                TipoDeConsulta = "dist_NSU",
                ultNSU = receiptSetting.CodigoNsu,
                versao = "4.00",
                cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                tpAmb = receiptSetting.AmbienteDfeSefaz.To<short>(),
                versaoSchema = "PL_009",
            };

            var retornoDaRequisicao = _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);

            if (!SucessoSolicitacao(retornoDaRequisicao))
                throw new Exception($"Errro: {retornoDaRequisicao.cStat} - {retornoDaRequisicao.xMotivo}");

            return string.IsNullOrEmpty(retornoDaRequisicao.maxNSU)
                ? receiptSetting.CodigoNsu
                : retornoDaRequisicao.maxNSU;
        }

        /// <summary>
        /// History row with the document's current status, no protocol and no event code.
        /// </summary>
        private void AddHistoricoEvento(DocReceived docReceved, string messageHist, DocReceivedEventEnum eventEnum, string cdNsu, string xmlEnvio, string xmlRetorno)
        {
            _histStore.AddHistoricEventBy(docReceved.Id, messageHist, docReceved.StatusEnum, eventEnum, cdNsu, xmlEnvio, xmlRetorno, "", "");
        }

        /// <summary>
        /// Entities are read from the DBTaxOne store, separate from the DBInvOne store that holds
        /// documents and settings.
        /// </summary>
        public Entidade ObterEntidade(int entidadeId)
            => DBTaxOne.GetByKey<Entidade>(entidadeId, "Entidade");

        /// <summary>
        /// Includes a stored document downstream when the receipt settings allow it. The two
        /// MDELO_CTE codes need IncluirDocAposDowloadCte, and other models need
        /// IncluirDocAposCiencia. NfSe documents skip that check and go to the NFS-e importer.
        /// </summary>
        public void TenteIncluirNoSap(int docId)
        {
            var docReceived = DBInvOne.GetByKey<DocReceived>(docId);
            var companySource = _companyService.GetByKey(docReceived.CompanyId);
            var reciptSetting = _importDocumentService.GetRecepitSettingOrEmpty(companySource.Id);

            if (docReceived.Modelo == MDELO_CTE || docReceived.Modelo == MDELO_CTE_OS)
            {
                if (!reciptSetting.IncluirDocAposDowloadCte)
                {
                    Log.Debug("Configuração de Recebimento [Incluir CTE Após Download não Habilitado]");
                    return;
                }

                _importDocumentService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
            }
            else
            {
                if (!reciptSetting.IncluirDocAposCiencia && docReceived.XmlTypeEnum != XmlTypeEnum.NfSe)
                {
                    Log.Debug("Configuração de Recebimento [Incluir Após Ciência Não Habilitado]");
                    return;
                }

                if (docReceived.XmlTypeEnum == XmlTypeEnum.NfSe)
                {
                    _nfseImporterService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
                }
                else
                {
                    _importDocumentService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
                }
            }
        }
        /// <summary>
        /// Includes the document without checking any receipt setting.
        /// </summary>
        public void TenteIncluirNoSapApi(int docId)
        {
            var docReceived = DBInvOne.GetByKey<DocReceived>(docId, "Documento Recebido");
            var companySource = _companyService.GetByKey(docReceived.CompanyId);

            _importDocumentService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
        }

        /// <summary>
        /// Saves the NSU returned by Sefaz as the next starting point. Nothing is written when it
        /// equals the stored value or the fixed zero string; in that case the time set here is
        /// persisted by the AtualizarTempoDeConsulta call that follows.
        /// </summary>
        private void SalvarUltimoNsu(
            ReceiptSetting receiptSetting,
            RetornoDistribuicaoDfe retornoDaRequisicao
            )
        {
            receiptSetting.GetByKey();
            receiptSetting.SetAutoLog(false);
            receiptSetting.UltimaConsultaNfePorNsu = DateTime.Now;

            if (receiptSetting.CodigoNsu.Equals(retornoDaRequisicao.ultNSU) || retornoDaRequisicao.ultNSU.Equals("000000000000000"))
                return;

            receiptSetting.CodigoNsu = retornoDaRequisicao.ultNSU;
            receiptSetting.Update();
        }

        /// <summary>
        /// When ArquivarPdfNsu is on, writes the PDF as "Nfe" + key + ".pdf" in ArquivoPdfNsuPath,
        /// creating the folder when needed, and attaches it when AttachAuthorizedPdf is on. The
        /// path returned by ObterArquivoPdf is the one attached. Failures are recorded in history
        /// and skip the attachment.
        /// </summary>
        private void SalvarPdfNoDisco(DocReceived doc)
        {
            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId, "Configuração do Recebimento");

            if (!receiptSetting.ArquivarPdfNsu)
                return;

            var nomeArquivo = "";

            try
            {
                CriarDiretorio(receiptSetting.ArquivoPdfNsuPath);
                nomeArquivo = Path.Combine(receiptSetting.ArquivoPdfNsuPath, "Nfe" + doc.KeyNfe + ".pdf");
                nomeArquivo = _servicoDeImpressao.ObterArquivoPdf(doc, false, nomeArquivo);
            }
            catch (Exception exception)
            {
                var msg = "Erro ao inserir arquivo PDF do documento no disco.\n " + exception.Message;
                _histStore.AddHistoricEventBy(doc.Id, msg, doc.StatusEnum, DocReceivedEventEnum.DowloadChNfe, String.Empty, String.Empty, String.Empty, "", "");
                return;
            }

            if (!receiptSetting.AttachAuthorizedPdf)
                return;

            SalvarEmAnexo(doc, nomeArquivo);
        }

        /// <summary>
        /// When ArquivarXmlNsu is on, writes the stored XML as UTF-8 without a byte order mark.
        /// Example: key K in folder D gives file NfeK.xml in D, overwritten if present. The
        /// attachment follows only when AttachAuthorizedXml is on, and failures go to history.
        /// </summary>
        public void SalvarXlmNoDisco(DocReceived doc)
        {
            var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId, "Configuração do Recebimento");

            if (!receiptSetting.ArquivarXmlNsu)
                return;

            var nomeArquivo = "";
            try
            {
                CriarDiretorio(receiptSetting.ArquivoXmlNsuPath);
                nomeArquivo = Path.Combine(receiptSetting.ArquivoXmlNsuPath, "Nfe" + doc.KeyNfe + ".xml");
                var xmlString = doc.XmlFile.UnZipStr();

                File.WriteAllText(nomeArquivo, xmlString, new UTF8Encoding(false));
            }
            catch (Exception exception)
            {
                var msg = "Erro ao inserir arquivo XML do documento no disco.\n " + exception.Message;
                _histStore.AddHistoricEventBy(doc.Id, msg, doc.StatusEnum, DocReceivedEventEnum.DowloadChNfe, String.Empty, String.Empty, String.Empty, "", "");
                return;
            }

            if (!receiptSetting.AttachAuthorizedXml)
                return;

            SalvarEmAnexo(doc, nomeArquivo);
        }

        /// <summary>
        /// Records the file as an attachment, split into folder, name without extension and
        /// extension. Example: "D\NfeK.xml" gives FilePath "D", FileName "NfeK" and FileExt ".xml".
        /// Errors are only logged.
        /// </summary>
        private static void SalvarEmAnexo(DocReceived doc, string nomeArquivo)
        {
            if (string.IsNullOrEmpty(nomeArquivo))
                return;

            var docAttach = DBInvOne.CreateObject<DocReceivedAttach>();
            try
            {
                var arquivo = new FileInfo(nomeArquivo);
                docAttach.DocReceivedId = doc.Id;
                docAttach.CompanyId = doc.CompanyId;
                docAttach.FilePath = arquivo.DirectoryName;
                docAttach.FileName = Path.GetFileNameWithoutExtension(arquivo.Name);
                docAttach.FileExt = arquivo.Extension;
                docAttach.DateAdd = DateTime.Now.Date;
                docAttach.Add();
            }
            catch (Exception exception)
            {
                Log.Error("Erro ao anexar documento.\n " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Returns the first document with this key and environment, or a blank one; callers tell
        /// the two apart by testing KeyNfe for emptiness.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(string chaveNfe, string tpAmb)
        {
            var doc = DBInvOne.CreateObject<DocReceived>();
            var tabela = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(tabela, false);

            query.Where.Add(new QueryParam(tabela.Collumns[DocReceived.FieldsName.KeyNfe], chaveNfe));
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceived.FieldsName.EnvironmentId], tpAmb)); // 1 = Produção ; 2 = Homologação.

            var documentos = tabela.FillCollection<DocReceived>(query);
            if (!documentos.Any())
                return doc;

            doc = documentos.First();

            return doc;
        }

        /// <summary>
        /// Same lookup as the overload above, taking the key from the parsed XML and the
        /// environment as a number.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(IXml xml, short ambiente)
        {
            var doc = DBInvOne.CreateObject<DocReceived>();
            var tabela = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(tabela, false);

            query.Where.Add(new QueryParam(tabela.Collumns[DocReceived.FieldsName.KeyNfe], xml.ChNFe));
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceived.FieldsName.EnvironmentId], ambiente)); // 1 = Produção ; 2 = Homologação.

            var documentos = tabela.FillCollection<DocReceived>(query);
            if (!documentos.Any())
                return doc;

            doc = documentos.First();

            return doc;
        }

        public List<DocReceived> ObterDocumentos(int[] receivedIds)
        {
            return _servicoDeRecebimento.ObterDocumentosPorModeloNfe(receivedIds);
        }

        /// <summary>
        /// Every document lookup by ID in this class goes through here, except the ones in the
        /// TenteIncluirNoSap methods.
        /// </summary>
        public DocReceived ObterDocReceived(long docId)
            => DBInvOne.GetByKey<DocReceived>(docId, "Documento de Importação de XML");

        public void CriarDiretorio(string diretorio)
        {
            if (!Directory.Exists(diretorio))
                Directory.CreateDirectory(diretorio);
        }

        public string FormatarCpfCnpj(string taxId)
            => taxId.FormataCpfCnpj();

        /// <summary>
        /// When SalvarArquivoZip is on and a folder is set, archives the raw batch grouped by
        /// schema under DiretorioArquivoZip. Failures are rethrown, which ends the NSU cycle before
        /// any document is processed.
        /// </summary>
        private void SalvarXmlNoDisco(ReceiptSetting receiptSetting, RetornoDistribuicaoDfe retornoDaRequisicao, Entidade entidade)
        {
            if (!receiptSetting.SalvarArquivoZip || string.IsNullOrEmpty(receiptSetting.DiretorioArquivoZip))
                return;

            try
            {
                var deiretorio = receiptSetting.DiretorioArquivoZip;

                // resEvento archives are saved here even though AddPorSchema does not process
                // them; NF3e archives are not saved here.
                var resEvento = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("resEvento_v1.01.xsd")).ToList();
                var nfes = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procNFe_v4.00.xsd")).ToList();
                var resumo = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("resNFe_v1.01.xsd")).ToList();
                var eventos = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procEventoNFe_v1.00.xsd")).ToList();

                Savar(resEvento, entidade, deiretorio, "resEvento");
                Savar(nfes, entidade, deiretorio, "procNFe");
                Savar(resumo, entidade, deiretorio, "resNFe");
                Savar(eventos, entidade, deiretorio, "procEventoNFe");

            }
            catch (Exception exception)
            {
                var msg = "Erro ao adicionar por schema.\n" + exception.Message;
                Log.Error(msg, exception);

                throw new Exception(msg);
            }
        }

        private void Savar(List<ArquivoZipDaNfe> arquivos, Entidade entidade, string deiretorio, string tipo)
        {
            // Example: entity 7, type "procNFe" and NSU 123 give
            // ENTIDADE_7\procNFe\procNFe_NSU_123.xml below the folder. The folder is created even
            // for an empty list, and existing files are overwritten.
            var pathTipo = Path.Combine(Path.Combine(deiretorio, $"ENTIDADE_{entidade.ID}"), tipo);

            if (!Directory.Exists(pathTipo))
                Directory.CreateDirectory(pathTipo);

            foreach (var arquivo in arquivos)
            {
                File.WriteAllText(Path.Combine(pathTipo, tipo + "_NSU_" + arquivo.NSU + ".xml"), arquivo.ArquivoDescompactado,new UTF8Encoding(false));
            }
        }

        /// <summary>
        /// Same rules as TenteIncluirNoSap(int), but with settings supplied by the caller, and NfSe
        /// documents get no special handling: they need IncluirDocAposCiencia and go to the general
        /// importer.
        /// </summary>
        public void TenteIncluirNoSap(int docId, ReceiptSetting settingReceiv)
        {
            var docReceived = DBInvOne.GetByKey<DocReceived>(docId);
            var companySource = _companyService.GetByKey(docReceived.CompanyId);

            if (docReceived.Modelo == MDELO_CTE || docReceived.Modelo == MDELO_CTE_OS)
            {
                if (!settingReceiv.IncluirDocAposDowloadCte)
                {
                    Log.Debug("Configuração de Recebimento [Incluir CTE Após Download não Habilitado]");
                    return;
                }

                _importDocumentService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
            }
            else
            {
                if (!settingReceiv.IncluirDocAposCiencia)
                {
                    Log.Debug("Configuração de Recebimento [Incluir Após Ciência Não Habilitado]");
                    return;
                }

                _importDocumentService.TenteIncluirNoSap(companySource, docReceived, "Serviço");
            }
        }

        /// <summary>
        /// Sends the pending manifest event stored on the document, then clears DocEventoId in a
        /// transaction whatever happened. Event types other than the four listed send nothing but
        /// are cleared too.
        /// </summary>
        public void EnviarEvento(DocReceived doc)
        {
            try
            {
                switch (doc.EventoDfeEnum)
                {
                    case DocReceivedEventEnum.CienciaDaOperacao:
                        CienciaDaEmissao(doc.Id);
                        break;
                    case DocReceivedEventEnum.ConfirmacaoDaOperacao:
                        ConfirmacaoDaOperacao(doc.Id);
                        break;
                    case DocReceivedEventEnum.DesconhecimentoDaOperacao:
                        DesconhecimentoDaOperacao(doc.Id);
                        break;
                    case DocReceivedEventEnum.OperacaoNaoRealizada:
                        // The justification text is fixed on this path.
                        OperacaoNaoRealizada(doc.Id, "Operação não realizada!");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Erro ao enviar evento. Erro: " + ex.Message);
            }
            finally
            {
                // Reloaded because the event method saved its own copy of the document; updating
                // the caller's object could overwrite the status it just wrote.
                var docUpdate = ObterDocReceived(doc.Id);

                using (var trans = TransManager.GetTrans("default"))
                {
                    docUpdate.DocEventoId = 0;
                    docUpdate.Update();

                    trans.Complete();
                }
            }
        }

        /// <summary>
        /// Each instance gets its own kernel, holding the XML converter module and the bindings
        /// needed to build the Sefaz communicator and its signing, schema-validation and URL
        /// services.
        /// </summary>
        private void LoadServices()
        {
            _kernel = new StandardKernel(
                new ModuloDeConversorDeXml()
            );

            _kernel.Bind<IUrlDosServicos>().To<UrlDoServicos>();
            _kernel.Bind<IAssinador>().To<Assinador>();
            _kernel.Bind<IValidadorDeSchema>().To<ValidadorDeSchema>();
            _kernel.Bind<IValidadorDeXmlDaNotaFiscal>().To<ValidadorDeXmlDaNotaFiscal>();
            _kernel.Bind<IComunicadorDaSefazDaNotaFiscal>().To<ComunicadorDaSefazDaNotaFiscal>();
            _kernel.Bind<IComunicadorBaseDaSefaz>().To<ComunicadorBaseDaSefaz>();
        }
    }
}
