/*
 * Runs a Windows service that finds DANFEs waiting to be printed and sends them to a printer. One
 * BackgroundWorker polls the process store, checks each company's settings and the DANFE file, and
 * adds printable items to an in-memory list guarded by a lock. A second worker takes the
 * highest-priority item on each call and hands it to the printer service. That service's
 * completion and error events then set the final process status and update the success and failure
 * counters. OnStart subscribes to those events and starts both workers; OnStop cancels the
 * workers, waits a bounded time, then unsubscribes and disposes the printer service.
 */
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    public class ServicoDeImpressaoDeDanfes : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeImpressaoDeDanfes");
        /// <summary>
        /// This definition is static, so the UltimaExecucao written by the identifier pass is
        /// shared by the whole class. ServicoDependencia names the monitor service as the one this
        /// service depends on.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeServicoImpressaoDanfe",
            ClasseDoServico = typeof(ServicoDeImpressaoDeDanfes),
            Commando = "--impressao_danfe",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de impressão de DANFEs]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components;

        // Background workers
        private readonly BackgroundWorker _identificadorDanfe = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// This is the consumer worker: each call to its callback removes at most one item from
        /// _filaDanfesPendentes. Both workers allow cancellation, so OnStop's CancelAsync sets the
        /// CancellationPending flag that the completion handlers and the identifier loop check.
        /// </summary>
        private readonly BackgroundWorker _processadorFila = new BackgroundWorker { WorkerSupportsCancellation = true };

        // Serviços
        private readonly DI.Processes.ProcessService _processService = new DI.Processes.ProcessService();
        private readonly DI.Settings.SettingService _settingService = new DI.Settings.SettingService();
        private readonly DI.Impressao.Impressora.AuxiliarDeImpressao _auxiliarDeImpressao;
        private readonly DI.Impressao.Impressora.ServicoDeImpressora _servicoDeImpressora;

        // Fila de processamento
        private readonly List<Impressao.DanfeParaImpressao> _filaDanfesPendentes = new List<Impressao.DanfeParaImpressao>();
        /// <summary>
        /// Guards every access to _filaDanfesPendentes, which the identifier worker adds to while
        /// the processor worker sorts it and removes from it.
        /// </summary>
        private readonly object _lockFila = new object();

        // Estatísticas
        private readonly Stopwatch _tempoDeOperacao = new Stopwatch();
        /// <summary>
        /// Success is counted only from the print-completed event. Failures are counted both from
        /// exceptions raised while handing an item to the printer and from print-error events. Both
        /// counters are only read in OnStop's final log.
        /// </summary>
        private int _totalDanfesProcessadas = 0;
        private int _totalDanfesComFalha = 0;

        public ServicoDeImpressaoDeDanfes()
        {
            InitializeComponent();

            ServiceName = DefinicaoDeServico.NomeDoServico;

            _identificadorDanfe.DoWork += IdentificadorDanfe_DoWork;
            _identificadorDanfe.RunWorkerCompleted += IdentificadorDanfe_RunWorkerCompleted;

            _processadorFila.DoWork += ProcessadorFila_DoWork;
            _processadorFila.RunWorkerCompleted += ProcessadorFila_RunWorkerCompleted;

            // The same resource profile also picks the polling intervals in ObterTimerWork.
            _servicoDeImpressora = new DI.Impressao.Impressora.ServicoDeImpressora(ServiceConfig.ConfigImpressaoGlobal.PerfilDeRecursosEnum);

            // Configuração do auxiliar de impressão
            var configuracao = new DI.Impressao.Impressora.ConfiguracaoDeImpressao
            {
                NomeImpressora = ServiceConfig.ConfigImpressaoGlobal.Impressora,
                Agrupar = ServiceConfig.ConfigImpressaoGlobal.Agrupar,
                QuantidadePagina = ServiceConfig.ConfigImpressaoGlobal.Copias,
                ImpressoraPdf = ServiceConfig.ConfigImpressaoGlobal.ImpressoraPdf,
                CaminhoImpressoraPdf = ServiceConfig.ConfigImpressaoGlobal.CaminhoImpressoraPdf, 
                PrioridadeEnum = DI.Impressao.Impressora.PrioridadeImpressaoEnum.Alta
            };
            // The helper's configuration fixes PrioridadeEnum to Alta. Printer name, grouping,
            // copies and PDF printer settings come from the global print configuration.
            _auxiliarDeImpressao = new DI.Impressao.Impressora.AuxiliarDeImpressao(configuracao);
        }

        /// <summary>
        /// Only registers with the container and creates components. It sets no ServiceName, no
        /// worker handlers and no printer helpers, so _auxiliarDeImpressao and _servicoDeImpressora
        /// stay null on this path.
        /// </summary>
        public ServicoDeImpressaoDeDanfes(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// Runs when DoWork returns or throws, and restarting here keeps identification going after
        /// a failure. Once OnStop has called CancelAsync, CancellationPending stays true after the
        /// run ends, so no restart happens.
        /// </summary>
        private void IdentificadorDanfe_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    Log.Error("Worker de identificação encerrado com erro", e.Error);
                }

                // Reinicia o worker se não foi cancelado
                if (!_identificadorDanfe.CancellationPending)
                {
                    _identificadorDanfe.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and the worker is not restarted; for example,
                // RunWorkerAsync throws if the worker is still busy.
                Log.Fatal("Erro ao finalizar worker de identificação", ex);
            }
        }

        private void IdentificadorDanfe_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Passing true makes ObterTimerWork return the identifier interval, which is the
                // longer of the two values in every profile.
                _identificadorDanfe.ExecutarInfinitamente(
                    DefinicaoDeServico,
                    IdentificarEEnfileirarDanfesParaImpressao,
                    ObterTimerWork(true));
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro fatal no worker de identificação", ex);
            }
        }

        /// <summary>
        /// Maps the resource profile to a pair of intervals: the identifier gets the first value
        /// and the processor the second. Example: Medio gives 2000 for the identifier and 800 for
        /// the processor. Any profile not listed falls through to 1000 and 500.
        /// </summary>
        private int ObterTimerWork(bool workIdentificador = false)
        {
            switch (ServiceConfig.ConfigImpressaoGlobal.PerfilDeRecursosEnum)
            {
                case PerfilDeRecursosEnum.SobCarga:
                    return workIdentificador ? 500 : 200;
                case PerfilDeRecursosEnum.Medio:
                    return workIdentificador ? 2000 : 800;
                case PerfilDeRecursosEnum.Baixo:
                    return workIdentificador ? 3000 : 1200;
                default:
                    return workIdentificador ? 1000 : 500; // Variavel
            }
        }

        private void ProcessadorFila_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    Log.Error("Worker de processamento encerrado com erro", e.Error);
                }

                // Same restart rule as the identifier: a processor run that ends, even with an
                // error, is started again unless the service is stopping.
                if (!_processadorFila.CancellationPending)
                {
                    Log.Info("Reiniciando worker de processamento");
                    _processadorFila.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar worker de processamento", ex);
            }
        }

        private void ProcessadorFila_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // No flag is passed here, so the processor gets the shorter interval of its
                // profile.
                _processadorFila.ExecutarInfinitamente(
                    DefinicaoDeServico,
                    ProcessarProximoDanfeNaFila,
                    ObterTimerWork());
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro fatal no worker de processamento", ex);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [INICIANDO]");

                // Inscrever-se nos eventos de impressão
                _servicoDeImpressora.ImpressaoFinalizada += ServicoDeImpressora_ImpressaoFinalizada;
                // Subscribing before the workers start means the completion and error handlers are
                // attached before any job reaches the printer service.
                _servicoDeImpressora.ErroImpressao += ServicoDeImpressora_ErroImpressao;

                // Iniciar contador de tempo de operação
                _tempoDeOperacao.Start();

                // Iniciar os workers
                _identificadorDanfe.RunWorkerAsync();
                _processadorFila.RunWorkerAsync();

                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [INICIADO]");
            }
            catch (Exception ex)
            {
                // A failure here is logged and not rethrown. As a result, base.OnStart still runs
                // and the service starts even if the workers did not.
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [PARANDO]");

                // Cancelar os workers
                _identificadorDanfe.CancelAsync();
                _processadorFila.CancelAsync();

                // Aguardar um tempo para os workers finalizarem o trabalho atual
                var tempoMaximoEspera = 10000; // 10 segundos
                var intervaloVerificacao = 500; // 500ms
                var tempoDecorrido = 0;

                // Polls IsBusy every 500 ms for at most 10000 ms, so the loop sleeps at most 20
                // times. If both workers are already idle, it does not sleep at all.
                while ((_identificadorDanfe.IsBusy || _processadorFila.IsBusy) && tempoDecorrido < tempoMaximoEspera)
                {
                    Thread.Sleep(intervaloVerificacao);
                    tempoDecorrido += intervaloVerificacao;
                }

                // Parar o timer e salvar estatísticas finais
                _tempoDeOperacao.Stop();

                // Unsubscribing comes after the wait, so events raised while the workers finish
                // still update status and counters.
                _servicoDeImpressora.ImpressaoFinalizada -= ServicoDeImpressora_ImpressaoFinalizada;
                _servicoDeImpressora.ErroImpressao -= ServicoDeImpressora_ErroImpressao;

                // Disposal happens once the wait ends, whether both workers went idle or the 10
                // seconds ran out.
                _servicoDeImpressora.Dispose();

                Log.Info($"Estatísticas finais: Processados: {_totalDanfesProcessadas}, " +
                         $"Falhas: {_totalDanfesComFalha}, Tempo total: {_tempoDeOperacao.Elapsed}");

                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// This is the producer side. It returns early when memory use is over the limit. Otherwise
        /// it visits each pending process once: it either marks the process ErroImpressao with a
        /// reason, or enqueues it and marks it NaFilaParaImpressao.
        /// </summary>
        private void IdentificarEEnfileirarDanfesParaImpressao()
        {
            if (AtingiuConsumo())
            {
                Log.Debug("Aguardando análise do Consumo de Memória");
                return;
            }

            // Consultar processos com status "Aguardando impressão de PDF"
            var processForPdf = _processService.ObterProcessParaImpressao();

            // When the result is null or empty, the "nothing pending" line is logged at most once
            // a minute, by comparing against UltimaExecucao and resetting it. Example: 40 seconds
            // since the last stamp gives 0.67 minutes and no log; 65 seconds gives about 1.08, so
            // it logs and resets.
            if (processForPdf.ListNulaOuVazia())
            {
                if ((DateTime.Now - DefinicaoDeServico.UltimaExecucao).TotalMinutes >= 1)
                {
                    Log.Debug("Nenhum DANFE pendente para impressão encontrado");
                    DefinicaoDeServico.UltimaExecucao = DateTime.Now;
                }
                return;
            }

            Log.Info($"Encontrados {processForPdf.Count} DANFEs pendentes para impressão");

            // Para cada processo encontrado, verifica as configurações de impressão e enfileira
            foreach (var processo in processForPdf)
            {
                // Checking cancellation on each item lets OnStop interrupt a long batch. Items not
                // yet reached keep their current status.
                if (_identificadorDanfe.CancellationPending)
                {
                    Log.Debug("Processamento cancelado por solicitação de parada do serviço");
                    break;
                }

                // Obter configurações da empresa
                var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                // A missing setting and a setting with ImpressaoAutomatica turned off get the same
                // "disabled" message.
                if (setting == null || !setting.ImpressaoAutomatica)
                {
                    Log.Warn($"Impressão desativada para a empresa ID: {processo.CompanyId}");
                    AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, $"Impressão desativada para a empresa ID:{processo.CompanyId}");
                    continue;
                }

                // Verificar se o processo tem uma chave NFe definida
                if (string.IsNullOrEmpty(processo.KeyNfe))
                {
                    Log.Warn($"Processo BatchId {processo.BatchId} não possui chave NFe definida");
                    AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Chave NFe não definida para o processo de impressão");
                    continue;
                }

                // An exception from the file or configuration steps marks only this process as
                // ErroImpressao, and the loop moves on to the next one.
                try
                {
                    // Buscar o caminho do DANFE usando a função auxiliar
                    var caminhoDanfe = _auxiliarDeImpressao.ObterCaminhoDoDanfe(processo);

                    if (!_auxiliarDeImpressao.ArquivoExiste(caminhoDanfe))
                    {
                        Log.Warn($"DANFE não encontrado para o processo BatchId: {processo.BatchId}");
                        AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Documento DANFE não encontrado para impressão");
                        continue;
                    }


                    var danfeParaImpressao = _auxiliarDeImpressao.ObterDanfeParaImpressao(processo, caminhoDanfe, out var configuracaoExiste);
                    // A null result and configuracaoExiste being false are both treated as missing
                    // company configuration.
                    if (danfeParaImpressao == null || !configuracaoExiste)
                    {
                        Log.Warn($"Configurações não encontradas para a empresa ID: {processo.CompanyId}");
                        AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Configurações da empresa não encontradas");
                        continue;
                    }

                    // Adiciona a fila de processamento
                    lock (_lockFila)
                    {
                        _filaDanfesPendentes.Add(danfeParaImpressao);
                    }

                    // Atualiza o status do processo para "Imprimindo"
                    AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.NaFilaParaImpressao, "Impressão iniciada");

                    Log.Debug($"DANFE do BatchId {processo.BatchId} enfileirado para impressão");
                }
                catch (Exception ex)
                {
                    Log.Error($"Erro ao processar DANFE BatchId {processo.BatchId}", ex);
                    AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, $"Erro ao processar impressão: {ex.Message}");
                }
            }

            // Runs after the loop even when it stopped on cancellation. The empty case returned
            // earlier, so the full collection and the UltimaExecucao stamp happen only when
            // processes were found.
            GC.Collect();
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Processa o próximo DANFE na fila para impressão
        /// </summary>
        private void ProcessarProximoDanfeNaFila()
        {
            // Pegar o próximo DANFE na fila (com maior prioridade)
            Impressao.DanfeParaImpressao danfeParaImpressao = null;

            // Sorting and removal share one lock, so the identifier cannot add an item between
            // choosing and removing. The sort is descending on Prioridade: priorities 1, 3, 2
            // become 3, 2, 1, and the 3 is taken. List.Sort is not stable, so the order among
            // equal priorities is not fixed.
            lock (_lockFila)
            {
                if (_filaDanfesPendentes.Count > 0)
                {
                    // Ordenar por prioridade
                    _filaDanfesPendentes.Sort((a, b) => b.Prioridade.CompareTo(a.Prioridade));

                    // Pegar o primeiro item (maior prioridade)
                    danfeParaImpressao = _filaDanfesPendentes[0];
                    _filaDanfesPendentes.RemoveAt(0);
                }
            }

            // Se não houver itens na fila, retorna
            if (danfeParaImpressao == null)
                return;

            try
            {
                Log.Debug($"Processando DANFE BatchId: {danfeParaImpressao.BatchId}, Arquivo: {Path.GetFileName(danfeParaImpressao.CaminhoArquivo)}");

                // Verificar se tem impressora configurada
                if (string.IsNullOrEmpty(danfeParaImpressao.NomeImpressora))
                {
                    Log.Warn($"Impressora não configurada para empresa {danfeParaImpressao.CompanyId}");
                    AtualizarStatusProcesso(danfeParaImpressao.Processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Impressora não configurada para a empresa");
                    return;
                }

                // Enviar para impressão
                var trabalhoId = _servicoDeImpressora.EnfileirarImpressaoPdf(danfeParaImpressao);
                // The item is already off the list at this point. The final status comes later
                // from ImpressaoFinalizada or ErroImpressao, not from here.
                danfeParaImpressao.IdTrabalhoImpressao = trabalhoId;
                Log.Info($"DANFE BatchId {danfeParaImpressao.BatchId} enviado para impressão. Trabalho ID: {trabalhoId}");
            }
            catch (Exception ex)
            {
                Log.Error($"Erro ao enviar DANFE BatchId {danfeParaImpressao.BatchId} para impressão", ex);
                AtualizarStatusProcesso(danfeParaImpressao.Processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Erro ao enviar para impressão: " + ex.Message);
                // Counts failures that occur while handing the item to the printer service. The
                // missing-printer case above sets an error status but is not counted.
                _totalDanfesComFalha++;
            }
        }

        /// <summary>
        /// Marks the process Impresso and counts a success. A BatchId of 0 or less skips the status
        /// update but is still counted.
        /// </summary>
        private void ServicoDeImpressora_ImpressaoFinalizada(object sender, DI.Impressao.Impressora.TrabalhoImpressaoEventArgs e)
        {
            try
            {
                // Usar o objeto centralizado para obter informações
                var trabalho = e.Trabalho;
                var caminhoDanfe = trabalho.CaminhoArquivo;

                // Atualizar o status do processo se temos o BatchId
                if (trabalho.BatchId > 0)
                {
                    AtualizarStatusProcesso(trabalho.BatchId, StatusImpressaoEnum.Impresso, $"DANFE impresso com sucesso. Impressora: {trabalho.NomeImpressora}");
                }

                _totalDanfesProcessadas++;

                Log.Info($"Impressão do DANFE concluída: {Path.GetFileName(caminhoDanfe)}");
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao processar evento de impressão finalizada", ex);
            }
        }

        /// <summary>
        /// Mirrors the completion handler: it stores ErroImpressao with the printer name and error
        /// message, and counts the failure even when BatchId is not positive.
        /// </summary>
        private void ServicoDeImpressora_ErroImpressao(object sender, DI.Impressao.Impressora.ErroImpressaoEventArgs e)
        {
            try
            {
                // Usar o objeto centralizado para obter informações
                var trabalho = e.Trabalho;
                var caminhoDanfe = trabalho.CaminhoArquivo;

                // Atualizar o status do processo se temos o BatchId
                if (trabalho.BatchId > 0)
                {
                    AtualizarStatusProcesso(trabalho.BatchId, StatusImpressaoEnum.ErroImpressao, $"Erro ao imprimir DANFE. Impressora: {trabalho.NomeImpressora}, Erro: {e.Erro.Message}");
                }

                _totalDanfesComFalha++;

                Log.Error($"Erro na impressão do DANFE {Path.GetFileName(caminhoDanfe)}: {e.Erro.Message}", e.Erro);
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao processar evento de erro de impressão", ex);
            }
        }
        /// <summary>
        /// Every status change in this class goes through the print helper.
        /// </summary>
        private void AtualizarStatusProcesso(long batchId, StatusImpressaoEnum novoStatus, string mensagem)
        {
            _auxiliarDeImpressao.AtualizarStatusProcesso(batchId, novoStatus, mensagem);
        }

        /// <summary>
        /// Refreshes this service's measured consumption, then compares it strictly against
        /// LimiteDeConsumo converted to long. Example: with a limit of 500, a current value of 500
        /// gives false and 501 gives true, which skips the identifier pass.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumoServicoReal = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = (ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico));
            return consumoAtual > consumoServicoReal;
        }

        /// <summary>
        /// Disposes only components; the printer service is disposed in OnStop instead.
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
        /// Both constructors call this, so components is set before Dispose can run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
