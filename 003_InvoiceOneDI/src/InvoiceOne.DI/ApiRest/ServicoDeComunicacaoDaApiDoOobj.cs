/*
 * Sends NF-e and NFC-e documents, cancellations, number-range disablings (inutilização) and
 * correction-letter events to a REST note API, then polls that API for the SEFAZ outcome. Each
 * public entry point loads the batch, event or disabling record and the company's SettingCompany,
 * builds an options object from the document key or disabling data, and calls the IApiRestDeNotas
 * chosen by GetApiRest. The polling methods retry up to QuantidadeDeConsultaApi + 1 times, waiting
 * TempoDeEsperaEmMiliseconds between calls, and turn each reply into a history row that the
 * process or event services persist. After an authorization it also writes the returned XML and
 * the DANFE PDF to disk and can forward the XML to a digital-receipt API. Two XmlDocument
 * instances are static, so every instance of the class shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nfe310;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using NfeOobj400;
using TaxOne.DI;
using TaxOne.DI.ModelosFiscais;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using ILog = TaxOne.Tipos.Log.ILog;

namespace InvoiceOne.DI.ApiRest
{
    /// <summary>
    /// Holds no per-call state of its own apart from the injected services and the shared static
    /// XML buffers, so one instance can serve several batches one after another. Most methods read
    /// their status back from the database instead of trusting objects they already hold.
    /// </summary>
    public class ServicoDeComunicacaoDaApiDoOobj
    {
        /// <summary>
        /// Used only by the custom-DANFE branch of TenteLerORetornoDoEnvio to build the XML handed
        /// to the DANFE service.
        /// </summary>
        private readonly InvoiceMapper400 _invoiceMapper = new InvoiceMapper400();
        private readonly SettingService _settingService = new SettingService();
        private readonly ProcessService _processService = new ProcessService();
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        /// <summary>
        /// The logger is created for the ProcessService type, so this class's messages appear under
        /// that category.
        /// </summary>
        private readonly ILog _log = LogFactory.GetLog<ProcessService>();
        private readonly CompanySourceService _compService = new CompanySourceService();
        /// <summary>
        /// Turns a cancellation event XML returned by the API into a ProcessHist in
        /// ObterHistoricoDeCancelamento.
        /// </summary>
        private readonly InvoiceMapperReturnEventCancel _incoieMapperReturnEventCancel = new InvoiceMapperReturnEventCancel();
        /// <summary>
        /// Parses correction-letter return XML and updates the event status in
        /// LeiaORetornoDaCartaDeCorrecaoDaSefaz.
        /// </summary>
        private readonly LetterCorrectionReturnXml _letterCorrentironReturnXml = new LetterCorrectionReturnXml();
        /// <summary>
        /// Picks the invoice mapper that matches a process; used wherever the document key (year,
        /// series, number) or the created XML is needed.
        /// </summary>
        private readonly InvoiceMapperFactory _invoiceMapperFactory = new InvoiceMapperFactory();
        /// <summary>
        /// Static, so all instances share one PDF service; used only for the simplified DANFE.
        /// </summary>
        private static readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();

        /// <summary>
        /// Static scratch documents for RemoverQuebraDeLinhas. Every call reloads them with
        /// LoadXml, so nothing carries over between calls, but concurrent calls on different
        /// instances would share them.
        /// </summary>
        private static readonly XmlDocument _xmlDoc = new XmlDocument();
        private static readonly XmlDocument _xmlItem = new XmlDocument();

        /// <summary>
        /// Size threshold in kilobytes for a downloaded PDF: the integer division Length / 1024
        /// must exceed 6, so a file must have at least 7168 bytes to be accepted.
        /// </summary>
        private const int PDF_CORROMPIDO = 6;
        /// <summary>
        /// Fixed number of PDF download attempts, and also the default retry count that
        /// GarantirQuantidadeDeTentativas applies when the configured value is zero or negative.
        /// </summary>
        private const int TENTATIVA_DE_CONSULTA_PDF = 3;
        /// <summary>
        /// Model code compared with process.ModelId to choose NFC-e specific file names and the
        /// NFC-e retransmission rule.
        /// </summary>
        private const string MODELO_NFCE = "65";
        /// <summary>
        /// Compared with the cStat of an NFC-e reply in TenteLerORetornoDoEnvio; when it matches a
        /// rejected NFC-e, the batch is sent back for retransmission.
        /// </summary>
        private const short ERRO_DATA_HORA_EMISSAO_ATRASADA = 704;
        /// <summary>
        /// An authorized reply is accepted only when its XML content contains this tag; otherwise
        /// the read is retried.
        /// </summary>
        private const string TAG_DE_AUTORIZACAO_NFE = "protNFe";

        /// <summary>
        /// Looks up the batch and checks its company's API flag; throws instead of returning false,
        /// so callers use it as a guard before any send.
        /// </summary>
        public void VerificaSeEnviarApiEstaHabilitado(long processBatchId)
        {
            Process process = DBInvOne.GetByKey<Process>(processBatchId, "Processo da NF-e");
            VerificaSeEnviarApiEstaHabilitadoParaEmpresa(process.CompanyId);
        }

        /// <summary>
        /// Changes the SettingCompany object in place, so any later loop that reads
        /// QuantidadeDeConsultaApi from the same object also sees the default. Every polling method
        /// calls it before its loop, because a count of zero would still allow exactly one attempt
        /// and a negative count would allow none.
        /// </summary>
        private void GarantirQuantidadeDeTentativas(SettingCompany setting)
        {
            // Colocado uma quantidade de tentativa padrão caso a configuração esteja incorreta
            if (setting.QuantidadeDeConsultaApi <= 0)
            {
                setting.QuantidadeDeConsultaApi = TENTATIVA_DE_CONSULTA_PDF;
            }
        }

        public void VerificaSeEnviarApiEstaHabilitadoParaEmpresa(int companyId)
        {
            VerificaSeEnviarApiEstaHabilitado(_settingService.GetSettingByCompanyId(companyId));
        }

        /// <summary>
        /// Throws ArgumentNullException when the company has no settings row, and a plain Exception
        /// when the row exists but ApiEnabled is false.
        /// </summary>
        private static void VerificaSeEnviarApiEstaHabilitado(SettingCompany setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            if (!setting.ApiEnabled)
            {
                throw new Exception("Envio da SEFAZ por API não está Habilitado !");
            }
        }

        /// <summary>
        /// Chooses the send operation from the batch's current status, checking in order: normal
        /// send, charge-back send, cancellation, disabling. A batch that matches none of these ends
        /// up in the catch as an invalid status. Regular and charge-back sends share
        /// EmitirNotaNaSefaz and differ only in the status written after a successful send.
        /// </summary>
        public void EnvioParaSefaz(long pBatchId)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);
                Process process = DBInvOne.GetByKey<Process>(pBatchId, "Processo");
                SettingCompany setting = _settingService.GetSettingByCompanyId(process.CompanyId);
                _log.InfoFormat("Status do Lote [{0}]", process.StatusIdEnum);

                if (process.IsSendProcess())
                {
                    EmitirNotaNaSefaz(pBatchId, process, setting, ProcessStatusEnum.AwaintingReturn);
                    return;
                }

                if (process.IsSendChargeBack())
                {
                    EmitirNotaNaSefaz(pBatchId, process, setting, ProcessStatusEnum.AwaitingChargeBackRequest);
                    return;
                }

                if (process.IsCanceledProcess())
                {
                    EmitirEventoDeCancelamentoDaNotaNaSefaz(pBatchId, process, setting);
                    return;
                }

                if (process.IsDisabling)
                {
                    EmitirEventoDeInutilizacaoDaNotaNaSefaz(pBatchId, process, setting);
                    return;
                }

                throw new Exception("Status inválido");
            }
            catch (Exception e)
            {
                // Re-reads the batch from the database because the called method may already have
                // saved a new status. If the batch reached Authorized, the exception is swallowed
                // and the method returns normally, so an authorized batch is never overwritten
                // with ErrorInternal. Any other status is set to ErrorInternal with the exception
                // message, and the exception is rethrown.
                var status = DBInvOne.GetByKey<Process>(pBatchId, "Processo").StatusIdEnum;

                if (status == ProcessStatusEnum.Authorized)
                {
                    return;
                }

                _processService.UpdateStatus(pBatchId, ProcessStatusEnum.ErrorInternal, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Polling counterpart of EnvioParaSefaz. Regular sends and charge-backs both go to
        /// LerORetornoEnvio, which tells them apart through process.IsChargeBack; cancellations and
        /// disablings have their own readers. The catch block follows the same Authorized-swallow
        /// and ErrorInternal rule as the send method.
        /// </summary>
        public void LeiaORetornoDaSefaz(long processBatchId)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", processBatchId);
                Process process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                SettingCompany setting = _settingService.GetSettingByCompanyId(process.CompanyId);
                _log.InfoFormat("Status do Lote [{0}]", process.StatusIdEnum);
                

                if (process.IsSendProcess())
                {
                    LerORetornoEnvio(process, setting);
                    return;
                }

                if (process.IsCanceledProcess())
                {
                    LerORetornoDoCancelamento(process, setting);
                    return;
                }

                if (process.IsSendChargeBack())
                {
                    LerORetornoEnvio(process, setting);
                    return;
                }

                if (process.IsDisabling)
                {
                    LerORetornoDaInutilizacao(process, setting);
                    return;
                }

                throw new Exception("Status inválido");
            }
            catch (Exception e)
            {
                var status = DBInvOne.GetByKey<Process>(processBatchId, "Processo").StatusIdEnum;

                if (status == ProcessStatusEnum.Authorized)
                {
                    return;
                }

                _processService.UpdateStatus(processBatchId, ProcessStatusEnum.ErrorInternal, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends a disabling request for a stand-alone DisablingProcess, as opposed to one linked
        /// to a Process batch. On success the record moves to WaitingDisabling; an API error throws
        /// without changing the status.
        /// </summary>
        public void EnvioInutilizacaoParaSefaz(DisablingProcess disabling)
        {
            _log.InfoFormat("Executando o lote [{0}]", disabling.Id);
            DisablingMapper disablingMapper = new DisablingMapper(disabling);

            var nfeToDisabling = disablingMapper.GetNFeToDisabling();
            // The IBGE state code from the disabling data is the lookup key. When no row exists,
            // an empty StateIbgeCode is used, so Uf gets that object's default State instead of
            // raising an error.
            StateIbgeCode state = DBInvOne.GetByKey<StateIbgeCode>(nfeToDisabling.infInut.cUF.ParseEnumToString(), null) ?? new StateIbgeCode();

            var setting = _settingService.GetSettingByCompanyId(disabling.CompanyId);

            // The environment is Production only when the setting says so; every other value is
            // sent as Homologacao. The CPF is sent only when the CNPJ is null or empty.
            var options = new EmitirInutilizacaoOptions
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = string.IsNullOrEmpty(nfeToDisabling.infInut.CNPJ)
                    ? nfeToDisabling.infInut.CPF
                    : nfeToDisabling.infInut.CNPJ,
                CodigoDoModelo = GetModel(disabling, setting),
                Uf = state.State,
                Ano = nfeToDisabling.infInut.ano.To<int>(),
                NumInicial = nfeToDisabling.infInut.nNFIni.To<long>(),
                NumFinal = nfeToDisabling.infInut.nNFFin.To<long>(),
                Serie = nfeToDisabling.infInut.serie.To<int>(),
                Justificativa = nfeToDisabling.infInut.xJust
            };

            // GetApiRest builds a new client on each call, so changes to the settings take effect
            // on the next request.
            var emitirInutilizacao = GetApiRest(setting).EmitirInutilizacao(options);

            if (emitirInutilizacao.WithError)
            {
                // The error text joins the API's Error, Exception, Message and Mensagem fields
                // with the HTTP-style Status and Codigo so the whole reply ends up in the log or
                // history.
                throw new Exception("ERRO NA COMUNICAO : " + emitirInutilizacao.Error + ":" +
                    emitirInutilizacao.Exception + " - " + emitirInutilizacao.Message
                    + emitirInutilizacao.Mensagem + "\n " + $" Status : {emitirInutilizacao.Status}\n"
                    + $" Código : {emitirInutilizacao.Codigo}");
            }

            string newHistory = "Arquivo Xml e Aguardando retorno da SEFAZ"
              + @"
Retorno da API : " + emitirInutilizacao.Mensagem + "\n "
              + $"Tempo Médio MS : {emitirInutilizacao.TempoMedioMs}\n "
              + "Timestamp : " + emitirInutilizacao.Timestamp + " ";

            disabling.UpdateStatus(ProcessStatusEnum.WaitingDisabling, newHistory);
        }
        /// <summary>
        /// Polls the API for the result of a stand-alone disabling and writes a history row on
        /// every attempt. The API is given the first number of the range (nNFIni) as the document
        /// number. With QuantidadeDeConsultaApi = 3 and a 5-second wait, up to four queries run
        /// about 20 seconds apart, counting the wait after the last failed one.
        /// </summary>
        public void LeiaORetornoDaSefaz(DisablingProcess disabling)
        {
            _log.InfoFormat("Executando a leitura do Retorno de Inutilização [{0}]", disabling.Id);

            DisablingMapper disablingMapper = new DisablingMapper(disabling);
            var nfeToDisabling = disablingMapper.GetNFeToDisabling();
            StateIbgeCode state = DBInvOne.GetByKey<StateIbgeCode>(nfeToDisabling.infInut.cUF.ParseEnumToString(), null) ?? new StateIbgeCode();
            SettingCompany setting = _settingService.GetSettingByCompanyId(disabling.CompanyId);
            GarantirQuantidadeDeTentativas(setting);
            

            // These options mirror the ones used for the send, except that they carry a single
            // Numero instead of a range and no justification.
            var emitirDfeOptions = new RetornarDetalhesDoInutilizacaoOptions()
            {
                Ambiente = (setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao),
                CnpjDaEmpresa = string.IsNullOrEmpty(nfeToDisabling.infInut.CNPJ)
                    ? nfeToDisabling.infInut.CPF
                    : nfeToDisabling.infInut.CNPJ,
                CodigoDoModelo = GetModel(disabling, setting),
                Uf = state.State,
                Ano = nfeToDisabling.infInut.ano.To<int>(),
                Numero = nfeToDisabling.infInut.nNFIni.To<long>(),
                Serie = nfeToDisabling.infInut.serie.To<int>()
            };

            IApiRestDeNotas restApi = GetApiRest(setting);

            // Tentar mais de uma vez
            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                var emitirInutilizacao = restApi.RetornarDetalhesDaInutilizacao(emitirDfeOptions);
                var processoDeInutilizacao = ConverterRetornoEmProcessoDeInutilizacao(disabling, emitirInutilizacao);
                var returnMessageService = new MessageReturnService();
                // GetMessageOrAdd turns the SEFAZ return code into a process status. A known code
                // that maps to Rejected gets the API message appended to the history. A code with
                // no mapping (None) is always stored as Rejected with the same extra message.
                ProcessStatusEnum statusProcess = returnMessageService.GetMessageOrAdd(processoDeInutilizacao.ReturnId, processoDeInutilizacao.Hist);

                if (statusProcess != ProcessStatusEnum.None)
                {
                    processoDeInutilizacao.StatusIdEnum = statusProcess;

                    if (statusProcess == ProcessStatusEnum.Rejected)
                    {
                        processoDeInutilizacao.Hist = processoDeInutilizacao.Hist + " :: " + emitirInutilizacao.Mensagem;
                    }
                }
                else if (statusProcess == ProcessStatusEnum.None)
                {
                    processoDeInutilizacao.StatusIdEnum = ProcessStatusEnum.Rejected;
                    processoDeInutilizacao.Hist = processoDeInutilizacao.Hist + " :: " + emitirInutilizacao.Mensagem;
                }

                // The status is saved on every attempt, including ones that will be retried, so
                // the record shows the latest reply even if a later attempt throws.
                disabling.UpdateStatus(processoDeInutilizacao);

                // Success means no transport error, a non-empty Status and a Codigo other than
                // 404. A 404 is treated as "not available yet" and polled again.
                if (!emitirInutilizacao.WithError
                    && !string.IsNullOrEmpty(emitirInutilizacao.Status)
                    && emitirInutilizacao.Codigo != 404)
                {
                    return;
                }

                // The wait comes before the last-attempt check, so even the final failed attempt
                // pauses before throwing.
                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));

                // Only a transport error on the last attempt throws. If the last reply has no
                // error but an empty Status or a 404, the loop simply ends and the method returns
                // with whatever status was last saved.
                if (emitirInutilizacao.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception($"ERRO NA COMUNICAO : {emitirInutilizacao.Error}:{emitirInutilizacao.Exception} - {emitirInutilizacao.Message}{emitirInutilizacao.Mensagem}\n "
                        + $" Status : {emitirInutilizacao.Status}{emitirInutilizacao.Codigo}");
                }
            }
        }

        /// <summary>
        /// Finds the fiscal model code for a disabling by joining three tables:
        /// ModeloFiscalReferencia (T0) to the company's NotaFiscalSequence (T1) on Referencia =
        /// Model, and NotaFiscalSequence to DisablingProcess (T2) on SeqCode = ModelId, filtered by
        /// the disabling's ModelId. It returns ModeloFiscal from the first row, or an empty string
        /// when no row matches.
        /// </summary>
        private string GetModel(DisablingProcess disabling, SettingCompany setting)
        {
            var modeloFiscalReferencia = DBTaxOne.CreateObject<ModeloFiscalReferencia>();
            var modeloQuery = new TableQuery(modeloFiscalReferencia, alias: "T0");

            // The sequence table is built from setting.CompanyDb, so the lookup runs against the
            // company's own database and not the shared InvOne one.
            var notafiscalSource = new NotaFiscalSequence(setting.CompanyDb);
            var notafiscalSourceQuery = new TableQuery(notafiscalSource, alias: "T1");

            var disablingProcess = DBInvOne.CreateObject<DisablingProcess>();
            var disablingProcessQuery = new TableQuery(disablingProcess, alias: "T2");

            notafiscalSourceQuery.Joins.Add(new Join(disablingProcessQuery, new WhereCollection(
                new QueryParam(notafiscalSource.Collumns[NotaFiscalSequence.FieldsName.SeqCode])
                {
                    Value1Column = (new QueryParam(disablingProcess.Collumns[DisablingProcess.FieldsName.ModelId]))
                })));

            modeloQuery.Joins.Add(new Join(notafiscalSourceQuery, new WhereCollection(
                new QueryParam(notafiscalSource.Collumns[NotaFiscalSequence.FieldsName.Model])
                {
                    Value1Column = (new QueryParam(modeloFiscalReferencia.Collumns[ModeloFiscalReferencia.FieldsName.Referencia]))
                })));

            notafiscalSourceQuery.Where.Add(new QueryParam(disablingProcess.Collumns[DisablingProcess.FieldsName.ModelId], disabling.ModelId));

            // FirstOrDefault takes the first row in whatever order the query returns, if several
            // match.
            var nota = modeloFiscalReferencia.FillCollection<ModeloFiscalReferencia>(modeloQuery).FirstOrDefault();

            if (nota == null)
            {
                nota = new ModeloFiscalReferencia();
                nota.ModeloFiscal = string.Empty;
            }

            return nota.ModeloFiscal;
        }

        /// <summary>
        /// Variant of the disabling send used for a Process batch. The model code comes directly
        /// from process.ModelId instead of the table lookup in GetModel, and the status goes
        /// through ProcessService with the extra true argument.
        /// </summary>
        private void EmitirEventoDeInutilizacaoDaNotaNaSefaz(long pBatchId, Process process, SettingCompany setting)
        {
            _log.InfoFormat("Executando o lote [{0}]", pBatchId);

            DisablingMapper disablingMapper = new DisablingMapper(process);
            var nfeToDisabling = disablingMapper.GetNFeToDisabling();
            StateIbgeCode state = DBInvOne.GetByKey<StateIbgeCode>(nfeToDisabling.infInut.cUF.ParseEnumToString(), null) ?? new StateIbgeCode();

            var options = new EmitirInutilizacaoOptions
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = string.IsNullOrEmpty(nfeToDisabling.infInut.CNPJ)
                    ? nfeToDisabling.infInut.CPF
                    : nfeToDisabling.infInut.CNPJ,
                CodigoDoModelo = process.ModelId,
                Uf = state.State,
                Ano = nfeToDisabling.infInut.ano.To<int>(),
                NumInicial = nfeToDisabling.infInut.nNFIni.To<long>(),
                NumFinal = nfeToDisabling.infInut.nNFFin.To<long>(),
                Serie = nfeToDisabling.infInut.serie.To<int>(),
                Justificativa = nfeToDisabling.infInut.xJust
            };

            var emitirInutilizacao = GetApiRest(setting).EmitirInutilizacao(options);

            if (emitirInutilizacao.WithError)
            {
                throw new Exception("ERRO NA COMUNICAO : " + emitirInutilizacao.Error + ":" +
                    emitirInutilizacao.Exception + " - " + emitirInutilizacao.Message
                    + emitirInutilizacao.Mensagem + "\n " + $" Status : {emitirInutilizacao.Status}\n"
                    + $" Código : {emitirInutilizacao.Codigo}");
            }

            string newHistory = "Arquivo Xml e Aguardando retorno da SEFAZ"
              + @"
Retorno da API : " + emitirInutilizacao.Mensagem + "\n "
              + $"Tempo Médio MS : {emitirInutilizacao.TempoMedioMs}\n "
              + "Timestamp : " + emitirInutilizacao.Timestamp + " ";

            _processService.UpdateStatus(pBatchId, ProcessStatusEnum.WaitingDisabling, newHistory, true);
        }

        /// <summary>
        /// Sends a correction-letter (carta de correção) event. The event row points to its parent
        /// batch, and the batch supplies the document key; the event XML itself comes from
        /// EventProcessService. On success the event waits for its return, and any exception marks
        /// the event, not the batch, as ErrorInternal before rethrowing.
        /// </summary>
        public void EnvioDeCartaDeCorrecaoParaSefaz(long pBatchId, int eventId)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", pBatchId);
                EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");

                // GetChaveNfe supplies the issue date, series and number. The API locates the
                // original document by year of issue, series and number, not by access key.
                var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
                var setting = _settingService.GetSettingByCompanyId(eventProcess.CompanyId);
                string xmlDoEvento = _eventProcessService.ObterXmlDeCartaDeCorrecao(eventId);

                var company = _compService.GetByKey(eventProcess.CompanyId);
                _log.InfoFormat("Status do Lote [{0}]", eventProcess.StatusEnum);

                var restApi = GetApiRest(setting);
                var emitirDfeOptions = new EmitirEventoDfeOptions()
                {
                    XmlDaNfe = xmlDoEvento,
                    Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                        ? EmitirDfeOptionsAmbiente.Producao
                        : EmitirDfeOptionsAmbiente.Homologacao,
                    CnpjDaEmpresa = company.PessoaFisica
                        ? company.TaxIdCpf
                        : company.TaxId1,
                    CodigoDoModelo = process.ModelId,
                    Ano = chaveNfe.DataEmissao.Year,
                    Serie = chaveNfe.SerieNfe,
                    Numero = chaveNfe.NumeroNfe,
                    Layout = EmitirDfeOptionsLayout.Oobj
                };

                var emitirDfe = restApi.EmitirEventoDfe(emitirDfeOptions);

                if (emitirDfe.WithError)
                {
                    throw new Exception("ERRO NA COMUNICAO : " + emitirDfe.Error + ":"
                        + emitirDfe.Exception + " - " + emitirDfe.Message
                        + emitirDfe.Mensagem + "\n " + $" Status : {emitirDfe.Status}\n"
                        + $" Código : {emitirDfe.Codigo}");
                }

                string newHistory = "Processado"
                    + @"
 Retorno da API : " + emitirDfe.Mensagem + "\n "
                    + $"Tempo Médio MS : {emitirDfe.TempoMedioMs}\n "
                    + "Timestamp : " + emitirDfe.Timestamp + " ";

                // The status change comes first and the history entry is added afterwards, so the
                // history row is written against an event already waiting for its return.
                eventProcess.SetWaitForReturn();
                _eventProcessService.AddHistoric(eventProcess, newHistory);
            }
            catch (Exception e)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, ProcessStatusEnum.ErrorInternal, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Polls the correction-letter result and saves a new history row after every reply,
        /// successful or not, before checking for success. Unlike the disabling poll, it checks for
        /// the last-attempt error before sleeping, so a final transport error throws at once
        /// without waiting.
        /// </summary>
        public void LeiaORetornoDaCartaDeCorrecaoDaSefaz(int eventId)
        {
            EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
            var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");
            var setting = _settingService.GetSettingByCompanyId(eventProcess.CompanyId);
            var company = _compService.GetByKey(process.CompanyId);
            GarantirQuantidadeDeTentativas(setting);

            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new RetornarDetalhesDoEventoDfeOptions
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe,
                TipoEvento = 110110
            };

            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                var emitirDfe = restApi.RetornarDetalhesDoEvento(emitirDfeOptions);
                var newHistory = ObterHistoricoDoRetornoDoEvento(eventProcess, emitirDfe);
                // Add saves the history row immediately, so each attempt leaves its own record
                // even when a later attempt succeeds.
                newHistory.Add();

                _letterCorrentironReturnXml.UpdateEventStatus(newHistory.EventId, newHistory.ReturnId, newHistory.Hist);

                // Caso tenha sucesso então quebra
                if (!emitirDfe.WithError
                    && !string.IsNullOrEmpty(emitirDfe.Status)
                    && emitirDfe.Codigo != 404)
                {
                    return;
                }

                if (emitirDfe.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}{emitirDfe.Mensagem}\n "
                        + $" Status : {emitirDfe.Status}{emitirDfe.Codigo}");
                }

                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
            }
        }

        /// <summary>
        /// Builds the event history from the returned XML when there is any, by handing it to
        /// GetEventByProceNfe. Without XML it fills the row from the reply's fields and maps the
        /// status as a cancellation status. An empty Status is treated as "rejeitado", which gives
        /// CancelRejected, while an unknown non-empty status throws.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoDoRetornoDoEvento(EventProcessNfe processEvent, RetornarDetalhesDoEventoDfe emitirDfe)
        {
            if (!string.IsNullOrWhiteSpace(emitirDfe.Conteudo))
            {
                return _letterCorrentironReturnXml.GetEventByProceNfe(emitirDfe.Conteudo, processEvent.BatchId, processEvent.Id);
            }

            var processHist = DBInvOne.CreateObject<EventProcessHistNfe>();
            processHist.EventId = processEvent.Id;
            processHist.BatchId = processEvent.BatchId;
            processHist.ReturnId = emitirDfe.cStat.To<int>();
            processHist.Hist = emitirDfe.RetornoSefaz + " " + emitirDfe.Mensagem
                + " " + emitirDfe.Message;
            // ParseFromTimeStaump turns the API's receipt timestamp into the row's event date.
            processHist.DateHourRegEvent = emitirDfe.dataRecebimento.ParseFromTimeStaump();
            processHist.ProtocolNumber = emitirDfe.numeroProtocolo;
            processHist.StatusIdEnum =
                ObterRetornoDoStatusDoCancelamento(string.IsNullOrEmpty(emitirDfe.Status)
                ? "rejeitado" : emitirDfe.Status);

            return processHist;
        }

        /// <summary>
        /// Sends the cancellation event for a batch. A history row with status SendCancel must
        /// already exist for the batch, otherwise it throws before calling the API. That row is
        /// only checked for existence; the XML comes from InvoiceMapperEventCancel, and GetChaveNfe
        /// is called with its second argument set to true.
        /// </summary>
        private void EmitirEventoDeCancelamentoDaNotaNaSefaz(long pBatchId, Process process, SettingCompany setting)
        {
            var hist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, pBatchId),
                new KeyValuePair<string, object>(ProcessHist.FieldsName.StatusId, ProcessStatusEnum.SendCancel))
                .FirstOrDefault();

            if (hist == null)
            {
                throw new Exception("Evento de Cancelamento não Encontrado");
            }

            var company = _compService.GetByKey(process.CompanyId);
            var mapper = new InvoiceMapperEventCancel(process);
            string xmlDeCancelamento = mapper.ObterXmlDeCancelamento();

            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process, true);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new EmitirEventoDfeOptions()
            {
                XmlDaNfe = xmlDeCancelamento,
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe,
                Layout = EmitirDfeOptionsLayout.Sefaz
            };

            var emitirDfe = restApi.EmitirEventoDfe(emitirDfeOptions);

            if (emitirDfe.WithError)
            {
                throw new Exception("ERRO NA COMUNICAO : " + emitirDfe.Error + ":" 
                    + emitirDfe.Exception + " - " + emitirDfe.Message
                    + emitirDfe.Mensagem + "\n " + $" Status : {emitirDfe.Status}\n"
                    + $" Código : {emitirDfe.Codigo}");
            }

            string newHistory = "Processado"
                + @"
 Retorno da API : " + emitirDfe.Mensagem + "\n "
                + $"Tempo Médio MS : {emitirDfe.TempoMedioMs}\n "
                + "Timestamp : " + emitirDfe.Timestamp + " ";

            // After a successful send, a batch that was waiting for a cancellation retransmission
            // is set to Rejected; any other batch is set straight to Canceled. The real SEFAZ
            // result is read later by LerORetornoDoCancelamento.
            ProcessStatusEnum status = process.StatusIdEnum == ProcessStatusEnum.AwaintingCancelRetransmission
                ? ProcessStatusEnum.Rejected 
                : ProcessStatusEnum.Canceled;

            _processService.UpdateStatus(pBatchId, status, newHistory, true);
        }

        /// <summary>
        /// Builds the document XML through the matching invoice mapper and sends it. On success the
        /// batch moves to the status chosen by the caller: AwaintingReturn for a normal send or
        /// AwaitingChargeBackRequest for a charge-back. An API error throws and leaves the status
        /// to the caller's catch.
        /// </summary>
        private void EmitirNotaNaSefaz(long pBatchId, Process process, SettingCompany setting, ProcessStatusEnum statusDeRetorno)
        {
            var company = _compService.GetByKey(process.CompanyId);

            var xmlCriado = _invoiceMapperFactory.CreatInvoiceMapper(process).GetCreatedXml(process, true);
             
            var restApi = GetApiRest(setting);
            var emitirDfeOptions = new EmitirDfeOptions()
            {
                XmlDaNfe = xmlCriado,
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                   ? EmitirDfeOptionsAmbiente.Producao
                   : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                   ? company.TaxIdCpf
                   : company.TaxId1,
                CodigoDoModelo = process.ModelId
            };

            var emitirDfe = restApi.EmitirDfe(emitirDfeOptions);

            if (emitirDfe.WithError)
            {
                throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}\n "
                    + $" Status : {emitirDfe.Status}");
            }

            string newHistory = @"Retorno da API : " + emitirDfe.Mensagem + "\n "
                + $"Tempo Médio MS : {emitirDfe.TempoMedioMs}\n "
                + "Timestamp : " + emitirDfe.Timestamp + " ";

            _processService.UpdateStatus(pBatchId, statusDeRetorno, newHistory);
        }


        /// <summary>
        /// UseCloudApi chooses the cloud client with CloudApiUrl; otherwise the other client gets
        /// the whole setting, the same token and secret, ApiTestUrl and a true flag. Both branches
        /// share the same token and secret fields.
        /// </summary>
        private IApiRestDeNotas GetApiRest(SettingCompany setting)
        {
            if (setting.UseCloudApi)
            {
                return new ApiRestCloudInvent(setting.CloudApiUrl, setting.ApiToken, setting.ApiSecret);
            }
            else
            {
                return new ApiRestDoOobj(setting, setting.ApiToken, setting.ApiSecret,
                    setting.ApiTestUrl, true);
            }
        }

        /// <summary>
        /// Polls the result of a disabling linked to a Process batch. Each reply becomes a
        /// DisablingProcessHist and is handed to DisablingMapperReturn.ProcessReturn, which writes
        /// to the database. The batch is then read back to decide whether to retry. The return XML
        /// is saved to disk only on a successful reply.
        /// </summary>
        private void LerORetornoDaInutilizacao(Process process, SettingCompany setting)
        {
            _log.InfoFormat("Executando a lautura do Retorno de Inutilização [{0}]", process.BatchId);
         

            DisablingMapper disablingMapper = new DisablingMapper(process);
            var nfeToDisabling = disablingMapper.GetNFeToDisabling();
            StateIbgeCode state = DBInvOne.GetByKey<StateIbgeCode>(nfeToDisabling.infInut.cUF.ParseEnumToString(), null) ?? new StateIbgeCode();
            GarantirQuantidadeDeTentativas(setting);

            var emitirDfeOptions = new RetornarDetalhesDoInutilizacaoOptions()
            {
                Ambiente = (setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao),
                CnpjDaEmpresa = string.IsNullOrEmpty(nfeToDisabling.infInut.CNPJ)
                    ? nfeToDisabling.infInut.CPF
                    : nfeToDisabling.infInut.CNPJ,
                CodigoDoModelo = process.ModelId,
                Uf = state.State,
                Ano = nfeToDisabling.infInut.ano.To<int>(),
                Numero = nfeToDisabling.infInut.nNFIni.To<long>(),
                Serie = nfeToDisabling.infInut.serie.To<int>()
            };

            IApiRestDeNotas restApi = GetApiRest(setting);

            // Tentar mais de uma vez
            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                var emitirDfe = restApi.RetornarDetalhesDaInutilizacao(emitirDfeOptions);
                var processoDeInutilizacao = ConverterRetornoEmProcessoDeInutilizacao(process, emitirDfe);
                DisablingMapperReturn.ProcessReturn(processoDeInutilizacao);

                // Re-reads the batch because ProcessReturn may have changed its status in the
                // database; the in-memory process passed in is not updated.
                var updateProcess = DBInvOne.GetByKey<Process>(processoDeInutilizacao.BatchId, null);
                // A status of None means the return has not been applied yet. The attempt is
                // spent, the method waits and the loop goes on without reaching the error check,
                // so a run in which every attempt leaves None ends without throwing.
                if (updateProcess.StatusIdEnum == ProcessStatusEnum.None)
                {
                    Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
                    continue;
                }

                // Caso tenha sucesso então quebra
                if (!emitirDfe.WithError
                    && !string.IsNullOrEmpty(emitirDfe.Status)
                    && emitirDfe.Codigo != 404)
                {
                    SalvarXmlRetornoInultilzacao(process, setting, emitirDfe, processoDeInutilizacao);
                    return;
                }

                // A second read catches the case where the reply was not a clean success but the
                // batch has still ended up Disabled; the method then stops polling without saving
                // the XML.
                var updateProcessSt = DBInvOne.GetByKey<Process>(processoDeInutilizacao.BatchId, null);

                if (updateProcessSt.StatusIdEnum == ProcessStatusEnum.Disabled)
                {
                    return;
                }

                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));

                if (emitirDfe.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}{emitirDfe.Mensagem}\n "
                        + $" Status : {emitirDfe.Status}{emitirDfe.Codigo}");
                }
            }
        }

        /// <summary>
        /// Writes the disabling return XML as respInutnfce-{BatchId}.xml for model 65 and
        /// respInut-{BatchId}.xml otherwise, so batch 1234 of model 55 becomes respInut-1234.xml.
        /// An existing file is kept as it is. A write failure is logged and added as a
        /// MaintenanceFile history entry instead of being thrown.
        /// </summary>
        private void SalvarXmlRetornoInultilzacao(Process process, SettingCompany setting,
            RetornarDetalhesDoInutilizacao retornoDetalhesDaInutilizacao,
            DisablingProcessHist novoHistorico)
        {
            string nomeDoArquivo = Path.Combine(setting.GetPathToSefazXml(),
                   process.ModelId == MODELO_NFCE ?
                   $"respInutnfce-{novoHistorico.BatchId}.xml" :
                   $"respInut-{novoHistorico.BatchId}.xml");

            try
            {
                if (!File.Exists(nomeDoArquivo))
                {
                    File.WriteAllText(nomeDoArquivo, retornoDetalhesDaInutilizacao.Conteudo);
                }
            }
            catch (Exception ex)
            {
                var mensagemCustomizada = $"Erro ao salvar o arquivo XML no diretório {nomeDoArquivo}. Erro: {ex.Message}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
        }


        /// <summary>
        /// Converts a disabling reply for a stand-alone DisablingProcess into a history row linked
        /// by DisablingId. Hist starts as the reply's justification. When the reply has XML, it is
        /// deserialized as TProcInutNFe and ReturnId and Hist take cStat and xMotivo from it;
        /// without XML, ReturnId keeps its default.
        /// </summary>
        private DisablingProcessHist ConverterRetornoEmProcessoDeInutilizacao(
            DisablingProcess disabling,
            RetornarDetalhesDoInutilizacao retornarDetalhesDoInutilizacao)
        {
            XmlSerializer<TProcInutNFe> serializer = new XmlSerializer<TProcInutNFe>();

            DisablingProcessHist novoHistorico = DBInvOne.CreateObject<DisablingProcessHist>();
            var retornoInutilizar = string.IsNullOrWhiteSpace(retornarDetalhesDoInutilizacao.Conteudo)
                ? null
                : serializer.Deserialize(retornarDetalhesDoInutilizacao.Conteudo);

            novoHistorico.State = retornarDetalhesDoInutilizacao.Uf;
            novoHistorico.Hist = retornarDetalhesDoInutilizacao.Justificativa;
            novoHistorico.ProtocolNumber = retornarDetalhesDoInutilizacao.Protocolo;
            novoHistorico.DateReturn = retornarDetalhesDoInutilizacao.DataRecebimento.ParseFromTimeStaump();
            novoHistorico.DisablingId = disabling.Id;

            if (retornoInutilizar != null)
            {
                novoHistorico.ReturnId = retornoInutilizar.retInutNFe.infInut.cStat.To<int>();
                novoHistorico.Hist = retornoInutilizar.retInutNFe.infInut.xMotivo;
            }

            return novoHistorico;
        }

        /// <summary>
        /// Same conversion as the DisablingProcess overload, but the row is linked to the batch
        /// through BatchId instead of DisablingId.
        /// </summary>
        private DisablingProcessHist ConverterRetornoEmProcessoDeInutilizacao(Process process,
            RetornarDetalhesDoInutilizacao retornarDetalhesDoInutilizacao)
        {
            XmlSerializer<TProcInutNFe> serializer = new XmlSerializer<TProcInutNFe>();

            DisablingProcessHist novoHistorico = DBInvOne.CreateObject<DisablingProcessHist>();
            var retornoInutilizar = string.IsNullOrWhiteSpace(retornarDetalhesDoInutilizacao.Conteudo)
                ? null
                : serializer.Deserialize(retornarDetalhesDoInutilizacao.Conteudo);

            novoHistorico.State = retornarDetalhesDoInutilizacao.Uf;
            novoHistorico.Hist = retornarDetalhesDoInutilizacao.Justificativa;
            novoHistorico.ProtocolNumber = retornarDetalhesDoInutilizacao.Protocolo;
            novoHistorico.DateReturn = retornarDetalhesDoInutilizacao.DataRecebimento.ParseFromTimeStaump();
            novoHistorico.BatchId = process.BatchId;

            if (retornoInutilizar != null)
            {
                novoHistorico.ReturnId = retornoInutilizar.retInutNFe.infInut.cStat.To<int>();
                novoHistorico.Hist = retornoInutilizar.retInutNFe.infInut.xMotivo;
            }

            return novoHistorico;
        }

        /// <summary>
        /// Builds the event query for a cancelled batch and hands it to the retry loop. The
        /// event-type code here differs from the one used for correction letters.
        /// </summary>
        private void LerORetornoDoCancelamento(Process process, SettingCompany setting)
        {
            var company = _compService.GetByKey(process.CompanyId);

            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new RetornarDetalhesDoEventoDfeOptions
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe,
                TipoEvento = 110111
            };

            TenteLerORetornoDoCancelamento(emitirDfeOptions, restApi, process, setting);
        }

        /// <summary>
        /// Retries a cancellation read. A reply with a transport error or an empty Status is not
        /// saved: the method either throws on the last attempt or waits and tries again. A usable
        /// reply is turned into history, saved, and passed to ProcessReturn, in that order, before
        /// the success check, so even a 404 reply is recorded before the next attempt.
        /// </summary>
        private void TenteLerORetornoDoCancelamento(RetornarDetalhesDoEventoDfeOptions emitirDfeOptions,
            IApiRestDeNotas restApi, Process process,
            SettingCompany setting)
        {
            GarantirQuantidadeDeTentativas(setting);

            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                var emitirDfe = restApi.RetornarDetalhesDoEvento(emitirDfeOptions);

                if (emitirDfe.WithError || string.IsNullOrEmpty(emitirDfe.Status))
                {
                    if (i >= setting.QuantidadeDeConsultaApi)
                    {
                        throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}{emitirDfe.Mensagem}\n "
                             + $" Status : {emitirDfe.Status}{emitirDfe.Codigo}");
                    }

                    Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
                    continue;

                }

                // ConverterRetornoEmHistoricoDoProcesso throws for a batch that is not cancelled,
                // so this loop only works for cancellations.
                var novoHistorico = ConverterRetornoEmHistoricoDoProcesso(process, emitirDfe);
                _processService.UpdateStatus(novoHistorico);
                _processService.ProcessReturn(novoHistorico);

                // Caso tenha sucesso então quebra
                if (!emitirDfe.WithError
                    && !string.IsNullOrEmpty(emitirDfe.Status)
                    && emitirDfe.Codigo != 404)
                {
                    return;
                }

                if (emitirDfe.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}{emitirDfe.Mensagem}\n "
                        + $" Status : {emitirDfe.Status}{emitirDfe.Codigo}");
                }

                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
            }
        }

        /// <summary>
        /// Turns the configured wait in seconds into milliseconds, for example 5 gives 5000. Zero
        /// or negative values fall back to 3000 ms.
        /// </summary>
        private static int TempoDeEsperaEmMiliseconds(SettingCompany setting)
        {
            return setting.ApiTempoDeEsperaEnSegundos <= 0
                            ? 3000 // Caso a configuração esteja incorreta
                            : (setting.ApiTempoDeEsperaEnSegundos * 1000);
        }

        /// <summary>
        /// Downloads only the DANFE PDF of a batch through the PDF retry loop, without reading its
        /// status. The file name uses the batch's stored KeyNfe, for example
        /// PathToDanfe\{KeyNfe}.pdf.
        /// </summary>
        public void TenteObterODanfDaNfe(Process process, SettingCompany setting, bool somenteDownload = false)
        {
            var company = _compService.GetByKey(process.CompanyId);

            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new RetornarDfePorSerieENumeroOptions()
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe
            };
            // This reply object is built locally and is not fetched from the API; it only carries
            // the access key and batch id used in the download's messages.
            var emitirNfe = new RetornarDfePorSerieENumero { ChaveAcesso = process.KeyNfe, IdLote = process.BatchId };
            var filenameForPdf = Path.Combine(setting.PathToDanfe, emitirNfe.ChaveAcesso + ".pdf");

            DownloadDoDdfNaoCorrompido(setting, emitirDfeOptions, restApi, filenameForPdf, emitirNfe, process);
        }

        /// <summary>
        /// Builds the query for the batch by year, series and number and delegates to
        /// TenteLerORetornoDoEnvio, which handles both regular and charge-back batches. With
        /// somenteDownload set, statuses are not saved but files are still written.
        /// </summary>
        public void LerORetornoEnvio(Process process, SettingCompany setting, bool somenteDownload = false)
        {
            var company = _compService.GetByKey(process.CompanyId);
            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new RetornarDfePorSerieENumeroOptions()
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe,
            };

            TenteLerORetornoDoEnvio(emitirDfeOptions, restApi, process, somenteDownload, setting, process.ModelId);
        }

        /// <summary>
        /// Polls for the authorization result, saves each reply as history, then writes the
        /// artifacts of an authorized document: the procNFe XML, the simplified DANFE, the custom
        /// or downloaded DANFE PDF and, if enabled, the digital-receipt upload. The loop stops
        /// early on any final status (authorized, rejected, awaiting retransmission or cancelled);
        /// other statuses are polled until the attempts run out.
        /// </summary>
        private void TenteLerORetornoDoEnvio(RetornarDfePorSerieENumeroOptions emitirDfeOptions,IApiRestDeNotas restApi,
            Process process,
            bool somenteDownload,
            SettingCompany setting, string modelId)
        {
            bool usarDanfeCustomizado = setting.UsarDanfeCustomizado;
            bool usarCanhotoDigital = setting.UsarCanhotoDigital;
            // Keeps the authorization result of the last attempt after the loop ends, because it
            // decides whether files are written.
            bool sucified = false;
            // Initialized so that emitirNfe is never null after the loop, even when the attempt
            // count is negative and the loop body never runs.
            RetornarDfePorSerieENumero emitirNfe = new RetornarDfePorSerieENumero();
            GarantirQuantidadeDeTentativas(setting);
            

            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                emitirNfe = restApi.RetornarDfePorSerieENumero(emitirDfeOptions);

                // A transport error on an earlier attempt does not stop the loop; the reply still
                // goes through ObterHistorico, usually as ErrorInternal, and the next attempt
                // follows.
                if (emitirNfe.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception("ERRO NA COMUNICAO : " + emitirNfe.Error + ":" + emitirNfe.Exception +
                                        " - " + emitirNfe.Message + "\n Status : "
                                        + emitirNfe.Status);
                }

                // ObterHistorico copies IdLote from the reply, so BatchId is set again from the
                // process so the history always belongs to this batch.
                var novoHistorico = ObterHistorico(emitirNfe, process.IsChargeBack);
                novoHistorico.BatchId = process.BatchId;

                if (!somenteDownload)
                {
                    _processService.UpdateStatus(novoHistorico);

                }

                // An NFC-e rejected with the late issue date code, when the company is set to not
                // send the NFC-e date, is queued for retransmission and the method returns without
                // writing any files.
                if (modelId == MODELO_NFCE && emitirNfe.cStat == ERRO_DATA_HORA_EMISSAO_ATRASADA && novoHistorico.StatusIdEnum == ProcessStatusEnum.Rejected && setting.NaoEnviarDataNfce)
                {
                    AtualizarParaReenviao(process);
                    return;
                }

                sucified = (novoHistorico.StatusIdEnum == ProcessStatusEnum.Authorized || novoHistorico.StatusIdEnum == ProcessStatusEnum.AuthorizedChargeBack);
                bool rejected = (novoHistorico.StatusIdEnum == ProcessStatusEnum.Rejected || novoHistorico.StatusIdEnum == ProcessStatusEnum.ChargeBackRejected);
                bool awaitingRetransmission = novoHistorico.StatusIdEnum == ProcessStatusEnum.AwaitingRetransmission;
                bool cancel = novoHistorico.StatusIdEnum == ProcessStatusEnum.Canceled;

                // An authorization without a protocol number is treated as incomplete and polled
                // again. If this happens on the last attempt, the loop ends with sucified still
                // true and the files are written anyway.
                if (sucified && string.IsNullOrEmpty(emitirNfe.numeroProtocolo))
                {
                    Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
                    continue;
                }

                // The same applies when the returned XML does not yet contain the authorization
                // tag; an empty Conteudo skips this check.
                if (sucified && !string.IsNullOrEmpty(emitirNfe.Conteudo) && !emitirNfe.Conteudo.Contains(TAG_DE_AUTORIZACAO_NFE))
                {
                    Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
                    continue;
                }

                if (sucified || rejected || awaitingRetransmission || cancel)
                {
                    break;
                }

                if (novoHistorico.StatusIdEnum == ProcessStatusEnum.NotProcessSefaz)
                {
                    _log.InfoFormat("Lote [{0}] ainda não foi processado.\nAguardando 6 segundos para realizar a consulta novamente.", process.BatchId);
                }

                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
            }

            // Files are written only for an authorized batch, or whenever somenteDownload is set,
            // whatever the final status.
            if (!sucified && !somenteDownload)
            {
                return;
            }

            // The XML is saved as procNFe{AccessKey}.xml under PathToSefazXml.
            string nomeArquivo =
                    Path.Combine(setting.PathToSefazXml, "procNFe" + emitirNfe.ChaveAcesso + ".xml");

            //workaround para o dotnet desconsiderar a quebra de linhas do xml
            if (setting.RemoverQuebraLinhaRetornoDoc)
            {
                var conteudoOriginal = emitirNfe.Conteudo;
                try
                {
                    RemoverQuebraDeLinhas(emitirNfe);
                }
                catch (Exception ex)
                {
                    var mensagemErro = $"Erro ao remover quebra de linhas do xml. Erro: {ex.Message}"; 
                    _log.InfoFormat(mensagemErro, process.BatchId);
                    _processService.AddHistoricBy(process.BatchId, mensagemErro, ProcessStatusEnum.MaintenanceFile);
                    emitirNfe.Conteudo = conteudoOriginal;
                }

                if (string.IsNullOrEmpty(emitirNfe.Conteudo))
                {
                    emitirNfe.Conteudo = conteudoOriginal;
                }
            }
            
            try
            {
                // An existing XML file is never overwritten; write failures become history entries
                // and are not thrown.
                if (!File.Exists(nomeArquivo))
                {
                    File.WriteAllText(nomeArquivo, emitirNfe.Conteudo);
                }
            }
            catch (Exception ex)
            {
                var mensagemErro = $"Erro ao salvar o arquivo XML no diretório {nomeArquivo}. Erro: {ex.Message}";
                _log.InfoFormat(mensagemErro);
                _processService.AddHistoricBy(process.BatchId, mensagemErro, ProcessStatusEnum.MaintenanceFile);
            }

            var filenameForPdf = Path.Combine(setting.PathToDanfe, emitirNfe.ChaveAcesso + ".pdf");

            // The simplified DANFE is handled separately and does nothing unless
            // HabilitarDanfeSimplificado is set.
            SalvarDanfeSimplifcada(process, setting, emitirNfe.Conteudo, emitirNfe.ChaveAcesso);

            // With a custom DANFE, the PDF is built locally from the mapper's printing XML and the
            // batch is flagged with false and the e-mail status derived from its current status.
            // Otherwise the PDF is downloaded from the API under PathToDanfe.
            if (usarDanfeCustomizado)
            {
                ServicoDeDanfeCustomizado servicoDeDanfeCustomizado = new ServicoDeDanfeCustomizado();

                var xmlDanfe = _invoiceMapper.ObterXmlParaImpressao(process);

                servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xmlDanfe, setting);
                _processService.AtualizarPedidoParaGerarArquivos(process.BatchId, false, _processService.ObterStatusDoEmail(process.StatusIdEnum));
            }
            else
            {
                DownloadDoDdfNaoCorrompido(setting, emitirDfeOptions, restApi, filenameForPdf, emitirNfe, process);
            }

            // The digital-receipt upload happens only for an authorized batch, even when
            // somenteDownload made the earlier file steps run.
            if (sucified && usarCanhotoDigital)
            {
                EnviarNotaParaApiDeCanhotoDigital(process, setting, emitirNfe.Conteudo, emitirNfe.ChaveAcesso);
            }
        }

        /// <summary>
        /// Turns real line breaks inside the first infAdProd of every det item, and inside the
        /// first infCpl and infAdFisco of the document, into the two characters backslash and n,
        /// and drops carriage returns. For example the text A CR LF B becomes A\nB. Each fragment
        /// is taken from a parsed copy and then replaced in the raw string with a plain
        /// String.Replace, so content changes only where the serialized fragment matches the raw
        /// text exactly.
        /// </summary>
        private void RemoverQuebraDeLinhas(RetornarDfePorSerieENumero emitirNfe)
        {
            _xmlDoc.LoadXml(emitirNfe.Conteudo);

            if (_xmlDoc.GetElementsByTagName("det").Count > 0)
            {
                for (int i = 0; i < _xmlDoc.GetElementsByTagName("det").Count; i++)
                {
                    var itemNode = _xmlDoc.GetElementsByTagName("det")[i]?.OuterXml;
                    // Each det element is reloaded as its own document so that
                    // GetElementsByTagName("infAdProd") finds only that item's element and not the
                    // first one in the whole note.
                    _xmlItem.LoadXml(itemNode);

                    if (_xmlItem.GetElementsByTagName("infAdProd").Count > 0)
                    {
                        var infAdProd = _xmlItem.GetElementsByTagName("infAdProd")[0]?.OuterXml;
                        if (!string.IsNullOrEmpty(infAdProd))
                        {
                            // The serialized fragment has the namespace declaration on its own
                            // opening tag; removing it lets the fragment match the element as it
                            // appears nested in the raw content.
                            infAdProd = infAdProd.Replace("<infAdProd xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infAdProd>");

                            emitirNfe.Conteudo = emitirNfe.Conteudo.Replace(infAdProd, infAdProd.Replace("\n", "\\n").Replace("\r", ""));
                        }
                    }
                }
            }

            if (_xmlDoc.GetElementsByTagName("infCpl").Count > 0)
            {
                var infCpl = _xmlDoc.GetElementsByTagName("infCpl")[0]?.OuterXml;
                if (!string.IsNullOrEmpty(infCpl))
                {
                    infCpl = infCpl.Replace("<infCpl xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infCpl>");
                    emitirNfe.Conteudo = emitirNfe.Conteudo.Replace(infCpl, infCpl.Replace("\n", "\\n").Replace("\r", ""));
                }
            }

            if (_xmlDoc.GetElementsByTagName("infAdFisco").Count > 0)
            {
                var infAdFisco = _xmlDoc.GetElementsByTagName("infAdFisco")[0]?.OuterXml;
                if (!string.IsNullOrEmpty(infAdFisco))
                {
                    infAdFisco = infAdFisco.Replace("<infAdFisco xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infAdFisco>");
                    emitirNfe.Conteudo = emitirNfe.Conteudo.Replace(infAdFisco, infAdFisco.Replace("\n", "\\n").Replace("\r", ""));
                }
            }
        }

        /// <summary>
        /// Builds the simplified DANFE PDF through the shared print service into
        /// DiretorioDanfeSimplificado. Success and failure both end as MaintenanceFile history
        /// entries, and exceptions are never passed to the caller.
        /// </summary>
        private void SalvarDanfeSimplifcada(Process process, SettingCompany setting, string xml, string chaveAcesso)
        {
            var salvarDanfeSimplificada = setting.HabilitarDanfeSimplificado;

            if (!salvarDanfeSimplificada)
            {
                return;
            }

            try
            {
                var caminho = _servicoDeImpressao.ObterArquivoPdfSimplificado(
                    process, xml, setting, chaveAcesso, setting.DiretorioDanfeSimplificado);

                var mensagemCustomizada = $"Danfe Simplificado salvo com sucesso no caminho {caminho}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
            catch (Exception ex)
            {
                var mensagemCustomizada =
                    $"Não foi possível salvar o Danfe Simplificado para o documento {process.KeyNfe}. Erro: {ex.Message}.";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// Saves an AwaitingRetransmission history entry whose text quotes the late issue date
        /// code, so the batch can be sent again.
        /// </summary>
        void AtualizarParaReenviao(Process process)
        {
            ProcessHist newhis = DBInvOne.CreateObject<ProcessHist>();
            newhis.BatchId = process.BatchId;
            newhis.Hist = "Pedido de retransmissão devido a rejeição :: " + ERRO_DATA_HORA_EMISSAO_ATRASADA + ": NFC-e com Data-Hora de emissão atrasada";
            newhis.StatusIdEnum = ProcessStatusEnum.AwaitingRetransmission;

            _processService.UpdateStatus(newhis);
        }

        /// <summary>
        /// Downloads the DANFE PDF, trying up to three times and waiting between attempts. A
        /// download is accepted only above the size threshold, so 7000 bytes (7000 / 1024 = 6) is
        /// retried while 7168 bytes (= 7) is kept. Exceptions during a download are only logged.
        /// When every attempt fails, a history entry is added and nothing is written.
        /// </summary>
        private void DownloadDoDdfNaoCorrompido(
            SettingCompany setting,
            RetornarDfePorSerieENumeroOptions emitirDfeOptions,
            IApiRestDeNotas restApi,
            string filenameForPdf,
            RetornarDfePorSerieENumero emitirNfe,
            Process process)
        {
            byte[] arquivoParaSalvar = new byte[0];
            var arquivoCorreto = false;

            // Tentar Obter Conteúdo
            for (int i = 0; i < TENTATIVA_DE_CONSULTA_PDF; i++)
            {
                try
                {
                    arquivoParaSalvar = restApi.RetornarDanfeDfePorSerieENumero(emitirDfeOptions);
                    arquivoCorreto = arquivoParaSalvar.Length / 1024 > PDF_CORROMPIDO;

                    if (arquivoCorreto)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    var mensagemCustomizada = $"Erro ao processar o .pdf do documento {emitirNfe.ChaveAcesso}";
                    _log.InfoFormat(mensagemCustomizada, ex.Message);
                }
                // The wait runs after a failed or too-small attempt, including the last one; a
                // good file breaks out before it.
                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
            }

            if (!arquivoCorreto)
            {
                var mensagemCustomizada = $"Não foi possível realizar o download do arquivo .pdf para o documento {emitirNfe.ChaveAcesso}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
                return;
            }

            try
            {
                // WriteAllBytes replaces an existing file, unlike the XML saves, which keep
                // existing files.
                File.WriteAllBytes(filenameForPdf, arquivoParaSalvar);

                var mensagemCustomizada = $"Arquivo salvo com sucesso no caminho {filenameForPdf}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
            catch (Exception ex)
            {
                var mensagemCustomizada = $"Erro ao salvar o arquivo PDF no diretório {filenameForPdf}. Erro: {ex.Message}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// Sends an authorized XML to the cloud API only when UseCloudApi is set and CloudApiUrl is
        /// not empty. It writes the XML into the options object it receives, so the caller's
        /// options change too.
        /// </summary>
        private void EnviarXmlEPdfParaServidorSapBtp(EmitirDfeOptions options, SettingCompany setting, string xml)
        {
            if (!setting.UseCloudApi || string.IsNullOrEmpty(setting.CloudApiUrl))
            {
                return;
            }

            var api = new ApiRestCloudInvent(setting.CloudApiUrl, setting.ApiToken, setting.ApiSecret);
            options.XmlDaNfe = xml;

            api.EnviarXmlAutorizada(options);
        }

        /// <summary>
        /// Only cancelled batches are handled; any other batch throws, which
        /// TenteLerORetornoDoCancelamento passes on to its caller.
        /// </summary>
        private ProcessHist ConverterRetornoEmHistoricoDoProcesso(Process process, RetornarDetalhesDoEventoDfe emitirDfe)
        {
            if (process.IsCanceled)
            {
                return ObterHistoricoDeCancelamento(process, emitirDfe);
            }

            throw new Exception("Tipo de Evento não foi tratado.");
        }

        /// <summary>
        /// Uses the returned cancellation event XML when there is any and overwrites its BatchId
        /// with the batch's own. Without XML it builds the row from the reply's fields; the status
        /// mapping needs a non-empty Status, which TenteLerORetornoDoCancelamento checks before
        /// calling.
        /// </summary>
        private ProcessHist ObterHistoricoDeCancelamento(Process process, RetornarDetalhesDoEventoDfe emitirDfe)
        {
            var novoHistorico = DBInvOne.CreateObject<ProcessHist>();

            if (!string.IsNullOrWhiteSpace(emitirDfe.Conteudo))
            {
                novoHistorico = _incoieMapperReturnEventCancel.DeserializeXmlProcEvento(emitirDfe.Conteudo);
                novoHistorico.BatchId = process.BatchId;
                return novoHistorico;
            }

            novoHistorico.BatchId = process.BatchId;
            novoHistorico.ReturnId = emitirDfe.cStat.To<int>();
            novoHistorico.Hist = emitirDfe.RetornoSefaz + " " + emitirDfe.Mensagem + " " + emitirDfe.Message;
            novoHistorico.KeyNfe = emitirDfe.ChaveAcesso;
            novoHistorico.DateReturn = emitirDfe.dataRecebimento.ParseFromTimeStaump();
            novoHistorico.ProtocolNumber = emitirDfe.numeroProtocolo;
            novoHistorico.StatusIdEnum = process.IsCanceled
                 ? ObterRetornoDoStatusDoCancelamento(emitirDfe.Status)
                 : ProcessStatusEnum.ChargeBackRejected;

            return novoHistorico;
        }

        /// <summary>
        /// The comparison ignores case, so "Homologado" and "HOMOLOGADO" both give Canceled.
        /// "rejeitado" and "duplicidade" both give CancelRejected, and any other text throws,
        /// including a null status, which fails on ToLowerInvariant.
        /// </summary>
        private ProcessStatusEnum ObterRetornoDoStatusDoCancelamento(string statusDoRetornoDoEvento)
        {
            switch (statusDoRetornoDoEvento.ToLowerInvariant())
            {
                case "homologado":
                    return ProcessStatusEnum.Canceled;

                case "rejeitado":
                    return ProcessStatusEnum.CancelRejected;

                case "duplicidade":
                    return ProcessStatusEnum.CancelRejected;
                default:
                    throw new Exception($"O Status {statusDoRetornoDoEvento} não foi tratado para retorno do cancelamento.");
            }

        }

        /// <summary>
        /// Turns a document query reply into a ProcessHist. It maps the textual status, fills in
        /// default reasons for documents SEFAZ has not processed yet, and rewrites two known API
        /// error messages into definite statuses. It then builds the history text from the code,
        /// reasons, API message, timing and timestamp.
        /// </summary>
        private ProcessHist ObterHistorico(RetornarDfePorSerieENumero emitirDfe, bool isChargeBack)
        {
            var novoHistorico = DBInvOne.CreateObject<ProcessHist>();
            var newStatus = ObterStatus(emitirDfe.Status, isChargeBack);

            if (newStatus == ProcessStatusEnum.NotProcessSefaz)
            {
                emitirDfe.xMotivo = string.IsNullOrEmpty(emitirDfe.xMotivo) ? "NF-e não processada" : $":: {emitirDfe.xMotivo} ::\n NF-e não processada";
                emitirDfe.Message = string.IsNullOrEmpty(emitirDfe.Message) ? "NF-e aguardando processamento na SEFAZ" : $":: {emitirDfe.Message} ::\n NF-e aguardando processamento na SEFAZ";
            }

            if (newStatus == ProcessStatusEnum.ErrorInternal && !string.IsNullOrEmpty(emitirDfe.Mensagem))
            {
                // Both message checks run one after the other; if a message contained both texts,
                // the second check's Rejected and 5215 would win.
                if (emitirDfe.Mensagem.SafeToUpper().Contains("Documento não encontrado para o cpf/cnpj:".SafeToUpper()))
                {
                    newStatus = ProcessStatusEnum.AwaitingRetransmission;
                    emitirDfe.xMotivo = string.IsNullOrEmpty(emitirDfe.xMotivo) ? "NF-e não processada" : $":: {emitirDfe.xMotivo} ::\n NF-e não processada";
                    emitirDfe.Message = string.IsNullOrEmpty(emitirDfe.Message) ? "NF-e não processada" : $":: {emitirDfe.Message} ::\n NF-e não processada";
                    emitirDfe.cStat = 412;
                }

                if (emitirDfe.Mensagem.SafeToUpper().Contains("Documento Inválido: 5215 - Rejeição: arquivo com conteúdo inválido:".SafeToUpper()))
                {
                    newStatus = ProcessStatusEnum.Rejected;
                    emitirDfe.xMotivo = string.IsNullOrEmpty(emitirDfe.xMotivo) ? "Documento Inválido." : emitirDfe.xMotivo;
                    emitirDfe.Message = string.IsNullOrEmpty(emitirDfe.Message) ? "Rejeição: arquivo com conteúdo inválido." : emitirDfe.Message;
                    // The matched prefix is removed from Mensagem so the history shows only the
                    // rest of the API text.
                    emitirDfe.Mensagem = emitirDfe.Mensagem.Replace("Documento Inválido: 5215 - Rejeição: arquivo com conteúdo inválido:", "");
                    emitirDfe.cStat = 5215;
                }
            }

            // The SEFAZ cStat is used when it is not zero; otherwise the API's own codigo is used.
            // For example cStat 0 with codigo 404 gives "Cód. 404".
            int statusReturn = emitirDfe.cStat.To<int>() == 0 ? emitirDfe.codigo.To<int>() : emitirDfe.cStat.To<int>();
            string history = $"Cód. {statusReturn} - " + emitirDfe.xMotivo + "\n" + emitirDfe.Message + "\nRetorno da API : " + emitirDfe.Mensagem + "\n" +
                   $"Tempo Médio MS : {emitirDfe.TempoMedioMs}\n" +
                   "Timestamp : " + emitirDfe.Timestamp;

            novoHistorico.BatchId = emitirDfe.IdLote;
            novoHistorico.ReturnId = statusReturn;
            novoHistorico.StatusIdEnum = newStatus;
            novoHistorico.Hist = history;

            // The state comes from the reply's codigoUF; an unknown code leaves an empty
            // StateIbgeCode, so State is just that object's default.
            StateIbgeCode stateIbgeCode = DBInvOne.GetByKey<StateIbgeCode>(emitirDfe.codigoUF, null) ?? new StateIbgeCode();
            novoHistorico.State = stateIbgeCode.State;

            // An empty protocol number leaves whatever the new row already holds, so a protocol is
            // never cleared.
            if (!string.IsNullOrEmpty(emitirDfe.numeroProtocolo))
            {
                novoHistorico.ProtocolNumber = emitirDfe.numeroProtocolo;
            }

            novoHistorico.KeyNfe = emitirDfe.ChaveAcesso;
            // The return date is the local time when the reply was processed and not a timestamp
            // taken from SEFAZ.
            novoHistorico.DateReturn = DateTime.Now;

            return novoHistorico;
        }

        /// <summary>
        /// Maps the API's textual status to a process status. Null becomes an empty string and
        /// falls into the default. Authorized, rejected and still-being-processed replies become
        /// the charge-back variants when isChargeBack is set. Denied and cancelled replies have no
        /// charge-back variant, and "refazer procedimento" as well as any unknown text become
        /// ErrorInternal.
        /// </summary>
        private ProcessStatusEnum ObterStatus(string emitirDfeStatus,
            bool isChargeBack)
        {
            // ToLower uses the current culture, while the cancellation mapping uses
            // ToLowerInvariant.
            switch ((emitirDfeStatus ?? string.Empty).ToLower())
            {
                case "rejeitada":
                    return isChargeBack
                        ? ProcessStatusEnum.ChargeBackRejected
                        : ProcessStatusEnum.Rejected;

                case "autorizada":
                    return isChargeBack
                        ? ProcessStatusEnum.AuthorizedChargeBack
                        : ProcessStatusEnum.Authorized;

                case "denegado":
                case "denegada":
                    return ProcessStatusEnum.Denegaded;

                // This label is matched exactly as written; the batch goes back to waiting for its
                // return, or to AwaitingChargeBackRequest for a charge-back.
                case "substiuida":
                    return isChargeBack
                        ? ProcessStatusEnum.AwaitingChargeBackRequest
                        : ProcessStatusEnum.AwaintingReturn;

                case "não processada":
                case "não processado":
                    return ProcessStatusEnum.NotProcessSefaz;

                case "cancelada":
                    return ProcessStatusEnum.Canceled;

                case "refazer procedimento":
                case "refazer-procedimento":
                default:
                    return ProcessStatusEnum.ErrorInternal;
            }
        }

        /// <summary>
        /// Public variant of the send that takes an XML already built by the caller instead of
        /// building it from the mapper; the status update is the same as in the private overload.
        /// </summary>
        public void EmitirNotaNaSefaz(Process process, SettingCompany setting, string xmlCriado, ProcessStatusEnum statusDeRetorno)
        {
            var company = _compService.GetByKey(process.CompanyId);

            IApiRestDeNotas restApi = GetApiRest(setting);
            var emitirDfeOptions = new EmitirDfeOptions()
            {
                XmlDaNfe = xmlCriado,
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
            };

            var emitirDfe = restApi.EmitirDfe(emitirDfeOptions);

            if (emitirDfe.WithError)
            {
                throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}\n "
                    + $" Status : {emitirDfe.Status}");
            }

            string newHistory = @"Retorno da API : " + emitirDfe.Mensagem + "\n "
                + $"Tempo Médio MS : {emitirDfe.TempoMedioMs}\n "
                + "Timestamp : " + emitirDfe.Timestamp + " ";

            _processService.UpdateStatus(process.BatchId, statusDeRetorno, newHistory);
        }

        /// <summary>
        /// Reads the authorization result for any batch, whatever its current status, then reloads
        /// it. Unless the batch has ended up Canceled or Disabled, its pending cancellation is
        /// removed. Errors follow the same Authorized-swallow and ErrorInternal-then-rethrow rule
        /// as the other entry points.
        /// </summary>
        public void LeiaORetornoDaSefazApi(long processBatchId)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", processBatchId);
                Process process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                SettingCompany setting = _settingService.GetSettingByCompanyId(process.CompanyId);
                _log.InfoFormat("Status do Lote [{0}]", process.StatusIdEnum);

                LerORetornoEnvio(process, setting);
                process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                
                if (process.StatusIdEnum == ProcessStatusEnum.Canceled
                    || process.StatusIdEnum == ProcessStatusEnum.Disabled)
                {
                    return;
                }

                _processService.RemoverCancelamento(process.BatchId);
            }
            catch (Exception e)
            {
                var status = DBInvOne.GetByKey<Process>(processBatchId, "Processo").StatusIdEnum;

                if (status == ProcessStatusEnum.Authorized)
                {
                    return;
                }

                _processService.UpdateStatus(processBatchId, ProcessStatusEnum.ErrorInternal, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Failures of the receipt upload, including creating the client, are logged and saved as
        /// MaintenanceFile history; the caller is never interrupted.
        /// </summary>
        private void EnviarNotaParaApiDeCanhotoDigital(Process process, SettingCompany setting, string xml, string chaveDeAcesso)
        {
            try
            {
                var api = ObterApiParaCanhotoDigital(setting);
                api.EnviarXmlParaImportacao(xml, chaveDeAcesso);
            }
            catch (Exception ex)
            {
                var mensagemCustomizada = $"Erro ao enviar a nota para a API de Canhotos Digitais. Erro: {ex.Message}";
                _log.InfoFormat(mensagemCustomizada);
                _processService.AddHistoricBy(process.BatchId, mensagemCustomizada, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// The receipt API uses its own URL, token and secret, separate from the note API
        /// credentials.
        /// </summary>
        private ApiRestCloudInvent ObterApiParaCanhotoDigital(SettingCompany setting)
            => new ApiRestCloudInvent(setting.UrlApiCanhotoDigital, setting.TokenApiCanhotoDigital, setting.SecretApiCanhotoDigital);

        /// <summary>
        /// Runs the same correction-letter query as LeiaORetornoDaCartaDeCorrecaoDaSefaz but saves
        /// nothing and returns the raw event XML of the first successful reply. A transport error
        /// on the last attempt throws. If the attempts run out without an error, for example on
        /// repeated 404 replies, the method returns an empty string.
        /// </summary>
        public string ConsultarRetornoXmlCartaCorrecao(int eventId)
        {
            EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
            var process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");
            var setting = _settingService.GetSettingByCompanyId(eventProcess.CompanyId);
            var company = _compService.GetByKey(process.CompanyId);
            GarantirQuantidadeDeTentativas(setting);

            var chaveNfe = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process);
            var restApi = GetApiRest(setting);

            var emitirDfeOptions = new RetornarDetalhesDoEventoDfeOptions
            {
                Ambiente = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production
                    ? EmitirDfeOptionsAmbiente.Producao
                    : EmitirDfeOptionsAmbiente.Homologacao,
                CnpjDaEmpresa = company.PessoaFisica
                    ? company.TaxIdCpf
                    : company.TaxId1,
                CodigoDoModelo = process.ModelId,
                Ano = chaveNfe.DataEmissao.Year,
                Serie = chaveNfe.SerieNfe,
                Numero = chaveNfe.NumeroNfe,
                TipoEvento = 110110
            };

            for (int i = 0; i <= setting.QuantidadeDeConsultaApi; i++)
            {
                var emitirDfe = restApi.RetornarDetalhesDoEvento(emitirDfeOptions);

                // Caso tenha sucesso então quebra
                if (!emitirDfe.WithError
                    && !string.IsNullOrEmpty(emitirDfe.Status)
                    && emitirDfe.Codigo != 404)
                {
                    return emitirDfe.Conteudo;
                }

                if (emitirDfe.WithError && i >= setting.QuantidadeDeConsultaApi)
                {
                    throw new Exception($"ERRO NA COMUNICAO : {emitirDfe.Error}:{emitirDfe.Exception} - {emitirDfe.Message}{emitirDfe.Mensagem}\n "
                        + $" Status : {emitirDfe.Status}{emitirDfe.Codigo}");
                }

                Thread.Sleep(TempoDeEsperaEmMiliseconds(setting));
            }

            return string.Empty;
        }

    }
}
