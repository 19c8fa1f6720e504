/*
 * Runs NF-e authorization queue 08 as a Windows service, driven by a BackgroundWorker that OnStart
 * launches and OnStop cancels and waits for. The worker's DoWork passes ExecutarEnvioDeNota as the
 * callback to ProcessoDoServico.ExecutarInfinitamente. A pass stops early when this service's
 * memory consumption exceeds ServiceConfig.LimiteDeConsumo. Otherwise it fetches queue 08's
 * documents, either straight from ProcessService or, in balanced mode, through
 * ServicoAuxiliarDoProcesso keyed by ServiceName. Each document that is reserved, in a sendable
 * status and under the attempt limit is sent to SEFAZ with its company's settings, and each
 * reserved document is released with DesalocarDocumento at the end.
 */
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

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    internal class ServicoDoWindowsDeEnvioDeNfe8 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDoWindowsDeEnvioDeNfe8>();
        /// <summary>
        /// Static definition shared by all instances. NomeDoServico becomes ServiceName and keys
        /// the memory lookup, ServicoDependencia refers to the monitor service, and UltimaExecucao
        /// is overwritten after each completed pass.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeEnvioAutFila8",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeNfe8),
            Commando = "--send8_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de Notas - 08]",
            NomeDeUsuario = "Envio de Notas - Fila 08",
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
        /// Sendable statuses: the non-balanced query is filtered by this array, and every document
        /// is checked against it again before sending.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio;
        private System.ComponentModel.IContainer components = null;

        public ServicoDoWindowsDeEnvioDeNfe8()
        {
            InitializeComponent();
            // Placed after InitializeComponent on purpose: the designer code sets the class name,
            // and this line replaces it with the configured service name.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            // Cancellation support is needed for OnStop's CancelAsync and for the loop's
            // CancellationPending check.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _settingService = new SettingService();
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            StatusDeEnvio = new[] { ProcessStatusEnum.Process, ProcessStatusEnum.AwaitingRetransmission, ProcessStatusEnum.Retransmitted, ProcessStatusEnum.ChargeBackRequest, ProcessStatusEnum.AwaitingChargeBackRetransmission };
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender,
                                                          RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de notas 08 [Completed]");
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
                Log.Info("Serviço de envio de notas 08 [INICIANDO]");

                // A second start on a busy worker throws InvalidOperationException. That is logged
                // here, and base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de envio de notas 08 [INICIADO]");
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
                Log.Info("Serviço de envio de notas 08 [PARANDO]");

                // Only requests cancellation. The send loop reacts before it handles its next
                // document.
                _backgroundWorker.CancelAsync();

                // Loops with 200 ms sleeps until IsBusy is false, with no timeout. At least one
                // sleep always happens.
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de envio de notas 08 [PARADO]");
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
                // An exception escaping this call is logged as fatal, ending DoWork and triggering
                // RunWorkerCompleted.
                ProcessoDoServico.ExecutarInfinitamente(this._backgroundWorker,
                                                        DefinicaoDeServico,
                                                        ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void ExecutarEnvioDeNota()
        {
            // When the memory limit is exceeded, the pass fetches nothing and leaves
            // UltimaExecucao unchanged.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // A local copy keeps the whole loop in one mode even if the setting changes mid-pass.
            var balancearEnvio = ServiceConfig.BalancearEnvio;
            // The balanced call receives ServiceName and the queue's integer value. The loop
            // treats its results as already reserved: it skips per-document reservation but
            // releases each one. Neither call is wrapped in a try here.
            var processes = 
                !balancearEnvio ? _processService.ObterPorFilas(FilaDeAutorizacaoNfeEnum.Fila08, StatusDeEnvio) : 
                                  _servicoAuxiliar.ObterEReservarDocumentos(ServiceName, FilaDeAutorizacaoNfeEnum.Fila08.To<int>());
            
            // Null ends the pass at once. An empty list still falls through and updates
            // UltimaExecucao.
            if(processes == null)
            {
                return;
            }

            if (processes.Any())
            {
                // Documents marked NaoEnviarAutomaticamente are dropped before counting.
                processes = processes.Where(c => !c.NaoEnviarAutomaticamente).ToList();
            }

            if (processes.Any())
            {
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processes.Count);
            }

            foreach (var process in processes)
            {
                // Checked before each document. In non-balanced mode the loop breaks immediately,
                // since later documents were never reserved by ReservarDocumentoParaEnvio.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    if (balancearEnvio)
                    {
                        // no envio balanceado os documentos vieram reservados: libera este e os que restam
                        _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                        // The continue bypasses the try block, so this call is the only release
                        // for these documents. For example, a cancellation at the 3rd of 5
                        // documents releases documents 3, 4 and 5 without sending.
                        continue;
                    }
                    break;
                }

                // A null reservation means the document is already being transmitted. It is
                // skipped before the try block, so no release is issued for it.
                if (!balancearEnvio && _servicoAuxiliar.ReservarDocumentoParaEnvio(process.BatchId) == null)
                {
                    Log.Debug($"Documento {process.BatchId} já está em transmissão.");
                    continue;
                }

                try
                {
                    // Settings are fetched for each document by CompanyId, so each company's
                    // configuration is applied separately.
                    var settings = _settingService.GetSettingByCompanyId(process.CompanyId);

                    // A status outside StatusDeEnvio means no send: the document is only logged,
                    // then released by the finally block.
                    if (StatusDeEnvio.Contains(process.StatusIdEnum))
                    {
                        Log.DebugFormat($"Enviano o Lote [{process.BatchId}]");

                        // Set before validation and before the factory call, since both receive
                        // this object.
                        settings.EnvioViaServico = true;

                        // Once over the attempt limit, the document is skipped. The continue still
                        // triggers the finally block, which releases it.
                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(process, settings, InteracaoSefazEnum.Autorizacao))
                        {
                            Log.DebugFormat($"Documento [{process.KeyNfe}] atingiu o limite máximo de {settings.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            continue;
                        }

                        var servicoDeSefaz = this._fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settings);
                        
                        if (balancearEnvio)
                        {
                            // In balanced mode only, an EmTransmissao history entry naming this
                            // service is written before the send.
                            _servicoAuxiliar.AddHist(process.BatchId, ProcessStatusEnum.EmTransmissao, "Documento alocado para transmissão.\n" + ServiceName);
                        }

                        servicoDeSefaz.EnvioParaSefaz(process.BatchId, settings);
                    }
                    else
                    {
                        Log.DebugFormat($"Lote {process.BatchId} não possui Status de envio.");
                    }
                }
                catch (Exception e)
                {
                    // Errors stay within one batch: the error is logged and the next document is
                    // processed.
                    Log.Error($"Houve um erro ao tentar processar o Lote {process.BatchId}", e);
                }
                finally
                {
                    // Every document that entered the try block is released here, whatever
                    // happened to it.
                    _servicoAuxiliar.DesalocarDocumento(process.BatchId);
                }
            }

            // Also reached after a cancellation break, or after the cancellation release pass in
            // balanced mode.
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        private bool AtingiuConsumo()
        {
            var limite = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            // Updates the stored consumption for this service name before it is read on the next
            // line.
            ProcessoDoServico.AtualizarConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe8.DefinicaoDeServico.NomeDoServico);

            var consumoDeMemoriaDosServicos = ProcessoDoServico.ObterConsumoDoServico(ServicoDoWindowsDeEnvioDeNfe8.DefinicaoDeServico.NomeDoServico);

            // Strict comparison: with a limit of 500, a consumption of 500 still runs the pass and
            // 501 skips it.
            return consumoDeMemoriaDosServicos > limite;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDoWindowsDeEnvioDeNfe8";
        }
        #endregion
    }
}
