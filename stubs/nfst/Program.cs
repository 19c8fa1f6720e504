// Stand-in for the NFS-e API of services taken (Tecnospeed, api.nfse.tecnospeed.com.br), which can't be reached from
// here: a small HTTP server on loopback. It holds the notes it was given: the JSON files of FOLDER, one note each, as
// the API lists them (Prestador, Tomador, Servicos[].nfse {numero, dataAutorizacao, codigoVerificacao}, Xml, ...).
// A query registered (POST /v1/tomadas) keeps, under a new protocol, the notes of the taker (destinatario.cpfCnpj, the
// header cpfCnpjTomador) authorised within the period (periodo.inicial/final, yyyy-MM-dd), and of the provider when
// the body names one (prestador.cpfCnpj). Requests without the headers token_sh and cpfCnpjSoftwareHouse are refused.
//   POST /v1/tomadas                                   -> {"resposta":{"protocolo","mensagem"}} or 400 {"erro":{"mensagem","campos"}}
//   GET  /v1/tomadas/{protocolo}                       -> {"resposta":{"protocolo","situacao":"CONCLUIDO"|"ERRO","mensagem","totalDeNotas"}}
//   GET  /v1/tomadas/{protocolo}/notas[?pagina=N]      -> {"resposta":{"protocolo","totalDeNotas","notas":[...]}}, 100 a page
//   GET  /v1/tomadas/{protocolo}/notas/{codigoVerificacao}/xml -> the note's XML
// Start: mono NfstLocal.exe --port 18410 --dir FOLDER
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServidorHttpLocal;

namespace NfstLocal
{
    public static class Program
    {
        private const int NotasPorPagina = 100;
        private static readonly ConcurrentDictionary<string, JObject[]> Consultas = new ConcurrentDictionary<string, JObject[]>();

        public static void Main(string[] args)
        {
            Servidor.Executar("API de NFS-e tomadas local", args, 18410, pedido =>
            {
                if (string.IsNullOrEmpty(pedido.Headers["token_sh"]) || string.IsNullOrEmpty(pedido.Headers["cpfCnpjSoftwareHouse"]))
                    return Erro(401, "Token ou CNPJ da software house não informado.", "token_sh, cpfCnpjSoftwareHouse");
                var partes = pedido.Url.AbsolutePath.Trim('/').Split('/');
                if (partes.Length < 2 || partes[0] != "v1" || partes[1] != "tomadas")
                    return Erro(404, "Rota não encontrada.", pedido.Url.AbsolutePath);
                if (partes.Length == 2 && pedido.HttpMethod == "POST")
                    return Registrar(JObject.Parse(Servidor.Texto(pedido)), pedido.Headers["cpfCnpjTomador"]);

                JObject[] notas;
                if (partes.Length < 3 || !Consultas.TryGetValue(partes[2], out notas))
                    return Erro(404, "Protocolo não encontrado.", "protocolo");
                var resposta = new JObject { ["protocolo"] = partes[2], ["totalDeNotas"] = notas.Length };
                if (partes.Length == 3)
                {
                    resposta["situacao"] = notas.Any() ? "CONCLUIDO" : "ERRO";
                    resposta["mensagem"] = notas.Any() ? $"{notas.Length} nota(s) encontrada(s)." : "Consulta não retornou nota com o período informado.";
                }
                else if (partes.Length == 4 && partes[3] == "notas")
                {
                    var pagina = Math.Max(1, int.Parse(pedido.QueryString["pagina"] ?? "1"));
                    resposta["notas"] = new JArray(notas.Skip((pagina - 1) * NotasPorPagina).Take(NotasPorPagina));
                }
                else if (partes.Length == 6 && partes[5] == "xml")
                {
                    var nota = notas.FirstOrDefault(n => n["Servicos"].Any(s => (string)s["nfse"]["codigoVerificacao"] == partes[4]));
                    return nota == null ? Erro(404, "Nota não encontrada no protocolo.", "identificador") : new Resposta { Corpo = (string)nota["Xml"], Tipo = "application/xml; charset=utf-8" };
                }
                else
                    return Erro(404, "Rota não encontrada.", pedido.Url.AbsolutePath);
                return new Resposta { Corpo = new JObject { ["resposta"] = resposta }.ToString() };
            });
        }

        private static Resposta Registrar(JObject consulta, string tomadorDoCabecalho)
        {
            var tomador = (string)consulta["destinatario"]?["cpfCnpj"];
            if (string.IsNullOrEmpty(tomador) || tomador != tomadorDoCabecalho)
                return Erro(400, "O destinatário deve ser o tomador do cabeçalho.", "destinatario.cpfCnpj");
            DateTime inicial, final;
            if (!DateTime.TryParseExact((string)consulta["periodo"]?["inicial"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out inicial)
                || !DateTime.TryParseExact((string)consulta["periodo"]?["final"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out final))
                return Erro(400, "Período inválido.", "periodo.inicial, periodo.final");
            var prestador = (string)consulta["prestador"]?["cpfCnpj"];
            var notas = Directory.GetFiles(Servidor.Pasta, "*.json").OrderBy(a => a, StringComparer.Ordinal)
                .Select(a => JObject.Parse(File.ReadAllText(a)))
                .Where(n => (string)n["Tomador"]["cpfCnpj"] == tomador && (string.IsNullOrEmpty(prestador) || (string)n["Prestador"]["cpfCnpj"] == prestador))
                .Where(n => n["Servicos"].Any(s => { var data = DateTime.Parse((string)s["nfse"]["dataAutorizacao"], CultureInfo.InvariantCulture).Date; return data >= inicial && data <= final; }))
                .ToArray();
            var protocolo = Guid.NewGuid().ToString("N");
            Consultas[protocolo] = notas;
            return new Resposta { Corpo = new JObject { ["resposta"] = new JObject { ["protocolo"] = protocolo, ["mensagem"] = "Consulta registrada." } }.ToString() };
        }

        private static Resposta Erro(int status, string mensagem, string campos)
        {
            return new Resposta { Status = status, Corpo = new JObject { ["erro"] = new JObject { ["mensagem"] = mensagem, ["campos"] = campos } }.ToString() };
        }
    }
}
