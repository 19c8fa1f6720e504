/*
 * A Windows service that, on a background worker, repeatedly picks up processes waiting for a
 * SEFAZ authorization return and asks a company-specific SEFAZ communication service to read that
 * return. OnStart launches the worker, and DoWork hands ExecutarEnvioDeNota to
 * ProcessoDoServico.ExecutarInfinitamente as the per-pass callback. Each pass checks memory
 * consumption and loads the pending processes. For each process it checks the company's retry
 * limit, reads the return, and logs the newest history entry. OnStop requests cancellation, which
 * the pass checks between processes, then polls until the worker finishes.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;
using ProcessStatus = InvoiceOne.DI.Processes.ProcessStatusEnum;
using Fila = InvoiceOne.DI.Settings.FilaDeAutorizacaoNfeEnum;
using ConvertExtentions = TaxOne.Tipos.ConvertExtentions;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeComunicacaoRetornoApi : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeComunicacaoRetornoApi");

        /// <summary>
        /// Built with the same ProcessService instance the pass uses to fetch processes, so both
        /// work through one service object.
        /// </summary>
        readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;
        
        /// <summary>
        /// Registration data shared by the static helpers: service name, command-line switch,
        /// display name and the monitor service this one depends on; UltimaExecucao is written at
        /// the end of each completed pass.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeRetornoApiObj",
            ClasseDoServico = typeof(ServicoDeComunicacaoRetornoApi),
            Commando = $"--api_retorno_nfe",
            NomeDeExibicao = $"TaxPlus NF-e [Serviço de Retorno API]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly BackgroundWorker _backgroundWorker;
        private readonly ProcessService _processService;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
        private readonly SettingService _settingService;
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;

        /// <summary>
        /// Statuses used both to query pending processes and to re-check each item before calling
        /// SEFAZ; by default only AwaintingReturn.
        /// </summary>
        public ProcessStatus[] StatusDeRetorno;

        private IContainer components;

        public ServicoDeComunicacaoRetornoApi()
        {
            // InitializeComponent sets ServiceName to the class name, so the next line must come
            // after it to leave the registered name in place.
            InitializeComponent();
            ServiceName = ServicoDeComunicacaoRetornoApi.DefinicaoDeServico.NomeDoServico;
            // Cancellation support must be on; otherwise CancelAsync in OnStop throws
            // InvalidOperationException.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            _processService = new ProcessService(Log);
            _fabricaDeServicos = new FabricaDeServicosDaSefaz(Log);
            _settingService = new SettingService();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso(Log);
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz(_processService, Log);
            StatusDeRetorno = new[] { ProcessStatus.AwaintingReturn };
        }

        /// <summary>
        /// DoWork catches its own exceptions, so this handler only records that the worker ended.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de retorno de notas Api Rest [Completed]");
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
                Log.Info("Serviço de retorno de notas Api Rest [INICIANDO]");
                // RunWorkerAsync throws if the worker is already busy; the catch logs that and
                // base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de retorno de notas Api Rest [INICIADO]");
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
                Log.Info("Serviço de retorno de notas Api Rest [PARANDO]");
                // CancelAsync only raises CancellationPending, so a SEFAZ call already in progress
                // finishes first; the do-while always sleeps at least 200 ms before checking
                // IsBusy.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de notas Api Rest [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }
            base.OnStop();
        }

        private void ExecutarEnvioDeNota()
        {
            // When consumption is over the limit the whole pass is skipped and UltimaExecucao is
            // not updated.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Without balancing, ProcessService filters by the queue enum directly; with
            // balancing, the auxiliary service receives the same NAO_USAR_FILA value converted to
            // int.
            var processos = !ServiceConfig.BalancearEnvio
                ? _processService.ObterRetornoPorFilas(Fila.NAO_USAR_FILA, StatusDeRetorno)
                : _servicoAuxiliar.ObterDocumentosDeRetorno(ConvertExtentions.To<int>(Fila.NAO_USAR_FILA), StatusDeRetorno);

            // Null ends the pass early, skipping the GC call and the timestamp; an empty list
            // still reaches both.
            if (processos == null) return;

            if (processos.Count != 0)
                Log.DebugFormat("Quantidade de notas à consultar [{0}].", processos.Count);

            foreach (var processo in processos)
            {
                // Checked before each process, so a stop request leaves the rest of the list for a
                // later run.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento.");
                    break;
                }
                try
                {
                    // Items whose status is not in StatusDeRetorno are skipped without logging.
                    if (StatusDeRetorno.Contains(processo.StatusIdEnum))
                    {
                        Log.DebugFormat(string.Format("Verificando retorno da nota na SEFAZ ... Lote [{0}]", processo.BatchId));

                        var comprm = _settingService.GetSettingByCompanyId(processo.CompanyId);
                        // The flag is set on the settings object just loaded, before it is passed
                        // to the retry-limit check and the service factory.
                        comprm.EnvioViaServico = true;

                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(processo, comprm, InteracaoSefazEnum.RetornoAutorizacao))
                        {
                            // comprm.InteracaoSefaz is logged as the limit that was reached; the
                            // process is skipped for this pass.
                            Log.DebugFormat(string.Format("Documento [{0}] atingiu o limite máximo de {1} tentativas de comunicação com a SEFAZ.", processo.KeyNfe, comprm.InteracaoSefaz));
                            continue;
                        }

                        // The factory picks the SEFAZ implementation from the company settings,
                        // and that implementation reads the return for the process's batch.
                        _fabricaDeServicos
                            .ObterServicoDeComunicacaoDaSefaz(comprm)
                            .LeiaORetornoDaSefaz(processo.BatchId, comprm);

                        // The batch id is formatted with the invariant culture so the string
                        // matches the stored BatchId key regardless of machine locale.
                        var processHist = this.ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(CultureInfo.InvariantCulture));
                        Log.DebugFormat(string.Format("Mensagem retornada ... [{0}] Lote [{1}]", processHist.Hist, processo.BatchId));
                    }
                }
                catch (Exception erro)
                {
                    // A failure on one process is logged and the loop moves on to the next one.
                    Log.Error(string.Format("Houve um erro ao tentar processar Retorno do Lote {0}", processo.BatchId), erro);
                }
            }

            // Força a retirada de lixo gerado.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Loads every history row for the batch, orders by DateAdd and takes the last, i.e. the
        /// newest (rows at 10:00 and 10:05 yield the 10:05 one); a placeholder is returned when
        /// none exist, so callers can read Hist without a null check.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            ProcessHist processHist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                .OrderBy(c => c.DateAdd)
                .LastOrDefault();

            if (processHist == null)
            {
                processHist = new ProcessHist
                {
                    Hist = "Não existe histórico",
                    ProtocolNumber = string.Empty
                
                };
            }

            return processHist;
        }

        /// <summary>
        /// Refreshes the measured consumption first, then compares strictly: a value equal to the
        /// limit still lets the pass run.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var limiteDeConsumo = System.Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(ServicoDeComunicacaoRetornoApi.DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(ServicoDeComunicacaoRetornoApi.DefinicaoDeServico.NomeDoServico) > limiteDeConsumo;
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
            ServiceName = "ServicoDeComunicacaoRetornoApi";
        }
    }
}
