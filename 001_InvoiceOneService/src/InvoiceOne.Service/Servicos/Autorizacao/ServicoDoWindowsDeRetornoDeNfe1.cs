/*
 * Polls NF-e authorization queue 1 as a Windows service, reads each batch's SEFAZ return and, when
 * a process is flagged, generates its return files. OnStart starts a BackgroundWorker whose DoWork
 * hands ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente, together with the worker
 * and the static DefinicaoDeServico. Each pass checks memory consumption first. It then loads the
 * queue's processes from ProcessService, or from ServicoAuxiliarDoProcesso when
 * ServiceConfig.BalancearEnvio is set, and walks them in order. OnStop requests cancellation,
 * which the pass checks before each process and before file generation, and blocks until the
 * worker is idle.
 */
namespace InvoiceOne.Service.Servicos.Autorizacao
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceProcess;
    using System.Threading;

    using InvoiceOne.DI;
    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;
    using InvoiceOne.Service.Configuration;

    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    internal class ServicoDoWindowsDeRetornoDeNfe1 : ServiceBase
    {
        /// <summary>
        /// Static registration data: the service name, the "--return1_nfe" command switch, the
        /// display names and a dependency on the monitor service's name. ExecutarEnvioDeNota writes
        /// UltimaExecucao on this shared instance at the end of each pass that gets past its early
        /// returns.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeReturnFila1",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeNfe1),
            Commando = "--return1_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Notas - 01]",
            NomeDeUsuario = "Retorno de Notas - Fila 01",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
            ServicoDeAutorizacao = true
        };

        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeRetornoDeNfe1));

        /// <summary>
        /// Created with cancellation support so that OnStop's CancelAsync sets CancellationPending,
        /// which the processing loop polls.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;

        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;

        private readonly ProcessService _processService;

        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;

        private readonly SettingService _settingService;

        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;

        private DateTime _ultimaExecucao;

        /// <summary>
        /// These statuses are used both to query the queue and to decide, per process, whether the
        /// SEFAZ return is read. A process with any other status skips the read but can still reach
        /// file generation.
        /// </summary>
        public ProcessStatusEnum[] StatusDeRetorno = { ProcessStatusEnum.Processing, ProcessStatusEnum.Processed };

        private IContainer components;

        #region Servico

        #region Events

        public ServicoDoWindowsDeRetornoDeNfe1()
        {
            InitializeComponent();
            // Overwrites the name InitializeComponent has just set. If these two lines were
            // swapped, the designer name would stay in place.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _settingService = new SettingService();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            // Handlers are attached here, before OnStart can call RunWorkerAsync.
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs once DoWork returns. DoWork catches its own exceptions, so this handler only logs
        /// that the worker finished.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info(
                    $"Serviço de retorno de notas 01 [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar", ex);
            }
        }

        #endregion

        #region Inherited Methods

        /// <summary>
        /// If RunWorkerAsync throws, for example because the worker is already busy, the exception
        /// is logged and base.OnStart still runs, so the start itself does not fail.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de retorno de notas 01 [INICIANDO]");

                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de retorno de notas 01 [INICIADO]");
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
                Log.Info("Serviço de retorno de notas 01 [PARANDO]");

                // CancelAsync only sets CancellationPending, and the worker stops at its next
                // check. The loop below therefore waits, polling IsBusy every 200 ms, and the
                // do-while sleeps at least once even if the worker is already idle.
                _backgroundWorker.CancelAsync();

                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de notas 01 [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// An exception escaping ExecutarInfinitamente is logged as fatal and ends DoWork, which
        /// raises RunWorkerCompleted. Nothing here restarts the worker.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker,
                    DefinicaoDeServico,
                    ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        /// Runs one pass over queue 1. The early returns on high memory or a null list skip both
        /// GC.Collect and the UltimaExecucao update, while an empty list still reaches them.
        /// </summary>
        private void ExecutarEnvioDeNota()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // With BalancearEnvio off, the queue goes to ProcessService as the enum. With it on,
            // ServicoAuxiliarDoProcesso gets the queue as an int via To<int>(). Both receive
            // StatusDeRetorno.
            var processos = !ServiceConfig.BalancearEnvio ?
                _processService.ObterRetornoPorFilas(FilaDeAutorizacaoNfeEnum.Fila01, StatusDeRetorno)
                : _servicoAuxiliar.ObterDocumentosDeRetorno(FilaDeAutorizacaoNfeEnum.Fila01.To<int>(), StatusDeRetorno);

            if (processos == null) return;

            if (processos.Count != 0) Log.DebugFormat("Quantidade de notas à consultar [{0}].", processos.Count);

            foreach (var processo in processos)
            {
                // Checked before each process, so a stop request lets the current process finish
                // both steps before the loop breaks.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento.");
                    break;
                }

                #region retornar mensagem da leitura

                // This if governs only the try block below. The file step further down runs
                // whatever the status is.
                if (StatusDeRetorno.Contains(processo.StatusIdEnum))
                try
                {

                    Log.DebugFormat($"Verificando retorno da nota na SEFAZ ... Lote [{processo.BatchId}]");

                    var configuracao = _settingService.GetSettingByCompanyId(processo.CompanyId);

                    // The read step sets EnvioViaServico to true on the settings it fetched. The
                    // file step fetches settings again and sets the flag to false.
                    configuracao.EnvioViaServico = true;

                    // When the attempt limit is reached, continue skips the rest of this
                    // iteration, including file generation for this process.
                    if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(processo, configuracao, InteracaoSefazEnum.RetornoAutorizacao))
                    {
                        Log.DebugFormat($"Documento [{processo.KeyNfe}] atingiu o limite máximo de {configuracao.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        continue;
                    }

                    _fabricaDeServicos
                        .ObterServicoDeComunicacaoDaSefaz(configuracao)
                        .LeiaORetornoDaSefaz(processo.BatchId, configuracao);

                    // The batch id is formatted with the invariant culture, so the history lookup
                    // key does not vary with the machine's regional settings.
                    var process = ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    Log.DebugFormat($"Mensagem retornada ... [{process.Hist}] Lote [{processo.BatchId}]");

                    // Refreshes processo via GetByKey after the SEFAZ read and before its
                    // GerarArquivos and RecriarDanfe flags are tested below.
                    processo.GetByKey();
                }
                catch (Exception ex)
                {
                    // A failed read is only logged, and the loop goes on to the file step for the
                    // same process.
                    Log.Error($"Houve um erro ao tentar processar Retorno do Lote {processo.BatchId}", ex);
                }

                #endregion

                #region retornar arquivos

                // Runs when either flag is set. The second cancellation check stops the loop
                // before file generation starts.
                if (processo.GerarArquivos || processo.RecriarDanfe)
                {
                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                        break;
                    }

                    try
                    {
                        Log.DebugFormat($"Gerando arquivos do Lote [{processo.BatchId}]");

                        var configuracao = _settingService.GetSettingByCompanyId(processo.CompanyId);

                        configuracao.EnvioViaServico = false;

                        _fabricaDeServicos
                        .ObterServicoDeComunicacaoDaSefaz(configuracao)
                        .ProcessarArquivosDeRetorno(processo, configuracao);

                        var process = ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        Log.DebugFormat($"Mensagem retornada ... [{process.Hist}] Lote [{processo.BatchId}]");

                        // GetByKey runs before the flags are cleared; in the reverse order the
                        // reload could restore the stored flags before Update. Update then stores
                        // both as false, so the next pass does not generate these files again.
                        processo.GetByKey();

                        processo.GerarArquivos = false;
                        processo.RecriarDanfe = false;

                        processo.Update();
                    }
                    catch (Exception ex)
                    {
                        // On failure the flags are not cleared, so the process stays eligible for
                        // file generation on a later pass.
                        Log.Error(
                              $"Houve um erro ao tentar processar os arquivos do Lote {processo.BatchId}", ex);
                    }
                }

                #endregion
            }

            // Requests a generation-0 collection only, after each pass that received a non-null
            // list.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Returns the newest history entry for the batch: rows with that BatchId are ordered by
        /// DateAdd ascending and the last one is taken. OrderBy is stable, so among equal DateAdd
        /// values the last one fetched wins. With no rows, a placeholder with empty ProtocolNumber
        /// is returned, so callers can read Hist without a null check.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch) =>
           DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch)).OrderBy(c => c.DateAdd).LastOrDefault()
               ?? new ProcessHist() { Hist = "Não existe histórico", ProtocolNumber = string.Empty };

        /// <summary>
        /// Refreshes this service's recorded consumption, then compares it with
        /// ServiceConfig.LimiteDeConsumo. The test is strict: with a limit of 500, a reading of 500
        /// proceeds and 501 skips the pass. Exceptions here, such as one from Convert.ToInt64, are
        /// not caught inside ExecutarEnvioDeNota.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var memoriaPermitida = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > memoriaPermitida;
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then defers to ServiceBase.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases and sets a provisional ServiceName, which
        /// the constructor replaces.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "ServicoDoWindowsDeRetornoDeNfe1";
        }

        #endregion

        #endregion
    }
}
