/*
 * Runs as a Windows service that periodically calls ServicoDoResumoNfe.EnviarResumoNfe for each
 * company whose settings have EnviarResumoNfe enabled. OnStart starts a BackgroundWorker that
 * hands NotificarMovimentosPorEmail and the static definition to
 * ProcessoDoServico.ExecutarInfinitamente. OnStop cancels the worker and waits for it to finish.
 * Each pass skips itself when consumption exceeds the configured limit. Otherwise it sends, for
 * every enabled company whose last summary is more than a day older than the server time, a
 * summary of the server's current date. When no company is enabled, the pass calls
 * ProcessoDoServico.Parar for this service.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    public class ServicoDoWindowsParaResumoDeMovimento : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsParaResumoDeMovimento));
        /// <summary>
        /// Its NomeDoServico keys the consumption figures read in AtingiuConsumo, and its
        /// UltimaExecucao is stamped after each pass that finishes the company loop.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxPlusNfeResumoDeMovimento",
            ClasseDoServico = typeof(ServicoDoWindowsParaResumoDeMovimento),
            Commando = "--servicoenvioresumomovimentos",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de envio de Resumo dos movimentos]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private DateTime _ultimaExecucao;
        /// <summary>
        /// Cancellation support is needed for the CancelAsync call in OnStop.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        private readonly ServicoDoResumoNfe _servicoDoResumoNfe = new ServicoDoResumoNfe();
        private System.ComponentModel.IContainer components;

        public ServicoDoWindowsParaResumoDeMovimento()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets a different ServiceName.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço para Envio de Resumo dos Movimentos [Completed]");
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
                Log.Info("Serviço para Envio de Resumo dos Movimentos [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço para Envio de Resumo dos Movimentos [INICIADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço para Envio de Resumo dos Movimentos [PARANDO]");
                // Sets CancellationPending, which the loop reads once per company. OnStop then
                // polls IsBusy every 200 ms, so it blocks until the current summary send
                // completes.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço para Envio de Resumo dos Movimentos [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, NotificarMovimentosPorEmail);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void NotificarMovimentosPorEmail()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            try
            {
                // Reads only settings rows whose EnviarResumoNfe field equals true.
                var settings = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.EnviarResumoNfe, true));
                if (!settings.Any())
                {
                    Log.InfoFormat("Não foi habilitado para enviar o Resumo das movimentações");
                    GC.Collect(0);
                    _ultimaExecucao = DateTime.Now;
                    // This path ends the pass early and records the time only in _ultimaExecucao,
                    // not on the definition. It then calls ProcessoDoServico.Parar for this
                    // service with byStop false.
                    ProcessoDoServico.Parar(DefinicaoDeServico.NomeDoServico, byStop: false);
                    return;
                }

                // Server time, not local time, is the reference both for the due check and for the
                // summary period.
                var dataAtual = DataBaseAdapter.GetServerDate();

                var horaDeExecutar = false;

                foreach (var setting in settings)
                {
                    // Evaluated before the cancellation check, so a stop request found here leaves
                    // this company unsent even if it was due.
                    VerificaHoraParaEnviarEmail(dataAtual, setting.UltimoResumoNfe, ref horaDeExecutar);

                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parada de serviço");
                        break;
                    }

                    if (horaDeExecutar)
                    {
                        // The start and end dates are the same, so the summary covers only the
                        // server's current calendar day.
                        _servicoDoResumoNfe.EnviarResumoNfe(setting, dataAtual.Date, dataAtual.Date);
                    }
                }

                GC.Collect(0);
                DefinicaoDeServico.UltimaExecucao = DateTime.Now;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Sets the flag to true only when the last summary is earlier than exactly one day before
        /// the server time. Example: at server time D 10:00 the cutoff is D-1 10:00. A last summary
        /// at D-1 09:30 is earlier, so the flag becomes true. One at D-1 10:00 or later, or any
        /// time on day D, gives false. The flag is overwritten on every call, so its incoming value
        /// never matters.
        /// </summary>
        private void VerificaHoraParaEnviarEmail(DateTime dataAtual, DateTime ultimoEnvioResumo, ref bool horaDeExecutar)
        {
            var dataAnterior = dataAtual.AddDays(-1);
            // This is the cutoff's time of day, which equals the current time of day.
            var horaAtual = dataAnterior.TimeOfDay;

            if (ultimoEnvioResumo.Date > dataAnterior.Date || (dataAnterior.Date == ultimoEnvioResumo.Date && ultimoEnvioResumo.TimeOfDay >= horaAtual))
            {
                horaDeExecutar = false;
                return;
            }

            horaDeExecutar = true;
        }

        /// <summary>
        /// Static because it only uses the static definition. A reading equal to the limit still
        /// allows the pass.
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

            this.ServiceName = "ServicoDoWindowsParaResumoDeMovimento";
        }
    }
}
