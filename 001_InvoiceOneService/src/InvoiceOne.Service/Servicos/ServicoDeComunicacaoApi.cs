/*
 * Runs as a Windows service that repeatedly takes NF-e batches from authorization queue Fila00 and
 * sends each one through a SEFAZ communication service built for its company. OnStart launches a
 * BackgroundWorker whose DoWork hands ExecutarEnvioDeNota, the worker and the static definition to
 * ProcessoDoServico.ExecutarInfinitamente. OnStop sets the cancellation flag and blocks until the
 * worker is idle. Each pass skips itself when the service's measured consumption is over the
 * configured limit. Otherwise it fetches batches, either reserved up front (balanced mode) or
 * reserved one at a time, and calls DesalocarDocumento for each handled batch in a finally block.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeComunicacaoApi : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDeComunicacaoApi));
        /// <summary>
        /// The same static object is passed to ExecutarInfinitamente and gets UltimaExecucao after
        /// each completed pass. Its dependency name is read from InvoiceOneServiceMonitor's own
        /// definition.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxPlusNfeApiObj",
            ClasseDoServico = typeof(ServicoDeComunicacaoApi),
            Commando = "--api_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de Comunicação API]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly SettingService _settingService;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;
        private readonly BackgroundWorker _backgroundWorker;
        private readonly ProcessService _processService;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;
        /// <summary>
        /// Statuses a batch must have to be sent. In unbalanced mode they are the query filter, and
        /// in both modes they are checked again for each batch inside the send loop.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio;
        private System.ComponentModel.IContainer components;

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de notas Api Rest [Completed]");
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
                Log.Info("Serviço de envio de notas Api Rest [INICIANDO]");
                // Returns at once, because the sending loop runs on the worker thread. If the
                // worker is already busy, RunWorkerAsync throws, and the catch below logs it.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de envio de notas Api Rest [INICIADO]");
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
                Log.Info("Serviço de envio de notas Api Rest [PARANDO]");
                // CancelAsync only sets CancellationPending, which the send loop reads between
                // batches, so a send in progress finishes first. The do-while sleeps at least once
                // even when the worker is already idle.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de envio de notas Api Rest [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        public ServicoDeComunicacaoApi()
        {
            this.InitializeComponent();

            _settingService = new SettingService();
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            // Cancellation support is required by the CancelAsync call in OnStop; without it, that
            // call throws InvalidOperationException.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            StatusDeEnvio = new[] { ProcessStatusEnum.Process, ProcessStatusEnum.AwaitingRetransmission, ProcessStatusEnum.Retransmitted, ProcessStatusEnum.ChargeBackRequest, ProcessStatusEnum.AwaitingChargeBackRetransmission };
            // Must come after InitializeComponent, which sets ServiceName to the class name; this
            // line replaces it with the installed service name.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void ExecutarEnvioDeNota()
        {
            // A pass over the limit returns before any database access and leaves UltimaExecucao
            // unchanged.
            if (this.AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var balancearEnvio = ServiceConfig.BalancearEnvio;
            // In balanced mode, ObterEReservarDocumentos is given this service's name and queue 0,
            // and it returns batches already reserved. Otherwise, every Fila00 batch in
            // StatusDeEnvio is read and reserved one by one inside the loop.
            var processos = !balancearEnvio ? _processService.ObterPorFilas(FilaDeAutorizacaoNfeEnum.Fila00, StatusDeEnvio) : _servicoAuxiliar.ObterEReservarDocumentos(this.ServiceName, (int)FilaDeAutorizacaoNfeEnum.Fila00);
            // A null result ends the pass without stamping UltimaExecucao. An empty list skips the
            // loop but still counts as a completed pass.
            if (processos == null)
            {
                return;
            }

            if (processos.Any())
            {
                // ToList materialises the filtered result so that Count can be read for the log
                // below.
                processos = processos.Where(c => c.NaoEnviarAutomaticamente == false).ToList();
            }

            if (processos.Any())
            {
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processos.Count);
            }

            foreach (var processo in processos)
            {
                // Checked once per batch, so a stop request takes effect only after the current
                // send returns.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                // This skip sits before the try, so the finally does not call DesalocarDocumento
                // for a batch this instance failed to reserve.
                if (!balancearEnvio && null == _servicoAuxiliar.ReservarDocumentoParaEnvio(processo.BatchId))
                {
                    Log.Debug($"Documento {processo.BatchId} já está em transmissão.");
                    continue;
                }

                try
                {
                    var empresa = _settingService.GetSettingByCompanyId(processo.CompanyId);

                    // This check matters in balanced mode, where the fetched list was not filtered
                    // by StatusDeEnvio. Batches outside those statuses are only logged.
                    if (StatusDeEnvio.Contains(processo.StatusIdEnum))
                    {
                        Log.DebugFormat($"Enviano o Lote [{processo.BatchId}]");

                        empresa.EnvioViaServico = true;

                        // On false, continue still runs the finally, so the batch is released.
                        var dentroDoLimite = _servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(processo, empresa, InteracaoSefazEnum.Autorizacao);
                        if (dentroDoLimite == false)
                        {
                            Log.DebugFormat($"Documento [{processo.KeyNfe}] atingiu o limite máximo de {empresa.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            continue;
                        }

                        var servicoDeEnvio = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(empresa);

                        if (balancearEnvio)
                            _servicoAuxiliar.AddHist(processo.BatchId, ProcessStatusEnum.EmTransmissao, $"Documento alocado para transmissão.\n{ServiceName}");

                        servicoDeEnvio.EnvioParaSefaz(processo.BatchId, empresa);
                    }
                    else
                    {
                        Log.DebugFormat($"Lote {processo.BatchId} não possui Status de envio.");
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged for that batch only, and the loop moves on to the next.
                    Log.Error($@"Houve um erro ao tentar processar o Lote {processo.BatchId}", e);
                }
                finally
                {
                    // Runs for every batch that reached the try: sent, over the attempt limit,
                    // without a send status, or failed.
                    _servicoAuxiliar.DesalocarDocumento(processo.BatchId);
                }
            }

            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        private bool AtingiuConsumo()
        {
            // The consumption figure is refreshed for this service name before it is read. The
            // comparison is strict, so consumption equal to the limit still lets the pass run.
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

        /// <summary>
        /// The ServiceName set here is overwritten in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = nameof(ServicoDeComunicacaoApi);
        }
    }
}
