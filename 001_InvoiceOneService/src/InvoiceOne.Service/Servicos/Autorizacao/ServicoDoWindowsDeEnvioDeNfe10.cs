/*
 * Runs a Windows service that, on a background worker, takes documents from authorization queue 10
 * and transmits each one, releasing each document's reservation afterwards. OnStart launches the
 * worker. Its DoWork hands ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente,
 * together with the worker and the static service definition. OnStop requests cancellation and
 * blocks until the worker is idle. Each pass does nothing while AtingiuConsumo reports consumption
 * over the configured limit; otherwise it picks documents either by queue and status or through a
 * fetch-and-reserve call, as ServiceConfig.BalancearEnvio decides. CancellationPending is checked
 * before each document, so a stop takes effect between documents, not during a transmission.
 */
namespace InvoiceOne.Service.Servicos.Autorizacao
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceProcess;
    using System.Threading;

    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;
    using InvoiceOne.Service.Configuration;
    using InvoiceOne.Service.Servicos;

    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    internal class ServicoDoWindowsDeEnvioDeNfe10 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDoWindowsDeEnvioDeNfe10>();

        /// <summary>
        /// Static descriptor shared by every instance. NomeDoServico becomes ServiceName in the
        /// constructor and is the key AtingiuConsumo uses for its consumption lookups.
        /// UltimaExecucao on it is stamped at the end of each pass that reaches the end.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeEnvioAutFila10",
            ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeNfe10),
            Commando = "--send10_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Envio de Notas - 10]",
            NomeDeUsuario = "Envio de Notas - Fila 10",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
            ServicoDeAutorizacao = true,
        };

        private readonly BackgroundWorker _backgroundWorker;
        private readonly SettingService _settingService;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;
        private readonly ProcessService _processService;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;
        /// <summary>
        /// Statuses a document must have to be sent. In unbalanced mode it is the query filter, and
        /// in both modes it is re-checked per document inside the loop, so editing it changes both
        /// places.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio;
        private System.ComponentModel.IContainer components;

        public ServicoDoWindowsDeEnvioDeNfe10()
        {
            // InitializeComponent must run first because it sets ServiceName to the class name and
            // the next line overwrites it. The final name is therefore TaxPlusNfeEnvioAutFila10,
            // which is also what ObterEReservarDocumentos and the history entry receive.
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            // CancelAsync in OnStop throws InvalidOperationException unless
            // WorkerSupportsCancellation is true.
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

        /// <summary>
        /// Raised once DoWork returns; it only logs.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de envio de notas 10 [Completed]");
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
                Log.Info("Serviço de envio de notas 10 [INICIANDO]");
                // RunWorkerAsync returns at once and throws InvalidOperationException if the
                // worker is already busy. The catch logs that, and base.OnStart runs either way.
                this._backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de envio de notas 10 [INICIADO]");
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
                Log.Info("Serviço de envio de notas 10 [PARANDO]");
                // CancelAsync only sets CancellationPending. The do-while then polls IsBusy every
                // 200 ms and always sleeps at least once. How long the stop blocks depends on
                // ExecutarEnvioDeNota reaching its next cancellation check and on
                // ExecutarInfinitamente returning.
                this._backgroundWorker.CancelAsync();

                do
                {
                    Thread.Sleep(200);
                } while (this._backgroundWorker.IsBusy);

                Log.Info("Serviço de envio de notas 10 [PARADO]");
            }
            catch (Exception pException)
            {
                Log.Fatal("Erro ao parar o serviço", pException);
            }

            base.OnStop();
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An exception escaping ExecutarInfinitamente is logged here rather than passed to
                // the worker, so DoWork ends normally and no further passes run.
                ProcessoDoServico.ExecutarInfinitamente(this._backgroundWorker, DefinicaoDeServico, this.ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        /// An early return for high consumption or a null list leaves UltimaExecucao unchanged.
        /// </summary>
        private void ExecutarEnvioDeNota()
        {
            if (this.AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Read once into a local, so the fetch and every per-document branch below use the
            // same mode for the whole pass. Unbalanced mode reserves each document individually
            // inside the loop; balanced mode receives documents already reserved under this
            // ServiceName.
            var balancearEnvio = ServiceConfig.BalancearEnvio;
            var notasEnviar = !balancearEnvio ? this._processService.ObterPorFilas(FilaDeAutorizacaoNfeEnum.Fila10, this.StatusDeEnvio)
                : this._servicoAuxiliar.ObterEReservarDocumentos(
                    this.ServiceName,
                    FilaDeAutorizacaoNfeEnum.Fila10.To<int>());

            // A null result ends the pass. An empty list falls through instead, and still stamps
            // UltimaExecucao.
            if (notasEnviar == null)
            {
                return;
            }

            // Keeps only documents whose NaoEnviarAutomaticamente equals false; the Any guard
            // skips building a new list when there is nothing to filter.
            if (notasEnviar.Any())
            {
                notasEnviar = notasEnviar
                    .Where(c => c.NaoEnviarAutomaticamente == false)
                    .ToList();
            }

            if (notasEnviar.Any())
            {
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", notasEnviar.Count);
            }

            foreach (var nota in notasEnviar)
            {
                // In balanced mode every remaining document is already reserved, so the loop keeps
                // going only to release each one. For example, with 5 documents and a stop
                // arriving while the 2nd is sent, the 3rd, 4th and 5th are each released unsent.
                if (this._backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    if (balancearEnvio)
                    {
                        // no envio balanceado os documentos vieram reservados: libera este e os que restam
                        this._servicoAuxiliar.DesalocarDocumento(nota.BatchId);
                        continue;
                    }
                    break;
                }

                if (!balancearEnvio)
                {
                    // se não conseguiu travar o registro por que ele está sendo utilizado...
                    // outra instancia já entra processando
                    var trabalhoAlocado = this._servicoAuxiliar.ReservarDocumentoParaEnvio(nota.BatchId);
                    // This continue sits outside the try, so a document that was not reserved here
                    // is skipped without DesalocarDocumento being called for it.
                    if (trabalhoAlocado == null)
                    {
                        Log.Debug($"Documento {nota.BatchId} já está em transmissão.");
                        continue;
                    }
                }

                // Every exit from this block runs the finally and releases the document. That
                // includes the continue for a wrong status, the continue for exhausted retries,
                // and any exception.
                try
                {
                    var empresa = this._settingService.GetSettingByCompanyId(nota.CompanyId);

                    // ObterEReservarDocumentos is not given StatusDeEnvio, so in balanced mode
                    // this is the only status filter applied. A reserved document in any other
                    // status is skipped and released.
                    if (!this.StatusDeEnvio.Contains(nota.StatusIdEnum))
                    {
                        Log.DebugFormat($"Lote {nota.BatchId} não possui Status de envio.");
                        continue;
                    }

                    Log.DebugFormat($"Enviano o Lote [{nota.BatchId}]");
                    // Set before the validator, the factory and EnvioParaSefaz receive the
                    // settings object, so each later call in this iteration gets it with the flag
                    // true.
                    empresa.EnvioViaServico = true;
                    // When the authorization retry limit is used up, the document is skipped and
                    // released; the log reports empresa.InteracaoSefaz as that limit.
                    if (!this._servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(nota, empresa, InteracaoSefazEnum.Autorizacao))
                    {
                        Log.DebugFormat($"Documento [{nota.KeyNfe}] atingiu o limite máximo de {empresa.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        continue;
                    }

                    var transmitir = this._fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(empresa);
                    // Only balanced mode writes the EmTransmissao history entry, tagged with this
                    // ServiceName, just before sending.
                    if (balancearEnvio)
                    {
                        this._servicoAuxiliar.AddHist(nota.BatchId, ProcessStatusEnum.EmTransmissao, "Documento alocado para transmissão.\n" + this.ServiceName);
                    }

                    transmitir.EnvioParaSefaz(nota.BatchId, empresa);
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar o Lote {nota.BatchId}", ex);
                }
                finally
                {
                    // Pairs with either the per-document reservation (unbalanced) or the bulk
                    // reservation from ObterEReservarDocumentos (balanced).
                    this._servicoAuxiliar.DesalocarDocumento(nota.BatchId);
                }
            }

            // Also reached after a cancellation break.
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Refreshes this service's consumption figure, reads it back and compares it with
        /// ServiceConfig.LimiteDeConsumo converted to long. Only a strictly greater value counts:
        /// with a limit of 500, a reading of 500 gives false and 501 gives true. A conversion
        /// failure leaves ExecutarEnvioDeNota before anything is fetched.
        /// </summary>
        private bool AtingiuConsumo()
        {
            var limiteConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return (consumoAtual > limiteConsumo);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            ServiceName = "ServicoDoWindowsDeEnvioDeNfe10";
        }
        #endregion
    }
}
