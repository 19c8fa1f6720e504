/*
 * Pulls service invoices (NFS-e) from an external integration, turns each JSON document into NFS-e
 * XML, stores it as a received document with its PDF attachment, base-document rows and monitor
 * history, and sends stored notes back to the integration. DownloadDeEventosPorIntegracao drives
 * the download. The communicator returns a batch of JSON, and ConverterModelo4UnitParaNota builds
 * XmlNfseFromJson objects, each rendered by GerarXml. AddPorModelo persists each one in its own
 * transaction, and GravarPaginaDaIntegracao stores the page the next fetch should start from.
 * Conversion and persistence both add failed integration IDs to one shared list, and those
 * failures pull the stored page back so the failed documents are fetched again.
 * EnvioDeEventosPorIntegracao walks stored document IDs and marks each as confirmed or as awaiting
 * confirmation.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.DFe.Integracoes;
using InvoiceOne.DI.Importers.DFe.ProvedorExterno;
using InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api;
using InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Tipos;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Newtonsoft.Json;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;


namespace InvoiceOne.DI.Importers.DFe
{
    public sealed class ServicoDistribuicaoDfePorIntegracao
    {
        /// <summary>
        /// One logger for the class. Per-document failures and page-save failures are written here
        /// and swallowed, so one bad document does not stop a batch.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<ServicoDistribuicaoDfePorIntegracao>();

        private readonly XmlProcService _xmlService;
        private readonly ReceivedHistStore _histStore;
        private readonly ImportService _importDocumentService;
        private readonly CompanySourceService _companyService;
        private readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe;
        private readonly ServicoAuxiliarProvedorExterno _servicoAuxiliar;
        private readonly NfseImporterService _importServiceNfse;
        private readonly NfseImporterService _serviceNfse;

        /// <summary>
        /// Every dependency is optional. A null argument is replaced by a new default instance, so
        /// a caller can supply only the services it wants to substitute.
        /// </summary>
        public ServicoDistribuicaoDfePorIntegracao(
            XmlProcService xmlService = null,
            ReceivedHistStore histStore = null,
            ImportService importDocumentService = null,
            CompanySourceService companyService = null,
            ServicoDeCancelamentoDfe servicoDeCancelamentoDfe = null,
            ServicoAuxiliarProvedorExterno servicoAuxiliar = null,
            NfseImporterService importServiceNfse = null,
            NfseImporterService serviceNfse = null)
        {
            _xmlService = xmlService ?? new XmlProcService();
            _histStore = histStore ?? new ReceivedHistStore();
            _importDocumentService = importDocumentService ?? new ImportService();
            _companyService = companyService ?? new CompanySourceService();
            _servicoDeCancelamentoDfe = servicoDeCancelamentoDfe ?? new ServicoDeCancelamentoDfe();
            _servicoAuxiliar = servicoAuxiliar ?? new ServicoAuxiliarProvedorExterno();
            _importServiceNfse = importServiceNfse ?? new NfseImporterService();
            _serviceNfse = serviceNfse ?? new NfseImporterService();
        }

        #region Métodos de instância

        /// <summary>
        /// The settings lookup runs outside the try, so an error there surfaces unchanged. Anything
        /// thrown after it is rethrown as InvalidOperationException with the original as inner
        /// exception. This includes the NotSupportedException for a provider without a
        /// communicator.
        /// </summary>
        public bool TestarConexao(int entidadeId)
        {
            var configuracoes = ObterConfiguracoes(entidadeId);
            try
            {
                return ObterComunicador(configuracoes).TestarConexao();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Erro ao testar conexão. " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns a success result whose DocReceiveds holds the documents persisted in this run.
        /// The communicator fetches a batch for the given settings. Conversion and persistence then
        /// fill idsComFalha, which decides which page is stored for the next call.
        /// </summary>
        public RetornoDaConsultaDfe DownloadDeEventosPorIntegracao(Entidade entidade, ReceiptSetting receipt)
        {
            var retorno = CriarRetornoPadrao(entidade);
            var resultado = ObterComunicador(receipt).ObterDocumentos(receipt);
            // data is the raw JSON text, so Any() only tests for a non-empty string. A provider
            // error is logged as an error. An empty payload without an error is logged as
            // information and returned with Erro false. In both cases no page is stored.
            if (resultado.Erro || !resultado.data.Any())
            {
                return PopularRetornoFalha(entidade, resultado.Mensagem, resultado.Erro);
            }

            // Shared between conversion and persistence: each adds the integration IDs of
            // documents it could not handle, and the page choice uses them to rewind.
            var idsComFalha = new List<string>();
            // Documents saved without a KeyNfe stay in the database but are left out of the
            // returned list.
            retorno.DocReceiveds = AddPorModelo(receipt, resultado, entidade, idsComFalha)
                .Where(d => !string.IsNullOrEmpty(d.KeyNfe))
                .ToList();

            // Runs after every document in the batch was attempted, so the page choice sees all of
            // this batch's failures.
            GravarPaginaDaIntegracao(receipt, resultado, idsComFalha);

            return retorno;
        }

        private void GravarPaginaDaIntegracao(ReceiptSetting receipt,
            RequisicaoIntegracaoRetorno resultado, List<string> idsComFalha)
        {
            // Nothing is written when there is no positive page or when the page equals the one
            // already in memory, so an unchanged position causes no database update.
            int pagina = ObterPaginaParaGravar(resultado, idsComFalha);
            if (pagina <= 0 || pagina == receipt.PaginaDaIntegracao)
            {
                return;
            }

            try
            {
                // The settings row is reloaded and updated instead of the passed-in object. The
                // in-memory receipt only changes after the transaction completes, so a failed
                // update leaves both at the old page.
                var configuracoes = ObterConfiguracoes(receipt.EntityId);
                if (configuracoes == null)
                {
                    return;
                }

                using (var manager = TransManager.GetTrans("default", true))
                {
                    configuracoes.PaginaDaIntegracao = pagina;
                    configuracoes.Update();
                    manager.Complete();
                }

                receipt.PaginaDaIntegracao = pagina;
            }
            catch (Exception ex)
            {
                // The error is logged, not rethrown, because the documents are already committed.
                // The stored page simply stays where it was.
                Log.Error(string.Format("[{0}] Não foi possível gravar a página {1} da integração. A próxima consulta começará de uma página anterior. {2}", receipt.EntityId, pagina, ex.Message), ex);
            }
        }

        /// <summary>
        /// Chooses the page the next fetch should start from. Example: failed document A sits on
        /// page 3, failed document B on page 5, and the result page is 7; this returns 3, so both
        /// are fetched again. If there are failures but none maps to a known page (null ID or
        /// missing from PaginaDoDocumento), the batch's starting page is kept. With no failures,
        /// the result's page is used.
        /// </summary>
        private static int ObterPaginaParaGravar(RequisicaoIntegracaoRetorno resultado, List<string> idsComFalha)
        {
            var paginasComFalha = idsComFalha
                .Where(id => !string.IsNullOrEmpty(id) && resultado.PaginaDoDocumento.ContainsKey(id))
                .Select(id => resultado.PaginaDoDocumento[id])
                .ToList();

            if (paginasComFalha.Any())
            {
                return paginasComFalha.Min();
            }

            if (idsComFalha.Any())
            {
                return resultado.PaginaInicial;
            }

            return resultado.page;
        }

        /// <summary>
        /// A note without a CardCode is skipped, but the finally block still saves it unchanged.
        /// For every other note, the communicator sends the entity, sends the note and queries its
        /// status in that order, and finishing all three marks it confirmed. The first exception
        /// marks that note as awaiting confirmation, saves it and returns a failure at once. Later
        /// IDs in the list are not attempted in this call.
        /// </summary>
        public RetornoDaConsultaDfe EnvioDeEventosPorIntegracao(Entidade entidade, ReceiptSetting receipt, IEnumerable<int> receivedIds)
        {
            var retorno = CriarRetornoPadrao(entidade);
            var comunicador = ObterComunicador(receipt);

            foreach (var docId in receivedIds)
            {
                var nota = DBInvOne.GetByKey<DocReceived>(docId);
                try
                {
                    if (string.IsNullOrEmpty(nota.CardCode))
                    {
                        continue;
                    }

                    comunicador.EnviarEntidade();
                    comunicador.EnviarNota(nota, entidade);
                    comunicador.ConsultarStatus(nota, entidade);
                    nota.StatusIntegracaoIdEnum = DocReceivedStatusIntegracaoEnum.ConfirmadaIntegracao;
                }
                catch (Exception ex)
                {
                    nota.StatusIntegracaoIdEnum = DocReceivedStatusIntegracaoEnum.AguardandoConfirmacaoDaIntegracao;
                    return PopularRetornoFalha(entidade, ex.Message, true, ex);
                }
                finally
                {
                    nota.Update();
                }
            }
            return retorno;
        }

        /// <summary>
        /// Success template: Erro false and a message prefixed with the entity ID and NomeFantasia,
        /// the same prefix PopularRetornoFalha uses.
        /// </summary>
        private static RetornoDaConsultaDfe CriarRetornoPadrao(Entidade ent)
        {
            return new RetornoDaConsultaDfe
            {
                Erro = false,
                Menssagem = $"[{ent.ID}] - [{ent.NomeFantasia}]"
            };
        }

        /// <summary>
        /// erro false produces a non-error result logged at Info level. Only erro true logs at
        /// Error level, together with the optional exception. Example: entity 7 with NomeFantasia
        /// Loja and message x gives "[7] - [Loja] x".
        /// </summary>
        private RetornoDaConsultaDfe PopularRetornoFalha(Entidade ent, string mensagem, bool erro, Exception ex = null)
        {
            RetornoDaConsultaDfe retorno = new RetornoDaConsultaDfe
            {
                Erro = erro,
                Menssagem = $"[{ent.ID}] - [{ent.NomeFantasia}] {mensagem}"
            };
            if (erro)
            {
                Log.Error(retorno.Menssagem, ex);
            }
            else
            {
                Log.Info(retorno.Menssagem);
            }
            return retorno;
        }

        /// <summary>
        /// Only ProvedorIntegracaoEnum.ForUnity maps to a communicator, and a new Comunicador4Unity
        /// is built from the given settings on every call. Any other value throws
        /// NotSupportedException.
        /// </summary>
        private IFabricaDeIntegracoes ObterComunicador(ReceiptSetting cfg)
        {
            switch (cfg.ProvedorIntegracaoIdEnum)
            {
                case ProvedorIntegracaoEnum.ForUnity:
                    return new Comunicador4Unity(cfg);
                default:
                    throw new NotSupportedException("Integração não informada.");
            }
        }

        /// <summary>
        /// ReceiptSetting is keyed by entity ID; callers pass receipt.EntityId or the entity ID
        /// they were given.
        /// </summary>
        private static ReceiptSetting ObterConfiguracoes(int companyId)
        {
            return DBInvOne.GetByKey<ReceiptSetting>(companyId);
        }
        #endregion

        /// <summary>
        /// Persists each converted NFS-e as a DocReceived inside its own ConnTrans, so a failure
        /// rolls back only that document. Documents already present by key are skipped without
        /// counting as failures. The steps run as: create the DocReceived, attach the PDF, add
        /// base-document rows, write history, then commit. An exception before Commit records the
        /// integration ID in idsComFalha, and the loop moves on.
        /// </summary>
        private List<DocReceived> AddPorModelo(ReceiptSetting receiptSetting, RequisicaoIntegracaoRetorno resultado, Entidade entidade, List<string> idsComFalha)
        {
            var docList = new List<DocReceived>();
            var customer = _companyService.GetByKey(receiptSetting.EntityId);

            // A literal empty JSON array returns before deserialization. Variants such as "[ ]"
            // still go through conversion and simply yield no documents.
            if (resultado.data == "[]")
            {
                return docList;
            }

            foreach (var xmlDoc in ConverterModelo4UnitParaNota(resultado.data, idsComFalha))
            {
                try
                {
                    using (ConnTrans conn = new ConnTrans())
                    {
                        // continue inside the using disposes the connection without calling
                        // Commit.
                        if (DocumentoJaExisteNoDfe(xmlDoc))
                        {
                            continue;
                        }

                        InOrOutEnum inOrOut = InOrOutEnum.Entrada;
                        // The document type and draft flag come from the customer's setup for an
                        // inbound (Entrada) document.
                        var docObj = _serviceNfse.GetDocObjTo(customer, inOrOut);
                        // Convert.ToInt32 turns a null IBGE code into 0. A non-numeric code
                        // throws, so the document is counted as failed.
                        var docReceived = _serviceNfse.AddBy4Unity(docObj.DocType, docObj.Draft, xmlDoc, customer, xmlDoc.XmlString, inOrOut, Convert.ToInt32(xmlDoc.CodigoIbgePrestador), xmlDoc.DataDeVencimento, xmlDoc.BaseDocumento, xmlDoc.ID);

                        SalvarAnexo(receiptSetting, xmlDoc, docReceived);
                        AdicionarDocumentosBase(xmlDoc, docReceived);
                        RegistrarHistorico4Unity(receiptSetting, entidade, docReceived);

                        docList.Add(docReceived);
                        conn.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Recording the ID here makes the next page save rewind to this document's
                    // page, so it is fetched again.
                    idsComFalha.Add(xmlDoc.ID);
                    Log.Error("Não foi possível gravar a NFS-e [" + xmlDoc.ChaveNfse + "] da integração. " + ex.Message, ex);
                }
            }
            return docList;
        }

        /// <summary>
        /// Checks both the national key and the integration key against KeyNfe. Blank keys are
        /// dropped and equal ones merged, so when ObterChaveDoDocumento fell back to Key (both
        /// values equal) only one query runs. Returns true as soon as any key matches a stored
        /// document.
        /// </summary>
        private static bool DocumentoJaExisteNoDfe(XmlNfseFromJson xmlDoc)
        {
            return new[] { xmlDoc.ChaveNfse, xmlDoc.ChaveDaIntegracao }
                .Where(chave => !string.IsNullOrEmpty(chave))
                .Distinct()
                .Any(chave => DBInvOne.GetAll<DocReceived>(
                    new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)).Any());
        }

        /// <summary>
        /// Opens the SAP company connection for the entity through Connect, then passes the
        /// document, its IntegracaoId and the entity to AtualizacoesTabelas4Unity.SalvarMonitorXML.
        /// The hour argument is always "0".
        /// </summary>
        private void RegistrarHistorico4Unity(ReceiptSetting receiptSetting, Entidade entidade, DocReceived docReceived)
        {
            Company company = receiptSetting.EntityId.Connect();
            string hora = "0";
            AtualizacoesTabelas4Unity.SalvarMonitorXML(docReceived, company, docReceived.IntegracaoId, entidade, hora);
        }

        /// <summary>
        /// Only documents with a positive BaseDocIntegration get rows, one
        /// DocReceivedIntegrationDocumentsBase per item, all pointing to BaseDocumento. BaseLineNum
        /// comes from CodigoServico, which holds OrderItem in the purchase-order branch. A blank
        /// code becomes 0; a non-numeric one throws and fails the whole document. Example:
        /// BaseDocumento 1234 with items "2" and "5" gives rows (1234, 2) and (1234, 5).
        /// </summary>
        private void AdicionarDocumentosBase(XmlNfseFromJson xmlDoc, DocReceived docReceived)
        {
            if (docReceived.BaseDocIntegration > 0)
            {
                foreach (var item in xmlDoc.Items)
                {
                    DocReceivedIntegrationDocumentsBase documentoBase = DBInvOne.CreateObject<DocReceivedIntegrationDocumentsBase>();
                    documentoBase.DocReceivedID = docReceived.Id;
                    documentoBase.BaseDocNum = xmlDoc.BaseDocumento;
                    documentoBase.BaseLineNum = string.IsNullOrEmpty(item.CodigoServico) ? 0 : Convert.ToInt32(item.CodigoServico);
                    documentoBase.Add();
                }
            }
        }

        /// <summary>
        /// With no URL or no target folder there is no file and no attachment row. A download error
        /// propagates and fails the whole document.
        /// </summary>
        private void SalvarAnexo(ReceiptSetting receiptSetting, XmlNfseFromJson xmlDoc, DocReceived docReceived)
        {
            string arquivo =
                DownloadArquivoAnexo(
                    xmlDoc.LinkPDF,
                     receiptSetting.DiretorioParaIntegracao);

            if (string.IsNullOrEmpty(arquivo))
            {
                return;
            }

            // The full path is split into folder, bare name and extension. Example:
            // C:\anexos\nota.pdf gives FilePath C:\anexos, FileName nota and FileExt .pdf.
            FileInfo arq = new FileInfo(arquivo);

            DocReceivedAttach anexo = DBInvOne.CreateObject<DocReceivedAttach>();
            anexo.DocReceivedId = docReceived.Id;
            anexo.CompanyId = docReceived.CompanyId;
            anexo.FilePath = arq.DirectoryName;
            anexo.FileName = Path.GetFileNameWithoutExtension(arq.Name);
            anexo.FileExt = arq.Extension;
            // Only the date part of the current time is stored.
            anexo.DateAdd = DateTime.Now.Date;
            anexo.Add();
        }


        /// <summary>
        /// Returns the local path of the downloaded file, or an empty string when either the URL or
        /// the folder is missing.
        /// </summary>
        public string DownloadArquivoAnexo(string urlArquivo, string pastaAnexo)
        {
            if (string.IsNullOrEmpty(urlArquivo) || string.IsNullOrEmpty(pastaAnexo))
            {
                return string.Empty;
            }

            // ServicePointManager is process-wide, so this protocol setting applies to every later
            // connection in the process, not just this download.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                     SecurityProtocolType.Tls11 |
                                     SecurityProtocolType.Tls12;

            // The file name is the last segment of the URL path, with the query string excluded.
            // Example: a URL whose path is /files/abc.pdf is saved as abc.pdf inside pastaAnexo.
            string nome = Path.GetFileName(new Uri(urlArquivo).LocalPath);
            string destino = Path.Combine(pastaAnexo, nome);

            using (var webClient = new WebClient())
            {
                webClient.DownloadFile(urlArquivo, destino);
            }

            return destino;
        }

        /// <summary>
        /// Renders the converted fields as NFS-e XML in the national NFS-e namespace and returns it
        /// as text; AddPorModelo stores this as XmlString. Many values are fixed: environment 2,
        /// series 1, zero retentions, zero discounts, zero federal, state and municipal tax totals,
        /// and empty Signature elements.
        /// </summary>
        public string GerarXml(XmlNfseFromJson nfse)
        {
            var ns = (XNamespace)"http://www.sped.fazenda.gov.br/nfse";
            var culture = CultureInfo.InvariantCulture;

            // Both checks throw before any XML is built. When called from
            // ConverterModelo4UnitParaNota, that marks the document as failed.
            if (nfse.Items == null || !nfse.Items.Any())
            {
                throw new InvalidOperationException("A NFSe deve ter pelo menos um item de serviço.");
            }

            if (string.IsNullOrWhiteSpace(nfse.UfPrestador))
            {
                throw new InvalidOperationException(
                    "Não foi possível determinar a UF da prestação do serviço da NFS-e [" + nfse.ChaveNfse + "]. A integração não informou a UF nem um código IBGE de município válido.");
            }

            // ISSQN applies only the first item's rate to the whole total. Example: ValorTotal
            // 1000 at rate 5 gives 1000 × 0.05 = 50.00.
            decimal totalIssqn = nfse.ValorTotal * (nfse.Items.First().AliquotaServico / 100m);

            // Each item becomes one cServ element holding its code and description. The whole
            // sequence is placed under serv inside the DPS.
            var itensServico = nfse.Items.Select(item =>
                new XElement(ns + "cServ",
                    new XElement(ns + "cTribNac", item.CodigoServico),
                    new XElement(ns + "xDescServ", item.DescricaoServico)
                )
            );

            // Amounts use invariant culture with two decimals, and dates use the sortable "s"
            // format without an offset. The infDPS Id joins its parts exactly as they are, with no
            // padding. dCompet is the current date, not the emission date.
            var xDoc = new XDocument(
                new XDeclaration("1.0", "UTF-8", null),
                new XElement(ns + "NFSe", new XAttribute("versao", "1.00"),
                    new XElement(ns + "infNFSe", new XAttribute("Id", nfse.ChaveNfse),
                        new XElement(ns + "xLocEmi", nfse.LocalPrestacao),
                        new XElement(ns + "xLocPrestacao", nfse.LocalPrestacao),
                        new XElement(ns + "nNFSe", nfse.NumeroNfse),
                        new XElement(ns + "cLocIncid", nfse.CodigoIbgePrestador),
                        new XElement(ns + "xLocIncid", nfse.CidadePrestador),
                        new XElement(ns + "dhProc", nfse.DataNfse.ToString("s")),
                        new XElement(ns + "nDFSe", nfse.NumeroNfse),
                        new XElement(ns + "emit",
                            new XElement(ns + "CNPJ", nfse.CpfCnpjPrestador),
                            new XElement(ns + "xNome", nfse.RazaoSocialPrestador),
                            new XElement(ns + "enderNac",
                                new XElement(ns + "xBairro", nfse.BairroPrestador),
                                new XElement(ns + "cMun", nfse.CodigoIbgePrestador),
                                new XElement(ns + "UF", nfse.UfPrestador),
                                new XElement(ns + "CEP", nfse.CepPrestador)
                            ),
                            new XElement(ns + "fone", nfse.TelefonePrestador)
                        ),
                        new XElement(ns + "valores",
                            new XElement(ns + "vBC", nfse.ValorTotal.ToString("F2", culture)),
                            new XElement(ns + "pAliqAplic", nfse.Items.First().AliquotaServico.ToString("F2", culture)),
                            new XElement(ns + "vISSQN", totalIssqn.ToString("F2", culture)),
                            new XElement(ns + "vTotalRet", "0.00"),
                            new XElement(ns + "vLiq", nfse.ValorTotal.ToString("F2", culture))
                        ),
                        new XElement(ns + "DPS", new XAttribute("versao", "1.00"),
                            new XElement(ns + "infDPS", new XAttribute("Id", "DPS" +
                                     nfse.CodigoIbgePrestador +
                                     nfse.CpfCnpjPrestador +
                                     "00001" + "000000000" +
                                     nfse.NumeroNfse),
                                new XElement(ns + "tpAmb", "2"),
                                new XElement(ns + "dhEmi", nfse.DataNfse.ToString("s")),
                                new XElement(ns + "verAplic", "TaxPlus_1.00"),
                                new XElement(ns + "serie", "1"),
                                new XElement(ns + "nDPS", nfse.NumeroNfse),
                                new XElement(ns + "dCompet", DateTime.Now.ToString("yyyy-MM-dd")),
                                new XElement(ns + "tpEmit", "1"),
                                new XElement(ns + "cLocEmi", nfse.CodigoIbgePrestador),
                                new XElement(ns + "prest",
                                    new XElement(ns + "CNPJ", nfse.CpfCnpjPrestador),
                                      new XElement(ns + "regTrib", 
                                        new XElement(ns + "opSimpNac", "1"),
                                        new XElement(ns + "regEspTrib", "0")
                                    )
                                ),
                                new XElement(ns + "toma",
                                    new XElement(ns + "CNPJ", nfse.CpfCnpjTomador),
                                    new XElement(ns + "xNome", nfse.RazaoSocialTomador),
                                    new XElement(ns + "end",
                                        new XElement(ns + "endNac",
                                            new XElement(ns + "cMun", nfse.CidadeTomador),
                                            new XElement(ns + "CEP", nfse.CepTomador)
                                        ),
                                        new XElement(ns + "xLgr", nfse.LogradouroTomador),
                                        new XElement(ns + "nro", nfse.LougradoroNumeroTomador),
                                        new XElement(ns + "xBairro", nfse.BairroTomador)
                                    ),
                                    new XElement(ns + "email", nfse.EmailTomador)
                                ),
                                new XElement(ns + "serv",
                                    new XElement(ns + "locPrest",
                                        new XElement(ns + "cLocPrestacao", nfse.CodigoIbgePrestador)
                                    ),
                                    itensServico
                                ),
                                new XElement(ns + "valores",
                                    new XElement(ns + "vServPrest",
                                        new XElement(ns + "vReceb", "0.00"),
                                        new XElement(ns + "vServ", nfse.ValorTotal.ToString("F2", culture))
                                     ),
                                     new XElement(ns + "vDescCondIncond",
                                        new XElement(ns + "vDescIncond", "0.00"),
                                        new XElement(ns + "vDescCond", "0.00")
                                    ),
                                    new XElement(ns + "trib",
                                        new XElement(ns + "tribMun",
                                            new XElement(ns + "tribISSQN", "1"),
                                            new XElement(ns + "tpRetISSQN", "1")),
                                            new XElement(ns + "totTrib", new XElement(ns + "vTotTrib",
                                            new XElement(ns + "vTotTribFed", "0.00"),
                                            new XElement(ns + "vTotTribEst", "0.00"),
                                            new XElement(ns + "vTotTribMun", "0.00")
                                            )
                                        )
                                    )
                                )
                            ),
                            new XElement(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#"), "")
                        )
                    ),
                    new XElement(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#"), "")
                )
            );

            return xDoc.ToString();
        }

        /// <summary>
        /// Public entry point that discards the failure IDs, so failed documents are only logged.
        /// </summary>
        public List<XmlNfseFromJson> ConverterModelo4UnitParaNota(string json)
        {
            return ConverterModelo4UnitParaNota(json, new List<string>());
        }

        /// <summary>
        /// A document without any key is skipped silently and is not added to idsComFalha, so it
        /// never rewinds the stored page. If building or rendering one document fails, its Id is
        /// added to idsComFalha, the error is logged and conversion continues with the next
        /// document.
        /// </summary>
        private List<XmlNfseFromJson> ConverterModelo4UnitParaNota(string json, List<string> idsComFalha)
        {
            // Malformed JSON throws from the deserializer, and a JSON null yields null, which is
            // rejected next. Either way the whole batch aborts, not just one document.
            var documentos4Unit = JsonConvert.DeserializeObject<List<Documento>>(json);

            if (documentos4Unit == null)
            {
                throw new InvalidOperationException("JSON vazio ou inválido.");
            }

            var lista = new List<XmlNfseFromJson>();
            foreach (var documento in documentos4Unit)
            {
                string chaveNfse = ObterChaveDoDocumento(documento);
                if (string.IsNullOrEmpty(chaveNfse))
                {
                    continue;
                }

                XmlNfseFromJson nota = null;
                try
                {
                    // With purchase orders, each order line becomes an item coded by its
                    // OrderItem. LinkPDF is filled, so the PDF gets attached. Every item repeats
                    // the document's gross value and tax fields.
                    if (documento.PurchaseOrders != null && documento.PurchaseOrders.Any())
                    {
                        nota = new XmlNfseFromJson
                        {
                            ID = documento.Id,
                            NumeroNfse = documento.Number,
                            ChaveNfse = chaveNfse,
                            ChaveDaIntegracao = documento.Key,
                            LinkPDF = documento.UrlPdf,
                            RazaoSocialPrestador = documento.CommercialNameSender,
                            NomeFantasiaPrestador = documento.FiscalIdNumberSender,
                            CpfCnpjPrestador = documento.FiscalIdNumberSender,
                            RazaoSocialTomador = documento.CommercialNameRecipient,
                            CpfCnpjTomador = documento.FiscalIdNumberRecipient,
                            ValorTotal = ParseDecimal(documento.GrossValue),
                            ValorDesconto = ParseDecimal(documento.DiscountValue),
                            ValorRps = ParseDecimal(documento.NetValue),
                            DataNfse = documento.EmissionDate == null ? DateTime.Now : Convert.ToDateTime(documento.EmissionDate),
                            DataDeVencimento = documento.AdditionalInformation.DueDate == null ? DateTime.Now : Convert.ToDateTime(documento.AdditionalInformation.DueDate),
                            UfPrestador = ObterUfDaPrestacao(documento.AdditionalInformation),
                            LocalPrestacao = ObterUfDaPrestacao(documento.AdditionalInformation),
                            ValorPis = ParseDecimal(documento.TaxesNfse?.PisValue),
                            ValorCofins = ParseDecimal(documento.TaxesNfse?.CofinsValue),
                            ValorInss = ParseDecimal(documento.TaxesNfse?.InssValue),
                            ValorIr = ParseDecimal(documento.TaxesNfse?.IrValue),
                            ValorCsll = ParseDecimal(documento.TaxesNfse?.CsllValue),
                            CodigoIbgePrestador = documento.AdditionalInformation.CityCodeServiceProvision,
                            BaseDocumento = Convert.ToInt32(documento.PurchaseOrders?.FirstOrDefault()?.OrderNumber),
                            Items = documento.PurchaseOrders?.Select(p => new XmlItem
                            {
                                CodigoServico = p.OrderItem,
                                DescricaoServico = documento.AdditionalInformation?.DiscriminationService?.ToString(),
                                QuantidadeUnidade = 1,
                                ValorUnitario = ParseDecimal(documento.GrossValue),
                                ValorDeducao = ParseDecimal(documento.TaxesNfse?.ValueDeductions),
                                ValorTributavel = ParseDecimal(documento.TaxesNfse?.BaseCalcIss),
                                AliquotaServico = ParseDecimal(documento.TaxesNfse?.IssRate),
                                ValorIssrf = ParseDecimal(documento.TaxesNfse?.IssValue)
                            }).ToArray() ?? Array.Empty<XmlItem>()
                        };

                    }
                    else
                    {
                        // Without purchase orders there is a single item coded by ItemCodeService
                        // and no LinkPDF, so SalvarAnexo stores nothing. BaseDocumento becomes 0
                        // because Convert.ToInt32 receives null.
                        nota = new XmlNfseFromJson
                        {
                            ID = documento.Id,
                            NumeroNfse = documento.Number,
                            ChaveNfse = chaveNfse,
                            ChaveDaIntegracao = documento.Key,
                            RazaoSocialPrestador = documento.CommercialNameSender,
                            NomeFantasiaPrestador = documento.FiscalIdNumberSender,
                            CpfCnpjPrestador = documento.FiscalIdNumberSender,
                            RazaoSocialTomador = documento.CommercialNameRecipient,
                            CpfCnpjTomador = documento.FiscalIdNumberRecipient,
                            ValorTotal = ParseDecimal(documento.GrossValue),
                            ValorDesconto = ParseDecimal(documento.DiscountValue),
                            ValorRps = ParseDecimal(documento.NetValue),
                            DataNfse = documento.EmissionDate == null ? DateTime.Now : Convert.ToDateTime(documento.EmissionDate),
                            DataDeVencimento = documento.AdditionalInformation.DueDate == null ? DateTime.Now : Convert.ToDateTime(documento.AdditionalInformation.DueDate),
                            UfPrestador = ObterUfDaPrestacao(documento.AdditionalInformation),
                            LocalPrestacao = ObterUfDaPrestacao(documento.AdditionalInformation),
                            ValorPis = ParseDecimal(documento.TaxesNfse?.PisValue),
                            ValorCofins = ParseDecimal(documento.TaxesNfse?.CofinsValue),
                            ValorInss = ParseDecimal(documento.TaxesNfse?.InssValue),
                            ValorIr = ParseDecimal(documento.TaxesNfse?.IrValue),
                            ValorCsll = ParseDecimal(documento.TaxesNfse?.CsllValue),
                            CodigoIbgePrestador = documento.AdditionalInformation.CityCodeServiceProvision,
                            BaseDocumento = Convert.ToInt32(documento.PurchaseOrders?.FirstOrDefault()?.OrderNumber),
                            Items = new IXmlItem[]
                            {
                                new XmlItem
                                {
                                    CodigoServico = documento.AdditionalInformation?.ItemCodeService,
                                    DescricaoServico = documento.AdditionalInformation?.DiscriminationService?.ToString(),
                                    QuantidadeUnidade = 1,
                                    ValorUnitario = ParseDecimal(documento.GrossValue),
                                    ValorDeducao = ParseDecimal(documento.TaxesNfse?.ValueDeductions),
                                    ValorTributavel = ParseDecimal(documento.TaxesNfse?.BaseCalcIss),
                                    AliquotaServico = ParseDecimal(documento.TaxesNfse?.IssRate),
                                    ValorIssrf = ParseDecimal(documento.TaxesNfse?.IssValue)
                                }
                            }
                        };
                    }

                    // Rendering here means GerarXml's checks (no items, no UF) are caught below
                    // and count as a conversion failure for this document.
                    nota.XmlString = GerarXml(nota);
                    lista.Add(nota);
                }
                catch (Exception ex)
                {
                    idsComFalha.Add(documento.Id);
                    Log.Error("Não foi possível converter a NFS-e [" + chaveNfse + "] da integração. " + ex.Message, ex);
                }
            }
            return lista;
        }

        /// <summary>
        /// The national key wins when it has any text after trimming. Otherwise the trimmed
        /// integration Key is used, which may be null.
        /// </summary>
        private static string ObterChaveDoDocumento(Documento documento)
        {
            string chaveCompartilhada = documento.KeyNfseNational?.ToString()?.Trim();
            if (!string.IsNullOrEmpty(chaveCompartilhada))
            {
                return chaveCompartilhada;
            }

            return documento.Key?.Trim();
        }

        /// <summary>
        /// Blank or unparsable text gives 0 rather than an error. NumberStyles.Any with invariant
        /// culture accepts a sign, thousands separators and an exponent. Example: "1,234.50" gives
        /// 1234.50, and "abc" gives 0.
        /// </summary>
        private static decimal ParseDecimal(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            return decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal result) ? result : 0;
        }

        // A UF da prestação é usada no XML interno como xLocEmi, xLocPrestacao e UF do prestador.
        // Primeiro usa a UF informada pela integração; se ela não vier, deriva a UF pelos dois primeiros
        // dígitos do código IBGE do município.
        private static string ObterUfDaPrestacao(AdditionalInformation informacoesAdicionais)
        {
            // A supplied UF is trimmed and upper-cased, so " ab " becomes "AB".
            if (!string.IsNullOrWhiteSpace(informacoesAdicionais?.UfServiceProvision))
            {
                return informacoesAdicionais.UfServiceProvision.Trim().ToUpperInvariant();
            }

            string codigoMunicipio = informacoesAdicionais?.CityCodeServiceProvision?.Trim();
            // A code shorter than two characters gives an empty UF, which makes GerarXml reject
            // the document.
            if (string.IsNullOrWhiteSpace(codigoMunicipio) || codigoMunicipio.Length < 2)
            {
                return string.Empty;
            }

            // Example: code 1234567 has prefix 12, which is looked up as the StateIbgeCode row
            // with IbgeCode 12. A non-numeric prefix or no matching row returns an empty string.
            if (!int.TryParse(codigoMunicipio.Substring(0, 2), out int codigoUf))
            {
                return string.Empty;
            }

            var estado = DBInvOne.GetAll<StateIbgeCode>(
                new KeyValuePair<string, object>(StateIbgeCode.FieldsName.IbgeCode, codigoUf)).FirstOrDefault();
            return estado == null ? string.Empty : estado.State;
        }
    }
}
