/*
 * Runs a Windows service that, on a schedule, walks the NFST integration records in
 * EmProcessamento or AguardandoRetorno and calls ServicoDaApiNotaTomada for each one. OnStart
 * starts a BackgroundWorker whose DoWork passes IniciarIntegracao to
 * ProcessoDoServico.ExecutarInfinitamente. Each pass checks the schedule against _ultimaExecucao
 * and a memory limit, then fetches the records whose status is in StatusParaIntegracao. Records in
 * EmProcessamento get RegistrarConsulta and records in AguardandoRetorno get PedidoDeConsulta.
 * OnStop requests cancellation and waits until the worker is no longer busy.
 */
using InvoiceOne.DI.Importers.NfseWeb;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    public class ServicoDoWindowsParaServicoTomadoRetorno : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsParaServicoTomadoRetorno));

        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxOneIntNfstRetApi",
            ClasseDoServico = typeof(ServicoDoWindowsParaServicoTomadoRetorno),
            Commando = "--servicotomado_ret_api",
            NomeDeExibicao = "InvoiceOne [Serviços Tomados NFST-e (Retorno)]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components = null;

        private readonly DI.Importers.NfseWeb.ServicoDeInfraNotaTomada _servicoIntegracao = new DI.Importers.NfseWeb.ServicoDeInfraNotaTomada();
        private readonly ServicoDaApiNotaTomada _servicoDaApiNotaTomada = new ServicoDaApiNotaTomada();
        
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private DateTime _ultimaExecucao;

        /// <summary>
        /// Statuses that lead to RegistrarConsulta.
        /// </summary>
        public IntegracaoNfstStatusEnum[] StatusDeEnvio = new[] { IntegracaoNfstStatusEnum.EmProcessamento };

        /// <summary>
        /// Statuses that lead to PedidoDeConsulta.
        /// </summary>
        public IntegracaoNfstStatusEnum[] StatusDeRetorno = new[] { IntegracaoNfstStatusEnum.AguardandoRetorno };

        /// <summary>
        /// Union of the two arrays above, used as the fetch filter. A status added to either array
        /// must also be added here, or records in that status are never fetched.
        /// </summary>
        public IntegracaoNfstStatusEnum[] StatusParaIntegracao = new[] {
            IntegracaoNfstStatusEnum.AguardandoRetorno,
            IntegracaoNfstStatusEnum.EmProcessamento
        };

        public ServicoDoWindowsParaServicoTomadoRetorno()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so this name replaces the class name set there.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço para Serviço Tomado (Retorno) [Completed]");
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
                Log.Info("Serviço para Serviço Tomado (Retorno) [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço para Serviço Tomado (Retorno) [INICIADO]");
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
                Log.Info("Serviço para Serviço Tomado (Retorno) [PARANDO]");
                // CancelAsync only sets CancellationPending. IniciarIntegracao checks it before
                // each record and between that record's two API calls, so a call already running
                // completes.
                _backgroundWorker.CancelAsync();
                // Sleeps at least once, then polls every 200 ms until the worker is no longer
                // busy, so OnStop blocks until the current call returns.
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço para Serviço Tomado (Retorno) [PARADO]");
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
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, IniciarIntegracao);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void IniciarIntegracao()
        {
            // This early return and the memory check below do not update _ultimaExecucao, so the
            // next call tests both conditions again.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }
            //pegando as integrações a serem integradas
            var integracoes = _servicoIntegracao.ObterPorStatus(StatusParaIntegracao);

            // A null result and an empty result are handled the same way: the time is stamped, so
            // the next query waits a full interval.
            if (integracoes == null || !integracoes.Any())
            {
                Log.InfoFormat($"Não existe integração NFST.");
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            var exceptions = new System.Collections.Generic.List<Exception>();

            foreach (var integracao in integracoes)
            {
                if(_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                    break;
                }
                // A failure on one record is logged with its Id, and the loop moves on to the next
                // record instead of ending the pass.
                try
                {
                    // StatusDeEnvio and StatusDeRetorno share no value, so a record in
                    // EmProcessamento takes only this branch and one in AguardandoRetorno takes
                    // only the one below.
                    if (StatusDeEnvio.Contains(integracao.StatusIdEnum))
                    {
                        _servicoDaApiNotaTomada.RegistrarConsulta(integracao.Id);
                    }

                    // This second check lets a stop take effect between the two calls for the same
                    // record.
                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                        break;
                    }

                    if (StatusDeRetorno.Contains(integracao.StatusIdEnum))
                    {
                        _servicoDaApiNotaTomada.PedidoDeConsulta(integracao.Id);
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    Log.Fatal($"Erro ao processar integração {integracao.Id}", ex);
                }
            }

            // The time is stamped after the loop, including when the loop broke on cancellation.
            _ultimaExecucao = DateTime.Now;
            Log.InfoFormat($"Integração finalizada");
        }

        private bool AtingiuConsumo()
        {
            long limiteDeConsumoDeMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            //fazer a atualização do consumo de memória
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            // The usage is refreshed before it is read. The comparison is strict: with a limit of
            // 500, usage of 500 gives false and 501 gives true.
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
            ServiceName = "ServicoDoWindowsParaServicoTomadoRetorno";
        }
    }
}
