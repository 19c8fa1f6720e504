/*
 * Runs as a Windows service that sends Reforma Tributária events on a background worker. OnStart
 * starts the worker, and the worker hands ExecutarEnvioDeEventosReformaTributaria to
 * ProcessoDoServico.ExecutarInfinitamente as its repeated pass. Each pass skips itself when memory
 * use exceeds the configured limit. Otherwise it gives every event type in
 * EventoReformaTributariaTipos.Eventos to the shared processor with EnviarEventoReformaTributaria
 * as the callback. That callback sends through the web-service client inside a transaction and
 * turns off the return-reading step. OnStop signals cancellation and blocks until the worker
 * exits.
 */
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeEnvioDeEventosReformaTributariaApi : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDeEnvioDeEventosReformaTributariaApi));

        /// <summary>
        /// Describes the service to the host, including its name, command-line switch and display
        /// name, and makes it depend on the monitor service. Each completed pass writes
        /// UltimaExecucao on this shared instance.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeEventoReformaTributariaApi",
            ClasseDoServico = typeof(ServicoDeEnvioDeEventosReformaTributariaApi),
            Commando = "--api_eventos_reforma",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de Envio de Eventos Reforma Tributária]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Cancellation support is what lets OnStop signal the loop through CancelAsync.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly SettingService _settingService = new SettingService();
        /// <summary>
        /// A single instance is passed to every ProcessarEventoReformaTributaria call across all
        /// passes.
        /// </summary>
        private readonly EventProcessNfe _processEventService = new EventProcessNfe();

        /// <summary>
        /// InitializeComponent also sets ServiceName; the value from the definition is assigned
        /// afterwards and is the one that stands.
        /// </summary>
        public ServicoDeEnvioDeEventosReformaTributariaApi()
        {
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Servico de envio de eventos da Reforma Tributaria [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
            }
        }

        /// <summary>
        /// RunWorkerAsync returns at once and the work runs on a pool thread. Start errors are
        /// logged and not rethrown, so base.OnStart still runs.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Servico de envio de eventos da Reforma Tributaria [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Servico de envio de eventos da Reforma Tributaria [INICIADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar servico", ex);
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Runs on the worker thread. If ExecutarInfinitamente throws, the exception is logged
        /// here, the worker finishes and RunWorkerCompleted logs completion.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeEventosReformaTributaria);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        /// CancelAsync only raises CancellationPending. The loop below polls IsBusy every 200 ms
        /// with no timeout, so stopping waits until the running pass notices the flag.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.Info("Servico de envio de eventos da Reforma Tributaria [PARANDO]");
                _backgroundWorker.CancelAsync();

                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Servico de envio de eventos da Reforma Tributaria [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o servico", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Runs one pass. An early return for memory use leaves UltimaExecucao unchanged.
        /// </summary>
        private void ExecutarEnvioDeEventosReformaTributaria()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando analise do Consumo de Memoria");
                return;
            }

            Log.Debug("Iniciando busca dos eventos da Reforma Tributaria.");

            // Each entry is cast to EventTypeEnum and processed in list order on this same thread.
            foreach (var item in EventoReformaTributariaTipos.Eventos)
            {
                ProcessadorDeEnvioDeEventosApi.ProcessarEventoReformaTributaria(_backgroundWorker, _processEventService, Log, (EventTypeEnum)item, EnviarEventoReformaTributaria);
            }

            // Collects only generation 0 after each full pass.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Refreshes the measured consumption before reading it. The comparison is strict, so with
        /// a limit of 500 and a measured 500 the pass still runs.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumoMaximo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            var consumoDoServico = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return consumoDoServico > consumoMaximo;
        }

        /// <summary>
        /// Callback for one event. It reloads the event and loads the company setting once, then
        /// passes send and return delegates to the polling loop.
        /// </summary>
        private void EnviarEventoReformaTributaria(EventProcessNfe evento, List<long> batchIds)
        {
            try
            {
                var process = ProcessadorDeEnvioDeEventosApi.ObterEvento(evento.Id);
                var definicaoEvento = EventoReformaTributariaOpcao.ObterPorCodigo((int)process.EventTypeEnum);
                // When a definition matches, the text is the numeric code plus its title, such as
                // "code - Titulo"; otherwise it is the enum name.
                var descricaoEvento = definicaoEvento != null ? $"{process.EventTypeEnum.To<int>()} - {definicaoEvento.Titulo}" : process.EventTypeEnum.ToString();

                Log.InfoFormat("Processando evento RT [{0}] - evento [{1}] lote [{2}] empresa [{3}].", descricaoEvento, process.Id, process.BatchId, process.CompanyId);

                var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
                // Marks the setting as used by the service before it is passed to the send call.
                setting.EnvioViaServico = true;

                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();

                ProcessadorDeEnvioDeEventosApi.ProcessarComunicacaoComSefaz(
                    _backgroundWorker,
                    ProcessadorDeEnvioDeEventosApi.ObterEvento,
                    evento,
                    batchIds,
                    Log,
                    () =>
                    {
                        // Complete is called only after the send returns. If the send throws, the
                        // scope is disposed without completing and the exception reaches the
                        // polling loop.
                        using (var scope = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacao.EnvioDeEventoReformaTributaria(
                                process.BatchId,
                                process.Id,
                                setting,
                                process.EventTypeEnum);
                            scope.Complete();
                        }
                        // Always returns true, so after a send the loop goes on to sleep and
                        // reload the event.
                        return true;
                    },
                    () => true,
                    false);
            }
            catch (Exception ex)
            {
                Log.Error($"Houve um erro ao processar evento RT [{evento.EventTypeEnum}] para o lote {evento.BatchId}", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "TaxPlusNfeEventoReformaTributariaApi";
        }
    }
}
