/*
 * Client for a cloud document service. It posts authorized XML and PDFs, imports XML and event
 * XML, syncs JSON batches, manages companies and branches, and downloads a DANFE. Both
 * ExecuteComTratativaDeErro overloads and ExecuteComTratativaDeErro1 call
 * AtualizarRequestComTokenAutorizado, which authenticates on demand and adds a Bearer header, and
 * then run the request on a fresh RestClient built from _baseUrl. The other senders hand off to
 * the inherited Execute. Shared state is _baseUrl, TenantId and AuthToken, and the constructor can
 * rewrite the first two from a localhost URL.
 */
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using InvoiceOne.DI.DadosDaEmpresa;
using RestSharp;
using RestSharp.Serialization.Json;
using RestSharp.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public class ApiRestCloudInvent : ApiRest
    {
        private static readonly ILog _log = LogFactory.GetLog<ApiRestCloudInvent>();

        /// <summary>
        /// Used by TratarErrosDaRequisicaoComDetalhesDoProblema; subclasses override it to change
        /// how the error detail is framed.
        /// </summary>
        protected override string FormatoDeErroPadrao => "Erro ao executar operação no servidor cloud da Zentrix.\n\n[{0}]";

        public ApiRestCloudInvent(string baseUrl, string token, string secret) : base(baseUrl, _log, token, secret, true)
        {
            // Runs after the base constructor, so the stored URL replaces whatever the base
            // received with the tenant segment removed.
            _baseUrl = SepararTenantIdDoLinkEmLocalhost(baseUrl);

            // ServicePointManager is process-wide, so this callback applies to every
            // HttpWebRequest connection in the AppDomain and is reassigned each time an instance
            // is built. It accepts only certificates reporting no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

        }

        private string SepararTenantIdDoLinkEmLocalhost(string baseUrl)
        {
            if (baseUrl.EndsWith("/"))
                baseUrl = baseUrl.Substring(0, baseUrl.Length - "/".Length);

            var urlDoLocalhost = new Regex("^https?://localhost:[\\d]{4}/[\\w-]+$");
            if (urlDoLocalhost.Match(baseUrl).Success)
            {
                TenantId = baseUrl.Split('/').LastOrDefault();

                baseUrl = baseUrl.SubStringInicioAte($"/{TenantId}");
            }

            return baseUrl;
        }

        /// <summary>
        /// Replace removes every "Bearer " in the token before one prefix is added back, so "Bearer
        /// abc" and "abc" both become "Bearer abc". LogRequest runs last, so the logged request
        /// includes this header.
        /// </summary>
        protected override void AtualizarRequestComTokenAutorizado(IRestRequest request)
        {
       
            if (AuthenticationNeeded())
                Authenticate();

            string PREFIXO = "Bearer ";
            var tokenLimpo = AuthToken.Replace(PREFIXO, string.Empty);

            request.AddParameter("Authorization", PREFIXO + tokenLimpo, ParameterType.HttpHeader);

            LogRequest(request);
        }

        /// <summary>
        /// Any failure, whether building the request or sending it, is logged and swallowed, so the
        /// caller gets no signal. The ambiente segment is the lowercased enum name, and the file
        /// part is named "nfe_" plus the access key, with no extension and a null content type.
        /// </summary>
        public void EnviarPdfDoXmlAutorizado(RetornarDfePorSerieENumeroOptions options, byte[] bytesDoPdf, RetornarDfePorSerieENumero nfeEmitido)
        {
            try
            {
                var request = new RestRequest("api/empresas/{empresa}/docs/{ambiente}/{codModelo}/{chaveDeAcesso}/pdf", Method.POST);
                request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-"), ParameterType.UrlSegment);
                request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
                request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
                request.AddParameter("chaveDeAcesso", nfeEmitido.ChaveAcesso, ParameterType.UrlSegment);
                request.AddFile("arquivo", bytesDoPdf, $"nfe_{nfeEmitido.ChaveAcesso}", null);

                Execute(request);
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);
            }
        }

        public EmitirDfe EnviarXmlAutorizada(EmitirDfeOptions options)
        {
            // RestSharp's Require.Argument throws ArgumentNullException when the value is null, so
            // the request is never built.
            Require.Argument("empresa", options.CnpjDaEmpresa);
            Require.Argument("ambiente", options.Ambiente);
            Require.Argument("codModelo", options.CodigoDoModelo);

            var request = new RestRequest("api/empresas/{empresa}/docs/{ambiente}/{codModelo}", Method.POST);
            request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-"), ParameterType.UrlSegment);
            request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
            request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
            // The raw XML string is the whole body, sent with content type application/xml.
            request.AddParameter("application/xml", options.XmlDaNfe, ParameterType.RequestBody);

            return base.Execute<EmitirDfe>(request);
        }

        /// <summary>
        /// The XML is UTF-8 encoded and uploaded as a multipart file part named "arquivo".
        /// </summary>
        public void EnviarXmlParaImportacao(string xml, string chaveDeAcesso)
        {
            var arquivo = Encoding.UTF8.GetBytes(xml);

            var request = new RestRequest("api/ImportacaoDeXml/importacaoDeXmls", Method.POST);
            request.AddFile("arquivo", arquivo, $"nfe_{chaveDeAcesso}", "application/xml");

            Execute(request);
        }

        /// <summary>
        /// Same upload as EnviarXmlParaImportacao, but it targets the event import route.
        /// </summary>
        public void EnviarXmlParaImportacaoDeEventos(string xml, string chaveDeAcesso)
        {
            var arquivo = Encoding.UTF8.GetBytes(xml);

            var request = new RestRequest("api/ImportacaoDeXml/importacaoDeXmlsDeEvento", Method.POST);
            request.AddFile("arquivo", arquivo, $"nfe_{chaveDeAcesso}", "application/xml");

            Execute(request);
        }

        /// <summary>
        /// The JSON batch is uploaded as a file whose name ends in ".json".
        /// </summary>
        public void SincronizarDocumentoComWebClient(string json, string chaveDeAcesso)
        {
            var arquivo = Encoding.UTF8.GetBytes(json);

            var request = new RestRequest("api/ImportacaoDeXml/ImportarDocumentosEmLote", Method.POST);
            request.AddFile("arquivo", arquivo, $"nfe_{chaveDeAcesso}.json", "application/json");

            Execute(request);
        }

        /// <summary>
        /// The filter is serialized to JSON, then its UTF-8 bytes go into Base64 in the query
        /// string. For example, an empty object "{}" is sent as "e30=".
        /// </summary>
        public virtual List<Empresa> ObterEmpresasPorFiltro(FiltroDeEmpresa filtroDeEmpresa)
        {
            Require.Argument("filtroEmBase64", filtroDeEmpresa);

            var request = new RestRequest("/api/empresas", Method.GET);

            var serializer = new JsonSerializer();

            string filtroJson = serializer.Serialize(filtroDeEmpresa);

            request.AddParameter("filtroEmBase64", Base64Encode(filtroJson), ParameterType.QueryString);

            return ExecuteComTratativaDeErro<List<Empresa>>(request);
        }

        public void UploadDasConfiguracoesDoEmitente(ConfiguracoesEmitente configuracoesEmitente)
        {
            var request = new RestRequest("api/ConfiguracoesEmitente/ImportarConfiguracao", Method.PUT);
            var json = SerializarJson(configuracoesEmitente);
            request.AddParameter("application/json", json, ParameterType.RequestBody);
            // Like the entity upload in the subclass, this carries TenantId as a header and uses
            // the inherited Execute rather than the problem-details handler.
            request.AddHeader("tenantId", TenantId);
            Execute(request);
        }

        public virtual Empresa ObterEmpresaPorId(string id)
        {
            Require.Argument("id", id);

            var request = new RestRequest("/api/empresas/{id}", Method.GET);
            request.AddParameter("id", id, ParameterType.UrlSegment);

            return ExecuteComTratativaDeErro<Empresa>(request);
        }

        /// <summary>
        /// Example: "abc" becomes bytes 61 62 63, which encode to "YWJj".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Sends a PUT with the serialized branch as the JSON body, to the company given in the URL
        /// segment.
        /// </summary>
        public virtual void AtualizarFilial(string idDaEmpresa, Filial filial)
        {
            Require.Argument("jsonBody", filial);
            Require.Argument("idDaEmpresa", idDaEmpresa);

            var request = new RestRequest("api/Empresas/{idDaEmpresa}/Filiais", Method.PUT);

            var serializer = new JsonSerializer();


            var body = serializer.Serialize(filial);

            request.AddParameter("application/json", body, ParameterType.RequestBody);
            request.AddParameter("idDaEmpresa", idDaEmpresa, ParameterType.UrlSegment);

            ExecuteComTratativaDeErro(request);
        }

        /// <summary>
        /// POSTs the serialized company to the collection route; any error surfaces as an exception
        /// from ExecuteComTratativaDeErro.
        /// </summary>
        public virtual void CadastrarEmpresa(EmpresaParaCadastro empresa)
        {
            Require.Argument("empresa", empresa);

            var serializer = new JsonSerializer();
            var body = serializer.Serialize(empresa);

            var request = new RestRequest("/api/empresas", Method.POST);

            request.AddParameter("application/json", body, ParameterType.RequestBody);

            ExecuteComTratativaDeErro(request);
        }

        public virtual void CadastrarFilial(string idDaEmpresa, Filial filial)
        {
            Require.Argument("idDaEmpresa", idDaEmpresa);
            Require.Argument("empresa", filial);

            var serializer = new JsonSerializer();
            var body = serializer.Serialize(filial);

            var request = new RestRequest("api/Empresas/{idDaEmpresa}/Filiais", Method.POST);

            request.AddParameter("application/json", body, ParameterType.RequestBody);
            request.AddParameter("idDaEmpresa", idDaEmpresa, ParameterType.UrlSegment);

            ExecuteComTratativaDeErro(request);
        }

        /// <summary>
        /// Both values go into URL segments unchanged, so the cnpj is not stripped of punctuation
        /// here.
        /// </summary>
        public virtual Filial ObterFilial(string idDaEmpresa, string cnpj)
        {
            Require.Argument("idDaEmpresa", idDaEmpresa);
            Require.Argument("cnpj", cnpj);

            var request = new RestRequest("api/Empresas/{idDaEmpresa}/Filiais/{cnpj}", Method.GET);
            request.AddParameter("cnpj", cnpj, ParameterType.UrlSegment);
            request.AddParameter("idDaEmpresa", idDaEmpresa, ParameterType.UrlSegment);

            return ExecuteComTratativaDeErro<Filial>(request);
        }

        public virtual void AtualizarEmpresa(Empresa empresa)
        {
            Require.Argument("empresa", empresa);

            var request = new RestRequest("api/Empresas", Method.PUT);
            var serializer = new JsonSerializer();
            var body = serializer.Serialize(empresa);

            request.AddParameter("application/json", body, ParameterType.RequestBody);

            ExecuteComTratativaDeErro(request);
        }

        /// <summary>
        /// The order matters: the token is added before the request is sent, and the response is
        /// logged before errors are translated, so failed responses are still logged. Any exception
        /// is logged and rethrown with `throw;`, which keeps the original stack trace.
        /// </summary>
        public void ExecuteComTratativaDeErro(IRestRequest request)
        {
            try
            {
                AtualizarRequestComTokenAutorizado(request);
                var client = new RestClient { BaseUrl = new Uri(_baseUrl) };
                var response = client.Execute(request);

                LogResponse(response);
                TratarErrosDaRequisicaoComDetalhesDoProblema(response);
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns RestSharp's deserialized response.Data; T needs a parameterless constructor.
        /// </summary>
        public T ExecuteComTratativaDeErro<T>(IRestRequest request) where T : new()
        {
            try
            {
                AtualizarRequestComTokenAutorizado(request);
                var client = new RestClient { BaseUrl = new Uri(_baseUrl) };
                var response = client.Execute<T>(request);

                LogResponse(response);
                TratarErrosDaRequisicaoComDetalhesDoProblema(response);

                return response.Data;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// A 401 clears the stored authentication before any exception is thrown. A transport
        /// failure (ErrorException set) becomes an ApplicationException carrying its message.
        /// Otherwise an error status has its body read as problem details. A non-error status with
        /// no exception returns normally.
        /// </summary>
        private void TratarErrosDaRequisicaoComDetalhesDoProblema(IRestResponse response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                LimparAuthenticate();

            if (response.ErrorException == null)
            {
                if (IsError(response.StatusCode))
                {
                    var detalhesDoProblema = ObterDetalhesDoProblema(response.Content);
                    // Removes each "--" plus following non-colon text up to a colon. For example,
                    // "--Validacao: CNPJ inválido" becomes " CNPJ inválido".
                    string statusDescription = Regex.Replace(detalhesDoProblema.detail, "--[^:]+:", string.Empty);
                    throw new Exception(string.Format(FormatoDeErroPadrao, statusDescription));
                }
            }
            else
            {
                throw new ApplicationException(string.Format(FormatoDeErroPadrao, response.ErrorException.Message));
            }
        }

        private ProblemDetails ObterDetalhesDoProblema(string erro)
        {
            var problemDetail = SimpleJson.DeserializeObject<ProblemDetails>(erro);
            return problemDetail;
        }

        /// <summary>
        /// Uploads the XML as a file and returns the PDF bytes produced by
        /// ExecuteComTratativaDeErro1.
        /// </summary>
        public byte[] ObterDanfePorDownload(string xml, string chaveDeAcesso)
        {
            var arquivo = Encoding.UTF8.GetBytes(xml);

            var request = new RestRequest("api/NotaFiscalEletronica/download-danfe-por-arquivo", Method.POST);
            request.AddFile("arquivo", arquivo, $"nfe_{chaveDeAcesso}", "application/pdf");

            return ExecuteComTratativaDeErro1<byte[]>(request);
        }

        /// <summary>
        /// Authentication is checked here and again inside AtualizarRequestComTokenAutorizado. The
        /// request then carries both the Bearer header and the raw AuthToken under
        /// NOME_HEADER_X_AUTH_TOKEN. Unlike the other executors, a 401 does not call
        /// LimparAuthenticate, and exceptions go to the console instead of _log.
        /// </summary>
        protected T ExecuteComTratativaDeErro1<T>(IRestRequest request) where T : class
        {
            try
            {
                if (AuthenticationNeeded())
                    Authenticate();

                AtualizarRequestComTokenAutorizado(request);

                var client = new RestClient()
                {
                    BaseUrl = new Uri(_baseUrl),
                };

                request.AddHeader(NOME_HEADER_X_AUTH_TOKEN, AuthToken);
                LogRequest(request);

                var response = client.Execute(request);
                if (IsError(response.StatusCode))
                {
                    // For example, a 404 gives "Status: 404 - NotFound" followed by the response
                    // body.
                    var msg = string.Format("Erro ao executar operação no servidor. Status: {0} - {1}\nConteúdo: {2}",
                        (int)response.StatusCode, response.StatusCode, response.Content);
                    if (response.ErrorException != null)
                        throw new ApplicationException(msg, response.ErrorException);
                    throw new ApplicationException(msg);
                }

                // When T is byte[], the raw body is returned untouched; any other T is parsed from
                // Content by SimpleJson.
                if (typeof(T) == typeof(byte[]))
                {
                    return response.RawBytes as T;
                }

                return SimpleJson.DeserializeObject<T>(response.Content);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro na requisição: " + ex.Message);
                throw;
            }
        }
    }
}
