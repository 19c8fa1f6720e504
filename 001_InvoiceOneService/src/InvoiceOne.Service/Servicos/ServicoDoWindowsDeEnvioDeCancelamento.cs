/*
 * Sends queued NF-e cancellations as a Windows service. It loads batches in either cancellation
 * status and passes each one to ProcessService.SendXml. The BackgroundWorker started in OnStart
 * repeats ExecutarEnvioDeCancelamento through ProcessoDoServico.ExecutarInfinitamente, and OnStop
 * cancels it and waits for it to finish. A pass is skipped while the service's consumption exceeds
 * ServiceConfig.LimiteDeConsumo. A failure on one batch is logged without stopping the rest.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeEnvioDeCancelamento : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeEnvioDeCancelamento));
        /// <summary>
        /// NomeDoServico becomes the final service name and keys the consumption tracking.
        /// ServicoDependencia ties this service to the monitor service.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxPlusNfeSendCancel",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeCancelamento),
            Commando = "--sendCancel_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de cancelamento]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private readonly ProcessService _processService = new ProcessService();
        private System.ComponentModel.IContainer components;

        public ServicoDoWindowsDeEnvioDeCancelamento()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so this name replaces the one set there.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de cancelamento [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de envio de cancelamento [INICIANDO]");
                // Throws if the worker is still busy from an earlier start. The exception is only
                // logged, and base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envio de cancelamento [INICIADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeCancelamento);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        /// CancelAsync only raises CancellationPending, which the pass checks between batches. The
        /// do-while then sleeps in 200 ms steps, at least once, until the worker has left DoWork.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de envio de cancelamento [PARANDO]");
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de envio de cancelamento [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarEnvioDeCancelamento()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Loads batches in either of the two cancellation statuses. No reservation step
            // follows, so each batch goes to SendXml as the query returned it.
            var processos = _processService.GetByStatus(ProcessStatusEnum.SendCancel, ProcessStatusEnum.AwaintingCancelRetransmission);
            if (processos.Count != 0)
            {
                Log.DebugFormat("Quantidade de cancelamentos à enviar [{0}].", processos.Count);
            }

            foreach (var processo in processos)
            {
                // Checked before each batch. A stop request lets the current SendXml finish and
                // leaves the remaining batches for the next run.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }
                // Each batch has its own try, so one failed send is logged with its BatchId and
                // the loop moves on.
                try
                {
                    _processService.SendXml(processo.BatchId);
                }
                catch (Exception e)
                {
                    Log.Error($@"Houve um erro ao tentar processar o Id do Lote {processo.BatchId}", e);
                }
            }

            // Only a pass that completes the loop, even an empty one, stamps UltimaExecucao. The
            // early return for consumption does not stamp it.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Refreshes and then reads this service's consumption. It returns true only when the
        /// reading is strictly greater than the limit, so a reading equal to the limit still lets
        /// the pass run.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            long limiteDeConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            var consumo = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return consumo > limiteDeConsumo;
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
            this.components = new System.ComponentModel.Container();

            this.ServiceName = "ServicoDoWindowsDeEnvioDeNotas";
        }
    }
}
