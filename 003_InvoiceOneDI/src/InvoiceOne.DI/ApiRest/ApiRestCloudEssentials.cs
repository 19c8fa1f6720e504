/*
 * Sends a company entity together with its certificate files to the cloud import endpoint as a
 * single multipart PUT. It reuses the base class's inherited Execute and the TenantId that the
 * base class may have parsed from a localhost URL.
 */
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using InvoiceOne.DI.Settings;
using RestSharp;
using TaxOne.DI.Archives;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public class ApiRestCloudEssentials : ApiRestCloudInvent
    {
        private const string BaseDaRequisicao = "api/importacao";
        private static readonly ILog _log = LogFactory.GetLog<ApiRestCloudEssentials>();

        /// <summary>
        /// Puts the server detail on the next line, without the blank line and square brackets that
        /// the base format uses.
        /// </summary>
        protected override string FormatoDeErroPadrao => "Erro ao executar operação no servidor cloud da Zentrix.\n{0}";

        public ApiRestCloudEssentials(string baseUrl, string token, string secret) : base(baseUrl, token, secret)
        {
        }

        /// <summary>
        /// The entity travels as the JSON form field "entidade", and each certificate becomes its
        /// own file part under the shared name "arquivosDosCertificados". An empty array sends the
        /// entity alone.
        /// </summary>
        public EntidadeEmpresa UploadDaEntidade(EntidadeEmpresa entidade, Archive[] certificados)
        {
            var request = new RestRequest("api/importacao/entidade", Method.PUT);
            var json = SerializarJson(entidade);

            request.AddParameter("entidade", json);

            foreach (var arquivo in certificados)
            {
                request.AddFileBytes("arquivosDosCertificados", arquivo.File.ToArray(), arquivo.FileName, "application/pfx");
            }

            // The base constructor fills TenantId only when the URL matched its localhost pattern.
            request.AddHeader("tenantId", TenantId);

            return base.Execute<EntidadeEmpresa>(request);
        }

    }
}
