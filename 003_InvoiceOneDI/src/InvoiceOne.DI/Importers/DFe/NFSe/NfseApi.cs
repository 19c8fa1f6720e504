/*
 * Calls the national NFS-e REST services over HTTPS, authenticated with the request's client
 * certificate. ConsultaDFe sends a GET for a batch of documents from ADN, starting at the given
 * NSU. ManifestoRecusaNfse posts an event for an access key to Sefin Nacional. For both calls,
 * tpAmb 2 selects the restricted-production host. The manifest's raw response goes through
 * ObterRetornoDoEnvio, which returns a parsed RetornoDoEnvio or throws with the HTTP status in the
 * message.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe
{
    using InvoiceOne.DI.Importers.DFe.NFSe.Modelo;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using RestSharp;
    using System;
    using System.Net;
    using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
    using TaxOne.Tipos;

    public class NfseApi
    {
        public RetornoDaRequsicaoDfe ConsultaDFe(RequisicaoDfe requisicao)
        {
            // The null-coalescing operator binds tighter than the conditional operator, so each
            // branch falls back to its own hard-coded URL. The fallback applies only when the app
            // setting is absent (null), not when it is empty.
            var client = new RestClient(requisicao.tpAmb == 2 ? System.Configuration.ConfigurationManager.AppSettings["InvoiceOne_DI_AdnProducaoRestrita_Contribuintes"] ?? "https://adn.producaorestrita.nfse.gov.br/contribuintes":System.Configuration.ConfigurationManager.AppSettings["InvoiceOne_DI_Adn_Contribuintes"] ?? "https://adn.nfse.gov.br/contribuintes");
            client.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection { requisicao.Certificate2 };
            // ultNSU goes into the path, and lote=true asks for a batch rather than a single
            // document.
            var request = new RestRequest("/DFe/" + requisicao.ultNSU, Method.GET);

            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            request.AddParameter("lote", "true", ParameterType.QueryString);

            // cnpjConsulta is sent only when it is non-blank, and then it is trimmed.
            if (!string.IsNullOrWhiteSpace(requisicao.CnpjConsulta))
            {
                request.AddParameter("cnpjConsulta", requisicao.CnpjConsulta.Trim(), ParameterType.QueryString);
            }

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "*/*");

            // No HTTP status check happens here; the caller receives only the deserialized Data.
            return client.Get<RetornoDaRequsicaoDfe>(request).Data;
        }

        public RetornoDoEnvio ManifestoRecusaNfse(RequisicaoDoManifesto requisicao)
        {
            // This host has no app-setting override. The explicit casts throw InvalidCastException
            // if the event or request is not of the expected type.
            var client = new RestClient(((TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ProcessoDaNfe)requisicao.EventoDeManifesto).tpAmb == 2 ? "https://sefin.producaorestrita.nfse.gov.br/SefinNacional":"https://sefin.nfse.gov.br/SefinNacional");
            client.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection { ((TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDaNfe)requisicao).Certificate2 };
            var request = new RestRequest("/nfse/" + ((TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ProcessoDaNfe)requisicao.EventoDeManifesto).ChaveDeAcesso + "/Eventos", Method.POST);

            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "*/*");

            // The Encriptar output becomes the single field of an anonymous JSON body, serialized
            // by the Newtonsoft serializer set above.
            var encriptado = ((TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ProcessoDaNfe)requisicao.EventoDeManifesto).XmlDeEnvio.Encriptar();

            request.AddJsonBody(new { pedidoRegistroEventoXmlGZipB64 = encriptado });

            // Execute is used instead of a typed call, so the raw content, status and transport
            // exception reach the parser below.
            var response = client.Execute(request);
            return ObterRetornoDoEnvio(response.Content, response.StatusCode, response.StatusDescription, response.ErrorException);
        }

        private static RetornoDoEnvio ObterRetornoDoEnvio(string content, HttpStatusCode statusCode, string statusDescription, Exception errorException)
        {
            // Sefin Nacional retorna JSON. Quando ocorre erro de protocolo/HTML (ex.: "Bad Request")
            // ou requisição inválida, content pode vir vazio, nulo ou como HTML.
            // Trate explicitamente para evitar JsonSerializationException e fornecer diagnóstico útil.
            if (string.IsNullOrWhiteSpace(content))
            {
                // A transport exception message wins over the status text. Example: empty body,
                // 400 "Bad Request" and no exception gives "Status HTTP: 400 - Bad Request. Bad
                // Request".
                var detalhe = errorException?.Message ?? statusDescription;
                throw new Exception($"Retorno vazio da Sefin Nacional. Status HTTP: {(int)statusCode} - {statusDescription}. {detalhe}".Trim());
            }

            // Leading whitespace is ignored only for the JSON check; the original content is what
            // gets deserialized.
            var contentTrim = content.TrimStart();

            // Quando a resposta é HTML (muito comum em 400 Bad Request por formato inválido),
            // evite tentar desserializar para RetornoDoEnvio e mostre um erro objetivo.
            if (!(contentTrim.StartsWith("{") || contentTrim.StartsWith("[")))
            {
                // The body is cut to its first 500 characters so the exception message stays
                // readable.
                var primeiros = contentTrim.Length <= 500 ? contentTrim : contentTrim.Substring(0, 500);
                throw new Exception($"Retorno inválido da Sefin Nacional (esperado JSON). Status HTTP: {(int)statusCode} - {statusDescription}. Conteúdo: {primeiros}");
            }

            var retorno = JsonConvert.DeserializeObject<RetornoDoEnvio>(content);
            // A deserialized null is turned into an exception, so callers never receive a null
            // RetornoDoEnvio.
            if (retorno == null)
            {
                throw new Exception($"Não foi possível interpretar o retorno da Sefin Nacional. Status HTTP: {(int)statusCode} - {statusDescription}");
            }

            return retorno;
        }
    }
}
