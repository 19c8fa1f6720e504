/*
 * Exposes version 3 of an HTTP API under api/v3 for querying, retransmitting and cancelling fiscal
 * documents, and for fetching their PDF or XML renderings. Every route takes an {ambiente} path
 * segment and looks it up in ServiceConfig.BancoDeDadosConfigurados to find the company database.
 * For most routes, it then checks CircuitBreakerBanco, connects through
 * Program.SetSetupConnectionAndConncted and calls one ServicoDeDocumentosFiscais method.
 * Module-level Before and After hooks share per-request data through Context.Items to log timing
 * and a correlation id. PDF routes stream raw bytes through CriarResponsePdfBytes; the other
 * routes return JSON.
 */
using Nancy;
using Nancy.Json;
using Nancy.Security;
using System;
using System.Linq;
using InvoiceOne.Service.Configuration;
using HttpStatusCode = Nancy.HttpStatusCode;
using InvoiceOne.Service.Servicos.Database;
using TaxOne.Api.Dominio;
using TaxOne.Api.Servicos;
using System.IO;
using System.Diagnostics;
using Nancy.ModelBinding;
using System.Net;
using Nancy.Routing.Trie;
using Nancy.Responses;
using TaxOne.Tipos.Log; 

namespace InvoiceOne.Service.Servicos.ApiDfe.V3
{

    /// <summary>
    /// All routes are registered inside the constructor, so each route path here is relative to the
    /// api/v3 base path given to NancyModule.
    /// </summary>
    public class ModuloApiV3 : NancyModule
    {
        private readonly JavaScriptSerializer _jsonSerializer;
        /// <summary>
        /// Every route handler shares this one service instance; each handler sets companyDb on the
        /// request before calling it.
        /// </summary>
        private readonly ServicoDeDocumentosFiscais _servicoDeDocumentosFiscais;

        /// <summary>
        /// Static, so one logger is shared by every instance of the module and by the hooks and
        /// handlers.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog("ModuloApiV3");

        /// <summary>
        /// Context.Items keys written by the Before hook and read back by the After hook; both
        /// hooks must use the same constants or the After hook logs a duration of 0 and a
        /// correlation id of "?".
        /// </summary>
        private const string RequestStartKey = "ApiV3.RequestStart";
        private const string CorrelationIdKey = "ApiV3.CorrelationId";

        public ModuloApiV3() : base("api/v3")
        {
            this._jsonSerializer = new JavaScriptSerializer();
            this._servicoDeDocumentosFiscais = new ServicoDeDocumentosFiscais();
            // Rejects requests that have no current user. The user comes from the stateless
            // authentication set up further down in the constructor.
            this.RequiresAuthentication();
            this.EnableCors();

            // Instrumentação antes da requisição (início da medição e id de correlação)
            this.Before += ctx =>
            {
                // The stopwatch is stored per request in Context.Items, not in a field, so
                // concurrent requests never share timing state.
                ctx.Items[RequestStartKey] = Stopwatch.StartNew();
                // Format "N" gives 32 hex digits with no dashes; only the first 8 are kept, for
                // example "3f2a9c1e", which is short enough to search logs by but not globally
                // unique.
                ctx.Items[CorrelationIdKey] = Guid.NewGuid().ToString("N").Substring(0, 8);
                return null; // deixa fluxo seguir
            };

            // Post‑request logging (duração + tamanho aproximado)
            this.After += ctx =>
            {
                try
                {
                    // Falls back to null when the Before hook did not run or stored something
                    // else, which makes the elapsed time below 0.
                    var sw = ctx.Items.TryGetValue(RequestStartKey, out var o) && o is Stopwatch s ? s : null;
                    // A missing key or a non-string value both end up logged as "?".
                    var corr = ctx.Items.TryGetValue(CorrelationIdKey, out var c) ? (c as string ?? "?") : "?";
                    var method = ctx.Request?.Method ?? "?";
                    var path = ctx.Request?.Url?.Path ?? "?";
                    var query = ctx.Request?.Url?.Query ?? "";
                    var remote = ctx.Request?.UserHostAddress ?? "?";
                    // Read before the stopwatch is stopped below, so the logged duration covers
                    // the handler and the response building up to this point.
                    var elapsed = sw?.ElapsedMilliseconds ?? 0;
                    long? contentLength = null;
                    string cl = null;
                    // The null-conditional chain yields false when there is no response or no
                    // header collection. The size is only logged when a numeric Content-Length
                    // header exists, which the byte-response helpers below set; otherwise it is
                    // logged as "?".
                    if ((ctx.Response?.Headers?.TryGetValue("Content-Length", out cl) ?? false) && long.TryParse(cl, out var lcl))
                        contentLength = lcl;

                    // The query string is logged verbatim along with path and remote address, at
                    // Debug level only.
                    Log.Debug($"Request CorrelationId={corr} Method={method} Path={path} Query={query} Remote={remote} DurationMs={elapsed} ResponseSizeEst={contentLength?.ToString() ?? "?"}");
                    // Stopped after logging; a null stopwatch is skipped by the null-conditional
                    // call.
                    sw?.Stop();
                }
                catch { /* Nunca deixar logging quebrar resposta */ }
            };

            // Maps the raw Authorization header to a user through
            // IdentificacaoDeUsuario.GetUserFromApiKey; in Nancy's stateless authentication, a
            // null result leaves the request unauthenticated, so RequiresAuthentication rejects
            // it.
            var config = new Nancy.Authentication.Stateless.StatelessAuthenticationConfiguration(ctx =>
            {
                return IdentificacaoDeUsuario.GetUserFromApiKey(ctx.Request.Headers.Authorization);
            });

            // Nancy's stateless authentication inserts its user-loading hook at the start of the
            // module's Before pipeline, so the user is set before the RequiresAuthentication check
            // even though it is enabled after it.
            Nancy.Authentication.Stateless.StatelessAuthentication.Enable(this, config);
            

            // Each handler body runs through ApiPipelineHelper.ExecuteWithPipeline with the
            // request context and a short operation name ("consultar" here), which identifies the
            // route.
            this.Get("/{ambiente}/invent/docs/consultar", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "consultar", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    // Nancy model binding fills the request object from the incoming request data
                    // before the environment is validated.
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;
                    // First configured database whose Embiente equals the route segment exactly;
                    // with duplicate entries, only the first is ever used.
                    BancoDeDadosSap empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);

                    // Unknown or empty environments get a 400 JSON response before any database
                    // work is attempted.
                    if (string.IsNullOrEmpty(ambiente) || empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "O embiente [" + ambiente + "] é inválido!", HttpStatusCode.BadRequest);

                    // When the breaker for this database reports open, the handler returns an
                    // error without trying to connect.
                    if (CircuitBreakerBanco.EstaAberto(empresa.BancoDeDados))
                    {
                        var msg = $"Banco [{empresa.BancoDeDados}] indisponível no momento. Tente novamente em instantes.";
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }

                    Log.Info("Conectando no banco de dados [" + empresa.BancoDeDados + "]");

                    try
                    {
                        // Must complete before the document service is called; a failure here is
                        // counted against the circuit breaker rather than reaching the outer
                        // catch.
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    }
                    catch (Exception exConn)
                    {
                        // Each connection failure is recorded per database name, which feeds the
                        // EstaAberto check made by later requests.
                        CircuitBreakerBanco.RegistrarFalha(empresa.BancoDeDados);
                        var msgErr = $"Erro ao conectar ao banco [{empresa.BancoDeDados}] após {4} tentativa(s): {exConn.Message}";
                        Log.Error(msgErr, exConn);
                        return ApiExtensions.ObterResponseDeErro(this.Context, msgErr, Request.Url);
                    }
                    // Overwrites whatever companyDb the client bound, so the configured database
                    // for the environment is always what the service receives.
                    requisicao.companyDb = empresa.BancoDeDados;
                    var retorno = _servicoDeDocumentosFiscais.ObterDocumentos(requisicao);
                    // The service result is serialized as JSON with status 200 whatever its
                    // content, so callers must inspect the returned object for errors.
                    return this.Response.AsJson(retorno, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    // Any exception thrown by binding, lookup or the service call ends here and is
                    // turned into an error response that includes the request URL.
                    return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                }
            }));

            // Same sequence as the query route, but calls Retransmitir on the service.
            this.Post("/{ambiente}/invent/docs/retransmitir", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "retransmitir", () =>
            {
                 try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;
                    BancoDeDadosSap empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);

                    if (string.IsNullOrEmpty(ambiente) || empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "O embiente [" + ambiente + "] é inválido!", HttpStatusCode.BadRequest);

                    if (CircuitBreakerBanco.EstaAberto(empresa.BancoDeDados))
                    {
                        var msg = $"Banco [{empresa.BancoDeDados}] indisponível no momento. Tente novamente em instantes.";
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }

                    Log.Info("Conectando no banco de dados [" + empresa.BancoDeDados + "]");

                    try
                    {
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    }
                    catch (Exception exConn)
                    {
                        CircuitBreakerBanco.RegistrarFalha(empresa.BancoDeDados);
                        var msgErr = $"Erro ao conectar ao banco [{empresa.BancoDeDados}] após {4} tentativa(s): {exConn.Message}";
                        Log.Error(msgErr, exConn);
                        return ApiExtensions.ObterResponseDeErro(this.Context, msgErr, Request.Url);
                    }
                    requisicao.companyDb = empresa.BancoDeDados;
                    var retorno = _servicoDeDocumentosFiscais.Retransmitir(requisicao);
                    return this.Response.AsJson(retorno, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                }
            }));


            // Validates the environment like the routes above, but connects with no
            // circuit-breaker check; a connection exception here falls through to the outer catch.
            this.Post("/{ambiente}/invent/docs/cancelar", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "cancelar", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;
                    BancoDeDadosSap empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);

                    if (string.IsNullOrEmpty(ambiente) || empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "O embiente [" + ambiente + "] é inválido!", HttpStatusCode.BadRequest);

                    Log.Info("Conectando no banco de dados [" + empresa.BancoDeDados + "]");
                    Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    requisicao.companyDb = empresa.BancoDeDados;
                    // Calls RetransmitirCancelamento, and the result goes back as JSON with status
                    // 200.
                    var retorno = _servicoDeDocumentosFiscais.RetransmitirCancelamento(requisicao);
                    return this.Response.AsJson(retorno, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                }
            }));

            // Returns the PDF as raw bytes rather than JSON. Any failure, including an
            // unsuccessful service result, becomes an error response with a PDF-specific prefix.
            this.Get("/{ambiente}/invent/docs/consultar/pdf", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "consultar/pdf", () =>
            {
                try
                {
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;

                    var empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                    // Only checks whether a configuration matched; a different message is used
                    // than on the routes that also test for an empty segment.
                    if (empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "Não foi encontrado o ambiente [" + ambiente + "] configurado no API", HttpStatusCode.BadRequest);

                    if (CircuitBreakerBanco.EstaAberto(empresa.BancoDeDados))
                    {
                        var msg = $"Banco [{empresa.BancoDeDados}] indisponível no momento. Tente novamente em instantes.";
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }

                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                   

                    Log.Info("Conectando no ambiente [" + ambiente + "] do banco de dados [" + empresa.BancoDeDados + "]");
                    try
                    {
                        Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    }
                    catch (Exception exConn)
                    {
                        CircuitBreakerBanco.RegistrarFalha(empresa.BancoDeDados);
                        var msgErr = $"Erro ao conectar ao banco [{empresa.BancoDeDados}] após {4} tentativa(s): {exConn.Message}";
                        Log.Error(msgErr, exConn);
                        return ApiExtensions.ObterResponseDeErro(this.Context, msgErr, Request.Url);
                    }
                    Log.Info("Conectado no ambiente!! :: [" + ambiente + "] do banco de dados [" + empresa.BancoDeDados + "]");
                   
                    requisicao.companyDb = empresa.BancoDeDados;

                    // batchId is logged as 0 when it is null.
                    Log.Info($"Obtendo o PDF. [{requisicao?.batchId ?? 0}]");
                    var retorno = _servicoDeDocumentosFiscais.ObterPdf(requisicao);
                    Log.Info($"PDF Gerado. [{requisicao?.batchId ?? 0}]");


                   // An unsuccessful result is turned into an exception so that it is reported
                   // through the catch below, with the "Erro ao obter o Pdf da NF-e" prefix added.
                   if (!retorno.Sucesso)
                    {
                        Log.Info("if (!retorno.Sucesso). ERRO. :: [" + retorno?.Menssagem + "]");
                        throw new Exception(retorno != null ? retorno.Menssagem : "Falha ao obter PDF");
                    }

                    // A successful result without a pdf array produces an empty body with
                    // Content-Length 0 rather than an error.
                    var bytes = retorno.pdf ?? new byte[0];
                    return CriarResponsePdfBytes(bytes);
                }
                catch (Exception ex)
                {
                    // Only the exception message is forwarded, so the error response carries no
                    // stack trace.
                    var errorMessage = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                    return ApiExtensions.ObterResponseDeErro(this.Context, errorMessage, Request.Url);
                }
            }));

            // Retries the XML fetch up to four times, reconnecting before each attempt, and
            // returns the first successful result as JSON.
            this.Get("/{ambiente}/invent/docs/consultar/xml", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "consultar/xml", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;

                    var empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                    if (empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, $"Não foi encontrado o ambiente [{ambiente}] configurado no API", HttpStatusCode.BadRequest);

                    if (CircuitBreakerBanco.EstaAberto(empresa.BancoDeDados))
                    {
                        var msg = $"Banco [{empresa.BancoDeDados}] indisponível no momento. Tente novamente em instantes.";
                        return ApiExtensions.ObterResponseDeErro(this.Context, msg, Request.Url);
                    }

                    // Stays null only if the loop never ran; every path out of the loop either
                    // breaks on success or returns.
                    RetornoDaRequisicao retorno = null;
                    // tentativa runs 0 to 3. For example, if attempts 0, 1 and 2 return Sucesso
                    // false and attempt 3 succeeds, the break leaves retorno holding the fourth
                    // result.
                    for (int tentativa = 0; tentativa < 4; tentativa++)
                    {
                        Log.Info($"Conectando no ambiente [{ambiente}] do banco de dados [{empresa.BancoDeDados}]");
                        try
                        {
                            // A connection exception on any attempt returns at once; only
                            // unsuccessful service results are retried.
                            Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                        }
                        catch (Exception exConn)
                        {
                            CircuitBreakerBanco.RegistrarFalha(empresa.BancoDeDados);
                            var msgErr = $"Erro ao conectar ao banco [{empresa.BancoDeDados}] após {4} tentativa(s): {exConn.Message}";
                            Log.Error(msgErr, exConn);
                            return ApiExtensions.ObterResponseDeErro(this.Context, msgErr, Request.Url);
                        }

                        requisicao.companyDb = empresa.BancoDeDados;
                        retorno = _servicoDeDocumentosFiscais.ObterXml(requisicao);
                        // A null result counts as a failure and is retried like an unsuccessful
                        // one.
                        if (retorno != null && retorno.Sucesso)
                            break;
                        // Reached only after the fourth failed attempt (tentativa 3). It returns
                        // the service message, or a fixed text when the result is null.
                        if (tentativa >= 3)
                            return ApiExtensions.ObterResponseDeErro(this.Context, retorno != null ? retorno.Menssagem : "Falha ao obter XML", Request.Url);
                    }

                    // Only reached through the break above, so retorno is non-null and successful
                    // here.
                    return this.Response.AsJson(retorno, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    // Exceptions from binding, lookup or the service call are reported with an
                    // XML-specific prefix.
                    var errorMessage = $"Erro ao obter o Xml da NFSe. Erro: {ex.Message}";
                    return ApiExtensions.ObterResponseDeErro(this.Context, errorMessage, Request.Url);
                }
            }));

            // Lists issuing entities through ObterEntidadesEmissoras. It uses the same validation
            // as the query route but has no circuit-breaker check, so connection exceptions reach
            // the outer catch.
            this.Get("/{ambiente}/invent/docs/consultar/entidadesemissoras", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "entidadesemissoras", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;
                    BancoDeDadosSap empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);

                    if (string.IsNullOrEmpty(ambiente) || empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "O embiente [" + ambiente + "] é inválido!", HttpStatusCode.BadRequest);

                    Log.Info("Conectando no banco de dados [" + empresa.BancoDeDados + "]");
                    Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    requisicao.companyDb = empresa.BancoDeDados;
                    var retorno = _servicoDeDocumentosFiscais.ObterEntidadesEmissoras(requisicao);
                    return this.Response.AsJson(retorno, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    return ApiExtensions.ObterResponseDeErro(this.Context, ex, Request.Url);
                }
            }));

            // PDF lookup through ObterPdfByChaveAcesso. Unlike the consultar/pdf route, it has no
            // circuit-breaker check and returns an unsuccessful result directly as an error
            // response without throwing.
            this.Get("/{ambiente}/invent/docs/consultar/obterpdf", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "obterpdf", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;

                    var empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                    if (empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "Não foi encontrado o ambiente [" + ambiente + "] configurado no API", HttpStatusCode.BadRequest);

                    Log.Info("Conectando no ambiente [" + ambiente + "] do banco de dados [" + empresa.BancoDeDados + "]");
                    Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    requisicao.companyDb = empresa.BancoDeDados;

                    var retorno = _servicoDeDocumentosFiscais.ObterPdfByChaveAcesso(requisicao);
                    // The service message is passed on unchanged, without the PDF prefix that the
                    // catch block adds.
                    if (!retorno.Sucesso)
                        return ApiExtensions.ObterResponseDeErro(this.Context, retorno.Menssagem, Request.Url);

                    // A null pdf array is sent as an empty body, as on the other PDF routes.
                    var bytes = retorno.pdf ?? new byte[0];

                    return CriarResponsePdfBytes(bytes);
                }
                catch (Exception ex)
                {
                    var errorMessage = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                    return ApiExtensions.ObterResponseDeErro(this.Context, errorMessage, Request.Url);
                }
            }));

            // Same flow as obterpdf, but calls ObterPdfSimplificado on the service.
            this.Get("/{ambiente}/invent/docs/consultar/obterpdfsimplificado", (args) => ApiPipelineHelper.ExecuteWithPipeline(this.Context, "obterpdfsimplificado", () =>
            {
                try
                {
                    Log.Debug($"Chamada do Metodo {Request.Method}, Url: {Request.Url}]");
                    var requisicao = this.Bind<TaxOne.Api.Dominio.Requisicao>();
                    var ambiente = (string)args.ambiente;

                    var empresa = ServiceConfig.BancoDeDadosConfigurados.FirstOrDefault(x => x.Embiente == ambiente);
                    if (empresa == null)
                        return ApiExtensions.ObterJsonResponse(this.Context, "Não foi encontrado o ambiente [" + ambiente + "] configurado no API", HttpStatusCode.BadRequest);

                    Log.Info("Conectando no ambiente [" + ambiente + "] do banco de dados [" + empresa.BancoDeDados + "]");
                    Program.SetSetupConnectionAndConncted(ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico, true, empresa.BancoDeDados);
                    requisicao.companyDb = empresa.BancoDeDados;

                    // An unsuccessful result is returned as an error response built from the
                    // service message.
                    var retorno = _servicoDeDocumentosFiscais.ObterPdfSimplificado(requisicao);
                    if (!retorno.Sucesso)
                        return ApiExtensions.ObterResponseDeErro(this.Context, retorno.Menssagem, Request.Url);

                    var bytes = retorno.pdf ?? new byte[0];

                    return CriarResponsePdfBytes(bytes);
                }
                catch (Exception ex)
                {
                    var errorMessage = "Erro ao obter o Pdf da NF-e. Erro: " + ex.Message;
                    return ApiExtensions.ObterResponseDeErro(this.Context, errorMessage, Request.Url);
                }
            }));
        }
        
        /// <summary>
        /// Builds an application/octet-stream response over a byte array, with an explicit
        /// Content-Length so the After hook can log the size.
        /// </summary>
        private Response CriarResponseXml(byte[] bytes)
        {
            // A null array becomes an empty body with Content-Length 0.
            if (bytes == null) bytes = new byte[0];
            // The stream is captured by the Contents delegate below and is written only when Nancy
            // sends the response.
            var ms = new MemoryStream(bytes) { Position = 0 };
            return new GenericFileResponse("file", this.Context)
            {
                StatusCode = HttpStatusCode.OK,
                ContentType = "application/octet-stream",
                Contents = output => {
                    try
                    {
                        // Rewinding inside the delegate makes the whole array be written even if
                        // the delegate runs more than once.
                        ms.Position = 0;
                        ms.WriteTo(output);
                    }
                    catch (HttpListenerException hle)
                    {
                        // A client that drops the connection mid-transfer is only logged as a
                        // warning; the response is not retried.
                        Log.Warn($"Cliente desconectou durante envio do XML. Bytes={bytes.Length}. Erro={hle.Message}", hle);
                    }
                    catch (ObjectDisposedException) { }
                },
                Headers = { ["Content-Length"] = bytes.Length.ToString() }
            };
        }

        /// <summary>
        /// Builds the octet-stream body for the PDF routes. The initializer sets status, content
        /// type, body and Content-Length after construction, and these are the values sent.
        /// </summary>
        private Response CriarResponsePdfBytes(byte[] bytes)
        {
            if (bytes == null) bytes = new byte[0];
            var ms = new MemoryStream(bytes) { Position = 0 };
            // The name "file" is passed to GenericFileResponse; the bytes themselves come only
            // from the Contents delegate set below.
            return new GenericFileResponse("file", this.Context)
            {
                StatusCode = HttpStatusCode.OK,
                ContentType = "application/octet-stream",
                Contents = output => {
                    try
                    {
                        // Rewinds before each write, so repeated invocations always send the full
                        // array.
                        ms.Position = 0;
                        ms.WriteTo(output);
                    }
                    catch (HttpListenerException hle)
                    {
                        // Disconnects are logged with the byte count; an ObjectDisposedException
                        // on the output stream is ignored silently.
                        Log.Warn($"Cliente desconectou durante envio do arquivo. Bytes={bytes.Length}. Erro={hle.Message}", hle);
                    }
                    catch (ObjectDisposedException) { }
                },
                Headers = { ["Content-Length"] = bytes.Length.ToString() }
            };
        }

        /// <summary>
        /// Variant that takes a ready MemoryStream and a file name. It rewinds once up front
        /// instead of inside the delegate, and a null stream becomes an empty one.
        /// </summary>
        private Response CriarResponsePdf(MemoryStream ms, string nomeDoArquivo)
        {
            if (ms == null) ms = new MemoryStream(new byte[0]);
            // Required because WriteTo copies the whole buffer, and Content-Length below comes
            // from ms.Length, not from the current position.
            ms.Position = 0;
            return new GenericFileResponse(nomeDoArquivo, this.Context)
            {
                StatusCode = HttpStatusCode.OK,
                ContentType = "application/octet-stream",
                Contents = stream => {
                    // Only HttpListenerException is caught here; an ObjectDisposedException is not
                    // handled by this delegate.
                    try { ms.WriteTo(stream); } catch (HttpListenerException hle) { Log.Warn("Cliente desconectou durante envio do arquivo", hle); }
                },
                Headers = { ["Content-Length"] = ms.Length.ToString() }
            };
        }
    }

}
