/*
 * Runs a Windows service that repeatedly processes cancellation returns. Each pass gets the
 * pending cancellation-return history entries from ProcessService and hands each one back to
 * ProcessService.ProcessReturn. A BackgroundWorker started in OnStart drives the passes through
 * ProcessoDoServico.ExecutarInfinitamente, and OnStop cancels it and waits. A pass is skipped
 * while memory consumption is over the configured limit, and a failure on one entry is logged
 * without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeRetornoDeCancelamento : ServiceBase
    {
        /// <summary>
        /// Logger looked up by a literal string name rather than by type.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeRetornoDeCancelamento");

        private IContainer components;

        /// <summary>
        /// Field initializers run before the constructor body, so the worker exists by the time the
        /// constructor subscribes its events. Cancellation support is needed for CancelAsync in
        /// OnStop.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker
        {
            WorkerSupportsCancellation = true
        };

        private readonly ProcessService _processService = new ProcessService();

        /// <summary>
        /// Static definition: the name becomes ServiceName and UltimaExecucao is written after each
        /// pass. It names the monitor service as a dependency and sets no authorization flag.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeReturnCancelService",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeCancelamento),
            Commando = "--returnCancel_proc",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Cancelamento]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };


        public ServicoDoWindowsDeRetornoDeCancelamento()
        {
            InitializeComponent();

            // Replaces the class-name ServiceName set by InitializeComponent, which therefore has
            // to run first.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info($"Serviço de retorno de cancelamento [Completed]");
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
                Log.Info("Serviço de retorno de cancelamento [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info($"Serviço de retorno de cancelamento [INICIADO]");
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
                // The pass method goes to ProcessoDoServico as a method group. Anything it throws
                // out of the loop is logged as fatal, and the worker then completes.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarProcessoDeRetornoDeCancelamento);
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
                Log.Info($"Serviço de retorno de cancelamento [PARANDO]");
                // CancelAsync only raises CancellationPending, which the pass checks between
                // entries. The loop sleeps at least once and keeps polling every 200 ms while the
                // worker is busy, with no timeout.
                _backgroundWorker.CancelAsync();
                do
                    Thread.Sleep(200);
                while (_backgroundWorker.IsBusy);
                Log.Info($"Serviço de retorno de cancelamento [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }

        private void ExecutarProcessoDeRetornoDeCancelamento()
        {
            // Returning here skips the pass and leaves UltimaExecucao unchanged.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            List<ProcessHist> list = _processService.GetProcessCancelReturn();
            if (list.Count > 0)
                Log.DebugFormat("Quantidade de arquivos de retorno de cancelamento [{0}].", list.Count);

            // Entries are handled one at a time in list order. A stop request is seen only before
            // the next entry starts.
            foreach (ProcessHist processHist in list)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento da fila.");
                    break;
                }
                try
                {
                    _processService.ProcessReturn(processHist);
                }
                catch (Exception ex)
                {
                    // A failed entry is logged with its BatchId and the loop continues, so one bad
                    // return does not block the others.
                    Log.Error($"Houve um erro ao tentar processar o retorno do Lote {processHist.BatchId}", ex);
                }
            }
            // Collects only generation 0 once per pass, before the timestamp is recorded.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Static because it only uses the static definition. It refreshes and then reads the
        /// consumption for this service name, and is true only when that exceeds the configured
        /// limit.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            long limiteConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > limiteConsumo;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "ServicoDoWindowsDeRetornoDeCancelamento";
        }
    }
}
