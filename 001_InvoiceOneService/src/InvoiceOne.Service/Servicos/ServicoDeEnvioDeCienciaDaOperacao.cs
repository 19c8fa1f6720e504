/*
 * Runs as a Windows service that sends manifestation events for received NF-e documents on a
 * background worker. Each pass is gated by the run interval and a memory limit. When
 * HabilitarEnvioDeManifestoViaServico is set, it first sends pending events of four kinds. Then,
 * unless NF-e consultation is manual, it registers ciência da emissão for PendingManifest
 * documents of each SEFAZ-enabled entity whose NSU query interval has elapsed. Both steps fetch
 * documents inside a ConnTrans and re-check each document against readonly status or event arrays
 * before acting. _ultimaExecucao, read by the interval gate, is stamped at the end of a pass and
 * when a step throws.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.Service.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.DI.Sbo;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    class ServicoDeEnvioDeCienciaDaOperacao : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeEnvioDeCienciaDaOperacao");
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneDfeEvento",
            ClasseDoServico = typeof(ServicoDeEnvioDeCienciaDaOperacao),
            Commando = "--nsu_env_even_nfe",
            NomeDeExibicao = "InvoiceOne DF-e [Serviço de Envio de Ciência da Operação]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };


        /// <summary>
        /// The statuses eligible for ciência, which here is only PendingManifest. The array is used
        /// both to query documents and to re-check each one before FacaCienciaDaEmissao.
        /// </summary>
        private readonly DocReceivedStatusEnum[] _statusDeEnvioCienciaDaOperacao;
        /// <summary>
        /// The events this service sends. The array is used both to query documents and to re-check
        /// each document's EventoDfeEnum before EnviarEvento.
        /// </summary>
        private readonly DocReceivedEventEnum[] _eventosDeEnvio;

        private readonly BackgroundWorker _backgroundWorker;
        private readonly ServicoDistribuicaoDfeNfe _servicoDistribuicao;
        private readonly ServicoDeRecebimento _servicoDeRecebimento;
        private DateTime _ultimaExecucao;
        private IContainer components;

        public ServicoDeEnvioDeCienciaDaOperacao()
        {
            // InitializeComponent runs first, so the ServiceName from DefinicaoDeServico set on
            // the next line is the one that remains.
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _statusDeEnvioCienciaDaOperacao = new[] { DocReceivedStatusEnum.PendingManifest };
            _eventosDeEnvio = new[] { DocReceivedEventEnum.CienciaDaOperacao, DocReceivedEventEnum.ConfirmacaoDaOperacao, DocReceivedEventEnum.DesconhecimentoDaOperacao, DocReceivedEventEnum.OperacaoNaoRealizada };
            // Cancellation must be supported for OnStop's CancelAsync; both document loops poll
            // CancellationPending.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _servicoDistribuicao = new ServicoDistribuicaoDfeNfe();
            _servicoDeRecebimento = new ServicoDeRecebimento();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de Ciência da Operação [Completed]");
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
                // A failure of RunWorkerAsync is logged, and base.OnStart is still called.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de Ciência da Operação [INICIADO]");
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
                // ExecutarInfinitamente receives the worker and ExecutarEnvioDeNota as the pass.
                // Exceptions that escape it are logged, after which RunWorkerCompleted logs
                // completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarEnvioDeNota, null);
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
                // Only sets CancellationPending. The do-while sleeps at least one 200 ms step and
                // waits until IsBusy is false, meaning until DoWork has returned.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de Ciência da Operação [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarEnvioDeNota()
        {
            // A pass does work only when EhHoraDeExecutar accepts the configured interval against
            // _ultimaExecucao.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao))
                return;

            // Over the memory limit, the pass returns without stamping _ultimaExecucao, so
            // consumption is tested again on the next call.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var generalSetting = GeneralSetting.GetSettingCurrent();

            // Event sending comes first and does not depend on the manual-consultation flag
            // checked below.
            if(generalSetting.HabilitarEnvioDeManifestoViaServico)
                EnviarPedidoDeEventosDfe();

            if (!generalSetting.ConsultaNfeSefazManual)
            {
                // Entities are read straight from DBInvOne here and filtered by SefazEnabled.
                var receiptsSetting = DBInvOne.GetAll<ReceiptSetting>().Where(c => c.SefazEnabled).ToList();

                if (receiptsSetting.Any())
                {
                    InicioDeEventoDeCienciaDaOperacao(receiptsSetting);
                }
            }

            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        private void InicioDeEventoDeCienciaDaOperacao(List<ReceiptSetting> todasAsConfiguracoes)
        {
            foreach (var receiptSetting in todasAsConfiguracoes)
            {
                // Entities without CienciaAposConsultaNsu are skipped even before the cancellation
                // check.
                if (!receiptSetting.CienciaAposConsultaNsu)
                {
                    continue;
                }

                if (_backgroundWorker.CancellationPending)
                {
                    return;
                }

                // Proceeds once at least TempoDeConsultaNfePorNsu seconds have passed since
                // UltimaConsultaNfePorNsu. With a last query at 10:00:00 and 600 s configured, it
                // is skipped at 10:09:59 and runs from 10:10:00 on.
                if (!(DateTime.Now.Subtract(receiptSetting.UltimaConsultaNfePorNsu).TotalSeconds < receiptSetting.TempoDeConsultaNfePorNsu))
                {
                    InicioDeEventoDeCienciaDaOperacao(receiptSetting);
                }
            }
        }

        private void InicioDeEventoDeCienciaDaOperacao(ReceiptSetting recepitSetting)
        {
            // The outer ConnTrans spans the query and the whole loop. An empty result returns
            // before Commit, while a cancellation breaks out of the loop and still commits.
            using (var trans = new ConnTrans())
            {
                try
                {
                    var documentosEncontrados = _servicoDeRecebimento.ObterDocumentosPorStatus(recepitSetting, _statusDeEnvioCienciaDaOperacao);

                    if (!documentosEncontrados.Any())
                        return;

                    foreach (var doc in documentosEncontrados)
                    {
                        if (_backgroundWorker.CancellationPending)
                        {
                            break;
                        }

                        // FacaCienciaDaEmissao opens its own ConnTrans nested in this one and
                        // catches its own errors, so one failing document does not stop the
                        // others.
                        InicioProcessoCienciaDaOperacao(doc);
                    }
                }
                catch (Exception ex)
                {
                    // After logging, collecting and stamping _ultimaExecucao, execution leaves the
                    // catch and still reaches Commit.
                    Log.Fatal("Erro ao realizar ciência da operação.", ex);
                    GC.Collect(0);
                    _ultimaExecucao = DateTime.Now;
                }

                trans.Commit();
            }
        }

        private void InicioProcessoCienciaDaOperacao(DocReceived doc)
        {
            // The status is re-checked in memory against the same array that was used for the
            // query.
            if (_statusDeEnvioCienciaDaOperacao.Contains(doc.StatusEnum))
            {
                FacaCienciaDaEmissao(doc);
            }
        }

        private void FacaCienciaDaEmissao(DocReceived doc)
        {
            // The inner ConnTrans is committed whether or not CienciaDaEmissao threw, since the
            // catch only logs.
            using (var trans = new ConnTrans())
            {
                try
                {
                    _servicoDistribuicao.CienciaDaEmissao(doc.Id);
                }
                catch (Exception ex)
                {
                    Log.Fatal("Erro ao realizar ciência da operação.", ex);
                }
                trans.Commit();
            }
        }

        private void EnviarPedidoDeEventosDfe()
        {
            // Follows the same pattern as the ciência step: an empty result returns before Commit,
            // and a cancellation breaks out of the loop and still commits.
            using (var trans = new ConnTrans())
            {
                try
                {
                    var documentosEncontrados = _servicoDeRecebimento.ObterDocumentosParaEnvioDeEventos(_eventosDeEnvio);

                    if (!documentosEncontrados.Any())
                        return;

                    foreach (var doc in documentosEncontrados)
                    {
                        if (_backgroundWorker.CancellationPending)
                        {
                            break;
                        }

                        // InicioProcessoDoEnvioDeEventos does not catch, so an exception from
                        // EnviarEvento ends the foreach and the remaining documents wait for a
                        // later pass.
                        InicioProcessoDoEnvioDeEventos(doc);
                    }
                }
                catch (Exception ex)
                {
                    // Logs, collects and stamps _ultimaExecucao, then falls through to Commit.
                    Log.Fatal("Erro ao realizar envio do evento.", ex);
                    GC.Collect(0);
                    _ultimaExecucao = DateTime.Now;
                }

                trans.Commit();
            }
        }

        private void InicioProcessoDoEnvioDeEventos(DocReceived doc)
        {
            // Only documents whose EventoDfeEnum is in _eventosDeEnvio are passed to EnviarEvento.
            if (_eventosDeEnvio.Contains(doc.EventoDfeEnum))
            {
                _servicoDistribuicao.EnviarEvento(doc);
            }
        }

        #region Monitor

        /// <summary>
        /// Converts the configured limit to long, refreshes consumption for this service name and
        /// compares strictly, so a reading equal to the limit still lets the pass run.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumoMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > consumoMemoria;
        }

        #endregion

        /// <summary>
        /// Releases the components container created in InitializeComponent before the base
        /// ServiceBase cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases; the ServiceName set here is replaced by the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "ServicoDeEnvioDeCienciaDaOperacao";
        }
    }
}
