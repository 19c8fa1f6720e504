/*
 * Wraps a REST API for invoices received by a taker. It registers a query for a period, polls that
 * query's processing state, pages through the resulting invoice list, downloads a single invoice
 * XML and uploads a certificate. Every request carries the same three identification headers. Most
 * requests go through Execute, which builds a client on the configured base URL, logs request and
 * response at debug level with secrets masked, and throws on a bodiless HTTP error or a transport
 * exception. Execute also keeps the raw body in _content, which ObterRetornoDoEnvio reads, so that
 * mapping must follow the Execute call it describes.
 */
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
namespace InvoiceOne.DI.Importers.NfseWeb
{
    public class ApiRestNfst : IApiRestNfse
    {
        /// <summary>
        /// Root that each request's Resource path is resolved against; it is fixed at construction,
        /// so a changed setting only applies to new instances.
        /// </summary>
        private readonly string _baseUrl;
        /// <summary>
        /// Raw body of the most recent Execute call on this instance. It is reset to empty at the
        /// start of each call and overwritten once a response arrives, so it only ever describes
        /// the last request made.
        /// </summary>
        public string _content;
        private readonly ILog _log = LogFactory.GetLog<ApiRestNfst>();
        public ApiRestNfst()
        {
            // AppSettings returns null for a missing key, and only in that case does the built-in
            // default address apply; an empty value is kept as is and would fail in the Uri
            // constructor.
            this._baseUrl = System.Configuration.ConfigurationManager.AppSettings["InvoiceOne_DI_Tecnospeed_ApiNfse"] ?? "https://api.nfse.tecnospeed.com.br";
        }
        /// <summary>
        /// Unlike the other operations this bypasses Execute: it neither logs nor throws on an HTTP
        /// error and reports every failure inside the returned RetornoDownloadXml.
        /// </summary>
        public RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes)
        {
            RestClient apiClient = new RestClient()
            {
                BaseUrl = new Uri(this._baseUrl)
            };
            var request = new RestRequest(Method.GET);
            // Protocolo and Identificador are inserted into the path unchanged, so they must
            // already be valid URL segments.
            request.Resource = $"/v1/tomadas/{opcoes.Protocolo}/notas/{opcoes.Identificador}/xml";
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);
            // The body is deserialized into RetornoXml only to inspect its erro member; on success
            // the caller receives the raw Content string, not the deserialized object.
            var retorno = apiClient.Execute<RetornoXml>(request);
            // All four checks must pass. A 200 response whose JSON carries an erro object still
            // counts as a failure, and so does a body that does not deserialize, because Data is
            // then null.
            if(retorno?.Data != null && retorno.Data.erro == null && retorno.ErrorException == null && !IsError(retorno.StatusCode))
            {
                return new RetornoDownloadXml()
                {
                    xml = retorno.Content,
                    erro = false,
                    mensagem = "Download realizado!"
                };
                
            }
            else
            {
                // The message is chosen in order: the API's own error message, then RestSharp's
                // ErrorMessage, then a generic text with status and body. For a 500 with no JSON
                // error and no transport error, this gives the generic text.
                return new RetornoDownloadXml()
                {
                    xml = string.Empty,
                    erro = true,
                    mensagem = retorno?.Data?.erro?.mensagem ?? retorno?.ErrorMessage ?? $"Erro ao baixar XML! [Status:{retorno?.StatusCode}] [{retorno?.Content}]"
                };
            }
        }
        /// <summary>
        /// The request body shape depends on opcoes.tipoValidacao. Exceptions from Execute, such as
        /// a 500 with an empty body, reach the caller unhandled instead of becoming a rejected
        /// result.
        /// </summary>
        public RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes)
        {
            var request = new RestRequest("/v1/tomadas", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);
            var bodyJson = this.ObterBodyJson(opcoes);
            request.AddJsonBody(bodyJson);
            RetornoEnvio retorno = this.Execute<RetornoEnvio>(request);
            return this.ObterRetornoDoEnvio(retorno);
        }
        /// <summary>
        /// The response is mapped in four ways. An error that still carries a protocol under
        /// acoes.consultaProtocolo counts as accepted. An error without one is rejected. A protocol
        /// under resposta counts as accepted. Anything else is rejected using the raw body.
        /// </summary>
        private RetornoDaSolicitacao ObterRetornoDoEnvio(RetornoEnvio retorno)
        {
            if (!string.IsNullOrEmpty(retorno?.erro?.mensagem))
            {
                // Example: erro.mensagem "X" with consultaProtocolo.protocolo "123" yields Erro
                // false, Protocolo "123" and status AguardandoRetorno. The error text itself is
                // dropped and the descricao is used instead.
                if (!string.IsNullOrEmpty(retorno?.acoes?.consultaProtocolo?.protocolo))
                {
                    return new RetornoDaSolicitacao()
                    {
                        Erro = false,
                        Mensagem = retorno?.acoes?.consultaProtocolo?.descricao ?? "",
                        Protocolo = retorno?.acoes?.consultaProtocolo?.protocolo ?? "",
                        Status = IntegracaoNfstStatusEnum.AguardandoRetorno
                    };
                }
                else
                    return new RetornoDaSolicitacao()
                    {
                        Erro = true,
                        Mensagem = $"{retorno.erro.mensagem} :: {retorno.erro.campos}",
                        Status = IntegracaoNfstStatusEnum.Rejeitado
                    };
            }
            else if (!string.IsNullOrEmpty(retorno?.resposta?.protocolo))
            {
                return new RetornoDaSolicitacao()
                {
                    Erro = false,
                    Mensagem = retorno?.resposta?.mensagem ?? "",
                    Protocolo = retorno?.resposta?.protocolo ?? "",
                    Status = IntegracaoNfstStatusEnum.AguardandoRetorno
                };
            }
            // This branch is reached when Execute returned no error text and no protocol,
            // including when it returned null. The message embeds _content from that same call,
            // passed through MaxLength(4000) before being stored.
            return new RetornoDaSolicitacao()
            {
                Erro = true,
                Mensagem = $"Erro ao registrar consulta! Erro:: {this._content}".MaxLength(4000),
                Status = IntegracaoNfstStatusEnum.Rejeitado
            };
        }
        /// <summary>
        /// Listing runs only after ConsultaProcessamento reports Processado. Any other status is
        /// returned to the caller directly, so callers are expected to poll until processing
        /// concludes.
        /// </summary>
        public RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes)
        {
            RetornoDaSolicitacao opcoesProcessamento = this.ConsultaProcessamento(opcoes);
            if (opcoesProcessamento.Status != IntegracaoNfstStatusEnum.Processado)
            {
                // Exact string comparison. A message with different wording, accents or trailing
                // spaces keeps the original status, usually Rejeitado or AguardandoRetorno.
                if (opcoesProcessamento.Mensagem == "Consulta não retornou nota com o período informado.")
                {
                    opcoesProcessamento.Status = IntegracaoNfstStatusEnum.SemMovimento;
                }
                return opcoesProcessamento;
            }
            // The first page is requested without a pagina parameter. The loop below starts
            // counting from page 2.
            var request = new RestRequest($"/v1/tomadas/{opcoes.protocolo}/notas", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);

            RetornoConsulta retorno = this.Execute<RetornoConsulta>(request);

            //// Se o total de notas for maior que 100 precisa pegar a proxima pagina.
            if (retorno?.resposta?.totalDeNotas > 100)
            {
                // Paging assumes 100 invoices per page. Example: a total of 250 fetches page 2
                // (250 to 150), then page 3 (150 to 50), and stops. That is three pages in all,
                // including the first.
                int? totalDeNotas = retorno?.resposta?.totalDeNotas;
                int paginaAtual = 1;
                //// Aqui faz um controle da paginação.
                while (totalDeNotas > 100)
                {
                    paginaAtual = paginaAtual + 1;
                    var retornoProximaPagina = this.ConsultarProximaPagina(opcoes, paginaAtual);
                    // An empty or null page is skipped, but the counter still drops by 100 on
                    // every pass, so the loop always ends after ceiling(total/100) minus 1 extra
                    // requests.
                    if (retornoProximaPagina?.resposta?.notas?.Count > 0)
                    {
                        // Later pages are appended to the first response's list, so the returned
                        // list holds all pages in request order.
                        retorno.resposta.notas.AddRange(retornoProximaPagina.resposta.notas);
                    }
                    totalDeNotas = totalDeNotas - 100; 
                }
            }
            return this.ObterRetornoDaConsulta(retorno);
        }
        /// <summary>
        /// The page number goes into the resource string as a query parameter. The other headers
        /// match the first-page request exactly.
        /// </summary>
        private RetornoConsulta ConsultarProximaPagina(OpcoesRealizarConsulta opcoes, int pagina)
        {
            var request = new RestRequest($"/v1/tomadas/{opcoes.protocolo}/notas?pagina={pagina}", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);

            RetornoConsulta retorno = this.Execute<RetornoConsulta>(request);

            return retorno;
        }
        /// <summary>
        /// This one GET against the protocol maps the provider's situacao into a status. It is used
        /// on its own for polling and also as the gate inside PedirConsulta.
        /// </summary>
        public RetornoDaSolicitacao ConsultaProcessamento(OpcoesRealizarConsulta opcoes)
        {
            var request = new RestRequest($"/v1/tomadas/{opcoes.protocolo}", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);

            RetornoConsulta retorno = this.Execute<RetornoConsulta>(request);

            //// retorno de consulta em branco ou cpfCnpj invalido
            if (!string.IsNullOrEmpty(retorno?.erro?.mensagem))
            {
                // An error message in the response wins over any situacao it may also contain. The
                // result is rejected and carries that message.
                return new RetornoDaSolicitacao()
                {
                    Erro = true,
                    Mensagem = retorno?.erro?.mensagem,
                    Status = IntegracaoNfstStatusEnum.Rejeitado
                };
            }
            else if (!string.IsNullOrEmpty(retorno?.resposta?.situacao))
            {
                // Only these three situacao values are recognised. Any other value, or no
                // resposta, falls through to the composed diagnostic message below.
                switch (retorno?.resposta?.situacao)
                {
                    case "PROCESSANDO":
                        // When the provider sends no message, this default text is used. A
                        // non-empty provider message always takes precedence.
                        string mensagemPadrao = "Nota(as) em processamento";
                        return new RetornoDaSolicitacao()
                        {
                            Erro = false,
                            Mensagem = string.IsNullOrEmpty(retorno?.resposta?.mensagem ?? "") ? mensagemPadrao : retorno?.resposta?.mensagem ?? "",
                            Status = IntegracaoNfstStatusEnum.AguardandoRetorno,
                            Protocolo = retorno?.resposta?.protocolo ?? ""
                        };
                    case "CONCLUIDO":
                        return new RetornoDaSolicitacao()
                        {
                            Erro = false,
                            Mensagem = string.IsNullOrEmpty(retorno?.resposta?.mensagem ?? "") ? "Processamento concluído" : retorno?.resposta?.mensagem ?? "",
                            Status = IntegracaoNfstStatusEnum.Processado,
                            Protocolo = retorno?.resposta?.protocolo ?? ""
                        };
                    // ERRO still returns Erro false. Its status comes from ObterStatus and is
                    // Rejeitado unless the message says no invoices matched the period. In that
                    // case it becomes Processado, so PedirConsulta goes on to list an empty
                    // result.
                    case "ERRO":
                        return new RetornoDaSolicitacao()
                        {
                            Erro = false,
                            Mensagem = string.IsNullOrEmpty(retorno?.resposta?.mensagem ?? "") ? "Erro no processamento" : retorno?.resposta?.mensagem ?? "",
                            Status = this.ObterStatus(retorno?.resposta?.mensagem, IntegracaoNfstStatusEnum.Rejeitado),
                            Protocolo = retorno?.resposta?.protocolo ?? ""
                        };
                }
            }

            // Up to four parts are concatenated. Example: resposta.mensagem "A", situacao "X" and
            // nothing else gives "A |  Situação: X". The final text is then "Erro não informado |
            // Retorno : A |  Situação: X".
            var mensagem = string.IsNullOrEmpty(retorno?.resposta?.mensagem ?? "")?
                        string.Empty :
                        retorno?.resposta?.mensagem + " | ";
            mensagem += string.IsNullOrEmpty(retorno?.erro?.mensagem ?? "") ?
                        string.Empty :
                        retorno?.erro?.mensagem + " | ";
            mensagem += string.IsNullOrEmpty(retorno?.resposta?.situacao) ?
                        string.Empty :
                        " Situação: " + retorno?.resposta?.situacao;
            mensagem += string.IsNullOrEmpty(retorno?.mensagem) ?
                        string.Empty :
                        " " + retorno?.mensagem;
            // All four parts are empty when Execute returned null data. That happens, for example,
            // with a successful status and an empty or unparseable body.
            if(string.IsNullOrEmpty(mensagem))
                mensagem = "Nenhuma resposta obtida pela prefeitura";
            return new RetornoDaSolicitacao()
            {
                Erro = true,
                Mensagem = "Erro não informado | Retorno : " + mensagem,
                Status = IntegracaoNfstStatusEnum.Rejeitado
            };
        }
        /// <summary>
        /// Returns Processado only when the message contains the provider's no-invoices sentence.
        /// The match is an ordinal, case-sensitive substring check. Otherwise the status passed in
        /// is returned, and it is also the fallback if anything throws.
        /// </summary>
        private IntegracaoNfstStatusEnum ObterStatus(string mensagem, IntegracaoNfstStatusEnum status)
        {
            try
            {
                if (string.IsNullOrEmpty(mensagem) ||
                    !mensagem.Contains("Não foram encontradas notas nos parâmetros DataInicio, DataFim e Pagina informados."))
                    return status;
                else
                    return IntegracaoNfstStatusEnum.Processado;
            }
            catch (Exception ex)
            {
                _log.InfoFormat($"Err ao obter status. Erro: " + ex.Message);
                return status;
            }
        }
        /// <summary>
        /// Copies the total count and the merged invoice list into the result. The status is always
        /// Processado, since this is only called after the processing gate passed.
        /// </summary>
        private RetornoDaSolicitacao ObterRetornoDaConsulta(RetornoConsulta retorno)
        {
            var mensagemPadrao = "Processamento concluído";
            return new RetornoDaSolicitacao()
            {
                Erro = false,
                Mensagem = string.IsNullOrEmpty(retorno?.resposta?.mensagem ?? "") ? mensagemPadrao : retorno?.resposta?.mensagem ?? "",
                Status = IntegracaoNfstStatusEnum.Processado,
                Protocolo = retorno?.resposta?.protocolo ?? "",
                totalDeNotas = retorno.resposta.totalDeNotas,
                notas = retorno.resposta.notas
            };
        }
        /// <summary>
        /// Sends the certificate as a file part named "arquivo" and the password as parameter
        /// "senha". The password is masked in the debug log because ObterValorParaLog hides
        /// parameters with that name.
        /// </summary>
        public CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes)
        {
            // Cria um objeto para ser utilizado na request.
            var request = new RestRequest("/v1/certificados", Method.POST)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer(),
            };
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("token_sh", opcoes.token);
            request.AddHeader("cpfCnpjSoftwareHouse", opcoes.cpfCnpjSoftwareHouse);
            request.AddHeader("cpfCnpjTomador", opcoes.cpfCnpjTomador);
            request.AddFile("arquivo", opcoes.arquivo);
            request.AddParameter("senha", opcoes.senha);
            var retorno = this.Execute<CadastrarCertificadoRetorno>(request);

            // A non-empty erro marks the result rejected and prefixes the provider text. Otherwise
            // the provider message is kept, or a default is used when it is empty.
            if (!string.IsNullOrEmpty(retorno.erro))
            {
                retorno.Rejeitado = true;
                retorno.mensagem = "Erro ao cadastrar certificado. :: Erro: " + retorno.erro;
                return retorno;
            }
            retorno.Rejeitado = false;
            retorno.mensagem = string.IsNullOrEmpty(retorno.mensagem) ? "Certificado cadastrado." : retorno.mensagem;
            return retorno;
        }
        /// <summary>
        /// Values not listed in the switch fall back to the body without a prestador, the same as
        /// TipoDeValidacao.Nenhum.
        /// </summary>
        private RestSharp.JsonObject ObterBodyJson(OpcoesRegistrarConsulta opcoes)
        {
            switch (opcoes.tipoValidacao)
            {
                case TipoDeValidacao.Nenhum:
                    return ObterBodySemValidar(opcoes);
                case TipoDeValidacao.CnpjPrestador:
                    return ObterBodyComCnpj(opcoes);
                case TipoDeValidacao.CnpjImPrestador:
                    return ObterBodyComCnpjEIm(opcoes);
                default:
                    return ObterBodySemValidar(opcoes);
            }
        }

        /// <summary>
        /// Adds a prestador object with the provider's CPF/CNPJ and municipal registration next to
        /// the taker data. This lets the API filter the query by that provider.
        /// </summary>
        private RestSharp.JsonObject ObterBodyComCnpjEIm(OpcoesRegistrarConsulta opcoes)
        {
            var prestadorTomador = new RestSharp.JsonObject
            {
                { "cpfCnpj", opcoes.cpfCnpjPrestador},
                { "inscricaoMunicipal", opcoes.imPrestador}
            };

            //// foi necessario pois tem alguma cidade que está exigindo apenas o objeto autenticação 
            //// enquanto outras é descrito no objeto destinatario os campos abaixo
            //// a cidade que exige ficou padrão o restante foi retirado dinamicamente.
            var autenticacao = new RestSharp.JsonObject
            {
                { "login", opcoes.usuario},
                { "senha", opcoes.senha}
            };

            var destinatario = new RestSharp.JsonObject
            {
                { "cpfCnpj", opcoes.cpfCnpjTomador },
                { "inscricaoMunicipal", opcoes.imTomador },
            };

            var periodo = new RestSharp.JsonObject
            {
                { "inicial", opcoes.periodoInicio},
                { "final", opcoes.periodoFim}
            };

            // With login set, credentials are nested under destinatario.autenticacao. Without it
            // they are left out entirely. Both branches send the same four top-level keys.
            if (opcoes.login)
            {
                destinatario.Add("autenticacao", autenticacao);
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "prestador", prestadorTomador },
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
            else
            {
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "prestador", prestadorTomador },
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
        }
        /// <summary>
        /// Sends prestador with both cpfCnpj and inscricaoMunicipal taken from the options. The
        /// login handling follows the same rule as the other body builders.
        /// </summary>
        private RestSharp.JsonObject ObterBodyComCnpj(OpcoesRegistrarConsulta opcoes)
        {
            var prestadorTomador = new RestSharp.JsonObject
            {
                { "cpfCnpj", opcoes.cpfCnpjPrestador},
                { "inscricaoMunicipal", opcoes.imPrestador}
            };

            //// foi necessario pois tem alguma cidade que está exigindo apenas o objeto autenticação 
            //// enquanto outras é descrito no objeto destinatario os campos abaixo
            //// a cidade que exige ficou padrão o restante foi retirado dinamicamente.
            var autenticacao = new RestSharp.JsonObject
            {
                { "login", opcoes.usuario},
                { "senha", opcoes.senha}
            };

            var destinatario = new RestSharp.JsonObject
            {
                { "cpfCnpj", opcoes.cpfCnpjTomador },
                { "inscricaoMunicipal", opcoes.imTomador },
            };

            var periodo = new RestSharp.JsonObject
            {
                { "inicial", opcoes.periodoInicio},
                { "final", opcoes.periodoFim}
            };

            if (opcoes.login)
            {
                destinatario.Add("autenticacao", autenticacao);
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "prestador", prestadorTomador }, 
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
            else
            {
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "prestador", prestadorTomador },
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
        }

        /// <summary>
        /// Omits prestador altogether, so the query covers every provider for the taker, city and
        /// period.
        /// </summary>
        private RestSharp.JsonObject ObterBodySemValidar(OpcoesRegistrarConsulta opcoes)
        {
            var autenticacao = new RestSharp.JsonObject
            {
                { "login", opcoes.usuario},
                { "senha", opcoes.senha}
            };

            var destinatario = new RestSharp.JsonObject
            {
                { "cpfCnpj", opcoes.cpfCnpjTomador },
                { "inscricaoMunicipal", opcoes.imTomador },
            };

            var periodo = new RestSharp.JsonObject
            {
                { "inicial", opcoes.periodoInicio},
                { "final", opcoes.periodoFim}
            };

            if (opcoes.login)
            {
                destinatario.Add("autenticacao", autenticacao);
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
            else
            {
                return new RestSharp.JsonObject
                {
                    { "codigoCidade", opcoes.codigoIbge},
                    { "destinatario", destinatario },
                    { "periodo", periodo }
                };
            }
        }

        /// <summary>
        /// Returns the deserialized Data, which may be null, when the status is not an error or
        /// when an error status still produced data. It throws when an error status has no data or
        /// when RestSharp reports an exception.
        /// </summary>
        public T Execute<T>(IRestRequest request) where T: new()
        {
            try
            {
                // Cleared first so that a thrown or failed call does not leave an older response's
                // body in _content.
                _content = string.Empty;
                var _api = new RestClient();
                _api.BaseUrl = new Uri(this._baseUrl);
                this.LogRequest(request);
                IRestResponse<T> response = _api.Execute<T>(request);
                _content = response.Content;
                this.LogResponse(response);
                // Example: a 400 whose JSON body deserializes into T returns normally, so the
                // caller can read its erro fields. A 400 with an empty or unparseable body throws
                // instead.
                if (IsError(response.StatusCode) && response.Data == null)
                {
                    var errorText = String.Format("Erro ao executar operação no servidor. [Status:{0}:{1}] [{2}]", response.StatusCode, response.StatusCode.To<int>(), response.Content);
                    throw new System.Exception(errorText);
                }
                if (response.ErrorException != null)
                {
                    var errorText = "Erro ao executar operação no servidor. [" + response.ErrorException.Message + "]";
                    throw new ApplicationException(errorText, response.ErrorException);
                }
                return response.Data;
            }
            catch (Exception ex)
            {
                // Logs at error level and rethrows with the original stack. None of the callers in
                // this class catch it.
                _log.Error(ex.Message, ex);
                throw;
            }
        }
        private void LogRequest(IRestRequest request)
        {
            // Request headers are also parameters, so the token_sh header is masked here. The
            // whole JSON body is masked too, which hides credentials nested in autenticacao.
            string parameters = String.Join("\n", request.Parameters.Select(x => String.Format("{0} = {1}", x.Name, this.ObterValorParaLog(x))).ToArray());
            _log.Debug(String.Format("{0} {1} {2}\n{3}", request.Method, this._baseUrl, request.Resource, parameters));
        }
        private object ObterValorParaLog(Parameter parametro)
        {
            if (parametro.Type == ParameterType.RequestBody || parametro.Name == "token_sh" || parametro.Name == "senha")
                return "***";
            return parametro.Value;
        }
        private void LogResponse(IRestResponse response)
        {
            // The response body is logged in full, with no masking.
            _log.Debug(String.Format("{0}-{1}\n{2}",
                response.StatusCode,
                response.StatusDescription,
                response.Content));
        }
        /// <summary>
        /// Only the codes listed count as errors. Any status not named here, including success and
        /// redirect codes, returns false. In that case Execute relies on Data and ErrorException
        /// alone.
        /// </summary>
        private bool IsError(HttpStatusCode responseStatusCode)
        {
            switch (responseStatusCode)
            {
                ///Erro do cliente.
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
                case HttpStatusCode.PreconditionFailed:
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.UnsupportedMediaType:
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                case HttpStatusCode.ExpectationFailed:
                // Status 422 is matched through a numeric cast, so it counts as a client error
                // like the named codes.
                case (HttpStatusCode)422:
                //Erro do servidor.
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
    }
}
