/*
 * Sends NF-e events to SEFAZ for a stored event record and records the outcome. Each sender loads
 * the EventProcessNfe and its prepared event data, fills a request with version 4.00, a fixed
 * schema and tpAmb 1 in production (2 otherwise), signs it with the company certificate and calls
 * the authorization service. Reform-tax events go to a lazily created service. When cStat equals
 * StatusEventoProcessado, the return is rebuilt as procEventoNFe. After the history is added,
 * authorized actor, delivery-failure and reform-tax events have their files processed. Every
 * public sender marks the event ErrorInternal and rethrows on failure.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using InvoiceOne.DI.Companies;
using TaxOne.DI.Dimob;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Events.ReformaTributaria;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using PagamentoEconf = TaxOne.Dominio.Nfe.PagamentoEconf;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Sends the interested-actor event. The CPF/CNPJ and sharing permission come from
        /// GetEventAtorInteressado, while lot, UF, key and sequence come from the stored event.
        /// Unlike the other senders, the status is written through
        /// _letterCorrentironReturnXml.UpdateEventStatus after hist.Add rather than on
        /// eventProcess, and the certificate uses the parent process's CompanyId.
        /// </summary>
        public void EnvioDeEventoAtorInteressadoNfe(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);

                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var atorInteressado = _eventProcessService.GetEventAtorInteressado(eventId);

                var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");

                var envioEvento = _eventProcessService.ObterEventoDoInteresseAtor(eventId);
                var compSource = _compService.GetByKey(eventProcess.CompanyId);

                var eventoInteresseNfe = new EventoAtorInteressadoNfe
                {
                    IdLote = envioEvento.idLote.To<ulong>(),
                    cUF = envioEvento.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = compSource.TaxId1,
                    CPF = compSource.TaxIdCpf,
                    ChaveDeAcesso = envioEvento.evento.infEvento.chNFe,
                    nSeqEvento = envioEvento.evento.infEvento.nSeqEvento,
                    CpfCnpj = atorInteressado.CpfCnpjAtorInteressado,
                    PermitirCpfCnpjCompartilharNfe = atorInteressado.PermitirCpfCnpjCompatilharNfe,
                };

                var x509Certificate2 = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);

                var requisicaoNfe = new RequisicaoDoEventoAtorInteresseNfe(eventoInteresseNfe, x509Certificate2);

                var retornoInteresseNfe = _servicoDeAutorizacao.PedidoDeEventoAtorInteressadoNfe(requisicaoNfe);

                // Only a processed event gets its return rebuilt as procEventoNFe; in every other
                // case XmlRetorno stays as SEFAZ sent it.
                if (retornoInteresseNfe.cStat == StatusEventoProcessado)
                    retornoInteresseNfe.XmlRetorno = ObterXmlProcEvent(retornoInteresseNfe.XmlEnvio, retornoInteresseNfe.XmlRetorno);

                var hist = ObterHistoricoAtorInteressado(eventProcess, setting, retornoInteresseNfe);

                hist.Add();

                _letterCorrentironReturnXml.UpdateEventStatus(hist.EventId, hist.ReturnId, hist.Hist);

                // Only authorized events go on to file saving, e-mail and cloud sync; other
                // outcomes stop once the history is stored.
                if (hist.StatusIdEnum != ProcessStatusEnum.Authorized)
                    return;

                ProcessarArquivosDeEventos(eventProcess, setting, hist.XmlProcEvento.UnZipStr());
            }
            catch (Exception exception)
            {
                // The event is marked ErrorInternal with the message before the rethrow, so the
                // failure shows both on the record and to the caller.
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Sends the delivery-failure event. GPS position, date, reason text, reason code, attempt
        /// number, date hash and protocol come from GetInsucessoDeEntrega, while the attempt hash
        /// comes from the stored event's detEvento. The history's status is copied to eventProcess,
        /// then the history is added before the event is updated.
        /// </summary>
        public void EnvioDeEventoInsucessoDeEntrega(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);

                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var insucessoDeEntrega = _eventProcessService.GetInsucessoDeEntrega(eventId);
                var envioEvento = _eventProcessService.ObterEventoInsucessoEntrega(eventId);

                var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");

                var eventoInfo = envioEvento.evento;
                var compSource = _compService.GetByKey(eventProcess.CompanyId);

                var eventoInsucessoDeEntrega = new EventoInsucessoDeEntrega
                {
                    IdLote = envioEvento.idLote.To<ulong>(),
                    cUF = envioEvento.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = compSource.TaxId1,
                    CPF = compSource.TaxIdCpf,
                    ChaveDeAcesso = envioEvento.evento.infEvento.chNFe,
                    nSeqEvento = eventoInfo?.infEvento?.nSeqEvento,
                    LongGPS = insucessoDeEntrega.LongGps,
                    LatGPS = insucessoDeEntrega.LatGps,
                    DataHoraFalhaEntrega = insucessoDeEntrega.DateTimeReasonDelivery,
                    MensagemFalhaEntrega = insucessoDeEntrega.ReasonDescription,
                    MotivoFalhaEntrega = (int)insucessoDeEntrega.ReasonCode,
                    NumeroTentativa = (int)insucessoDeEntrega.AttemptNumber,
                    HashDataHoraFalhaEntrega = insucessoDeEntrega.HashDateTimeReasonDelivery,
                    HashMotivoFalhaEntrega = eventoInfo?.infEvento?.detEvento.hashTentativaEntrega,
                    nProt = insucessoDeEntrega.NProt,
                };


                var x509Certificate2 = _servicoDoCertificado.CarregarCertificadoMais(eventProcess.CompanyId);

                var requisicaoNfe = new RequisicaoDoEventoInsucessoEntrega(eventoInsucessoDeEntrega, x509Certificate2);

                var retornoNfe = _servicoDeAutorizacao.PedidoDeEventoInsucessoEntrega(requisicaoNfe);
                if (retornoNfe.cStat == StatusEventoProcessado)
                    retornoNfe.XmlRetorno = ObterXmlProcEvent(retornoNfe.XmlEnvio, retornoNfe.XmlRetorno);

                var hist = ObterHistoricoInsucessoEntrega(eventProcess, retornoNfe, insucessoDeEntrega, false);
                eventProcess.StatusEnum = hist.StatusIdEnum;

                hist.Add();
                eventProcess.Update();

                if (hist.StatusIdEnum != ProcessStatusEnum.Authorized)
                    return;

                ProcessarArquivosDeEventos(eventProcess, setting, hist.XmlProcEvento.UnZipStr());
            }
            catch (Exception exception)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Shared path for reform-tax events. The reform-tax service builds and sends the event and
        /// returns the event record with its history. The status is copied onto the event, the
        /// history is added and the event updated. An event-cancellation event also registers the
        /// cancellation on the event it cancels, and only authorized results reach file processing.
        /// </summary>
        public void EnvioDeEventoReformaTributaria(long pBatchId, int eventId, SettingCompany setting, EventTypeEnum tipoEvento)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}] — evento RT [{1}]", pBatchId, tipoEvento);

                var resultado = ObterServicoEventosReformaTributaria().Enviar(eventId, setting, tipoEvento);

                resultado.EventProcess.StatusEnum = resultado.Historico.StatusIdEnum;
                resultado.Historico.Add();
                resultado.EventProcess.Update();

                if (resultado.EventProcess.EventTypeEnum == EventTypeEnum.CancelamentoDeEvento)
                    _eventProcessService.RegistrarCancelamentoNoEventoCancelado(resultado.EventProcess, resultado.Historico);

                if (resultado.Historico.StatusIdEnum != ProcessStatusEnum.Authorized)
                    return;

                ProcessarArquivosDeEventos(resultado.EventProcess, setting, resultado.Historico.XmlProcEvento.UnZipStr());
            }
            catch (Exception exception)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Each of these wrappers only fixes the event type passed to
        /// EnvioDeEventoReformaTributaria.
        /// </summary>
        public void EnvioDeEventoPagamentoIntegralCreditoPresumido(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.PagamentoIntegralCreditoPresumido);

        public void EnvioDeEventoImportacaoAlcZfmNaoConvertidaIsencao(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao);

        public void EnvioDeEventoPerecimentoPerdaTransporteFornecedor(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.PerecimentoPerdaTransporteFornecedor);

        public void EnvioDeEventoFornecimentoNaoRealizadoPagamentoAntecipado(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.FornecimentoNaoRealizadoPagamentoAntecipado);

        public void EnvioDeEventoPrevisaoEntrega(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.PrevisaoEntrega);

        public void EnvioDeEventoApropriacaoCreditoPresumido(long pBatchId, int eventId, SettingCompany setting)
            => EnvioDeEventoReformaTributaria(pBatchId, eventId, setting, EventTypeEnum.CreditoPresumido);

        /// <summary>
        /// Builds the reform-tax service on first use from the event, company, certificate and
        /// authorization services. It is cached in _servicoEventosReformaTributaria, so later calls
        /// reuse that instance.
        /// </summary>
        private ServicoDeComunicacaoEventosReformaTributaria ObterServicoEventosReformaTributaria()
        {
            if (_servicoEventosReformaTributaria != null)
                return _servicoEventosReformaTributaria;

            _servicoEventosReformaTributaria = new ServicoDeComunicacaoEventosReformaTributaria(
                _eventProcessService,
                _compService,
                _servicoDoCertificado,
                _servicoDeAutorizacao);

            return _servicoEventosReformaTributaria;
        }

        /// <summary>
        /// Sends the ECONF event with one payment per stored ECONF row, converted by
        /// ConverterEventEconfParaPagamento, and with the model taken from the parent process. It
        /// ends after storing the history and event status; no event files are processed here.
        /// </summary>
        public void EnvioDeEventoEconf(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);

                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var econfList = _eventProcessService.GetProcessEconf(eventId);
                var envioEvento = _eventProcessService.ObterEventoEconf(eventId);

                var eventoInfo = envioEvento.evento;

                var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo da NF-e");
                var compSource = _compService.GetByKey(eventProcess.CompanyId);

                var eventoEconfNfe = new EventoEconf
                {
                    IdLote = envioEvento.idLote.To<ulong>(),
                    cUF = envioEvento.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    mod = process.ModelId.To<short>(),
                    CNPJ = compSource.TaxId1,
                    CPF = compSource.TaxIdCpf,
                    ChaveDeAcesso = envioEvento.evento.infEvento.chNFe,
                    nSeqEvento = eventoInfo?.infEvento?.nSeqEvento,
                    Pagamentos = econfList.Select(ConverterEventEconfParaPagamento).ToList()
                };

                var x509Certificate2 = _servicoDoCertificado.CarregarCertificadoMais(eventProcess.CompanyId);

                var requisicaoNfe = new RequisicaoDoEventoEconf(eventoEconfNfe, x509Certificate2);

                var retornoNfe = _servicoDeAutorizacao.PedidoDeEventoEconf(requisicaoNfe);
                if (retornoNfe.cStat == StatusEventoProcessado)
                    retornoNfe.XmlRetorno = ObterXmlProcEvent(retornoNfe.XmlEnvio, retornoNfe.XmlRetorno);

                var hist = ObterHistoricoEconf(eventProcess, retornoNfe, econfList, cancelamento: false);
                eventProcess.StatusEnum = hist.StatusIdEnum;

                hist.Add();
                eventProcess.Update();
            }
            catch (Exception exception)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Builds a procEventoNFe document by text replacement. The exact opening tag envEvento
        /// versao="1.00" with the NF-e namespace becomes procEventoNFe, the closing envEvento is
        /// dropped and the sent contents are kept. The inner XML of the first retEvento in the
        /// answer is wrapped in a new retEvento, and the document is closed. A differently written
        /// opening tag is not renamed, and an answer without retEvento makes nodeTagList[0] null
        /// and throws.
        /// </summary>
        private string ObterXmlProcEvent(string xmlEnvio, string xmlRetorno)
        {
            var xmlResult = xmlEnvio;

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlRetorno);

            xmlResult = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        xmlResult
                            .Replace("<envEvento versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">",
                                "<procEventoNFe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
                            .Replace("</envEvento>", "");

            var nodeTagList = xmlDoc.GetElementsByTagName("retEvento");
            xmlResult += "\t<retEvento versao=\"1.00\" xmlns:ns0=\"http://www.w3.org/2000/09/xmldsig#\">" +
                         nodeTagList[0].InnerXml + "</retEvento></procEventoNFe>";


            return xmlResult;
        }

        /// <summary>
        /// Maps one stored ECONF payment to the request format. PaymentType is zero-padded to two
        /// digits, so 3 becomes "03". The card operator code, when present, is parsed to int and
        /// padded the same way ("7" becomes "07"); when absent it stays empty. The value goes
        /// through ParseDecimalToStringF2, and every CNPJ passes through
        /// RemoverCaracteresDoCpfCnpj.
        /// </summary>
        private PagamentoEconf ConverterEventEconfParaPagamento(EventProcessEconfPag eventEconf)
        {
            return new PagamentoEconf
            {
                IndicadorDePagamento = eventEconf.PaymentIndicator,
                MeioDePagamento = eventEconf.PaymentType.ToString("00"),
                DescricaoPagamento = eventEconf.PaymentDescription,
                ValorPago = eventEconf.PaymentValue.ParseDecimalToStringF2(),
                DataPagamento = eventEconf.PaymentDate,
                CnpjQueProcessouOPagamento = eventEconf.CNPJProcessor.RemoverCaracteresDoCpfCnpj(),
                UfPagamentoProcessado = eventEconf.StateProcessor,
                BandeiraDoCartao = string.IsNullOrEmpty(eventEconf.CardOperatorCode) ? string.Empty : eventEconf.CardOperatorCode.To<int>().ToString("00"),
                NumeroAutorizacao = eventEconf.TransactionAuthorizationNumber,
                CnpjPagamentoRecebido = eventEconf.BeneficiaryCNPJ.RemoverCaracteresDoCpfCnpj(),
                UfPagamentoRecebido = eventEconf.BeneficiaryState,
                CnpjInstituicaoFinanceira = eventEconf.FinancialInstitutionCNPJ.RemoverCaracteresDoCpfCnpj()
            };
        }

        /// <summary>
        /// Reloads the record first. When EnvioViaServico is set, it only calls
        /// AtualizarProcessamentoDeArquivosDoEvento with true and returns. Otherwise it saves the
        /// XML, tries the e-mail with the event's e-mail status and updates the event for cloud
        /// sync, in that order.
        /// </summary>
        private void ProcessarArquivosDeEventos(EventProcessNfe eventProcess, SettingCompany setting, string xml)
        {
            eventProcess.GetByKey();
            if (setting.EnvioViaServico)
            {
                AtualizarProcessamentoDeArquivosDoEvento(eventProcess, true);
                return;
            }

            var propriedadesDoEvento = ObterPropriedadesDoEvento(eventProcess);
            SalvarXmlDeRetornoDoEvento(eventProcess, setting, propriedadesDoEvento, xml);
            TenteEnviarOEmailDoEvento(eventProcess, setting, propriedadesDoEvento.EnvioDeEmailStatusEnum);
            AtualizarEventProcessParaSincCloud(eventProcess, setting);
        }

        /// <summary>
        /// Writes "&lt;DescEvento&gt;-&lt;BatchId&gt;.xml" to the SEFAZ XML folder chosen by the
        /// note's authorization date. An existing file is left untouched, yet the success line is
        /// still added. Exceptions are logged with the message, inner exception and stack trace,
        /// recorded as MaintenanceFile history and not rethrown.
        /// </summary>
        private void SalvarXmlDeRetornoDoEvento(EventProcessNfe eventProcess, SettingCompany setting, PropriedadesDoEvento propriedadesDoEvento, string conteudo)
        {
            var dhAutorizacao = Arquivos.DataDeAutorizacaoDaNota.ObterPor(eventProcess.ProcessBatchId, setting);
            var path = setting.ObterCaminhoDoXmlSefaz($"{propriedadesDoEvento.DescEvento}-{eventProcess.BatchId}.xml", dhAutorizacao, true);

            try
            {
                if (!System.IO.File.Exists(path))
                    System.IO.File.WriteAllText(path, conteudo);

                var messageInfo = $"Arquivo XML {eventProcess.EventTypeEnum.To<int>()} - {eventProcess.BatchId} salvo no diretório {path}.";
                AddHistoricEventBy(eventProcess, messageInfo, ProcessStatusEnum.MaintenanceFile, StatusWebClientEnum.Nenhum);
            }
            catch (Exception ex)
            {
                var errorMessage =
                    $"Erro ao salvar o arquivo XML {eventProcess.EventTypeEnum.To<int>()} - {eventProcess.BatchId} no diretório {path}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(errorMessage);
                AddHistoricEventBy(eventProcess, errorMessage, ProcessStatusEnum.MaintenanceFile, StatusWebClientEnum.Nenhum);
            }
        }

        /// <summary>
        /// Cancels an ECONF event using the same request as EnvioDeEventoEconf, but without
        /// payments and with nProt from the first stored ECONF row. It is sent through
        /// PedidoDeEventoCancelamentoEconf, and the history is built with cancelamento: true. With
        /// no rows, FirstOrDefault gives null and reading ProtocolNumber throws, which the catch
        /// records as ErrorInternal.
        /// </summary>
        public void CancelamentoDeEventoEconf(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);

                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var econfList = _eventProcessService.GetProcessEconf(eventId);
                var envioEvento = _eventProcessService.ObterEventoEconf(eventId);

                var eventoInfo = envioEvento.evento;

                var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo da NF-e");
                var compSource = _compService.GetByKey(eventProcess.CompanyId);

                var eventoEconfNfe = new EventoEconf
                {
                    IdLote = envioEvento.idLote.To<ulong>(),
                    cUF = envioEvento.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = compSource.TaxId1,
                    CPF = compSource.TaxIdCpf,
                    mod = process.ModelId.To<short>(),
                    ChaveDeAcesso = envioEvento.evento.infEvento.chNFe,
                    nSeqEvento = eventoInfo?.infEvento?.nSeqEvento,
                    nProt = econfList.FirstOrDefault().ProtocolNumber
                };

                var x509Certificate2 = _servicoDoCertificado.CarregarCertificadoMais(eventProcess.CompanyId);

                var requisicaoNfe = new RequisicaoDoEventoEconf(eventoEconfNfe, x509Certificate2);

                var retornoNfe = _servicoDeAutorizacao.PedidoDeEventoCancelamentoEconf(requisicaoNfe);
                if (retornoNfe.cStat == StatusEventoProcessado)
                    retornoNfe.XmlRetorno = ObterXmlProcEvent(retornoNfe.XmlEnvio, retornoNfe.XmlRetorno);

                var hist = ObterHistoricoEconf(eventProcess, retornoNfe, econfList, cancelamento: true);
                eventProcess.StatusEnum = hist.StatusIdEnum;

                hist.Add();
                eventProcess.Update();
            }
            catch (Exception exception)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, exception.Message);

                throw;
            }
        }
    }
}
