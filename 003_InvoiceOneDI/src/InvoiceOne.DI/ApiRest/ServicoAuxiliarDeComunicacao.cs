/*
 * Pushes fiscal document XML and event XML (cancellation, correction letter, disabling and other
 * events) to a remote REST service, then records the outcome on the local records. Callers pass
 * either a Process with an explicit target status, an EventProcessNfe, or just a Process whose
 * pending status is worked out from its state. The XML comes from the Process itself or from the
 * newest authorized history row that holds a return XML. After each send, one of three update
 * helpers sets the record's StatusWebClientIdEnum, saves it and adds a history row with the
 * message, machine, environment and user. Failures are logged and stored the same way, usually
 * with status Erro, so a later call can retry.
 */
using System;
using System.Linq;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public class ServicoAuxiliarDeComunicacao
    {
        /// <summary>
        /// Logger for this class; both sync paths write their error text here before saving it to
        /// history.
        /// </summary>
        private readonly ILog _log = LogFactory.GetLog<ServicoAuxiliarDeComunicacao>();
        /// <summary>
        /// Resolves the per-company SettingCompany, which supplies the API URL, token, secret and
        /// environment id used on every send and history row.
        /// </summary>
        private readonly SettingService _settingService = new SettingService();

        /// <summary>
        /// Loads the parent Process by the event's ProcessBatchId, fetches the event's newest
        /// authorized return XML and sends it. The target status is always PendenteCartaDeCorrecao,
        /// so the result lands on the event record with status SincronizadoCartaDeCorrecao.
        /// </summary>
        public void SincronizarEvento(EventProcessNfe eventProcess)
        {
            var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");
            var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
            var xml = ObterXmlDoEvento(eventProcess);
            SincronizarDocumento(process, setting, xml, StatusWebClientEnum.PendenteCartaDeCorrecao, null, eventProcess);
        }
        
        /// <summary>
        /// Sends the given XML with the status chosen by the caller. Authorization and cancellation
        /// update the Process, the event statuses update eventProcessNfe, and disabling updates
        /// either the Process or the DisablingProcess. Statuses with no case, such as the
        /// Sincronizado ones, send nothing and write no history.
        /// </summary>
        public void SincronizarDocumento(Process process, SettingCompany setting, string xml, StatusWebClientEnum statusWebClientEnum, DisablingProcess processInutilizacao = null, EventProcessNfe eventProcessNfe = null)
        {
            try
            {
                // A new client is built from the company settings on each call.
                var cloudInvent = ObterApiParaCanhotoDigital(setting);
                switch (statusWebClientEnum)
                {
                    case StatusWebClientEnum.PendenteAutorizacao:
                        // Only authorization uses the document import call; every other case uses
                        // the event import call.
                        cloudInvent.EnviarXmlParaImportacao(xml, process.KeyNfe);
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoAutorizacao);
                        break;
                    case StatusWebClientEnum.PendenteCancelamento:
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoCancelamento);
                        break;
                    case StatusWebClientEnum.PendenteCartaDeCorrecao:
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarEventoProcess(eventProcessNfe, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoCartaDeCorrecao);
                        break;
                    case StatusWebClientEnum.PendenteProrrogacao:
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarEventoProcess(eventProcessNfe, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoProrrogacao);
                        break;
                    case StatusWebClientEnum.PendenteAtorInteressado:
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarEventoProcess(eventProcessNfe, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoAtorInteressado);
                        break;
                    case StatusWebClientEnum.PendenteInsucessoEntrega:
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarEventoProcess(eventProcessNfe, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoInsucessoEntrega);
                        break;
                    case StatusWebClientEnum.PendenteInutilizacao:
                        // The flag is true when no DisablingProcess was passed, meaning the
                        // disabling belongs to the Process itself.
                        var inutilizacao = processInutilizacao == null;
                        // For a number-range disabling the remote key is built from series and
                        // range, e.g. series "1", from 10, to 20 gives "1 - 10 - 20"; otherwise
                        // the NF-e key is used.
                        var numero = processInutilizacao == null ? process.KeyNfe : string.Format("{0} - {1} - {2}", processInutilizacao.SerieStr, processInutilizacao.SerialFrom, processInutilizacao.SerialTo);
                        cloudInvent.EnviarXmlParaImportacaoDeEventos(xml, numero);
                        // The success history goes to the record the disabling belongs to,
                        // matching the key chosen above.
                        if (inutilizacao)
                        {
                            AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoInutilizacao);
                        }
                        else
                        {
                            AtualizarDisablingProcess(processInutilizacao, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoInutilizacao);
                        }
                        break;
                    case StatusWebClientEnum.SincronizadoProrrogacao:
                        break;
                    case StatusWebClientEnum.SincronizadoAtorInteressado:
                        break;
                }
            }
            catch (Exception e)
            {
                // The error text keeps the message, inner exception and stack trace, and is stored
                // as the history message.
                var erro = string.Empty;
                // Event statuses record the error on the event record. Every other status,
                // including a disabling sent with a DisablingProcess, records it on the Process.
                if (statusWebClientEnum == StatusWebClientEnum.PendenteCartaDeCorrecao ||
                    statusWebClientEnum == StatusWebClientEnum.PendenteProrrogacao ||
                    statusWebClientEnum == StatusWebClientEnum.PendenteAtorInteressado ||
                    statusWebClientEnum == StatusWebClientEnum.PendenteInsucessoEntrega)
                {
                    erro = string.Format("Erro ao enviar a evento para o ambiente WebClient. Erro: [{0}] [{1}] \n [{2}]", e.Message, e.InnerException, e.StackTrace);
                    this._log.InfoFormat(erro);
                    AtualizarEventoProcess(eventProcessNfe, setting, erro, StatusWebClientEnum.Erro);
                }
                else
                {
                    erro = string.Format("Erro ao enviar a nota para o ambiente WebClient. Erro: [{0}] [{1}] \n [{2}]", e.Message, e.InnerException, e.StackTrace);
                    this._log.InfoFormat(erro);
                    AtualizarDocumento(process, setting, erro, StatusWebClientEnum.Erro);
                }
            }
        }


        /// <summary>
        /// Works out what to send from the Process alone. Status AguardandoProcessamento or Erro is
        /// first mapped from the fiscal status (Authorized, Canceled, Disabled) to the matching
        /// pending status, so a failed document is retried by calling this again. Example: an
        /// Authorized process in Erro becomes PendenteAutorizacao, its XmlSefaz is unzipped and
        /// sent, and the status becomes SincronizadoAutorizacao.
        /// </summary>
        public void SincronizarDocumento(Process process)
        {
            var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
            try
            {
                // If the fiscal status is none of the three handled ones, the status stays
                // AguardandoProcessamento or Erro and the default case below throws.
                if (ReprocessWebClient(process))
                {
                    switch (process.StatusIdEnum)
                    {
                        case ProcessStatusEnum.Authorized:
                            process.StatusWebClientIdEnum = StatusWebClientEnum.PendenteAutorizacao;
                            break;
                        case ProcessStatusEnum.Canceled:
                            process.StatusWebClientIdEnum = StatusWebClientEnum.PendenteCancelamento;
                            break;
                        case ProcessStatusEnum.Disabled:
                            process.StatusWebClientIdEnum = StatusWebClientEnum.PendenteInutilizacao;
                            break;
                    }
                }

                // The XML is chosen from the status that may just have been set above, so this
                // must come after the remapping.
                var xml = ObterOXmlDoDocumento(process);

                var canhotoDigital = ObterApiParaCanhotoDigital(setting);

                switch (process.StatusWebClientIdEnum)
                {
                    case StatusWebClientEnum.PendenteAutorizacao:
                        canhotoDigital.EnviarXmlParaImportacao(xml, process.KeyNfe);
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoAutorizacao);
                        break;
                    case StatusWebClientEnum.PendenteCancelamento:
                        canhotoDigital.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoCancelamento);
                        break;
                    case StatusWebClientEnum.PendenteCartaDeCorrecao:
                        canhotoDigital.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        // Unlike the event overload, a correction letter sent here updates the
                        // Process, not an event record.
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoCartaDeCorrecao);
                        break;
                    case StatusWebClientEnum.PendenteInutilizacao:
                        canhotoDigital.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);
                        AtualizarDocumento(process, setting, "Documento enviado para o ambiente WebClient", StatusWebClientEnum.SincronizadoInutilizacao);
                        break;
                    default:
                        // Any status already synchronized ends here; the catch block records this
                        // message as history.
                        throw new Exception(string.Format("Este documento já foi enviado para o WebClient, status do documento: {0} .", process.StatusWebClientIdEnum));
                }
            }
            catch (Exception e)
            {
                var erro = string.Format("Erro ao enviar a nota para o ambiente WebClient. Erro: [{0}]\n  [{1}] [{2}]", e.Message, e.InnerException, e.StackTrace);
                this._log.InfoFormat(erro);
                // Pending statuses turn into Erro so the next call retries them. Other statuses,
                // such as an already synchronized one from the default case, keep their value and
                // only get a history row with the message.
                var statusWebClientEnum = PendingDocumentWebClient(process) ? StatusWebClientEnum.Erro : process.StatusWebClientIdEnum;
                AtualizarDocumento(process, setting, erro, statusWebClientEnum);
            }
        }

        /// <summary>
        /// True for the two statuses that allow the status to be rebuilt from the fiscal status.
        /// </summary>
        private static bool ReprocessWebClient(Process process)
        {
            return process.StatusWebClientIdEnum == StatusWebClientEnum.AguardandoProcessamento ||
                   process.StatusWebClientIdEnum == StatusWebClientEnum.Erro;
        }

        /// <summary>
        /// The four pending statuses this overload sends; an error on any of them is stored as
        /// Erro.
        /// </summary>
        private static bool PendingDocumentWebClient(Process process)
        {
            return process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteCancelamento ||
                   process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteInutilizacao ||
                   process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteCartaDeCorrecao ||
                   process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteAutorizacao;
        }

        /// <summary>
        /// Authorization, and any other status, uses the document's own zipped XmlSefaz.
        /// Cancellation and disabling read the return XML from the process history. Correction
        /// letters read it from the event history.
        /// </summary>
        private string ObterOXmlDoDocumento(Process process)
        {
            switch (process.StatusWebClientIdEnum)
            {
                case StatusWebClientEnum.PendenteAutorizacao:
                    return process.XmlSefaz.UnZipStr();
                case StatusWebClientEnum.PendenteCancelamento:
                    return ObterXml(process, ProcessStatusEnum.Canceled);
                case StatusWebClientEnum.PendenteCartaDeCorrecao:
                    return ObterXmlDaCartaDeCorrecao(process);
                case StatusWebClientEnum.PendenteInutilizacao:
                    return ObterXml(process, ProcessStatusEnum.Disabled);
                default:
                    return process.XmlSefaz.UnZipStr();
            }
        }
        
        /// <summary>
        /// Creates the REST client from the company's URL, token and secret; nothing is cached
        /// between calls.
        /// </summary>
        private ApiRestCloudInvent ObterApiParaCanhotoDigital(SettingCompany setting)
        {
            return new ApiRestCloudInvent(setting.UrlApiCanhotoDigital, setting.TokenApiCanhotoDigital, setting.SecretApiCanhotoDigital);
        }

        /// <summary>
        /// Looks through every event history row of the batch, not just one event, for authorized
        /// rows with a return XML. The newest by DateAdd wins; with none, an empty string is
        /// returned and sent.
        /// </summary>
        private String ObterXmlDaCartaDeCorrecao(Process process)
        {
            var eventProcessHist = DBInvOne.CreateObject<EventProcessHistNfe>();

            var query = new TableQuery(eventProcessHist, true, "T0");
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.BatchId], process.BatchId));
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.StatusId], ProcessStatusEnum.Authorized));
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.XmlDeRetorno], eCondition.IsNotNull));

            var list = eventProcessHist.FillCollection<EventProcessHistNfe>(query);

            if (!list.Any())
            {
                return  string.Empty;
            }

            return list.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();
        }
        
        /// <summary>
        /// Finds process history rows of this batch with the given fiscal status and a return XML.
        /// With rows added at two different times, the later one is unzipped and returned; with
        /// none, the result is an empty string.
        /// </summary>
        private String ObterXml(Process process, ProcessStatusEnum statusEnum)
        {
            var cancel = DBInvOne.CreateObject<ProcessHist>();

            var query = new TableQuery(cancel, true, "T0");
            query.Where.Add(new QueryParam(cancel.Collumns[ProcessHist.FieldsName.BatchId], process.BatchId));
            query.Where.Add(new QueryParam(cancel.Collumns[ProcessHist.FieldsName.StatusId], statusEnum));
            query.Where.Add(new QueryParam(cancel.Collumns[ProcessHist.FieldsName.XmlDeRetorno], eCondition.IsNotNull));

            var list = cancel.FillCollection<ProcessHist>(query);

            if (!list.Any())
            {
                return  string.Empty;
            }

            return list.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();
        }

        /// <summary>
        /// Saves the new status on the Process and then adds a history row with the message. Update
        /// runs before Add, so if the update throws, no history row is written.
        /// </summary>
        private void AtualizarDocumento(Process process, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            // GetByKey runs on the record before the status is set and saved.
            process.GetByKey();

            processHist.BatchId = process.BatchId;
            processHist.StatusWebClientIdEnum = statusWebClientEnum;
            processHist.Hist = mensagem;

            process.StatusWebClientIdEnum = statusWebClientEnum;
            process.Update();

            processHist.DateAdd = DateTime.Now;
            processHist.Machine = Environment.MachineName;
            processHist.EnviromentId = setting.EnviromentId;
            // The user name comes from the shared connection parameters, not from the caller.
            processHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            processHist.Add();
        }
        
        /// <summary>
        /// Same pattern as AtualizarDocumento for a number-range disabling. The history row's
        /// BatchId holds the DisablingProcess Id.
        /// </summary>
        private void AtualizarDisablingProcess(DisablingProcess processInutilizacao, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var disablingProcessHist = DBInvOne.CreateObject<InvoiceOne.DI.Disabling.DisablingProcessHist>();
            processInutilizacao.GetByKey();

            disablingProcessHist.BatchId = processInutilizacao.Id;
            disablingProcessHist.StatusWebClientIdEnum = statusWebClientEnum;
            disablingProcessHist.Hist = mensagem;

            processInutilizacao.StatusWebClientIdEnum = statusWebClientEnum;
            processInutilizacao.Update();

            disablingProcessHist.DateAdd = DateTime.Now;
            disablingProcessHist.Machine = Environment.MachineName;
            disablingProcessHist.EnviromentId = setting.EnviromentId;
            disablingProcessHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            disablingProcessHist.Add();
        }
        
        /// <summary>
        /// Same pattern for an event record. The history row keeps both the event Id and its
        /// BatchId, which lets ObterXmlDoEvento and ObterXmlDaCartaDeCorrecao find it later.
        /// </summary>
        private void AtualizarEventoProcess(EventProcessNfe process, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var eventProcessHist = DBInvOne.CreateObject<EventProcessHistNfe>();
            process.GetByKey();

            eventProcessHist.StatusWebClientIdEnum = statusWebClientEnum;
            eventProcessHist.Hist = mensagem;

            process.StatusWebClientIdEnum = statusWebClientEnum;
            process.Update();

            eventProcessHist.EventId = process.Id;
            eventProcessHist.BatchId = process.BatchId;
            eventProcessHist.EnviromentId = setting.EnviromentId;
            eventProcessHist.DateAdd = DateTime.Now;
            eventProcessHist.Machine = Environment.MachineName;
            eventProcessHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            eventProcessHist.Add();
        }

        /// <summary>
        /// Public so callers can read an event's XML on their own. Unlike ObterXmlDaCartaDeCorrecao
        /// it filters by event Id, so only this event's authorized rows count. The newest one is
        /// unzipped, and an empty string is returned when none exist.
        /// </summary>
        public string ObterXmlDoEvento(EventProcessNfe eventProcess)
        {
            var eventProcessHist = DBInvOne.CreateObject<EventProcessHistNfe>();

            var query = new TableQuery(eventProcessHist, true, "T0");
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.EventId], eventProcess.Id));
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.StatusId], ProcessStatusEnum.Authorized));
            query.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.XmlDeRetorno], eCondition.IsNotNull));

            var list = eventProcessHist.FillCollection<EventProcessHistNfe>(query);

            if (!list.Any())
            {
                return  string.Empty;
            }

            return list.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();
        }
    }
}
