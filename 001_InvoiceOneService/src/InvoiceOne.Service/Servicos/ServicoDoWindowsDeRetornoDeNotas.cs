/*
 * Runs a Windows service that repeatedly processes note returns. Each pass gets the pending return
 * history entries from ProcessService.GetProcessReturn and passes each one to ProcessReturn.
 * OnStart starts a BackgroundWorker that runs the pass through
 * ProcessoDoServico.ExecutarInfinitamente, and OnStop cancels it and polls until it is idle. A
 * pass is skipped while memory consumption is over the configured limit, and each entry's failure
 * is logged separately.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeRetornoDeNotas : ServiceBase
    {
        /// <summary>
        /// Logger obtained by a literal string name.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeRetornoDeNotas");

        private IContainer components;

        /// <summary>
        /// Created by a field initializer, before the constructor subscribes DoWork and
        /// RunWorkerCompleted. It supports cancellation so that OnStop can call CancelAsync.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker
        {
            WorkerSupportsCancellation = true
        };

        private readonly ProcessService _processService = new ProcessService();

        /// <summary>
        /// Static definition whose name the constructor copies into ServiceName and whose
        /// UltimaExecucao each pass updates. It depends on the monitor service.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeReturnService",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeNotas),
            Commando = "--return_proc",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Notas]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        public ServicoDoWindowsDeRetornoDeNotas()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets a class-name ServiceName that this line
            // replaces.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info($"Serviço de retorno de notas [Completed]");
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
                Log.Info("Serviço de retorno de notas [INICIANDO]");
                // Throws if the worker is already running; that exception is logged and
                // base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info($"Serviço de retorno de notas [INICIADO]");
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
                // Exceptions escaping the loop end here as a fatal log entry, after which the
                // worker completes.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarProcessoDeRetornoDeNotas);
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
                Log.Info($"Serviço de envio de notas [PARANDO]");
                // Only flags cancellation. The pass checks the flag before each entry, and this
                // method then waits in 200 ms sleeps until the worker is no longer busy.
                _backgroundWorker.CancelAsync();
                do
                    Thread.Sleep(200);
                while (_backgroundWorker.IsBusy);
                Log.Info($"Serviço de envioa de notas [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }

        private void ExecutarProcessoDeRetornoDeNotas()
        {
            // Over the limit, the pass returns early without updating UltimaExecucao.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Each entry is processed in list order. The count is logged only when the list is
            // non-empty.
            List<ProcessHist> list = _processService.GetProcessReturn();
            if (list.Count > 0)
                Log.DebugFormat("Quantidade de arquivos de retorno [{0}].", list.Count);

            foreach (ProcessHist processHist in list)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento da fila.");
                    break;
                }
                try
                {
                    // Per-entry try block: a failure is logged with its BatchId and the next entry
                    // still runs.
                    _processService.ProcessReturn(processHist);
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar o retorno do Lote {processHist.BatchId}", ex);
                }
            }
            // Collects generation 0 only, once per pass.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Refreshes this service's consumption, then reads it back. It is true only when the
        /// reading is strictly greater than the limit converted by Convert.ToInt64.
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
            ServiceName = "ServicoDoWindowsDeRetornoDeNotas";
        }
    }
}
