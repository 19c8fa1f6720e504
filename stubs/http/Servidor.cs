// Base of the small HTTP stand-ins of stubs/ for outside servers (cloud, adn, nfst, bhnfse, cclasstrib): it reads
// the options --port N and --dir FOLDER, listens on http://127.0.0.1:N/ (HttpListener) and answers each request with
// what the stand-in's handler returns; a handler's exception is answered 500 with its message.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ServidorHttpLocal
{
    public class Resposta
    {
        public int Status = 200;
        public string Corpo = string.Empty;
        public string Tipo = "application/json; charset=utf-8";
    }

    public static class Servidor
    {
        public static string Pasta { get; private set; } = Directory.GetCurrentDirectory();

        public static void Executar(string nome, string[] args, int porta, Func<HttpListenerRequest, Resposta> atender)
        {
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port")
                    porta = int.Parse(args[i + 1]);
                if (args[i] == "--dir")
                    Pasta = Path.GetFullPath(args[i + 1]);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{porta}/");
            listener.Start();
            Console.WriteLine($"{nome} em http://127.0.0.1:{porta}/, pasta [{Pasta}]");
            while (true)
            {
                var contexto = listener.GetContext();
                Resposta resposta;
                try
                {
                    resposta = atender(contexto.Request);
                }
                catch (Exception ex)
                {
                    resposta = new Resposta { Status = 500, Corpo = ex.Message, Tipo = "text/plain; charset=utf-8" };
                }
                var bytes = Encoding.UTF8.GetBytes(resposta.Corpo);
                contexto.Response.StatusCode = resposta.Status;
                contexto.Response.ContentType = resposta.Tipo;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        public static string Texto(HttpListenerRequest pedido)
        {
            return new StreamReader(pedido.InputStream, Encoding.UTF8).ReadToEnd();
        }
    }
}
