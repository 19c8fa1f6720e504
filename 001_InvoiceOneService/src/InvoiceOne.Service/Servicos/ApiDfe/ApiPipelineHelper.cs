/*
 * Wraps each API route handler in a process-wide concurrency limit, with timing and logging around
 * it. ExecuteWithPipeline gets the shared SemaphoreSlim from GetOrCreateGate and waits up to 60
 * seconds for a slot. It then runs the handler and gives the slot back in finally, whether the
 * handler returned or threw. The semaphore is rebuilt whenever
 * ServiceConfig.ApiMaxConcurrentRequests changes, and a value of zero or less turns the limit off.
 * Handler exceptions are always rethrown; they are sorted only so that client disconnects log as
 * warnings and everything else as errors.
 */
using System;
using System.Diagnostics;
using InvoiceOne.Service.Configuration;
using Nancy;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.ApiDfe
{
    /// <summary>
    /// ExecuteWithPipeline = gate GLOBAL (1 único semáforo por processo). Cada rota passa por este gate.
    /// </summary>
    public static class ApiPipelineHelper
    {
        private static readonly ILog Log = LogFactory.GetLog("ApiPipelineHelper");
        /// <summary>
        /// Shared by all routes; when the configured limit changes it is replaced by a new
        /// semaphore, not resized.
        /// </summary>
        private static System.Threading.SemaphoreSlim _concurrencyGate;
        /// <summary>
        /// Limit the current gate was built with; -1 means no gate exists yet, so the first call
        /// with a positive limit always creates one.
        /// </summary>
        private static int _configuredMaxConcurrent = -1;
        private static readonly object _gateInitLock = new object();

        /// <summary>
        /// Double-checked creation: the unlocked test serves the common case, and the repeat test
        /// inside the lock stops two threads that both saw a changed limit from building two
        /// semaphores. Example: the limit goes from 4 to 8, so the next caller builds a
        /// SemaphoreSlim(8, 8), stores 8 and disposes the 4-slot one.
        /// </summary>
        private static System.Threading.SemaphoreSlim GetOrCreateGate()
        {
            var max = ServiceConfig.ApiMaxConcurrentRequests;
            // Zero or negative disables the gate; the caller treats null as no limit.
            if (max <= 0) return null;
            if (_concurrencyGate != null && _configuredMaxConcurrent == max)
                return _concurrencyGate;
            lock (_gateInitLock)
            {
                if (_concurrencyGate != null && _configuredMaxConcurrent == max)
                    return _concurrencyGate;
                var oldGate = _concurrencyGate;
                _concurrencyGate = new System.Threading.SemaphoreSlim(max, max);
                _configuredMaxConcurrent = max;
                oldGate?.Dispose();
            }
            return _concurrencyGate;
        }

        public static Response ExecuteWithPipeline(NancyContext context, string routeName, Func<Response> handler)
        {
            var sw = Stopwatch.StartNew();
            var method = context.Request?.Method ?? "?";
            var path = context.Request?.Url?.Path ?? "?";
            var query = context.Request?.Url?.Query ?? "";
            var remote = ObterRemoteEndpoint(context);
            var gate = GetOrCreateGate();
            // On timeout a 503 JSON reply is returned before entering try, so no Release runs for
            // a slot that was never taken.
            if (gate != null && !gate.Wait(System.TimeSpan.FromSeconds(60)))
            {
                Log.Warn($"Pipeline gate timeout. Route={routeName} Path={path} Remote={remote}");
                return context.ObterJsonResponse("Servidor sob carga. Tente novamente.", HttpStatusCode.ServiceUnavailable);
            }
            try
            {
                var response = handler();
                sw.Stop();
                Log.Debug($"Request OK Method={method} Path={path} Query={query} Remote={remote} DurationMs={sw.ElapsedMilliseconds}");
                return response;
            }
            catch (Exception ex)
            {
                sw.Stop();

                if (ÉExceçãoDeDesconexão(ex))
                {
                    Log.Warn(
                        $"Cliente desconectou Route={routeName} Path={path} Remote={remote} DurationMs={sw.ElapsedMilliseconds} Msg={ex.Message}");
                    throw;
                }

                Log.Error($"Erro na rota {routeName} Path={path} DurationMs={sw.ElapsedMilliseconds}", ex);
                throw;
            }
            finally
            {
                // Releases the same gate instance that was waited on, even if the shared field has
                // been replaced since.
                gate?.Release();
            }
        }

        private static string ObterRemoteEndpoint(NancyContext context)
        {
            try
            {
                var req = context.Request;
                var addr = req?.UserHostAddress;
                return string.IsNullOrEmpty(addr) ? "?" : addr;
            }
            catch
            {
                return "?";
            }
        }

        /// <summary>
        /// Walks the exception and each inner exception. Returns true on an HttpListenerException,
        /// or on an IOException whose message contains pipe or connection, ignoring case.
        /// </summary>
        private static bool ÉExceçãoDeDesconexão(Exception ex)
        {
            if (ex is null)
                return false;

            for (var atual = ex; atual != null; atual = atual.InnerException)
            {
                if (atual is System.Net.HttpListenerException)
                    return true;

                if (atual is System.IO.IOException ioEx &&
                    ioEx.Message != null &&
                    (ioEx.Message.IndexOf("pipe", StringComparison.OrdinalIgnoreCase) >= 0 ||
                     ioEx.Message.IndexOf("connection", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
