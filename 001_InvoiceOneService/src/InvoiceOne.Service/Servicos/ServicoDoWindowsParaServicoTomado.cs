/*
 * Runs a Windows service that, once per server day for each receipt setting with HabilitarNfts
 * enabled, starts a new integration through ServicoDaApiNotaTomada.NovaIntegracao for the previous
 * day. OnStart starts a background worker whose DoWork hands IniciarIntegracaoServicoTomado to
 * ProcessoDoServico.ExecutarInfinitamente. Each pass checks the interval and the memory limit,
 * then builds query parameters per setting in ObterParametros. On success it records the server
 * time through ServicoDeInfraNotaTomada, so that setting is skipped for the rest of that day.
 * Failures are collected and thrown together at the end of the pass.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Importers.NfseWeb;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.DI;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    public class ServicoDoWindowsParaServicoTomado : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsParaServicoTomado));

        /// <summary>
        /// NomeDoServico serves as ServiceName, as the loop name for ExecutarInfinitamente and as
        /// the key for the memory readings in AtingiuConsumo.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxOneIntNfstApi",
            ClasseDoServico = typeof(ServicoDoWindowsParaServicoTomado),
            Commando = "--servicotomado_api",
            NomeDeExibicao = "InvoiceOne [Serviços Tomados NFST-e]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components = null;

        /// <summary>
        /// Records the date of each setting's last successful integration, which ObterParametros
        /// reads back through UltimaIntegracaoNfst.
        /// </summary>
        private readonly DI.Importers.NfseWeb.ServicoDeInfraNotaTomada _servicoIntegracao = new DI.Importers.NfseWeb.ServicoDeInfraNotaTomada();
        private readonly ServicoDaApiNotaTomada _servicoDaApiNotaTomada = new ServicoDaApiNotaTomada();

        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Holds the finish time of the last pass and is passed with TempoExecucaoServico to
        /// EhHoraDeExecutar.
        /// </summary>
        private DateTime _ultimaExecucao;

        public ServicoDoWindowsParaServicoTomado()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so this name replaces the placeholder set there.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço para Serviço Tomado [Completed]");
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
                Log.Info("Serviço para Serviço Tomado [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço para Serviço Tomado [INICIADO]");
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
                Log.Info("Serviço para Serviço Tomado [PARANDO]");
                // OnStop blocks, polling every 200 ms, until DoWork has exited; cancellation is
                // only noticed between settings in IniciarIntegracaoServicoTomado.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço para Serviço Tomado [PARADO]");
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
                // An exception that escapes the loop, including the AggregateException thrown
                // below if ExecutarInfinitamente lets it through, is logged here and ends DoWork.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, IniciarIntegracaoServicoTomado);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void IniciarIntegracaoServicoTomado()
        {
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Loads every setting with HabilitarNfts enabled; ObterParametros applies the
            // once-per-day filter later.
            var settingsIntegration = DBInvOne.GetAll<DI.Importers.ReceiptSetting>()
                .Where(c => c.HabilitarNfts)
                .ToList();

            if (!settingsIntegration.Any())
            {
                Log.InfoFormat($"Não existe entidade configrada para integração NFS-e.");
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            // Collects failures so that one failing setting does not stop the others in the same
            // pass.
            var exceptions = new System.Collections.Generic.List<Exception>();
            // One server time drives both the once-per-day check and the queried day for every
            // setting in this pass.
            var dataHoraCorrente = DataBaseAdapter.GetServerDate();
            var dataHoraNfst = ObterDataHoraNfst(dataHoraCorrente);

            foreach (var integracao in settingsIntegration)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                    break;
                }
                try
                {
                    var executar = false;
                    var parametros = ObterParametros(integracao, dataHoraCorrente, dataHoraNfst, out executar);

                    // When the setting was already integrated on this server day, executar is
                    // false and parametros is null, so the API call is skipped.
                    if (!executar) continue;

                    var resultado = _servicoDaApiNotaTomada.NovaIntegracao(parametros);

                    // Only a successful result stores dataHoraCorrente; a failed setting keeps its
                    // old date and qualifies again on the next pass the same day.
                    if (resultado.Sucesso)
                        _servicoIntegracao.AtualizarDataIntegracaoNfst(integracao, dataHoraCorrente);
                    else exceptions.Add(new Exception(resultado.Mensagem));
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            Log.InfoFormat($"Integração finalizada");

            // The timestamp is set before the throw so the interval still applies; the
            // AggregateException then leaves this method to the caller, ExecutarInfinitamente.
            if (exceptions.Any())
            {
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                throw new AggregateException(exceptions);
            }
            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        private ParametosDeConsultaNfst ObterParametros(DI.Importers.ReceiptSetting configuracao, DateTime dataHoraCorrente, DateTime dataNfst, out bool horaDeExecucao)
        {
            // Compares calendar dates only: a last integration at 08:00 with the server reading
            // 15:00 on the same day gives no run, and after midnight the dates differ, so the
            // setting qualifies again.
            if (configuracao.UltimaIntegracaoNfst.Date == dataHoraCorrente.Date)
            {
                horaDeExecucao = false;
                return null;
            }
            horaDeExecucao = true;

            var entidade = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(configuracao.EntityId, "Entidade");

            // Start and end are the same instant, one day before the server time; for example, day
            // D at 10:30 gives day D-1 at 10:30 for both.
            return new ParametosDeConsultaNfst
            {
                EntidadeId = entidade.ID,
                PeriodoInicio = dataNfst,
                PeriodoFim = dataNfst
            };
        }

        private DateTime ObterDataHoraNfst(DateTime dataHoraCorrente)
        {
            // AddDays keeps the time of day, so only the date moves back by one.
            return dataHoraCorrente.AddDays(-1);
        }

        private static bool AtingiuConsumo()
        {
            // A reading strictly above this limit stops the pass; an equal reading does not.
            long limiteDeConsumoDeMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            //fazer a atualização do consumo de memória
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return consumoAtual > limiteDeConsumoDeMemoria;
        }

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
            components = new Container();
            ServiceName = "ServicoDoWindowsParaServicoTomado";
        }
    }
}
