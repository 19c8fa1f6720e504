/*
 * Runs a prioritized print queue for PDF documents and sends each one to a Windows printer through
 * DevExpress PdfDocumentProcessor. EnfileirarImpressaoPdf validates the request, builds a
 * TrabalhoImpressao and inserts it into a list kept sorted by priority. A long-running loop,
 * started by the profile constructor, repeatedly snapshots that list and tries to take a slot from
 * a global semaphore and from a per-printer semaphore for each job. A job that gets both slots
 * leaves the list and prints on the thread pool while also holding a per-file semaphore, then
 * releases all three slots. Outcomes feed Estatisticas and the ImpressaoFinalizada and
 * ErroImpressao events, while ImprimirDocumentoManualmente bypasses the queue and every semaphore.
 */
using DevExpress.Pdf;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Servicos.Impressao;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Impressao.Impressora
{
    /// <summary>
    /// Instances own a background task and several semaphores, and only Dispose cancels the loop.
    /// The queue list and the two semaphore dictionaries are shared between callers' threads and
    /// that loop.
    /// </summary>
    public class ServicoDeImpressora : IDisposable
    {
        /// <summary>
        /// Holds pending jobs only; a job leaves when it gets both slots or is found cancelled.
        /// Every access goes through _lockFila, and each insertion re-sorts the list so that index
        /// order is dispatch order.
        /// </summary>
        private readonly List<TrabalhoImpressao> _filaImpressao = new List<TrabalhoImpressao>();
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _processadorFila;
        private readonly object _lockFila = new object();
        /// <summary>
        /// Caps how many jobs print at once across all printers. It is sized once at construction,
        /// so later profile changes do not resize it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreGlobal;
        /// <summary>
        /// Holds one semaphore per printer name, capping concurrent jobs on that printer. Access is
        /// guarded by locking the dictionary itself, and entries come from installed printers at
        /// startup or are added lazily for other names.
        /// </summary>
        private readonly Dictionary<string, SemaphoreSlim> _semaphoresImpressoras;
        /// <summary>
        /// Incremented with Interlocked only when a queued job succeeds; it is used in log lines.
        /// </summary>
        private int _totalProcessados;
        private bool _disposed;
        private readonly AuxiliarDeImpressao _auxiliarImpressao = new AuxiliarDeImpressao();

        /// <summary>
        /// Holds one single-slot semaphore per full file path, so two queued jobs for the same file
        /// do not print at the same time.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _semaphoresArquivos = new ConcurrentDictionary<string, SemaphoreSlim>();

        // Eventos
        public event EventHandler<ErroImpressaoEventArgs> ErroImpressao;
        public event EventHandler<TrabalhoImpressaoEventArgs> ImpressaoFinalizada;

        private static readonly ILog log = LogFactory.GetLog("ServicoDeImpressora");

        // Configurações do serviço
        private int MaxConcorrencia { get; set; } = 2; // valores padrão

        /// <summary>
        /// Sets the slot count for each per-printer semaphore. Semaphores created lazily later use
        /// whatever value this has at that moment.
        /// </summary>
        private int MaxPorImpressora { get; set; } = 2; // valores padrão
        
        /// <summary>
        /// Enqueue and ProcessarTrabalho update these counters, and ObterStatusFila hands out this
        /// same instance.
        /// </summary>
        public EstatisticasImpressao Estatisticas { get; } = new EstatisticasImpressao();
        
        public ServicoDeImpressora(PerfilDeRecursosEnum perfil)
        {
            // Must run before the semaphores below are sized; otherwise they would use the
            // defaults of 2 and 2.
            DefinirPerfilDeRecursos(perfil);

            _semaphoreGlobal = new SemaphoreSlim(MaxConcorrencia, MaxConcorrencia);
            _semaphoresImpressoras = new Dictionary<string, SemaphoreSlim>();

            // Pre-creates a semaphore for every printer Windows reports as installed. Names not in
            // this list get one when a job first uses them.
            foreach (string impressora in ObterImpressorasDisponiveis())
            {
                _semaphoresImpressoras[impressora] = new SemaphoreSlim(MaxPorImpressora, MaxPorImpressora);
            }

            _cancellationTokenSource = new CancellationTokenSource();
            // Because ProcessarFilaImpressao is async, Unwrap makes _processadorFila stand for the
            // whole loop rather than only its first synchronous part, and that whole loop is what
            // Dispose waits on.
            _processadorFila = Task.Factory.StartNew(
                () => ProcessarFilaImpressao(),
                _cancellationTokenSource.Token,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default).Unwrap();

            log.Info($"Serviço de impressão iniciado com concorrência máxima: {MaxConcorrencia}, máximo por impressora: {MaxPorImpressora}");
        }

        /// <summary>
        /// Construtor sem processamento de fila em segundo plano
        /// </summary>
        public ServicoDeImpressora()
        {
            // Starts no loop, leaves both limits at 2 and leaves the printer dictionary empty.
            // Jobs enqueued on such an instance are never dispatched by this class, so it fits
            // direct calls to ImprimirDocumento and ImprimirDocumentoManualmente.
            _semaphoreGlobal = new SemaphoreSlim(MaxConcorrencia, MaxConcorrencia);
            _semaphoresImpressoras = new Dictionary<string, SemaphoreSlim>();
        }

        #region Gestao da Fila de Impressão

        /// <summary>
        /// Enfileira um documento para impressão
        /// </summary>
        public Guid EnfileirarImpressaoPdf(DanfeParaImpressao danfe)
        {
            // Throws FileNotFoundException or ArgumentException before anything is queued or
            // counted.
            ValidarArquivoEImpressora(danfe);

            // Passing true creates a per-printer semaphore for this printer if it has none yet.
            TrabalhoImpressao trabalho = CriarTrabalhoParaImpressao(danfe, true);

            int quantidadeAtual;

            lock (_lockFila)
            {
                _filaImpressao.Add(trabalho);
                // Sorts by descending Prioridade, then by ascending DataCriacao. Example: A (value
                // 1, created first), B (value 2, created second) and C (value 1, created third)
                // sort as B, A, C.
                _filaImpressao.Sort((a, b) =>
                {
                    int resultado = b.Prioridade.CompareTo(a.Prioridade);
                    if (resultado == 0)
                    {
                        resultado = a.DataCriacao.CompareTo(b.DataCriacao);
                    }
                    return resultado;
                });

                // Read inside the lock, so the logged count is the size right after this
                // insertion.
                quantidadeAtual = _filaImpressao.Count;
            }

            Interlocked.Increment(ref Estatisticas._trabalhosEnfileirados);
            Estatisticas.TamanhoTotalBytes += trabalho.TamanhoArquivo;

            log.Info
                (
                "Arquivo: " + danfe.CaminhoArquivo + "\n" +
                $"  Empresa: {danfe.CompanyId}\n" +
                $"  Prioridade: {danfe.Prioridade}\n" +
                $"  TamanhoArquivo: {trabalho.TamanhoArquivo}\n" +
                $"  TotalNaFila: {quantidadeAtual}\n" +
                $"  TotalProcessado: {_totalProcessados}"
                );

            return trabalho.Id;
        }

        #region Recursos
        /// <summary>
        /// Builds the job and its printer settings without queuing it. With CadastrarImpressora
        /// false no semaphore is registered; the manual path uses that because it never waits on
        /// one.
        /// </summary>
        public TrabalhoImpressao CriarTrabalhoParaImpressao(DanfeParaImpressao danfe, bool CadastrarImpressora = true)
        {
            PdfPrinterSettings settings = ObterConfigImpressaoCadastrada(danfe);
            TrabalhoImpressao trabalho = ObterTrabalhoParaImpressao(danfe, settings);
            if (CadastrarImpressora)
                CadastrarImpressoraNoSemaforo(danfe);

            return trabalho;
        }

        /// <summary>
        /// Imprime um documento de forma imediata, fora da fila
        /// </summary>
        public void ImprimirDocumentoManualmente(Processes.Process processo, string caminhoArquivo)
        {
            try
            {
                // An empty path or a document the helper cannot find returns without any status
                // update.
                if (string.IsNullOrEmpty(caminhoArquivo))
                    return;

                bool encontrado;
                DanfeParaImpressao danfe = _auxiliarImpressao.ObterDanfeParaImpressao(processo, caminhoArquivo, out encontrado);
                if (!encontrado)
                    return;

                TrabalhoImpressao trabalho = CriarTrabalhoParaImpressao(danfe, false);
                // Prints synchronously on the caller's thread, outside the global, per-printer and
                // per-file semaphores. It can therefore overlap queued jobs for the same printer
                // or file.
                ImprimirDocumento(trabalho);
                _auxiliarImpressao.AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.Impresso, "Impressão manual concluída");
            }
            catch
            {
                // Any exception from the lookup, job creation or printing is swallowed here and
                // only recorded as ErroImpressao for the batch.
                _auxiliarImpressao.AtualizarStatusProcesso(processo.BatchId, StatusImpressaoEnum.ErroImpressao, "Erro ao imprimir documento manualmente");
            }
        }

        public void AtualizarStatusProcesso(long batchId, StatusImpressaoEnum novoStatus, string mensagem)
        {
            _auxiliarImpressao.AtualizarStatusProcesso(batchId, novoStatus, mensagem);
        }

        private TrabalhoImpressao ObterTrabalhoParaImpressao(DanfeParaImpressao danfe , PdfPrinterSettings settings)
        {
            // The length is read once here, and TamanhoArquivo keeps that value even if the file
            // changes before printing.
            FileInfo fileInfo = new FileInfo(danfe.CaminhoArquivo);
            long tamanho = fileInfo?.Length ?? 0;

            // DataCriacao is local time. It breaks ties between equal priorities and is the
            // starting point of TempoNaFila.
            TrabalhoImpressao trabalho = new TrabalhoImpressao
            {
                Id = Guid.NewGuid(),
                CaminhoArquivo = danfe.CaminhoArquivo,
                ConfiguracaoImpressao = settings,
                Prioridade = danfe.Prioridade,
                DataCriacao = DateTime.Now,
                NomeImpressora = danfe.NomeImpressora,
                EmpresaId = danfe.CompanyId,
                TamanhoArquivo = tamanho,
                BatchId = danfe.BatchId,
                CaminhoImpressoraPdf = danfe.CaminhoImpressoraPdf
            };

            return trabalho;
        }

        /// <summary>
        /// Registers a semaphore for the printer if one is missing. The check and the insert both
        /// happen under the dictionary lock, so concurrent enqueues for a new printer create only
        /// one semaphore.
        /// </summary>
        private void CadastrarImpressoraNoSemaforo(DanfeParaImpressao danfe)
        {
            lock (_semaphoresImpressoras)
            {
                if (_semaphoresImpressoras.ContainsKey(danfe.NomeImpressora))
                    return;
            }

            lock (_semaphoresImpressoras)
            {
                if (!_semaphoresImpressoras.ContainsKey(danfe.NomeImpressora))
                {
                    _semaphoresImpressoras[danfe.NomeImpressora]
                        = new SemaphoreSlim(MaxPorImpressora, MaxPorImpressora);
                }
            }
        }

        private PdfPrinterSettings ObterConfigImpressaoCadastrada(DanfeParaImpressao danfe)
        {
            // Copies and collation come from the request. ImprimirDocumento later re-applies
            // PrinterName and may add print-to-file settings.
            PdfPrinterSettings settings = new PdfPrinterSettings();
            settings.Settings.PrinterName = danfe.NomeImpressora;
            settings.Settings.Copies = danfe.Copias;
            settings.Settings.Collate = danfe.Agrupar;

            return settings;
        }

        private static void ValidarArquivoEImpressora(DanfeParaImpressao danfe)
        {
            if (string.IsNullOrEmpty(danfe.CaminhoArquivo) || !File.Exists(danfe.CaminhoArquivo))
                throw new FileNotFoundException("Arquivo não encontrado", danfe.CaminhoArquivo);

            if (string.IsNullOrEmpty(danfe.NomeImpressora))
                throw new ArgumentException("Nome da impressora não especificado");
        }
        #endregion
        #endregion

        public List<string> ObterImpressorasDisponiveis()
        {
            // Returns printer names as reported by System.Drawing.Printing. An empty result means
            // the profile constructor pre-creates no semaphores.
            return PrinterSettings.InstalledPrinters.OfType<string>().ToList();
        }

        private List<TrabalhoImpressao> ObterTrabalhosFila()
        {
            var trabalhos = new List<TrabalhoImpressao>();
            lock (_lockFila)
            {
                // Copies under the lock, so the loop iterates a snapshot while enqueue and removal
                // keep changing the real list. An empty queue yields a new empty list.
                if (_filaImpressao.ListNulaOuVazia()) return trabalhos;

                trabalhos.AddRange(_filaImpressao);
            }

            return trabalhos;
        }

        /// <summary>
        /// Takes a global slot and then the printer's slot, each with a 100 ms wait, so one busy
        /// printer does not stall the pass. It returns true only when the caller owns both slots
        /// and the job has left the queue; ownership then passes to ProcessarTrabalhoAsync. On
        /// every false return nothing is held.
        /// </summary>
        private async Task<bool> TentarObterRecursosParaTrabalho(TrabalhoImpressao trabalho)
        {
            // Verificar cancelamento antes de tentar obter recursos
            if (trabalho.Status == StatusTrabalhoImpressaoEnum.Cancelado)
            {
                // A cancelled job is dropped from the queue without touching any semaphore.
                lock (_lockFila)
                    _filaImpressao.Remove(trabalho);

                log.Info($"Trabalho ID {trabalho.Id} cancelado");
                return false;
            }

            // Tentar obter recursos com timeout mais curto
            if (!await _semaphoreGlobal.WaitAsync(100))
                return false;

            SemaphoreSlim semaforoImpressora;
            lock (_semaphoresImpressoras)
            {
                // A printer first seen here gets a semaphore sized with the current
                // MaxPorImpressora.
                if (!_semaphoresImpressoras.TryGetValue(trabalho.NomeImpressora, out semaforoImpressora))
                {
                    // Criar semáforo se não existir
                    semaforoImpressora = new SemaphoreSlim(MaxPorImpressora, MaxPorImpressora);
                    _semaphoresImpressoras[trabalho.NomeImpressora] = semaforoImpressora;
                }
            }

            if (!await semaforoImpressora.WaitAsync(100))
            {
                // Giving the global slot back when the printer is full lets jobs for other
                // printers use it in the same pass.
                _semaphoreGlobal.Release();
                return false;
            }

            // Double-check após obter recursos
            bool aindaNaFila = false;
            lock (_lockFila)
            {
                // Removal happens only after both slots are held. A job that could not get them
                // stays queued in place and is retried on the next pass.
                if (_filaImpressao.Contains(trabalho))
                {
                    _filaImpressao.Remove(trabalho);
                    aindaNaFila = true;
                }
            }

            if (!aindaNaFila)
            {
                // Outro thread pegou o trabalho, liberar recursos
                semaforoImpressora.Release();
                // Released in reverse order of acquisition.
                _semaphoreGlobal.Release();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each pass snapshots the queue in priority order and starts one acquisition attempt per
        /// job. It waits for the attempts but not the prints, prunes finished print tasks, then
        /// sleeps 100 ms. Each attempt runs synchronously up to its first incomplete await, so jobs
        /// earlier in the snapshot claim free slots first; that is how priority takes effect.
        /// </summary>
        private async Task ProcessarFilaImpressao()
        {
            // These limits apply to the whole process. Example: MaxConcorrencia 2 gives minimums
            // of 8 worker and 6 completion-port threads, and maximums of 16 and 12.
            ThreadPool.SetMinThreads(MaxConcorrencia * 4, MaxConcorrencia * 3);
            ThreadPool.SetMaxThreads(MaxConcorrencia * 8, MaxConcorrencia * 6);

            // Manter apenas o rastreamento de tarefas em execução
            var tarefasEmExecucao = new ConcurrentBag<Task>();

            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                var trabalhosFila = ObterTrabalhosFila();
                var tarefasLancamento = new List<Task>();

                foreach (var trabalho in trabalhosFila)
                {
                    var tarefaExecucao = IniciarProcessamentoSeDisponivelAsync(trabalho, tarefasEmExecucao);
                    tarefasLancamento.Add(tarefaExecucao);
                }

                await Task.WhenAll(tarefasLancamento);

                // Swaps the local bag for one holding only unfinished tasks, so it does not grow
                // with every printed job. This runs after all launch tasks have completed, so
                // nothing is still adding to the bag being replaced.
                LimparTarefasConcluidas(ref tarefasEmExecucao);

                await Task.Delay(100);
            }

            // After cancellation, waits for prints started in earlier passes. Dispose itself waits
            // at most 5 seconds for this whole task.
            await Task.WhenAll(tarefasEmExecucao);
        }

        private void LimparTarefasConcluidas(ref ConcurrentBag<Task> tarefasEmExecucao)
        {
            // Criar uma nova coleção contendo apenas tarefas não completadas
            ConcurrentBag<Task> tarefasAtivas = new ConcurrentBag<Task>();
            foreach (Task task in tarefasEmExecucao)
            {
                if (!task.IsCompleted)
                {
                    tarefasAtivas.Add(task);
                }
            }

            // Substituir a coleção antiga pela nova contendo apenas tarefas ativas
            tarefasEmExecucao = tarefasAtivas;
        }

        /// <summary>
        /// Awaits only the acquisition and records the print task in the bag without awaiting it.
        /// The loop's WhenAll therefore returns once every job has either started or been skipped.
        /// </summary>
        private async Task IniciarProcessamentoSeDisponivelAsync(TrabalhoImpressao trabalho, ConcurrentBag<Task> tarefasEmExecucao)
        {
            if (await TentarObterRecursosParaTrabalho(trabalho))
            {
                Task tarefa = ProcessarTrabalhoAsync(trabalho);
                tarefasEmExecucao.Add(tarefa);
            }
        }

        /// <summary>
        /// Runs only after acquisition succeeded, so it starts out owning the global and printer
        /// slots. It adds the per-file slot, prints on the thread pool, and releases all three in
        /// finally.
        /// </summary>
        private async Task ProcessarTrabalhoAsync(TrabalhoImpressao trabalho)
        {
            SemaphoreSlim semaforoImpressora;
            lock (_semaphoresImpressoras)
                semaforoImpressora = _semaphoresImpressoras[trabalho.NomeImpressora];
            // Normalizing lets different spellings of the same file, such as relative and absolute
            // forms, share one semaphore.
            var caminhoNormalizado = Path.GetFullPath(trabalho.CaminhoArquivo);
            var semaforoArquivo = _semaphoresArquivos.GetOrAdd(caminhoNormalizado, _ => new SemaphoreSlim(1, 1));

            // Waits without a timeout, so a second job for the same file keeps its global and
            // printer slots while the first one prints.
            await semaforoArquivo.WaitAsync();

            try
            {
                await Task.Run(() => ProcessarTrabalho(trabalho));
            }
            finally
            {
                semaforoArquivo.Release();

                // Once more than 30 paths are tracked, this path's entry is removed after its
                // release to keep the dictionary small. The next job for the path gets a new
                // semaphore from GetOrAdd.
                if (_semaphoresArquivos.Count > 30)
                {
                    _semaphoresArquivos.TryRemove(caminhoNormalizado, out _);
                }

                // Released after the file slot, in reverse order of acquisition.
                semaforoImpressora.Release();
                _semaphoreGlobal.Release();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It stamps timing and status on the job, updates
        /// statistics, logs, and raises ImpressaoFinalizada on success or ErroImpressao on failure.
        /// </summary>
        private void ProcessarTrabalho(TrabalhoImpressao trabalho)
        {
            var stopwatch = Stopwatch.StartNew();
            trabalho.InicioProcessamento = DateTime.Now;
            // Measured in seconds. Example: created at 10:00:00.0 and started at 10:00:02.5 gives
            // 2.5.
            trabalho.TempoNaFila = (trabalho.InicioProcessamento.Value - trabalho.DataCriacao).TotalSeconds;

            int quantidadeAtual;

            lock (_lockFila)
            {
                // This count excludes the current job, which acquisition already removed from the
                // queue.
                quantidadeAtual = _filaImpressao.Count;
            }

            try
            {
                trabalho.Status = StatusTrabalhoImpressaoEnum.EmProcessamento;
                ImprimirDocumento(trabalho);

                trabalho.Status = StatusTrabalhoImpressaoEnum.Concluido;
                trabalho.DataConclusao = DateTime.Now;

                stopwatch.Stop();
                // Stored in milliseconds; the log converts it to seconds, so 1530 ms becomes 1.53.
                trabalho.TempoProcessamento = stopwatch.ElapsedMilliseconds;

                Interlocked.Increment(ref _totalProcessados);
                Interlocked.Increment(ref Estatisticas._trabalhosProcessados);
                Interlocked.Add(ref Estatisticas._tempoTotalProcessamento, trabalho.TempoProcessamento);

                double tempoSegundos = trabalho.TempoProcessamento / 1000.0;
                
                log.Info
                    (
                    "Concluído - Arquivo: " + trabalho.CaminhoArquivo + "\n" +
                    $"  Empresa: {trabalho.EmpresaId}\n" +
                    $"  Prioridade: {trabalho.Prioridade}\n" +
                    $"  TamanhoArquivo: {trabalho.TamanhoArquivo}\n" +
                    $"  TempoNaFila: {trabalho.TempoNaFila}\n" +
                    $"  TempoProcessamento: {tempoSegundos}\n" +
                    $"  TotalNaFila: {quantidadeAtual}\n" +
                    $"  TotalProcessado: {_totalProcessados}" +
                    $"  GUID: {trabalho.Id}"
                    );

                // Raised inside the try. If a handler throws, the catch below marks a job that was
                // already counted as processed as Falha and raises ErroImpressao for it.
                OnImpressaoFinalizada(new TrabalhoImpressaoEventArgs(trabalho));
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                trabalho.Status = StatusTrabalhoImpressaoEnum.Falha;
                trabalho.MensagemErro = ex.Message;
                trabalho.TempoProcessamento = stopwatch.ElapsedMilliseconds;

                Interlocked.Increment(ref Estatisticas._trabalhosFalha);
                log.Error($"Erro ao processar trabalho ID {trabalho.Id}: {ex.Message}", ex);

                OnErroImpressao(new ErroImpressaoEventArgs(trabalho, ex));
            }
        }

        /// <summary>
        /// Executa o processo físico de impressão
        /// </summary>
        public void ImprimirDocumento(TrabalhoImpressao trabalho)
        {
            // Shared by the queue and the manual path. Failures are logged and rethrown, so the
            // caller decides the job's status.
            try
            {
                log.Info
                (
                "Imprimindo arquivo "
                + Path.GetFileName(trabalho.CaminhoArquivo)
                + " na impressora " + trabalho.NomeImpressora
                );

                var stopwatch = Stopwatch.StartNew();

                using (PdfDocumentProcessor processador = new PdfDocumentProcessor())
                {
                    processador.LoadDocument(trabalho.CaminhoArquivo);

                    // validar e garantir configuração de impressora
                    var settings = trabalho.ConfiguracaoImpressao;
                    // Forces PrinterName to the job's printer, modifying the job's own settings
                    // object in place.
                    if (string.IsNullOrEmpty(settings.Settings.PrinterName) ||
                        settings.Settings.PrinterName != trabalho.NomeImpressora)
                    {
                        settings.Settings.PrinterName = trabalho.NomeImpressora;
                    }

                    // Se for impressora PDF, configurar destino automaticamente
                    if (trabalho.EImpressoraPdf  || _auxiliarImpressao
                        .EhImpressoraPdf(trabalho.NomeImpressora))
                    {
                        // A PDF printer is recognized either by the job's flag or by the helper's
                        // name check. For those printers the output is sent to a file chosen by
                        // the method below.
                        ConfigurarDestinoParaImpressoraPdf(settings, trabalho);
                    }

                    processador.Print(settings);
                }

                stopwatch.Stop();
                int tempoImpressao = (int)stopwatch.ElapsedMilliseconds;

                log.Info($"Impressão concluída em {tempoImpressao}ms");
            }
            catch (Exception ex)
            {
                log.Error($"Erro ao imprimir: {ex.Message}", ex);
                throw;
            }
        }

        /// <summary>
        /// Points printer output at a file in CaminhoImpressoraPdf named after the source file.
        /// Example: source …\nota.xml and folder D:\saida give D:\saida\nota.pdf; if that file
        /// exists, the name becomes D:\saida\&lt;yyyyMMdd_HHmmss&gt;_nota.pdf.
        /// </summary>
        private void ConfigurarDestinoParaImpressoraPdf
            (PdfPrinterSettings settings, TrabalhoImpressao trabalho)
        {
            try
            {
                string pastaImpressoraPdf = trabalho.CaminhoImpressoraPdf;

                // Verificar se a pasta configurada existe
                if (string.IsNullOrEmpty(pastaImpressoraPdf) || !Directory.Exists(pastaImpressoraPdf))
                {
                    // A missing or empty folder aborts the print, because this exception is logged
                    // and rethrown through ImprimirDocumento.
                    throw new DirectoryNotFoundException("Pasta de impressora PDF não encontrada: "
                        + pastaImpressoraPdf);
                }

                // Gerar nome único para o arquivo baseado no arquivo original
                string nomeArquivoPdf = Path.GetFileNameWithoutExtension(trabalho.CaminhoArquivo)
                    + ".pdf";
                string caminhoCompletoPdf = Path.Combine(trabalho.CaminhoImpressoraPdf,
                    nomeArquivoPdf);

                // Verificar se arquivo já existe e gerar nome novo se necessário
                if (_auxiliarImpressao.ArquivoExiste(caminhoCompletoPdf))
                {
                    caminhoCompletoPdf = Path.Combine(trabalho.CaminhoImpressoraPdf,
                        $"{DateTime.Now:yyyyMMdd_HHmmss}_{nomeArquivoPdf}");
                }

                // Configurar as propriedades de impressão para salvar no arquivo PDF
                PrinterSettings printerSettings = settings.Settings;
                if (printerSettings != null)
                {
                    // PrintToFile together with PrintFileName makes the printer write its output
                    // to that path.
                    printerSettings.PrintFileName = caminhoCompletoPdf;
                    printerSettings.PrintToFile = true;
                }

                log.Info($"Configurado destino automático para impressora PDF: {caminhoCompletoPdf}");
            }
            catch (Exception ex)
            {
                log.Error
                    (
                    $"Não foi possível configurar destino automático para impressora PDF: {ex.Message}",
                    ex
                    );

                throw;
            }
        }

        /// <summary>
        /// Retorna o status atual da fila de impressão
        /// </summary>
        public StatusFilaImpressao ObterStatusFila()
        {
            // Queue figures are read under the queue lock and semaphore figures outside it, so the
            // two may reflect slightly different moments.
            StatusFilaImpressao status = new StatusFilaImpressao();

            lock (_lockFila)
            {
                status.TotalItensNaFila = _filaImpressao.Count;

                // Contagem por prioridade
                status.ContagemPorPrioridade = _filaImpressao
                    .GroupBy(t => t.Prioridade)
                    .ToDictionary(g => g.Key, g => g.Count());
            }

            // Slots in use equal capacity minus free slots; for example, MaxConcorrencia 6 with
            // CurrentCount 4 gives 2. A slot stays taken from acquisition until printing ends,
            // including time spent waiting on the per-file semaphore.
            status.ImprecoesEmAndamento = MaxConcorrencia - _semaphoreGlobal.CurrentCount;
            status.MaxConcorrencia = MaxConcorrencia;

            // Returns the live statistics object rather than a snapshot.
            status.EstatisticasGlobais = Estatisticas;

            lock (_semaphoresImpressoras)
            {
                foreach (var kvp in _semaphoresImpressoras)
                {
                    // Has one entry per printer that has a semaphore; concurrency is computed the
                    // same way as the global figure.
                    status.StatusImpressoras[kvp.Key] = new StatusImpressora
                    {
                        NomeImpressora = kvp.Key,
                        TrabalhosConcorrentes = MaxPorImpressora - kvp.Value.CurrentCount,
                        MaximoConcorrencia = MaxPorImpressora
                    };
                }
            }

            return status;
        }

        /// <summary>
        /// Medio uses Math.Max(6, cores/2), so 16 cores give 8 and 8 cores give 6. Alto uses
        /// Math.Max(8, cores*3/2), so 16 cores give 24 and 4 cores give 8. Unknown values fall back
        /// to Baixo's 2 and 1. Called after construction, it changes reported figures and newly
        /// created printer semaphores, but not existing semaphores.
        /// </summary>
        public void DefinirPerfilDeRecursos(PerfilDeRecursosEnum perfil)
        {
            switch (perfil)
            {
                case PerfilDeRecursosEnum.Baixo:
                    MaxConcorrencia = 2;
                    MaxPorImpressora = 1;
                    break;
                case PerfilDeRecursosEnum.Medio:
                    MaxConcorrencia = Math.Max(6, Environment.ProcessorCount / 2);
                    MaxPorImpressora = 4;
                    break;
                case PerfilDeRecursosEnum.Alto:
                    MaxConcorrencia = Math.Max(8, Environment.ProcessorCount * 3 / 2);
                    MaxPorImpressora = 12;
                    break;
                default:
                    MaxConcorrencia = 2;
                    MaxPorImpressora = 1;
                    break;
            }
        }

        /// <summary>
        /// Libera recursos quando o serviço não é mais necessário
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeat calls return at once. The finalizer path with disposing false only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                _cancellationTokenSource?.Cancel();
                try
                {
                    // Returns after at most 5 seconds whether or not the loop and its prints have
                    // finished; an AggregateException from the task is swallowed.
                    _processadorFila?.Wait(TimeSpan.FromSeconds(5));
                }
                catch (AggregateException)
                {
                    // Ignorar exceções de cancelamento
                }

                _cancellationTokenSource?.Dispose();
                _semaphoreGlobal.Dispose();

                lock (_semaphoresImpressoras)
                {
                    foreach (var semaforo in _semaphoresImpressoras.Values)
                    {
                        semaforo.Dispose();
                    }
                }

                log.Info("Serviço de impressão finalizado");
            }

            _disposed = true;
        }

        /// <summary>
        /// Both raisers invoke handlers synchronously on the thread raising the event, which for
        /// queued jobs is a thread-pool thread.
        /// </summary>
        protected virtual void OnErroImpressao(ErroImpressaoEventArgs e)
        {
            ErroImpressao?.Invoke(this, e);
        }

        protected virtual void OnImpressaoFinalizada(TrabalhoImpressaoEventArgs e)
        {
            ImpressaoFinalizada?.Invoke(this, e);
        }

        ~ServicoDeImpressora()
        {
            Dispose(false);
        }
    }

    // Classes de evento
    public class ErroImpressaoEventArgs : EventArgs
    {
        public TrabalhoImpressao Trabalho { get; }
        public Exception Erro { get; }

        public ErroImpressaoEventArgs(TrabalhoImpressao trabalho, Exception erro)
        {
            Trabalho = trabalho;
            Erro = erro;
        }
    }

    public class TrabalhoImpressaoEventArgs : EventArgs
    {
        public TrabalhoImpressao Trabalho { get; }

        public TrabalhoImpressaoEventArgs(TrabalhoImpressao trabalho)
        {
            Trabalho = trabalho;
        }
    }

    // Classe de status
    public class StatusFilaImpressao
    {
        public int TotalItensNaFila { get; set; }
        public int ImprecoesEmAndamento { get; set; }
        public int MaxConcorrencia { get; set; }
        /// <summary>
        /// Only priorities currently present in the queue appear as keys.
        /// </summary>
        public Dictionary<PrioridadeImpressaoEnum, int> ContagemPorPrioridade { get; set; } = new Dictionary<PrioridadeImpressaoEnum, int>();
        public Dictionary<string, StatusImpressora> StatusImpressoras { get; set; } = new Dictionary<string, StatusImpressora>();
        public EstatisticasImpressao EstatisticasGlobais { get; set; }
    }

    public class StatusImpressora
    {
        public string NomeImpressora { get; set; }
        /// <summary>
        /// Holds MaxPorImpressora minus the printer semaphore's free slots.
        /// </summary>
        public int TrabalhosConcorrentes { get; set; }
        public int MaximoConcorrencia { get; set; }
    }

    public class TrabalhoImpressao
    {
        public Guid Id { get; set; }
        public string CaminhoArquivo { get; set; }
        public PdfPrinterSettings ConfiguracaoImpressao { get; set; }
        public string NomeImpressora { get; set; }
        public PrioridadeImpressaoEnum Prioridade { get; set; }
        public StatusTrabalhoImpressaoEnum Status { get; set; }
        public string MensagemErro { get; set; }
        public DateTime DataCriacao { get; set; }
        public DateTime? DataConclusao { get; set; }
        public DateTime? InicioProcessamento { get; set; }
        public int EmpresaId { get; set; }
        /// <summary>
        /// Holds the size in bytes, read once when the job is created.
        /// </summary>
        public long TamanhoArquivo { get; set; }
        /// <summary>
        /// Measured in seconds from DataCriacao to InicioProcessamento.
        /// </summary>
        public double TempoNaFila { get; set; }
        /// <summary>
        /// Measured in milliseconds.
        /// </summary>
        public long TempoProcessamento { get; set; }
        public long BatchId { get; set; }
        /// <summary>
        /// Indica se é impressora PDF
        /// </summary>
        public bool EImpressoraPdf { get; set; }
        /// <summary>
        /// Caminho automático da impressora PDF se aplicável
        /// </summary>
        public string CaminhoImpressoraPdf { get; set; }
    }
}
