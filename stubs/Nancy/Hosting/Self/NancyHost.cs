// Small replacement for Nancy 2 (over HttpListener): the self host. It listens on the base address (a
// "localhost" host listens on every address, as Nancy's default RewriteLocalhost), answers each request
// on the thread pool through the bootstrapper and reports failures to UnhandledExceptionCallback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Nancy.Bootstrapper;

namespace Nancy.Hosting.Self
{
    /// <summary>
    /// UrlReservations.CreateAutomatically is only stored and no URL is ever reserved, unlike
    /// Nancy, which can add a reservation with netsh. Start initialises the bootstrapper and runs a
    /// background thread that queues each request to the thread pool. Stop nulls the field before
    /// stopping, so the loop then ends without reporting.
    /// </summary>
    public class UrlReservations
    {
        public bool CreateAutomatically { get; set; }
    }

    public class HostConfiguration
    {
        public UrlReservations UrlReservations { get; set; } = new UrlReservations();

        public bool AllowChunkedEncoding { get; set; } = true;

        public Action<Exception> UnhandledExceptionCallback { get; set; } = e => { };
    }

    public class NancyHost : IDisposable
    {
        private readonly Uri _baseUri;
        private readonly INancyBootstrapper _bootstrapper;
        private readonly HostConfiguration _configuration;
        private HttpListener _listener;

        public NancyHost(Uri baseUri, INancyBootstrapper bootstrapper, HostConfiguration configuration)
        {
            _baseUri = baseUri;
            _bootstrapper = bootstrapper;
            _configuration = configuration ?? new HostConfiguration();
        }

        public void Start()
        {
            _bootstrapper.Initialise();
            var prefix = _baseUri.ToString();
            if (_baseUri.IsLoopback && _baseUri.Host == "localhost")
            {
                prefix = _baseUri.Scheme + "://+:" + _baseUri.Port + _baseUri.AbsolutePath;
            }

            _listener = new HttpListener();
            _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            _listener.Start();
            var listener = _listener;
            new Thread(() => Listen(listener)) { IsBackground = true, Name = "NancyHost" }.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null && listener.IsListening)
            {
                listener.Stop();
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e)
                {
                    if (listener.IsListening)
                    {
                        _configuration.UnhandledExceptionCallback(e);
                    }

                    continue;
                }

                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private void Answer(HttpListenerContext listenerContext)
        {
            try
            {
                Response response;
                var body = new MemoryStream();
                try
                {
                    var nancyContext = new NancyContext { Request = ToRequest(listenerContext.Request) };
                    _bootstrapper.Handle(nancyContext);
                    response = nancyContext.Response;
                    // Contents go to a memory buffer before any status or header is sent, so an
                    // exception while writing them still becomes a 500 with an empty body.
                    response.Contents?.Invoke(body);
                }
                catch (Exception e)
                {
                    _configuration.UnhandledExceptionCallback(e);
                    response = new Response { StatusCode = HttpStatusCode.InternalServerError };
                    body.SetLength(0);
                }

                Write(response, body, listenerContext.Response);
            }
            catch (Exception e)
            {
                _configuration.UnhandledExceptionCallback(e);
            }
            finally
            {
                try
                {
                    listenerContext.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static Request ToRequest(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            if (request.HasEntityBody)
            {
                request.InputStream.CopyTo(body);
                body.Position = 0;
            }

            var headers = request.Headers.AllKeys.ToDictionary(k => k, k => (IEnumerable<string>)request.Headers.GetValues(k));
            var url = new Url
            {
                Scheme = request.Url.Scheme,
                HostName = request.Url.Host,
                Port = request.Url.Port,
                Path = request.Url.AbsolutePath,
                Query = request.Url.Query
            };
            return new Request(request.HttpMethod, url, body, headers, request.RemoteEndPoint?.Address.ToString());
        }

        private void Write(Response response, MemoryStream contents, HttpListenerResponse output)
        {
            output.StatusCode = (int)response.StatusCode;
            output.ContentType = response.ContentType;
            foreach (var header in response.Headers.Where(h => !string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)))
            {
                output.Headers[header.Key] = header.Value;
            }

            // With chunking allowed, a response lacking its own Content-Length header is sent
            // chunked; otherwise the buffered length is sent.
            if (_configuration.AllowChunkedEncoding && !response.Headers.ContainsKey("Content-Length"))
            {
                output.SendChunked = true;
            }
            else
            {
                output.ContentLength64 = contents.Length;
            }

            contents.Position = 0;
            contents.CopyTo(output.OutputStream);
        }
    }
}
