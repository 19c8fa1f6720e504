/*
 * Exposes a versioned HTTP API under "api/v2" for consulting, receiving, retransmitting,
 * cancelling and voiding fiscal documents, and forwards each call to a shared ServicoApiDfe
 * instance. Every route follows the same path: log the call, bind or read the request input, look
 * up the configured database whose Embiente matches the {ambiente} route segment, answer 400 Bad
 * Request when none matches, switch the service connection to that database, then call one service
 * method and return its result. All routes run inside one process-wide lock, so connection
 * switching and the service call happen for one request at a time. Failures are caught per route
 * and turned into an error response by ObterResponseDeErro.
 */
using InvoiceOne.Service.Configuration;
using Nancy;
using Nancy.Authentication.Stateless;
using Nancy.Bootstrapper;
using Nancy.Json;
using Nancy.ModelBinding;
using Nancy.Security;
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using TaxOne.Tipos.Log;
using InOrOutEnum = InvoiceOne.DI.Importers.InOrOutEnum;

namespace InvoiceOne.Service.Servicos.ApiDfe.V2
{
    /// <summary>
    /// Nancy module holding every v2 route; the routes are registered in the constructor as lambdas
    /// that share the fields below and the static lock.
    /// </summary>
    public class ModuloApiV2 : NancyModule
    {
        /// <summary>
        /// Logger shared by all instances of the module; routes write the method and URL at Debug
        /// level and the selected database at Info level.
        /// </summary>
        private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ModuloApiV2");
        /// <summary>
        /// Static, so a single lock object is shared by every instance and every request, not just
        /// by the routes of one module instance.
        /// </summary>
        static readonly object StaticObject = new object();
        private readonly JavaScriptSerializer _jsonSerializer = new JavaScriptSerializer();
        /// <summary>
        /// Service that does the actual work for every route; each route hands it the bound
        /// parameters or the raw payload after the connection has been switched.
        /// </summary>
        private readonly InvoiceOne.DI.ApiRestDfe.ServicoApiDfe _servicoApiDfe = new InvoiceOne.DI.ApiRestDfe.ServicoApiDfe();

        /// <summary>
        /// The base path "api/v2" prefixes every route below, so
        /// "/{ambiente}/nfe/consultar/empresas" is served at
        /// "api/v2/{ambiente}/nfe/consultar/empresas".
        /// </summary>
        public ModuloApiV2() : base("api/v2")
        {
            // Requests reaching this module without an authenticated user are answered with 401
            // Unauthorized instead of running a route.
            this.RequiresAuthentication();
            this.EnableCors();

            // The stateless hook passes the raw Authorization header value to GetUserFromApiKey;
            // whatever user it returns becomes the current user that the authentication
            // requirement above checks.
            var configuration = new StatelessAuthenticationConfiguration(context =>
            {
                return IdentificacaoDeUsuario.GetUserFromApiKey(context.Request.Headers.Authorization);
            });
            // Attaches the stateless authentication hook to this module's pipeline, so the user is
            // resolved again on every request and no session is kept between calls.
            StatelessAuthentication.Enable(this, configuration);

            // Lists the issuing entities for the caller: binds Parametros from the request,
            // resolves the environment, overrides ambiente and isCc, and returns the service
            // result as JSON with 200 OK.
            Get("/{ambiente}/nfe/consultar/entidadesemissoras", args =>
             {
                 // Holding the static lock from lookup to return keeps another request from
                 // switching the connection between this request's setup call and its service
                 // call.
                 lock (StaticObject)
                 {
                     try
                     {
                         Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                         // Nancy model binding fills Parametros from the query string and body;
                         // its ambiente and isCc values are replaced further down, so
                         // client-supplied values for them never reach the service.
                         var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.Parametros>();
                         string ambiente = args.ambiente;
                         // The match is an exact, case-sensitive string comparison, and with
                         // duplicate Embiente entries the first one wins; for example a segment
                         // "prod" matches an entry with Embiente "prod" but not one with "Prod",
                         // which leads to the 400 below.
                         var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);

                         // This route relies on the null check alone; an unmatched ambiente yields
                         // 400 Bad Request before any connection is made.
                         if (bancoDeDados == null)
                         {
                             return Context
                                 .ObterJsonResponse(
                                     $"Não foi encontrado o ambiente [{ambiente}] configurado no API",
                                     HttpStatusCode.BadRequest);
                         }

                         Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                         // Switches the connection for the receiving service to the matched
                         // database; it must run before the service call so the query reads from
                         // the environment named in the URL.
                         Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);
                         // The service receives the configured database name, not the URL segment;
                         // for example segment "prod" mapped to BancoDeDados "X" sets
                         // parametros.ambiente to "X".
                         parametros.ambiente = bancoDeDados.BancoDeDados;
                         // The isCc flag always comes from service configuration, overriding
                         // anything bound from the request.
                         parametros.isCc = ServiceConfig.IsCcc;



                         // The result is explicitly serialized as JSON with status 200, whatever
                         // the Accept header asks for.
                         var retorno = _servicoApiDfe.ObterEntidadesPorUsuario(parametros);
                         return Response.AsJson(retorno, HttpStatusCode.OK);
                     }
                     catch (Exception ex)
                     {
                         // Only the exception message is passed on here, while most other routes
                         // pass the whole exception object.
                         return Context.ObterResponseDeErro(ex.Message, Request.Url);
                     }
                 }
             });

            // Returns one page of documents as JSON; apart from the service method and the error
            // handling, the flow matches the entity listing route above.
            Get("/{ambiente}/nfe/consultar/notasfiscais/paginadas", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.Parametros>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        // An empty segment or an environment that is not configured both produce
                        // the same 400 message.
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);
                        parametros.ambiente = bancoDeDados.BancoDeDados;
                        parametros.isCc = ServiceConfig.IsCcc;

                        // ObterDocumentosPaginados gets the database name and configured isCc flag
                        // through parametros; its result is returned as JSON with 200 OK.
                        var retorno = _servicoApiDfe.ObterDocumentosPaginados(parametros);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        // The full exception is handed to ObterResponseDeErro together with the
                        // request URL.
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Returns the history of a single fiscal document as JSON, using the same lookup,
            // connection switch and parameter overrides as the routes above.
            Get("/{ambiente}/nfe/consultar/notafiscal/hist", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.Parametros>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"Não foi encontrado o ambiente [{ambiente}] configurado no API",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);
                        parametros.ambiente = bancoDeDados.BancoDeDados;
                        parametros.isCc = ServiceConfig.IsCcc;

                        // ObterDocumento selects the document from the bound parameters against
                        // the database just connected.
                        var retorno = _servicoApiDfe.ObterDocumento(parametros);
                        return Response.AsJson(retorno, HttpStatusCode.OK);
                    }
                    catch (Exception ex)
                    {
                        // Failures here are wrapped in a fixed prefix followed by the exception
                        // message before the error response is built.
                        var message = $"Erro ao obter os dados da Nota. Erro: {ex.Message}";
                        return Context.ObterResponseDeErro(message, Request.Url);
                    }
                }
            });

            // Lists fiscal documents without paging; unlike the routes above, the result object is
            // returned directly.
            Get("/{ambiente}/nfe/consultar/notasfiscais", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.Parametros>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);
                        parametros.ambiente = bancoDeDados.BancoDeDados;
                        parametros.isCc = ServiceConfig.IsCcc;

                        // Returning the model itself lets Nancy's content negotiation choose the
                        // serialization from the request's Accept header instead of forcing JSON.
                        var retorno = _servicoApiDfe.ObterNotasFiscais(parametros);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Lists companies for the environment, with the same validation, connection switch and
            // overrides of ambiente and isCc.
            Get("/{ambiente}/nfe/consultar/empresas", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.Parametros>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);
                        parametros.ambiente = bancoDeDados.BancoDeDados;
                        parametros.isCc = ServiceConfig.IsCcc;
                        // The companies list is returned as a model, so its format is also chosen
                        // by content negotiation.
                        var empresas = _servicoApiDfe.ObterEmpresas(parametros);

                        return empresas;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Receives an incoming (Entrada) document: the body is bound to ArquivoDeRecebimento
            // and its xml field is handed to the service.
            Post("/{ambiente}/nfe/recepcionar/entrada", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        // Binding happens before environment validation, so a malformed body fails
                        // here and goes to the catch block even when the ambiente is invalid.
                        var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ArquivoDeRecebimento>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // Only the xml text and the direction flag reach the service; the target
                        // database is conveyed solely by the connection switch above, since no
                        // parameters object is passed.
                        var retorno = _servicoApiDfe.AddByApi(recebido.xml, InOrOutEnum.Entrada);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Receives an outgoing (Saida) document; identical to the Entrada route except for the
            // direction flag passed to AddByApi.
            Post("/{ambiente}/nfe/recepcionar/saida", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ArquivoDeRecebimento>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // InOrOutEnum.Saida is the only difference from the Entrada route's
                        // service call.
                        var retorno = _servicoApiDfe.AddByApi(recebido.xml, InOrOutEnum.Saida);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Binds ParametrosJason and passes its ArquivoJason string to RetornoDfe, returning
            // the service result as a negotiated model.
            Get("/{ambiente}/nfe/recepcionar/obterdfe", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        // Although this is a GET route, Nancy binding can still read ArquivoJason
                        // from the query string or a request body.
                        var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // The service receives only the ArquivoJason text; the environment reaches
                        // it through the connection switch alone.
                        var retorno = _servicoApiDfe.RetornoDfe(recebido.ArquivoJason);

                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Returns the PDF of a document as raw bytes with content type
            // application/octet-stream.
            Get("/{ambiente}/nfe/recepcionar/obterpdfnfe", args =>
             {
                 lock (StaticObject)
                 {
                     try
                     {
                         Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                         var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                         string ambiente = args.ambiente;
                         var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                         if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                         {
                             return Context
                                 .ObterJsonResponse(
                                     $"O embiente [{ambiente}] é inválido!",
                                     HttpStatusCode.BadRequest);
                         }

                         Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                         Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                         // ObterPdfNfe returns the PDF as a byte array; a null result makes the
                         // MemoryStream constructor throw ArgumentNullException, which the catch
                         // block turns into an error response.
                         var retorno = _servicoApiDfe.ObterPdfNfe(recebido.ArquivoJason);
                         // Wrapping the bytes in a MemoryStream lets the response delegate copy
                         // them in one WriteTo call onto Nancy's output stream.
                         MemoryStream ms = new MemoryStream(retorno);

                         // Nancy invokes the Contents delegate when it writes the body, after this
                         // lambda has returned; by then the bytes are already in memory, so the
                         // write does not touch the service.
                         return new Response
                         {
                             ContentType = "application/octet-stream",
                             Contents = stream => { ms.WriteTo(stream); },
                             StatusCode = HttpStatusCode.OK
                         };
                     }
                     catch (Exception ex)
                     {
                         return Context.ObterResponseDeErro(ex, Request.Url);
                     }
                 }
             });

            // Registers a supplier catalog entry from the ArquivoJason text, after the usual
            // environment validation and connection switch.
            Post("/{ambiente}/nfe/recepcionar/cadastrarcatalogofornecedor", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // CadastrarUnidadeFornecedor receives the JSON text exactly as bound; its
                        // result is returned as a negotiated model.
                        var retorno = _servicoApiDfe.CadastrarUnidadeFornecedor(recebido.ArquivoJason);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Updates a supplier catalog entry; same flow as the registration route, differing
            // only in the service method called.
            Post("/{ambiente}/nfe/recepcionar/atualizarcatalogofornecedor", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        var recebido = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // AtualizarUnidadeFornecedor receives the bound ArquivoJason text
                        // unchanged.
                        var retorno = _servicoApiDfe.AtualizarUnidadeFornecedor(recebido.ArquivoJason);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Accepts import data as the raw request body rather than through model binding, so
            // the payload reaches the service as one UTF-8 string.
            Post("/{ambiente}/nfe/recepcionar/dadosdeimportacao", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        // The buffer is sized from the body's reported length and filled with a
                        // single Read call starting at offset zero.
                        byte[] buffer = new byte[Request.Body.Length];
                        Request.Body.Read(buffer, 0, (int)Request.Body.Length);
                        // The bytes are decoded as UTF-8; an empty body becomes an empty string
                        // and is still passed on once the environment validates.
                        string recebido = Encoding.UTF8.GetString(buffer);

                        // The body is read before the environment check, so it is consumed even
                        // when the request is then rejected with 400.
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // InserirDadosDeImportacao receives the decoded body text; any parsing of
                        // it happens inside the service.
                        var retorno = _servicoApiDfe.InserirDadosDeImportacao(recebido);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Accepts export data as the raw request body; same flow as the import route,
            // differing only in the service method.
            Post("/{ambiente}/nfe/recepcionar/dadosdeexportacao", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                        // Same single-read buffer pattern as the import route: sized from
                        // Body.Length and decoded as UTF-8 below.
                        byte[] buffer = new byte[Request.Body.Length];
                        Request.Body.Read(buffer, 0, (int)Request.Body.Length);
                        string recebido = Encoding.UTF8.GetString(buffer);

                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // InserirDadosDeExportacao receives the whole decoded body as one string.
                        var retorno = _servicoApiDfe.InserirDadosDeExportacao(recebido);
                        return retorno;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Retransmits a fiscal document described by the ArquivoJason text, after validating
            // the environment and switching the connection.
            Post("/{ambiente}/nfe/retransmitir/nfe", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // RestramitirNotaFiscal receives only the JSON text; its result is
                        // returned as a negotiated model.
                        var notaRetransmitida = _servicoApiDfe.RestramitirNotaFiscal(parametros.ArquivoJason);
                        return notaRetransmitida;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Cancels a fiscal document described by the ArquivoJason text, using the same
            // validation and connection switch as the other routes.
            Post("/{ambiente}/nfe/cancelamento/nfe", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // CancelarNotaFiscal runs under the static lock, so no other request of
                        // this module runs between the connection switch and the cancellation.
                        var notaCancelada = _servicoApiDfe.CancelarNotaFiscal(parametros.ArquivoJason);
                        return notaCancelada;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });

            // Voids (inutilização) a fiscal document number range described by the ArquivoJason
            // text; same flow as retransmission and cancellation.
            Post("/{ambiente}/nfe/inutilizacao/nfe", args =>
            {
                lock (StaticObject)
                {
                    try
                    {
                        Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}");
                        var parametros = this.Bind<InvoiceOne.DI.ApiRestDfe.ParametrosJason>();
                        string ambiente = args.ambiente;
                        var bancoDeDados = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                        if (string.IsNullOrEmpty(ambiente) || bancoDeDados == null)
                        {
                            return Context
                                .ObterJsonResponse(
                                    $"O embiente [{ambiente}] é inválido!",
                                    HttpStatusCode.BadRequest);
                        }

                        Log.Info($"Conectando no banco de dados [{bancoDeDados.BancoDeDados}]");
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, bancoDeDados.BancoDeDados);

                        // InutilizarNotaFiscal receives the bound JSON text; any exception it
                        // throws is turned into the error response below.
                        var notaInutilizada = _servicoApiDfe.InutilizarNotaFiscal(parametros.ArquivoJason);
                        return notaInutilizada;
                    }
                    catch (Exception ex)
                    {
                        return Context.ObterResponseDeErro(ex, Request.Url);
                    }
                }
            });
        }
    }
}
