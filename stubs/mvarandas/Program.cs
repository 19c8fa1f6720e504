// Stand-in for M. Varandas' API (the PDV vendor's web API that hands out a company's POS movement files), which can't
// be reached from here: a small HTTP server on loopback (HttpListener) answering from the folder it is given.
// The folder holds one subfolder per company code with "acesso.txt" (lines "usuario:senha") and the movements as zips
// named after their day or month ("2026-12-10.zip", "2026-12.zip"); the situation and exit-date filter a client sends
// are taken but not kept apart (one zip per period). Tokens and download links live while it runs.
//   POST /api/autenticacao  {"cdEmpresa","usuario","senha"}          -> {"token"} or 401
//   GET  /api/movimento?data=...  (Authorization: Bearer token)       -> {"status":"COMPLETED","url"} or {"status":"COMPLETED_NO_MOVEMENT"}
//   GET  /arquivos/{id}.zip                                           -> the zip the URL was given for
// Start: mono MVarandasLocal.exe --port 18360 --dir FOLDER
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MVarandasLocal
{
    /// <summary>
    /// Main reads --port and --dir, and Iniciar starts the listener and a background thread that
    /// passes each request to Atender; Main then sleeps forever, which keeps the process alive.
    /// Atender dispatches on method and path. A login checked against the company's acesso.txt
    /// stores a new token against the company code in _tokens. A movement request maps its bearer
    /// token to that company and its date to a zip, and stores a new id for that zip path in
    /// _arquivos; a download looks the id up there. Answers other than the zip go out as JSON
    /// through Responder, and an exception from Atender becomes a 500.
    /// </summary>
    public class Program
    {
        private readonly string _pasta;
        private readonly int _porta;
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _arquivos = new ConcurrentDictionary<string, string>();

        public Program(string pasta, int porta)
        {
            _pasta = pasta;
            _porta = porta;
        }

        public static int Main(string[] args)
        {
            var porta = 18360;
            var pasta = Directory.GetCurrentDirectory();
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port")
                    porta = int.Parse(args[i + 1]);
                if (args[i] == "--dir")
                    pasta = args[i + 1];
            }
            new Program(pasta, porta).Iniciar();
            Console.WriteLine($"M. Varandas local em http://127.0.0.1:{porta}/, movimentos de [{pasta}] (Ctrl+C para encerrar)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Iniciar()
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{_porta}/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext contexto;
                    try
                    {
                        contexto = _listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    try
                    {
                        Atender(contexto);
                    }
                    catch (Exception ex)
                    {
                        Responder(contexto, 500, new JObject { ["mensagem"] = ex.Message });
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Atender(HttpListenerContext contexto)
        {
            var requisicao = contexto.Request;
            var caminho = requisicao.Url.AbsolutePath.TrimEnd('/');
            if (requisicao.HttpMethod == "POST" && caminho == "/api/autenticacao")
            {
                var corpo = JObject.Parse(new StreamReader(requisicao.InputStream, Encoding.UTF8).ReadToEnd());
                var empresa = (string)corpo["cdEmpresa"] ?? "";
                var acesso = Path.Combine(_pasta, empresa, "acesso.txt");
                if (empresa == "" || empresa.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || empresa.Contains("..") || !File.Exists(acesso)
                    || !File.ReadAllLines(acesso).Any(l => l.Trim() == $"{corpo["usuario"]}:{corpo["senha"]}"))
                {
                    Responder(contexto, 401, new JObject { ["mensagem"] = "Empresa, usuário ou senha inválidos." });
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = empresa;
                Responder(contexto, 200, new JObject { ["token"] = token });
            }
            else if (requisicao.HttpMethod == "GET" && caminho == "/api/movimento")
            {
                var autorizacao = requisicao.Headers["Authorization"] ?? "";
                if (!autorizacao.StartsWith("Bearer ") || !_tokens.TryGetValue(autorizacao.Substring(7), out var empresa))
                {
                    Responder(contexto, 401, new JObject { ["mensagem"] = "Token inválido." });
                    return;
                }
                var data = requisicao.QueryString["data"] ?? "";
                if (!DateTime.TryParseExact(data, new[] { "yyyy-MM-dd", "yyyy-MM" }, null, System.Globalization.DateTimeStyles.None, out _))
                {
                    Responder(contexto, 400, new JObject { ["mensagem"] = $"Data [{data}] inválida." });
                    return;
                }
                var zip = Path.Combine(_pasta, empresa, data + ".zip");
                if (!File.Exists(zip))
                {
                    Responder(contexto, 200, new JObject { ["status"] = "COMPLETED_NO_MOVEMENT" });
                    return;
                }
                var id = Guid.NewGuid().ToString("N");
                _arquivos[id] = zip;
                Responder(contexto, 200, new JObject { ["status"] = "COMPLETED", ["url"] = $"http://127.0.0.1:{_porta}/arquivos/{id}.zip" });
            }
            else if (requisicao.HttpMethod == "GET" && caminho.StartsWith("/arquivos/") && _arquivos.TryGetValue(Path.GetFileNameWithoutExtension(caminho), out var arquivo))
            {
                var bytes = File.ReadAllBytes(arquivo);
                contexto.Response.ContentType = "application/zip";
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
            else
            {
                Responder(contexto, 404, new JObject { ["mensagem"] = $"[{requisicao.HttpMethod} {caminho}] não existe." });
            }
        }

        private static void Responder(HttpListenerContext contexto, int status, JObject corpo)
        {
            var bytes = Encoding.UTF8.GetBytes(corpo.ToString());
            contexto.Response.StatusCode = status;
            contexto.Response.ContentType = "application/json; charset=utf-8";
            contexto.Response.ContentLength64 = bytes.Length;
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }
    }
}
