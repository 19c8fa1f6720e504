/*
 * A Windows service that hosts a Nancy HTTP API on localhost at the configured port, falling back
 * to 5000 when none is set. A background worker first tries to start the host with retries and
 * exponential backoff. It then runs ExecutarRecebimentoDfe on every pass of
 * ProcessoDoServico.ExecutarInfinitamente, which tries again whenever no host is running. The
 * _host field is shared between the worker thread and OnStop and is read and written only under
 * _hostLock. Unhandled exceptions inside Nancy go to a logger that records client disconnects as
 * warnings and everything else as errors.
 */
using Nancy;
using Nancy.Hosting.Self;
using System;
using System.ComponentModel;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.Service.Configuration;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeRecebimentoApi : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeRecebimentoApi");
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeRecebimentoApi",
            ClasseDoServico = typeof(ServicoDeRecebimentoApi),
            Commando = $"--recebimento_api",
            NomeDeExibicao = $"TaxPlus NF-e [Serviço API NF-e]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        /// <summary>
        /// Cancellation support is required for the CancelAsync call in OnStop.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker
        {
            WorkerSupportsCancellation = true
        };

        // Host da Nancy. Armazenado como campo para podermos fazer Stop no host.
        private NancyHost _host;
        /// <summary>
        /// Guards every read and write of _host. The actual Start call runs outside the lock, so
        /// OnStop can take the lock while a start attempt is still in progress.
        /// </summary>
        private readonly object _hostLock = new object();

        private IContainer components;

        public ServicoDeRecebimentoApi()
        {
            InitializeComponent();
            // Overrides the class name that InitializeComponent assigned, so it must stay after
            // that call.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // e.Error is set only if an exception escapes DoWork, whose own catch normally
                // absorbs them.
                if (e.Error != null)
                {
                    Log.Fatal("Serviço de Recebimento API [Completed com erro]", e.Error);
                }
                else
                {
                    Log.Info("Serviço de Recebimento API [Completed]");
                }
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
                Log.Info("Serviço de Recebimento API [INICIANDO]");
                // Guards against InvalidOperationException from RunWorkerAsync if the worker is
                // still running from an earlier start.
                if (!_backgroundWorker.IsBusy)
                {
                    _backgroundWorker.RunWorkerAsync();
                }
                Log.Info("Serviço de Recebimento API [INICIADO]");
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
                Log.Info("Serviço de Recebimento API [PARANDO]");

                // Sinaliza cancelamento e espera o backgroundWorker terminar
                if (_backgroundWorker.IsBusy)
                {
                    // Cancellation is requested first so the worker loop can wind down while the
                    // host is being stopped.
                    _backgroundWorker.CancelAsync();
                }

                lock (_hostLock)
                {
                    try
                    {
                        // The finally clears _host even when Stop throws, so a later start attempt
                        // does not treat a failed host as running.
                        _host?.Stop();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Erro ao parar o NancyHost", ex);
                    }
                    finally
                    {
                        _host = null;
                    }
                }

                // Polls every 200 ms until DoWork returns.
                while (_backgroundWorker.IsBusy)
                {
                    Thread.Sleep(200);
                }

                Log.Info("Serviço de Recebimento API [PARADO]");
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
                // Inicia o host Nancy com tentativas/backoff
                TentarIniciarNancyHostComRetry(maxTentativas: 5, baseDelayMs: 2000);
                // The result of the initial startup attempt is ignored, so the loop starts even if
                // the host failed; each pass then tries again.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker,
                    DefinicaoDeServico, ExecutarRecebimentoDfe);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        /// When the host is already running the helper returns true at once, so GC.Collect(0) runs
        /// on every pass. Otherwise up to 3 attempts are made, with waits of 2000 and 4000 ms
        /// between them.
        /// </summary>
        private void ExecutarRecebimentoDfe()
        {
            // Tenta iniciar o host com poucas tentativas a cada execução
            if (TentarIniciarNancyHostComRetry(maxTentativas: 3, baseDelayMs: 2000))
            {
                // Forçar a coleta de lixo
                GC.Collect(0);
            }
        }

        /// <summary>
        /// Tenta iniciar o NancyHost aqui com retry e backoff exponencial.
        /// Caso falhe após todas as tentativas, retorna false e registra log.
        /// O host é armazenado em _host para possibilitar Stop no OnStop.
        /// </summary>
        private bool TentarIniciarNancyHostComRetry(int maxTentativas = 5, int baseDelayMs = 2000)
        {
            // Evita iniciar duas vezes
            lock (_hostLock)
            {
                // Fast path: a stored host means the API is already up.
                if (_host != null)
                {
                    return true;
                }

                // High memory consumption returns false before any attempt and before any sleep.
                if (AtingiuConsumo())
                {
                    Log.Debug("Aguardando análise do Consumo de Memória");
                    return false;
                }
            }

            var portaConfig = string.IsNullOrEmpty(ServiceConfig.PortaApi) ? "5000" : ServiceConfig.PortaApi;
            var urlBase = "http://localhost:" + portaConfig;

            for (int tentativa = 1; tentativa <= maxTentativas; tentativa++)
            {
                try
                {
                    // Verifica antes de tentar
                    lock (_hostLock)
                    {
                        // Re-checked at each attempt, so a host stored by another caller or a
                        // consumption spike during backoff ends the retries early.
                        if (_host != null) return true;
                        if (AtingiuConsumo()) return false;
                    }

                    Log.Debug($"Iniciando a API em {urlBase} (tentativa {tentativa}/{maxTentativas})");

                    // Asks Nancy to create URL reservations automatically and routes its unhandled
                    // exceptions to LogarExceptionDaAplicacao.
                    var hostConfiguration = new HostConfiguration
                    {
                        UrlReservations = new UrlReservations { CreateAutomatically = true },
                        AllowChunkedEncoding = false,
                        UnhandledExceptionCallback = LogarExceptionDaAplicacao
                    };

                    // A new host is built on each attempt, and a host whose Start throws is never
                    // stored in _host.
                    var nancyHost = new NancyHost(new Uri(urlBase), new DefaultNancyBootstrapper(), hostConfiguration);
                    nancyHost.Start();

                    // Armazena o host para poder parar depois, no OnStop
                    lock (_hostLock)
                    {
                        // Se outro setup concorrente já tiver iniciado, pare o que criamos e retorne sucesso
                        if (_host != null)
                        {
                            // Another caller stored a host first, so the one just started is
                            // stopped quietly and the existing one is kept.
                            try { nancyHost.Stop(); } catch { }
                            return true;
                        }
                        _host = nancyHost;
                    }

                    Log.Info("API iniciada com sucesso");
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Warn($"Tentativa {tentativa}/{maxTentativas} falhou ao iniciar API: {ex.Message}");

                    // Se for última tentativa, loga e retorna false
                    if (tentativa == maxTentativas)
                    {
                        // On the final failure the exception is logged and any stored host is
                        // stopped and cleared, so the next call starts from scratch.
                        Log.Error("Houve um erro ao tentar iniciar a API após todas as tentativas", ex);
                        // Não propague a exceção aqui — serviço deve continuar (mas o web server não subiu).
                        lock (_hostLock)
                        {
                            try
                            {
                                _host?.Stop();
                            }
                            catch { }
                            finally
                            {
                                _host = null;
                            }
                        }
                        return false;
                    }

                    // Backoff exponencial
                    var delay = baseDelayMs * (1 << (tentativa - 1)); // base * 2^(tentativa-1)
                    // The delay doubles from the base: attempts 1, 2, 3 and 4 wait 2000, 4000,
                    // 8000 and 16000 ms. The last attempt returns without sleeping, so 5 attempts
                    // sleep at most 30000 ms in total.
                    Log.Debug($"Aguardando {delay} ms antes da próxima tentativa");
                    Thread.Sleep(delay);
                    // loop tentará novamente
                }
            }

            // Reached only when maxTentativas is less than 1, so the loop body never runs.
            return false;
        }

        private static bool AtingiuConsumo()
        {
            // The comparison is strict, so a consumption exactly equal to the limit still allows
            // the host to start.
            var limiteDeConsumo = System.Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            ProcessoDoServico.AtualizarConsumoDoServico(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico
                .ObterConsumoDoServico(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico) > limiteDeConsumo;
        }

        /// <summary>
        /// Called by Nancy for exceptions its pipeline did not handle.
        /// </summary>
        private static void LogarExceptionDaAplicacao(Exception obj)
        {
            if (ÉExceçãoDeDesconexãoDoCliente(obj))
            {
                // Não é erro de negócio — o cliente abortou/cancelou/rede caiu.
                Log.Warn("Desconexão ou abort de I/O (cliente/shutdown). Tratado como evento esperado. Detalhes: " + obj.Message, obj);
                return;
            }

            // Tudo o mais continua sendo Error.
            Log.Error("AppError : " + obj.Message, obj);
        }

        /// <summary>
        /// Returns true only for exceptions recognized as a client disconnect or an aborted I/O
        /// operation; null returns false.
        /// </summary>
        private static bool ÉExceçãoDeDesconexãoDoCliente(Exception ex)
        {
            if (ex == null) return false;

            // An AggregateException is true if any of its inner exceptions matches, checked
            // recursively; otherwise it is false without checking its own InnerException.
            if (ex is AggregateException ag)
            {
                foreach (var inner in ag.InnerExceptions)
                    if (ÉExceçãoDeDesconexãoDoCliente(inner)) return true;
                return false;
            }

            // Walks the InnerException chain from the outer exception inward, looking for
            // HttpListenerException or IOException.
            for (var ex2 = ex; ex2 != null; ex2 = ex2.InnerException)
            {
                if (ex2 is HttpListenerException http)
                {
                    unchecked
                    {
                        // The unchecked cast reinterprets a negative int ErrorCode as uint, so it
                        // can be compared with the hex constants below.
                        var code = (uint)http.ErrorCode;

                        if (code == 0x80004005u ||                // E_FAIL
                            code == 0x80004004u ||                // E_ABORT
                            code == 0x80072746u)                  // WSAECONNRESET
                            return true;
                    }

                    var msg = ex2.Message ?? "";
                    // If the code does not match, the message is searched with case-insensitive
                    // substrings.
                    if (msg.IndexOf("network", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("no longer available", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("disconnect", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("pipe", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("I/O operation has been aborted", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("aborted because of either a thread exit", StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;

                    // The first HttpListenerException settles the answer: if neither its code nor
                    // its message matches, exceptions deeper in the chain are not examined.
                    return false;
                }

                // An IOException returns true only on a message match; otherwise the walk
                // continues to its inner exception.
                if (ex2 is System.IO.IOException ioex)
                {
                    var msg = ioex.Message ?? "";
                    if (msg.IndexOf("pipe", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("connection", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("I/O operation has been aborted", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        msg.IndexOf("aborted because of either a thread exit", StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }
            }

            return false;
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
            ServiceName = "ServicoDeRecebimentoApi";
        }
    }
}
