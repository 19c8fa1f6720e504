/*
 * Builds history records from SEFAZ responses for proof-of-delivery events, their cancellation and
 * number disabling, and drives the NF-e cancellation and ICMS extension-query flows. Cancellation
 * reads the pending cancel history and builds the request from the company, the certificate and
 * the mapped cancel event. It then sends the request and records the result through the process
 * service, and only a Canceled outcome goes on to save the XML and DANFE, sync to the cloud and
 * send email. File writes skip paths that already exist, and write errors are logged and recorded
 * rather than rethrown. The history builders return unsaved objects, so their callers must persist
 * them.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Description;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Formatting = Newtonsoft.Json.Formatting;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Builds an unsaved history row for a proof-of-delivery return, using the first event
        /// return and falling back to the batch-level cStat when there is none; it also writes the
        /// protocol back onto the delivery record and saves that record.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoComprovanteEntrega(EventProcessNfe processEvent, SettingCompany setting, RetornoCanhotoDigital retornoComprovanteEntrega, EventProcessProofDelivery eventProcessProofDelivery)
        {
            var retornoDoEvento = retornoComprovanteEntrega.RetornosDosEventos.FirstOrDefault();
            var historico = DBInvOne.CreateObject<EventProcessHistNfe>();
            historico.EventId = processEvent.Id;
            historico.BatchId = processEvent.BatchId;
            historico.ProvedorSefazId = 1;
            // Chained assignment: the protocol comes from the event return, else the delivery
            // record's existing NProt, else an empty string, and the same value is stored on the
            // delivery record.
            historico.ProtocolNumber = eventProcessProofDelivery.NProt = retornoDoEvento?.nProt ?? eventProcessProofDelivery?.NProt ?? String.Empty;
            historico.ReturnId = retornoDoEvento?.cStat ?? retornoComprovanteEntrega.cStat;
            // Both reasons are kept; with no event return, batch cStat 128 and reason "X", the
            // text is "128 - X -  - " followed by a newline and the URL.
            historico.Hist = $"{retornoDoEvento?.cStat ?? retornoComprovanteEntrega.cStat} - {retornoComprovanteEntrega?.xMotivo} - {retornoDoEvento?.xMotivo} - \n{retornoComprovanteEntrega.url}";
            historico.DateHourRegEvent = retornoDoEvento?.dhRegEvento ?? DateTime.Now;
            historico.DateAdd = DateTime.Now;
            // The status is mapped from the event's cStat only; with no event return 0 is passed,
            // so the batch cStat feeds ReturnId and Hist but never StatusIdEnum.
            historico.StatusIdEnum = ObterRetornoDoStatusDaCartaDeCorrecao(retornoDoEvento != null ? retornoDoEvento.cStat : (short)0);


            // The request and response XML are stored compressed via ZipStr; null or empty
            // payloads leave the fields unset.
            if (!String.IsNullOrEmpty(retornoComprovanteEntrega.XmlEnvio))
            {
                historico.XmlDeEnvio = retornoComprovanteEntrega.XmlEnvio.ZipStr();
            }

            if (!String.IsNullOrEmpty(retornoComprovanteEntrega.XmlRetorno))
            {
                historico.XmlDeRetorno = retornoComprovanteEntrega.XmlRetorno.ZipStr();
            }
            // Persists the protocol assigned above; the history row itself is not saved here.
            eventProcessProofDelivery.Update();

            return historico;
        }
        /// <summary>
        /// Cancellation counterpart; it leaves the delivery record alone and prefers the event's
        /// reason over the batch reason. DateAdd takes the event registration time when present,
        /// and ProtocolNumber stays null without an event return.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoCancelamentoComprovanteEntrega(EventProcessNfe processEvent, SettingCompany setting, RetornoCancelamentoCanhotoDigital retornoComprovanteEntrega)
        {
            var retornoDoEvento = retornoComprovanteEntrega.RetornosDosEventos.FirstOrDefault();
            var historico = DBInvOne.CreateObject<EventProcessHistNfe>();
            historico.EventId = processEvent.Id;
            historico.BatchId = processEvent.BatchId;
            historico.ProvedorSefazId = 1;
            historico.ReturnId = retornoDoEvento?.cStat ?? retornoComprovanteEntrega.cStat;
            historico.Hist = $"{retornoDoEvento?.cStat ?? retornoComprovanteEntrega.cStat} - {retornoDoEvento?.xMotivo ?? retornoComprovanteEntrega.xMotivo}\n{retornoComprovanteEntrega.url}";
            historico.DateHourRegEvent = retornoDoEvento?.dhRegEvento ?? DateTime.Now;
            historico.DateAdd = retornoDoEvento?.dhRegEvento ?? DateTime.Now;
            historico.ProtocolNumber = retornoDoEvento?.nProt;
            // Uses the cancellation status mapping, with 0 when SEFAZ returned no event entry.
            historico.StatusIdEnum = ObterRetornoDoStatusDoCancelamento(retornoDoEvento != null ? retornoDoEvento.cStat : (short)0);

            if (!String.IsNullOrEmpty(retornoComprovanteEntrega.XmlEnvio))
            {
                historico.XmlDeEnvio = retornoComprovanteEntrega.XmlEnvio.ZipStr();
            }

            if (!String.IsNullOrEmpty(retornoComprovanteEntrega.XmlRetorno))
            {
                historico.XmlDeRetorno = retornoComprovanteEntrega.XmlRetorno.ZipStr();
            }

            return historico;
        }
        /// <summary>
        /// Sends the cancel event for a batch and, when SEFAZ reports it canceled, produces the
        /// cancellation files and notifications.
        /// </summary>
        private void EmitirEventoDeCancelamentoDaNotaNaSefaz(long pBatchId, Process process, SettingCompany setting)
        {
            var historicoProcesso = DBInvOne.GetAll<ProcessHist>
               (new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, pBatchId),
                new KeyValuePair<string, object>(ProcessHist.FieldsName.StatusId, ProcessStatusEnum.SendCancel)).FirstOrDefault();

            // A ProcessHist row with status SendCancel must already exist for the batch; otherwise
            // this throws before anything is sent to SEFAZ.
            if (historicoProcesso == null)
            {
                throw new Exception("Evento de Cancelamento não Encontrado");
            }

            var compSource = _compService.GetByKey(process.CompanyId);
            var certificadoDigital = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);
            // Only the first mapped event is used; its cOrgao, access key, justification and
            // authorization protocol feed the request below.
            var evento = new InvoiceMapperEventCancel(process).ObterEventoDeCancelaneto().evento[0];
            var chaveDaNf = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process, true);

            // Exactly one of CNPJ or CPF is filled, chosen by PessoaFisica, and the number range
            // starts and ends on the invoice's own number.
            var param = new RequisicaoDoCancelamento(new EventoDeCancelamento()
            {
                cUF = evento.infEvento.cOrgao.ParseEnumTo<short>(),
                CNPJ = compSource.PessoaFisica ? null : compSource.TaxId1,
                CPF = compSource.PessoaFisica ? compSource.TaxIdCpf : null,
                mod = process.ModelId.To<short>(),
                serie = chaveDaNf.SerieNfe.To<short>(),
                numeroInicial = chaveDaNf.NumeroNfe,
                numeroFinal = chaveDaNf.NumeroNfe,
                tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                xJust = evento.infEvento.detEvento.xJust,
                DataInclusao = DateTime.Now,
                versao = "4.00",
                versaoSchema = "PL_009k_NT2023_001_v120",
                ChaveDeAcesso = evento.infEvento.chNFe,
                nProt = evento.infEvento.detEvento.nProt,
                IdLote = process.BatchId.To<ulong>()
            }, certificadoDigital);


            // The emission type is set after construction, derived from the settings and the
            // invoice model.
            param.tipoDeEmissao = ObterTipoDeEmissao(setting, process.ModelId).To<short>();

            // The flag is set before the call, so it stays true even if the call throws.
            TENTOU_COMUNICAR_COM_A_SEFAZ = true;
            var respCancelamento = _servicoDeAutorizacao.PedidoDeCancelamento(param);

            var novoHistoricoProcesso = ConverterRetornoDoCancelamentoEmHistorico(process, respCancelamento, setting);
            // The outcome is captured before ProcessReturn runs, and only a Canceled status leads
            // to file processing.
            var cancelar = novoHistoricoProcesso.StatusIdEnum == ProcessStatusEnum.Canceled;
            _processService.ProcessReturn(novoHistoricoProcesso);

            if (!cancelar)
            {
                return;
            }
            // The stored event XML is compressed, so it is unzipped before being written to disk.
            ProcessarArquivosDoCancelamento(process, setting, novoHistoricoProcesso.XmlProcEvento.UnZipStr());
        }
        /// <summary>
        /// Reloads the process before its key is read, then strips line breaks, saves the XML and
        /// saves the DANFE in that order.
        /// </summary>
        private void ProcessarArquivosDoCancelamento(Process process, SettingCompany setting, String xml)
        {
            process.GetByKey();
            xml = TenteRemoverQuebraDeLinhas(setting, process, xml, process.KeyNfe);
            TesteSalvarOArquivoXmlCancelado(setting, process, xml, process.KeyNfe);
            TesteSalvarOArquivoDanfeCancelado(setting, process);

            // With neither mail nor digital canhoto enabled, nothing beyond the files is done.
            if (!setting.MailEnabled && !setting.UsarCanhotoDigital)
                return;

            // In service mode the email is only marked as awaiting cancellation for later sending;
            // otherwise an email is attempted right away after the cloud sync.
            if (setting.EnvioViaServico)
            {
                AtualizarSituacaoEmail(process, setting, EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento);
                EnviarCancelamentoParaCloud(process, setting);
                return;
            }

            EnviarCancelamentoParaCloud(process, setting);
            TenteEnviarOEmail(process, setting, EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento);
        }
        private void TesteSalvarOArquivoXmlCancelado(SettingCompany setting, Process process, string xml, string keyNfe)
        {
            // The file is named procEventoNFe plus the access key and placed under the SEFAZ XML
            // path for the authorization date.
            var pathToSave = setting.ObterCaminhoDoXmlSefaz($"procEventoNFe{keyNfe}.xml", process.DataDeAutorizacao, true);
            string logMsg;
            try
            {
                // An existing file is kept as is, and the success entry is added whether the file
                // was written now or already existed.
                if (!File.Exists(pathToSave))
                {
                    File.WriteAllText(pathToSave, xml);
                }

                logMsg = $"Arquivo XML do evento de cancelamento salvo no diretório {pathToSave}.";
                _processService.AddHistoricBy(process.BatchId, logMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
            catch (Exception ex)
            {
                logMsg = $"Erro ao salvar o arquivo XML do evento de cancelamento no diretório {pathToSave}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(logMsg);
                _processService.AddHistoricBy(process.BatchId, logMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
        }
        /// <summary>
        /// Queries SEFAZ for an ICMS extension event, matches the returned entry to this event and
        /// records a history row that updates the event status.
        /// </summary>
        public void ConsultaDaProrrogacao(EventProcessNfe pEvento)
        {
            var certificadoDigital = _servicoDoCertificado.CarregarCertificadoMais(pEvento.CompanyId);
            var setting = _settingService.GetSettingByCompanyId(pEvento.CompanyId);
            var process = DBInvOne.GetByKey<Process>(pEvento.ProcessBatchId, "Processo");
            var prorrogacaoXml = new ProrrogacaoIcmsXml(pEvento);
            // The event id is computed and stored on the event first, because the return lookup
            // below matches on it.
            pEvento.IdDoEvento = prorrogacaoXml.ObterIdEvento();


            // The invoice is rebuilt from the generated, not yet authorized XML, and schema
            // validation follows the company setting.
            var xml = _invoiceMapperFactory.CreatInvoiceMapper(process).GetCreatedXml(process, true);
            var nota = _servicoDeAutorizacao.ObterNotaFiscalDoXmlNaoAutorizado(xml, chave: "CHVE_MOCK", validarEstruturaXml: setting.ConsiderarSchemasSefaz);

            var requisicao = new InvoiceMapperEventProrrogacao(pEvento)
                            .ObterRequisicao(process, certificadoDigital, setting, nota);

            var retorno = _servicoDeAutorizacao.ConsultaPedidoProrrogacao(requisicao);

            // A null response or missing protocol list yields null here, and that null is passed
            // on as the event return.
            var requisicaoDosEventos = retorno?.ProtocolosDosEventos?.Select(c => c.RequisicaoDoEvento).ToList();
            var retornoEvento = ObterRetornoEvento(requisicaoDosEventos, pEvento);

            var historico = _eventoProrrogacaoService.AdicionarHistoricoDeConsulta(pEvento, retornoEvento, setting);
            _eventoProrrogacaoService.UpdateStatusByHist(historico, pEvento);
        }

        /// <summary>
        /// Picks the first returned request that has a response and the same request id. The four
        /// extension types also require their own tpEvento code (411500 to 411503), and any other
        /// type matches on the id alone.
        /// </summary>
        private RequisicaoDoEvento ObterRetornoEvento(List<RequisicaoDoEvento> requisicaoDosEventos, EventProcessNfe pEvento)
        {
            switch ((EventTypeEnum)pEvento.EventTypeId)
            {
                case EventTypeEnum.PedidoProrrogacao1Prazo:
                    return requisicaoDosEventos?.FirstOrDefault(c => c.respPedido != null && c.detEvento_idPedido == pEvento.IdDoEvento && c.tpEvento == 411500);
                case EventTypeEnum.PedidoProrrogacao2Prazo:
                    return requisicaoDosEventos?.FirstOrDefault(c => c.respPedido != null && c.detEvento_idPedido == pEvento.IdDoEvento && c.tpEvento == 411501);
                case EventTypeEnum.CancelamentoProrrogacao1Prazo:
                    return requisicaoDosEventos?.FirstOrDefault(c => c.respPedido != null && c.detEvento_idPedido == pEvento.IdDoEvento && c.tpEvento == 411502);
                case EventTypeEnum.CancelamentoProrrogacao2Prazo:
                    return requisicaoDosEventos?.FirstOrDefault(c => c.respPedido != null && c.detEvento_idPedido == pEvento.IdDoEvento && c.tpEvento == 411503);
                default:
                    return requisicaoDosEventos?.FirstOrDefault(c => c.respPedido != null && c.detEvento_idPedido == pEvento.IdDoEvento);
            }
        }

        /// <summary>
        /// Does nothing unless the digital canhoto is enabled; the process is re-read by batch id
        /// so the synced object reflects the stored state.
        /// </summary>
        private void EnviarCancelamentoParaCloud(Process process, SettingCompany setting)
        {
            if (!setting.UsarCanhotoDigital)
                return;

            var processCancelado = _processService.GetProcess(process.BatchId);
            _servicoAuxiliarCloud.SincronizarEventoCancelamentoComDocumento(processCancelado);
        }
        /// <summary>
        /// Saves a disabling response for an invoice process. With history batch 42 the name is
        /// respInutnfce-42.xml for MODELO_NFCE and respInut-42.xml otherwise, and an existing file
        /// is not overwritten.
        /// </summary>
        void SalvarXmlRetornoInultilzacao(Process process, SettingCompany setting, string conteudo, DisablingProcessHist novoHistorico)
        {
            var pathToSave = Path.Combine(setting.GetPathToSefazXml(null), (process.ModelId == MODELO_NFCE ? $"respInutnfce-{novoHistorico.BatchId}.xml" : $"respInut-{novoHistorico.BatchId}.xml"));
            try
            {
                if (!File.Exists(pathToSave))
                {
                    File.WriteAllText(pathToSave, conteudo);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and added to the process history instead of being thrown.
                var logMsg = $"Erro ao salvar o arquivo XML no diretório {pathToSave}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(logMsg);
                _processService.AddHistoricBy(process.BatchId, logMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
        }

        /// <summary>
        /// Variant keyed by the disabling record's Id rather than the history batch; on a write
        /// error it updates the disabling status with the new history instead of adding process
        /// history.
        /// </summary>
        void SalvarXmlRetornoInultilzacao(DisablingProcess disabling, string modelId, SettingCompany setting, string conteudo, DisablingProcessHist novoHistorico)
        {
            var pathToSave = Path.Combine(setting.GetPathToSefazXml(null), (modelId == MODELO_NFCE ? $"respInutnfce-{disabling.Id}.xml" : $"respInut-{disabling.Id}.xml"));
            try
            {
                if (!File.Exists(pathToSave))
                {
                    File.WriteAllText(pathToSave, conteudo);
                }
            }
            catch (Exception ex)
            {
                var logMsg = $"Erro ao salvar o arquivo XML no diretório {pathToSave}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(logMsg);
                disabling.UpdateStatus(novoHistorico);
            }
        }

        /// <summary>
        /// Maps a disabling return onto a new unsaved history linked by DisablingId and carrying
        /// the given event type.
        /// </summary>
        private DisablingProcessHist ConverterRetornoEmProcessoDeInutilizacao(DisablingProcess disabling, RetornoDaInutilizacao retornoDaInutilizacao, EventTypeEnum eventTypeEnum, SettingCompany setting)
        {
            var novoHistoricoDaInutilizacao = DBInvOne.CreateObject<DisablingProcessHist>();
            // An unknown cUF falls back to an empty StateIbgeCode, leaving State at that object's
            // default.
            var uf = DBInvOne.GetByKey<StateIbgeCode>(retornoDaInutilizacao.cUF, null) ?? new StateIbgeCode();
            novoHistoricoDaInutilizacao.ProvedorSefazId = setting.ProvedorSefazId;
            novoHistoricoDaInutilizacao.EmissionTypeId = setting.EmissionTypeId;
            novoHistoricoDaInutilizacao.State = uf.State;
            novoHistoricoDaInutilizacao.ReturnId = retornoDaInutilizacao.cStat;
            novoHistoricoDaInutilizacao.Hist = retornoDaInutilizacao.xMotivo + "\n" + retornoDaInutilizacao.url;
            novoHistoricoDaInutilizacao.ProtocolNumber = retornoDaInutilizacao.nProt;
            novoHistoricoDaInutilizacao.DateReturn = retornoDaInutilizacao.dhRecbto;
            novoHistoricoDaInutilizacao.EventTypeEnum = eventTypeEnum;


            if (!String.IsNullOrEmpty(retornoDaInutilizacao.XmlEnvio))
            {
                novoHistoricoDaInutilizacao.XmlDeEnvio = retornoDaInutilizacao.XmlEnvio.ZipStr();
            }

            if (!String.IsNullOrEmpty(retornoDaInutilizacao.XmlRetorno))
            {
                novoHistoricoDaInutilizacao.XmlDeRetorno = retornoDaInutilizacao.XmlRetorno.ZipStr();
            }
            novoHistoricoDaInutilizacao.DisablingId = disabling.Id;
            return novoHistoricoDaInutilizacao;
        }
        /// <summary>
        /// Variant for a disabling tied to an invoice process; it sets the type to Inutilizacao and
        /// links the history by BatchId instead of DisablingId.
        /// </summary>
        private DisablingProcessHist ConverterRetornoEmProcessoDeInutilizacao(Process process, RetornoDaInutilizacao retornoDaInutilizacao, EventTypeEnum eventTypeEnum, SettingCompany setting)
        {
            var novoHistoricoDaInutilizacao = DBInvOne.CreateObject<DisablingProcessHist>();
            var uf = DBInvOne.GetByKey<StateIbgeCode>(retornoDaInutilizacao.cUF, null) ?? new StateIbgeCode();
            novoHistoricoDaInutilizacao.ProvedorSefazId = setting.ProvedorSefazId;
            novoHistoricoDaInutilizacao.EmissionTypeId = setting.EmissionTypeId;
            novoHistoricoDaInutilizacao.State = uf.State;
            novoHistoricoDaInutilizacao.ReturnId = retornoDaInutilizacao.cStat;
            novoHistoricoDaInutilizacao.Hist = retornoDaInutilizacao.xMotivo + "\n" + retornoDaInutilizacao.url;
            novoHistoricoDaInutilizacao.ProtocolNumber = retornoDaInutilizacao.nProt;
            novoHistoricoDaInutilizacao.DateReturn = retornoDaInutilizacao.dhRecbto;
            novoHistoricoDaInutilizacao.EventTypeEnum = EventTypeEnum.Inutilizacao;


            if (!String.IsNullOrEmpty(retornoDaInutilizacao.XmlEnvio))
            {
                novoHistoricoDaInutilizacao.XmlDeEnvio = retornoDaInutilizacao.XmlEnvio.ZipStr();
            }

            if (!String.IsNullOrEmpty(retornoDaInutilizacao.XmlRetorno))
            {
                novoHistoricoDaInutilizacao.XmlDeRetorno = retornoDaInutilizacao.XmlRetorno.ZipStr();
            }
            novoHistoricoDaInutilizacao.BatchId = process.BatchId;
            return novoHistoricoDaInutilizacao;
        }
    }
}
