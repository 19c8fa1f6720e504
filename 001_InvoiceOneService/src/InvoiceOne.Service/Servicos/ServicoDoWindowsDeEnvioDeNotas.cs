/*
 * Runs ExecutarEnvioDeNota in an endless loop on a BackgroundWorker, as a Windows service. OnStart
 * starts the worker, and OnStop cancels it and blocks until it stops. AtingiuConsumo compares a
 * freshly refreshed consumption reading for this service against ServiceConfig.LimiteDeConsumo.
 */
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal partial class ServicoDoWindowsDeEnvioDeNotas : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeEnvioDeNotas));
        /// <summary>
        /// NomeDoServico is both the final ServiceName and the key for consumption readings.
        /// ServicoDependencia points at the monitor service.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxPlusNfeSendService",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeNotas),
            Commando = "--send_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de Notas]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private readonly ProcessService _processService = new ProcessService();
        private DateTime _ultimaExecucao;
        private System.ComponentModel.IContainer components;

        public ServicoDoWindowsDeEnvioDeNotas()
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
                Log.Info("Serviço de envio de notas [Completed]");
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
                Log.Info("Serviço de envio de notas [INICIANDO]");
                // RunWorkerAsync throws while the worker is busy. That is only logged, and
                // base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envioa de notas [INICIADO]");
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
                // ExecutarInfinitamente receives the worker itself, along with the service
                // definition and the pass to repeat.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeNota);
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
                Log.Info("Serviço de envio de notas [PARANDO]");
                // CancelAsync only sets CancellationPending. The do-while sleeps 200 ms at least
                // once and keeps polling IsBusy until DoWork has returned.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de envioa de notas [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Returns true only when the refreshed reading is strictly above the limit. A limit of 500
        /// with a reading of 500 returns false, and 501 returns true.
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
