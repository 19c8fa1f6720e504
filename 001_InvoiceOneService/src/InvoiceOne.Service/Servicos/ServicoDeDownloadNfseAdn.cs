/*
 * Runs as a Windows service that repeatedly downloads NFS-e documents by NSU on a background
 * worker, through ServicoDistribuicaoDfeNfse, for each receiving entity flagged HabilitarNftsAdn.
 * OnStart launches the worker, whose DoWork hands ExecutarConsultaPorAdn to
 * ProcessoDoServico.ExecutarInfinitamente, and OnStop requests cancellation and polls until the
 * worker ends. Each pass is gated by the run interval, a memory limit and two general settings.
 * Entities are then processed one at a time with no per-entity timing, and a failure on one is
 * logged without stopping the rest. _ultimaExecucao, read by the interval gate, is stamped when a
 * pass gets past the memory check and after any download that threw.
 */
using System;
using System.Collections.Generic;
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
    class ServicoDeDownloadNfseAdnPorNsu : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeDownloadNfseAdnPorNsu");
        /// <summary>
        /// Describes this service: its Windows service name (also assigned to ServiceName), class
        /// type, command-line switch, display name and the monitor service it depends on.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneDfeNfseAdnNsu",
            ClasseDoServico = typeof(ServicoDeDownloadNfseAdnPorNsu),
            Commando = "--nsu_nfse_adn_dow",
            NomeDeExibicao = "InvoiceOne DF-e [Serviço de Download de NFS-e por NSU]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components;
        /// <summary>
        /// OnStop's CancelAsync only has effect because cancellation is enabled here;
        /// InicioDeDownloadPorNsu polls CancellationPending between entities.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker
        { WorkerSupportsCancellation = true };
        private readonly ServicoDistribuicaoDfeNfse _servicoDistribuicaoDfeNfse = new ServicoDistribuicaoDfeNfse();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        /// <summary>
        /// End time of the last pass. It stays DateTime.MinValue until the first stamp and is read
        /// by EhHoraDeExecutar.
        /// </summary>
        private DateTime _ultimaExecucao;

        public ServicoDeDownloadNfseAdnPorNsu()
        {
            // The ServiceName from InitializeComponent is overwritten on the next line, so the
            // name from DefinicaoDeServico is the effective one.
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de download de NFS-e por NSU [Completed]");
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
                // An exception from RunWorkerAsync is logged, and base.OnStart is still called.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de download de NFS-e por NSU [INICIADO]");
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
                // ExecutarInfinitamente drives the loop with the worker and
                // ExecutarConsultaPorAdn. Whatever escapes it is logged, after which
                // RunWorkerCompleted logs completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarConsultaPorAdn, null);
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
                Log.Info("Serviço de download de NFS-e por NSU [PARANDO]");
                // CancelAsync only sets CancellationPending. The do-while sleeps at least once for
                // 200 ms and keeps polling until IsBusy is false, so OnStop returns only after
                // DoWork has ended.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de download de NFS-e por NSU [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarConsultaPorAdn()
        {
            // No work happens unless EhHoraDeExecutar accepts the configured interval against
            // _ultimaExecucao.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao))
                return;

            // Over the memory limit, the pass returns before stamping _ultimaExecucao, so the next
            // call tests consumption again.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var generalSetting = GeneralSetting.GetSettingCurrent();

            // True when ADN import is off or manual ADN consultation is on. Import true with
            // manual false gives false and the pass continues. Every other combination ends the
            // pass, though _ultimaExecucao is still stamped so the interval restarts.
            var nohabilitado = !generalSetting.HabilitarImportacaoDeNfseAdn || generalSetting.HabilitarConsultaManualDeNfseAdn;
                
            if (nohabilitado)
            {
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            // Entities not flagged HabilitarNftsAdn are dropped. With none left, the download loop
            // is skipped but the pass is still stamped.
            var receiptsSetting = _servicoDeRecebimento.ObterEntidadesConfiguradas(0)
                .Where(c => c.HabilitarNftsAdn).ToList();

            if (receiptsSetting.Any())
            {
                InicioDeDownloadPorNsu(receiptsSetting);
            }

            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        private void InicioDeDownloadPorNsu(List<ReceiptSetting> todasAsConfiguracoes)
        {
            foreach (var configuracao in todasAsConfiguracoes)
            {
                // Checked before each entity, so a stop request lets the running download finish
                // and logs why the remaining entities were skipped.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado serviço de download por NSU por que há um cancelamento.");
                    return;
                }

                InicioDeDownloadNfePorNsu(configuracao);
            }
        }

        private bool AindaNaoPassouOTempoConfigurado(DateTime ultimaConsulta, long tempoDeConsulta)
        {
            return !(DateTime.Now.Subtract(ultimaConsulta).TotalSeconds >= tempoDeConsulta);
        }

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

        /// <summary>
        /// No ConnTrans is opened here and no time window is checked before calling
        /// DownloadDeEventosNfse; every flagged entity is queried on each pass.
        /// </summary>
        private void InicioDeDownloadNfePorNsu(ReceiptSetting receiptSetting)
        {
            try
            {
                Log.Info("Iniciando download de NFSe por NSU");

                var retornoDaConsultaDfe = _servicoDistribuicaoDfeNfse.DownloadDeEventosNfse(receiptSetting);

                Log.Info("Processo de download por NSU concluído");

                // A reported Erro is only logged together with the entity's CodigoNsu, and the
                // caller continues with the next entity.
                if (retornoDaConsultaDfe.Erro)
                {
                    Log.Error("Erro: [" + retornoDaConsultaDfe.Menssagem + "]" + "\n" +
                      "NSU: " + receiptSetting.CodigoNsu);
                }
            }
            catch (Exception ex)
            {
                // The exception is caught here, so the caller's foreach goes on to the next
                // entity. _ultimaExecucao is stamped as well, after a generation-0 collection.
                Log.Fatal("Erro ao realizar consulta por NSU", ex);
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
            }
        }

        #region Monitor

        /// <summary>
        /// Converts the configured limit to long, refreshes consumption for this service name and
        /// compares strictly, so a reading equal to the limit still lets the pass run.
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
            ServiceName = "ServicoDeDownloadNfseAdnPorNsu";
        }
    }
}
