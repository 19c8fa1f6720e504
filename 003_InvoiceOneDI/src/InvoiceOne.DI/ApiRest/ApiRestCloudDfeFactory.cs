/*
 * Builds a Cloud DFe document publisher for one entity from its receipt settings. It checks, in a
 * fixed order, that the integration is enabled and that the URL, token and secret are filled in,
 * and throws on the first check that fails.
 */
using System;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.CloudDfe;

namespace InvoiceOne.DI.ApiRest
{
	/// <summary>
	/// Implementa IDocumentPublisherFactory criando uma instância de ApiRestCloudDfe
	/// para uma entidade/empresa específica, a partir das credenciais do Parâmetro de Recebimento.
	/// </summary>
	public sealed class ApiRestCloudDfeFactory : IDocumentPublisherFactory
	{
		/// <summary>
		/// Blank or whitespace-only values fail the same way as missing ones, and nothing is built
		/// until every check passes.
		/// </summary>
		public IDocumentPublisher Criar(ReceiptSetting empresa)
		{
			if (empresa == null)
				throw new ArgumentNullException(nameof(empresa));

			if (!empresa.HabilitarInventApps)
				throw new InvalidOperationException("Integração com Invent Apps não está habilitada para esta entidade.");

			if (string.IsNullOrWhiteSpace(empresa.UrlCloudDfe))
				throw new InvalidOperationException("URL do Cloud DFe não configurada no Parâmetro de Recebimento.");

			if (string.IsNullOrWhiteSpace(empresa.TokenCloudDfe))
				throw new InvalidOperationException("Token do Cloud DFe não configurado no Parâmetro de Recebimento.");

			if (string.IsNullOrWhiteSpace(empresa.SecretCloudDfe))
				throw new InvalidOperationException("Secret do Cloud DFe não configurado no Parâmetro de Recebimento.");

			return new ApiRestCloudDfe(empresa.UrlCloudDfe, empresa.TokenCloudDfe, empresa.SecretCloudDfe);
		}
	}
}
