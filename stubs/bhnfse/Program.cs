// Stand-in for the NFS-e web service of Belo Horizonte (BHISS, ABRASF 1.00 over SOAP, bhissdigital.pbh.gov.br/bhiss-ws/nfse),
// which can't be reached from here: a small HTTP server on loopback that answers ConsultarNfsePorFaixa from the notes it
// holds: the CompNfse XML files of FOLDER (one note each). It checks the header (cabecalho versao 1.00) and answers the
// notes of the provider asked (Cnpj and InscricaoMunicipal of PrestadorServico/IdentificacaoPrestador) whose Numero is in
// the range, 50 a page, in number order; none: message L40. Errors of the request: message E160.
//   POST (any path) SOAP ConsultarNfsePorFaixaRequest {nfseCabecMsg, nfseDadosMsg} -> ConsultarNfsePorFaixaResponse {outputXML}
// Start: mono BhNfseLocal.exe --port 18400 --dir FOLDER
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ServidorHttpLocal;

namespace BhNfseLocal
{
    public static class Program
    {
        private const int NotasPorPagina = 50;
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Bhiss = "http://ws.bhiss.pbh.gov.br";
        private static readonly XNamespace Abrasf = "http://www.abrasf.org.br/nfse.xsd";

        public static void Main(string[] args)
        {
            Servidor.Executar("NFS-e de Belo Horizonte local", args, 18400, pedido =>
            {
                var envelope = XDocument.Parse(Servidor.Texto(pedido));
                Func<string, string> parametro = nome => envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == nome)?.Value ?? string.Empty;
                XElement resposta;
                try
                {
                    resposta = Consultar(XDocument.Parse(parametro("nfseCabecMsg")).Root, XDocument.Parse(parametro("nfseDadosMsg")).Root);
                }
                catch (Exception ex) when (ex is System.Xml.XmlException || ex is FormatException || ex is InvalidDataException)
                {
                    resposta = Mensagem("E160", "Arquivo enviado com erro na assinatura ou em desacordo com o XML Schema: " + ex.Message, "Envie a consulta conforme o XML Schema.");
                }
                var corpo = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body", new XElement(Bhiss + "ConsultarNfsePorFaixaResponse", new XElement("outputXML", resposta.ToString(SaveOptions.DisableFormatting)))));
                return new Resposta { Corpo = corpo.ToString(SaveOptions.DisableFormatting), Tipo = "text/xml; charset=utf-8" };
            });
        }

        private static XElement Consultar(XElement cabecalho, XElement dados)
        {
            if ((string)cabecalho.Attribute("versao") != "1.00" || dados.Name != Abrasf + "ConsultarNfseFaixaEnvio")
                throw new InvalidDataException("cabeçalho ou consulta fora do layout 1.00");
            var prestador = dados.Element(Abrasf + "Prestador");
            var cnpj = (string)prestador.Element(Abrasf + "Cnpj");
            var inscricao = (string)prestador.Element(Abrasf + "InscricaoMunicipal");
            var faixa = dados.Element(Abrasf + "Faixa");
            var inicial = long.Parse((string)faixa.Element(Abrasf + "NumeroNfseInicial"));
            var final = long.Parse((string)faixa.Element(Abrasf + "NumeroNfseFinal"));
            var pagina = Math.Max(1, int.Parse((string)dados.Element(Abrasf + "Pagina") ?? "1"));

            var notas = Directory.GetFiles(Servidor.Pasta, "*.xml")
                .Select(arquivo => XDocument.Load(arquivo).Root)
                .Where(nota => DoPrestador(nota, cnpj, inscricao))
                .Select(nota => new { Nota = nota, Numero = long.Parse(nota.Descendants(Abrasf + "Numero").First().Value) })
                .Where(n => n.Numero >= inicial && n.Numero <= final)
                .OrderBy(n => n.Numero)
                .Skip((pagina - 1) * NotasPorPagina).Take(NotasPorPagina)
                .Select(n => n.Nota)
                .ToList();
            if (!notas.Any())
                return Mensagem("L40", "Número inicial da faixa de NFS-e's não foi encontrado.", "Informe uma faixa de NFS-e's emitidas pelo prestador.");
            return new XElement(Abrasf + "ConsultarNfseFaixaResposta", new XElement(Abrasf + "ListaNfse", notas));
        }

        private static bool DoPrestador(XElement nota, string cnpj, string inscricao)
        {
            var identificacao = nota.Descendants(Abrasf + "PrestadorServico").Elements(Abrasf + "IdentificacaoPrestador").FirstOrDefault();
            return identificacao != null && (string)identificacao.Element(Abrasf + "Cnpj") == cnpj && (string)identificacao.Element(Abrasf + "InscricaoMunicipal") == inscricao;
        }

        private static XElement Mensagem(string codigo, string mensagem, string correcao)
        {
            return new XElement(Abrasf + "ConsultarNfseFaixaResposta", new XElement(Abrasf + "ListaMensagemRetorno", new XElement(Abrasf + "MensagemRetorno",
                new XElement(Abrasf + "Codigo", codigo), new XElement(Abrasf + "Mensagem", mensagem), new XElement(Abrasf + "Correcao", correcao))));
        }
    }
}
