// Stand-in for the ADN (Ambiente de Dados Nacional) of the national NFS-e, its distribution of DF-e to contributors
// (adn.nfse.gov.br/contribuintes and adn.producaorestrita.nfse.gov.br/contribuintes), which can't be reached from here:
// a small HTTP server on loopback. It distributes the documents it was given: the XML files of FOLDER (an NFS-e,
// <NFSe>, or an NFS-e event, <evento>), whose NSU is their place in the order of the file names (1, 2, ...).
//   GET /{ambiente}/contribuintes/DFe/{ultNSU}?lote=true[&cnpjConsulta=CNPJ]
//     -> {"StatusProcessamento":"DOCUMENTOS_LOCALIZADOS","LoteDFe":[{"NSU","ChaveAcesso","TipoDocumento","ArquivoXml",
//        "DataHoraGeracao"}],"Erros":[],"TipoAmbiente",...}: up to 50 documents after ultNSU that name the CNPJ (any,
//        without it), the XML gzipped in base64; none: 404 NENHUM_DOCUMENTO_LOCALIZADO with error E2220.
//   {ambiente} "producaorestrita" answers TipoAmbiente HOMOLOGACAO, anything else PRODUCAO.
// Start: mono AdnLocal.exe --port 18390 --dir FOLDER
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using ServidorHttpLocal;

namespace AdnLocal
{
    public static class Program
    {
        private const int TamanhoDoLote = 50;

        public static void Main(string[] args)
        {
            Servidor.Executar("ADN NFS-e local", args, 18390, pedido =>
            {
                var partes = pedido.Url.AbsolutePath.Trim('/').Split('/');
                int ultimoNsu;
                if (partes.Length < 2 || partes[partes.Length - 2] != "DFe" || !int.TryParse(partes[partes.Length - 1], out ultimoNsu))
                    return new Resposta { Status = 404, Corpo = Retorno("RECURSO_INEXISTENTE", partes[0], "E0001", "Recurso não encontrado.") };
                var cnpj = pedido.QueryString["cnpjConsulta"];
                var lote = new JArray();
                var nsu = 0;
                foreach (var arquivo in Directory.GetFiles(Servidor.Pasta, "*.xml").OrderBy(a => a, StringComparer.Ordinal))
                {
                    if (++nsu <= ultimoNsu || lote.Count == TamanhoDoLote)
                        continue;
                    var xml = File.ReadAllText(arquivo);
                    var documento = XDocument.Parse(xml);
                    if (!string.IsNullOrEmpty(cnpj) && !documento.Descendants().Any(e => (e.Name.LocalName == "CNPJ" || e.Name.LocalName == "CPF") && e.Value == cnpj))
                        continue;
                    var evento = documento.Root.Name.LocalName == "evento";
                    var chave = evento
                        ? documento.Descendants().First(e => e.Name.LocalName == "chNFSe").Value
                        : ((string)documento.Descendants().First(e => e.Name.LocalName == "infNFSe").Attribute("Id")).Substring(3);
                    lote.Add(new JObject
                    {
                        ["NSU"] = nsu,
                        ["ChaveAcesso"] = chave,
                        ["TipoDocumento"] = evento ? "EVENTO" : "NFSE",
                        ["ArquivoXml"] = Compactar(xml),
                        ["DataHoraGeracao"] = File.GetLastWriteTime(arquivo).ToString("yyyy-MM-ddTHH:mm:ss")
                    });
                }
                if (lote.Count == 0)
                    return new Resposta { Status = 404, Corpo = Retorno("NENHUM_DOCUMENTO_LOCALIZADO", partes[0], "E2220", "Nenhum documento localizado.") };
                var corpo = JObject.Parse(Retorno("DOCUMENTOS_LOCALIZADOS", partes[0], null, null));
                corpo["LoteDFe"] = lote;
                return new Resposta { Corpo = corpo.ToString() };
            });
        }

        private static string Retorno(string status, string ambiente, string codigo, string descricao)
        {
            return new JObject
            {
                ["StatusProcessamento"] = status,
                ["LoteDFe"] = new JArray(),
                ["Alertas"] = new JArray(),
                ["Erros"] = codigo == null ? new JArray() : new JArray(new JObject { ["Codigo"] = codigo, ["Descricao"] = descricao }),
                ["TipoAmbiente"] = ambiente == "producaorestrita" ? "HOMOLOGACAO" : "PRODUCAO",
                ["VersaoAplicativo"] = "AdnLocal",
                ["DataHoraProcessamento"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
            }.ToString();
        }

        // O XML em GZip e base 64, como o ADN o entrega.
        private static string Compactar(string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            using (var saida = new MemoryStream())
            {
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return Convert.ToBase64String(saida.ToArray());
            }
        }
    }
}
