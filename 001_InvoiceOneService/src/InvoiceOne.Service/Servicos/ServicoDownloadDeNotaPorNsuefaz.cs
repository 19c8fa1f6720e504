/*
 * Runs as a Windows service that periodically downloads NF-e documents by NSU for each receipt
 * setting that has SefazEnabled. OnStart launches a BackgroundWorker whose DoWork hands
 * ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente. Before loading entities, each
 * pass checks the execution interval, memory use and the manual-query setting. For each eligible
 * entity, InicioDeDownloadPorNsu applies two waits before calling the distribution service: one
 * hour after the last document date, and the entity's own interval in seconds. OnStop requests
 * cancellation, which the entity loop checks, and blocks until the worker is no longer busy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    #region DownLoadPorNSU

    internal class ServicoDeDownloadNfePorNsu : ServiceBase
    {
        #region PROPRIEDADES

        /// <summary>
        /// Time the last pass finished, or was cut short by manual mode or an exception. It starts
        /// as DateTime.MinValue and is passed to EhHoraDeExecutar to decide whether a new pass is
        /// due.
        /// </summary>
        private DateTime _ultimaExecucao;

        private static readonly ILog Log = LogFactory.GetLog("ServicoDeDownloadNfePorNsu");

        /// <summary>
        /// Registration data for this service. Its service name is also the key for memory tracking
        /// and for the worker loop, and it names the monitor service as its dependency.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneDfeNfeNsu",
            ClasseDoServico = typeof(ServicoDeDownloadNfePorNsu),
            Commando = "--nsu_nfe_dow",
            NomeDeExibicao = "InvoiceOne DF-e [Serviço de Download de NF-e por NSU]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        #endregion

        #region Fields

        private IContainer components;
        /// <summary>
        /// Must stay true: CancelAsync in OnStop throws InvalidOperationException otherwise, and
        /// the entity loop relies on CancellationPending.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ServicoDistribuicaoDfeNfe _servicoDistribuicao = new ServicoDistribuicaoDfeNfe();
        private readonly ServicoDistribuicaoDfeCte _servicoDistribuicaoCte = new ServicoDistribuicaoDfeCte();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();

        #endregion

        #region Construtores

        public ServicoDeDownloadNfePorNsu()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the name from DefinicaoDeServico replaces the one
            // set there.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de dowload de NF-e por NSU [Completed]");
            }
            catch (Exception exception)
            {
                Log.Fatal("ERROR", exception);
            }
        }
        protected override void OnStart(string[] args)
        {
            try
            {
                // RunWorkerAsync throws InvalidOperationException if the worker is already busy.
                // That case is caught and logged below, and base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de dowload de NF-e por NSU [INICIADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao iniciar serviço", exception);
            }
            base.OnStart(args);
        }
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An exception escaping the loop is logged here and DoWork returns normally, so
                // the worker completes and RunWorkerCompleted logs the completed message.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarEnvioDeNota);
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao executar os processos", exception);
            }
        }
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de dowload de NF-e por NSU [PARANDO]");
                // CancelAsync only sets CancellationPending. The loop below polls every 200 ms
                // until the worker has left DoWork, so OnStop blocks for as long as the current
                // entity download takes.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de dowload de NF-e por NSU [PARADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao parar o serviço", exception);
            }
            base.OnStop();
        }

        #endregion

        #region METODOS

        private void ExecutarEnvioDeNota()
        {
            // Returning here leaves _ultimaExecucao untouched, so the interval check runs again on
            // the next call.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            // Over the memory limit the pass is skipped without stamping the time, so it is
            // retried on the next call rather than after a full interval.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var settingCurrent = GeneralSetting.GetSettingCurrent();

            // In manual query mode nothing is downloaded, but the time is still stamped so the
            // next check waits a full interval.
            if (settingCurrent.ConsultaNfeSefazManual)
            {
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            var entidades = _servicoDeRecebimento.ObterEntidadesConfiguradas(0);


            // Only entities with SefazEnabled are processed. An empty result skips the download
            // but still stamps the time.
            var configs = entidades.Where(c => c.SefazEnabled).ToList();

            if (configs.Any())
                InicioDeDownloadPorNsu(configs);
            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }
        private void InicioDeDownloadPorNsu(System.Collections.Generic.List<ReceiptSetting> todasAsConfiguracoes)
        {
            foreach (var configuracao in todasAsConfiguracoes)
            {
                // Checked before each entity; returning leaves the remaining entities for a later
                // pass.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado serviço de dowload por Nsu por que há um cancelamento.");
                    return;
                }

                // The one-hour wait after the last document date takes precedence over the
                // configured interval. Either wait skips only this entity.
                if (AguardarTempoPorDocNaoEncontrado(configuracao.DataDoUltimoDocNfe))
                {
                    if (configuracao.InformarLogDfe)
                        Log.Debug($"Aguardando tempo limite de consulta para NF-e na SEFAZ.\nDevido ao retorno: [137 - Nenhum documento encontrado]");
                }
                else if (AindaNaoPassouOTempoConfigurado(configuracao.UltimaConsultaNfePorNsu, configuracao.TempoDeConsultaNfePorNsu))
                {
                    if (configuracao.InformarLogDfe)
                        Log.Debug($"Aguardando tempo limite de consulta configurado para NF-e na SEFAZ.");
                }
                else
                {
                    InicioDeDownloadNfePorNsu(configuracao);
                }
            }
        }
        /// <summary>
        /// True while fewer than tempoDeConsulta seconds have passed. Example: last query at
        /// 10:00:00, interval 300, now 10:04:00 gives 240 &lt; 300, so the entity is skipped.
        /// </summary>
        private bool AindaNaoPassouOTempoConfigurado(DateTime ultimaConsulta, long tempoDeConsulta)
        {
            var diferenca = DateTime.Now.Subtract(ultimaConsulta).TotalSeconds;

            return diferenca < tempoDeConsulta;
        }
        /// <summary>
        /// True while less than 60 minutes have passed since the given date, so the entity is held
        /// back. A future date gives a negative span and also returns true. Any exception is logged
        /// and returns true, skipping the entity.
        /// </summary>
        private bool AguardarTempoPorDocNaoEncontrado(DateTime dataDoUltimoDocumento)
        {
            try
            {
                var dataAtual = DateTime.Now;
                var tempo = dataAtual.Subtract(dataDoUltimoDocumento);

                return tempo.TotalMinutes < 60;
            }
            catch (Exception e)
            {
                Log.Error("Erro ao consultar data para consulta! Erro: " + e.Message);
                return true;
            }
        }

        /// <summary>
        /// Errors reported in the result are logged with the entity's NSU code. Exceptions are
        /// caught so one failing entity does not stop the loop over the rest, and they also stamp
        /// _ultimaExecucao.
        /// </summary>
        private void InicioDeDownloadNfePorNsu(ReceiptSetting recepitSetting)
        {
            try
            {
                var retorno = _servicoDistribuicao.DownloadDeEventosPorNsu(recepitSetting);
                if (retorno.Erro)
                {
                    Log.Error("Erro: [" + retorno.Menssagem + "]\nNSU: " + recepitSetting.CodigoNsu);
                }
            }
            catch (Exception e)
            {
                Log.Fatal("Erro ao realizar consulta por NSU", e);
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
            }
        }

        /// <summary>
        /// Refreshes this service's recorded consumption by service name, then compares it with the
        /// configured limit. Only strictly greater counts as reached, so a value equal to the limit
        /// lets the pass run.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var limiteConsumoDeMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return consumoAtual > limiteConsumoDeMemoria;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDeDownloadNfePorNsu";
        }

        #endregion
    }
    #endregion
}
