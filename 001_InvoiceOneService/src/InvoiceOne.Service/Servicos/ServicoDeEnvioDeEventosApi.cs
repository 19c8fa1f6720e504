/*
 * Runs as a Windows service that, on a BackgroundWorker, repeatedly sends NF-e cancellation
 * requests and event submissions to SEFAZ and reads back their replies. OnStart starts the worker,
 * whose DoWork hands ExecutarEnvioDeEventos to ProcessoDoServico.ExecutarInfinitamente, and OnStop
 * requests cancellation and waits until the worker is idle. Each cycle checks the service's memory
 * consumption against a configured limit, then handles cancellation batches one at a time, then
 * runs five event types through ProcessadorDeEnvioDeEventosApi.ProcessarEvento with one handler
 * per type. The status arrays decide what a process needs next: send, read the reply, or stop.
 * Cancellation is cooperative, because loops test CancellationPending only between units of work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Nampula.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.ApiRest;
using Process = InvoiceOne.DI.Processes.Process;

namespace InvoiceOne.Service.Servicos
{

    internal partial class ServicoDeEnvioDeEventosApi : ServiceBase
    {
        /// <summary>
        /// Per-company settings; each send re-reads them and sets EnvioViaServico on the returned
        /// object before building a communication service from it.
        /// </summary>
        private readonly SettingService _settingService =
            new SettingService();

        /// <summary>
        /// WorkerSupportsCancellation must stay true, otherwise CancelAsync in OnStop throws
        /// InvalidOperationException.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker =
          new BackgroundWorker { WorkerSupportsCancellation = true };

        /// <summary>
        /// Checks a per-interaction attempt limit before SEFAZ calls; a false answer makes the
        /// caller log and give up on that process for this pass.
        /// </summary>
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao =
            new ServicoDeValidacaoDeComunicacaoSefaz();

        private static readonly ILog Log =
            LogService.GetLogger(typeof(ServicoDeEnvioDeEventosApi));

        private readonly ProcessService _processService =
            new ProcessService();

        /// <summary>
        /// Builds the SEFAZ communication service from a company setting; used for cancellations
        /// and correction letters, while the other event handlers create
        /// ServicoDeComunicacaoDaSefazWebService directly.
        /// </summary>
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos =
           new FabricaDeServicosDaSefaz();

        /// <summary>
        /// One instance shared by every ProcessarEvento call, across all five event types.
        /// </summary>
        private readonly EventProcessNfe _processEventService =
            new EventProcessNfe();

        /// <summary>
        /// Statuses in which a process still needs its request sent; callers only test membership,
        /// so the order here does not matter.
        /// </summary>
        private static readonly ProcessStatusEnum[] StatusDeEnvio = new[]
        {
            ProcessStatusEnum.StatusPendentePreenchimentoRetorno,
            ProcessStatusEnum.StatusPreenchimentoRetornoEmAndamento,
            ProcessStatusEnum.StatusRetornoPendente,
            ProcessStatusEnum.StatusPreenchimentoRetornoPendente,
            ProcessStatusEnum.StatusPreenchimentoRetornoEmAndamento,
            ProcessStatusEnum.StatusNaoHaDadosSalvos
        };

        /// <summary>
        /// Statuses in which a request has gone out and the SEFAZ reply still has to be read.
        /// </summary>
        private static readonly ProcessStatusEnum[] StatusDeRetorno = new[]
        {
            ProcessStatusEnum.StatusNotaPendenteNoSefaz,
            ProcessStatusEnum.StatusInsucessoAoEnviarCartaCorrecao
        };

        /// <summary>
        /// Statuses that end the send/read loop in ProcessarComunicacaoComSefaz.
        /// </summary>
        private static readonly ProcessStatusEnum[] StatusDeConclusao = new[]
        {
            ProcessStatusEnum.StatusFinalizado,
            ProcessStatusEnum.StatusErroImpeditivo,
        };

        /// <summary>
        /// The interval is DelayDeExecucao read as milliseconds, so "30000" gives 30 seconds; a
        /// value Convert.ToInt32 cannot parse throws while the static fields initialise, which
        /// makes the whole type unusable. ServicoDependencia ties this service to the monitor
        /// service's name.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico =
            new DefinicaoDeServico(
                "SERVICO DE PROCESSOS DE EVENTOS API REST",
                "InvoiceOne - [API Rest] Realiza os processos de eventos de notas",
                DefinicaoDeServico.StatusServico.Parado,
                new TimeSpan(0, 0, 0, 0, milliseconds: Convert.ToInt32(ServiceConfig.DelayDeExecucao))) { ClasseDoServico = typeof(ServicoDeEnvioDeEventosApi), Commando = "--api_eventos_nfe", ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico };

        /// <summary>
        /// ServiceName comes from DefinicaoDeServico so it matches the registered name, and both
        /// worker handlers are attached before OnStart can call RunWorkerAsync.
        /// </summary>
        public ServicoDeEnvioDeEventosApi()
        {
            InitializeComponent();
            ServiceName = ServicoDeEnvioDeEventosApi.DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Fires after DoWork returns, that is once ExecutarInfinitamente has returned or its
        /// exception has been logged.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de eventos Api Rest [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
            }
        }

        /// <summary>
        /// RunWorkerAsync returns at once, so OnStart does not block; if the worker is still busy
        /// it throws InvalidOperationException, which is logged as fatal, and base.OnStart still
        /// runs.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de envio de eventos Api Rest [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envio de eventos Api Rest [INICIADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Exceptions escaping the loop are logged here instead of reaching RunWorkerCompleted as
        /// e.Error, and the worker then completes.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(
                    _backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeEventos);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de envio de eventos Api Rest [PARANDO]");
                // CancelAsync only sets CancellationPending; the do-while polls every 200 ms until
                // IsBusy is false, so stopping waits for the current SEFAZ call to finish and
                // always takes at least 200 ms.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de envio de eventos Api Rest [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Statuses used to query cancellation processes: the sending statuses except
        /// StatusPendentePreenchimentoRetorno, followed by both return statuses, so one query
        /// returns batches both to send and to read back.
        /// </summary>
        public ProcessStatusEnum[] StatusDeConsulta
        {
            get
            {
                return StatusDeEnvio
                    .Where(
                        s =>
                           s == ProcessStatusEnum.StatusRetornoPendente ||
                           s == ProcessStatusEnum.StatusPreenchimentoRetornoPendente ||
                           s == ProcessStatusEnum.StatusPreenchimentoRetornoEmAndamento ||
                           s == ProcessStatusEnum.StatusNaoHaDadosSalvos)
                    .Concat(StatusDeRetorno
                        .Where(s => s == ProcessStatusEnum.StatusNotaPendenteNoSefaz ||
                        s == ProcessStatusEnum.StatusInsucessoAoEnviarCartaCorrecao))
                .ToArray();
            }
        }

        /// <summary>
        /// A cycle over the consumption limit is skipped whole; otherwise cancellations run first
        /// and the five event types follow in this fixed order.
        /// </summary>
        private void ExecutarEnvioDeEventos()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            ExecutarEnvioDeNota();

            // Each call goes through ProcessadorDeEnvioDeEventosApi.ProcessarEvento, which gets
            // the event type and the handler that receives an event and a list of batch ids.
            ProcessarEvento(EventTypeEnum.CartaDeCorrecao, EnviarCartaCorrecao);
            ProcessarEvento(EventTypeEnum.AtorInteressado, EnviarEventoAtorInteressado);
            ProcessarEvento(EventTypeEnum.InsucessoEntrega, EnviarEventoInsucessoEntrega);
            ProcessarEvento(EventTypeEnum.ComprovanteEntrega, EnviarEventoComprovanteDeEntrega);
            ProcessarEvento(EventTypeEnum.Econf, EnviarEventoEconf);
        }

        /// <summary>
        /// The limit is re-read from ServiceConfig on every call and consumption is refreshed
        /// before it is compared; the test is strictly greater, so with a limit of 500 a reading of
        /// 500 still runs the cycle and 501 skips it.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var limite = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > limite;
        }

        private void ExecutarEnvioDeNota()
        {
            var processos = _processService.ObterCancelamentos(StatusDeConsulta);

            // A null or empty result returns before GC.Collect and before UltimaExecucao is set,
            // so that timestamp only moves on cycles that found cancellations.
            if (processos == null || !processos.Any())
            {
                return;
            }

            // Processes flagged NaoEnviarAutomaticamente are skipped; the logged count covers only
            // the ones left.
            var processosParaEnviar = processos.Where(c => c.NaoEnviarAutomaticamente == false).ToList();

            if (processosParaEnviar.Any())
            {
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processosParaEnviar.Count);
            }

            foreach (var processo in processosParaEnviar)
            {
                // Checked before each batch, so a stop request ends the loop between batches,
                // never inside one.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                // A failure in one batch is logged with its BatchId and the loop moves on to the
                // next batch.
                try
                {
                    EnviarCancelamento(processo.BatchId);
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar o cancelamento do Lote {processo.BatchId}", ex);
                }
            }

            // Generation-0 collection once the whole batch loop is done.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Two phases per batch: send the cancellation when the status is a sending one, then wait
        /// one second, reload, and read the reply when the status is a return one. A batch already
        /// waiting for its reply skips straight to the second phase.
        /// </summary>
        private void EnviarCancelamento(long batchId)
        {
            // Ends up equal to StatusDeEnvio without StatusPendentePreenchimentoRetorno, the same
            // sending statuses StatusDeConsulta uses.
            var statusParaEnviar = StatusDeEnvio
                .Where(
                    s =>
                        s == ProcessStatusEnum.StatusRetornoPendente ||
                        s == ProcessStatusEnum.StatusPreenchimentoRetornoPendente ||
                        s == ProcessStatusEnum.StatusPreenchimentoRetornoEmAndamento ||
                        s == ProcessStatusEnum.StatusNaoHaDadosSalvos)
                .ToArray();

            var statusParaRetorno = StatusDeRetorno
                .Where(
                    s =>
                        s == ProcessStatusEnum.StatusNotaPendenteNoSefaz ||
                        s == ProcessStatusEnum.StatusInsucessoAoEnviarCartaCorrecao)
                .ToArray();

            var processo = _processService.GetProcess(batchId);

            var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);

            // Set on the settings object before it reaches the factory and the SEFAZ calls.
            setting.EnvioViaServico = true;

            var servicoDeComunicacao =
               _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting);

            if (statusParaEnviar.Contains(processo.StatusIdEnum))
            {

                try
                {
                    // When the Cancelamento attempt limit is reached the method returns, so the
                    // reply phase is skipped as well.
                    if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(
                            processo, setting, InteracaoSefazEnum.Cancelamento))
                    {
                        Log.DebugFormat(
                            $"Documento [{processo.KeyNfe}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        return;
                    }

                    Log.DebugFormat($"Enviano pedido de cancelamento do Lote [{processo.BatchId}]");

                    servicoDeComunicacao.EnvioParaSefaz(processo.BatchId, setting);
                }
                catch(Exception ex)
                {
                    // Only the message is carried into the new exception, which
                    // ExecutarEnvioDeNota logs against the batch.
                    throw new Exception(ex.Message);
                }
            }

            // Gives the send one second, then the reload picks up the status it wrote; if the
            // batch moved to StatusNotaPendenteNoSefaz, the reply is read in this same call.
            Thread.Sleep(1000);

            processo = _processService.GetProcess(processo.BatchId);

            if (statusParaRetorno.Contains(processo.StatusIdEnum))
            {
                try
                {
                    Log.DebugFormat($"Consultando retorno do pedido de cancelamento do Lote [{processo.BatchId}]");

                    // The reply phase counts its attempts under CancelamentoRetorno, apart from
                    // the sending attempts.
                    if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(
                        processo, setting, InteracaoSefazEnum.CancelamentoRetorno))
                    {
                        Log.DebugFormat(
                            $"Documento [{processo.KeyNfe}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        return;
                    }

                    servicoDeComunicacao.LeiaORetornoDaSefaz(processo.BatchId, setting);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Binds the worker, the shared event service and the logger, so each call in
        /// ExecutarEnvioDeEventos only names the type and the handler.
        /// </summary>
        private void ProcessarEvento(EventTypeEnum tipoEvento,
            Action<EventProcessNfe, List<long>> processadorEvento) =>
            ProcessadorDeEnvioDeEventosApi.ProcessarEvento(_backgroundWorker, _processEventService,
                Log, tipoEvento, processadorEvento);

        /// <summary>
        /// Correction letters are the only event here whose reply is read back: the send step and
        /// the read step each return false once their attempt limit is reached, which ends the
        /// exchange for that event.
        /// </summary>
        private void EnviarCartaCorrecao(EventProcessNfe evento, List<long> batchIds)
        {
            try
            {
                // Reloaded by Id so CompanyId, BatchId and Id come from the stored event rather
                // than the passed object.
                var processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                Log.DebugFormat(
                    $"... Iniciando comunicação com a SEFAZ para carta de correção ...", processo.Id, batchIds);

                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                setting.EnvioViaServico = true;
                var servicoDeComunicacao =
                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting);

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(_backgroundWorker, ProcessadorDeEnvioDeEventosApi.ObterEvento, evento, batchIds, Log,
                    () =>
                    {
                        // Attempt limit for interaction Carta, with 0 as the last argument.
                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacaoCc(evento, setting,
                        InteracaoSefazEnum.Carta, 0))
                        {
                            Log.DebugFormat(
                                $"Documento [{evento.BatchId}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            return false;
                        }

                        // Complete is reached only when the SEFAZ call returns without throwing.
                        using (var transaction = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacao.EnvioDeCartaDeCorrecaoParaSefaz(processo.BatchId, processo.Id,
                                setting);
                            transaction.Complete();
                        }

                        return true;
                    },
                    () =>
                    {
                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacaoCc(evento, setting,
                            InteracaoSefazEnum.CartaRetorno, 0))
                        {
                            Log.DebugFormat(
                                $"Documento [{evento.BatchId}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            return false;
                        }

                        using (var transaction = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacao.LeiaORetornoDaCartaDeCorrecaoDaSefaz(processo.Id, setting);
                            transaction.Complete();
                        }

                        // Fetched again after the read so the log shows the last history entry the
                        // read produced.
                        var processo2 = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                        var ultimaMensagemDoMetodo = processo2.ObterUltimoHistoricoDoProcesso();

                        Log.DebugFormat(
                            $"Mensagem retornada ... [{ultimaMensagemDoMetodo}]", processo.Id, batchIds);

                        return true;
                    });
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, correction-letter errors are rethrown after logging,
                // so they propagate to ProcessadorDeEnvioDeEventosApi.ProcessarEvento; a
                // ThreadAbortException is caught above without logging.
                Log.Error($"Houve um erro ao processar carta de correção para o lote {evento.BatchId}", ex);
                throw;
            }
        }

        /// <summary>
        /// Send-only event: the read step always returns true and false is passed last, there is no
        /// attempt-limit check, and errors are logged and swallowed so other events still run.
        /// </summary>
        private void EnviarEventoAtorInteressado(EventProcessNfe evento, List<long> batchIds)
        {
            try
            {
                var processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                Log.DebugFormat(
                    $"... Iniciando comunicação com a SEFAZ para ator interessado ...", processo.Id, batchIds);

                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                setting.EnvioViaServico = true;

                // Built directly instead of through _fabricaDeServicos, unlike cancellations and
                // correction letters.
                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(_backgroundWorker, ProcessadorDeEnvioDeEventosApi.ObterEvento, evento, batchIds, Log,
                        () =>
                        {
                            using (var transaction = TransManager.GetTrans("default", true))
                            {
                                servicoDeComunicacao.EnvioDeEventoAtorInteressadoNfe(processo.BatchId, processo.Id, setting);
                                transaction.Complete();
                            }
                            return true;
                        },
                        () =>
                        {
                            // Como não tem sistema de leitura de retorno.
                            return true;
                        },
                        false);
            }
            catch (Exception ex)
            {
                Log.Error($"Houve um erro ao processar evento ator interessado para o lote {evento.BatchId}", ex);
            }
        }

        /// <summary>
        /// Same send-only pattern as EnviarEventoAtorInteressado, calling EnvioDeEventoEconf inside
        /// the transaction.
        /// </summary>
        private void EnviarEventoEconf(EventProcessNfe evento, List<long> batchIds)
        {
            try
            {
                var processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                Log.DebugFormat(
                    $"... Iniciando comunicação com a SEFAZ para ECONF ...", processo.Id, batchIds);

                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                setting.EnvioViaServico = true;

                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(_backgroundWorker, ProcessadorDeEnvioDeEventosApi.ObterEvento, evento, batchIds, Log,
                        () =>
                        {
                            using (var transaction = TransManager.GetTrans("default", true))
                            {
                                servicoDeComunicacao.EnvioDeEventoEconf(processo.BatchId, processo.Id, setting);
                                transaction.Complete();
                            }
                            return true;
                        },
                        () =>
                        {
                            // Como não tem sistema de leitura de retorno.
                            return true;
                        },
                        false);
            }
            catch (Exception ex)
            {
                Log.Error($"Houve um erro ao processar evento ECONF para o lote {evento.BatchId}", ex);
            }
        }

        /// <summary>
        /// Same send-only pattern, calling EnvioDeEventoInsucessoDeEntrega; failures are logged
        /// with the BatchId and not rethrown.
        /// </summary>
        private void EnviarEventoInsucessoEntrega(EventProcessNfe evento, List<long> batchIds)
        {
            try
            {
                var processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                Log.DebugFormat(
                    $"... Iniciando comunicação com a SEFAZ para insucesso de entrega ...", processo.Id, batchIds);

                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                setting.EnvioViaServico = true;

                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(_backgroundWorker, ProcessadorDeEnvioDeEventosApi.ObterEvento, evento, batchIds, Log,
                        () =>
                        {
                            using (var transaction = TransManager.GetTrans("default", true))
                            {
                                servicoDeComunicacao.EnvioDeEventoInsucessoDeEntrega(processo.BatchId, processo.Id, setting);
                                transaction.Complete();
                            }
                            return true;
                        },
                        () =>
                        {
                            // Como não tem sistema de leitura de retorno.
                            return true;
                        },
                        false);
            }
            catch (Exception ex)
            {
                Log.Error($"Houve um erro ao processar evento insucesso de entrega para o lote {evento.BatchId}", ex);
            }
        }

        /// <summary>
        /// Same send-only pattern, calling EnvioDeEventoComprovanteDeEntrega; failures are logged
        /// with the BatchId and not rethrown.
        /// </summary>
        private void EnviarEventoComprovanteDeEntrega(EventProcessNfe evento, List<long> batchIds)
        {

            try
            {
                var processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                Log.DebugFormat(
                    $"... Iniciando comunicação com a SEFAZ para Comprovante de entrega ...", processo.Id, batchIds);

                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                setting.EnvioViaServico = true;

                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(_backgroundWorker, ProcessadorDeEnvioDeEventosApi.ObterEvento, evento, batchIds, Log,
                        () =>
                        {
                            using (var transaction = TransManager.GetTrans("default", true))
                            {
                                servicoDeComunicacao.EnvioDeEventoComprovanteDeEntrega(processo.BatchId, processo.Id, setting);
                                transaction.Complete();
                            }
                            return true;
                        },
                        () =>
                        {
                            // Como não tem sistema de leitura de retorno.
                            return true;
                        },
                        false);
            }
            catch (Exception ex)
            {
                Log.Error($"Houve um erro ao processar evento Comprovante de entrega para o lote {evento.BatchId}", ex);
            }
        }

        /// <summary>
        /// Loops over send, one-second wait, reload and optional reply read until the event reaches
        /// a StatusDeConclusao status, a step returns false, or cancellation is requested.
        /// </summary>
        private void ProcessarComunicacaoComSefaz(
            EventProcessNfe processo,
            EventProcessNfe evento,
            List<long> batchIds,
            SettingCompany setting,
            Object servicoDeComunicacao,
            Func<bool> enviarParaSefaz,
            Func<bool> lerRetornoDaSefaz,
            bool verificarRetorno = true)
        {
            // Counts passes; each pass sleeps one second, so the count roughly tracks elapsed
            // seconds and only appears in log text.
            var duracao = 0;

            // Example: an event in StatusRetornoPendente is sent on pass 1 and reloaded; if it is
            // now StatusNotaPendenteNoSefaz its reply is read and reloaded, and if it is then
            // StatusFinalizado the loop ends after that one pass.
            do
            {
                duracao++;

                if (_backgroundWorker.CancellationPending)
                {
                    return;
                }

                if (StatusDeEnvio.Contains(processo.StatusEnum))
                {
                    try
                    {
                        Log.DebugFormat($"[{duracao} Segundos] Enviando para SEFAZ ...", processo.Id, batchIds);

                        // A false send step breaks out at once, skipping the sleep and any reply
                        // reading.
                        if (!enviarParaSefaz.Invoke())
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                }

                Thread.Sleep(1000);

                if (_backgroundWorker.CancellationPending)
                {
                    return;
                }

                // Reloaded after the sleep so the following status tests see what the send wrote.
                processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);

                // With verificarRetorno false, the loop ends only through cancellation, a false
                // send step, or a concluding status.
                if (verificarRetorno &&
                    StatusDeRetorno.Contains(processo.StatusEnum))
                {
                    Log.DebugFormat($"[{duracao}] Verificando retorno na SEFAZ ...", processo.BatchId, batchIds);

                    // A false read step leaves the method without another reload.
                    if (!lerRetornoDaSefaz.Invoke())
                    {
                        return;
                    }

                    processo = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);
                }
            }
            while (!StatusDeConclusao.Contains(processo.StatusEnum));
        }

    }
}
