/*
 * Runs as a Windows service that uses a background worker to send NF-e batches from authorization
 * queue 02 to SEFAZ. OnStart starts the worker, DoWork gives ExecutarEnvioDeNota and this
 * service's definition to ProcessoDoServico.ExecutarInfinitamente, and OnStop cancels and waits
 * until the worker is idle. A pass does nothing when memory consumption is over the configured
 * limit. Otherwise ServiceConfig.BalancearEnvio decides whether batches are queried by queue and
 * status and reserved one at a time, or fetched already reserved for this service name. Each batch
 * that enters the send block is released in a finally block, and the pass ends by stamping
 * UltimaExecucao on the shared definition.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    internal class ServicoDoWindowsDeEnvioDeNfe2 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDoWindowsDeEnvioDeNfe2>();

        /// <summary>
        /// Static definition shared by all instances; ExecutarEnvioDeNota writes UltimaExecucao on
        /// it after each pass.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeEnvioAutFila2",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeNfe2),
            Commando = "--send2_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de Notas - 02]",
            NomeDeUsuario = "Envio de Notas - Fila 02",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
            ServicoDeAutorizacao = true
        };

        private readonly BackgroundWorker _backgroundWorker;
        private readonly SettingService _settingService;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;
        private readonly ProcessService _processService;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;

        /// <summary>
        /// Six distinct batch statuses; the array filters the queue query and is checked again for
        /// each batch before sending.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio = new ProcessStatusEnum[6]
        {
            ProcessStatusEnum.BatchAwaitingSend,
            ProcessStatusEnum.BatchAssignedForSending,
            ProcessStatusEnum.BatchAwaitingReceipt,
            ProcessStatusEnum.BatchReceived,
            ProcessStatusEnum.BatchInsufficientRequests,
            ProcessStatusEnum.BatchInAnalysis
        };

        private IContainer components;

        public ServicoDoWindowsDeEnvioDeNfe2()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets ServiceName to the class name; this line
            // replaces it with the definition's name.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _settingService = new SettingService();
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de notas 02 [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar", ex);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de envio de notas 02 [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envio de notas 02 [INICIADO]");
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
                Log.Info("Serviço de envio de notas 02 [PARANDO]");
                // CancelAsync only sets CancellationPending; the loop below sleeps at least once,
                // then polls IsBusy every 200 ms until DoWork has returned.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de envio de notas 02 [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }
            base.OnStop();
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, ServicoDoWindowsDeEnvioDeNfe2.DefinicaoDeServico, new Action(ExecutarEnvioDeNota));
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void ExecutarEnvioDeNota()
        {
            // Returning here skips the UltimaExecucao stamp at the end of the pass.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }
            var balancearEnvio = ServiceConfig.BalancearEnvio;
            // The queue query leaves reservation to the loop, while the balanced call returns
            // batches already reserved for this service name.
            var processesForSend = !balancearEnvio
                ? _processService.ObterPorFilas(FilaDeAutorizacaoNfeEnum.Fila02, StatusDeEnvio)
                : _servicoAuxiliar.ObterEReservarDocumentos(ServiceName, FilaDeAutorizacaoNfeEnum.Fila02.To<int>());
            // Null ends the pass without a stamp; an empty list reaches the end and stamps
            // UltimaExecucao.
            if (processesForSend == null)
                return;
            if (processesForSend.Any())
                processesForSend = processesForSend.Where(p => !p.NaoEnviarAutomaticamente).ToList();
            if (processesForSend.Any())
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processesForSend.Count);
            foreach (var process in processesForSend)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    if (balancearEnvio)
                    {
                        // no envio balanceado os documentos vieram reservados: libera este e os que restam
                        _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                        continue;
                    }
                    // Without balancing, no later batch was reserved yet, so stopping here leaves
                    // nothing held.
                    break;
                }
                // A null result means another sender holds the batch; skipping before the try
                // keeps the finally from releasing that reservation.
                if (!balancearEnvio && _servicoAuxiliar.ReservarDocumentoParaEnvio(process.BatchId) == null)
                {
                    Log.Debug($"Documento {process.BatchId} já está em transmissão.");
                    continue;
                }
                try
                {
                    var settingCompany = _settingService.GetSettingByCompanyId(process.CompanyId);
                    // This continue sits inside the try, so the finally still releases the batch;
                    // on the balanced path this is the only status filter, since that query gets
                    // no status list.
                    if (!StatusDeEnvio.Contains(process.StatusIdEnum))
                    {
                        Log.DebugFormat($"Lote {process.BatchId} não possui Status de envio.");
                        continue;
                    }
                    Log.DebugFormat($"Enviano o Lote [{process.BatchId}]");
                    // Set before the attempt check and the factory call so both receive it on this
                    // settings object.
                    settingCompany.EnvioViaServico = true;
                    if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(process, settingCompany, InteracaoSefazEnum.Autorizacao))
                    {
                        Log.DebugFormat($"Documento [{process.KeyNfe}] atingiu o limite máximo de {settingCompany.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        // Also passes through the finally, so a batch over its attempt limit is
                        // released.
                        continue;
                    }
                    var serviceOfCommunication = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingCompany);
                    if (balancearEnvio)
                        _servicoAuxiliar.AddHist(process.BatchId, ProcessStatusEnum.BatchAllocated, "Documento alocado para transmissão.\n" + ServiceName);
                    var company = settingCompany;
                    serviceOfCommunication.EnvioParaSefaz(process.BatchId, company);
                }
                catch (Exception ex)
                {
                    // Errors stay per batch: the loop moves on to the next one after logging.
                    Log.Error($"Houve um erro ao tentar processar o Lote {process.BatchId}", ex);
                }
                finally
                {
                    // Runs for every batch that passed reservation, whether it was sent, skipped
                    // or failed.
                    _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                }
            }
            // Also reached after a cancellation break, so the stamp marks the end of the pass, not
            // a full list.
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        private bool AtingiuConsumo()
        {
            long limiteConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe2.DefinicaoDeServico.NomeDoServico);
            // A strict greater-than: with a limit of 500, a measured 500 still sends and 501 waits
            // for the next pass.
            return ProcessoDoServico.ObterConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe2.DefinicaoDeServico.NomeDoServico) > limiteConsumo;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDoWindowsDeEnvioDeNfe2";
        }
    }
}
