/*
 * Sends one request to a SEFAZ web service and returns the service's reply element. Enviar looks
 * up the service definition by name and picks the authorizer from cUF or the contingency emission
 * type. It then gets the URL and wraps the data in a SOAP 1.2 envelope. Postar sends the envelope
 * over HTTPS with the client certificate and returns the raw body, including fault bodies that
 * come with an HTTP error. Enviar then parses that body. It turns a parse error, a SOAP fault or a
 * missing service element into an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    /// <summary>
    /// Takes the service name as a key of the Servicos table, and returns the reply element
    /// together with the XML that was sent and received.
    /// </summary>
    public interface IComunicadorBaseDaSefaz
    {
        RespostaDaSefaz Enviar(string servico, int cUF, int tpAmb, XmlDocument dados, X509Certificate2 certificado, int tipoDeEmissao = 1);
    }

    // O que voltou de uma chamada a um web service da SEFAZ: a mensagem dentro do corpo SOAP (retEnviNFe,
    // retConsSitNFe, retEnvEvento, ...), o XML enviado e recebido, e o endereço usado.
    public class RespostaDaSefaz
    {
        public XmlElement Retorno { get; set; }
        public string XmlEnvio { get; set; }
        public string XmlRetorno { get; set; }
        public string Url { get; set; }
    }

    // Cliente SOAP 1.2 dos web services da SEFAZ (NF-e 4.00, distribuição de DF-e, eventos do CT-e), com o certificado
    // da empresa como certificado de cliente TLS. O endereço vem do IUrlDosServicos (ServicosDaSefaz.xml).
    public class ComunicadorBaseDaSefaz : IComunicadorBaseDaSefaz
    {
        private const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>
        /// Holds what is needed to build the body and the SOAPAction of one operation.
        /// </summary>
        private class Servico
        {
            public string Namespace;
            public string Operacao;
            public string Envelope; // elemento da operação em volta da mensagem de dados (distribuição de DF-e), ou null
            public string Mensagem;
        }

        /// <summary>
        /// Maps a service name to its definition. Lookups ignore case, so "nfeautorizacao4" also
        /// matches.
        /// </summary>
        private static readonly Dictionary<string, Servico> Servicos = new Dictionary<string, Servico>(StringComparer.OrdinalIgnoreCase)
        {
            { "NFeAutorizacao4", Nfe("NFeAutorizacao4", "nfeAutorizacaoLote") },
            { "NFeRetAutorizacao4", Nfe("NFeRetAutorizacao4", "nfeRetAutorizacaoLote") },
            { "NFeConsultaProtocolo4", Nfe("NFeConsultaProtocolo4", "nfeConsultaNF") },
            { "NFeStatusServico4", Nfe("NFeStatusServico4", "nfeStatusServicoNF") },
            { "NFeRecepcaoEvento4", Nfe("NFeRecepcaoEvento4", "nfeRecepcaoEvento") },
            { "NFeInutilizacao4", Nfe("NFeInutilizacao4", "nfeInutilizacaoNF") },
            { "NFeDistribuicaoDFe", new Servico { Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe", Operacao = "nfeDistDFeInteresse", Envelope = "nfeDistDFeInteresse", Mensagem = "nfeDadosMsg" } },
            { "CTeDistribuicaoDFe", new Servico { Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CTeDistribuicaoDFe", Operacao = "cteDistDFeInteresse", Envelope = "cteDistDFeInteresse", Mensagem = "cteDadosMsg" } },
            { "CTeRecepcaoEventoV4", new Servico { Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CTeRecepcaoEventoV4", Operacao = "cteRecepcaoEvento", Mensagem = "cteDadosMsg" } },
        };

        /// <summary>
        /// Example: Nfe("NFeAutorizacao4", "nfeAutorizacaoLote") gives the namespace
        /// ".../nfe/wsdl/NFeAutorizacao4" and the message nfeDadosMsg, with no envelope element.
        /// </summary>
        private static Servico Nfe(string nome, string operacao)
        {
            return new Servico { Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/" + nome, Operacao = operacao, Mensagem = "nfeDadosMsg" };
        }

        private readonly IUrlDosServicos _urlDosServicos;

        public ComunicadorBaseDaSefaz(IUrlDosServicos urlDosServicos)
        {
            _urlDosServicos = urlDosServicos;
        }

        // tipoDeEmissao 6 / 7 envia aos autorizadores de contingência SVC-AN / SVC-RS no lugar do do estado
        public RespostaDaSefaz Enviar(string servico, int cUF, int tpAmb, XmlDocument dados, X509Certificate2 certificado, int tipoDeEmissao = 1)
        {
            // A name that is not in the table fails here, before any network call is made.
            if (!Servicos.TryGetValue(servico, out var definicao))
                throw new ArgumentException("Serviço da SEFAZ desconhecido: " + servico);

            // Example: emission type 1 with cUF 35 uses the authorizer "35", and emission type 7
            // uses "SVC-RS" whatever the cUF is.
            var autorizador = tipoDeEmissao == 6 ? "SVC-AN" : tipoDeEmissao == 7 ? "SVC-RS" : cUF.ToString();
            var url = _urlDosServicos.ObterUrl(servico, autorizador, tpAmb);
            // Only the root element is sent, so any XML declaration in dados is dropped.
            var xmlEnvio = dados.DocumentElement.OuterXml;
            // Without an Envelope, the namespace goes on the message element. With one, it goes on
            // the outer element and the message inherits it, for example nfeDistDFeInteresse
            // xmlns=... wrapping nfeDadosMsg.
            var mensagem = $"<{definicao.Mensagem}{(definicao.Envelope == null ? $" xmlns=\"{definicao.Namespace}\"" : "")}>{xmlEnvio}</{definicao.Mensagem}>";
            if (definicao.Envelope != null)
                mensagem = $"<{definicao.Envelope} xmlns=\"{definicao.Namespace}\">{mensagem}</{definicao.Envelope}>";
            var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                $"<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"{Soap12}\">" +
                $"<soap12:Body>{mensagem}</soap12:Body></soap12:Envelope>";

            // The SOAPAction is the namespace plus "/" plus the operation, for example
            // ".../NFeStatusServico4/nfeStatusServicoNF".
            var resposta = Postar(url, $"{definicao.Namespace}/{definicao.Operacao}", envelope, certificado);

            var documento = new XmlDocument();
            try
            {
                // A body that is not XML is reported with the URL and the raw text, so the reason
                // can be seen.
                documento.LoadXml(resposta);
            }
            catch (XmlException ex)
            {
                throw new InvalidOperationException($"Resposta inválida da SEFAZ [{url}]: {ex.Message}\n{resposta}", ex);
            }

            // Body is matched by local name among the direct children of the root, so any prefix
            // the server uses will work.
            var corpo = documento.DocumentElement?.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "Body");
            var falha = corpo == null ? null : XmlDaSefaz.Elemento(corpo, "Fault");
            if (falha != null)
                throw new InvalidOperationException($"A SEFAZ [{url}] retornou uma falha SOAP: {XmlDaSefaz.Valor(falha, "Text")}{XmlDaSefaz.Valor(falha, "faultstring")}".Trim());

            // Takes the first element in document order that is in the NF-e or CT-e namespace,
            // which is the outermost service reply, for example retEnviNFe. It searches the root
            // when there is no Body.
            var retorno = (corpo ?? documento.DocumentElement).SelectSingleNode(
                $".//*[namespace-uri()='{XmlDaSefaz.NamespaceNfe}' or namespace-uri()='{XmlDaSefaz.NamespaceCte}']") as XmlElement;
            if (retorno == null)
                throw new InvalidOperationException($"A SEFAZ [{url}] não retornou a mensagem do serviço [{servico}]:\n{resposta}");

            // XmlRetorno keeps only the reply element, not the whole SOAP envelope.
            return new RespostaDaSefaz { Retorno = retorno, XmlEnvio = xmlEnvio, XmlRetorno = retorno.OuterXml, Url = url };
        }

        private static string Postar(string url, string acao, string envelope, X509Certificate2 certificado)
        {
            // ORs TLS 1.2 into the protocols enabled for the whole process, so protocols already
            // enabled stay on.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            var requisicao = (HttpWebRequest)WebRequest.Create(url);
            requisicao.Method = "POST";
            requisicao.ContentType = $"application/soap+xml; charset=utf-8; action=\"{acao}\"";
            // Sets a 60-second timeout, given in milliseconds.
            requisicao.Timeout = 60000;
            // Opens a new connection for each call.
            requisicao.KeepAlive = false;
            // With a null certificate, the request goes out with no client certificate.
            if (certificado != null)
                requisicao.ClientCertificates.Add(certificado);

            var corpo = Encoding.UTF8.GetBytes(envelope);
            // The length is the UTF-8 byte count, not the character count, so accented text is
            // sized correctly.
            requisicao.ContentLength = corpo.Length;
            using (var fluxo = requisicao.GetRequestStream())
            {
                fluxo.Write(corpo, 0, corpo.Length);
            }

            try
            {
                using (var resposta = (HttpWebResponse)requisicao.GetResponse())
                using (var leitor = new StreamReader(resposta.GetResponseStream(), Encoding.UTF8))
                {
                    return leitor.ReadToEnd();
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // uma falha SOAP vem com HTTP 500: passa o seu corpo adiante para que a falha seja informada
                using (var leitor = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    var texto = leitor.ReadToEnd();
                    // A body that contains "Envelope" is passed on as a reply so that Enviar can
                    // report the SOAP fault. Any other error body is wrapped together with the
                    // URL.
                    if (texto.Contains("Envelope"))
                        return texto;
                    throw new WebException($"Erro na comunicação com a SEFAZ [{url}]: {ex.Message} {texto}", ex);
                }
            }
        }
    }
}
