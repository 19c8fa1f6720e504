// Stand-in for the Zentrix cloud (the WebClient / Canhoto Digital API that ApiRestCloudInvent calls at the company's
// UrlApiCanhotoDigital), which can't be reached from here: a small HTTP server on loopback (HttpListener).
// The folder it is given holds "contas.txt" (lines "token;secret", the logins it accepts); what it is sent is kept
// under FOLDER/<token>/: each synchronised document as <CNPJ>/<chave>.xml with its events as <chave>-<tipo>-<n>.xml,
// each imported XML as the file name it was sent with. Sessions live while it runs.
//   POST /authenticate {"secret","token"}                                   -> {"token"} or 401 {"message","error"}
//   GET  /me                                                                 -> {"UserName","Enabled"}
//   POST api/ImportacaoDeXml/ImportarDocumentosEmLote (multipart "arquivo": JSON {"DadosParaSincronicao":[...]})
//   POST api/ImportacaoDeXml/importacaoDeXmls | importacaoDeXmlsDeEvento (multipart "arquivo": an XML)
// Anything else than /authenticate needs "Authorization: Bearer <token>" of a session; errors answer problem details
// {"title","status","detail"}. Start: mono CloudLocal.exe --port 18380 --dir FOLDER
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using ServidorHttpLocal;

namespace CloudLocal
{
    public static class Program
    {
        private static readonly ConcurrentDictionary<string, string> Sessoes = new ConcurrentDictionary<string, string>();

        public static void Main(string[] args)
        {
            Servidor.Executar("Cloud local", args, 18380, pedido =>
            {
                try
                {
                    string corpo;
                    var status = Atender(pedido, out corpo);
                    return new Resposta { Status = status, Corpo = corpo };
                }
                catch (Exception ex) when (ex is XmlException || ex is InvalidDataException || ex is Newtonsoft.Json.JsonException)
                {
                    return new Resposta { Status = 400, Corpo = Problema(400, ex.Message) };
                }
            });
        }

        private static int Atender(HttpListenerRequest pedido, out string corpo)
        {
            var caminho = pedido.Url.AbsolutePath.TrimEnd('/');
            if (caminho == "/authenticate")
            {
                var login = JObject.Parse(Servidor.Texto(pedido));
                var token = (string)login["token"];
                var contas = Path.Combine(Servidor.Pasta, "contas.txt");
                if (!File.Exists(contas) || !File.ReadAllLines(contas).Contains(token + ";" + (string)login["secret"]))
                {
                    corpo = new JObject { ["status"] = 401, ["error"] = "Unauthorized", ["message"] = "Token ou secret inválido." }.ToString();
                    return 401;
                }
                var sessao = Guid.NewGuid().ToString("N");
                Sessoes[sessao] = token;
                corpo = new JObject { ["token"] = sessao }.ToString();
                return 200;
            }

            string conta;
            var autorizacao = pedido.Headers["Authorization"] ?? string.Empty;
            if (!autorizacao.StartsWith("Bearer ") || !Sessoes.TryGetValue(autorizacao.Substring(7), out conta))
            {
                corpo = Problema(401, "Sessão inválida: autentique-se em /authenticate.");
                return 401;
            }
            var pasta = Directory.CreateDirectory(Path.Combine(Servidor.Pasta, conta)).FullName;

            if (caminho == "/me")
            {
                corpo = new JObject { ["UserName"] = conta, ["Enabled"] = true }.ToString();
                return 200;
            }
            if (caminho == "/api/ImportacaoDeXml/ImportarDocumentosEmLote")
            {
                var lote = JObject.Parse(Arquivo(pedido, out _));
                foreach (var dados in lote["DadosParaSincronicao"])
                {
                    var chave = (string)dados["Chave"];
                    var xml = (string)dados["XmlNfe"];
                    if (!string.IsNullOrEmpty(xml) && !string.IsNullOrEmpty(chave) && !Xml(xml).Contains(chave))
                    {
                        corpo = Problema(422, $"A chave {chave} não é a do XML enviado.");
                        return 422;
                    }
                    var destino = Directory.CreateDirectory(Path.Combine(pasta, (string)dados["CNPJ"] ?? string.Empty)).FullName;
                    var nome = string.IsNullOrEmpty(chave) ? (string)dados["TipoProcesso"] : chave;
                    if (!string.IsNullOrEmpty(xml))
                        File.WriteAllText(Path.Combine(destino, nome + ".xml"), xml);
                    var n = 0;
                    foreach (var evento in dados["Eventos"] ?? new JArray())
                        File.WriteAllText(Path.Combine(destino, $"{nome}-{evento["Tipo"]}-{++n}.xml"), Xml((string)evento["Xml"]));
                }
                corpo = new JObject { ["importados"] = lote["DadosParaSincronicao"].Count() }.ToString();
                return 200;
            }
            if (caminho == "/api/ImportacaoDeXml/importacaoDeXmls" || caminho == "/api/ImportacaoDeXml/importacaoDeXmlsDeEvento")
            {
                string nomeDoArquivo;
                var xml = Xml(Arquivo(pedido, out nomeDoArquivo));
                File.WriteAllText(Path.Combine(pasta, Path.GetFileName(nomeDoArquivo) + ".xml"), xml);
                corpo = new JObject { ["arquivo"] = nomeDoArquivo }.ToString();
                return 200;
            }
            corpo = Problema(404, $"Recurso {caminho} não encontrado.");
            return 404;
        }

        // O XML como foi enviado, depois de conferir que está bem formado.
        private static string Xml(string xml)
        {
            new XmlDocument().LoadXml(xml);
            return xml;
        }

        // A parte "arquivo" de um corpo multipart/form-data (o conteúdo em UTF-8) e o nome com que foi enviada.
        private static string Arquivo(HttpListenerRequest pedido, out string nome)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var fronteira = "--" + pedido.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            var memoria = new MemoryStream();
            pedido.InputStream.CopyTo(memoria);
            foreach (var parte in latin1.GetString(memoria.ToArray()).Split(new[] { fronteira }, StringSplitOptions.None))
            {
                var fim = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fim < 0 || !parte.Substring(0, fim).Contains("name=\"arquivo\""))
                    continue;
                var cabecalho = parte.Substring(0, fim);
                var inicio = cabecalho.IndexOf("filename=\"", StringComparison.Ordinal);
                nome = inicio < 0 ? "arquivo" : cabecalho.Substring(inicio + 10).Split('"')[0];
                var conteudo = parte.Substring(fim + 4);
                return Encoding.UTF8.GetString(latin1.GetBytes(conteudo.EndsWith("\r\n") ? conteudo.Substring(0, conteudo.Length - 2) : conteudo));
            }
            throw new InvalidDataException("O corpo não traz o arquivo (parte \"arquivo\").");
        }

        private static string Problema(int status, string detalhe)
        {
            return new JObject { ["title"] = ((HttpStatusCode)status).ToString(), ["status"] = status.ToString(), ["detail"] = detalhe }.ToString();
        }
    }
}
