/*
 * Sends NF-e process batches to SEFAZ and reads their returns, choosing the path from each batch's
 * stored state. EnvioParaSefaz routes a batch to EPEC contingency, normal authorization,
 * chargeback, cancellation or disabling, and LeiaORetornoDaSefaz routes return reading the same
 * way. Authorization calls go through PedidoDeAutorizacao, which retries and can either rethrow or
 * send the batch back to the queue when running as a service. The EPEC path records a history
 * entry, builds an nfeProc XML with a protocol block, and then either marks the batch for file
 * processing or saves the XML and DANFE, emails and attaches. Two instance flags carry state from
 * the emission methods to the catch blocks of both entry points.
 */
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Helpers;
using Ninject;
using System;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        private readonly SettingService _settingService = new SettingService();
        private readonly ProcessService _processService = new ProcessService();
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        private readonly EventoProrrogacaoServico _eventoProrrogacaoService = new EventoProrrogacaoServico();
        private InvoiceOne.DI.Events.ReformaTributaria.ServicoDeComunicacaoEventosReformaTributaria _servicoEventosReformaTributaria;


        /// <summary>
        /// The constructor resolves both domain services from this kernel right after LoadServices,
        /// so that call must leave it ready before anything else uses the instance.
        /// </summary>
        private Ninject.IKernel _kernel;
        /// <summary>
        /// One service handles both normal authorization (PedidoDeAutorizacao) and EPEC contingency
        /// requests (PedidoDeEPEC).
        /// </summary>
        private readonly TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica _servicoDeAutorizacao;
        private readonly TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IConversoresDeXmlDosEventos _conversoresDeXmlParaEventos;
        private readonly ILog _log = LogFactory.GetLog<ServicoDeComunicacaoDaSefazWebService>();
        private readonly CompanySourceService _compService = new CompanySourceService();
        private readonly LetterCorrectionReturnXml _letterCorrentironReturnXml = new LetterCorrectionReturnXml();
        private const string MODELO_NFCE = "65";
        private readonly InvoiceMapperFactory _invoiceMapperFactory = new InvoiceMapperFactory();
        private readonly ServicoDeDanfeCustomizado _servicoDeDanfeCustomizado = new ServicoDeDanfeCustomizado();

        private readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();
        private readonly ServicoDeImpressora _servicoDeImpressora = new ServicoDeImpressora();
        private readonly SendMailService _servicoDeEmail = new SendMailService();
        private readonly SincronizadorCloudService _servicoAuxiliarCloud = new SincronizadorCloudService();

        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliarDoProcesso = new ServicoAuxiliarDoProcesso();
        private readonly EventProcessSearch _eventSearch = new EventProcessSearch();
        private readonly InvoiceOne.DI.Importers.DFe.ServicoDoCertificado _servicoDoCertificado = new InvoiceOne.DI.Importers.DFe.ServicoDoCertificado();
        /// <summary>
        /// Set to true just before each request to SEFAZ. The catch in EnvioParaSefaz reads it and
        /// adds a history entry telling the user that communication with SEFAZ failed.
        /// </summary>
        private bool TENTOU_COMUNICAR_COM_A_SEFAZ;
        /// <summary>
        /// Both entry points reset this flag at the start. If it is true when an exception reaches
        /// their catch, they rethrow without overwriting the batch status with ErrorInternal.
        /// </summary>
        private bool FALHOU_NO_ENVIO_DO_EMAIL;

        /// <summary>
        /// LoadServices must run before the two kernel lookups, because they dereference _kernel.
        /// </summary>
        public ServicoDeComunicacaoDaSefazWebService()
        {
            LoadServices();

            _servicoDeAutorizacao = _kernel.Get<TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica>();
            _conversoresDeXmlParaEventos = _kernel.Get<TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IConversoresDeXmlDosEventos>();
        }

        private const short ERRO_DATA_HORA_EMISSAO_ATRASADA = 704;

        public StatusWebClientEnum[] StatusDeSincronizacao = new StatusWebClientEnum[] {
            StatusWebClientEnum.SincronizadoAutorizacao,
            StatusWebClientEnum.SincronizadoCancelamento,
            StatusWebClientEnum.SincronizadoCartaDeCorrecao,
        };

        /// <summary>
        /// PedidoDeAutorizacao uses this emission type to resend NFC-e contingency and type 9
        /// requests as normal emissions.
        /// </summary>
        private const int TIPO_DE_EMISSAO_NORMAL = 1;

        /// <summary>
        /// Loads the batch and checks that its company has settings. The key lookup and the null
        /// check can each throw.
        /// </summary>
        public void VerificaSeEnviarApiEstaHabilitado(long processBatchId)
        {
            var lote = DBInvOne.GetByKey<Process>(processBatchId, "Processo da NF-e");
            VerificaSeEnviarApiEstaHabilitadoParaEmpresa(lote.CompanyId);
        }

        public void VerificaSeEnviarApiEstaHabilitadoParaEmpresa(int companyId)
        {
            var setting = _settingService.GetSettingByCompanyId(companyId);
            VerificaSeEnviarApiEstaHabilitado(setting);
        }

        /// <summary>
        /// The only rule checked is a non-null setting. A null setting raises
        /// ArgumentNullException.
        /// </summary>
        private static void VerificaSeEnviarApiEstaHabilitado(SettingCompany setting)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");
        }

        /// <summary>
        /// Reports a block only when the licence check fails and a licence message exists. If
        /// VerificarLicenciamento is false but MensagemLicenciamento is empty, it returns false and
        /// communication proceeds. The out message is empty whenever it returns false.
        /// </summary>
        private bool NaoEstaLicenciadoParaComunicarComASefaz(SettingCompany setting, out string mensagem)
        {
            mensagem = string.Empty;
            if (setting.VerificarLicenciamento() || string.IsNullOrEmpty(setting.MensagemLicenciamento))
                return false;

            mensagem = "Licenciamento do TaxPlus - NF-e não encontrado para a empresa " + setting.CompanyName + ". " + setting.MensagemLicenciamento;
            return true;
        }

        /// <summary>
        /// This is the number of attempts per PedidoDeAutorizacao call. Only the last failed
        /// attempt touches the batch's retry counters.
        /// </summary>
        private const int MAXIMO_DE_TENTATIVAS_DE_COMUNICACAO = 3;

        /// <summary>
        /// This caps TReEnvAuto in service mode. Once the counter exceeds this value, a
        /// communication failure is rethrown instead of being requeued.
        /// </summary>
        private const int MAXIMO_DE_TENTATIVAS_DE_REENVIO = 3;

        private const int STATUS_INUTILIZACAO_HOMOLOGADA = 102;

        private const int StatusEventoProcessado = 128;

        private const int StatusInutilizacaoHomologada = 102;

        private const int PDF_CORROMPIDO = 6;

        /// <summary>
        /// The order matters. The cancelled-in-SAP check runs first for every batch except cancel
        /// and disabling requests. The licence check applies only to send processes. EPEC is tested
        /// before normal sending, so a company configured for EPEC never reaches EmitirNotaNaSefaz.
        /// Chargeback, cancel and disabling follow, and any other state throws.
        /// </summary>
        public void EnvioParaSefaz(long pBatchId, SettingCompany setting)
        {
            FALHOU_NO_ENVIO_DO_EMAIL = false;
            try
            {
                _log.InfoFormat($"Executando o lote [{pBatchId}]");
                var lote = DBInvOne.GetByKey<Process>(pBatchId, "Processo");

                VerificarSeNotaCanceladaNoSAP(setting, lote);

                _log.InfoFormat($"Status do Lote [{lote.StatusIdEnum}]");

                string mensagemLicenciamento;
                if (lote.IsSendProcess() && NaoEstaLicenciadoParaComunicarComASefaz(setting, out mensagemLicenciamento))
                {
                    _processService.UpdateStatus(pBatchId, ProcessStatusEnum.ErrorInternal, mensagemLicenciamento);
                    return;
                }
                if (lote.IsSendProcess() && setting.EnvioEmEpec(lote.ModelId))
                {
                    EmitirNotaEmEpecSefaz(lote, setting);
                    return;
                }

                if (lote.IsSendProcess())
                {
                    // If an authorization history already exists, the helper handles it and
                    // nothing is sent.
                    if (ExisteHistoricoDeAutorizacao(lote, setting)) return;

                    EmitirNotaNaSefaz(lote, setting, ProcessStatusEnum.AwaintingReturn);
                    return;
                }

                if (lote.IsSendChargeBack())
                {
                    EmitirNotaNaSefaz(lote, setting, ProcessStatusEnum.AwaitingChargeBackRequest);
                    return;
                }

                if (lote.IsCanceledProcess())
                {
                    EmitirEventoDeCancelamentoDaNotaNaSefaz(pBatchId, lote, setting);
                    return;
                }

                if (lote.IsDisabling)
                {
                    EmitirEventoDeInutilizacaoDaNotaNaSefaz(pBatchId, lote, setting);
                    return;
                }

                throw new Exception("Status inválido");
            }
            catch (Exception ex)
            {
                // The batch is read again from the database so that the status written during the
                // failed run is the one checked.
                var lote = DBInvOne.GetByKey<Process>(pBatchId, "Processo");

                // Once a batch is Authorized, a later failure, such as saving files or
                // attachments, is swallowed. The Authorized status is kept and nothing is
                // rethrown.
                if (lote.StatusIdEnum == ProcessStatusEnum.Authorized)
                    return;

                if (FALHOU_NO_ENVIO_DO_EMAIL)
                    throw;

                // The exception message is stored in brackets. For example, "timeout" becomes
                // "[timeout]".
                var mensagemDeErro = "[" + ex.Message + "]";
                _processService.UpdateStatus(pBatchId, ProcessStatusEnum.ErrorInternal, mensagemDeErro);

                // A second history line with a user-facing message is added only when a SEFAZ
                // request was actually attempted.
                if (TENTOU_COMUNICAR_COM_A_SEFAZ)
                {
                    var mensagem = "Erro na comunicação com a SEFAZ. Por favor tente novamente ou entre em contato com o suporte.";
                    _processService.AddHistoricBy(lote.BatchId, mensagem, ProcessStatusEnum.ErrorInternal, EnvioDeEmailStatusEnum.Nenhum);
                }

                throw;
            }
        }

        /// <summary>
        /// This check is skipped for disabling and cancel requests, and it applies only when the
        /// company setting forbids sending documents cancelled in SAP. It reads the B1 document's
        /// CANCELED column, and "Y" means cancelled. The exception it throws is caught by
        /// EnvioParaSefaz and recorded as ErrorInternal.
        /// </summary>
        private void VerificarSeNotaCanceladaNoSAP(SettingCompany setting, Process lote)
        {
            if (lote.StatusIdEnum == ProcessStatusEnum.SendDisabling || 
                lote.StatusIdEnum == ProcessStatusEnum.SendDisabling || 
                lote.StatusIdEnum == ProcessStatusEnum.SendCancel)
            {
                return;
            }

            if (!setting.NaoPermiteEnviarDocCanceladoNoSap) return;

            var table = B1Helper.GetDocument(lote.DocEntry, lote.DocTypeEnum, setting.CompanyDb);

            var notaEncontradaEstaCancelada = ((TableAdapter)table).Collumns["CANCELED"].Value.To<string>() == "Y";

            if (notaEncontradaEstaCancelada)
            {
                throw new Exception("Não é possível realizar essa operação. \nParâmetro: Não permitir transmissão de documento cancelado.");
            }
        }

        /// <summary>
        /// Reads SEFAZ returns for a batch. DANFE recreation and return-file processing are tested
        /// before the state-based dispatch, so they take priority over send and cancel handling.
        /// Send and chargeback batches share LerORetornoEnvio with the same false flag. On failure
        /// it stores the bare exception message, without brackets or an extra history line, and
        /// rethrows unless the batch is Authorized or an email failure was flagged.
        /// </summary>
        public void LeiaORetornoDaSefaz(long processBatchId, SettingCompany setting)
        {
            FALHOU_NO_ENVIO_DO_EMAIL = false;
            try
            {
                _log.InfoFormat($"Executando o lote [{processBatchId}]");
                var lote = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                _log.InfoFormat($"Status do Lote [{lote.StatusIdEnum}]");

                if (lote.DeveRecriarDanfe())
                {
                    RecriarDanfe(lote, setting);
                    return;
                }

                if (lote.ProcessarArquivosDeRetorno())
                {
                    ProcessarArquivosDeRetorno(lote, setting);
                    return;
                }

                if (lote.IsSendProcess())
                {
                    LerORetornoEnvio(lote, setting, false);
                    return;
                }

                if (lote.IsCanceledProcess())
                {
                    LerORetornoDoCancelamento(lote, setting);
                    return;
                }

                if (lote.IsSendChargeBack())
                {
                    LerORetornoEnvio(lote, setting, false);
                    return;
                }

                if (lote.IsDisabling)
                {
                    LerORetornoDaInutilizacao(lote, setting);
                    return;
                }

                throw new Exception("Status inválido");
            }
            catch (Exception ex)
            {
                var lote = DBInvOne.GetByKey<Process>(processBatchId, "Processo");

                if (lote.StatusIdEnum == ProcessStatusEnum.Authorized)
                    return;

                if (FALHOU_NO_ENVIO_DO_EMAIL)
                    throw;

                _processService.UpdateStatus(processBatchId, ProcessStatusEnum.ErrorInternal, ex.Message);
                throw;
            }
        }


        #region Epec

        /// <summary>
        /// EPEC contingency flow: it builds the authorization request, sends a prior-emission event
        /// for its key, and records the outcome. Only an AuthorizedEpec result goes on to build the
        /// nfeProc XML and deliver files.
        /// </summary>
        private void EmitirNotaEmEpecSefaz(Process process, SettingCompany setting)
        {
            // If the batch is already AuthorizedEpec, a history note is added and the event is not
            // sent again.
            if (JaFoiAutorizadoEpec(process)) return;

            // The empty string is passed as the xml argument. The resulting request supplies the
            // key, certificate, emission type and send XML used below.
            var requisicao = ObterRequisicaoDeAutorizacao(process, setting, "");

            var requisicaoEvento = new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDoEPEC(
                CriarEventoPrevioDeEmissaoEmContingencia(requisicao.ChaveDaNotaFiscal, process.ModelId),
                requisicao.Certificate2);

            TENTOU_COMUNICAR_COM_A_SEFAZ = true;

            var retorno = _servicoDeAutorizacao.PedidoDeEPEC(requisicaoEvento);

            var histEpec = ConverterRetornoEpecEmHistoricoDoProcesso(process, setting, retorno, requisicao.tipoDeEmissao);

            // A rejected or other non-authorized result is saved as history with the SEFAZ reason,
            // and the flow stops there.
            if (histEpec.StatusIdEnum != ProcessStatusEnum.AuthorizedEpec)
            {
                _processService.UpdateStatus(histEpec);
                return;
            }

            // If SEFAZ returned no event entries, an empty event is used. Its chNFe and protocol
            // fields are then blank in the XML and in the DANFE call.
            var retornoEvento = retorno.RetornosDosEventos.FirstOrDefault() ??
                    new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEvento();

            var xml = ObterXMLProcEpec(requisicao.dadosDeEnvio.OuterXml, requisicao, retornoEvento);

            var history = CriarHistoricoComXmlDeAutorizacaoParaEpec(process, setting, requisicao, retorno, xml);

            _processService.UpdateStatus(history);



            // In service mode the batch is reloaded and marked for file processing. Otherwise the
            // files are handled inline, and the attachment step uses the paths produced by the XML
            // and DANFE saves, so those must run first.
            if (setting.EnvioViaServico)
            {
                process.GetByKey();
                AtualizarProcessamentoDeArquivos(process, true);
            }
            else
            {
                string nomeCompletoDoXml;
                TenteSalvarOArquivoXmlAutorizado(setting, process, xml, history.KeyNfe, out nomeCompletoDoXml);

                string nomeCompletoDoDanfe;
                TenteSalvarOArquivoDanfe(setting, process, xml, retornoEvento.chNFe, out nomeCompletoDoDanfe);

                TenteEnviarOEmail(process, setting, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao);

                TenteSalvarAnexoNoDocumento(setting, process, nomeCompletoDoXml, nomeCompletoDoDanfe);
            }
        }

        /// <summary>
        /// Turns the enviNFe send XML into an nfeProc document. It swaps the root element and
        /// inserts a protNFe block after &lt;/NFe&gt;, built from the EPEC event return with cStat
        /// fixed at 100.
        /// </summary>
        private string ObterXMLProcEpec(string xml, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDeAutorizacaoDaNotaFiscal requisicao, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEvento retornoEvento)
        {
            var loteDaNota = requisicao.ChaveDaNotaFiscal.IdLote.ParseLoteDaNfe();
            var indSincDaNota = requisicao.ChaveDaNotaFiscal.indSinc;
            var tipoAmbiente = requisicao.tpAmb;
            var chNFeAutorizada = retornoEvento.chNFe;
            // The registration time is formatted with its UTC offset, in invariant culture, as the
            // protocol's dhRecbto.
            var dataHoraAutorizacao = retornoEvento.dhRegEvento.To<DateTime>().ToString("yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
            var iDig = xml.IndexOf("<DigestValue>");
            // The offset 13 is the length of "<DigestValue>". With
            // "<DigestValue>abc</DigestValue>" at index 0, the closing tag is at 16, so the
            // substring starts at 13 with length 16 - 0 - 13 = 3, giving "abc". If the tag is
            // absent, digVal is empty.
            var digVal = iDig < 0 ? string.Empty : xml.Substring(iDig + 13, xml.IndexOf("</DigestValue>", iDig) - iDig - 13);

            var protocoloAutorizacao =
            $@"<protNFe versao=""4.00"">
		                            <infProt>
			                            <tpAmb>{tipoAmbiente}</tpAmb>
			                            <verAplic>GO4.0</verAplic>
			                            <chNFe>{chNFeAutorizada}</chNFe>
			                            <dhRecbto>{dataHoraAutorizacao}</dhRecbto>
			                            <nProt>{retornoEvento.nProt}</nProt>
			                            <digVal>{digVal}</digVal>
			                            <cStat>100</cStat>
			                            <xMotivo>{System.Security.SecurityElement.Escape(retornoEvento.xMotivo)}</xMotivo>
		                            </infProt>
	                            </protNFe>";

            // The first replacement matches only when the opening tag, idLote and indSinc appear
            // exactly in this form with no whitespace between them. The lot comes from IdLote
            // after ParseLoteDaNfe. The protocol is appended after every </NFe> in the string.
            xml = xml.
                Replace($@"<enviNFe versao=""4.00"" xmlns=""http://www.portalfiscal.inf.br/nfe""><idLote>{loteDaNota}</idLote><indSinc>{indSincDaNota}</indSinc>", @"<nfeProc versao=""4.00"" xmlns=""http://www.portalfiscal.inf.br/nfe"">").
                Replace("</enviNFe>", "</nfeProc>").
                Replace("</NFe>", "</NFe>" + protocoloAutorizacao);
            return xml;
        }

        /// <summary>
        /// Builds the history saved when EPEC is authorized. It uses the same fallback event as
        /// ConverterRetornoEpecEmHistoricoDoProcesso. It stores the zipped send XML, and stores the
        /// nfeProc XML as both the return XML and the authorized XML.
        /// </summary>
        private ProcessHist CriarHistoricoComXmlDeAutorizacaoParaEpec(Process process, SettingCompany setting, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDeAutorizacaoDaNotaFiscal requisicao, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEPEC retornoDaRequisicao, string xml)
        {
            ProcessHist history = DBInvOne.CreateObject<ProcessHist>();

            var evento = retornoDaRequisicao.RetornosDosEventos.FirstOrDefault() ??
                new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEvento
                {
                    cStat = retornoDaRequisicao.cStat,
                    xMotivo = retornoDaRequisicao.xMotivo,
                    dhRegEvento = retornoDaRequisicao.dhRecbto,
                    nProt = retornoDaRequisicao.nRec,
                    chNFe = string.Empty,
                };

            // The status and the EPEC situation both derive from the event's cStat, and ReturnId
            // keeps the same code as an int.
            var status = ObterRetornoDoStatusDoEpec(evento.cStat);

            history.xJust = setting.JustificativaContingencia;
            history.dhCont = setting.DataHoraContingencia;
            history.StatusIdEnum = status;
            history.SituacaoEpec = ObterSituacaoEpec(status);
            history.ProvedorSefazId = setting.ProvedorSefazId;
            history.tpEmis = requisicao.tipoDeEmissao;
            history.BatchId = process.BatchId;
            history.ReturnId = evento.cStat.To<int>();

            history.Hist = "XML de envio da NFe para EPEC salvo com sucesso.";
            history.KeyNfe = evento.chNFe;
            history.DateReturn = evento.dhRegEvento;
            history.ProtocolNumber = evento.nProt;
            history.EventTypeEnum = EventTypeEnum.Epec;
            history.Autorizacao = true;
            history.EnviromentId = setting.EnviromentId;
            if (!string.IsNullOrEmpty(requisicao.dadosDeEnvio.OuterXml))
            {
                history.XmlDeEnvio = requisicao.dadosDeEnvio.OuterXml.ZipStr();
            }

            if (!string.IsNullOrEmpty(xml))
            {
                history.XmlDeRetorno = xml.ZipStr();
                history.XmlAutorizado = xml.ZipStr();
            }
            return history;
        }

        /// <summary>
        /// Detects a repeated EPEC run. It logs a history entry with the current status and no
        /// email, and tells the caller to stop.
        /// </summary>
        private bool JaFoiAutorizadoEpec(Process process)
        {
            if (process.StatusIdEnum == ProcessStatusEnum.AuthorizedEpec)
            {
                string msg = $"Documento {process.KeyNfe} já foi autorizado em EPEC.";
                _processService.AddHistoricBy(process.BatchId, msg, process.StatusIdEnum, EnvioDeEmailStatusEnum.Nenhum);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the raw EPEC return into history. It uses the first event, or the batch-level
        /// cStat, reason, time and receipt when no event came back. In that fallback chNFe is empty
        /// and tpEvento keeps the default of a new RetornoDoEvento, which both feed into FileName.
        /// The send and return XMLs are zipped only when they are present.
        /// </summary>
        private ProcessHist ConverterRetornoEpecEmHistoricoDoProcesso(Process process, SettingCompany setting, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEPEC retornoDaRequisicao, short tipoDeEmissaoId)
        {
            ProcessHist historico = DBInvOne.CreateObject<ProcessHist>();

            var evento = retornoDaRequisicao.RetornosDosEventos.FirstOrDefault() ??
                new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEvento
                {
                    cStat = retornoDaRequisicao.cStat,
                    xMotivo = retornoDaRequisicao.xMotivo,
                    dhRegEvento = retornoDaRequisicao.dhRecbto,
                    nProt = retornoDaRequisicao.nRec,
                    chNFe = string.Empty,
                };

            var status = ObterRetornoDoStatusDoEpec(evento.cStat);

            historico.xJust = setting.JustificativaContingencia;
            historico.dhCont = setting.DataHoraContingencia;
            historico.StatusIdEnum = status;
            historico.SituacaoEpec = ObterSituacaoEpec(status);
            historico.ProvedorSefazId = setting.ProvedorSefazId;
            historico.tpEmis = tipoDeEmissaoId;
            historico.BatchId = process.BatchId;
            historico.ReturnId = evento.cStat.To<int>();

            historico.Hist = evento.xMotivo;
            historico.KeyNfe = evento.chNFe;
            historico.DateReturn = evento.dhRegEvento;
            historico.ProtocolNumber = evento.nProt;
            historico.EventTypeEnum = EventTypeEnum.Epec;
            historico.Autorizacao = true;
            historico.EnviromentId = setting.EnviromentId;
            historico.FileName = $"envEvento{evento.tpEvento}-{evento.chNFe}.xml";

            if (!string.IsNullOrEmpty(retornoDaRequisicao.XmlEnvio))
            {
                historico.XmlDeEnvio = retornoDaRequisicao.XmlEnvio.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoDaRequisicao.XmlRetorno))
            {
                historico.XmlDeRetorno = retornoDaRequisicao.XmlRetorno.ZipStr();
            }

            return historico;
        }

        /// <summary>
        /// Only AuthorizedEpec maps to pending EPEC reconciliation, and every other status maps to
        /// Nenhum.
        /// </summary>
        private StatusEpecEnum ObterSituacaoEpec(ProcessStatusEnum status)
        {
            switch (status)
            {
                case ProcessStatusEnum.AuthorizedEpec:
                    return StatusEpecEnum.PendenteDeConciliacaoEPEC;
                case ProcessStatusEnum.RejectedEpec:
                    return StatusEpecEnum.Nenhum;
                default:
                    return StatusEpecEnum.Nenhum;
            }
        }
        #endregion

        /// <summary>
        /// Normal authorization path for send and chargeback batches. The request is built before
        /// the return-status check. When the document already has a return status, SEFAZ is not
        /// contacted.
        /// </summary>
        private void EmitirNotaNaSefaz(Process process, SettingCompany setting, ProcessStatusEnum processStatusEnum)
        {
            var requisicaoNfeAutorizacao = ObterRequisicaoDeAutorizacao(process, setting, "");

            if (_servicoAuxiliarDoProcesso.DocumentoComStatusDeRetorno(process)) return;

            TENTOU_COMUNICAR_COM_A_SEFAZ = true;

            var retorno = PedidoDeAutorizacao(process, setting, requisicaoNfeAutorizacao);
            // This flag means PedidoDeAutorizacao requeued the batch after a communication
            // failure. Nothing is read, and the batch status is left as written there.
            if (retorno.NaoAtualizarRetorno)
                return;

            // The status argument, AwaintingReturn or AwaitingChargeBackRequest from
            // EnvioParaSefaz, is used only on the asynchronous path.
            if (EnvioAssincrono(setting, process))
            {
                LerORetornoDaRequisicaoAssincrona(process, setting, retorno, processStatusEnum);
            }
            else
            {
                LerORetornoDaRequisicao(process, setting, retorno);
            }
        }

        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao PedidoDeAutorizacao(Process process, SettingCompany setting, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDeAutorizacaoDaNotaFiscal requisicaoNfeAutorizacao)
        {
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao retorno = new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao();

            // NFC-e contingency emissions and requests of emission type 9 are switched to the
            // normal type before sending.
            if (process.IsEmissaoContigenciaNfce() || requisicaoNfeAutorizacao.tipoDeEmissao == 9)
                requisicaoNfeAutorizacao.tipoDeEmissao = TIPO_DE_EMISSAO_NORMAL;

            // Example: the first two failures (i = 0 and 1) each add a history line and retry. A
            // third failure increments TEnvAuto and TReEnvAuto. If TReEnvAuto was 1 it becomes 2,
            // and in service mode the batch is requeued. If it was 3 it becomes 4, which exceeds
            // 3, so the exception is rethrown. Outside service mode the third failure always
            // rethrows.
            for (var i = 0; i < MAXIMO_DE_TENTATIVAS_DE_COMUNICACAO; i++)
            {
                string mensagem;
                try
                {
                    retorno = _servicoDeAutorizacao.PedidoDeAutorizacao(requisicaoNfeAutorizacao);
                    break;
                }
                catch (Exception ex)
                {
                    if (i < 2)
                    {
                        mensagem = string.Format("[{0}] - Erro na tentativa de comunicação. Erro: {1}", i + 1, ex.Message);

                        _processService.AddHistoric(setting,
                            process.BatchId,
                            ProcessStatusEnum.ErrorInternal,
                            mensagem);
                        continue;
                    }
                    else
                    {
                        // The batch is reloaded before its counters are incremented, so the
                        // increments apply to the stored values and not to a stale copy.
                        process.GetByKey();

                        process.TEnvAuto++;
                        process.TReEnvAuto++;
                        process.Update();

                        if (!setting.EnvioViaServico || (setting.EnvioViaServico && process.TReEnvAuto > MAXIMO_DE_TENTATIVAS_DE_REENVIO))
                        {
                            throw;
                        }

                        mensagem = "Documento reenviado para a fila de autorização devido a um erro de comunicação com a SEFAZ. Erro: " + ex.Message;
                        _processService.AddHistoric(setting,
                           process.BatchId,
                           ProcessStatusEnum.ErrorInternal,
                           mensagem);

                        // This marker result tells both EmitirNotaNaSefaz overloads to stop
                        // without reading a return.
                        return new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao()
                        {
                            NaoAtualizarRetorno = true,
                        };
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Public overload that sends caller-supplied XML. Here a missing licence throws an
        /// exception instead of setting the batch status. There is no return-status check before
        /// sending.
        /// </summary>
        public void EmitirNotaNaSefaz(Process process, SettingCompany setting, string xml, ProcessStatusEnum processStatusEnum)
        {
            string mensagemLicenciamento;
            if (NaoEstaLicenciadoParaComunicarComASefaz(setting, out mensagemLicenciamento))
                throw new Exception(mensagemLicenciamento);

            var requisicaoNfeAutorizacao = ObterRequisicaoDeAutorizacao(process, setting, xml);

            TENTOU_COMUNICAR_COM_A_SEFAZ = true;

            var retorno = PedidoDeAutorizacao(process, setting, requisicaoNfeAutorizacao);

            if (retorno.NaoAtualizarRetorno)
                return;

            if (EnvioAssincrono(setting, process))
            {
                LerORetornoDaRequisicaoAssincrona(process, setting, retorno, processStatusEnum);
            }
            else
            {
                LerORetornoDaRequisicao(process, setting, retorno);
            }
        }
    }
}
