/*
 * Sends NF-e delivery-proof and delivery-failure events to SEFAZ and records each outcome as
 * history on the stored event row. In each of the three sending methods, the code loads the event
 * by id, plus its batch process and company, and builds a request from the stored event XML and
 * the company certificate. It sends the request through the authorization service and turns the
 * reply into an EventProcessHistNfe, whose status is copied onto the event before both are saved.
 * In those methods any exception marks the event as an internal error and is rethrown. Private
 * helpers map event types to email and web-client pending states, save return files, try the event
 * email, sync to the cloud, and build history rows for correction letters and interested-party
 * events.
 */
using System;
using System.Linq;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Cte.Sefaz;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Nfe.Sefaz.EventoInsucesso;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Importers.DFe;
using TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        ///   Envio de Evento do comprovante de entrega da NFe para o Sefaz
        /// </summary>
        /// <param name="pBatchId">ID do lote</param>
        public void EnvioDeEventoComprovanteDeEntrega(long pBatchId, int eventId, SettingCompany setting)
        {
            // Everything from loading to saving sits in one try, so a missing record, an empty
            // event array or a failed SEFAZ call all end in the catch below.
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);
                // The event row is looked up by eventId, not by pBatchId; pBatchId is used only
                // for logging and for the error status update.
                var processEvento = DBInvOne.GetByKey<EventProcessNfe>(eventId);

                // The batch process supplies ModelId, which becomes the mod field of the request.
                var processo = DBInvOne.GetByKey<Processes.Process>(processEvento.ProcessBatchId);
                var comprovanteEntrega = _eventProcessService.GetComprovanteDeEntrega(eventId);
                // Only the first event in the stored envelope is used; an empty array throws here
                // and goes to the catch.
                var eventoComprovanteEntrega = _eventProcessService.ObterEventoComprovanteEntrega(eventId);
                var evento = eventoComprovanteEntrega.evento[0];
                var empresa = _compService.GetByKey(processEvento.CompanyId);
                // Fields come from three sources: the stored envelope (lot id, organ, access key,
                // sequence, hash), the delivery-proof record (GPS, signer, delivery time) and the
                // company (CNPJ and CPF). tpAmb is 1 when the setting is Production and 2 for any
                // other environment.
                var eventoDeCanhotoDigital = new EventoDeCanhotoDigital
                {
                    IdLote = eventoComprovanteEntrega.idLote.To<ulong>(),                    
                    cUF = evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    VerAplic = "TaxPlus NFE",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = empresa.TaxId1,
                    CPF = empresa.TaxIdCpf,
                    ChaveDeAcesso = evento.infEvento.chNFe,
                    nSeqEvento = evento?.infEvento?.nSeqEvento,
                    LongGPS = comprovanteEntrega.LongGps,
                    LatGPS = comprovanteEntrega.LatGps,
                    AssinanteComprovante = comprovanteEntrega.ResponsibleReceipt,
                    NumeroDocumentoAssinanteComprovante = comprovanteEntrega.ResponsibleDocumentNumber,
                    DataHoraEntrega = comprovanteEntrega.DateTimeProofDelivery,
                    HashComprovante = evento.infEvento.detEvento.hashComprovante,
                    mod = processo.ModelId.To<short>()
                };
                // The certificate is loaded per company, so each request is signed with the
                // certificate of the event's own company.
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(processEvento.CompanyId);
                var dadosDaRequisicao = new RequisicaoDoCanhotoDigital(eventoDeCanhotoDigital, certificado);
                var retornoEnvioEvento = _servicoDeAutorizacao.PedidoDeEventoComprovanteEntrega((dadosDaRequisicao));

                // Only a reply whose cStat equals StatusEventoProcessado gets its return XML
                // replaced by what ObterXmlProcEvent builds from the sent and returned XML; other
                // replies keep the raw return XML for the history.
                if (retornoEnvioEvento.cStat == StatusEventoProcessado)
                {
                    retornoEnvioEvento.XmlRetorno = ObterXmlProcEvent(retornoEnvioEvento.XmlEnvio, retornoEnvioEvento.XmlRetorno);
                }

                // The history entry decides the event's new status; it is copied onto the event
                // before the history row is added and the event updated, so both rows carry the
                // same status.
                var ultimoHistoricoComprovanteEntrega = ObterHistoricoComprovanteEntrega(processEvento, setting, retornoEnvioEvento, comprovanteEntrega);
                processEvento.StatusEnum = ultimoHistoricoComprovanteEntrega.StatusIdEnum;
                ultimoHistoricoComprovanteEntrega.Add();
                processEvento.Update();
            }
            catch (Exception ex)
            {
                // The event is marked ErrorInternal with the exception message, then the exception
                // is rethrown so the caller still sees the failure.
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, ex.Message, null);
                throw;
            }
        }

        /// <summary>
        ///   Cancelamento de comprovante de entrega
        /// </summary>
        /// <param name="pBatchId">ID do lote</param>
        public void CancelamentoDeEventoComprovanteDeEntrega(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);
                // Same flow as the delivery-proof send, but the request carries the protocol
                // number nProt of the proof being cancelled instead of GPS, signer and hash data.
                var processEvento = DBInvOne.GetByKey<EventProcessNfe>(eventId);

                var processo = DBInvOne.GetByKey<Processes.Process>(processEvento.ProcessBatchId);
                var comprovanteEntrega = _eventProcessService.GetComprovanteDeEntrega(eventId);
                var eventoComprovanteEntrega = _eventProcessService.ObterEventoComprovanteEntrega(eventId);
                var evento = eventoComprovanteEntrega.evento[0];
                var empresa = _compService.GetByKey(processEvento.CompanyId);
                var eventoDeCanhotoDigital = new EventoDeCanhotoDigital
                {
                    IdLote = eventoComprovanteEntrega.idLote.To<ulong>(),
                    cUF = evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    VerAplic = "TaxPlus NFE",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = empresa.TaxId1,
                    CPF = empresa.TaxIdCpf,
                    ChaveDeAcesso = evento.infEvento.chNFe,
                    nSeqEvento = evento?.infEvento?.nSeqEvento,
                    nProt = comprovanteEntrega.NProt,
                    mod = processo.ModelId.To<short>()

                };
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(processEvento.CompanyId);
                var dadosDaRequisicao = new RequisicaoDoCanhotoDigital(eventoDeCanhotoDigital, certificado);
                // The cancellation goes through its own authorization call but reuses the
                // delivery-proof request type.
                var retornoCancelamentoEnvioEvento = _servicoDeAutorizacao.PedidoDeCancelamentoEventoComprovanteEntrega(dadosDaRequisicao);

                // As in the send, only a processed reply gets its return XML rebuilt by
                // ObterXmlProcEvent.
                if (retornoCancelamentoEnvioEvento.cStat == StatusEventoProcessado)
                {
                    retornoCancelamentoEnvioEvento.XmlRetorno = ObterXmlProcEvent(retornoCancelamentoEnvioEvento.XmlEnvio, retornoCancelamentoEnvioEvento.XmlRetorno);
                }

                // Cancellation uses its own history builder, which, unlike the send, takes no
                // delivery-proof record.
                var ultimoHistoricoCancelamentoCancelaEntrega = ObterHistoricoCancelamentoComprovanteEntrega(processEvento, setting, retornoCancelamentoEnvioEvento);
                processEvento.StatusEnum = ultimoHistoricoCancelamentoCancelaEntrega.StatusIdEnum;
                ultimoHistoricoCancelamentoCancelaEntrega.Add();
                processEvento.Update();
            }
            catch (Exception ex)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, ex.Message, null);
                throw;
            }
        }

        /// <summary>
        /// Sends the event email only when mail is enabled in the settings. A failure is not
        /// rethrown: the message, inner exception and stack trace are logged and stored as a
        /// history entry with status MaintenanceFile, so the calling flow goes on.
        /// </summary>
        private void TenteEnviarOEmailDoEvento(EventProcessNfe process, SettingCompany setting, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            if (!setting.MailEnabled)
                return;

            string mensagem;
            try
            {
                // The email state to report is chosen by the caller and passed through unchanged
                // with the event id.
                _servicoDeEmail.SendMailEevent(process.Id, envioDeEmailStatusEnum);
            }
            catch (Exception exc)
            {
                // For example, an event type whose value is 3 in batch 10 gives text starting
                // "Erro ao enviar o e-mail do evento de 3 - 10".
                mensagem = $"Erro ao enviar o e-mail do evento de {process.EventTypeEnum.To<int>()} - {process.BatchId}. Erro: [{exc.Message}] [{exc.InnerException}] \n [{exc.StackTrace}]";
                _log.InfoFormat(mensagem);
                AddHistoricEventBy(process, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// Syncs the event to the cloud only when UsarCanhotoDigital is on and
        /// EventoReformaTributariaTipos does not mark the type to be skipped; either early return
        /// means no call is made.
        /// </summary>
        private void EnviarEventoParaOAmbienteCloud(Events.EventProcessNfe eventProcessNfe, SettingCompany setting)
        {
            if (setting.UsarCanhotoDigital == false) return;
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(eventProcessNfe.EventTypeEnum)) return;

            _servicoAuxiliarCloud.SincronizarEventoComDocumento(eventProcessNfe);
        }

        /// <summary>
        /// Maps an event type to a description and the pending email and web-client states. Both
        /// extension requests share one mapping. In the default branch only tax-reform types get a
        /// description, made of "RT-" plus the enum's integer value, so 7 gives "RT-7". Their
        /// states, and everything for other types, stay as a new PropriedadesDoEvento leaves them.
        /// </summary>
        private PropriedadesDoEvento ObterPropriedadesDoEvento(EventProcessNfe eventProcess)
        {
            var propriedades = new PropriedadesDoEvento();
            switch (eventProcess.EventTypeEnum)
            {
                case EventTypeEnum.LetterCorrection:
                {
                    propriedades.DescEvento = "CCe";
                    propriedades.EnvioDeEmailStatusEnum = EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao;
                    propriedades.StatusWebClientEnum = StatusWebClientEnum.PendenteCartaDeCorrecao;
                    break;
                }
                case EventTypeEnum.PedidoProrrogacao1Prazo:
                case EventTypeEnum.PedidoProrrogacao2Prazo:
                {
                    propriedades.DescEvento = "Prorrogacao";
                    propriedades.EnvioDeEmailStatusEnum = EnvioDeEmailStatusEnum.AguardandoEnvioDaProrrogacao;
                    propriedades.StatusWebClientEnum = StatusWebClientEnum.PendenteProrrogacao;
                    break;
                }
                case EventTypeEnum.AtorInteressadoNfe:
                {
                    propriedades.DescEvento = "Ator-interecado";
                    propriedades.EnvioDeEmailStatusEnum = EnvioDeEmailStatusEnum.AguardandoEnvioAtorInteressado;
                    propriedades.StatusWebClientEnum = StatusWebClientEnum.PendenteAtorInteressado;
                    break;
                }
                case EventTypeEnum.FailureDelivery:
                {
                    propriedades.DescEvento = "Insucesso-entrega";
                    propriedades.EnvioDeEmailStatusEnum = EnvioDeEmailStatusEnum.AguardandoEnvioInsucesso;
                    propriedades.StatusWebClientEnum = StatusWebClientEnum.PendenteInsucessoEntrega;
                    break;
                }
                default:
                {
                    if (EventoReformaTributariaTipos.Contem(eventProcess.EventTypeEnum))
                    {
                        propriedades.DescEvento = $"RT-{eventProcess.EventTypeEnum.To<int>()}";
                    }
                    break;
                }
            }

            return propriedades;
        }

        /// <summary>
        /// Saves the latest return XML of the event and then writes its file, email and web-client
        /// states.
        /// </summary>
        public void ProcessarArquivosDeRetornoDosEventos(Events.EventProcessNfe eventProcess, SettingCompany setting)
        {
            var propriedades = ObterPropriedadesDoEvento(eventProcess);
            // Settings override the mapped states: with mail off the email state becomes Nenhum,
            // and with digital receipt off the web-client state becomes Nenhum.
            if (!setting.MailEnabled) propriedades.EnvioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum;
            if (!setting.UsarCanhotoDigital) propriedades.StatusWebClientEnum = StatusWebClientEnum.Nenhum;

            // Fetches the last authorized or cancelled XML for this event, which is what gets
            // saved next.
            var conteudoDoXml = _eventSearch.ObterUltimoXmlAutorizadoCanceladoDeEvento(eventProcess);
            
            SalvarXmlDeRetornoDoEvento(eventProcess, setting, propriedades, conteudoDoXml);
            // Passing false clears GerarArquivos once the XML is saved, in the same update that
            // stores the two states.
            AtualizarStatusDeArquivosDeEventos(eventProcess, false, propriedades.EnvioDeEmailStatusEnum, propriedades.StatusWebClientEnum);
        }
        
        /// <summary>
        /// Writes the three flags and persists them with a single Update on the event.
        /// </summary>
        private void AtualizarStatusDeArquivosDeEventos(EventProcessNfe eventProcess, bool gerarArquivos, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, StatusWebClientEnum statusWebClientEnum)
        {
            eventProcess.GerarArquivos = gerarArquivos;
            eventProcess.EmailStatusIdEnum = envioDeEmailStatusEnum;
            eventProcess.StatusWebClientIdEnum = statusWebClientEnum;
            eventProcess.Update();
        }

        /// <summary>
        /// Appends a free-text history row for the event, stamped with the current local time, the
        /// machine name and the connected user.
        /// </summary>
        private void AddHistoricEventBy(EventProcessNfe process, string mensagem, ProcessStatusEnum processStatusEnum, StatusWebClientEnum statusWebClientEnum = StatusWebClientEnum.Nenhum)
        {
            var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            hist.EventId = process.Id;
            hist.BatchId = process.BatchId;
            hist.DateAdd = DateTime.Now;
            hist.Machine = System.Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.StatusIdEnum = processStatusEnum;
            hist.Hist = mensagem;
            hist.Add();
        }

        /// <summary>
        ///   Cancelamento de insucesso de entrega
        /// </summary>
        /// <param name="pBatchId">ID do lote</param>
        public void CancelamentoDeEventoInsucessoDeEntrega(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);
                var processEvento = DBInvOne.GetByKey<EventProcessNfe>(eventId);
                // Both the failure record, for its protocol number, and the stored failure
                // envelope, for lot id, organ, key and sequence, are loaded.
                var insucessoDeEntrega = _eventProcessService.GetInsucessoDeEntrega(eventId);
                var insucessoDeEntregaEnvEvento = _eventProcessService.ObterEventoInsucessoEntrega(eventId);
                // Unlike the delivery-proof envelope, the failure envelope holds a single evento,
                // not an array.
                var evento = insucessoDeEntregaEnvEvento.evento;
                var empresa = _compService.GetByKey(processEvento.CompanyId);
                // No application version or model is set here, unlike the delivery-proof requests.
                var eventoDeInsucessoDeEntrega = new EventoInsucessoDeEntrega
                {
                    IdLote = insucessoDeEntregaEnvEvento.idLote.To<ulong>(),
                    cUF = insucessoDeEntregaEnvEvento.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = empresa.TaxId1,
                    CPF = empresa.TaxIdCpf,
                    ChaveDeAcesso = insucessoDeEntregaEnvEvento.evento.infEvento.chNFe,
                    nSeqEvento = evento?.infEvento?.nSeqEvento,
                    nProt = insucessoDeEntrega.NProt,
                };
                // As with delivery proofs, the certificate belongs to the event's company.
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(processEvento.CompanyId);
                var dadosDaRequisicao = new RequisicaoDoEventoInsucessoEntrega(eventoDeInsucessoDeEntrega, certificado);
                // The reply goes straight to the history builder without the cStat check used for
                // delivery proofs; true is passed as the builder's last argument, along with the
                // failure record.
                var retornoDePedidoDeCancelamento = _servicoDeAutorizacao.PedidoDeEventoCancelamentoInsucessoEntrega(dadosDaRequisicao);
                var ultimoHistorico = ObterHistoricoInsucessoEntrega(processEvento, retornoDePedidoDeCancelamento,
                    insucessoDeEntrega, true);
                processEvento.StatusEnum = ultimoHistorico.StatusIdEnum;
                ultimoHistorico.Add();
                processEvento.Update();
            }
            catch (Exception ex)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, ex.Message, null);
                throw;
            }
        }

        /// <summary>
        /// Builds, without saving, a history row from the first event reply of a correction letter.
        /// If the reply list is empty, retornoEvento is null and reading cStat throws. The status
        /// comes from ObterRetornoDoStatusDaCartaDeCorrecao applied to cStat.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoDaCartaDeCorrecao(EventProcessNfe processEvent, SettingCompany setting, RetornoCartaDeCorrecao retornoCartaDeCorrecao)
        {
            var retornoEvento = retornoCartaDeCorrecao.RetornosDosEventos.FirstOrDefault();
            var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            hist.EventId = processEvent.Id;
            hist.BatchId = processEvent.BatchId;
            hist.ProvedorSefazId = setting.ProvedorSefazId;
            hist.ReturnId = retornoEvento.cStat.To<int>();
            // For cStat 999 and xMotivo "Teste", Hist is "999 - Teste", a newline, then the
            // service url.
            hist.Hist = $"{retornoEvento.cStat} - {retornoEvento.xMotivo}\n{retornoCartaDeCorrecao.url}";
            hist.DateHourRegEvent = retornoEvento.dhRegEvento;
            hist.ProtocolNumber = retornoEvento.nProt;
            hist.DateAdd = DateTime.Now;
            hist.Machine = System.Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.StatusIdEnum = ObterRetornoDoStatusDaCartaDeCorrecao(retornoEvento.cStat);

            // Each XML is compressed with ZipStr and stored only when present; an empty one leaves
            // its field as created.
            if (!retornoCartaDeCorrecao.XmlEnvio.IsEmpty())
                hist.XmlDeEnvio = retornoCartaDeCorrecao.XmlEnvio.ZipStr();

            if (!retornoCartaDeCorrecao.XmlRetorno.IsEmpty())
                hist.XmlDeRetorno = retornoCartaDeCorrecao.XmlRetorno.ZipStr();

            if (!retornoCartaDeCorrecao.XmlProcEvento.IsEmpty())
                hist.XmlProcEvento = retornoCartaDeCorrecao.XmlProcEvento.ZipStr();

            return hist;
        }

        /// <summary>
        /// Builds an interested-party history row like the correction-letter one, but with provider
        /// id fixed to 1, DateAdd taken from the SEFAZ registration time instead of the local
        /// clock, and no machine or user stamp.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoAtorInteressado(EventProcessNfe processEvent, SettingCompany setting, RetornoAtorInteressadoNfe retornoAtorInteressado)
        {
            var retornoEvento = retornoAtorInteressado.RetornosDosEventos.FirstOrDefault();
            var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            hist.EventId = processEvent.Id;
            hist.BatchId = processEvent.BatchId;
            hist.ProvedorSefazId = 1;
            hist.ReturnId = retornoEvento.cStat.To<int>();
            hist.Hist = $"{retornoEvento.cStat} - {retornoEvento.xMotivo}\n{retornoAtorInteressado.url}";
            hist.DateHourRegEvent = retornoEvento.dhRegEvento;
            hist.DateAdd = retornoEvento.dhRegEvento;
            hist.ProtocolNumber = retornoEvento.nProt;
            // The status uses the same cStat mapping as correction letters.
            hist.StatusIdEnum = ObterRetornoDoStatusDaCartaDeCorrecao(retornoEvento.cStat);

            if (!retornoAtorInteressado.XmlEnvio.IsEmpty())
                hist.XmlDeEnvio = retornoAtorInteressado.XmlEnvio.ZipStr();

            if (!retornoAtorInteressado.XmlRetorno.IsEmpty())
                hist.XmlDeRetorno = retornoAtorInteressado.XmlRetorno.ZipStr();

            // The processed event XML is kept only when the reply carried one; the row is returned
            // unsaved for the caller to add.
            if (!retornoAtorInteressado.XmlProcEvento.IsEmpty())
                hist.XmlProcEvento = retornoAtorInteressado.XmlProcEvento.ZipStr();

            return hist;
        }
    }
}
