/*
 * Runs as a Windows service that uses a background worker to keep sending NF-e batches from
 * authorization queue 01 to SEFAZ. OnStart starts the worker, and DoWork hands ExecutarEnvioDeNota
 * and this service's definition to ProcessoDoServico.ExecutarInfinitamente. OnStop requests
 * cancellation and blocks until the worker is idle. Each pass checks memory consumption first.
 * ServiceConfig.BalancearEnvio then decides whether batches are queried by queue and status, or
 * fetched already reserved for this service name. Every batch that enters the send block is
 * released in a finally block.
 */
using System;
using System.Collections.Generic;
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
    internal class ServicoDoWindowsDeEnvioDeNfe1 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDoWindowsDeEnvioDeNfe1>();

        /// <summary>
        /// Static definition shared by every instance; ExecutarEnvioDeNota writes UltimaExecucao on
        /// it after each pass, and the dependency is the monitor service's name.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeEnvioAutFila1",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeNfe1),
            Commando = "--send1_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de Notas - 01]",
            NomeDeUsuario = "Envio de Notas - Fila 01",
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
        /// Statuses a batch must have to be sent; the array goes to the queue query and is checked
        /// again per batch. Process fills both the first and last slot, so five distinct statuses
        /// are accepted.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio = new ProcessStatusEnum[6]
        {
            ProcessStatusEnum.Process,
            ProcessStatusEnum.AwaitingRetransmission,
            ProcessStatusEnum.Retransmitted,
            ProcessStatusEnum.ChargeBackRequest,
            ProcessStatusEnum.AwaitingChargeBackRetransmission,
            ProcessStatusEnum.Process
        };

        private IContainer components;

        public ServicoDoWindowsDeEnvioDeNfe1()
        {
            // InitializeComponent sets ServiceName to the class name, so it must run before the
            // next line replaces that with the definition's NomeDoServico.
            InitializeComponent();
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

        private void _backgroundWorker_RunWorkerCompleted(
          object sender,
          RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de notas 01 [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar", ex);
            }
        }

        /// <summary>
        /// Lets a debug host run the start path directly; it only calls OnStart.
        /// </summary>
        public void StartDebug(params string[] args) => OnStart(args);

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de envio de notas 01 [INICIANDO]");
                // RunWorkerAsync returns at once, so startup does not wait on the send loop; if it
                // throws, the error is logged and base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envio de notas 01 [INICIADO]");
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
                Log.Info("Serviço de envio de notas 01 [PARANDO]");
                // CancelAsync only sets CancellationPending; polling IsBusy every 200 ms makes
                // OnStop return only after DoWork has returned. A send already in progress
                // finishes first, because cancellation is checked only before each batch.
                this._backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (this._backgroundWorker.IsBusy);
                Log.Info("Serviço de envio de notas 01 [PARADO]");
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
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, ServicoDoWindowsDeEnvioDeNfe1.DefinicaoDeServico, new Action(ExecutarEnvioDeNota));
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void ExecutarEnvioDeNota()
        {
            // Over the limit, the pass does nothing and UltimaExecucao is not updated.
            if (this.AtingiuConsumo())
                Log.DebugFormat("Aguardando análise do consumo de memória");
            else
            {
                bool balancearEnvio = ServiceConfig.BalancearEnvio;
                // Without balancing, each batch is reserved in the loop below; with balancing,
                // ObterEReservarDocumentos returns them already reserved, and the loop must
                // release each one.
                List<Process> processesForSend = !balancearEnvio ? _processService.ObterPorFilas(FilaDeAutorizacaoNfeEnum.Fila01, StatusDeEnvio) : _servicoAuxiliar.ObterEReservarDocumentos(ServiceName, FilaDeAutorizacaoNfeEnum.Fila01.To<int>());
                // A null list ends the pass without stamping UltimaExecucao, while an empty list
                // falls through and stamps it.
                if (processesForSend == null)
                    return;
                if (processesForSend.Any())
                    processesForSend = processesForSend.Where(p => !p.NaoEnviarAutomaticamente).ToList();
                if (processesForSend.Any())
                    Log.DebugFormat("Quantidade de notas à enviar [{0}].", processesForSend.Count);
                foreach (var process in processesForSend)
                {
                    // CancellationPending stays set, so in balanced mode every remaining batch
                    // lands here and is released unsent; in the other mode nothing further is
                    // reserved, so the loop just stops.
                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parado envio por que há um cancelamento.");
                        if (balancearEnvio)
                        {
                            _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                            continue;
                        }
                        break;
                    }
                    // A null reservation means the batch is held elsewhere; skipping before the
                    // try keeps the finally from releasing a reservation this service does not
                    // hold.
                    if (!balancearEnvio && _servicoAuxiliar.ReservarDocumentoParaEnvio(process.BatchId) == null)
                    {
                        Log.Debug($"Documento {process.BatchId} já está em transmissão.");
                        continue;
                    }
                    try
                    {
                        SettingCompany settingCompany = _settingService.GetSettingByCompanyId(process.CompanyId);
                        // The balanced query never receives StatusDeEnvio, so on that path this is
                        // the only status filter.
                        if (StatusDeEnvio.Contains(process.StatusIdEnum))
                        {
                            Log.DebugFormat($"Enviano o Lote [{process.BatchId}]");
                            // Set before the limit check and the factory call so both see the flag
                            // on this settings object.
                            settingCompany.EnvioViaServico = true;
                            if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(process, settingCompany, InteracaoSefazEnum.Autorizacao))
                            {
                                Log.DebugFormat($"Documento [{process.KeyNfe}] atingiu o limite máximo de {settingCompany.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                                // This continue still runs the finally, so the reservation is
                                // released.
                                continue;
                            }
                            IServicoDeComunicacaoDaSefaz service = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingCompany);
                            if (balancearEnvio)
                                _servicoAuxiliar.AddHist(process.BatchId, ProcessStatusEnum.EmTransmissao, "Documento alocado para transmissão.\n" + ServiceName);
                            SettingCompany company = settingCompany;
                            service.EnvioParaSefaz(process.BatchId, company);
                        }
                        else
                            Log.DebugFormat($"Lote {process.BatchId} não possui Status de envio.");
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Houve um erro ao tentar processar o Lote {process.BatchId}", ex);
                        continue;
                    }
                    finally
                    {
                        // Runs on every path through the try, including skips and errors, so the
                        // batch is released before the next one.
                        _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                    }
                }
                // Also reached after a cancellation break, so this stamps the end of the pass, not
                // the end of a full list.
                DefinicaoDeServico.UltimaExecucao = DateTime.Now;
            }
        }

        private bool AtingiuConsumo()
        {
            // The comparison is strictly greater than: with a limit of 500, a measured 500 still
            // runs the pass and 501 waits. Consumption is refreshed before it is read.
            long limiteConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe1.DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe1.DefinicaoDeServico.NomeDoServico) > limiteConsumo;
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
            this.ServiceName = "ServicoDoWindowsDeEnvioDeNfe1";
        }
    }
}
