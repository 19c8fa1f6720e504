/*
 * Runs as a Windows service for queue 07, reading SEFAZ authorization results for NF-e batches and
 * then generating return files for flagged documents. OnStart starts a BackgroundWorker whose
 * DoWork passes ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente. OnStop cancels the
 * worker and waits until it is idle. Each pass checks memory consumption and loads the queue's
 * documents. It then processes each document in two separately guarded phases, the result read
 * followed by file generation. The static DefinicaoDeServico holds shared state, including the
 * pass time in UltimaExecucao.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    internal class ServicoDoWindowsDeRetornoDeNfe7 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeRetornoDeNfe7");
        /// <summary>
        /// Static and shared by all instances; ExecutarEnvioDeNota sets UltimaExecucao on it after
        /// each pass that gets past the null check.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeReturnFila7",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeNfe7),
            Commando = "--return7_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Notas - 07]",
            NomeDeUsuario = "Retorno de Notas - Fila 07",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
            ServicoDeAutorizacao = true
        };

        private readonly BackgroundWorker _backgroundWorker;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
        private readonly ProcessService _processService = new ProcessService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly SettingService _settingService = new SettingService();
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
        private DateTime _ultimaExecucao;
        /// <summary>
        /// Serves as the filter when loading documents and again as a per-document check before the
        /// read, so changing it affects both.
        /// </summary>
        public ProcessStatusEnum[] StatusDeRetorno = ConfiguracaoDeAprovacaoSefaz.StatusEnumEmProcessamento;
        private IContainer components = null;

        public ServicoDoWindowsDeRetornoDeNfe7()
        {
            // Has to come first, because it sets ServiceName to the class name and the next line
            // replaces that with the registered name.
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de retorno de notas 07 [Completed]");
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
                Log.Info("Serviço de retorno de notas 07 [INICIANDO]");

                // Starts DoWork without waiting; a second call while busy throws, and that
                // exception is logged before base.OnStart runs anyway.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de retorno de notas 07 [INICIADO]");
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
                Log.Info("Serviço de retorno de notas 07 [PARANDO]");

                // Only raises CancellationPending, which the pass checks before each document and
                // before file generation, so an ongoing SEFAZ read is not interrupted.
                _backgroundWorker.CancelAsync();

                // Waits at least 200 ms, then keeps polling at that interval; a 5-second read in
                // progress holds OnStop for roughly 5 seconds.
                do Thread.Sleep(200);
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de notas 07 [PARADO]");
                
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }
        private void _backgroundWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            try
            {
                // If this call throws, the exception is logged as fatal and DoWork ends; this
                // class does not restart the worker.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }            
        }

        private void ExecutarEnvioDeNota()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // BalancearEnvio selects the auxiliary service, given the queue as an integer, or
            // ProcessService, given the enum; both receive StatusDeRetorno.
            var process = ServiceConfig.BalancearEnvio ?
                _servicoAuxiliar.ObterDocumentosDeRetorno(FilaDeAutorizacaoNfeEnum.Fila07.To<int>(), StatusDeRetorno) :
                _processService.ObterRetornoPorFilas(FilaDeAutorizacaoNfeEnum.Fila07, StatusDeRetorno);

            // On null the pass stops here, skipping GC.Collect and UltimaExecucao; an empty list
            // continues to both.
            if (process == null)
                return;

            if (process.Count != 0)
                Log.DebugFormat("Quantidade de notas à consultar [{0}].", process.Count);

            foreach (var documento in process)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento.");
                    break;
                }

                try
                {
                    // A status outside StatusDeRetorno skips only the read; the file-generation
                    // check below still runs.
                    if(StatusDeRetorno.Contains(documento.StatusIdEnum))
                    {
                        Log.DebugFormat($"Verificando retorno da nota na SEFAZ ... Lote [{documento.BatchId}]");

                        // Each document loads its company's settings; the read uses this copy with
                        // EnvioViaServico true, and file generation uses a fresh copy with it
                        // false.
                        var setting = _settingService.GetSettingByCompanyId(documento.CompanyId);
                        setting.EnvioViaServico = true;

                        // Once the limit is reached, continue skips everything for this document,
                        // including file generation.
                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(documento, setting, InteracaoSefazEnum.RetornoAutorizacao))
                        {
                            Log.DebugFormat($"Documento [{documento.KeyNfe}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            continue;
                        }

                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting).LeiaORetornoDaSefaz(documento.BatchId, setting);

                        var processHist = ObterUltimoHistoricoDoProcesso(documento.BatchId.ToString(CultureInfo.InvariantCulture));

                        Log.DebugFormat($"Mensagem retornada ... [{processHist.Hist}] Lote [{documento.BatchId}]");

                        // Reloads the document so the flag test below reflects the state after the
                        // read.
                        documento.GetByKey();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and processing moves on to this document's
                    // file-generation check.
                    Log.Error($"Houve um erro ao tentar processar Retorno do Lote {documento.BatchId}", ex);
                }

                if (documento.GerarArquivos || documento.RecriarDanfe)
                {
                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                        break;
                    }

                    try
                    {
                        Log.DebugFormat($"Gerando arquivos do Lote [{documento.BatchId}]");

                        var setting = _settingService.GetSettingByCompanyId(documento.CompanyId);
                        setting.EnvioViaServico = false;

                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting).ProcessarArquivosDeRetorno(documento, setting);

                        var processHist = ObterUltimoHistoricoDoProcesso(documento.BatchId.ToString(CultureInfo.InvariantCulture));

                        Log.DebugFormat($"Mensagem retornada ... [{processHist.Hist}] Lote [{documento.BatchId}]");

                        // The flags are cleared on the reloaded document before Update; an
                        // exception from ProcessarArquivosDeRetorno leaves them set, so a later
                        // pass that loads the document retries it.
                        documento.GetByKey();

                        documento.GerarArquivos = false;
                        documento.RecriarDanfe = false;
                        documento.Update();
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {documento.BatchId}", ex);
                    }
                }
            }

            GC.Collect(0);

            // Reached after the loop even when a cancellation broke it off.
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Orders the batch's entries by DateAdd ascending and keeps the last, the newest one; ties
        /// keep query order, so the later returned entry is chosen.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(String batch)
        {
            var processHist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<String, object>(ProcessHist.FieldsName.BatchId, batch))
                .OrderBy(c => c.DateAdd)
                .LastOrDefault();

            // A placeholder replaces a missing entry, so the caller never gets null and can log
            // Hist directly.
            if (processHist == null)
            {
                processHist = new ProcessHist();
                processHist.Hist = "Não existe histórico";
                processHist.ProtocolNumber = String.Empty;
            }

            return processHist;
        }
        /// <summary>
        /// The consumption figure is updated before being compared; only a value strictly above the
        /// limit skips the pass, e.g. limit 500 runs at 500 and skips at 501.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var limiteDeConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > limiteDeConsumo;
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
            ServiceName = "ServicoDoWindowsDeRetornoDeNfe7";
        }
    }
}
