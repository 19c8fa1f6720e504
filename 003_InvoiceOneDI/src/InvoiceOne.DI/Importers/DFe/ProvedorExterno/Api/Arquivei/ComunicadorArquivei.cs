/*
 * Connects the importer to an external fiscal-document provider's REST API through RestSharp. It
 * tests connectivity, pages through incoming, outgoing and event documents, sends and checks
 * manifest events, and confirms synchronization. The constructor fixes the base URL, the shared
 * RestClient and the entity's CNPJ or CPF, and every request carries the same three credential
 * headers taken from the settings. ConsultaDfe routes a ModeloDocumentoDfe to one query method,
 * which sends either a restart window or the stored cursor, decodes Base64 XML into RetornoDfe
 * items, writes them to disk and saves the next cursor back on that same ModeloDocumentoDfe. NFCom
 * uses a separate utility endpoint paged by page number, and it validates each document so that
 * bad items are discarded without failing the batch. Failures are logged and returned as Erro
 * results rather than thrown, except for an unknown document type.
 */
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using RestSharp;
using RestSharp.Serialization.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.DI;

namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno.Api.Arquivei
{
    /// <summary>
    /// Implements IFabricaDeProvedor. Apart from the constructor and the unknown-type branch of
    /// ConsultaDfe, every method catches its own exceptions and reports them through a return value
    /// or the log.
    /// </summary>
    public class ComunicadorArquivei : IFabricaDeProvedor
    {
        private readonly ReceiptSetting _configuracoes;
        /// <summary>
        /// Builds the relative endpoint path for each operation from a model id and the API version
        /// string; every call here passes "1.00".
        /// </summary>
        private readonly UrlProvedores _urlProvedor = new UrlProvedores();
        private readonly TaxOne.DI.Entidades.Entidade _entidade;
        /// <summary>
        /// Created once in the constructor and shared by every request, so the base URL and the
        /// timeouts stay fixed for the lifetime of the instance.
        /// </summary>
        private readonly RestClient _client;
        private readonly List<ModeloDocumentoDfe> _modeloDocHabilitado;
        /// <summary>
        /// Persists each batch of returned documents to disk, tagged with "Entrada", "Saida" or
        /// "Eventos".
        /// </summary>
        private readonly ServicoAuxiliarProvedorExterno _servicoAuxiliar = new ServicoAuxiliarProvedorExterno();
        /// <summary>
        /// Holds the entity's CNPJ, or its CPF when the CNPJ is empty, after NoSimbols. When it is
        /// empty, the cnpj[] filter is left off outgoing, DANFE and NFS-e XML requests.
        /// </summary>
        private readonly string _cpfCnpj;

        // As chaves de acesso entregues pela Arquivei sempre têm 44 posições e seguem a estrutura formada
        // por: UF (2) + AAMM (4) + CNPJ (14) + MODELO (2) + SERIE (3) + DOCUMENTO (9) + TIPO DE EMISSÃO (1) + CÓDIGO NUMÉRICO (8) + DV (1).
        // O modelo fiscal sempre ocupa as posições 21 e 22 da chave de acesso e, por isso, é possível extraí-lo
        // da própria chave sem depender da interpretação do conteúdo do XML entregue pelo provedor externo.
        private const int POSICAO_DO_MODELO_NA_CHAVE = 20;
        private const int TAMANHO_DA_CHAVE_DE_ACESSO = 44;

        /// <summary>
        /// Serves as both the page size sent as "limit" and the threshold for a short page. A page
        /// with fewer than 50 items is taken to mean that nothing more is pending, and the "no
        /// documents" timestamp is recorded.
        /// </summary>
        private const int MAXIMO_DE_DOCUMENTOS = 50;
        /// <summary>
        /// Applied to both Timeout and ReadWriteTimeout on the RestClient, which take milliseconds,
        /// so each request may wait up to two minutes.
        /// </summary>
        private const int TEMPO_LIMITE_DA_REQUISICAO = 120000;
        /// <summary>
        /// Sent as "xml_format" on entry and exit queries only. Event and NFCom queries do not send
        /// it.
        /// </summary>
        private const string XML_FORMATO_ABRAF_REFORMA = "abrasf_rtc";

        // NFCom (modelo 62) é consultada pelo endpoint "Utility" da Arquivei com o filtro "document_types=telecom".
        private const string DOCUMENT_TYPE_TELECOM = "telecom";
        /// <summary>
        /// Compared with the two-character model taken from the access key or the XML. Any other
        /// model in the telecom feed is skipped.
        /// </summary>
        private const string MODELO_FISCAL_NFCOM = "62";

        //Variável para gravar os logs do projeto
        private static readonly ILog Log = LogFactory.GetLog<ComunicadorArquivei>();
        /// <summary>
        /// Parses decoded NFCom XML so that its XmlType and Model can be checked.
        /// </summary>
        private readonly XmlProcService _xmlService = new XmlProcService();
        
        public ComunicadorArquivei(ReceiptSetting configuracoes)
        {
            _configuracoes = configuracoes;

            // The same test flag also makes the NFCom query return early, because that endpoint is
            // only queried outside the test environment.
            var nomeAmbiente = _configuracoes.HabilitarProvedorExternoTeste ?
                _configuracoes.UrlDeTesteDoProvedorExterno :
                _configuracoes.UrlDeProducaoDoProvedorExterno;

            _client = new RestClient(nomeAmbiente)
            {
                Timeout = TEMPO_LIMITE_DA_REQUISICAO,
                ReadWriteTimeout = TEMPO_LIMITE_DA_REQUISICAO
            };
            // Loads every ModeloDocumentoDfe row for the configured entity.
            _modeloDocHabilitado = DBInvOne.GetAll<ModeloDocumentoDfe>(new KeyValuePair<string, object>(ModeloDocumentoDfe.FieldsName.EntityId, _configuracoes.EntityId));

            _entidade = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(_configuracoes.EntityId);

            // The CNPJ takes priority. The CPF is used only when the CNPJ is null or empty.
            var cnpjOuCpf = string.IsNullOrEmpty(_entidade.CNPJ) ? _entidade.CPF : _entidade.CNPJ;
            _cpfCnpj = cnpjOuCpf.NoSimbols();
        }
        
        public bool TestarConexao()
        {
            try
            {
                // The NFe entry endpoint serves only as a probe. It asks for today's documents
                // from cursor 0 with a limit of 50, and only the HTTP status of the response is
                // examined.
                var request = new RestRequest(_urlProvedor.Entrada(ModeloIntegracaoDfeEnum.NFe.To<int>(), "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("created_at[from]", DateTime.Now.ToString("yyyy-MM-dd"));
                request.AddParameter("created_at[to]", DateTime.Now.ToString("yyyy-MM-dd"));
                request.AddParameter("cursor", 0);
                request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);

                var retorno = _client.Get<Root>(request);

                // Any status other than 200, including 201 or 204, counts as a failed connection.
                // The response body goes to the log.
                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erro = $"Erro ao testar conexão. Erro: {retorno.Content}";
                    Log.Error(erro);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised while building or sending the request also yields false, so
                // the caller gets a plain yes or no and the details stay in the log.
                var mensagem = $"Erro ao testar conexão. Erro: {ex.Message}";
                Log.Error(mensagem);

                return false;
            }
        }

        public TransmitirManifestoRetorno InformarConclusaoDaIntegracao(string chaveAcesso)
        {
            var retornoManifesto = new TransmitirManifestoRetorno();

            try
            {
                // The GET in the constructor does not matter here, because _client.Put sends the
                // request with PUT.
                var request = new RestRequest(_urlProvedor.Sincronizacao(ModeloIntegracaoDfeEnum.NFe.To<int>(), "1.00"), Method.PUT)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                // The JSON body wraps a single pair made of the access key and the literal "1",
                // which marks that one document as synchronized.
                var requisicao = new ArrayOfData<List<object>>(new List<object>
                {
                    new ArrayOfData<string, string>(chaveAcesso, "1")
                });

                request.AddJsonBody(requisicao);

                var retorno = _client.Put<RootEventos>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erro = $"Erro ao confirmar sincronização.\nErro: {retorno.Content}";
                    Log.Error(erro);

                    return new TransmitirManifestoRetorno
                    {
                        Erro = true,
                        Mensagem = erro
                    };
                }

                // Erro keeps its default value on success. On the failure paths EntidadeId is not
                // set.
                retornoManifesto = new TransmitirManifestoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    Mensagem = "Integração Sincronizada!"
                };
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao confirmar sincronização.\n {ex.Message}";
                Log.Error(erro, ex);

                return new TransmitirManifestoRetorno
                {
                    Erro = true,
                    Mensagem = erro
                };
            }

            return retornoManifesto;
        }

        public TransmitirManifestoRetorno ConsultarManifestoDfe(TransmitirManifestoEnvio manifestoEnvio)
        {
            var retornoManifesto = new TransmitirManifestoRetorno();

            try
            {
                // Reads the outcome of a manifest event sent earlier by TransmitirManifestoDfe.
                // The query filters by access key and by the event protocol, sent as request_id[].
                var request = new RestRequest(_urlProvedor.ManifestoRetorno(ModeloIntegracaoDfeEnum.NFe.To<int>(), "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("access_key[]", manifestoEnvio.ChaveDeAcesso);
                request.AddParameter("request_id[]", manifestoEnvio.ProtocoloDoEvento);

                var retorno = _client.Get<Root>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erro = $"Erro ao consultar manifesto.\nErro: {retorno.Content}";
                    Log.Error(erro);

                    return new TransmitirManifestoRetorno
                    {
                        Erro = true,
                        Mensagem = erro
                    };
                }

                // Only the first item of the response is read. An empty or missing data list is
                // reported as an error, together with the raw content.
                var data = retorno?.Data?.data?.FirstOrDefault();

                if (data == null)
                {
                    var erro = $"Erro ao consultar manifesto.\nErro: {retorno.Content}";
                    Log.Error(erro);

                    return new TransmitirManifestoRetorno
                    {
                        Erro = true,
                        Mensagem = erro
                    };
                }

                // A missing status counts as code 0, which is treated as success. Any positive
                // code sets Erro, and the provider's message is passed on either way.
                var codigo = data?.status?.code ?? 0;

                retornoManifesto = new TransmitirManifestoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    Mensagem = data?.status?.message ?? string.Empty,
                    Erro = codigo > 0
                };
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta do manifesto.\n {ex.Message}";
                Log.Error(erro, ex);

                return new TransmitirManifestoRetorno
                {
                    Erro = true,
                    Mensagem = erro
                };
            }

            return retornoManifesto;
        }

        public TransmitirManifestoRetorno TransmitirManifestoDfe(TransmitirManifestoEnvio manifestoEnvio)
        {
            var retornoManifesto = new TransmitirManifestoRetorno();

            try
            {
                var request = new RestRequest(_urlProvedor.Manifesto(ModeloIntegracaoDfeEnum.NFe.To<int>(), "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                // The body pairs the access key with the event code supplied by the caller, in the
                // same shape as the synchronization body.
                var requisicao = new ArrayOfData<List<object>>(new List<object>
                {
                    new ArrayOfData<string, string>(manifestoEnvio.ChaveDeAcesso, manifestoEnvio.CodigoDoEvento)
                });

                request.AddJsonBody(requisicao);

                // _client.Post sends the request as POST, even though the RestRequest was built
                // with GET.
                var retorno = _client.Post<RootEventos>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erro = $"Erro ao transmitir manifesto.\nErro: {retorno.Content}";
                    Log.Error(erro);

                    return new TransmitirManifestoRetorno
                    {
                        Erro = true,
                        Mensagem = erro
                    };
                }

                // RequestId, taken from the response, identifies the pending event, whose result
                // ConsultarManifestoDfe queries later.
                retornoManifesto = new TransmitirManifestoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    RequestId = retorno?.Data?.data?.request_id,
                    Mensagem = "Manifesto aguardando retorno!"
                };
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta do manifesto.\n {ex.Message}";
                Log.Error(erro, ex);

                return new TransmitirManifestoRetorno
                {
                    Erro = true,
                    Mensagem = erro
                };
            }

            return retornoManifesto;
        }

        public RequisicaoRetorno ConsultaDfe(ModeloDocumentoDfe modeloDfe)
        {
            // NFCom is checked before TipoDocEnum, so an NFCom configuration always goes to the
            // utility endpoint, whatever its document type.
            if (modeloDfe.ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.NFCom)
            {
                return ConsultarNFComPorUtilityTelecom(modeloDfe);
            }

            switch (modeloDfe.TipoDocEnum)
            {
                case TipoDocumentoEnumEnum.Entrada:
                    return ConsultarEntrada(modeloDfe);
                case TipoDocumentoEnumEnum.Saida:
                    return ConsultarSaida(modeloDfe);
                case TipoDocumentoEnumEnum.Evento:
                    return ConsultarEventos(modeloDfe);
                default:
                    // This exception is not caught in this class, so it reaches the caller of
                    // ConsultaDfe.
                    throw new Exception("Tipo do Documento não encontrado!");
            }
        }

        private RequisicaoRetorno ConsultarEntrada(ModeloDocumentoDfe modeloDfe)
        {
            var retornoConsulta = new RequisicaoRetorno();

            try
            {
                var request = new RestRequest(_urlProvedor.Entrada(modeloDfe.ModeloDocumentoId, "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                // A restart asks for everything created from InicioDaIntegracao up to today,
                // starting at cursor 0. Otherwise no date window is sent and paging continues from
                // the saved cursor.
                if (modeloDfe.ReiniciarIntegracao)
                {
                    request.AddParameter("created_at[from]", modeloDfe.InicioDaIntegracao.ToString("yyyy-MM-dd"));
                    request.AddParameter("created_at[to]", DateTime.Now.ToString("yyyy-MM-dd"));
                    request.AddParameter("cursor", 0);
                    request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);
                    request.AddParameter("xml_format", XML_FORMATO_ABRAF_REFORMA);
                }
                else
                {
                    request.AddParameter("cursor", modeloDfe.Cursor);
                    request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);
                    request.AddParameter("xml_format", XML_FORMATO_ABRAF_REFORMA);
                }

                var retorno = _client.Get<Root>(request);

                // Error results carry the unchanged cursor and never touch the stored one, so the
                // next run repeats the same page.
                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erroRetorno = ObterDetalheDoErro(retorno);
                    var erro = $"Erro ao consultar documentos de entrada: {erroRetorno}";
                    Log.Error(erro);

                    return new RequisicaoRetorno
                    {
                        Erro = true,
                        Mensagem = erro,
                        Cursor = modeloDfe.Cursor
                    };
                }

                var resultado = ObterDocumentosDoRetorno(retorno);
                // When the response has no "next" link, the cursor stays where it was, and the
                // next run asks for the same position again.
                var cursor = ObterProximoCursor(retorno?.Data?.page?.next, modeloDfe.Cursor);

                // Cursor is the position that was queried and ProximoCursor is the one that was
                // saved, so a caller can tell whether paging moved forward.
                retornoConsulta = new RequisicaoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    TipoDocEnum = TipoDocumentoEnumEnum.Entrada,
                    ModeloDfe = modeloDfe.ModeloDocumentoIdEnum,
                    XmlDfe = resultado,
                    ProximoCursor = cursor,
                    Cursor = modeloDfe.Cursor,
                    Mensagem = "Consulta realizada com sucesso!"
                };

                // Authorized XML and DANFE are attached to the items before they are written to
                // disk. Failures in that step are only logged.
                ObterArquivosDosDocumentos(retornoConsulta, modeloDfe);

                _servicoAuxiliar.GravarDocumentosNoDisco(modeloDfe, resultado, _configuracoes, "Entrada");

                // The full-page test uses the count of successfully decoded items. Items dropped
                // during decoding therefore reduce the count and can mark the query as having run
                // out of documents.
                if (resultado.Count < MAXIMO_DE_DOCUMENTOS)
                {
                    AtualizarUltimaConsultaSemDocumentos(modeloDfe);
                }
                // Always runs after a successful response, saving the new cursor and clearing
                // ReiniciarIntegracao, so the following call takes the cursor path.
                AtualizarUltimaConsulta(modeloDfe, cursor);
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta de documentos de entrada.\n {ex.Message}";
                Log.Error(erro, ex);

                return new RequisicaoRetorno
                {
                    Erro = true,
                    Mensagem = erro,
                    Cursor = modeloDfe.Cursor
                };
            }

            return retornoConsulta;
        }

        private RequisicaoRetorno ConsultarSaida(ModeloDocumentoDfe modeloDfe)
        {
            var retornoConsulta = new RequisicaoRetorno();

            try
            {
                var request = new RestRequest(_urlProvedor.Saida(modeloDfe.ModeloDocumentoId, "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                if (modeloDfe.ReiniciarIntegracao)
                {
                    request.AddParameter("created_at[from]", modeloDfe.InicioDaIntegracao.ToString("yyyy-MM-dd"));
                    request.AddParameter("created_at[to]", DateTime.Now.ToString("yyyy-MM-dd"));
                    request.AddParameter("cursor", 0);
                    request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);
                    request.AddParameter("xml_format", XML_FORMATO_ABRAF_REFORMA);
                }
                else
                {
                    request.AddParameter("cursor", modeloDfe.Cursor);
                    request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);
                    request.AddParameter("xml_format", XML_FORMATO_ABRAF_REFORMA);
                }

                // Limits outgoing documents to the entity's own CNPJ or CPF, which entry queries
                // do not filter by.
                if (!string.IsNullOrEmpty(_cpfCnpj))
                {
                    request.AddParameter("cnpj[]", _cpfCnpj);
                }

                var retorno = _client.Get<Root>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erroRetorno = ObterDetalheDoErro(retorno);
                    var erro = $"Erro ao consultar documentos de entrada: {erroRetorno}";
                    Log.Error(erro);

                    return new RequisicaoRetorno
                    {
                        Erro = true,
                        Mensagem = erro,
                        Cursor = modeloDfe.Cursor
                    };
                }

                var resultado = ObterDocumentosDoRetorno(retorno);
                var cursor = ObterProximoCursor(retorno?.Data?.page?.next, modeloDfe.Cursor);

                retornoConsulta = new RequisicaoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    TipoDocEnum = TipoDocumentoEnumEnum.Saida,
                    ModeloDfe = modeloDfe.ModeloDocumentoIdEnum,
                    XmlDfe = resultado,
                    ProximoCursor = cursor,
                    Cursor = modeloDfe.Cursor,
                    Mensagem = "Consulta realizada com sucesso!"
                };

                _servicoAuxiliar.GravarDocumentosNoDisco(modeloDfe, resultado, _configuracoes, "Saida");

                if (resultado.Count < MAXIMO_DE_DOCUMENTOS)
                {
                    AtualizarUltimaConsultaSemDocumentos(modeloDfe);
                }
                AtualizarUltimaConsulta(modeloDfe, cursor);
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta de documentos de entrada.\n {ex.Message}";
                Log.Error(erro, ex);

                return new RequisicaoRetorno
                {
                    Erro = true,
                    Mensagem = erro,
                    Cursor = modeloDfe.Cursor
                };
            }

            // File loading here runs after the try block and after the cursor has been saved. Its
            // own catch keeps any failure from changing the result being returned.
            ObterArquivosDosDocumentos(retornoConsulta, modeloDfe);

            return retornoConsulta;
        }

        private RequisicaoRetorno ConsultarEventos(ModeloDocumentoDfe modeloDfe)
        {
            var retornoConsulta = new RequisicaoRetorno();

            try
            {
                var request = new RestRequest(_urlProvedor.Eventos(modeloDfe.ModeloDocumentoId, "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");
                // Event queries never send a date window or xml_format. A restart only resets the
                // cursor to 0.
                request.AddParameter("cursor", modeloDfe.ReiniciarIntegracao ? 0 : modeloDfe.Cursor);
                request.AddParameter("limit", MAXIMO_DE_DOCUMENTOS);

                var retorno = _client.Get<Root>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erroRetorno = ObterDetalheDoErro(retorno);
                    var erro = $"Erro ao consultar eventos dos documentos: {erroRetorno}";
                    Log.Error(erro);

                    return new RequisicaoRetorno
                    {
                        Erro = true,
                        Mensagem = erro,
                        Cursor = modeloDfe.Cursor
                    };
                }

                var resultado = ObterDocumentosDoRetorno(retorno);

                // In this path the documents are written to disk before the result is built.
                // Events never get DANFE or XML loading, because DeveCarregarArquivos rejects the
                // Evento type.
                _servicoAuxiliar.GravarDocumentosNoDisco(modeloDfe, resultado, _configuracoes, "Eventos");

                var cursor = ObterProximoCursor(retorno?.Data?.page?.next, modeloDfe.Cursor);

                if (resultado.Count < MAXIMO_DE_DOCUMENTOS)
                {
                    AtualizarUltimaConsultaSemDocumentos(modeloDfe);
                }

                AtualizarUltimaConsulta(modeloDfe, cursor);

                retornoConsulta = new RequisicaoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    TipoDocEnum = TipoDocumentoEnumEnum.Evento,
                    ModeloDfe = modeloDfe.ModeloDocumentoIdEnum,
                    XmlDfe = resultado,
                    ProximoCursor = cursor,
                    Cursor = modeloDfe.Cursor,
                    Mensagem = "Consulta realizada com sucesso!"
                };
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta de eventos dos documentos.\n {ex.Message}";
                Log.Error(erro, ex);

                return new RequisicaoRetorno
                {
                    Erro = true,
                    Mensagem = erro,
                    Cursor = modeloDfe.Cursor
                };
            }

            return retornoConsulta;
        }

        /// <summary>
        /// Consulta documentos fiscais do telecom (NFCom - modelo 62) pelo endpoint "Utility" da Arquivei.
        /// Diferente de NFe/CTe/MDFe, a Documentação da Qive informa que o endpoint Utility está disponível
        /// apenas no ambiente de PRODUÇÃO (https://api.arquivei.com.br/v1/), e o uso por Subclientes exige o
        /// header obrigatório "X-Use-ApiGateway: true". Os parâmetros de data ("initial_date"/"final_date") são
        /// obrigatórios e aceitam o formato completo yyyy-MM-ddTHH:mm:ssZ. A resposta diverge dos demais formatos:
        /// os dados vêm em { "data": [...], "page": { "next": "...", "current": N } }, com o XML em "data[].xml"
        /// codificado em Base64.
        /// </summary>
        /// <param name="modeloDfe">Configuração de integração do modelo fiscal (NFCom).</param>
        private RequisicaoRetorno ConsultarNFComPorUtilityTelecom(ModeloDocumentoDfe modeloDfe)
        {
            var retornoConsulta = new RequisicaoRetorno();

            // Returns a success result with no documents and the cursor unchanged, so a
            // test-environment run neither fails nor advances NFCom paging.
            if (_configuracoes.HabilitarProvedorExternoTeste)
            {
                var mensagemAmbiente = "NFCom (telecom) não é suportada no ambiente de TESTE do provedor externo: "
                    + "o endpoint Utility da Qive está disponível apenas em produção. Consulta NFCom ignorada.";
                Log.Warn(mensagemAmbiente);
                return new RequisicaoRetorno
                {
                    Erro = false,
                    Mensagem = mensagemAmbiente,
                    Cursor = modeloDfe.Cursor
                };
            }

            try
            {
                var request = new RestRequest(_urlProvedor.Utility(modeloDfe.ModeloDocumentoId, "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                // Unlike every other request in this class, this one adds the X-Use-ApiGateway
                // header.
                request.AddHeader("X-Use-ApiGateway", "true");
                request.AddHeader("Content-Type", "application/json");

                // O parâmetro "page" corresponde ao cursor do ModeloDocumentoDfe. Ao reiniciar a integração,
                // ou quando ainda não existe página salva (cursor == 0), consulta a página inicial.
                var pagina = (modeloDfe.ReiniciarIntegracao || modeloDfe.Cursor <= 0) ? 1 : modeloDfe.Cursor;

                // The date range always runs from midnight UTC on InicioDaIntegracao up to
                // 23:59:59 UTC of the current UTC day, even when the query is not a restart.
                request.AddParameter("initial_date", $"{modeloDfe.InicioDaIntegracao.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}T00:00:00Z");
                request.AddParameter("final_date", $"{DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}T23:59:59Z");
                request.AddParameter("page", pagina);
                request.AddParameter("document_types", DOCUMENT_TYPE_TELECOM);

                var retorno = _client.Get<UtilityRoot>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var erro = $"Erro ao consultar documentos NFCom (telecom): {retorno.Content}";
                    Log.Error(erro);

                    return new RequisicaoRetorno
                    {
                        Erro = true,
                        Mensagem = erro,
                        Cursor = modeloDfe.Cursor
                    };
                }

                // The raw item count is taken before filtering, so a full page of 50 counts as
                // full even when some of its documents are discarded as non-62 or malformed.
                var quantidadeRetornada = retorno?.Data?.data?.Count ?? 0;
                var resultado = ObterDocumentosNFComDoRetorno(retorno);
                // The page number is saved as ProximoCursor and persisted through the same cursor
                // field that the other query types use.
                var proximaPagina = ObterProximaPagina(retorno?.Data?.page?.next, pagina);

                retornoConsulta = new RequisicaoRetorno
                {
                    EntidadeId = _configuracoes.EntityId,
                    TipoDocEnum = TipoDocumentoEnumEnum.Entrada,
                    ModeloDfe = ModeloIntegracaoDfeEnum.NFCom,
                    XmlDfe = resultado,
                    ProximoCursor = proximaPagina,
                    Cursor = modeloDfe.Cursor,
                    Mensagem = "Consulta realizada com sucesso!"
                };

                _servicoAuxiliar.GravarDocumentosNoDisco(modeloDfe, resultado, _configuracoes, "Entrada");

                // This tests the count returned by the provider, not resultado.Count, unlike the
                // entry, exit and event queries.
                if (quantidadeRetornada < MAXIMO_DE_DOCUMENTOS)
                {
                    AtualizarUltimaConsultaSemDocumentos(modeloDfe);
                }

                AtualizarUltimaConsulta(modeloDfe, proximaPagina);
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao realizar consulta de documentos NFCom (telecom).\n {ex.Message}";
                Log.Error(erro, ex);

                return new RequisicaoRetorno
                {
                    Erro = true,
                    Mensagem = erro,
                    Cursor = modeloDfe.Cursor
                };
            }

            return retornoConsulta;
        }

        /// <summary>
        /// Converte o retorno do endpoint Utility da Arquivei (telecom) em uma lista de RetornoDfe,
        /// decodificando o XML em Base64 e determinando o modelo fiscal a partir da chave de acesso
        /// (quando disponível) ou do XML decodificado.
        /// </summary>
        /// <param name="retorno">Resposta do endpoint Utility com os documentos NFCom.</param>
        private List<RetornoDfe> ObterDocumentosNFComDoRetorno(IRestResponse<UtilityRoot> retorno)
        {
            var resultado = new List<RetornoDfe>();

            // A null response, a null body or an empty list gives an empty list rather than an
            // exception.
            if (retorno?.Data?.data == null || !retorno.Data.data.Any())
            {
                return resultado;
            }

            foreach (var item in retorno.Data.data)
            {
                try
                {
                    // Each item is processed in its own try, so one failure costs only that
                    // document.
                    var documento = ProcessarDocumentoTelecom(item);

                    if (documento != null)
                    {
                        resultado.Add(documento);
                    }
                }
                catch (Exception ex)
                {
                    // Segurança: um documento malformado/inválido NÃO pode derrubar nem interromper a
                    // consulta de todos os documentos do telecom. O erro é registrado e o documento é
                    // descartado, mantendo o restante do lote intacto.
                    Log.Error($"[NFCom/telecom] Falha ao processar documento [id={item?.id}]. "
                        + $"Documento descartado. {ex.Message}", ex);
                }
            }

            return resultado;
        }

        /// <summary>
        /// Aplica os critérios de segurança e de identificação para um documento do telecom (NFCom/modelo 62).
        /// Documentos malformados, resultantes de falhas no processamento ou com modelo desconhecido/outro
        /// modelo são descartados sem afetar os demais do lote.
        /// </summary>
        private RetornoDfe ProcessarDocumentoTelecom(UtilityDocument item)
        {            
            // The access key may be missing. The log identifier then shows "<ausente>", and the
            // key is later replaced by the id.
            var chaveDeAcesso = item?.telecom?.access_key;
            var identificacaoLog = $"id={item?.id}, chave={(string.IsNullOrEmpty(chaveDeAcesso) ? "<ausente>" : chaveDeAcesso)}";

            if (string.IsNullOrEmpty(item?.xml))
            {
                Log.Warn($"[NFCom/telecom] XML ausente no payload ({identificacaoLog}). Documento descartado.");
                return null;
            }
                        
            // Content that is not valid Base64 comes back unchanged, so plain XML in the payload
            // is still parsed.
            string xmlDecodificado = DecodificarXmlTelecom(item.xml);

            if (string.IsNullOrWhiteSpace(xmlDecodificado))
            {
                Log.Warn($"[NFCom/telecom] XML vazio após decodificação ({identificacaoLog}). Documento descartado.");
                return null;
            }

            // A parse failure gives null instead of throwing, so the model can still come from the
            // access key.
            InvoiceOne.DI.Importers.Xmls.IXml xmlProc = ParsearXmlComSeguranca(xmlDecodificado, identificacaoLog);
            bool ehXmlNFCom = xmlProc != null && xmlProc.XmlType == XmlTypeEnum.Nfcom;

            // The checks run in a fixed order: first whether a model can be found, then whether it
            // is 62, then whether the XML really is NFCom. A document with a 62 key and
            // unparseable XML therefore ends at the last check.
            var modelo = ObterModeloDoDocumento(chaveDeAcesso, xmlProc, ehXmlNFCom);
            
            if (modelo == null)
            {
                Log.Warn($"[NFCom/telecom] Não foi possível identificar o modelo fiscal (sem chave de acesso e XML não reconhecido como NFCom) ({identificacaoLog}). Documento descartado.");
                return null;
            }

            if (modelo != MODELO_FISCAL_NFCOM)
            {
                // Documents of another model are logged at Info level, not as a warning, since the
                // telecom feed may carry them.
                Log.Info($"[NFCom/telecom] Documento modelo [{modelo}] ignorado — apenas o modelo 62 (NFCom) é processado ({identificacaoLog}).");
                
                return null;
            }

            if (!ehXmlNFCom)
            {
                Log.Error($"[NFCom/telecom] Documento identificado como modelo 62, mas o XML não é um NFCom (nfcomProc) processável ({identificacaoLog}). Documento descartado.");
                
                return null;
            }

            // The ChaveDeAcesso here prefers the access key over the id, which is the reverse of
            // ObterDocumentosDoRetorno.
            return new RetornoDfe
            {
                Id = item.id,
                ChaveDeAcesso = !string.IsNullOrEmpty(chaveDeAcesso) ? chaveDeAcesso : item.id,
                Xml = xmlDecodificado
            };
        }

        /// <summary>
        /// Interpreta o XML via fábrica, isolando a falha caso o XML não seja interpretável (defesa em
        /// profundidade). Retorna null (sem derrubar o lote) quando ocorre erro de interpretação.
        /// </summary>
        private IXml ParsearXmlComSeguranca(string xml, string identificacao)
        {
            try
            {
                return _xmlService.GetXml(xml);
            }
            catch (Exception ex)
            {
                // Não impede o processamento: o modelo pode ser obtido pela chave de acesso;
                // caso contrário o documento será descartado de forma isolada.
                Log.Warn($"[NFCom/telecom] Falha ao interpretar o XML ({identificacao}). {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// O XML retornado pelo endpoint Utility da Arquivei vem codificado em Base64. Por segurança,
        /// só realiza a decodificação quando o conteúdo for realmente Base64 válido; caso contrário,
        /// preserva o conteúdo original.
        /// </summary>
        private static string DecodificarXmlTelecom(string conteudo)
        {
            try
            {
                // Any string containing characters outside the Base64 alphabet, such as "<",
                // raises FormatException and is returned unchanged. Only FormatException is
                // caught, so other exceptions reach the per-item catch.
                var bytes = Convert.FromBase64String(conteudo);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (FormatException)
            {
                return conteudo;
            }
        }

        /// <summary>
        /// Determina o modelo fiscal do documento. A chave de acesso (posições 21-22) é a fonte preferencial.
        /// Caso não esteja disponível e o XML seja uma NFCom, usa o modelo informado no próprio XML.
        /// </summary>
        private string ObterModeloDoDocumento(string chaveDeAcesso, InvoiceOne.DI.Importers.Xmls.IXml xmlProc, bool ehXmlNFCom)
        {
            // Keys shorter than 44 characters are not trusted for the model. Longer keys are still
            // read at the fixed offset.
            if (!string.IsNullOrEmpty(chaveDeAcesso) && chaveDeAcesso.Length >= TAMANHO_DA_CHAVE_DE_ACESSO)
            {
                // Takes two characters starting at index 20, which are positions 21 and 22. For a
                // 44-character key with "62" there, the result is "62".
                return chaveDeAcesso.Substring(POSICAO_DO_MODELO_NA_CHAVE, 2);
            }

            // Falls back to the model reported by the parsed XML only when the XML was recognized
            // as NFCom. Otherwise the result is null and the document is discarded.
            if (ehXmlNFCom)
            {
                return xmlProc.Model.ToString();
            }

            return null;
        }

        /// <summary>
        /// Calcula a próxima página a ser consultada a partir do campo "next" retornado pelo provedor.
        /// Quando o "next" vem ausente, mantém a página atual.
        /// </summary>
        private long ObterProximaPagina(string next, long paginaAtual)
        {
            // With no "next" link, the current page is kept, so the next run asks for the same
            // page again.
            if (string.IsNullOrEmpty(next))
            {
                return paginaAtual;
            }

            try
            {
                var uri = new Uri(next);
                // For example, a next link whose query is "?page=3" gives 3. A link without a page
                // parameter gives the current page plus 1.
                var pagina = HttpUtility.ParseQueryString(uri.Query)["page"];

                return string.IsNullOrEmpty(pagina)
                    ? paginaAtual + 1
                    : pagina.To<long>();
            }
            catch
            {
                // Any failure, such as a relative link that Uri cannot parse or a value that
                // To<long> rejects, also moves forward one page. This differs from
                // ObterProximoCursor, which stays in place.
                return paginaAtual + 1;
            }
        }

        private void ObterArquivosDosDocumentos(RequisicaoRetorno requisicaoRetorno, ModeloDocumentoDfe modeloDfe)
        {
            try
            {
                // Returns early for NFCe, for events, and when both download flags are off.
                if (!DeveCarregarArquivos(requisicaoRetorno))
                {
                    return;
                }

                // The NFS-e XML is fetched once for the whole batch, before the per-document DANFE
                // requests.
                CarregarArquivoXml(modeloDfe, requisicaoRetorno);

                foreach (var retornoDfe in requisicaoRetorno.XmlDfe)
                {
                    CarregarArquivoDanfe(modeloDfe, retornoDfe);
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the two loaders is only logged, so the query result and
                // its Erro flag are not affected.
                var mensagem = $"Erro ao consultar de arquivos dos documentos. Erro: {ex.Message}";
                Log.Error(mensagem);
            }
        }

        private void CarregarArquivoDanfe(ModeloDocumentoDfe modeloDfe, RetornoDfe retornoDfe)
        {
            // When DANFE download is disabled, no request is made and the Danfe field stays as it
            // was.
            if (!_configuracoes.HabilitarDownloadDanfeExterno)
            {
                return;
            }

            try
            {
                var request = new RestRequest(_urlProvedor.Danfe(modeloDfe.ModeloDocumentoId, "1.00"), Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                if (!string.IsNullOrEmpty(_cpfCnpj))
                {
                    request.AddParameter("cnpj[]", _cpfCnpj);
                }

                // NFS-e documents are looked up by provider id, while other models are looked up
                // by access key. This matches ObterDocumentosDoRetorno, which stores the id as
                // ChaveDeAcesso whenever one exists.
                if (modeloDfe.ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.NFSe)
                {
                    request.AddParameter("id", retornoDfe.ChaveDeAcesso);
                }
                else
                {
                    request.AddParameter("access_key", retornoDfe.ChaveDeAcesso);
                }

                var retorno = _client.Get<RootEventos>(request);

                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var mensagem = $"Erro ao consultar DANFE do documento: {retornoDfe.ChaveDeAcesso}";
                    Log.Error(mensagem);
                }

                // This assignment also runs after a non-OK status. The PDF is whatever encoded_pdf
                // holds, or null when it is missing.
                retornoDfe.Danfe = retorno?.Data?.data?.encoded_pdf;
            }
            catch (Exception ex)
            {
                var mensagem = $"Erro ao consultar DANFE do documento: {retornoDfe.ChaveDeAcesso}. Erro: {ex.Message}";
                Log.Error(mensagem);
            }
        }

        private void CarregarArquivoXml(ModeloDocumentoDfe modeloDfe, RequisicaoRetorno requisicaoRetorno)
        {
            // Outside the NFS-e download case, the XML already received is reused as the
            // authorization XML for every item. This branch only runs when DeveCarregarArquivos
            // let at least one download flag through.
            if (!_configuracoes.HabilitarDownloadXmlNfseExterno || modeloDfe.ModeloDocumentoIdEnum != ModeloIntegracaoDfeEnum.NFSe)
            {
                foreach (var retornoDfe in requisicaoRetorno.XmlDfe)
                {
                    retornoDfe.XmlDeAutorizacao = retornoDfe.Xml;
                }
                return;
            }

            try
            {
                // The exit endpoint is used for outgoing configurations. Any other type uses the
                // entry endpoint.
                var endpoint = modeloDfe.TipoDocEnum == TipoDocumentoEnumEnum.Saida
                    ? _urlProvedor.Saida(modeloDfe.ModeloDocumentoId, "1.00")
                    : _urlProvedor.Entrada(modeloDfe.ModeloDocumentoId, "1.00");

                var request = new RestRequest(endpoint, Method.GET)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new JsonSerializer()
                };

                var requisicaoEnvio = RequisicaoEnvio();

                request.AddHeader("X-API-ID", requisicaoEnvio.X_API_ID);
                request.AddHeader("X-API-KEY", requisicaoEnvio.X_API_KEY);
                request.AddHeader("X-API-PERMISSION-ID", requisicaoEnvio.X_API_PERMISSION_ID);
                request.AddHeader("Content-Type", "application/json");

                if (!string.IsNullOrEmpty(_cpfCnpj))
                {
                    request.AddParameter("cnpj[]", _cpfCnpj);
                }

                // One id[] parameter is added per document, so the whole batch is fetched in a
                // single request.
                foreach (var retornoDfe in requisicaoRetorno.XmlDfe)
                {
                    request.AddParameter("id[]", retornoDfe.ChaveDeAcesso);
                }

                request.AddParameter("abrasf", "false");

                var retorno = _client.Get<Root>(request);

                // A non-OK status is only logged. Parsing continues, and any exception it raises
                // is caught below.
                if (retorno.StatusCode != HttpStatusCode.OK)
                {
                    var mensagem = $"Erro ao consultar XML autorizado do documento NFS-e.";
                    Log.Error(mensagem);
                }

                var resultado = ObterDocumentosDoRetorno(retorno);

                foreach (var retornoDfe in requisicaoRetorno.XmlDfe)
                {
                    // Results are matched to the batch by ChaveDeAcesso. An item with no match, or
                    // with an empty XML, keeps its current XmlDeAutorizacao and XmlNfseAutorizado.
                    var documento = resultado
                        .Where(c => c.ChaveDeAcesso == retornoDfe.ChaveDeAcesso)
                        .FirstOrDefault();

                    if (documento != null && !string.IsNullOrEmpty(documento.Xml))
                    {
                        retornoDfe.XmlDeAutorizacao = documento.Xml;
                        retornoDfe.XmlNfseAutorizado = documento.Xml;
                    }
                }
            }
            catch (Exception ex)
            {
                var mensagem = $"Erro ao consultar XML autorizado do documento NFS-e. Erro: {ex.Message}";
                Log.Error(mensagem);
            }
        }

        private bool DeveCarregarArquivos(RequisicaoRetorno requisicaoRetorno)
        {
            // This is true only when both the DANFE and the NFS-e XML download flags are off.
            var carregarArquivos = !_configuracoes.HabilitarDownloadDanfeExterno && !_configuracoes.HabilitarDownloadXmlNfseExterno;

            // Any one of three conditions returns false: an NFCe model, the Evento type, or both
            // flags off. For example, an NFe entry query with only DANFE enabled returns true.
            var naoEhPadraoPontoEletronico = (requisicaoRetorno.ModeloDfe == ModeloIntegracaoDfeEnum.NFCe || requisicaoRetorno.TipoDocEnum == TipoDocumentoEnumEnum.Evento) || carregarArquivos;

            if (naoEhPadraoPontoEletronico)
            {
                return false;
            }

            return true;
        }

        private void AtualizarUltimaConsulta(ModeloDocumentoDfe modeloDfe, long cursor)
        {
            try
            {
                // Calls GetByKey on the instance before assigning, then disables auto-log and
                // saves with Update.
                modeloDfe.GetByKey();
                modeloDfe.SetAutoLog(false);
                modeloDfe.UltimaIntegracao = DateTime.Now;
                modeloDfe.Cursor = cursor;
                // Clearing the restart flag here makes later queries continue from Cursor instead
                // of reopening the date window.
                modeloDfe.ReiniciarIntegracao = false;
                modeloDfe.Update();
            }
            catch (Exception ex)
            {
                // A failed save is only logged. The query still reports success, but the stored
                // cursor stays behind, so the same page is fetched again next time.
                Log.Error($"Erro ao realizar atualização do tempo de consulta.\n {ex.Message}");
            }
        }

        private void AtualizarUltimaConsultaSemDocumentos(ModeloDocumentoDfe modeloDfe)
        {
            try
            {
                modeloDfe.GetByKey();
                modeloDfe.SetAutoLog(false);
                // Only IntegracaoSemDocumentos is changed here. The cursor and the restart flag
                // are left to AtualizarUltimaConsulta, which is called right after.
                modeloDfe.IntegracaoSemDocumentos = DateTime.Now;

                modeloDfe.Update();
            }
            catch (Exception ex)
            {
                Log.Error($"Erro ao realizar atualização do tempo de consulta.\n {ex.Message}");
            }
        }

        private long ObterProximoCursor(string next, long cursorAtual)
        {
            if (string.IsNullOrEmpty(next))
            {
                return cursorAtual;
            }

            try
            {
                var uri = new Uri(next);
                // For example, a next link with the query "?cursor=150&limit=50" gives 150. A link
                // without a cursor parameter keeps the current value.
                var cursor = HttpUtility.ParseQueryString(uri.Query)["cursor"];

                return string.IsNullOrEmpty(cursor) ? cursorAtual : cursor.To<long>();
            }
            catch (Exception)
            {
                // Any parse or conversion failure keeps the current cursor, so paging stalls
                // instead of skipping documents.
                return cursorAtual;
            }
        }

        private List<RetornoDfe> ObterDocumentosDoRetorno(IRestResponse<Root> retorno)
        {
            var resultado = new List<RetornoDfe>();

            // Assumes Data and its list are present. Only an empty list is treated as "no
            // documents" here.
            if (!retorno.Data.data.Any())
            {
                return resultado;
            }

            foreach (var item in retorno.Data.data)
            {
                var xml = string.Empty;
                try
                {
                    // An item that fails Base64 decoding is logged and skipped, which also lowers
                    // the count used for the full-page test.
                    xml = Desencripitar(item.xml);
                }
                catch (Exception ex)
                {
                    Log.Error($"Erro ao desencripitar arquivo de retorno.\n {ex.Message}");
                    continue;
                }

                // ChaveDeAcesso prefers the provider id over access_key. NFS-e lookups in
                // CarregarArquivoXml and CarregarArquivoDanfe depend on this id.
                resultado.Add(new RetornoDfe
                {
                    Id = item.id,
                    ChaveDeAcesso = !string.IsNullOrEmpty(item.id) ? item.id : item.access_key,
                    Xml = xml
                });
            }

            return resultado;
        }

        private static string ObterDetalheDoErro(IRestResponse retorno)
        {
            // The response body is preferred because it carries the provider's own error text.
            if (!string.IsNullOrEmpty(retorno.Content))
            {
                return retorno.Content;
            }

            // With no body, the message combines the numeric status, RestSharp's ResponseStatus
            // and its error message. For example, a request that never got an HTTP answer shows
            // status 0.
            return $"[{(int)retorno.StatusCode}] [{retorno.ResponseStatus}] {retorno.ErrorMessage}";
        }

        private RequisicaoEnvio RequisicaoEnvio()
        {
            // A fresh set is built from the settings for each request, so credential changes in
            // the settings object take effect on the next call.
            return new RequisicaoEnvio
            {
                X_API_ID = _configuracoes.TokenDoProvedorExterno,
                X_API_KEY = _configuracoes.SecretDoProvedorExterno,
                X_API_PERMISSION_ID = _configuracoes.PermicaoApiExternaId
            };
        }

        private string Desencripitar(string xml)
        {
            try
            {
                var dadosConvertidos = Convert.FromBase64String(xml);
                return Encoding.UTF8.GetString(dadosConvertidos);
            }
            catch (Exception ex)
            {
                // Wraps any decoding failure in a plain Exception that keeps only the message.
                // ObterDocumentosDoRetorno catches it and drops the item.
                throw new Exception($"Erro ao desencripitar o retorno. Erro: {ex.Message}");
            }
        }
    }
}
