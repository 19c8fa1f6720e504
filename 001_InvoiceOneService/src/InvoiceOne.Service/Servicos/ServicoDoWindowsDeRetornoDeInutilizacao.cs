/*
 * Processes inutilização response files as a Windows service. Each pass lists the files with
 * DisablingMapperReturn.GetRespInutFiles and hands each one to the static
 * DisablingMapperReturn.ProcessReturn. OnStart starts a BackgroundWorker that repeats the pass
 * through ProcessoDoServico.ExecutarInfinitamente, and OnStop cancels it and waits until it
 * finishes. A pass is skipped while the service's consumption exceeds
 * ServiceConfig.LimiteDeConsumo, and an error on one file is logged without stopping the rest.
 */
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeRetornoDeInutilizacao : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDoWindowsDeRetornoDeInutilizacao>();
        /// <summary>
        /// NomeDoServico becomes ServiceName and keys the consumption readings. ServicoDependencia
        /// names the monitor service.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxPlusNfeReturnDisablingService",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeInutilizacao),
            Commando = "--return_disabling",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Inutilização]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private System.ComponentModel.IContainer components;

        public ServicoDoWindowsDeRetornoDeInutilizacao()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so this name wins over the one set there.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de retorno de inutilização [Completed]");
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
                Log.Info("Serviço de retorno de inutilização [INICIANDO]");
                // Throws if the worker is already busy. The error is only logged, and base.OnStart
                // still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de retorno de inutilização [INICIADO]");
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
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarRetornoDeInutiizacao);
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
                Log.Info("Serviço de retorno de inutilização [PARANDO]");
                // CancelAsync only sets CancellationPending, which the pass checks between files.
                // The do-while sleeps 200 ms at least once and then polls IsBusy until DoWork has
                // returned.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de inutilização [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarRetornoDeInutiizacao()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // A fresh mapper instance is created each pass and is used only to list the files.
            // ProcessReturn is called on the type.
            var mapperFile = new DisablingMapperReturn();
            var arquivosRespInut = mapperFile.GetRespInutFiles();

            if (arquivosRespInut.Count != 0)
            {
                Log.DebugFormat("Quantidade de arquivos de retorno [{0}].", arquivosRespInut.Count);
            }

            foreach (var arquivo in arquivosRespInut)
            {
                // Checked before each file, so a stop request lets the file in progress finish and
                // leaves the rest for the next run.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento da fila.");
                    break;
                }

                try
                {
                    // Each file has its own try, so a failure is logged with the file's BatchId
                    // and the loop continues.
                    DisablingMapperReturn.ProcessReturn(arquivo);
                }
                catch (Exception e)
                {
                    Log.Error($@"Houve um erro ao tentar processar o retorno do Lote {arquivo.BatchId}", e);
                }
            }

            // Collects generation 0 only. UltimaExecucao is stamped only when the loop completes,
            // never on the early return for consumption.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Refreshes and then reads this service's consumption. It returns true only when the
        /// reading is strictly above the limit, so a reading equal to the limit still runs the
        /// pass.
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

            this.ServiceName = nameof(ServicoDoWindowsDeRetornoDeInutilizacao);
        }
    }
}
