/*
 * Runs as a Windows service that repeatedly downloads CT-e distribution documents by NSU on a
 * background worker, for each receiving entity enabled for it. OnStart launches the worker, whose
 * DoWork hands ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente, and OnStop requests
 * cancellation and polls until the worker ends. Each pass is gated by the run interval, a memory
 * limit and the manual-consultation setting. Each entity is then gated by two time windows before
 * its download runs inside a ConnTrans that is committed only on success. _ultimaExecucao is read
 * by the interval gate and stamped at the end of a pass and after a download that threw.
 */
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.Service.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.DI.Sbo;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    class ServicoDeDownloadCtePorNsu : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeDownloadCtePorNsu");
        /// <summary>
        /// Describes this service: the Windows service name that the constructor assigns to
        /// ServiceName, the class type, the command-line switch, the display name and the name of
        /// the monitor service it depends on.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneDfeCteNsu",
            ClasseDoServico = typeof(ServicoDeDownloadCtePorNsu),
            Commando = "--nsu_cte_dow",
            NomeDeExibicao = "InvoiceOne DF-e [Serviço de Download de CT-e por NSU]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components;
        /// <summary>
        /// Cancellation support is required here, because OnStop calls CancelAsync and the
        /// per-entity loop polls CancellationPending to leave early.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker
        { WorkerSupportsCancellation = true };
        private readonly ServicoDistribuicaoDfeNfe _servicoDistribuicao = new ServicoDistribuicaoDfeNfe();
        private readonly ServicoDistribuicaoDfeCte _servicoDistribuicaoCte = new ServicoDistribuicaoDfeCte();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        /// <summary>
        /// End time of the last pass, or of a download that threw. It is DateTime.MinValue until
        /// the first stamp and is handed to EhHoraDeExecutar to decide whether a new pass may
        /// start.
        /// </summary>
        private DateTime _ultimaExecucao;

        public ServicoDeDownloadCtePorNsu()
        {
            // InitializeComponent assigns its own ServiceName, which the next line overwrites, so
            // the name from DefinicaoDeServico is the one in effect.
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de dowload de CT-e por NSU [Completed]");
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
                // RunWorkerAsync returns at once. Any exception it raises, for instance when the
                // worker is already busy, is logged, and base.OnStart is still called.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de dowload de CT-e por NSU [INICIADO]");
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
                // The loop itself runs inside ExecutarInfinitamente, which receives the worker and
                // ExecutarEnvioDeNota. An exception escaping it is logged here, after which DoWork
                // returns and RunWorkerCompleted logs completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarEnvioDeNota, null);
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
                Log.Info("Serviço de dowload de CT-e por NSU [PARANDO]");
                // CancelAsync only raises CancellationPending. The do-while then sleeps at least
                // one 200 ms step and keeps polling until IsBusy is false, so OnStop blocks until
                // DoWork has returned.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de dowload de CT-e  por NSU [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarEnvioDeNota()
        {
            // A pass does work only when EhHoraDeExecutar accepts the configured interval against
            // _ultimaExecucao.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao))
                return;

            // Over the memory limit, the pass returns without stamping _ultimaExecucao, so the
            // interval gate stays open and the next call tests consumption again.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var generalSetting = GeneralSetting.GetSettingCurrent();

            // With manual CT-e consultation switched on, no download happens, yet the pass still
            // collects and stamps _ultimaExecucao below, which restarts the interval.
            if (!generalSetting.ConsultaCteSefazManual)
            {
                // Only entities with SefazCteEnabled are kept; an empty list makes the per-entity
                // loop a no-op.
                var receiptsSetting = _servicoDeRecebimento.ObterEntidadesConfiguradas(0)
                    .Where(c => c.SefazCteEnabled)
                    .ToList();

                InicioDeDownloadCtePorNsu(receiptsSetting);
            }

            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// True while fewer than tempoDeConsulta seconds have elapsed since ultimaConsulta. For
        /// example, with a last query at 10:00:00 and 300 s configured, it is true at 10:04:00 (240
        /// s) and false from 10:05:00 (300 s), because the inner test is &gt;=.
        /// </summary>
        private bool AindaNaoPassouOTempoConfigurado(DateTime ultimaConsulta, long tempoDeConsulta)
        {
            return !(DateTime.Now.Subtract(ultimaConsulta).TotalSeconds >= tempoDeConsulta);
        }

        /// <summary>
        /// True while less than 60 minutes have passed since dataDoUltimoDocumento: from 10:00 it
        /// gives true at 10:45 (45 min) and false at 11:05 (65 min). If the subtraction throws, the
        /// error is logged and true is returned, so the entity waits this pass.
        /// </summary>
        private bool AguardarTempoPorDocNaoEncontrado(DateTime dataDoUltimoDocumento)
        {
            try
            {
                var dataAtual = DateTime.Now;
                var difMinutos = dataAtual.Subtract(dataDoUltimoDocumento);
                return difMinutos.TotalMinutes < 60;
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao consultar data para consulta! Erro: " + ex.Message);
                return true;
            }
        }

        private void InicioDeDownloadNfePorNsu(ReceiptSetting recepitSetting)
        {
            try
            {
                var retornoDaConsultaDfe = _servicoDistribuicao.DownloadDeEventosPorNsu(recepitSetting);

                if (retornoDaConsultaDfe.Erro)
                {
                    Log.Error("Erro: [" + retornoDaConsultaDfe.Menssagem + "]" + "\n" +
                      "NSU: " + recepitSetting.CodigoNsu);
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao realizar consulta por NSU", ex);
            }
        }

        private void InicioDeDownloadCtePorNsu(List<ReceiptSetting> todasAsConfiguracoes)
        {
            foreach (var receiptSetting in todasAsConfiguracoes)
            {
                // Cancellation is checked once per entity, before any gating, so a stop request
                // lets the download in progress finish but starts no new one.
                if (_backgroundWorker.CancellationPending)
                {
                    return;
                }

                // The 60-minute wait after DataDoUltimoDocCte takes precedence over the configured
                // per-entity interval, and the download runs only when neither wait applies.
                // Waiting is logged only for entities with InformarLogDfe set.
                if (AguardarTempoPorDocNaoEncontrado(receiptSetting.DataDoUltimoDocCte))
                {
                    if (receiptSetting.InformarLogDfe)
                        Log.Debug("Aguardando tempo limite de consulta para CT-e na SEFAZ." + "\n" +
                            "Devido ao retorno: [137 - Nenhum documento encontrado]");
                }
                else if (AindaNaoPassouOTempoConfigurado(receiptSetting.UltimaConsultaCtePorNsu, receiptSetting.TempoDeConsultaCtePorNsu))
                {
                    if (receiptSetting.InformarLogDfe)
                        Log.Debug("Aguardando tempo limite de consulta configurado para CT-e na SEFAZ.");
                }
                else
                {
                    InicioDeDownloadCtePorNsu(receiptSetting);
                }
            }
        }

        private void InicioDeDownloadCtePorNsu(ReceiptSetting recepitSetting)
        {
            // The download shares one ConnTrans. Commit is reached only when the call neither
            // reported Erro nor threw; in both of those cases the using block is left without
            // committing.
            using (var trans = new ConnTrans())
            {
                try
                {
                    var retornoDaConsultaDfe = _servicoDistribuicaoCte.DownloadDeEventosPorNsu(recepitSetting);

                    if (retornoDaConsultaDfe.Erro)
                    {
                        Log.Error("Erro: [" + retornoDaConsultaDfe.Menssagem + "]" + "\n" +
                            "NSU: " + recepitSetting.CodigoNsuCte);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A throw is logged, followed by a generation-0 collection and a stamp of
                    // _ultimaExecucao, then the method returns. The caller's foreach goes on with
                    // the next entity.
                    Log.Fatal("Erro ao realizar consulta por NSU", ex);
                    GC.Collect(0);
                    _ultimaExecucao = DateTime.Now;
                    return;
                }

                trans.Commit();
            }
        }

        #region Monitor

        /// <summary>
        /// Converts the configured limit to long, refreshes the recorded consumption for this
        /// service name and compares strictly. With a limit of 500, a reading of 500 lets the pass
        /// run and 501 blocks it.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumoMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > consumoMemoria;
        }

        #endregion

        /// <summary>
        /// Releases the components container created in InitializeComponent before the base
        /// ServiceBase cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases; the ServiceName set here is replaced by the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "ServicoDeDownloadCtePorNsu";
        }
    }
}
