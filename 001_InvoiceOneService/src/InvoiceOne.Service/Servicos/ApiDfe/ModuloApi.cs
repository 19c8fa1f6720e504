/*
 * Exposes an HTTP API under "api/recepcionar" for receiving XML documents as inbound or outbound,
 * returning stored documents or an NFe PDF, and registering or updating supplier catalog entries.
 * Each route binds request data to a small parameter object and passes its one field to the shared
 * ServicoApiDfe instance, returning that call's result. Callers are identified by the
 * Authorization header.
 */
using InvoiceOne.DI.ApiRestDfe;
using InvoiceOne.DI.Importers;
using Nancy;
using Nancy.Authentication.Stateless;
using Nancy.Json;
using Nancy.ModelBinding;
using Nancy.Security;
using System.IO;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.ApiDfe
{
    public class ModuloApi : NancyModule
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ModuloApi));
        private readonly JavaScriptSerializer _jsonSerializer = new JavaScriptSerializer();

        private readonly ServicoApiDfe _servicoApiDfe = new ServicoApiDfe();
        public ModuloApi() : base("api/recepcionar")
        {

            this.RequiresAuthentication();

            this.EnableCors();

            #region Autenticação
            // The user comes from the raw Authorization header value; if no user is returned, the
            // request stays anonymous and RequiresAuthentication rejects it.
            var configuration = new StatelessAuthenticationConfiguration(c => IdentificacaoDeUsuario.GetUserFromApiKey(c.Request.Headers.Authorization));
            StatelessAuthentication.Enable(this, configuration);
            #endregion           
            
            Post<string>("entrada", args =>
            {
                var xmlParams = this.Bind<ArquivoDeRecebimento>();

                // Entrada and saida run the same AddByApi call and differ only in the direction
                // flag passed with the XML.
                return _servicoApiDfe.AddByApi(xmlParams.xml,InOrOutEnum.Entrada);
            });

            Post<string>("saida", args =>
            {
                var xmlParams = this.Bind<ArquivoDeRecebimento>();

                return _servicoApiDfe.AddByApi(xmlParams.xml, InOrOutEnum.Saida);
            });

            Get<string>("obterdfe", args =>
            {
                // On a GET, Bind fills ArquivoJason from the query string, since there is no body.
                var parametrosBinding = this.Bind<ParametrosJason>();

                return _servicoApiDfe.RetornoDfe(parametrosBinding.ArquivoJason);
            });

            Get<Response>("obterpdfnfe", args =>
            {
                var parametrosBinding = this.Bind<ParametrosJason>();

                var pdf = _servicoApiDfe.ObterPdfNfe(parametrosBinding.ArquivoJason);

                // The PDF bytes are wrapped in a MemoryStream and written straight to the response
                // as a binary download.
                var ms = new MemoryStream(pdf);

                return new Response
                {

                    ContentType = "application/octet-stream",
                    Contents = stream => ms.WriteTo(stream),
                    StatusCode = HttpStatusCode.OK
                };

            });

            //CRUD CatalogoFornecedor
            Post<string>("cadastrarcatalogofornecedor", args =>
            {
                var parametrosBinding = this.Bind<ParametrosJason>();

                return _servicoApiDfe.CadastrarUnidadeFornecedor(parametrosBinding.ArquivoJason);
                
            });
            Post<string>("atualizarcatalogofornecedor", args =>
            {
                var parametrosBinding = this.Bind<ParametrosJason>();

                return _servicoApiDfe.AtualizarUnidadeFornecedor(parametrosBinding.ArquivoJason);
                
            });


        }
    }
}
