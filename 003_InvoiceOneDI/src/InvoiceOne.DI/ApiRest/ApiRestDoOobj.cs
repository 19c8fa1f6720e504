/*
 * Configures the base client for the Oobj service: it picks the base URL from the company settings
 * and the test flag, and hands a logger shared by all instances to the base constructor.
 */
using InvoiceOne.DI.Settings;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Validation;
using TaxOne.Tipos.Log;
using JsonSerializer = RestSharp.Serialization.Json.JsonSerializer;

namespace InvoiceOne.DI.ApiRest
{
	public class ApiRestDoOobj : ApiRest
	{
		private static ILog _log = LogFactory.GetLog<ApiRestDoOobj>();

		public ApiRestDoOobj(SettingCompany setting, string token, string secret, bool ambienteDeTestes, bool loginPorAutenticacao)
			: base(ObterBaseUrl(ambienteDeTestes, setting), _log, token, secret, loginPorAutenticacao)
		{
		}

		/// <summary>
		/// With the custom REST provider, the configured production or homologation URL is used;
		/// otherwise one of two fixed hosts is chosen by the test flag.
		/// </summary>
		private static string ObterBaseUrl(bool ambienteDeTestes, SettingCompany setting)
		{
			if (setting.ProvedorSefazIdEnum == ProvedorSefazEnum.ApiRestPersonalizado)
			{
				if (!ambienteDeTestes)
					return setting.UrlCustomizadaProducao;
				else
					return setting.UrlCustomizadaHomologacao;
			}

			if (!ambienteDeTestes)
				return "https://rest.oobj-dfe.com.br";
			else
				return "https://rest-teste.oobj.com.br";
		}
	}
}
