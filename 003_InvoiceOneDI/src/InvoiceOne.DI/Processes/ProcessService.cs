/*
 * Keeps the status of fiscal document batches (Process rows keyed by batch id) and their
 * ProcessHist history in step with SEFAZ return files, user and API requests, and the linked SAP
 * documents. Most status changes funnel through UpdateStatus(ProcessHist), which copies the
 * history's values onto the process, saves it and then adds the history row. AddHistoric and
 * AddHistoricBy write history with or without that status change. Query methods select processes
 * by status, queue, email, web-client, printing or file-generation flags. Cancel, chargeback and
 * disabling requests rely on the Check and Validate methods, which throw to block a request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Version;
using Nampula.DI.SqlDialects;
using TaxOne.DI;
using TaxOne.DI.Boletos;
using TaxOne.DI.Helpers;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Sbo;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    public partial class ProcessService
    {
        /// <summary>
        /// The static services below are created once, when the class is first used, and are shared
        /// by every ProcessService instance.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<ProcessService>();
        private static readonly FileService FileService = new FileService();
        private static readonly SettingService SettingService = new SettingService();
        private static readonly InvoiceMapper310 InvoiceMapper310 = new InvoiceMapper310();
        private static readonly InvoiceMapper400 InvoiceMapper400 = new InvoiceMapper400(false);
        private static readonly DocCancelingService DocCancelingService = new DocCancelingService();
        private static readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();
        /// <summary>
        /// Unlike the static services above, the bank-slip and accounting-period services are
        /// created for each ProcessService instance.
        /// </summary>
        private readonly ServicoDoStatusDeBoletos _servicoDeBoletos = new ServicoDoStatusDeBoletos();
        private readonly ServicoDoPeriodoContabil _servicoDoPeriodoContabil = new ServicoDoPeriodoContabil();

        /// <summary>
        /// Compared with Process.ModelId to tell NFC-e documents apart. It selects the NFC-e
        /// emission setting in UpdateStatus, the 704 retransmission rule in ProcessReturn and the
        /// offline NFC-e query.
        /// </summary>
        private const string MODELO_NFCE = "65";
        /// <summary>
        /// When an NFC-e is rejected with this return code and the company has NaoEnviarDataNfce
        /// set, ProcessReturn automatically requests retransmission.
        /// </summary>
        private const int ERRO_DATA_HORA_EMISSAO_ATRASADA = 704;

        /// <summary>
        /// Clears both the cancel and the disabling flag, so the batch is no longer treated as a
        /// cancel or disabling request, and then writes a history row. AddHistoric's default forced
        /// status update re-applies the process's current status, so the status itself is
        /// unchanged.
        /// </summary>
        public void RemoverCancelamento(long batchId)
        {
            var pProcess = DBInvOne.GetByKey<Process>(batchId);
            var company = SettingService.GetSettingByCompanyId(pProcess.CompanyId);
            pProcess.IsCanceled = false;
            pProcess.IsDisabling = false;
            pProcess.Update();

            AddHistoric(company, pProcess.BatchId, pProcess.StatusIdEnum, "Envio de consulta NF-e (API)");
        }

        /// <summary>
        /// Calls GetByKey on the passed process before changing it, then saves only the new event
        /// status inside a ConnTrans that is committed after Update succeeds.
        /// </summary>
        public void SetStatusDoEvento(Process process, ProcessStatusEnum statusEnum)
        {
            process.GetByKey();
            using (var connTrans = new ConnTrans())
            {
                process.StatusEventoIdEnum = statusEnum;
                process.Update();
                connTrans.Commit();
            }
        }

        /// <summary>
        /// Sets or clears the file-generation flag. The email and web-client statuses change only
        /// when a value other than Nenhum is passed, so a caller can update the flag alone. Unlike
        /// the event variant below, no transaction is opened here.
        /// </summary>
        public void AtualizarPedidoParaGerarArquivos(long batchId, bool geraPdf, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum, StatusWebClientEnum statusWebClientEnum = StatusWebClientEnum.Nenhum)
        {
            var process = DBInvOne.GetByKey<Process>(batchId);

            if (envioDeEmailStatusEnum != EnvioDeEmailStatusEnum.Nenhum)
            {
                process.EmailStatusIdEnum = envioDeEmailStatusEnum;
            }

            if (statusWebClientEnum != StatusWebClientEnum.Nenhum)
            {
                process.StatusWebClientIdEnum = statusWebClientEnum;
            }

            process.GerarArquivos = geraPdf;
            process.Update();
        }

        /// <summary>
        /// Same update for an event row (EventProcessNfe), done inside a "default" transaction that
        /// is completed only after Update returns. An exception skips Complete.
        /// </summary>
        public void AtualizarPedidoParaGerarArquivosDoEvento(long eventId, bool geraPdf, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum, StatusWebClientEnum statusWebClientEnum = StatusWebClientEnum.Nenhum)
        {
            var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId);

            using (var trans = TransManager.GetTrans("default", true))
            {
                if (envioDeEmailStatusEnum != EnvioDeEmailStatusEnum.Nenhum)
                {
                    eventProcess.EmailStatusIdEnum = envioDeEmailStatusEnum;
                }

                if (statusWebClientEnum != StatusWebClientEnum.Nenhum)
                {
                    eventProcess.StatusWebClientIdEnum = statusWebClientEnum;
                }

                eventProcess.GerarArquivos = geraPdf;
                eventProcess.Update();
                trans.Complete();
            }
        }

        /// <summary>
        /// Sets or clears RecriarDanfe. ObterParaRecriarDanfe selects processes with this flag for
        /// the queue queries.
        /// </summary>
        public void AtualizarRecriacaoDanfe(long batchId, bool reCriar)
        {
            var process = DBInvOne.GetByKey<Process>(batchId);

            using (var trans = TransManager.GetTrans("default", true))
            {
                process.RecriarDanfe = reCriar;
                process.Update();
                trans.Complete();
            }
        }

        /// <summary>
        /// Only ever clears NaoEnviarAutomaticamente; no path in this method sets it.
        /// </summary>
        public void AtualizarEnvioAutomatico(Process process)
        {
            process.GetByKey();
            using (var connTrans = new ConnTrans())
            {
                process.NaoEnviarAutomaticamente = false;
                process.Update();
                connTrans.Commit();
            }
        }

        /// <summary>
        /// Sets IsManual. ObterPorFilas, ObterRetornoPorFilas, ObterCancelamentos and the offline
        /// NFC-e query keep only rows whose IsManual is null or false, so true takes the batch out
        /// of those selections.
        /// </summary>
        public void AtualizarEnvioManual(Process process, bool isManual)
        {
            process.GetByKey();
            using (var trans = TransManager.GetTrans("default", true))
            {
                process.IsManual = isManual;
                process.Update();
                trans.Complete();
            }
        }

        /// <summary>
        /// Builds a new history row for the batch and hands it to UpdateStatus(ProcessHist), all
        /// inside one ConnTrans. The same status goes into both the main and the event status of
        /// the row. NumSeq comes from GetNextNumSeq for this batch and event type, and the text
        /// passes through MaxLength(4000). pForceUpdate and notUpdateStatus are passed on
        /// unchanged.
        /// </summary>
        public void UpdateStatus(long bathId, ProcessStatusEnum newStatus, string pText, bool pForceUpdate = false, EventTypeEnum eventType = EventTypeEnum.None, string protocolEx = null, bool pIsExtemporaneos = false, bool notUpdateStatus = false)
        {
            using (var connTrans = new ConnTrans())
            {
                var hist = DBInvOne.CreateObject<ProcessHist>();
                hist.BatchId = bathId;
                hist.StatusIdEnum = newStatus;
                hist.StatusEventoIdEnum = newStatus;
                hist.Hist = pText.MaxLength(4000);
                hist.EventTypeEnum = eventType;
                hist.NumSeq = hist.GetNextNumSeq(bathId, eventType);
                hist.ProtocolNumber = protocolEx;
                hist.IsExtemporaneous = pIsExtemporaneos;
                UpdateStatus(hist, pForceUpdate, notUpdateStatus);
                connTrans.Commit();
            }
        }

        /// <summary>
        /// Loads the process, copies onto it the values the history carries, saves it, and then
        /// stamps and adds the history row. Most optional values (protocol, XMLs, dates, xJust,
        /// dhCont, EPEC state, web-client status, tpEmis, key) are copied only when present. A
        /// sparse history therefore does not blank fields already stored.
        /// </summary>
        public void UpdateStatus(ProcessHist pHist, bool forceUpdateProcess = false, bool notUpdateStatus = false)
        {
            var process = DBInvOne.GetByKey<Process>(pHist.BatchId, "Processo de Nfe");
            var config = SettingService.GetSettingByCompanyId(process.CompanyId);
            // The previous status is kept for two later checks: the early exit for notUpdateStatus
            // and detecting the first move into Authorized.
            var oldStatus = process.StatusIdEnum;
            // A rejected cancellation leaves the document authorized: CancelRejected is stored on
            // the process as Authorized, while the history row keeps CancelRejected. With
            // forceUpdateProcess, the block further down overwrites this with the raw
            // CancelRejected.
            process.StatusIdEnum = pHist.StatusIdEnum == ProcessStatusEnum.CancelRejected
                ? ProcessStatusEnum.Authorized
                : pHist.StatusIdEnum;
            process.StatusEventoIdEnum = pHist.StatusEventoIdEnum;

            // The protocol and the signed send XML are taken from the history only when it is an
            // authorization (Autorizacao). Other returns cannot replace them here.
            if (!string.IsNullOrEmpty(pHist.ProtocolNumber) && pHist.Autorizacao)
            {
                process.ProtocolNumber = pHist.ProtocolNumber;
            }

            if (pHist?.XmlDeEnvio?.Length > 0 && pHist.Autorizacao)
            {
                process.XmlEnvAssinado = pHist.XmlDeEnvio;
            }

            // Unlike the send XML, the authorized XML is copied whenever it is present, with no
            // Autorizacao check.
            if (pHist?.XmlAutorizado?.Length > 0)
            {
                process.XmlSefaz = pHist.XmlAutorizado;
            }

            // DateTime.MinValue marks an unset date, so only a real date overwrites the stored
            // one.
            if (pHist.DataDeAutorizacao > DateTime.MinValue)
            {
                process.DataDeAutorizacao = pHist.DataDeAutorizacao;
            }

            if (!string.IsNullOrEmpty(pHist?.xJust))
            {
                process.xJust = pHist?.xJust;
            }

            if (pHist?.dhCont > DateTime.MinValue)
            {
                process.dhCont = pHist.dhCont;
            }

            // Unlike the fields around it, the provider id is always copied, even when the history
            // leaves it at its default.
            process.ProvedorSefazId = pHist.ProvedorSefazId;

            if (pHist?.SituacaoEpec != StatusEpecEnum.Nenhum)
            {
                process.StatusEpecIdEnum = pHist.SituacaoEpec;
            }

            // default(StatusWebClientEnum) is the enum's zero value. Only a non-zero status
            // replaces the stored one.
            if (pHist?.StatusWebClientIdEnum != default(StatusWebClientEnum))
            {
                process.StatusWebClientIdEnum = pHist.StatusWebClientIdEnum;
            }

            if (pHist?.tpEmis > 0)
            {
                process.tpEmis = (int)pHist.tpEmis;
            }

            // The document key is taken from the history only when the process has none yet. For
            // companies whose provider is not Sefaz, the next block replaces it whenever the
            // history carries one. Example: stored key "A" and history key "B" leave "A" with
            // provider Sefaz, but give "B" with any other provider.
            if (string.IsNullOrEmpty(process.KeyNfe) && !string.IsNullOrEmpty(pHist.KeyNfe))
            {
                process.KeyNfe = pHist.KeyNfe;
            }

            if (config.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz && !string.IsNullOrEmpty(pHist.KeyNfe))
            {
                process.KeyNfe = pHist.KeyNfe;
            }

            // Force makes the history's status, event status and extemporaneous flag win outright.
            // This includes a CancelRejected that the mapping above had turned into Authorized.
            if (forceUpdateProcess)
            {
                process.StatusIdEnum = pHist.StatusIdEnum;
                process.StatusEventoIdEnum = pHist.StatusEventoIdEnum;
                process.IsExtemporaneous = pHist.IsExtemporaneous;
            }

            // The emission type always follows the company setting at the time of this call: NFC-e
            // uses EmissionNfceIdEnum and every other model uses EmissionIdEnum.
            var isNfce = process.ModelId == MODELO_NFCE;
            process.EmissionTypeId = isNfce ? config.EmissionNfceIdEnum.To<int>() : config.EmissionIdEnum.To<int>();

            // With notUpdateStatus, an already authorized process is left as stored. The method
            // returns before Update and before the history row is added, so none of the changes
            // above is saved and no history is written.
            if (notUpdateStatus && oldStatus == ProcessStatusEnum.Authorized)
            {
                return;
            }

            // An empty protocol is filled from the history whether or not it is an authorization.
            // When the history has none, an empty string is stored rather than null.
            if (string.IsNullOrEmpty(process.ProtocolNumber))
            {
                process.ProtocolNumber = pHist?.ProtocolNumber ?? "";
            }

            if (pHist?.DataDeAutorizacao > DateTime.MinValue) process.DataDeAutorizacao = pHist.DataDeAutorizacao;

            // The debit/credit note type and the referenced documents are read from the XMLs only
            // on the first transition into Authorized. Later calls on an already authorized
            // process skip this step.
            if (oldStatus != ProcessStatusEnum.Authorized && process.StatusIdEnum == ProcessStatusEnum.Authorized)
            {
                TipoDeNotaDeDebitoOuCredito.PreencherPeloXml(process, process.XmlSefaz, process.XmlEnvAssinado, pHist.XmlDeEnvio);
                ReferenciaDeDocumentoNoXml.PreencherPeloXml(process, process.XmlSefaz, process.XmlEnvAssinado, pHist.XmlDeEnvio);
            }

            process.Update();

            // The history metadata (time, environment, machine, connected user) is stamped here.
            // DateReturn gets the current time only if the caller left it unset.
            pHist.DateAdd = DateTime.Now;
            pHist.EnviromentId = config.EnviromentId;
            pHist.Machine = Environment.MachineName;
            pHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            if (pHist.DateReturn == DateTime.MinValue) pHist.DateReturn = DateTime.Now;
            pHist.Add();
        }

        /// <summary>
        /// Copies identifiers (KeyNfe, cMDFe, cDV, tpEmis, EPEC state) from a history onto a
        /// process that is not yet Authorized or AwaintingReturn. The history is saved with the
        /// process's current status, so the row records no status change. In those two statuses the
        /// method returns before writing anything, history included.
        /// </summary>
        public void AtualizarIdentificadoes(ProcessHist pHist)
        {
            var process = DBInvOne.GetByKey<Process>(pHist.BatchId, "Processo de Nfe");

            if (process.StatusIdEnum == ProcessStatusEnum.Authorized ||
                process.StatusIdEnum == ProcessStatusEnum.AwaintingReturn) return;

            var config = SettingService.GetSettingByCompanyId(process.CompanyId);
            pHist.StatusIdEnum = process.StatusIdEnum;

            if (!string.IsNullOrEmpty(pHist.KeyNfe)) process.KeyNfe = pHist.KeyNfe;
            if (!string.IsNullOrEmpty(pHist.cMDFe)) process.cMDFe = pHist.cMDFe;
            if (!string.IsNullOrEmpty(pHist.cDV)) process.cDV = pHist.cDV;

            // tpEmis is written to both tpEmis and TipoDeEmissaoId.
            if (pHist?.tpEmis > 0)
            {
                process.tpEmis = (int)pHist.tpEmis;
                process.TipoDeEmissaoId = pHist.tpEmis;
            }

            if (pHist?.SituacaoEpec != StatusEpecEnum.Nenhum) process.StatusEpecIdEnum = pHist.SituacaoEpec;

            process.Update();

            pHist.DateAdd = DateTime.Now;
            pHist.EnviromentId = config.EnviromentId;
            pHist.Machine = Environment.MachineName;
            pHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            if (pHist.DateReturn == DateTime.MinValue) pHist.DateReturn = DateTime.Now;
            pHist.Add();
        }

        /// <summary>
        /// Returns the processes whose email status is any of the given values, across all
        /// companies, in a single In query.
        /// </summary>
        public List<Process> ObterParaEnvioDeEmail(params EnvioDeEmailStatusEnum[] statusEmail)
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.EmailStatusId], eCondition.In, statusEmail));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Loads the processes whose BatchId is among the given ids with a single In query.
        /// </summary>
        public List<Process> GetProcessByIds(IEnumerable<long> batchId)
        {
            var process = DBInvOne.CreateObject<Process>();

            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.BatchId], eCondition.In, batchId));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Returns the processes whose web-client status is any of the given values, across all
        /// companies.
        /// </summary>
        public List<Process> ObterParaSincronizarWebClient(params StatusWebClientEnum[] statusWebClient)
        {
            Process process = DBInvOne.CreateObject<Process>();
            TableQuery tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusWebClientId], eCondition.In, statusWebClient));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Event counterpart of ObterParaEnvioDeEmail, filtering EventProcessNfe rows by email
        /// status.
        /// </summary>
        public List<EventProcessNfe> ObterEventoParaEnvioDeEmail(params EnvioDeEmailStatusEnum[] statusEmail)
        {
            var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
            var tableQuery = new TableQuery(eventProcess, false);

            tableQuery.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.EmailStatusId], eCondition.In, statusEmail));

            return eventProcess.FillCollection<EventProcessNfe>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Event counterpart of ObterParaSincronizarWebClient, filtering EventProcessNfe rows by
        /// web-client status.
        /// </summary>
        public List<EventProcessNfe> ObterEventoParaSincronizarWebClient(params StatusWebClientEnum[] statusWebClient)
        {
            EventProcessNfe eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
            TableQuery tableQuery = new TableQuery(eventProcess, false);

            tableQuery.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.StatusWebClientId], eCondition.In, statusWebClient));

            return eventProcess.FillCollection<EventProcessNfe>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Selects what a queue should send. It first takes the companies with IsSendManual false
        /// whose FilaServicoId equals the queue, then their processes in any of the given statuses
        /// that are not manual. It returns null, not an empty list, when no company matches, so
        /// callers must check for null. An empty list means such companies exist but no process
        /// qualifies.
        /// </summary>
        public List<Process> ObterPorFilas(FilaDeAutorizacaoNfeEnum fila, params ProcessStatusEnum[] pStatus)
        {
            // GetAll applies the IsSendManual filter. The queue match is applied in memory after
            // all those settings are loaded.
            var companies = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.IsSendManual, false))
                .Where(c => c.FilaServicoId == fila.To<int>())
                .ToList();

            if (!companies.Any())
            {
                Log.Info("Nenhuma entidade configurada.");
                return null;
            }

            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            int[] companiesId = companies.Select(c => c.CompanyId).ToArray();
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));
            // The two IsManual conditions are joined with Or inside their own group, and the group
            // is joined to the company and status conditions with And. A row therefore passes when
            // IsManual is null or false.
            var isManualWhere = new WhereCollection
            {
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.IsNull)
                {
                    Relationship = eRelationship.Or
                },
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.Equal, false)
                {
                    Relationship = eRelationship.Or
                }
            };
            isManualWhere.Relation = eRelationship.And;
            tableQuery.Wheres.Add(isManualWhere);

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Same company, status and IsManual selection as ObterPorFilas, used for batches whose
        /// return is pending. Returns null when no company is configured for the queue.
        /// </summary>
        public List<Process> ObterRetornoPorFilas(FilaDeAutorizacaoNfeEnum fila, params ProcessStatusEnum[] pStatus)
        {
            var companies = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.IsSendManual, false))
                .Where(c => c.FilaServicoId == fila.To<int>())
                .ToList();

            if (!companies.Any())
            {
                Log.Info("Nenhuma entidade configurada.");
                return null;
            }

            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            int[] companiesId = companies.Select(c => c.CompanyId).ToArray();
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));
            var isManualWhere = new WhereCollection
            {
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.IsNull)
                {
                    Relationship = eRelationship.Or
                },
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.Equal, false)
                {
                    Relationship = eRelationship.Or
                }
            };
            isManualWhere.Relation = eRelationship.And;
            tableQuery.Wheres.Add(isManualWhere);

            var processes = process.FillCollection<Process>(tableQuery)
                .ToList();

            // For every queue other than NAO_USAR_FILA, this also appends the companies' processes
            // flagged for file generation or DANFE recreation, whatever their status or IsManual.
            // The lists are appended without removing duplicates, so a process that matches more
            // than one query appears once per match.
            if (fila != FilaDeAutorizacaoNfeEnum.NAO_USAR_FILA)
            {
                List<Process> processesToGenerateFile = ObterParaGerarArquivos(companiesId);
                List<Process> processesToReCreateDanfe = ObterParaRecriarDanfe(companiesId);

                if (processesToGenerateFile.Any())
                {
                    processes.AddRange(processesToGenerateFile);
                }
                if (processesToReCreateDanfe.Any())
                {
                    processes.AddRange(processesToReCreateDanfe);
                }
            }

            return processes;
        }

        /// <summary>
        /// Uses companies whose GerarDanfeManualmente is false and whose queue matches. Returns
        /// null when there are none; otherwise it returns the GerarArquivos processes followed by
        /// the RecriarDanfe ones, again without de-duplication.
        /// </summary>
        public List<Process> ObterTodosParaGerarArquivos(FilaDeAutorizacaoNfeEnum fila)
        {
            var companies = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.GerarDanfeManualmente, false))
                .Where(c => c.FilaServicoId == fila.To<int>())
                .ToList();

            if (!companies.Any())
            {
                Log.Info("Nenhuma entidade configurada.");
                return null;
            }

            List<Process> processes = new List<Process>();

            var companiesId = companies.Select(c => c.CompanyId).ToArray();

            var processesToGenerateFile = ObterParaGerarArquivos(companiesId);
            var processesToReCreateDanfe = ObterParaRecriarDanfe(companiesId);

            if (processesToGenerateFile.Any())
            {
                processes.AddRange(processesToGenerateFile);
            }
            if (processesToReCreateDanfe.Any())
            {
                processes.AddRange(processesToReCreateDanfe);
            }

            return processes;
        }

        /// <summary>
        /// Processes of the given companies whose GerarArquivos equals true.
        /// </summary>
        public List<Process> ObterParaGerarArquivos(int[] companiesId)
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.GerarArquivos], true));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Event rows flagged for file generation, taken from every company.
        /// </summary>
        public List<EventProcessNfe> ObterEventosParaGerarArquivos()
        {
            var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
            var tableQuery = new TableQuery(eventProcess, false);

            tableQuery.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.GerarArquivos], true));

            return eventProcess.FillCollection<EventProcessNfe>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Processes of the given companies whose RecriarDanfe equals true.
        /// </summary>
        public List<Process> ObterParaRecriarDanfe(int[] companiesId)
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.RecriarDanfe], true));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Filters only on StatusId being among the given statuses, for every company. No EPEC
        /// field is tested.
        /// </summary>
        public List<Process> GetByStatusEpec(params ProcessStatusEnum[] pStatus)
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        /// <summary>
        /// Processes whose StatusImpressao equals AguardandoImpressao, compared as the enum's
        /// integer value.
        /// </summary>
        public List<Process> ObterProcessParaImpressao()
        {
            return DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.StatusImpressao, StatusImpressaoEnum.AguardandoImpressao.To<int>()));
        }

        /// <summary>
        /// Applies one return file to its batch inside a ConnTrans. It first resolves the final
        /// status from the return message and remaps it for chargebacks. It then either records a
        /// cancel or disabling and cancels the SAP document, or records the other statuses, builds
        /// DANFE files and moves the file. Any exception moves the file to the error folder and is
        /// rethrown wrapped, so the caller sees every failure.
        /// </summary>
        public void ProcessReturn(ProcessHist pProcessHist)
        {
            Log.InfoFormat("Processando retorno de arquivo [{0}] com o lote [{1}]", pProcessHist.FileName, pProcessHist.BatchId);
            try
            {
                using (var connTrans = new ConnTrans())
                {
                    var messageReturnService = new MessageReturnService();
                    // GetMessageOrAdd yields the status configured for the return code; 0 means
                    // none is configured and the status already on the history is kept. A
                    // CancelRejected history is never overridden, which lets UpdateStatus keep the
                    // document authorized.
                    var statusToUpdate = messageReturnService.GetMessageOrAdd(pProcessHist.ReturnId, pProcessHist.Hist);

                    if (statusToUpdate != 0 )
                    {
                        if (pProcessHist.StatusIdEnum != ProcessStatusEnum.CancelRejected)
                            pProcessHist.StatusIdEnum = statusToUpdate;
                    }

                    var pProcess = DBInvOne.GetByKey<Process>(pProcessHist.BatchId, "Processo");
                    var config = SettingService.GetSettingByCompanyId(pProcess.CompanyId);

                    // This runs before the status branches below. For an authorized chargeback,
                    // IsSendChargeBack also marks the referenced original batch as
                    // AuthorizedChargeBack. SetUpdateChargeBackStatus then turns the return status
                    // into its chargeback counterpart through ChargeBackDev.
                    if (IsSendChargeBack(pProcess, pProcessHist))
                    {
                        SetUpdateChargeBackStatus(pProcessHist);
                    }

                    // Cancels and disablings are forced onto the process. If the SAP document is
                    // already canceled, only the in-memory history status is set to Canceled
                    // (Disabled is kept), after UpdateStatus has written the row. Otherwise
                    // CancelSboDocument runs with naoAtualizarStatus true, so a SAP failure writes
                    // only a history row; its result is not checked here.
                    if (pProcessHist.StatusIdEnum == ProcessStatusEnum.Canceled ||
                        pProcessHist.StatusIdEnum == ProcessStatusEnum.Disabled)
                    {
                        UpdateStatus(pProcessHist, true);
                        if (DocWasCanceled(pProcessHist))
                        {
                            Log.DebugFormat("O Documento [{0}] do lote [{1}] já foi cancelado no SAP. Mudando Status para cancelado.", pProcess.DocType, pProcess.DocEntry);
                            SetUpdateCanceledStatus(pProcessHist);
                        }
                        else
                        {
                            CancelSboDocument(pProcessHist, true);
                        }
                        Log.InfoFormat("Processando do retorno de arquivo [{0}] com o lote [{1}] com sucesso.", pProcessHist.FileName, pProcessHist.BatchId);
                    }
                    else
                    {
                        // Every other status is applied without force, so a CancelRejected return
                        // leaves the process Authorized.
                        UpdateStatus(pProcessHist, false);
                        // With a custom DANFE and an authorized return, the custom file is built
                        // now. The batch's GerarArquivos flag is then cleared and its email status
                        // set from ObterStatusDoEmail, which gives AguardandoEnvioDeAutorizacao
                        // for Authorized.
                        if (config.UsarDanfeCustomizado && pProcessHist.StatusIdEnum == ProcessStatusEnum.Authorized)
                        {
                            var servicoDeDanfe = new ServicoDeDanfeCustomizado();
                            var xml = InvoiceMapper400.ObterXmlParaImpressao(pProcess);
                            servicoDeDanfe.ObterFileNameDanfeCustomizada(pProcess, xml, config, false);
                            AtualizarPedidoParaGerarArquivos(pProcess.BatchId, false, ObterStatusDoEmail(pProcessHist.StatusIdEnum));
                        }

                        // TenteSalvarDanfeSimplificado catches its own errors, so the simplified
                        // DANFE never aborts the return. For these statuses, the return file is
                        // moved to processed inside the transaction.
                        TenteSalvarDanfeSimplificado(pProcessHist, config);
                        FileService.MoveToProcessed(pProcessHist.FileName);

                        // An NFC-e rejected with code 704 is put back to AwaitingRetransmission
                        // only when all four conditions hold, including the company's
                        // NaoEnviarDataNfce setting.
                        if ((pProcess.ModelId == MODELO_NFCE && pProcessHist.ReturnId == ERRO_DATA_HORA_EMISSAO_ATRASADA && pProcessHist.StatusIdEnum == ProcessStatusEnum.Rejected) && config.NaoEnviarDataNfce)
                        {
                            AtualizarParaReenviao(pProcess);
                        }
                        Log.InfoFormat("Processando do retorno de arquivo [{0}] com o lote [{1}] com sucesso.", pProcessHist.FileName, pProcessHist.BatchId);
                    }

                    connTrans.Commit();
                }

                // For cancels and disablings, the file is moved only after the commit. A failure
                // before this point leaves the file for the catch block to move to the error
                // folder. If the status was changed to Canceled above, it still matches this test.
                if (pProcessHist.StatusIdEnum == ProcessStatusEnum.Canceled ||
                    pProcessHist.StatusIdEnum == ProcessStatusEnum.Disabled)
                {
                    FileService.MoveToProcessed(pProcessHist.FileName);
                }
            }
            catch (Exception ex)
            {
                // The move to the error folder is attempted first. The new exception keeps the
                // original as InnerException.
                TryMoveFileToError(pProcessHist.FileName, pProcessHist.BatchId, ex);
                throw new Exception("Erro ao processar o retorno", ex);
            }
        }

        /// <summary>
        /// Maps a process status to the email status that queues the matching message. Canceled and
        /// Disabled have their own values; every other status, rejections included, maps to the
        /// authorization message.
        /// </summary>
        public EnvioDeEmailStatusEnum ObterStatusDoEmail(ProcessStatusEnum statusEnum)
        {
            switch (statusEnum)
            {
                case ProcessStatusEnum.Canceled:
                    return EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento;
                case ProcessStatusEnum.Disabled:
                    return EnvioDeEmailStatusEnum.AguardandoEnvioDeInutilizacao;
                default:
                    return EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao;
            }
        }

        /// <summary>
        /// Builds the simplified DANFE PDF only when the company enables it and the return is
        /// Authorized. The process is reloaded because its authorization date and key decide the
        /// output directory and the file name (key + ".pdf"). The XML is read from the return file.
        /// Any error is logged and recorded as a history row with status None, without touching the
        /// process status.
        /// </summary>
        private void TenteSalvarDanfeSimplificado(ProcessHist hist, SettingCompany setting)
        {
            try
            {
                if (!setting.HabilitarDanfeSimplificado || hist.StatusIdEnum != ProcessStatusEnum.Authorized)
                {
                    return;
                }

                var pProcess = DBInvOne.GetByKey<Process>(hist.BatchId, "Documento");
                var xml = FileService.Read(hist.FileName);

                _servicoDeImpressao.ObterPdfSimplificadoDefaultOuPaginado(pProcess, setting, xml, setting.ObterDiretorioDoDanfeSimplificado(pProcess.DataDeAutorizacao, pProcess.KeyNfe + ".pdf", true), pProcess.KeyNfe);
            }
            catch (Exception ex)
            {
                var msgHistorico = $"Não foi possível salvar o Danfe Simplificado para o documento {hist.KeyNfe}. Erro: {ex.Message}.";
                Log.InfoFormat(msgHistorico);
                AddHistoricBy(hist.BatchId, msgHistorico, ProcessStatusEnum.None);
            }
        }

        /// <summary>
        /// Writes a history row asking for retransmission after rejection 704. Through UpdateStatus
        /// without force, it moves the process to AwaitingRetransmission.
        /// </summary>
        private void AtualizarParaReenviao(Process process)
        {
            var pHist = DBInvOne.CreateObject<ProcessHist>();
            pHist.BatchId = process.BatchId;
            pHist.Hist = "Pedido de retransmissão devido a rejeição :: 704: NFC-e com Data-Hora de emissão atrasada";
            pHist.StatusIdEnum = ProcessStatusEnum.AwaitingRetransmission;

            UpdateStatus(pHist, false);
        }

        /// <summary>
        /// Tells whether the return belongs to a chargeback: either the process is a chargeback, or
        /// every line of its SAP document uses a loose-chargeback usage. IsChargeBackLoose, which
        /// reads the SAP document, runs only when IsSendChargeBack() is false. For any chargeback
        /// the result is true, whether or not a reference is found.
        /// </summary>
        private bool IsSendChargeBack(Process process, ProcessHist processHist)
        {
            // A non-authorized chargeback return only needs the true result. The referenced batch
            // is updated only for Authorized.
            if (!process.IsSendChargeBack() && !IsChargeBackLoose(process))
            {
                return false;
            }

            if (processHist.StatusIdEnum != ProcessStatusEnum.Authorized)
            {
                return true;
            }

            // When the referenced original batch is found, "Estorno autorizado!" is recorded on it
            // through AddHistoric. Its forced status update sets that batch to
            // AuthorizedChargeBack.
            Process processRef = GetProcessRef(process);

            if (processRef == null)
            {
                return true;
            }

            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
            AddHistoric(setting, processRef.BatchId, ProcessStatusEnum.AuthorizedChargeBack, "Estorno autorizado!");

            return true;
        }

        /// <summary>
        /// Loads the SAP document lines and the entity's process usages. Returns true only when
        /// every line's Usage equals the UsageId of some usage of type UsageNFeEstornoAvulso.
        /// </summary>
        private bool IsChargeBackLoose(Process process)
        {
            var entity = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(process.CompanyId);
            var document = B1Helper.GetDocument(process.DocEntry, (eDocumentObjectType)process.DocType, entity.CompanyDb);
            var lista = DBTaxOne.GetAll<TaxOne.DI.Entidades.UtilizacaoProcesso>(
                new KeyValuePair<string, object>(TaxOne.DI.Entidades.UtilizacaoProcesso.FieldsName.EntidadeId, entity.ID));
            var typeNfeEstornoAvulso = lista.Where(c => c.UtilizacaoProcessoStatusEnum == TaxOne.DI.Entidades.UtilizacaoProcessoStatusEnum.UsageNFeEstornoAvulso);

            document.FillLines(false);

            // Example: with loose-chargeback usages 10 and 11, lines using 10 and 11 give true,
            // while one line using 12 gives false. TrueForAll returns true for an empty list, so a
            // document without lines counts as loose.
            return document.Lines.TrueForAll(c => typeNfeEstornoAvulso.Any(p => p.UsageId == c.Usage));
        }

        /// <summary>
        /// Finds the batch of the first document referenced in the process's fiscal-note data;
        /// later references are ignored. Returns null when there is no reference, no usable key or
        /// no matching batch.
        /// </summary>
        private Process GetProcessRef(Process process)
        {
            var private310 = new NotaFiscalMapper(process);
            var notaReferencia = private310.GetNotaFiscal(false).NotaReferenciaLista.FirstOrDefault();
            if (notaReferencia == null)
            {
                return null;
            }

            // A reference with a DocEntry is matched by DocEntry, ObjType and company. Otherwise
            // it is matched by ChaveAcessoNfe, falling back to ChaveAcessoCte when that is empty.
            if (notaReferencia.DocEntry > 0)
            {
                return DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.DocEntry, notaReferencia.DocEntry),
                        new KeyValuePair<string, object>(Process.FieldsName.DocType, notaReferencia.ObjType),
                        new KeyValuePair<string, object>(Process.FieldsName.CompanyId, process.CompanyId))
                    .FirstOrDefault();
            }

            var key = !string.IsNullOrEmpty(notaReferencia.ChaveAcessoNfe) ? notaReferencia.ChaveAcessoNfe : notaReferencia.ChaveAcessoCte;

            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            return DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.KeyNfe, key),
                    new KeyValuePair<string, object>(Process.FieldsName.CompanyId, process.CompanyId))
                .FirstOrDefault();
        }

        /// <summary>
        /// Maps a return status to the status used for a chargeback batch. A pending return becomes
        /// AwaitingChargeBackRequest, a rejection ChargeBackRejected and a retransmission
        /// AwaitingChargeBackRetransmission; Authorized and Disabled map to themselves.
        /// SetUpdateChargeBackStatus leaves any status not listed unchanged.
        /// </summary>
        public static readonly Dictionary<ProcessStatusEnum, ProcessStatusEnum> ChargeBackDev = new Dictionary<ProcessStatusEnum, ProcessStatusEnum>
        {
            {ProcessStatusEnum.Authorized, ProcessStatusEnum.Authorized},
            {ProcessStatusEnum.AwaintingReturn, ProcessStatusEnum.AwaitingChargeBackRequest},
            {ProcessStatusEnum.Rejected, ProcessStatusEnum.ChargeBackRejected},
            {ProcessStatusEnum.AwaitingRetransmission, ProcessStatusEnum.AwaitingChargeBackRetransmission},
            {ProcessStatusEnum.Disabled, ProcessStatusEnum.Disabled},
        };

        /// <summary>
        /// Statuses treated as final. ObterNfcesOfflineParaGerarArquivos excludes processes in any
        /// of them.
        /// </summary>
        public ProcessStatusEnum[] statusRetorno = {
                                                   ProcessStatusEnum.Authorized, ProcessStatusEnum.AuthorizedCancel, ProcessStatusEnum.Canceled, ProcessStatusEnum.AuthorizedEpec, ProcessStatusEnum.AuthorizedChargeBack, ProcessStatusEnum.Disabled
                                               };
        /// <summary>
        /// Changes only the in-memory history: every status becomes Canceled except Disabled, which
        /// is kept.
        /// </summary>
        public void SetUpdateCanceledStatus(ProcessHist pProcessHist)
        {
            if (pProcessHist.StatusIdEnum == ProcessStatusEnum.Disabled)
                return;
            pProcessHist.StatusIdEnum = ProcessStatusEnum.Canceled;
        }

        /// <summary>
        /// Logs the failure and moves the file to the error folder. If the move itself fails, that
        /// is logged and swallowed, so the caller's own exception is the one that propagates.
        /// </summary>
        private static void TryMoveFileToError(string fileName, long bacthId, Exception exception)
        {
            try
            {
                Log.Fatal("Arquivo com erro [" + fileName + "] movido para a pasta de erro.", exception);
                FileService.MoveToError(fileName);
            }
            catch (Exception e)
            {
                Log.Fatal(string.Format("Erro no processamento do arquivo [{0}] de lote [{1}]", fileName, bacthId),
                          e);
            }
        }

        /// <summary>
        /// Reloads the process and asks SboDocumentCancel whether the SAP document with its
        /// DocEntry and type, in the company database, is already canceled.
        /// </summary>
        public bool DocWasCanceled(ProcessHist processHist)
        {
            var process = DBInvOne.GetByKey<Process>(processHist.BatchId, "Processo");
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
            var cancel = new SboDocumentCancel();
            return cancel.DocWasCanceled(process.DocEntry, process.DocTypeEnum, setting.CompanyDb);
        }

        private void SetUpdateChargeBackStatus(ProcessHist pProcessHist)
        {
            ProcessStatusEnum chargeBackStatus;
            if (ChargeBackDev.TryGetValue(pProcessHist.StatusIdEnum, out chargeBackStatus))
                pProcessHist.StatusIdEnum = chargeBackStatus;
        }

        /// <summary>
        /// Cancels the SAP document of a batch and reports the outcome as a bool instead of
        /// throwing. A document of a type IsTypeOfDevolution accepts that was not created in SAP 9
        /// is reported as success without being canceled.
        /// </summary>
        public bool CancelSboDocument(ProcessHist processHist, bool naoAtualizarStatus = false)
        {
            using (var connTrans = new ConnTrans())
            {
                var process = DBInvOne.GetByKey<Process>(processHist.BatchId, "Processo");
                var config = SettingService.GetSettingByCompanyId(process.CompanyId);
                try
                {
                    var cancel = new SboDocumentCancel();
                    if (cancel.IsTypeOfDevolution(process.DocTypeEnum) && !SboVersion.WasCreatedInSap9(config.CompanyDb, process.DocTypeEnum, process.DocEntry))
                    {
                        connTrans.Commit();
                        return true;
                    }

                    cancel.Cancel(config, process.DocEntry, process.DocTypeEnum);
                }
                catch (Exception ex)
                {
                    // The outcome depends on the SAP document. If it is already canceled or closed
                    // and RequestCancelOfCanceledDoc is set, the result is true with an
                    // ErrorInternal history row and no status change. With naoAtualizarStatus, the
                    // result is false with the same kind of row. Otherwise the error is logged and
                    // the process status becomes ErrorInternal. None of these paths calls Commit.
                    var document = B1Helper.GetDocument(process.DocEntry, (eDocumentObjectType)process.DocType, config.CompanyDb);
                    // "Y" in CANCELED and "C" in DocStatus are the values this check treats as
                    // canceled or closed.
                    if ((document.Collumns["CANCELED"].Value.ToString().Equals("Y") ||
                        document.Collumns["DocStatus"].Value.ToString().Equals("C")) && config.RequestCancelOfCanceledDoc)
                    {
                        string erro = "O documento foi cancelado na SEFAZ porém não pode ser cancelado no SAP. " + ex.Message;
                        AddHistoric(config, processHist.BatchId, ProcessStatusEnum.ErrorInternal, erro, false);
                        return true;
                    }

                    if (naoAtualizarStatus)
                    {
                        string erro = "O documento foi cancelado na SEFAZ porém não pode ser cancelado no SAP. " + ex.Message;
                        AddHistoric(config, processHist.BatchId, ProcessStatusEnum.ErrorInternal, erro, false);
                        return false;
                    }

                    var msgProcesso = $"Erro ao processar cencelamento : [{ex.Message}]";
                    Log.Error(msgProcesso, ex);
                    AddHistoric(config, processHist.BatchId, ProcessStatusEnum.ErrorInternal, msgProcesso);
                    return false;
                }

                connTrans.Commit();
                return true;
            }
        }

        /// <summary>
        /// Writes a history row for the batch, with the text passed through MaxLength(4000). With
        /// atualizarStatus (the default) it goes through UpdateStatus with force, so the process
        /// takes this status. With false, only the history row is added.
        /// </summary>
        public void AddHistoric(SettingCompany setting, long batchId, ProcessStatusEnum processStatusEnum, string message, bool atualizarStatus = true)
        {
            var hist = DBInvOne.CreateObject<ProcessHist>();
            hist.StatusIdEnum = processStatusEnum;
            hist.BatchId = batchId;
            hist.Hist = message.MaxLength(4000);
            hist.DateAdd = DateTime.Now;
            hist.EnviromentId = setting.EnviromentId;
            hist.Machine = Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            if (atualizarStatus)
                UpdateStatus(hist, true);
            else
                hist.Add();
        }

        /// <summary>
        /// Requests cancellation for every process in the list inside one outer ConnTrans, and each
        /// item's call opens its own ConnTrans. An exception from any item stops the loop before
        /// the outer Commit.
        /// </summary>
        public void SendToCancel(List<Process> pProcesses, SettingCompany company, string pReason, string pProtocol, bool pIsExtemporaneos)
        {
            using (var connTrans = new ConnTrans())
            {
                pProcesses.ForEach(c => SendToCancel(c, company, pReason, pProtocol, pIsExtemporaneos));
                connTrans.Commit();
            }
        }

        /// <summary>
        /// Validates open bank slips first, so a block there throws before any change. It then
        /// flags IsCanceled and records SendCancel with force as a Cancel event carrying the
        /// reason, protocol and extemporaneous flag. CheckToCancel is not called from this method.
        /// </summary>
        public void SendToCancel(Process pProcess, SettingCompany company, string pReason, string pProtocol, bool pIsExtempraneos)
        {
            using (var connTrans = new ConnTrans())
            {
                ValidarDocComBoletoEmAberto(company, pProcess);

                pProcess.IsCanceled = true;
                pProcess.Update();
                UpdateStatus(pProcess.BatchId, ProcessStatusEnum.SendCancel, pReason, true, EventTypeEnum.Cancel, pProtocol, pIsExtempraneos);
                connTrans.Commit();
            }
        }

        /// <summary>
        /// A disabling request from the API is refused when the process is Authorized, Canceled,
        /// Denegaded, AuthorizedChargeBack or Disabled. A refused request only writes a history row
        /// explaining why, and the method returns without calling Complete. An accepted one sets
        /// IsDisabling, writes an API note without status change, then records SendDisabling with
        /// force as an Inutilizacao event.
        /// </summary>
        public void PedidoDeInutilizacaoViaApi(Process process, SettingCompany company, string motivo)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                var notAcceptedStatus = new[]
                {
                    ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.Canceled,
                    ProcessStatusEnum.Denegaded,
                    ProcessStatusEnum.AuthorizedChargeBack,
                    ProcessStatusEnum.Disabled
                };

                if (notAcceptedStatus.Contains(process.StatusIdEnum))
                {
                    AddHistoric(company, process.BatchId, process.StatusIdEnum, $"Status [{process.StatusIdEnum.GetDescription()}] não permite pedido de inutilização!", false);
                    return;
                }

                process.IsDisabling = true;
                process.Update();

                AddHistoric(company, process.BatchId, process.StatusIdEnum, "Pedido de inutilização via API Rest.", false);
                UpdateStatus(process.BatchId, ProcessStatusEnum.SendDisabling, motivo, true, EventTypeEnum.Inutilizacao);

                trans.Complete();
            }
        }

        /// <summary>
        /// Runs the bank-slip validation, sets IsCanceled and writes a note that keeps the current
        /// status. It then records SendCancel with force as a Cancel event, with the given reason,
        /// protocol and extemporaneous flag. No status check is made in this method.
        /// </summary>
        public void PedidoDeCancelamentoViaApi(Process process, SettingCompany company, string motivo, string protocolo, bool extempraneo = false)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                ValidarDocComBoletoEmAberto(company, process);                

                process.IsCanceled = true;
                process.Update();

                AddHistoric(company, process.BatchId, process.StatusIdEnum, "Pedido de cancelamento via API Rest.", false);
                UpdateStatus(process.BatchId, ProcessStatusEnum.SendCancel, motivo, true, EventTypeEnum.Cancel, protocolo, extempraneo);

                trans.Complete();
            }
        }

        /// <summary>
        /// Clears IsCanceled and writes a note before ReSend chooses the retransmission status.
        /// ReSend throws for an authorized process, and the transaction is then not completed.
        /// </summary>
        public void PedidoDeRetransmissaoViaApi(Process process, SettingCompany company)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                process.IsCanceled = false;
                process.Update();

                AddHistoric(company, process.BatchId, process.StatusIdEnum, "Pedido de retransmissão via API Rest.", false);
                ReSend(process);

                trans.Complete();
            }
        }

        /// <summary>
        /// Runs the preconditions for cancelling a batch; each failing check throws and stops the
        /// rest. The order is: return-document and status rules, authorization, accounting period,
        /// then paid installments, reconciliations and partial returns (only when
        /// RequestCancelOfCanceledDoc is off), and finally the open-document and
        /// authorization-history checks. The company setting is loaded when it is not passed.
        /// </summary>
        public void CheckToCancel(Process pProcess, SettingCompany company = null)
        {
            if (company == null)
            {
                company = SettingService.GetSettingByCompanyId(pProcess.CompanyId);
            }

            CheckIfCancelIsNotDevDocumentIfDontSap9(pProcess);

            var document = B1Helper.GetDocument(pProcess.DocEntry, pProcess.DocTypeEnum, company.CompanyDb);

            CheckAutorizedProcess(pProcess);
            ValidarPeriodoContabil(pProcess);

            if (!company.RequestCancelOfCanceledDoc)
            {
                CheckifHasAnyInstallPaid(document);
                ValidarConsiliacao(document);
                CheckReturnInvoicePartial(document, pProcess);
            }

            CheckIfDocumentIsOpen(pProcess, company, document);
            CheckIfExistsHistoricAutorized(pProcess);
        }

        /// <summary>
        /// Requires every line's Quantity to equal its OpenCreQty, with null values counted as
        /// zero. Example: Quantity 10 with OpenCreQty 7 throws, naming the line and item; 10 and 10
        /// passes.
        /// </summary>
        private static void CheckReturnInvoicePartial(Document doc, Process process)
        {
            doc.FillLines(true);

            foreach (var line in doc.Lines)
            {
                var open = line?.OpenCreQty ?? decimal.Zero;

                if ((line?.Quantity ?? decimal.Zero) != open)
                {
                    throw new Exception($"O documento de lote {process.BatchId} possui quantidade pendente a ser devolvida para nota. \nNúmero da linha: {line.LineNum} \nCódigo do item: {line.ItemCode}.");
                }
            }
        }

        /// <summary>
        /// Applies only to entities with BloquearDocPorPeriodo. It checks the SAP document date
        /// against the accounting period. A non-empty message is recorded as history under the
        /// process's event status and then thrown.
        /// </summary>
        private void ValidarPeriodoContabil(Process process)
        {
            var entidade = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(process.CompanyId);

            if (!entidade.BloquearDocPorPeriodo)
            {
                return;
            }

            var document = B1Helper.GetDocument(process.DocEntry, process.DocTypeEnum, entidade.CompanyDb);
            var msg = _servicoDoPeriodoContabil.ValidarPeriodoContabil(document.DocDate, entidade.CompanyDb);

            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            AddHistoricBy(process.BatchId, msg, process.StatusEventoIdEnum);

            throw new Exception(msg);
        }

        /// <summary>
        /// Validates through the bank-slip service only when ValidarBoletosBankPlus is on, passing
        /// the document identifiers and the company's bank flags. Any failure is rethrown as a
        /// plain Exception with the same message and the original as InnerException.
        /// </summary>
        private void ValidarDocComBoletoEmAberto(SettingCompany company, Process process)
        {
            try
            {
                if (!company.ValidarBoletosBankPlus)
                {
                    return;
                }

                _servicoDeBoletos.ValidarDocComBoletoEmAberto(new DadosDoBoleto
                {
                    DocEntry = process.DocEntry,
                    DocType = process.DocType,
                    KeyNfe = process.KeyNfe,
                    Modelo = String.Empty,
                    CompanyDb = company.CompanyDb,
                    ModeloId = process.ModelId,
                    ValidarBoletosBankPlus = company.ValidarBoletosBankPlus,
                    BloquearCancelamentoBank = company.BloquearCancelamentoBank,
                    AlterarStatusBoletoBank = company.AlterarStatusBoletoBank
                });
            }
            catch (Exception err)
            {
                throw new Exception(err.Message, err);
            }
        }

        /// <summary>
        /// Sums ReconSum over the ITR1 rows whose SrcObjTyp and SrcObjAbs match the document, and
        /// blocks cancellation when the sum is above zero. Table and column names go through the
        /// SQL dialect's quoting. A query failure is rethrown with the SQL appended to the message.
        /// </summary>
        private void ValidarConsiliacao(Document doc)
        {
            var sqlDialect = SqlDialectFactory.Generator;
            var table = sqlDialect.MakeFullTableName(doc.DBName, "ITR1");
            var sql = "Select T0." + sqlDialect.SetQuote("SrcObjTyp") + ", T0." + sqlDialect.SetQuote("SrcObjAbs") + ", T0." + sqlDialect.SetQuote("ReconSum") + " From " + table + " T0 " +
                      $"Where T0.{sqlDialect.SetQuote("SrcObjTyp")} = {doc.ObjType.To<int>()} " +
                      $"And T0.{sqlDialect.SetQuote("SrcObjAbs")} = {doc.DocEntry} ";

            var dvs = new DataTable();
            try
            {
                dvs = Connection.Instance.SqlServerQuery(sql);
            }
            catch (Exception err)
            {
                throw new Exception("Erro: " + err.Message + " :: Query: " + sql);
            }

            // No reconciliation rows means nothing blocks the cancellation.
            if (dvs.Rows.Count <= 0)
            {
                return;
            }

            // Null columns count as zero. Only the total is tested, so rows of 100 and -100 pass,
            // while rows of 100 and 0 throw.
            var notas = dvs.AsEnumerable()
                .Select(item => new NotaFiscalConsiliacao
                {
                    ObjType = item.IsNull("SrcObjTyp") ? "0" : item.Field<string>("SrcObjTyp"),
                    DocEntry = item.IsNull("SrcObjAbs") ? 0 : item.Field<int>("SrcObjAbs"),
                    DocTotal = item.IsNull("ReconSum") ? decimal.Zero : item.Field<decimal>("ReconSum")
                })
                .ToList()
                .Sum(c => c.DocTotal);

            if (notas > decimal.Zero)
            {
                throw new Exception("Existe conciliação para o documento, verifique as conciliações antes de realizar o cancelamento.");
            }
        }

        /// <summary>
        /// Requires at least one history row for the batch with status Authorized. A process that
        /// counts as authorized but has no such row cannot be cancelled.
        /// </summary>
        private static void CheckIfExistsHistoricAutorized(Process pProcess)
        {
            var histAutorized = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, pProcess.BatchId),
                                                             new KeyValuePair<string, object>(ProcessHist.FieldsName.StatusId, ProcessStatusEnum.Authorized.To<int>()))
                                        .FirstOrDefault();
            if (histAutorized == null)
            {
                throw new Exception("O Documento foi autorizado porém não foi encontrado o histórico de autorização para realizar a checagem do cancelamento.");
            }
        }

        /// <summary>
        /// Throws only when the document was not created in SAP 9 and its status is not Open.
        /// Documents created in SAP 9 pass whatever their status.
        /// </summary>
        private static void CheckIfDocumentIsOpen(Process pProcess, SettingCompany company, Document doc)
        {
            if (!SboVersion.WasCreatedInSap9(company.CompanyDb, doc.ObjType, doc.DocEntry) && doc.DocStatus != eDocStatus.Open)
            {
                throw new Exception(
                    "A [{0}] de Número [{1}] na empresa [{2}] não está aberta, portanto não será possível cancelar.".Fmt(DocumentObjectType.GetName(pProcess.DocTypeEnum), doc.DocEntry, doc.DBName));
            }
        }

        /// <summary>
        /// Returns true at the first process of a type IsTypeOfDevolution accepts whose document
        /// was not created in SAP 9, provided SAP is at 9 PL4 or later. Other types are skipped. An
        /// empty list gives false.
        /// </summary>
        public bool HasAnyDocumentInSAP8WhtiEnabledToCancel(List<Process> processes)
        {
            var sboCancel = new SboDocumentCancel();
            foreach (var process in processes)
            {
                if (!sboCancel.IsTypeOfDevolution(process.DocTypeEnum))
                {
                    continue;
                }

                var company = SettingService.GetSettingByCompanyId(process.CompanyId);
                if (SboVersion.EqualOrMoreThenSap9Pl4() && !SboVersion.WasCreatedInSap9(company.CompanyDb, process.DocTypeEnum, process.DocEntry))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Two checks apply only when VerificarStatusDocumentoAntesCancelar is set. A document that
        /// DocCancelingService.WasCanceledOnSap flags throws, and so does a process already
        /// Canceled.
        /// </summary>
        public void CheckIfCancelIsNotDevDocumentIfDontSap9(Process pProcess)
        {
            var config = SettingService.GetSettingByCompanyId(pProcess.CompanyId);

            var cancelPossibleDueStatus = DocCancelingService.WasCanceledOnSap(pProcess, DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(pProcess.CompanyId));
            if (cancelPossibleDueStatus && config.VerificarStatusDocumentoAntesCancelar)
                throw new Exception(string.Format("O Documento {0} se encontra fechado no SAP, para realizar o cancelamento é preciso reabrir o documento", pProcess.DocEntry));

            if (pProcess.StatusIdEnum == ProcessStatusEnum.Canceled && config.VerificarStatusDocumentoAntesCancelar)
                throw new Exception(string.Format("Documento {0} já está cancelado.", pProcess.DocEntry));


            // For types IsTypeOfDevolution accepts, SAP 9 PL4 or later and a document created in
            // SAP 9 are both required. Below that version, automatic cancellation of such
            // documents is always refused.
            var sboCancel = new SboDocumentCancel();
            if (!sboCancel.IsTypeOfDevolution(pProcess.DocTypeEnum))
            {
                return;
            }

            var company = SettingService.GetSettingByCompanyId(pProcess.CompanyId);

            if (SboVersion.EqualOrMoreThenSap9Pl4())
            {
                if (!SboVersion.WasCreatedInSap9(company.CompanyDb, pProcess.DocTypeEnum, pProcess.DocEntry))
                {
                    throw new Exception("Documento não foi criado no SAP 9 ou está referenciando uma versão anterior ao SAP 9");
                }
            }
            else
            {
                throw new Exception("Não é possível realizar cancelamento automático para esse documento.");
            }
        }

        /// <summary>
        /// Creates a chargeback for an authorized document that is not a return document. The
        /// company must allow it and TimeChargeBack hours must have passed since CreateDate. Cancel
        /// with the chargeback flag returns the entry of the generated return document. Its batch
        /// is found through GetBatchId, with ObjDev giving the return type, and is set to
        /// ChargeBackRequest with IsChargeBack and a forced history row.
        /// </summary>
        public void SendToChargeBack(Process pProcess, string pReason)
        {
            using (var connTrans = new ConnTrans())
            {
                CheckAutorizedProcess(pProcess);
                CheckProcessIsAbleToChargeBack(pProcess);
                var config = SettingService.GetSettingByCompanyId(pProcess.CompanyId);
                if (!config.NfeGenerateChargeBack)
                {
                    throw new Exception("A empresa [{0}-{1}] não está habilitada para geração de estorno.".Fmt(config.Id, config.CompanyDb));
                }

                var document = B1Helper.GetDocument(pProcess.DocEntry, pProcess.DocTypeEnum, config.CompanyDb);

                // Example: with CreateDate 10:00 and TimeChargeBack 2, a server time of 11:30
                // throws because 12:00 is later; at 12:01 the request passes.
                if (pProcess.CreateDate.AddHours(config.TimeChargeBack) > DataBaseAdapter.GetServerDate())
                {
                    throw new Exception("Estorno da [{0}]".Fmt(DocumentObjectType.GetName(pProcess.DocTypeEnum)) +
                                        " de número [{0}] na empresa [{1}]".Fmt(document.DocEntry, document.DBName) +
                                        " não pode ser feito porque tempo cadastrado ainda não atingiu o limite.");
                }

                var cancelObj = new SboDocumentCancel();
                var entryDev = cancelObj.Cancel(config, document.DocEntry, document.ObjType, true);
                var proccess = DBInvOne.GetByKey<Process>(GetBatchId(pProcess.CompanyId, (eDocumentObjectType)SboDocumentCancel.ObjDev[document.ObjType.To<int>()], entryDev));
                proccess.StatusId = ProcessStatusEnum.ChargeBackRequest.To<int>();
                proccess.IsChargeBack = true;
                proccess.Update();
                UpdateStatus(proccess.BatchId, ProcessStatusEnum.ChargeBackRequest, pReason, true);

                connTrans.Commit();
            }
        }

        /// <summary>
        /// Concatenates the company id, the document type number and the entry padded to ten
        /// digits, then parses the text as a long. Example: company 12, type 14 and entry 345 give
        /// "12" + "14" + "0000000345" = 12140000000345.
        /// </summary>
        private long GetBatchId(int companyId, eDocumentObjectType docType, int docEntryDev)
        {
            return string.Format("{0}{1}{2:D10}", companyId, docType.To<int>(), docEntryDev).To<long>();
        }

        /// <summary>
        /// Applies the company and waiting-time checks of SendToChargeBack and changes nothing.
        /// </summary>
        public void ValidateChargebackTime(Process pProcesses)
        {
            var config = SettingService.GetSettingByCompanyId(pProcesses.CompanyId);
            if (!config.NfeGenerateChargeBack)
            {
                throw new Exception("A empresa [{0}-{1}] não está habilitada para geração de estorno.".Fmt(config.Id, config.CompanyDb));
            }

            var document = B1Helper.GetDocument(pProcesses.DocEntry, pProcesses.DocTypeEnum, config.CompanyDb);

            if (pProcesses.CreateDate.AddHours(config.TimeChargeBack) > DataBaseAdapter.GetServerDate())
            {
                throw new Exception("Estorno da [" +
                                    DocumentObjectType.GetName(pProcesses.DocTypeEnum) + "]" +
                                    " de número [{0}] na empresa [{1}]".Fmt(document.DocEntry, document.DBName) +
                                    " não pode ser feito porque tempo cadastrado ainda não atingiu o limite.");
            }
        }

        /// <summary>
        /// Requests a chargeback for every process inside one outer ConnTrans. The first process
        /// that fails a check throws and stops the loop before the outer Commit.
        /// </summary>
        public void SendToChargeBack(List<Process> pProcesses, string pReason)
        {
            using (var connTrans = new ConnTrans())
            {
                pProcesses.ForEach(c => SendToChargeBack(c, pReason));
                connTrans.Commit();
            }
        }

        /// <summary>
        /// A document whose type maps to itself in ObjDev is a return document and cannot be
        /// charged back. Every exception in the block, whether from the lookup or thrown for that
        /// case, ends as the same message.
        /// </summary>
        private void CheckProcessIsAbleToChargeBack(Process process)
        {
            try
            {
                eDocumentObjectType objEntry = (eDocumentObjectType)SboDocumentCancel.ObjDev[process.DocType];

                if (process.DocTypeEnum == objEntry)
                {
                    throw new Exception("Não é possível gerar estorno para documentos de devolução.");
                }
            }
            catch
            {
                throw new Exception("Não é possível gerar estorno para documentos de devolução.");
            }
        }

        /// <summary>
        /// The first gate for cancel and chargeback requests; the process's IsAutorized decides.
        /// </summary>
        public void CheckAutorizedProcess(Process pProcess)
        {
            if (!pProcess.IsAutorized())
            {
                throw new Exception("A Nota Fiscal não foi autorizada, portanto não pode ser solicitado cancelamento da mesma.");
            }
        }

        /// <summary>
        /// Throws for an authorized process. Otherwise it picks the retransmission status by what
        /// the batch was doing: sending, cancelling (not yet Canceled), chargeback (not yet
        /// AuthorizedChargeBack) or disabling (not yet Disabled). The tests are independent and use
        /// the status passed in, so when several hold, each writes its own history row and the last
        /// one sets the process status.
        /// </summary>
        public void ReSend(Process process)
        {
            var status = DBInvOne.GetByKey<ProcessStatus>(process.StatusId, "Status");

            if (process.IsAutorized())
            {
                throw new Exception("Nota Fiscal já foi Autorizada ou o Status :[{0}] não permite alteração".Fmt(status.Description));
            }

            if (process.IsSendProcess())
            {
                UpdateStatus(process.BatchId, ProcessStatusEnum.AwaitingRetransmission, "Pedido de retransmissão manual.", false);
            }

            if (process.IsCanceledProcess() && process.StatusIdEnum != ProcessStatusEnum.Canceled)
            {
                UpdateStatus(process.BatchId, ProcessStatusEnum.AwaintingCancelRetransmission, "Pedido de retransmissão manual.", false);
            }

            if (process.IsSendChargeBack() && process.StatusIdEnum != ProcessStatusEnum.AuthorizedChargeBack)
            {
                UpdateStatus(process.BatchId, ProcessStatusEnum.AwaitingChargeBackRetransmission, "Pedido de retransmissão manual.", false);
            }

            if (process.IsDisabling && process.StatusIdEnum != ProcessStatusEnum.Disabled)
            {
                UpdateStatus(process.BatchId, ProcessStatusEnum.AwaintingDisablingRetransmission, "Pedido de retransmissão manual.", false);
            }
        }

        /// <summary>
        /// The whole list is checked before anything changes, so one unacceptable process blocks
        /// all. Any authorized process throws. So does a list that has a process that is not a send
        /// process together with any process in Authorized, Canceled, Denegaded,
        /// AuthorizedChargeBack or Disabled. Every process is then flagged IsDisabling and moved to
        /// SendDisabling with force.
        /// </summary>
        public void SendToDisabling(List<Process> processes, string reason)
        {
            using (var connTrans = new ConnTrans())
            {
                if (processes.Any(c => c.IsAutorized()))
                {
                    throw new Exception("Não é possível inutilizar documento autorizado.");
                }
                else if (processes.Any(c => !c.IsSendProcess()) &&
                         (processes.Any(p => p.StatusIdEnum == ProcessStatusEnum.Authorized) ||
                          processes.Any(p => p.StatusIdEnum == ProcessStatusEnum.Canceled) ||
                          processes.Any(p => p.StatusIdEnum == ProcessStatusEnum.Denegaded) ||
                          processes.Any(p => p.StatusIdEnum == ProcessStatusEnum.AuthorizedChargeBack) ||
                          processes.Any(p => p.StatusIdEnum == ProcessStatusEnum.Disabled)))
                {
                    throw new Exception("Não é possível inutilizar documento que tenha sido autorizado.");
                }

                foreach (var process in processes)
                {
                    process.IsDisabling = true;
                    process.Update();
                    UpdateStatus(process.BatchId, ProcessStatusEnum.SendDisabling, reason, true);
                }

                connTrans.Commit();
            }
        }

        /// <summary>
        /// Loads the installments and throws when any of them has a Paid amount above zero.
        /// </summary>
        public void CheckifHasAnyInstallPaid(Document doc)
        {
            doc.FillInstallments();
            if (doc.Installments.Any(c => c.Paid > decimal.Zero))
            {
                throw new Exception("Existem parcelas baixadas para o documento, verifique as parcelas antes de realizar o cancelamento.");
            }
        }

        /// <summary>
        /// Sends a test message through SendMailService, passing an empty string as the last
        /// argument.
        /// </summary>
        public void SendMailTest(SettingCompany settingEntityEnv, string emailto, string filetextNFe)
        {
            var sender = new SendMailService();
            sender.SendTest(settingEntityEnv, emailto, filetextNFe, string.Empty);
        }

        /// <summary>
        /// Adds a history row without touching the process status. The process is reloaded only to
        /// reach its company settings.
        /// </summary>
        public void AddHistorico(Process processRet, string message, ProcessStatusEnum newStatus)
        {
            using (var connTrans = new ConnTrans())
            {
                var process = DBInvOne.GetByKey<Process>(processRet.BatchId);
                var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
                var hist = DBInvOne.CreateObject<ProcessHist>();
                hist.StatusIdEnum = newStatus;
                hist.BatchId = process.BatchId;
                hist.Hist = message.MaxLength(4000);
                hist.DateAdd = DateTime.Now;
                hist.EnviromentId = setting.EnviromentId;
                hist.Machine = Environment.MachineName;
                hist.UserName = Connection.Instance.ConnectionParameter.UserName;
                hist.Add();
                connTrans.Commit();
            }
        }

        /// <summary>
        /// Returns the newest history row by DateAdd. When the batch has none, or GetAll yields
        /// null, it returns a new unsaved ProcessHist instead, so callers never get null.
        /// </summary>
        public ProcessHist GetProcessHist(long batchId)
        {
            return (DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batchId)) ?? new List<ProcessHist>())
                .OrderBy(c => c.DateAdd).LastOrDefault() ?? DBInvOne.CreateObject<ProcessHist>();
        }

        /// <summary>
        /// Reloads the process. IsDisabling gives Disabled and anything else gives Canceled; only
        /// the history object changes.
        /// </summary>
        public void SetUpdateDisablingOrCanceledStatus(ProcessHist pProcessHist)
        {
            if (GetProcess(pProcessHist.BatchId).IsDisabling)
            {
                pProcessHist.StatusIdEnum = ProcessStatusEnum.Disabled;
                return;
            }
            pProcessHist.StatusIdEnum = ProcessStatusEnum.Canceled;
        }

        public Process GetProcess(long batchId)
        {
            return DBInvOne.GetByKey<Process>(batchId);
        }

        /// <summary>
        /// Cancellations sent by the service: companies with SandCancelForService true and
        /// IsSendManual false, and their processes in the given statuses that are not manual.
        /// Returns null when no company qualifies.
        /// </summary>
        public List<Process> ObterCancelamentos(params ProcessStatusEnum[] pStatus)
        {
            var setting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.SandCancelForService, true),
                                                          new KeyValuePair<string, object>(SettingCompany.FieldsName.IsSendManual, false));

            if (!setting.Any())
            {
                return null;
            }

            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);
            int[] companystId = setting.Select(c => c.CompanyId).ToArray();

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.CompanyId], eCondition.In, companystId));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));
            var isManualWhere = new WhereCollection()
            {
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.IsNull){Relationship = eRelationship.Or},
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.Equal, false){Relationship = eRelationship.Or},
            };
            isManualWhere.Relation = eRelationship.And;
            tableQuery.Wheres.Add(isManualWhere);

            return process.FillCollection<Process>(tableQuery).ToList();
        }

        /// <summary>
        /// Recomputes ExigeImpressao from the SAP business partner of the document and saves it.
        /// The new value ("Sim" or "Não") is recorded as history under the current status.
        /// </summary>
        public void AtualizarExImpressao(long batchId)
        {
            var process = DBInvOne.GetByKey<Process>(batchId);
            var entidade = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(process.CompanyId);

            var exibe = ObterImpressao(entidade, process);
            process.ExigeImpressao = exibe;
            process.Update();

            var exibeStr = exibe ? "Sim" : "Não";

            AddHistoricBy(process.BatchId, "Exigibilidade de impressão alterada para " + exibeStr + ".", process.StatusIdEnum);
        }

        /// <summary>
        /// Joins the document's header table, named "O" plus the suffix for its type, to OCRD on
        /// CardCode and reads U_TX_ExImp for the DocEntry. Only the exact string "Y" gives true;
        /// any other value, including null, gives false.
        /// </summary>
        private bool ObterImpressao(TaxOne.DI.Entidades.Entidade entidade, Process process)
        {
            var sqlDialect = SqlDialectFactory.Generator;
            string tableHeaderSufix = DocumentObjectType.GetTableNameSufix(process.DocTypeEnum);
            var ntable = sqlDialect.MakeFullTableName(entidade.CompanyDb, "O" + tableHeaderSufix);
            var cTable = sqlDialect.MakeFullTableName(entidade.CompanyDb, "OCRD");
            var sql =
                "Select T1." + sqlDialect.SetQuote("U_TX_ExImp") +
                " From " + ntable + " T0 " +
                "Inner Join " + cTable + " T1 On T0." + sqlDialect.SetQuote("CardCode") + " = T1." + sqlDialect.SetQuote("CardCode") + " " +
                $"Where T0.{sqlDialect.SetQuote("DocEntry")} = {process.DocEntry} ";

            return Connection.Instance.SqlExecuteScalar<string>(sql) == "Y";
        }

        /// <summary>
        /// Builds a history row for the batch, taking the environment from its company settings.
        /// The email status and recipient list are set only when given: Nenhum and an empty list
        /// leave them unset. The private overload stamps the rest and adds the row. The process
        /// status is never changed here.
        /// </summary>
        public ProcessHist AddHistoricBy(long batchId, string text, ProcessStatusEnum statusEnum, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum, string emailsEnviados = null)
        {
            var hist = DBInvOne.CreateObject<ProcessHist>();
            var process = DBInvOne.GetByKey<Process>(batchId);
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);

            if (envioDeEmailStatusEnum != EnvioDeEmailStatusEnum.Nenhum)
            {
                hist.EmailStatusIdEnum = envioDeEmailStatusEnum;
            }

            if (!string.IsNullOrEmpty(emailsEnviados))
            {
                hist.EmailsEnviados = emailsEnviados;
            }

            hist.EnviromentId = setting.EnviromentId;
            hist.BatchId = batchId;
            hist.StatusIdEnum = statusEnum;
            hist.Hist = text.MaxLength(4000);

            return AddHistoricBy(hist);
        }

        /// <summary>
        /// Same history row as AddHistoricBy, without the email fields.
        /// </summary>
        public ProcessHist AddHistoricByReserva(long batchId, string text, ProcessStatusEnum statusEnum)
        {
            var hist = DBInvOne.CreateObject<ProcessHist>();
            var process = DBInvOne.GetByKey<Process>(batchId);
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);

            hist.EnviromentId = setting.EnviromentId;
            hist.BatchId = batchId;
            hist.StatusIdEnum = statusEnum;
            hist.Hist = text.MaxLength(4000);

            return AddHistoricBy(hist);
        }

        /// <summary>
        /// Stamps the time, machine and connected user, adds the row and returns it.
        /// </summary>
        private static ProcessHist AddHistoricBy(ProcessHist hist)
        {
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();

            return hist;
        }

        /// <summary>
        /// Event history: EventId and BatchId come from the event row, and the environment from its
        /// company settings. The email status and recipients are set only when given.
        /// </summary>
        public void AddHistoryEvent(long eventId, string text, ProcessStatusEnum statusEnum, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum, string email = null)
        {
            var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId);
            var setting = SettingService.GetSettingByCompanyId(eventProcess.CompanyId);

            if (envioDeEmailStatusEnum != EnvioDeEmailStatusEnum.Nenhum)
            {
                hist.EmailStatusIdEnum = envioDeEmailStatusEnum;
            }

            if (!string.IsNullOrEmpty(email))
            {
                hist.EmailsEnviados = email;
            }

            hist.EventId = eventProcess.Id;
            hist.EnviromentId = setting.EnviromentId;
            hist.BatchId = eventProcess.BatchId;
            hist.StatusIdEnum = statusEnum;
            hist.Hist = text.MaxLength(4000);
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();
        }

        /// <summary>
        /// Lists ProcessHist columns as fields of a TableQuery aliased T0. The order of the Add
        /// calls is the order of the returned collection.
        /// </summary>
        public TableAdapterFieldCollection GetProcessHistColumns()
        {
            TableAdapter tableAdapter = new ProcessHist();
            TableQuery tableQuery = new TableQuery(tableAdapter, true, "T0");
            TableAdapterFieldCollection fields = new TableAdapterFieldCollection();
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.Id]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.BatchId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.EnviromentId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.StatusId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.DateReturn]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.ReturnId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.Hist]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.DateAdd]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.UserName]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.Machine]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.State]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.KeyNfe]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.EventType]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.NumSeq]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.ProtocolNumber]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.IsExtemporaneous]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.ProvedorSefazId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.EmailStatusId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.cMDFe]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.cDV]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.tpEmis]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.StatusWebClientId]);
            fields.Add(tableQuery.Fields[ProcessHist.FieldsName.StatusImpressao]);

            return fields;
        }

        /// <summary>
        /// Resets StatusDeTransmissaoId to the integer value of None, then writes a note that
        /// leaves the process status unchanged.
        /// </summary>
        public void DesalocarDocumento(long batchId)
        {
            var process = DBInvOne.GetByKey<Process>(batchId);
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);

            process.StatusDeTransmissaoId = ProcessStatusEnum.None.To<int>();
            process.Update();

            AddHistoric(setting, process.BatchId, process.StatusIdEnum, "Documento Desalocado.", false);
        }

        /// <summary>
        /// Collects cancellation-window warnings for companies with ValidarPrazoDeCancelamento on;
        /// with NaoCancelForaPrazo, the first late document throws instead. An empty string means
        /// every document is in time. The plural depends on the size of the whole list, not on how
        /// many are late. Example: batches 1 and 2 late and 3 in time give "Documentos
        /// [1]\n[2]\nfora da janela de cancelamento. Deseja continuar?".
        /// </summary>
        public string ValidarPrazoDeCancelamento(List<Process> processes)
        {
            var retorno = string.Empty;
            foreach (var process in processes)
            {
                var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
                if (!setting.ValidarPrazoDeCancelamento)
                {
                    continue;
                }

                var avisoDeCancelamento = ObterAvisoDeCancelamento(process, setting.PrazoDeCancelamento);

                if (setting.NaoCancelForaPrazo && !string.IsNullOrEmpty(avisoDeCancelamento))
                {
                    throw new Exception("Documento " + avisoDeCancelamento + "\nNão é permitido cancelamento fora do prazo.");
                }

                if (string.IsNullOrEmpty(retorno))
                {
                    if (!string.IsNullOrEmpty(avisoDeCancelamento))
                    {
                        retorno = avisoDeCancelamento;
                    }
                }
                else if (!string.IsNullOrEmpty(avisoDeCancelamento))
                {
                    retorno += "\n" + avisoDeCancelamento;
                }
            }

            if (string.IsNullOrEmpty(retorno))
            {
                return retorno;
            }

            retorno = processes.Count > 1
                ? "Documentos " + retorno + "\nfora da janela de cancelamento. Deseja continuar?"
                : "Documento " + retorno + "\nfora da janela de cancelamento. Deseja continuar?";

            return retorno;
        }

        /// <summary>
        /// Returns "[batchId]" when more than prazoCancelamento hours have passed since
        /// authorization by the server clock, otherwise an empty string. An unset authorization
        /// date (MinValue) never warns. Example: with a limit of 24, authorization 30 hours ago
        /// gives "[batchId]"; at exactly 24 hours there is no warning.
        /// </summary>
        public string ObterAvisoDeCancelamento(Process process, int prazoCancelamento)
        {
            var retorno = string.Empty;

            if (process?.DataDeAutorizacao == null || process?.DataDeAutorizacao == DateTime.MinValue)
            {
                return retorno;
            }

            if ((DataBaseAdapter.GetServerDate() - process.DataDeAutorizacao).TotalHours > prazoCancelamento)
            {
                retorno = $"[{process.BatchId}]";
            }

            return retorno;
        }

        /// <summary>
        /// Selects NFC-e processes with tpEmis 9 whose status is not in statusRetorno, whose
        /// GerarArquivos is null and that are not manual.
        /// </summary>
        public List<Process> ObterNfcesOfflineParaGerarArquivos()
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.tpEmis], 9));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.ModelId], MODELO_NFCE));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.NotIn, statusRetorno));
            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.GerarArquivos], eCondition.IsNull));
            var isManualWhere = new WhereCollection()
            {
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.IsNull){Relationship = eRelationship.Or},
                new QueryParam(process.Collumns[Process.FieldsName.IsManual], eCondition.Equal, false){Relationship = eRelationship.Or}
            };
            isManualWhere.Relation = eRelationship.And;
            tableQuery.Wheres.Add(isManualWhere);

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }
    }
}
