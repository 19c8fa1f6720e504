using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using InvoiceOne.DI.Importers.CloudDfe;
using RestSharp;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
	/// <summary>
	/// Cliente para a API REST pública do Cloud DFe (Invent Apps).
	/// Estende ApiRest reaproveitando a autenticação por /authenticate, sobrescrevendo
	/// o header de autorização (Bearer) e o método de publicação do documento.
	/// </summary>
	/// <remarks>
	/// Contrato da API:
	/// - POST /api/NotaFiscalDeServicoEletronica/importacao-de-xmls
	/// - multipart/form-data, campo "arquivos"
	/// Header "Invent-Source-System" enviado em todas as chamadas à API pública.
	/// </remarks>
	public class ApiRestCloudDfe : ApiRest, IDocumentPublisher
	{
		private static readonly ILog _log = LogFactory.GetLog<ApiRestCloudDfe>();

		private const string ENDPOINT_IMPORTACAO = "api/NotaFiscalDeServicoEletronica/importacao-de-xmls";

		private const string HEADER_SOURCE_SYSTEM_NAME = "Invent-Source-System";
		private const string HEADER_SOURCE_SYSTEM_VALUE = "Invent-Source-System";

		private const int RETRY_MAX_TENTATIVAS = 3;
		private const int RETRY_BACKOFF_INICIAL_MS = 250;

		protected override string FormatoDeErroPadrao => "Erro ao executar operação no servidor cloud DFe.\n\n[{0}]";

		public ApiRestCloudDfe(string baseUrl, string token, string secret)
			: base(baseUrl, _log, token, secret, true)
		{
			_baseUrl = SepararTenantIdDoLinkEmLocalhost(baseUrl);
		}

		/// <summary>
		/// A URL configurada no Parâmetro de Recebimento pode vir incluindo o tenantId como
		/// último segmento do path (ex: http://localhost:5000/ambiente_teste).
		/// O tenantId é separado do baseUrl e enviado no header "tenantId" da autenticação.
		/// </summary>
		private string SepararTenantIdDoLinkEmLocalhost(string baseUrl)
		{
			if (baseUrl.EndsWith(@"/"))
				baseUrl = baseUrl.Substring(0, baseUrl.Length - @"/".Length);

			var regex = new Regex(@"^https?://localhost:[\d]{4}/[\w-]+$");
			if (regex.Match(baseUrl).Success)
			{
				TenantId = baseUrl.Split('/').LastOrDefault();
				baseUrl = baseUrl.SubStringInicioAte("/" + TenantId);
			}
			return baseUrl;
		}

		protected override void AtualizarRequestComTokenAutorizado(IRestRequest request)
		{
			if (AuthenticationNeeded())
				Authenticate();

			// strip + re-add garante o prefixo "Bearer " uma única vez.
			const string prefixo = "Bearer ";
			var token = AuthToken.Replace(prefixo, string.Empty);

			request.AddParameter("Authorization", prefixo + token, ParameterType.HttpHeader);
			request.AddParameter(HEADER_SOURCE_SYSTEM_NAME, HEADER_SOURCE_SYSTEM_VALUE, ParameterType.HttpHeader);
			LogRequest(request);
		}

		public void EnviarDocumento(string xml, string chaveDeAcesso)
		{
			var bytes = Encoding.UTF8.GetBytes(xml);
			Exception ultimaFalhaTransitoria = null;

			for (var tentativa = 1; tentativa <= RETRY_MAX_TENTATIVAS; tentativa++)
			{
				try
				{
					var request = new RestRequest(ENDPOINT_IMPORTACAO, Method.POST);
					request.AddFile("arquivos", bytes, $"dfe_{chaveDeAcesso}.xml", "application/xml");
					request.AlwaysMultipartFormData = true;
					Execute(request);
					return;
				}
				catch (ApplicationException ex)
				{
					// TratarErrosDaRequisicao usa ApplicationException pra ErrorException do RestClient.
					ultimaFalhaTransitoria = ex;
					_log.Warn($"[CloudDfe.RetryTransporte] tentativa={tentativa}/{RETRY_MAX_TENTATIVAS} chave={chaveDeAcesso} — {ex.Message}");
				}
				catch (Exception ex) when (EhStatusHttpTransitorio(ex))
				{
					// [Status:500/502/503/504] vem como Exception genérica do TratarErrosDaRequisicao.
					ultimaFalhaTransitoria = ex;
					_log.Warn($"[CloudDfe.RetryHttp5xx] tentativa={tentativa}/{RETRY_MAX_TENTATIVAS} chave={chaveDeAcesso} — {ex.Message}");
				}

				if (tentativa < RETRY_MAX_TENTATIVAS)
					EsperarBackoff(tentativa);
			}

			throw new FalhaTransitoriaCloudDfeException(
				$"Falha transitória após {RETRY_MAX_TENTATIVAS} tentativas: {ultimaFalhaTransitoria?.Message}",
				ultimaFalhaTransitoria);
		}

		private static bool EhStatusHttpTransitorio(Exception ex)
		{
			var msg = ex?.Message ?? string.Empty;
			// A classificação transitória vem da mensagem que o TratarErrosDaRequisicao monta.
			return msg.Contains("[Status:InternalServerError:")
				|| msg.Contains("[Status:BadGateway:")
				|| msg.Contains("[Status:ServiceUnavailable:")
				|| msg.Contains("[Status:GatewayTimeout:")
				|| msg.Contains("[Status:RequestTimeout:");
		}

		private static void EsperarBackoff(int tentativaConcluida)
		{
			// 250ms, 500ms
			var ms = RETRY_BACKOFF_INICIAL_MS * (1 << (tentativaConcluida - 1));
			System.Threading.Thread.Sleep(ms);
		}
	}
}
