// Stand-in for the regularity provider that TaxOne asks for the registration situation of a business partner's CNPJ (an
// outside service that can't be reached from here): a small HTTP server on loopback. It checks the CNPJ's check digits
// (a wrong one is refused with 400) and answers from the register it keeps while it runs: PUT /cnpj/{CNPJ} with
// "SITUACAO;descrição" registers a situation (INAPTA, SUSPENSA, BAIXADA, ...); GET /cnpj/{CNPJ} answers
// {"Situacao","Descricao"}, ATIVA for a valid CNPJ with nothing registered. Start: mono RegularidadeLocal.exe --port 18370
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace RegularidadeLocal
{
    public static class Program
    {
        private static readonly ConcurrentDictionary<string, string[]> Registro = new ConcurrentDictionary<string, string[]>();

        public static void Main(string[] args)
        {
            var porta = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 18370;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{porta}/");
            listener.Start();
            Console.WriteLine($"Provedor de regularidade local em http://127.0.0.1:{porta}/");
            while (listener.IsListening)
            {
                var contexto = listener.GetContext();
                int status;
                string corpo;
                try
                {
                    status = Atender(contexto.Request, out corpo);
                }
                catch (Exception ex)
                {
                    status = 500;
                    corpo = Json("Erro", ex.Message);
                }

                var bytes = Encoding.UTF8.GetBytes(corpo);
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        private static int Atender(HttpListenerRequest pedido, out string corpo)
        {
            var partes = pedido.Url.AbsolutePath.Trim('/').Split('/');
            if (partes.Length != 2 || partes[0] != "cnpj")
            {
                corpo = Json("Erro", "Recurso não encontrado");
                return 404;
            }

            var cnpj = partes[1];
            if (!CnpjValido(cnpj))
            {
                corpo = Json("Erro", $"CNPJ {cnpj} inválido");
                return 400;
            }

            if (pedido.HttpMethod == "PUT")
            {
                var situacao = new StreamReader(pedido.InputStream, Encoding.UTF8).ReadToEnd().Split(new[] { ';' }, 2);
                Registro[cnpj] = new[] { situacao[0].Trim().ToUpperInvariant(), situacao.Length > 1 ? situacao[1].Trim() : string.Empty };
            }

            string[] registrada;
            corpo = Registro.TryGetValue(cnpj, out registrada)
                ? Json("Situacao", registrada[0], "Descricao", registrada[1])
                : Json("Situacao", "ATIVA", "Descricao", "Situação cadastral regular");
            return 200;
        }

        // 14 digits whose last two are the modulo-11 check digits of the first 12 and 13 (weights 2..9 from the right).
        private static bool CnpjValido(string cnpj)
        {
            if (cnpj.Length != 14 || !cnpj.All(char.IsDigit) || cnpj.Distinct().Count() == 1)
                return false;
            for (var n = 12; n <= 13; n++)
            {
                var soma = 0;
                for (var i = 0; i < n; i++)
                    soma += (cnpj[i] - '0') * ((n - 1 - i) % 8 + 2);
                var digito = soma % 11 < 2 ? 0 : 11 - soma % 11;
                if (cnpj[n] - '0' != digito)
                    return false;
            }

            return true;
        }

        private static string Json(params string[] pares)
        {
            return "{" + string.Join(",", Enumerable.Range(0, pares.Length / 2).Select(i => $"\"{pares[2 * i]}\":\"{pares[2 * i + 1].Replace("\\", "\\\\").Replace("\"", "\\\"")}\"")) + "}";
        }
    }
}
