/*
 * Exposes fiscal-document operations as authenticated HTTP endpoints under api/v3, each taking an
 * environment segment in its URL. Every handler binds the request into a Requisicao, resolves the
 * environment to a configured database, and connects to that database through Program. It then
 * writes the database name onto the request and passes the request to ServicoDeDocumentosFiscais.
 * Results go back as JSON, or, for the three PDF routes, as raw bytes. All handlers run under one
 * static lock, so connection setup and the service call of two requests on this module never
 * interleave.
 */
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos.Recepcao;
using Nancy;
using Nancy.Authentication.Stateless;
using Nancy.Json;
using Nancy.ModelBinding;
using Nancy.Security;
using System;
using System.Linq;
using TaxOne.Api;
using TaxOne.Api.Dominio;
using TaxOne.Api.Servicos;

namespace InvoiceOne.Service.Servicos.ApiDfe.ApiNfse.V2
{
    /// <summary>
    /// Nancy discovers this module and registers its routes from the constructor; the base path
    /// "api/v3" is prefixed to every route below, so "/{ambiente}/invent/docs/consultar" is served
    /// at "api/v3/{ambiente}/invent/docs/consultar".
    /// </summary>
    public class ModuloApiV3 : NancyModule
    {
        private readonly JavaScriptSerializer _jsonSerializer = new JavaScriptSerializer();
        /// <summary>
        /// Instance field, so each module instance has its own service object; any state shared
        /// between requests is guarded by the static lock rather than by this field.
        /// </summary>
        private readonly ServicoDeDocumentosFiscais _servicoDeDocumentosFiscais = new ServicoDeDocumentosFiscais();
        /// <summary>
        /// Static logger shared by all instances; handlers log each call at debug level and the
        /// chosen database at info level.
        /// </summary>
        private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ModuloApiV3");
        /// <summary>
        /// The constructor only wires authentication, CORS and the route table; no route body runs
        /// here, and each lambda executes later per request.
        /// </summary>
        public ModuloApiV3() : base("api/v3")
        {
            // Adds a check that the request has an authenticated user; Nancy answers 401 instead
            // of running a handler when none is set.
            this.RequiresAuthentication();

            NancyExtensions.EnableCors(this);           

            // The user is resolved from the raw Authorization header value passed to
            // IdentificacaoDeUsuario.GetUserFromApiKey; whatever user that returns is what the
            // authentication check above sees.
            var configuration = new StatelessAuthenticationConfiguration(ctx => IdentificacaoDeUsuario.GetUserFromApiKey(ctx.Request.Headers.Authorization));
            StatelessAuthentication.Enable(this, configuration);

            #region Documentos Fiscais
            // Lists documents. Like the retransmit, cancel and issuing-entities routes, it rejects
            // both an empty environment and one with no configured database with the same
            // "invalid" message.
            Get("/{ambiente}/invent/docs/consultar", args =>
            {
                // StaticObject is static, so this lock serializes all handlers across every module
                // instance. The connection is switched through a static call on Program just
                // before the service call, and the lock keeps another request from switching it
                // between those two steps.
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        // Binding happens before the environment is checked, so a body or query
                        // that fails to bind raises here and reaches the catch even when the
                        // environment would also be invalid.
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        // The first configured entry whose Embiente equals the route segment wins.
                        // With two entries for "prod", only the earlier one in
                        // BancoDeDadosConfigurados is ever used.
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        // Either failure returns 400 before any connection is attempted, so the
                        // service is never reached with an unresolved database.
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"O embiente [{ambiente}] é inválido!", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        // The connection must be set up before the service call below, which works
                        // against the database chosen here.
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // Overwrites any companyDb supplied by the caller, so a client cannot
                        // point the service at a database other than the one configured for the
                        // environment.
                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterDocumentos(requisicao);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from binding, connecting or the service becomes an error
                        // response built from the exception and the request URL, instead of
                        // propagating to Nancy.
                        return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                    }
                }
                
            });

            // Same flow as the listing route, but forwards the request to Retransmitir; the
            // service result is returned as JSON with 200 whatever it contains.
            Post("/{ambiente}/invent/docs/retransmitir", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"O embiente [{ambiente}] é inválido!", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno =  _servicoDeDocumentosFiscais.Retransmitir(requisicao);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                    }
                }
            });

            // The cancel route calls RetransmitirCancelamento after the same environment
            // resolution and connection steps.
            Post("/{ambiente}/invent/docs/cancelar", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"O embiente [{ambiente}] é inválido!", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.RetransmitirCancelamento(requisicao);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                    }
                }
            });

            // Returns a PDF as bytes. Unlike the JSON routes, a result with Sucesso false becomes
            // an error response rather than a 200 body.
            Get("/{ambiente}/invent/docs/consultar/pdf", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        // This route checks only for a missing database entry, so an empty
                        // environment is reported as "not found" rather than as invalid.
                        if (bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"Não foi encontrado o ambiente [{ambiente}] configurado no API",HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterPdf(requisicao);
                        // The service signals failure through Sucesso and Menssagem instead of
                        // throwing, so the message is passed to the error response here.
                        if (!retorno.Sucesso)
                        {
                            return ApiExtensions.ObterResponseDeErro(this.Context, retorno.Menssagem, Request.Url);
                        }
                        // If retorno.pdf is null, the MemoryStream constructor throws
                        // ArgumentNullException, which the catch below turns into the prefixed
                        // error message.
                        var ms = new System.IO.MemoryStream(retorno.pdf);
                        // Contents is a delegate that Nancy invokes when it writes the body, after
                        // this lambda returns and the lock is released. MemoryStream.WriteTo
                        // copies the whole buffer regardless of the stream position.
                        return new Response
                        {
                            ContentType = "application/octet-stream",
                            Contents = stream => ms.WriteTo(stream),
                            StatusCode = HttpStatusCode.OK
                        };
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is kept, prefixed with fixed text, and passed to the
                        // string overload of ObterResponseDeErro.
                        var msg = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }
                }               
            });

            // Returns the XML lookup result as JSON; it resolves the environment the same way as
            // the PDF routes, checking only for a missing database entry.
            Get("/{ambiente}/invent/docs/consultar/xml", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"Não foi encontrado o ambiente [{ambiente}] configurado no API", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterXml(requisicao);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        var msg = "Erro ao obter o Pdf da NFSe. Erro: " + ex.Message;
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }
                }
                
            });

            // Lists issuing entities for the environment, using the stricter empty-or-missing
            // environment check and the exception-based error response.
            Get("/{ambiente}/invent/docs/consultar/entidadesemissoras", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"O embiente [{ambiente}] é inválido!", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterEntidadesEmissoras(requisicao);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                    }
                }
               
            });

            // Same byte-stream flow as the first PDF route, but the document is looked up through
            // ObterPdfByChaveAcesso; the requisicao must carry whatever that service method uses
            // as the key.
            Get("/{ambiente}/invent/docs/consultar/obterpdf", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"Não foi encontrado o ambiente [{ambiente}] configurado no API", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterPdfByChaveAcesso(requisicao);
                        if (!retorno.Sucesso)
                        {
                            return ApiExtensions.ObterResponseDeErro(this.Context, retorno.Menssagem, Request.Url);
                        }
                        var ms = new System.IO.MemoryStream(retorno.pdf);
                        return new Response
                        {
                            ContentType = "application/octet-stream",
                            Contents = stream => ms.WriteTo(stream),
                            StatusCode = HttpStatusCode.OK
                        };
                    }
                    catch (Exception ex)
                    {
                        var msg = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }
                }
                
            });

            // Third PDF variant, served through ObterPdfSimplificado, with the same Sucesso check,
            // octet-stream response and error handling as the other two PDF routes.
            Get("/{ambiente}/invent/docs/consultar/obterpdfsimplificado", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var requisicao = this.Bind<Requisicao>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (bancoDeDados == null)
                        {
                            return ApiExtensions.ObterJsonResponse(this.Context, $"Não foi encontrado o ambiente [{ambiente}] configurado no API", HttpStatusCode.BadRequest);
                        }
                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        requisicao.companyDb = bancoDeDados.BancoDeDados;
                        var retorno = _servicoDeDocumentosFiscais.ObterPdfSimplificado(requisicao);
                        if (!retorno.Sucesso)
                        {
                            return ApiExtensions.ObterResponseDeErro(this.Context, retorno.Menssagem, Request.Url);
                        }
                        var ms = new System.IO.MemoryStream(retorno.pdf);
                        return new Response
                        {
                            ContentType = "application/octet-stream",
                            Contents = stream => ms.WriteTo(stream),
                            StatusCode = HttpStatusCode.OK
                        };
                    }
                    catch (Exception ex)
                    {
                        var msg = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }
                }
                
            });
            #endregion
        }
        /// <summary>
        /// A single lock object shared by all instances and routes, so only one of these handlers
        /// runs its body at a time in the process.
        /// </summary>
        private static readonly object StaticObject = new object();
    }
}
