/*
 * Windows service that polls NF-e processes in authorization queue 05 whose status is in
 * StatusDeRetorno, reads each one's authorization return from SEFAZ, then generates its files when
 * the process is flagged for it. OnStart launches a BackgroundWorker, whose DoWork hands
 * ExecutarEnvioDeNota, the worker and the shared DefinicaoDeServico to
 * ProcessoDoServico.ExecutarInfinitamente. OnStop requests cancellation and blocks until the
 * worker stops being busy. Each pass skips all work when memory consumption is over the configured
 * limit. Cancellation is checked before the SEFAZ query and before file generation, and a failing
 * process is logged without stopping the pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    internal class ServicoDoWindowsDeRetornoDeNfe5 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeRetornoDeNfe5");

        /// <summary>
        /// Static and shared by every instance: AtingiuConsumo uses its NomeDoServico to look up
        /// consumption, and each completed pass writes UltimaExecucao.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico =
            new()
            {
                NomeDoServico = "TaxPlusNfeReturnFila5",
                ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeNfe5),
                Commando = "--return5_nfe",
                NomeDeExibicao = "TaxPlus NF-e [Retorno de Notas - 05]",
                NomeDeUsuario = "Retorno de Notas - Fila 05",
                ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
                ServicoDeAutorizacao = true
            };

        private readonly BackgroundWorker _backgroundWorker;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;
        private readonly ProcessService _processService;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
        private readonly SettingService _settingService;
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;
        private DateTime _ultimaExecucao;

        /// <summary>
        /// Used twice: to filter the query that loads the pass's processes, and again per process
        /// before the SEFAZ query.
        /// </summary>
        public ProcessStatusEnum[] StatusDeRetorno = new[]
        {
            ProcessStatusEnum.TimeoutComunicacaoSefaz,
            ProcessStatusEnum.ProcessandoWs,
            ProcessStatusEnum.AutorizadoUsoNf
        };

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ServicoDoWindowsDeRetornoDeNfe5()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets ServiceName to
            // "ServicoDoWindowsDeRetornoDeNfe5"; this replaces it with "TaxPlusNfeReturnFila5",
            // the name in DefinicaoDeServico.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            // Without WorkerSupportsCancellation, CancelAsync in OnStop would throw
            // InvalidOperationException and CancellationPending would never become true.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _settingService = new SettingService();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs once DoWork returns, whether the loop ended by cancellation or by an exception that
        /// DoWork caught and logged.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de retorno de notas 05 [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar", ex);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de retorno de notas 05 [INICIANDO]");

                // RunWorkerAsync throws if the worker is already busy; that is logged as fatal and
                // base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de retorno de notas 05 [INICIADO]");
            }
            catch (Exception e)
            {
                Log.Fatal("Erro ao iniciar serviço", e);
            }

            base.OnStart(args);
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de retorno de notas 05 [PARANDO]");

                // CancelAsync only sets CancellationPending; ExecutarEnvioDeNota checks it between
                // steps, so a SEFAZ call already in progress finishes before the worker stops.
                _backgroundWorker.CancelAsync();

                // Sleeps at least once, then polls every 200 ms until DoWork has returned, so
                // OnStop blocks until the worker has stopped.
                do
                {
                    System.Threading.Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de notas 05 [PARADO]");
            }
            catch (Exception e)
            {
                Log.Fatal("Erro ao iniciar serviço", e);
            }

            base.OnStop();
        }

        /// <param name="e">Eventos do processo.</param>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Any exception that escapes the loop is logged here, which ends DoWork, and
                // RunWorkerCompleted then fires.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        #region Métodos Principais

        private void ExecutarEnvioDeNota()
        {
            // While consumption is over the limit the whole pass is skipped, including the
            // UltimaExecucao update at the end.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // BalancearEnvio picks the source: the auxiliary service takes the queue as an int,
            // ProcessService takes the enum.
            var listaDeProcessos = ServiceConfig.BalancearEnvio
                ? _servicoAuxiliar.ObterDocumentosDeRetorno(FilaDeAutorizacaoNfeEnum.Fila05.To<int>(), StatusDeRetorno)
                : _processService.ObterRetornoPorFilas(FilaDeAutorizacaoNfeEnum.Fila05, StatusDeRetorno);

            // A null list ends the pass without GC or the timestamp update; an empty list still
            // reaches both.
            if (listaDeProcessos == null) return;

            if (listaDeProcessos.Count != 0)
            {
                Log.DebugFormat("Quantidade de notas à consultar [{0}].", listaDeProcessos.Count);
            }

            foreach (var processo in listaDeProcessos)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento.");
                    break;
                }

                // This condition guards only the try/catch below; the file generation block runs
                // for every process in the list, whatever its status.
                if (StatusDeRetorno.Contains(processo.StatusIdEnum))
                try
                {
                    Log.DebugFormat($"Verificando retorno da nota na SEFAZ ... Lote [{processo.BatchId}]");

                    var configuracaoDaEmpresa = _settingService.GetSettingByCompanyId(processo.CompanyId);
                    // Set to true for the SEFAZ query, while file generation sets it to false on a
                    // freshly fetched settings object.
                    configuracaoDaEmpresa.EnvioViaServico = true;

                    // When the attempt limit is reached, continue also skips file generation for
                    // this process in this pass.
                    if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(processo, configuracaoDaEmpresa,
                            InteracaoSefazEnum.RetornoAutorizacao))
                    {
                        Log.DebugFormat($"Documento [{processo.KeyNfe}] atingiu o limite máximo de {configuracaoDaEmpresa.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                        continue;
                    }

                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(configuracaoDaEmpresa)
                        .LeiaORetornoDaSefaz(processo.BatchId, configuracaoDaEmpresa);

                    // The batch id is formatted with the invariant culture so the string matches
                    // the ProcessHist BatchId filter regardless of the machine culture.
                    var ultimoHistoricoDoProcesso = ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(CultureInfo.InvariantCulture));
                    Log.DebugFormat($"Mensagem retornada ... [{ultimoHistoricoDoProcesso.Hist}] Lote [{processo.BatchId}]");

                    // Called after the return is read and before the GerarArquivos/RecriarDanfe
                    // check, so that check reads processo as it stands after this call.
                    processo.GetByKey();
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar Retorno do Lote {processo.BatchId}", ex);
                }

                // Also reached when the query above threw, in which case the flags are those from
                // before GetByKey.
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

                        var configuracaoDaEmpresa = _settingService.GetSettingByCompanyId(processo.CompanyId);

                        configuracaoDaEmpresa.EnvioViaServico = false;

                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(configuracaoDaEmpresa)
                            .ProcessarArquivosDeRetorno(processo, configuracaoDaEmpresa);

                        var ultimoHistoricoDoProcesso = ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(CultureInfo.InvariantCulture));
                        Log.DebugFormat($"Mensagem retornada ... [{ultimoHistoricoDoProcesso.Hist}] Lote [{processo.BatchId}]");

                        processo.GetByKey();

                        // Clearing both flags and calling Update stops later passes regenerating
                        // the files; if anything above throws, the flags stay set and generation
                        // is tried again on the next pass.
                        processo.GerarArquivos = false;
                        processo.RecriarDanfe = false;
                        processo.Update();
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {processo.BatchId}", ex);
                    }
                }
            }

            // Collects only generation 0.
            GC.Collect(0);

            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Loads every ProcessHist for the batch, sorts by DateAdd ascending and takes the last
        /// one. With no history it returns a placeholder whose Hist is "Não existe histórico", so
        /// callers can log Hist without a null check.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            // Carregar os históricos...
            var listaDeHistoricos = DBInvOne.GetAll<ProcessHist>(
                new[] { new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch) }).OrderBy(c => c.DateAdd);

            // Obter o último histórico...
            var ultimoHistorico = listaDeHistoricos.LastOrDefault();

            if (ultimoHistorico is null)
            {
                ultimoHistorico = new ProcessHist
                {
                    Hist = "Não existe histórico",
                    ProtocolNumber = string.Empty
                };
            }

            return ultimoHistorico;
        }

        #endregion

        #region Metodos de Apoio

        /// <summary>
        /// Refreshes the service's recorded consumption, then reads it back and compares it with
        /// LimiteDeConsumo using a strict greater-than: with a limit of 500, a reading of 500
        /// returns false and 501 returns true.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            long consumoPermitido = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var ram = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var atingiuConsumo = ram > consumoPermitido;

            return atingiuConsumo;
        }

        #endregion


        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is set by InitializeComponent; the null check covers Dispose being called
            // when it was never set.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDoWindowsDeRetornoDeNfe5";
        }

        #endregion      
    }
}
