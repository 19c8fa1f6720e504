/*
 * Wraps a remote document-issuing REST service in an abstract base class. Each public operation
 * builds a RestRequest from an options object and hands it to Execute or DownloadData. Execute
 * goes through AtualizarRequestComTokenAutorizado, and DownloadData repeats the same steps inline:
 * authenticate when the cached token is blank or more than three minutes old, then attach it as
 * the x-auth-token header. _loginPorAutenticacao picks between two login flows: HTTP basic auth
 * against /session, or a JSON body against /authenticate. Requests and responses are logged with
 * tokens and login bodies masked, and TratarErrosDaRequisicao turns failures into exceptions.
 * AuthToken and the authentication time are mutable state shared by every call on one instance.
 */
using System;
using System.Net;
using FastReport.Utils.Json.Serialization;
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using InvoiceOne.DI.Settings;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Validation;
using TaxOne.Tipos.Log;
using JsonSerializer = RestSharp.Serialization.Json.JsonSerializer;
using JsonConverter = FastReport.Utils.Json.Serialization.JsonConverter;
using System.IO;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest
{
	public abstract class ApiRest : IApiRestDeNotas
	{
		#region Constantes

		/// <summary>
		/// Used both to send the token and to decide masking in EhParametroSigiloso, which compares
		/// it case-insensitively.
		/// </summary>
		protected const string NOME_HEADER_X_AUTH_TOKEN = "x-auth-token";

		#endregion

		/// <summary>
		/// Root address for every RestClient created here; requests carry only the resource path,
		/// and LogRequest prints both side by side.
		/// </summary>
		protected string _baseUrl;
		private ILog _log;

		/// <summary>
		/// In the /session flow these two credentials become the basic-auth user and password; in
		/// the /authenticate flow they are sent as JSON body fields.
		/// </summary>
		private readonly string _token;
		private readonly string _secret;
		private readonly bool _loginPorAutenticacao;
		/// <summary>
		/// Sent as the tenantId header only in the /authenticate flow and only when not blank. Set
		/// it before the first call, since a token obtained without it is reused until it expires.
		/// </summary>
		public string TenantId;

		#region DTOS

		/// <summary>
		/// Takes exactly one placeholder, filled by TratarErrosDaRequisicao with either the
		/// transport error message or the status and detail text.
		/// </summary>
		protected virtual string FormatoDeErroPadrao => "Erro ao executar operação no servidor. [{0}]";

		#endregion DTOS

		#region Propriedades

		/// <summary>
		/// A blank value forces authentication on the next call, through AuthenticationNeeded.
		/// </summary>
		public string AuthToken { get; set; }

		#endregion Propriedades

		#region Campos

		/// <summary>
		/// Starting at MinValue makes TempoExpirado true until the first successful login;
		/// LimparAuthenticate resets it to the same value.
		/// </summary>
		private DateTime _horaDaAuthenticacao = DateTime.MinValue;

		#endregion Campos

		public ApiRest(string baseUrl, ILog log, string token, string secret, bool loginPorAutenticacao)
		{
			_baseUrl = baseUrl;
			_log = log;
			_token = token;
			_secret = secret;
			_loginPorAutenticacao = loginPorAutenticacao;
		}

		/// <summary>
		/// Basic-auth login. On 200 the raw body becomes the token after the "x-auth-token: "
		/// prefix is stripped, so a body "x-auth-token: abc" yields "abc". On failure it throws,
		/// using Message and Error from the deserialized error body when present, or else the
		/// transport message and raw content.
		/// </summary>
		public string AuthenticateSession()
		{
			var client = new RestClient(_baseUrl);
			client.Authenticator = new HttpBasicAuthenticator(_token, _secret);

			var request = new RestRequest("/session", Method.POST);
			LogRequest(request);
			var response = client.Post<AuthenticationErrorResponse>(request);
			LogResponse(response);

			if (response.StatusCode == HttpStatusCode.OK)
			{
				AuthToken = response.Content.Replace("x-auth-token: ", string.Empty);
				_horaDaAuthenticacao = DateTime.Now;
				return AuthToken;
			}
			else if (response.Data == null)
			{
				throw new Exception(
						$"Não foi possível autenticar o usuário, verifique os dados de autorização da API.\n" +
						$"{response.ErrorException?.Message}\n" +
						$"{response.Content}");
			}
			else
			{
				throw new Exception($"{response.Data.Message}\n" +
									$"Error: {response.Data.Error}");
			}
		}
		/// <summary>
		/// Dispatches to the /session flow when _loginPorAutenticacao is false; otherwise it posts
		/// credentials as JSON to /authenticate.
		/// </summary>
		protected string Authenticate()
		{
			if (!_loginPorAutenticacao)
			{
				return AuthenticateSession();
			}
			var client = new RestClient(_baseUrl);
			var request = new RestRequest("/authenticate", Method.POST)
			{
				RequestFormat = DataFormat.Json,
				JsonSerializer = new JsonSerializer()
			};

			if (!string.IsNullOrWhiteSpace(TenantId))
			{
				request.AddHeader("tenantId", TenantId);
			}

			// The anonymous object serializes to a body with secret and token fields; LogRequest
			// masks it because the resource is /authenticate.
			request.AddJsonBody(new { secret = _secret, token = _token });
			LogRequest(request);
			var response = client.Post<AuthenticationErrorResponse>(request);
			LogResponse(response);

			if (response.StatusCode == HttpStatusCode.OK)
			{
				// Unlike the session flow, the token comes from the deserialized response object
				// via GetToken rather than from the raw body.
				AuthToken = response.Data.GetToken();
				_horaDaAuthenticacao = DateTime.Now;
				return AuthToken;
			}
			else if (response.Data == null)
			{
				throw new Exception(
						$"Não foi possível autenticar o usuário, verifique os dados de autorização da API.\n" +
						$"{response.ErrorException?.Message}\n" +
						$"{response.Content}");
			}
			else
			{
				// Falls back to the raw body when the server sent no Message, so the exception
				// still carries something readable.
				var content = string.IsNullOrEmpty(response.Data.Message)
					? response.Content
					: response.Data.Message;
				throw new Exception($"{response.Data.Message}\n" +
									$"Error: {response.Data.Error}\n" +
									$" [{content}]");
			}
		}

		/// <summary>
		/// Runs before every Execute send, so callers never manage tokens themselves; a fresh login
		/// happens first whenever AuthenticationNeeded is true.
		/// </summary>
		protected virtual void AtualizarRequestComTokenAutorizado(IRestRequest request)
		{
			if (AuthenticationNeeded())
				Authenticate();

			request.AddParameter(NOME_HEADER_X_AUTH_TOKEN, AuthToken, ParameterType.HttpHeader);
			// Logging after the header is added shows the token entry, masked as ***.
			LogRequest(request);
		}

		/// <summary>
		/// Returns the deserialized body only after TratarErrosDaRequisicao has passed. Status
		/// codes outside the IsError list, such as redirects, are not rejected here.
		/// </summary>
		public T Execute<T>(IRestRequest request) where T : new()
		{
			try
			{
				AtualizarRequestComTokenAutorizado(request);

				// A new client is created per call, so nothing carries over between requests
				// except the token header added above.
				RestClient client = new RestClient();
				client.BaseUrl = new Uri(_baseUrl);
				var response = client.Execute<T>(request);
				LogResponse(response);
				TratarErrosDaRequisicao(response);

				return response.Data;
			}
			catch (Exception ex)
			{
				// Logged at error level with the exception, then rethrown with throw; so the
				// original stack trace is kept.
				_log.Error(ex.Message, ex);
				throw;
			}
		}

		/// <summary>
		/// Same flow as Execute&lt;T&gt; without deserializing the body; failures are logged only
		/// at debug level.
		/// </summary>
		public void Execute(IRestRequest request)
		{
			try
			{
				AtualizarRequestComTokenAutorizado(request);

				var client = new RestClient { BaseUrl = new Uri(_baseUrl) };
				var response = client.Execute(request);
				LogResponse(response);
				TratarErrosDaRequisicao(response);
			}
			catch (Exception ex)
			{
				_log.Debug(ex.Message);
				throw;
			}
		}
		/// <summary>
		/// Tries to read the detail field of a JSON error body. If deserialization throws, the raw
		/// content is returned instead, so non-JSON bodies still reach the message.
		/// </summary>
		private string TakeDescriptionError(string content)
		{
			try
			{
				var conteudo = JsonConverter.Deserialize<ResponseApiCloud>(content);
				return conteudo.detail;
			}
			catch
			{
				return content;
			}
		}

		/// <summary>
		/// Order matters. A 401 clears the token first, so the next call logs in again even though
		/// this call throws, because 401 is also in IsError. Transport errors are checked before
		/// status codes. For example, a 404 with body {"detail":"x"} gives "Erro ao executar
		/// operação no servidor. [[Status:NotFound:404] [x]]".
		/// </summary>
		private void TratarErrosDaRequisicao(IRestResponse response)
		{
			if (response.StatusCode == HttpStatusCode.Unauthorized)
				LimparAuthenticate();
			if (response.ErrorException != null)
				throw new ApplicationException(
					string.Format(FormatoDeErroPadrao, response.ErrorException.Message));
			if (IsError(response.StatusCode))
				throw new Exception(
					string.Format(FormatoDeErroPadrao, $"[Status:{response.StatusCode}:{response.StatusCode.To<int>()}] [{TakeDescriptionError(response.Content)}]"));
		}

		/// <summary>
		/// True once more than three minutes have passed since the last login; always true while
		/// the time is MinValue.
		/// </summary>
		private bool TempoExpirado()
		{
			var delta = DateTime.Now.Subtract(_horaDaAuthenticacao);
			return delta.TotalMinutes > 3;
		}

		protected void LimparAuthenticate()
		{
			AuthToken = string.Empty;
			_horaDaAuthenticacao = DateTime.MinValue;
		}

		/// <summary>
		/// A token is reused only when it is non-blank and younger than three minutes.
		/// </summary>
		protected bool AuthenticationNeeded() => string.IsNullOrWhiteSpace(AuthToken) || TempoExpirado();

		/// <summary>
		/// Returns true only for the listed client and server error codes; 422 is written as a cast
		/// number. Any other code, such as 429 or any 3xx, counts as success.
		/// </summary>
		protected bool IsError(HttpStatusCode responseStatusCode)
		{
			switch (responseStatusCode)
			{
				case HttpStatusCode.BadRequest:
				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.PaymentRequired:
				case HttpStatusCode.Forbidden:
				case HttpStatusCode.NotFound:
				case HttpStatusCode.MethodNotAllowed:
				case HttpStatusCode.NotAcceptable:
				case HttpStatusCode.ProxyAuthenticationRequired:
				case HttpStatusCode.RequestTimeout:
				case HttpStatusCode.Conflict:
				case HttpStatusCode.Gone:
				case HttpStatusCode.LengthRequired:
				case HttpStatusCode.RequestEntityTooLarge:
				case HttpStatusCode.RequestUriTooLong:
				case HttpStatusCode.UnsupportedMediaType:
				case HttpStatusCode.RequestedRangeNotSatisfiable:
				case HttpStatusCode.ExpectationFailed:
				case (HttpStatusCode)422:
				case HttpStatusCode.InternalServerError:
				case HttpStatusCode.NotImplemented:
				case HttpStatusCode.BadGateway:
				case HttpStatusCode.ServiceUnavailable:
				case HttpStatusCode.GatewayTimeout:
				case HttpStatusCode.HttpVersionNotSupported:
					return true;
			}
			return false;
		}

		#region Logger

		protected void LogRequest(IRestRequest request)
		{
			// One "name = value" line per parameter, with sensitive ones replaced by ***.
			var parameterPropLines = string.Join("\n", request.Parameters.Select(x => $"{x.Name} = {(EhParametroSigiloso(request, x) ? "***" : x.Value)}"));
			_log.Debug($"{request.Method} {_baseUrl} {request.Resource}\n{parameterPropLines}");
		}

		protected void LogResponse(IRestResponse response)
		{
			// Successful login responses are masked because their body holds the token; failed
			// ones are logged in full for diagnosis.
			var conteudo = EhAutenticacao(response.Request) && response.StatusCode == HttpStatusCode.OK
				? "***"
				: response.Content;
			_log.Debug($"{response.StatusCode}-{response.StatusDescription}\n{conteudo}");
		}

		private static bool EhAutenticacao(IRestRequest request)
		{
			// Matches the resource path exactly, so a different spelling of the login paths would
			// not be masked.
			return request != null && (request.Resource == "/session" || request.Resource == "/authenticate");
		}

		/// <summary>
		/// Masks x-auth-token and Authorization headers on any request, and request bodies only on
		/// login requests, so document XML bodies are logged as is.
		/// </summary>
		private static bool EhParametroSigiloso(IRestRequest request, Parameter parameter)
		{
			if (parameter.Type == ParameterType.HttpHeader)
				return string.Equals(parameter.Name, NOME_HEADER_X_AUTH_TOKEN, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(parameter.Name, "Authorization", StringComparison.OrdinalIgnoreCase);
			return parameter.Type == ParameterType.RequestBody && EhAutenticacao(request);
		}

		#endregion Logger

		#region Acoes Publicas da Api

		private MeResponse GetMe()
		{
			var request = new RestRequest("/me", Method.GET);

			return Execute<MeResponse>(request);
		}

		/// <summary>
		/// Forces a fresh login regardless of the cached token, then calls /me through Execute,
		/// which reuses that new token, and reports its Enabled flag.
		/// </summary>
		public bool TestConnection()
		{
			Authenticate();
			return GetMe().Enabled;
		}

		/// <summary>
		/// Repeats the token steps of AtualizarRequestComTokenAutorizado inline and skips
		/// LogResponse, so the downloaded bytes are never written to the log. The result is the raw
		/// body bytes, and errors go to the console rather than _log.
		/// </summary>
		protected byte[] DownloadData<T>(IRestRequest request) where T : new()
		{
			try
			{
				if (AuthenticationNeeded())
					Authenticate();

				var client = new RestClient();
				client.BaseUrl = new Uri(_baseUrl);
				request.AddParameter(NOME_HEADER_X_AUTH_TOKEN, AuthToken, ParameterType.HttpHeader);
				LogRequest(request);
				var response = client.Execute(request);
				TratarErrosDaRequisicao(response);
				return response.RawBytes;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		/// <summary>
		/// Emitir um DFe assíncrono
		/// </summary>
		public virtual EmitirDfe EmitirDfe(
			EmitirDfeOptions options)
		{
			// Require.Argument rejects null values before any request is built.
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);

			var request = new RestRequest("/api/empresas/{empresa}/docs/{ambiente}/{codModelo}", Method.POST);
			// The company value goes through RemoveCharacter with "/.-" before becoming a URL
			// segment, and the environment enum name is lowercased for the route.
			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("layout", options.Layout.ToString().ToLower(), ParameterType.QueryString);
			// For a RequestBody parameter the name acts as the content type, so the XML is sent as
			// the raw body.
			request.AddParameter("application/xml", options.XmlDaNfe, ParameterType.RequestBody);

			return Execute<EmitirDfe>(request);
		}

		public virtual RetornarDfePorSerieENumero RetornarDfePorSerieENumero(
			RetornarDfePorSerieENumeroOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);

			// Fetches one document by year, series and number within the same company, environment
			// and model route used by EmitirDfe.
			var request = new RestRequest("/api/empresas/{empresa}/docs/{ambiente}/{codModelo}/{ano}/{serie}/{numero}", Method.GET);
			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numero", options.Numero, ParameterType.UrlSegment);

			return Execute<RetornarDfePorSerieENumero>(request);
		}

		public virtual byte[] RetornarDanfeDfePorSerieENumero(RetornarDfePorSerieENumeroOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);

			// Same route as RetornarDfePorSerieENumero with a .pdf suffix, returned as bytes
			// through DownloadData instead of deserialized.
			var request = new RestRequest("/api/empresas/{empresa}/docs/{ambiente}/{codModelo}/{ano}/{serie}/{numero}.pdf", Method.GET);
			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numero", options.Numero, ParameterType.UrlSegment);

			return DownloadData<RetornarDfePorSerieENumero>(request);
		}

		public virtual EmitirEventoDfe EmitirEventoDfe(EmitirEventoDfeOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);
			var request = new RestRequest(
				"/api/empresas/{empresa}/docs/{ambiente}/{codModelo}/{ano}/{serie}/{numero}/eventos", Method.POST);
			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numero", options.Numero, ParameterType.UrlSegment);
			request.AddParameter("layout", options.Layout.ToString().ToLower(), ParameterType.QueryString);

			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);
			request.AddParameter("application/xml",
				options.XmlDaNfe, ParameterType.RequestBody);

			return Execute<EmitirEventoDfe>(request);
		}

		public virtual EmitirInutilizacao EmitirInutilizacao(
			EmitirInutilizacaoOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);
			Require.Argument("uf", options.Uf);
			Require.Argument("ano", options.Ano);
			Require.Argument("serie", options.Serie);
			Require.Argument("numInicial", options.NumInicial);
			Require.Argument("numFinal", options.NumFinal);
			Require.Argument("justificativa", options.Justificativa);

			// The number range and the justification go in the query string, while UF, year and
			// series are route segments. The UF is uppercased before use.
			var request = new RestRequest("/api/empresas/{empresa}/docs/inutilizacoes/{ambiente}/{codModelo}/{uf}/{ano}/{serie}", Method.POST);

			var empres = options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty);
			request.AddParameter("empresa", empres, ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("uf", options.Uf.ToUpper(), ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numInicial", options.NumInicial, ParameterType.QueryString);
			request.AddParameter("numFinal", options.NumFinal, ParameterType.QueryString);
			request.AddParameter("justificativa", options.Justificativa, ParameterType.QueryString);

			return Execute<EmitirInutilizacao>(request);
		}

		public virtual RetornarDetalhesDoEventoDfe RetornarDetalhesDoEvento(RetornarDetalhesDoEventoDfeOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);

			var request = new RestRequest(
				"/api/empresas/{empresa}/docs/{ambiente}/{codModelo}/{ano}/{serie}/{numero}/eventos/{tipoEvento}",
				Method.GET);

			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numero", options.Numero, ParameterType.UrlSegment);
			request.AddParameter("tipoEvento", options.TipoEvento, ParameterType.UrlSegment);

			return Execute<RetornarDetalhesDoEventoDfe>(request);
		}

		public virtual RetornarDetalhesDoInutilizacao RetornarDetalhesDaInutilizacao(RetornarDetalhesDoInutilizacaoOptions options)
		{
			Require.Argument("empresa", options.CnpjDaEmpresa);
			Require.Argument("ambiente", options.Ambiente);
			Require.Argument("codModelo", options.CodigoDoModelo);
			Require.Argument("uf", options.Uf);
			Require.Argument("ano", options.Ano);
			Require.Argument("serie", options.Serie);
			Require.Argument("numero", options.Numero);

			var request = new RestRequest(
				"/api/empresas/{empresa}/docs/inutilizacoes/{ambiente}/{codModelo}/{uf}/{ano}/{serie}/{numero}", Method.GET);

			request.AddParameter("empresa", options.CnpjDaEmpresa.RemoveCharacter("/.-", string.Empty), ParameterType.UrlSegment);
			request.AddParameter("ambiente", options.Ambiente.ToString().ToLower(), ParameterType.UrlSegment);
			request.AddParameter("codModelo", options.CodigoDoModelo, ParameterType.UrlSegment);
			request.AddParameter("uf", options.Uf.ToUpper(), ParameterType.UrlSegment);
			request.AddParameter("ano", options.Ano, ParameterType.UrlSegment);
			request.AddParameter("serie", options.Serie, ParameterType.UrlSegment);
			request.AddParameter("numero", options.Numero, ParameterType.UrlSegment);

			return Execute<RetornarDetalhesDoInutilizacao>(request);
		}

		#endregion

		/// <summary>
		/// Produces indented JSON that keeps null and default-valued members, so every property of
		/// the object appears in the output.
		/// </summary>
		protected string SerializarJson(object jsonEnvio)
		{
			var serializer = new Newtonsoft.Json.JsonSerializer();
			serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
			serializer.NullValueHandling = NullValueHandling.Include;
			serializer.DefaultValueHandling = DefaultValueHandling.Include;

			using (var stringWriter = new StringWriter())
			using (var writer = new JsonTextWriter(stringWriter))
			{
				writer.Formatting = Formatting.Indented;
				writer.QuoteChar = '"';

				serializer.Serialize(writer, jsonEnvio);

				return stringWriter.ToString();
			}
		}
	}
}
