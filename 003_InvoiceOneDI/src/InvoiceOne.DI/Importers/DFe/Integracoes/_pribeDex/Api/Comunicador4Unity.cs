/*
 * Connects the ERP-side document store to a remote REST API through RestSharp. The constructor
 * picks the base URL, loads the entity and authenticates at once. Authentication stores a token
 * and an API key, and every later request sends both as headers. Outbound calls turn a received
 * NF-e or NFS-e XML into an anonymous JSON payload and post it, register suppliers and business
 * partners, and check a document's integration status, writing returned ids through
 * AtualizacoesTabelas4Unity. Inbound, ObterDocumentos pages through the remote document list,
 * dropping repeated ids and recording each id's page, with fallbacks when the API's paging does
 * not behave.
 */
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Helpers;
using InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using TaxOne.Tipos;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Net;
using InvoiceOne.DI.Importers.Infra;
using TaxOne.DI.Entidades;
using TaxOne.DI;
using TaxOne.Tipos.Log;
using TaxOne.DI.Dimob;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using RestSharp.Serializers;
using RestSharp.Extensions;
using RestSharp.Authenticators;


namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    /// <summary>
    /// Comunicador pribeDex, onde terão todos os recursos disponiveis para se integrar com a pribeDex
    /// </summary>
    public class Comunicador4Unity : IFabricaDeIntegracoes
    {
        #region Atributos

        /// <summary>
        /// Configurações de acesso as apis da pribeDex
        /// </summary>
        readonly ReceiptSetting _configuracoes;

        /// <summary>
        /// Entidade da integração
        /// </summary>
        readonly Entidade _entidade;

        /// <summary>
        /// Cliente para realizar requisições a api
        /// </summary>
        readonly RestClient _client;

        /// <summary>
        /// Set only by CarregarConexao from the auth response's token field, and sent as the
        /// "token" header on every non-auth request.
        /// </summary>
        private string _token;

        /// <summary>
        /// Set only by CarregarConexao from the auth response's data.pk, and sent as the
        /// "x-api-key" header alongside _token.
        /// </summary>
        private string _api_key;

        /// <summary>
        /// Quantidade máxima de documentos que a API retorna em cada página da consulta.
        /// </summary>
        private const int LimiteDeDocumentosPorPagina = 50;

        /// <summary>
        /// Quantidade máxima de páginas que serão percorridas numa única consulta.
        /// </summary>
        private const int LimiteDePaginasPorConsulta = 1000;

        /// <summary>
        /// Quantidade de documentos recuados na página inicial da consulta.
        /// </summary>
        private const int MargemDeSegurancaDeDocumentos = 50;

        /// <summary>
        /// Log de erros
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<Comunicador4Unity>();
        #endregion

        #region Construtor

        /// <summary>
        /// Construtor unico do Comunicador pribeDex, que recebe as opções de configurações
        /// </summary>
        public Comunicador4Unity(ReceiptSetting configuracoes)
        {
            // A null configuration fails here, before the URL or entity lookup reads any of its
            // properties.
            _configuracoes = configuracoes ?? throw new ArgumentNullException(nameof(configuracoes));

            // Every relative resource path used later (auth, documents, suppliers) resolves
            // against this one base URL, so the flag switches the whole instance between
            // environments.
            string baseUrl = _configuracoes.UsarUrlDeTesteParaIntegracao
                           ? _configuracoes.UrlDeTesteIntegracao
                           : _configuracoes.UrlDeProducaoIntegracao;

            _client = new RestClient(baseUrl);
            // When the lookup for EntityId yields null, construction fails, so _entidade is
            // non-null for EnviarEntidade and EnviarParceiroDeNegocio.
            _entidade = DBTaxOne.GetByKey<Entidade>(_configuracoes.EntityId) ?? throw new InvalidOperationException("Entidade não encontrada.");

            // Authenticates during construction so _token and _api_key are filled before any other
            // call; an auth failure is rethrown by CarregarConexao and aborts the constructor.
            CarregarConexao();
        }
        #endregion


        #region Methods

        /// <summary>
        /// Builds the NFS-e payload as a documents array of one element; header-level ISS fields
        /// come from the first service item only, and First() throws when Items is empty.
        /// </summary>
        public object ConverterNFSeParaModelo4Unit(IXmlNfse nfse, DocReceived docReceived)
        {
            // Invariant culture plus "F2" gives a dot decimal with two places whatever the machine
            // locale, so 1234.5 becomes "1234.50".
            var culture = CultureInfo.InvariantCulture;
            var firstItem = nfse.Items.First();
            // Every NFS-e is sent with this fixed category value, unlike the NF-e path, which
            // derives the category from the XML status.
            var itemDWCategory = 10;
            return new
            {
                documents = new[]
                {
                    new
                    {
                        // The document date uses the "s" format (yyyy-MM-ddTHH:mm:ss, no offset),
                        // while the NF-e path uses "o", which keeps fractions and offset.
                        document_number = nfse.NumeroNfse,
                        document_series = nfse.SerieNfse,
                        document_template = docReceived.Modelo,
                        document_key = nfse.ChaveNfse,
                        document_access_key = nfse.ChaveNfse,
                        supplier_fantasy_name = nfse.NomeFantasiaPrestador,
                        supplier_cnpj = nfse.CpfCnpjPrestador,
                        supplier_name = nfse.CpfCnpjTomador,
                        item_dw_category = itemDWCategory,
                        item_code = docReceived.Id.ToString(),
                        value = nfse.ValorTotal.ToString("F2", culture),
                        prev_value = nfse.ValorTotal.ToString("F2", culture),
                        emission_date = nfse.DataNfse.ToString("s"),
                        document_add_info_item_code = firstItem.CodigoServico,
                        document_add_info_item_desc = firstItem.DescricaoServico,
                        discount = nfse.ValorDesconto.ToString("F2", culture),
                        ITEM_VALOR_TRIBUTAVEL_ISS = firstItem.ValorTributavel.ToString("F2", culture),
                        ITEM_ALIQUOTA_ISS = firstItem.AliquotaServico.ToString("F2", culture),
                        ITEM_VALOR_ISS = firstItem.ValorIssrf.ToString("F2", culture),
                        VALOR_TOTAL = nfse.ValorRps.ToString("F2", culture),
                        LINHAS = nfse.Items.Select(i => new
                        {
                            item_dw_code = i.CodigoServico,
                            item_dw_desc = i.DescricaoServico,
                            item_dw_qty = i.QuantidadeUnidade.ToString(),
                            price = i.ValorUnitario.ToString("F2", culture),
                            item_value = i.ValorUnitario.ToString("F2", culture),
                            item_dw_discount = i.ValorDeducao.ToString("F2", culture),
                            ITEM_VALOR_ISS = i.ValorIssrf.ToString("F2", culture)
                        }).ToArray(),
                        Totais = new
                        {
                            VALOR_DEDUCOES = nfse.ValorDesconto.ToString("F2", culture),
                            ITEM_VALOR_TRIBUTAVEL_ISS = firstItem.ValorTributavel.ToString("F2", culture),
                            ITEM_ALIQUOTA_ISS = firstItem.AliquotaServico.ToString("F2", culture),
                            ITEM_VALOR_ISS = firstItem.ValorIssrf.ToString("F2", culture),
                            VALOR_TOTAL = nfse.ValorRps.ToString("F2", culture),
                            TOTAL_DESCONTOS = nfse.ValorDesconto.ToString("F2", culture),
                            VALOR_ISS_RETIDO = (string)null
                        },
                        Prestador = new
                        {
                            Nome = nfse.NomeFantasiaPrestador,
                            Cpf_Cnpj = nfse.CpfCnpjPrestador,
                            Endereco = nfse.ComplementoPrestador,
                            BAIRRO = nfse.BairroPrestador,
                            MUNICIPIO = nfse.CidadePrestador,
                            CEP = nfse.CepPrestador,
                            UF = nfse.UfPrestador,
                            TELEFONE = nfse.TelefonePrestador
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Builds the NF-e payload; erpId is sent as item_code, and a null Det list yields null
        /// LINHAS instead of an exception.
        /// </summary>
        public object ConverterNotaParaModelo4Unit(IXml xml, string erpId)
        {
            var culture = CultureInfo.InvariantCulture;
            // With Det null or empty, det is null, so document_add_info_item_code and _desc are
            // sent as null.
            var det = xml.Det?.FirstOrDefault();

            // Category is the parsed status: Stat "100" gives 100, while a non-numeric or empty
            // Stat gives null. Name and document fields fall back from name to trade name and from
            // CNPJ to CPF.
            var documentModel = new
            {
                document_number = xml.Nf,
                document_series = xml.SeriesStr,
                document_template = xml.Model.ToString(),
                document_key = xml.ChNFe,
                document_access_key = xml.ChNFe,
                supplier_fantasy_name = xml.EmitterName ?? xml.EmitterFant,
                supplier_cnpj = xml.EmitterCnpj ?? xml.EmitterCpf,
                supplier_name = xml.DestCnpj ?? xml.DestCpf,
                item_dw_category = int.TryParse(xml.Stat, out var statusCode) ? statusCode : (int?)null,
                item_code = erpId,
                value = xml.TotalNf.ToString("F2", culture),
                prev_value = xml.TotalNf.ToString("F2", culture),
                emission_date = xml.DhEmi.ToString("o"),
                document_add_info_item_code = det?.cProd,
                document_add_info_item_desc = det?.xProd,
                discount = "0.00",
                ITEM_VALOR_ISS = xml.ValorIssRet.ToString("F2", culture) ?? "0.00",
                Prestador = new
                {
                    Nome = xml.EmitterName ?? xml.EmitterFant,
                    Cpf_Cnpj =  xml.EmitterCnpj ?? xml.EmitterCpf,
                    Endereco = $"{xml.EmitterLgr}, {xml.EmitterNro}".Trim(),
                    BAIRRO = xml.EmitterBairro,
                    MUNICIPIO = xml.EmitterxMun,
                    CEP = xml.EmitterCep,
                    UF = xml.EmitterUf,
                    TELEFONE = xml.EmitterFone
                },
                LINHAS = xml.Det?.Select(d => new
                {
                    item_dw_code = d.cProd,
                    item_dw_desc = d.xProd,
                    item_dw_qty = d.qCom.ToString(culture),
                    price = d.vUnCom.ToString("F2", culture),
                    item_value = d.vProd.ToString("F2", culture),
                    item_dw_discount = d.vDesc.ToString("F2", culture),
                    ITEM_VALOR_ISS = "0.00"
                }).ToList(),
                Totais = new
                {
                    VALOR_DEDUCOES = "0.00",
                    ITEM_VALOR_ISS = xml.ValorIssRet.ToString("F2", culture) ?? "0.00",
                    TOTAL_DESCONTOS = xml.Det?.Sum(d => d.vDesc).ToString("F2", culture) ?? "0.00"
                }
            };

            // Wraps the single document in the same outer documents-array shape the NFS-e mapper
            // produces, so EnviarNota posts either one unchanged.
            return new { documents = new[] { documentModel } };
        }


        /// <summary>
        /// Re-authenticates and reports the outcome as a bool instead of throwing; on success it
        /// replaces the stored token and key.
        /// </summary>
        public bool TestarConexao()
        {
            // CarregarConexao already logs and rethrows, so a failure is logged once there and
            // again here before false is returned.
            try
            {
                CarregarConexao();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao testar conexão: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Carrega a conexão com a api
        /// </summary>
        public void CarregarConexao()
        {
            // Posts the configured user and password as JSON to "auth"; only a 200 response
            // carrying both a token and data.pk counts as success.
            try
            {
                var restRequest = new RestRequest("auth", Method.POST);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
                restRequest.AddHeader("Content-Type", "application/json");
                restRequest.AddHeader("Accept", "application/json");

                restRequest.AddJsonBody(new
                {
                    email = _configuracoes.UsuarioIntegracao,
                    password = _configuracoes.SenhaIntegracao
                });

                // The generic Execute deserializes the response body into RetornoDaAutenticacao;
                // Data is null when the body does not fit that shape.
                var response = _client.Execute<RetornoDaAutenticacao>(restRequest);

                if (response == null)
                    throw new Exception("A resposta do servidor é nula.");

                // Any status other than 200, including other 2xx codes, is treated as a failed
                // login and the raw body goes into the message.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var errorMsg = $"Erro ao testar conexão. Erro: {response.Content ?? "Resposta sem conteúdo"}";
                    Log.Error(errorMsg);
                    throw new Exception(errorMsg);
                }

                if (response.Data == null)
                    throw new Exception("Resposta de autenticação não contém dados.");

                // Both values are required; a missing token or pk raises an exception that the
                // catch below logs and rethrows.
                _token = response.Data.token ?? throw new Exception("Token não recebido.");
                _api_key = response.Data.data?.pk ?? throw new Exception("API Key não recebida.");
            }
            catch (Exception ex)
            {
                var errorMsg = $"Erro ao testar conexão. Erro: {ex.Message}";
                Log.Error(errorMsg);
                // A bare throw keeps the original exception and stack trace, so the constructor
                // and callers see the real cause.
                throw;
            }
        }


        /// <summary>
        /// Enviar o documento para o sistema
        /// </summary>
        public void EnviarNota(DocReceived docReceived, Entidade entidade)
        {
            // Posts one fiscal document; _token and _api_key must already be set by
            // CarregarConexao.
            var restRequest = new RestRequest($"partnerportalservice/api/documents", Method.POST);
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            restRequest.AddHeader("token", _token);
            restRequest.AddHeader("x-api-key", _api_key);
            restRequest.AddHeader("Content-Type", "application/json");

            // Starts as an empty object; each Obter method below replaces it only when the XML
            // type matches, so any other type is posted as {}.
            object notaFiscal = new { };

            // ObterNota and ObterNFSe each test a different XmlTypeEnum value, so at most one of
            // them replaces the payload.
            notaFiscal = ObterNota(docReceived, notaFiscal);

            notaFiscal = ObterNFSe(docReceived, notaFiscal);

            // AddBody serializes with the JsonSerializer set on the request above.
            restRequest.AddBody(notaFiscal);

            var requestBody = RestSharp.SimpleJson.SerializeObject(notaFiscal);
            var response = _client.Execute(restRequest);

            // Only HTTP 200 counts as success; the message carries the numeric status, description
            // and body.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new InvalidOperationException(
                    $"Falha ao enviar Nota. " +
                    $"HTTP {(int)response.StatusCode} – {response.StatusDescription}\n" +
                    $"Conteúdo retornado: {response.Content}");
            var retorno = JsonConvert.DeserializeObject<RetornoDocumentos>(response.Content); // deserializa a resposta do integrador para atualizar o docReceived correspondente como integrado 
            // Each returned document writes its document_id against the same docReceived with
            // status EnviadoComSucesso, so several entries update that record once per entry.
            if (retorno is not null && retorno.data is not null)
            {
                foreach (var doc in retorno.data.documents)
                {
                    AtualizacoesTabelas4Unity.AtualizarRetornoDocumento(docReceived, entidade.CompanyDb, StatusDocumentosIntegracaoEnum.EnviadoComSucesso, doc.document_id, string.Empty);
                }
            }
        }

        /// <summary>
        /// For Nfe400 only: unzips the stored XML, strips line breaks, parses it, and maps it with
        /// the received document's Id as item_code.
        /// </summary>
        private object ObterNota(DocReceived docReceived, object notaFiscal)
        {
            if (docReceived.XmlTypeEnum == XmlTypeEnum.Nfe400)
            {
                string xml = docReceived.XmlFile.UnZipStr();
                xml = xml.RemoverQuebraDeLinhas();
                var manipulador = new XmlProcService();
                IXml nfe = manipulador.GetXml(xml);

                // A parse result of null stops the send with an exception instead of posting an
                // empty payload.
                if (nfe is null)
                {
                    throw new InvalidOperationException($"Erro ao converter NFSe, Código IBGE: {docReceived.IbgeCode}");
                }

                notaFiscal = ConverterNotaParaModelo4Unit(nfe, docReceived.Id.ToString());
            }

            return notaFiscal;
        }

        /// <summary>
        /// For NfSe only: same unzip and line-break cleanup, but the parser also receives the IBGE
        /// municipality code.
        /// </summary>
        private object ObterNFSe(DocReceived docReceived, object notaFiscal)
        {
            if (docReceived.XmlTypeEnum == XmlTypeEnum.NfSe)
            {
                string xml = docReceived.XmlFile.UnZipStr();
                xml = xml.RemoverQuebraDeLinhas();
                var manipulador = new XmlProcService();
                IXmlNfse nfse = manipulador.GetXmlNfse(xml, docReceived.IbgeCode);

                // A null parse result throws, with the IBGE code in the message.
                if (nfse is null)
                {
                    throw new InvalidOperationException($"Erro ao converter NFSe, Código IBGE: {docReceived.IbgeCode}");
                }

                // The NFS-e mapper takes the whole DocReceived because it reads Modelo and Id from
                // it.
                notaFiscal = ConverterNFSeParaModelo4Unit(nfse, docReceived);
            }

            return notaFiscal;
        }

        /// <summary>
        /// Consulta o status do documento no sistema pribeDex.
        /// </summary>
        public void ConsultarStatus(DocReceived docReceived, Entidade entidade)
        {
            // Asks the integration status of this one document by its Id; success means returning
            // without an exception.
            var restRequest = new RestRequest($"partnerportalservice/api/documents/consult-documents-integration", Method.POST);
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            restRequest.AddHeader("token", _token);
            restRequest.AddHeader("x-api-key", _api_key);
            restRequest.AddHeader("Content-Type", "application/json");

            restRequest.AddBody(new
            {
                ids = new string[] { docReceived.Id.ToString() }
            });

            var response = _client.Execute(restRequest);


            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new InvalidOperationException(
                    $"Falha ao consultar status.\n" +
                    $"HTTP {(int)response.StatusCode} – {response.StatusDescription}\n" +
                    $"Conteúdo retornado: {response.Content}");
            // The direct cast throws when the body is not a JSON object, for example a bare array.
            var root = (IDictionary<string, object>)RestSharp.SimpleJson.DeserializeObject(response.Content);

            // A missing, non-array or empty data field is reported as an error, not as "no
            // status".
            if (!root.TryGetValue("data", out var dataObj) ||
                dataObj is not IList<object> dataList ||
                dataList.Count == 0)
            {
                throw new InvalidOperationException("Erro ao consultar status: campo 'data' não encontrado.");
            }

            // Only the first entry is checked, matching the single id sent.
            var firstDoc = (IDictionary<string, object>)dataList[0];
            var status = firstDoc["status"]?.ToString() ?? string.Empty;

            // Status comparison ignores case, so "success" also passes.
            if (!status.Equals("SUCCESS", StringComparison.OrdinalIgnoreCase))
            {
                string erros = "Status " + status + " diferente de SUCCESS e sem mensagem de erro.";
                // When an error list exists, its entries replace the default text, joined by " |
                // "; errors ["a","b"] give "Falha na integração: a | b".
                if (firstDoc.TryGetValue("error", out var errList) && errList is IList<object> list && list.Count > 0)
                {
                    erros = string.Join(" | ", list.Select(e => e.ToString()));
                }
                throw new InvalidOperationException(
                    $"Falha na integração: {erros}");
            }
        }

        /// <summary>
        /// Envio de entidade para o sistema
        /// </summary>
        public void EnviarEntidade()
        {
            // Registers the integration's own entity as a supplier, sending a one-element array.
            var restRequest = new RestRequest($"/supplierauthenticationservice/api/suppliers/register-suppliers", Method.POST);
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            restRequest.AddHeader("token", _token);
            restRequest.AddHeader("x-api-key", _api_key);
            restRequest.AddHeader("Content-Type", "application/json");

            // An empty CNPJ sends the CPF with type "PF"; otherwise the CNPJ is sent with type
            // "PJ". Both are passed through RemoverCaracteresDoCpfCnpj first.
            var propriedadesDoCorpo = new
            {
                name = _entidade.RazaoSocial,
                email = _entidade.Email,
                cnpj = string.IsNullOrEmpty(_entidade.CNPJ) ? _entidade.CPF.RemoverCaracteresDoCpfCnpj() : _entidade.CNPJ.RemoverCaracteresDoCpfCnpj(),
                external_code = _entidade.ID,
                type = string.IsNullOrEmpty(_entidade.CNPJ) ? "PF" : "PJ"
            };

            var body = new[] { propriedadesDoCorpo };

            restRequest.AddBody(body);

            var requestBody = RestSharp.SimpleJson.SerializeObject(body);
            var response = _client.Execute(restRequest);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new InvalidOperationException(
                    $"Falha ao enviar entidade. " +
                    $"HTTP {(int)response.StatusCode} – {response.StatusDescription}\n" +
                    $"Conteúdo retornado: {response.Content}");

        }

        /// <summary>
        /// Registers the business partner named by docReceived.CardCode, read from the company
        /// database of _entidade, while the status updates below use entidade.CompanyDb.
        /// </summary>
        public void EnviarParceiroDeNegocio(DocReceived docReceived, Entidade entidade)
        {
            var restRequest = new RestRequest($"supplierauthenticationservice/api/suppliers/register-suppliers", Method.POST);
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            restRequest.AddHeader("token", _token);
            restRequest.AddHeader("x-api-key", _api_key);
            restRequest.AddHeader("Content-Type", "application/json");
            BusinessPartner bps = B1Helper.GetBusinessPartner(docReceived.CardCode, _entidade.CompanyDb);
            BusinessPartnerFiscalID fiscalId = B1Helper.GetBusinessPartnerFiscalId(docReceived.CardCode, _entidade.CompanyDb);
            var propriedadesDoCorpo = new
            {
                name = bps.CardName,
                email = bps.E_Mail,
                cnpj = string.IsNullOrEmpty(fiscalId.TaxId0) ? fiscalId.TaxId4.RemoverCaracteresDoCpfCnpj() : fiscalId.TaxId0.RemoverCaracteresDoCpfCnpj(),
                external_code = bps.CardCode,
                type = string.IsNullOrEmpty(fiscalId.TaxId0) ? "PF" : "PJ"
            };

            var body = new[] { propriedadesDoCorpo };

            restRequest.AddBody(body);

            var requestBody = RestSharp.SimpleJson.SerializeObject(body);
            var response = _client.Execute(restRequest);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new InvalidOperationException(
                    $"Falha ao enviar Parceiro de negócio. " +
                    $"HTTP {(int)response.StatusCode} – {response.StatusDescription}\n" +
                    $"Conteúdo retornado: {response.Content}");
            var retorno = JsonConvert.DeserializeObject<RetornoPN>(response.Content);
            // Each returned entry stores its integration_id as DocumentoIntegrado and marks the
            // partner as integrated; an empty or absent data list changes nothing.
            if (retorno is not null && retorno.data is not null && retorno.data.Count > 0)
            {
                foreach (var pn in retorno.data)
                {
                    AtualizacoesTabelas4Unity.AtualizarRetornoPN(docReceived, entidade.CompanyDb, pn.integration_id, StatusPNIntegracaoEnum.DocumentoIntegrado);
                    AtualizacoesTabelas4Unity.AtualizarPNComoIntegrado(docReceived, entidade.CompanyDb);
                }
            }
        }

        /// <summary>
        /// Obtém os documentos da pribeDex a partir da página gravada la última vez (ReceiptSetting.PaginaDaIntegracao).
        /// 
        /// A API devolve até 50 documentos por página. Os documentos que chegaram repetidos na lista são
        /// desconsiderados e não entram no mapa documento -> página consultada, para cada documento voltar a ser
        /// pedido na mesma página em que a pribeDex o informou.
        ///
        /// Se a página inicial passou do fim da lista, a consulta é refeita a partir da primeira página, para
        /// garantir que nenhum documento fique para trás.
        /// </summary>
        public RequisicaoIntegracaoRetorno ObterDocumentos(ReceiptSetting receiptSetting)
        {
            // Starts one page before the saved page. A saved page 5 reads from page 4 on, so
            // documents near the old boundary are read again and then filtered by id.
            int paginaInicial = CalcularPaginaInicial(receiptSetting.PaginaDaIntegracao);

            RequisicaoIntegracaoRetorno retorno = ObterDocumentosAPartirDaPagina(receiptSetting, paginaInicial);

            // The restart from page 1 runs only after an error-free read that began beyond page 1
            // and was judged to start past the end of the list.
            if (!retorno.Erro && paginaInicial > 1 && PaginaInicialPassouDoFim(retorno, paginaInicial))
            {
                Log.Warn($"[{receiptSetting.EntityId}] A página {paginaInicial} gravada para a pribeDex passou do fim da lista ({retorno.count} documentos). A consulta foi refeita a partir da página 1.");
                retorno = ObterDocumentosAPartirDaPagina(receiptSetting, 1);
            }

            return retorno;
        }

        /// <summary>
        /// Uma nova consulta começa um pouco antes da página gravada, para não deixar nenhuma nota para trás.
        /// Os documentos repetidos dentro da consulta são desconsiderados.
        /// </summary>
        private static int CalcularPaginaInicial(int paginaGravada)
        {
            // Saved values of 1, 0 or negative all mean the first page.
            if (paginaGravada <= 1)
            {
                return 1;
            }

            // The step back is one page, and Math.Max keeps the result at 1 or more; saved page 2
            // gives 1, and saved page 7 gives 6.
            int recuoMaximo = 1;
            return Math.Max(1, paginaGravada - recuoMaximo);
        }

        /// <summary>
        /// Detecta que a página pedida na consulta passou do fim da lista, sem nenhum documento novo, e a consulta
        /// deve ser refeita a partir da primeira página.
        /// </summary>
        private static bool PaginaInicialPassouDoFim(RequisicaoIntegracaoRetorno retorno, int paginaInicial)
        {
            // An empty id map means no document with an id was read, so the start page counts as
            // past the end.
            if (retorno.PaginaDoDocumento.Count == 0)
            {
                return true;
            }

            // A documentação atual da pribeDex não confirma se os filtros page/limit chegam dentro do campo filter.
            // Quando retorna mais documentos do que a página pedida poderia conter, a paginação foi aplicada e a
            // página inicial ainda existe. Isso evita repetir a consulta por um ponto antigo quando todos os
            // documentos retornados já estão no mapa.
            int documentosAntesDaPaginaInicial = DocumentosAntesDaPagina(paginaInicial);

            return retorno.count > 0 &&
                   !(retorno.count > documentosAntesDaPaginaInicial);
        }

        /// <summary>
        /// Reads pages from paginaInicial on until the list ends, stops making progress or reaches
        /// LimiteDePaginasPorConsulta, dropping documents whose id was already seen in this run.
        /// </summary>
        private RequisicaoIntegracaoRetorno ObterDocumentosAPartirDaPagina(ReceiptSetting receiptSetting, int paginaInicial)
        {
            var documentos = new List<object>();
            // The id-to-page map ignores case, so ids differing only in letter case count as one
            // document.
            var paginaDoDocumento = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // Starts one below the first page because the loop increments before each request.
            int paginaConsultada = paginaInicial - 1;
            int ultimaPaginaComDocumentos = paginaInicial;
            int paginasConsultadas = 0;
            int totalDePaginas = 0;
            int totalDeDocumentos = 0;

            while (paginasConsultadas < LimiteDePaginasPorConsulta)
            {
                paginaConsultada++;
                paginasConsultadas++;

                var root = ConsultarPagina(paginaConsultada, LimiteDeDocumentosPorPagina, out string erro);

                // A failed page discards every page already read and returns only the error.
                if (root == null)
                {
                    return new RequisicaoIntegracaoRetorno
                    {
                        Erro = true,
                        Mensagem = erro
                    };
                }

                var dadosDaPagina = ObterDocumentosDaResposta(root);

                // A page with no data (null, missing or empty) ends the loop normally.
                if (dadosDaPagina.Count == 0)
                {
                    break;
                }

                // Keeps the largest totals seen on any page; missing or non-numeric fields read as
                // 0 and leave the value unchanged.
                totalDePaginas = Math.Max(totalDePaginas, ObterInteiro(root, "totalPages"));
                totalDeDocumentos = Math.Max(totalDeDocumentos, ObterInteiro(root, "count"));

                int documentosNovosNaPagina = 0;

                foreach (var documento in dadosDaPagina)
                {
                    // Esse id é a forma de confirmar se o documento desta página já foi percorrido por outra página.
                    // Essa informação está na resposta atual da Go4Unity e não depende da integração do TaxOne no ERP.
                    string id = ObterIdDoDocumento(documento);

                    // Documents without an id cannot be matched, so they are always kept and never
                    // enter the map.
                    if (!string.IsNullOrEmpty(id))
                    {
                        if (paginaDoDocumento.ContainsKey(id))
                        {
                            continue;
                        }

                        // The map keeps the first page on which each id appeared.
                        paginaDoDocumento[id] = paginaConsultada;
                    }

                    documentos.Add(documento);
                    documentosNovosNaPagina++;
                }

                // A page where every document was already seen means the page parameter made no
                // progress.
                if (documentosNovosNaPagina == 0)
                {
                    // If the reported total is larger than what was collected, the API is taken to
                    // ignore paging. For example, with count 120 and page 2 repeating page 1's 50
                    // documents, 50 < 120, so one request with limit 120 replaces the paging.
                    if (totalDeDocumentos > documentos.Count)
                    {
                        Log.Warn($"[{receiptSetting.EntityId}] A página {paginaConsultada} da pribeDex repetiu documentos já lidos, a API não respeitou o parâmetro de página. Os {totalDeDocumentos} documentos serão buscados numa consulta só.");
                        return ObterTodosOsDocumentosDeUmaVez(receiptSetting, totalDeDocumentos);
                    }

                    Log.Warn($"[{receiptSetting.EntityId}] A página {paginaConsultada} da pribeDex só trouxe documentos já lidos. A paginação foi encerrada na página {ultimaPaginaComDocumentos}.");
                    break;
                }

                ultimaPaginaComDocumentos = paginaConsultada;

                // Documents before the start page count as already read; starting at page 4 with
                // 30 collected gives 150 + 30 = 180.
                int documentosLidos = DocumentosAntesDaPagina(paginaInicial) + documentos.Count;

                // Passes the page's own limit field so the full-page test can use it when the
                // response carries no totals.
                if (!ExisteProximaPagina(paginaConsultada, totalDePaginas, documentosLidos, totalDeDocumentos, dadosDaPagina.Count, ObterInteiro(root, "limit")))
                {
                    break;
                }
            }

            int documentosLidosAoTodo = DocumentosAntesDaPagina(paginaInicial) + documentos.Count;

            // A shortfall is only logged; the documents collected so far are still returned as a
            // success.
            if (totalDeDocumentos > documentosLidosAoTodo)
            {
                Log.Warn($"[{receiptSetting.EntityId}] A pribeDex informou {totalDeDocumentos} documentos, mas a paginação chegou até o documento {documentosLidosAoTodo} (páginas {paginaInicial} a {ultimaPaginaComDocumentos}).");
            }

            // data holds the collected documents serialized as one JSON string, count is the
            // largest reported total, and page is the last page that brought new documents.
            return new RequisicaoIntegracaoRetorno
            {
                EntidadeId = receiptSetting.EntityId,
                data = RestSharp.SimpleJson.SerializeObject(documentos),
                count = totalDeDocumentos,
                limit = LimiteDeDocumentosPorPagina,
                page = ultimaPaginaComDocumentos,
                totalPages = totalDePaginas,
                PaginaInicial = paginaInicial,
                PaginaDoDocumento = paginaDoDocumento,
                Erro = false,
                Mensagem = "Documentos obtidos com sucesso"
            };
        }

        /// <summary>
        /// Busca todos os documentos da pribeDex numa consulta só, percorrendo até a capacidade do limit.
        /// Usado quando a paginação da API se mostrou inválida (documentos repetidos entre páginas).
        /// </summary>
        private RequisicaoIntegracaoRetorno ObterTodosOsDocumentosDeUmaVez(ReceiptSetting receiptSetting, int totalDeDocumentos)
        {
            // Requests page 1 with a limit equal to the reported total, so the whole list should
            // arrive in one response.
            var root = ConsultarPagina(1, totalDeDocumentos, out string erro);

            if (root == null)
            {
                return new RequisicaoIntegracaoRetorno
                {
                    Erro = true,
                    Mensagem = erro
                };
            }

            var documentos = new List<object>();
            var paginaDoDocumento = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (var documento in ObterDocumentosDaResposta(root))
            {
                string id = ObterIdDoDocumento(documento);

                if (!string.IsNullOrEmpty(id))
                {
                    if (paginaDoDocumento.ContainsKey(id))
                    {
                        continue;
                    }

                    // Every document here is recorded against page 1, the only page requested.
                    paginaDoDocumento[id] = 1;
                }

                documentos.Add(documento);
            }

            // Fewer documents than the reported total is only logged; the result still reports
            // success.
            if (totalDeDocumentos > documentos.Count)
            {
                Log.Warn($"[{receiptSetting.EntityId}] A pribeDex informou {totalDeDocumentos} documentos, mas a consulta única com limit={totalDeDocumentos} retornou {documentos.Count}.");
            }

            return new RequisicaoIntegracaoRetorno
            {
                EntidadeId = receiptSetting.EntityId,
                data = RestSharp.SimpleJson.SerializeObject(documentos),
                count = totalDeDocumentos,
                limit = totalDeDocumentos,
                page = 1,
                totalPages = 1,
                PaginaInicial = 1,
                PaginaDoDocumento = paginaDoDocumento,
                Erro = false,
                Mensagem = "Documentos obtidos com sucesso"
            };
        }

        /// <summary>
        /// Faz uma requisição a api e retorna o json de resposta, se não conseguir retorna null. O parâmetro erro fica
        /// preenchido quando a consulta não retorna o json esperado.
        /// </summary>
        private IDictionary<string, object> ConsultarPagina(int pagina, int limite, out string erro)
        {
            // erro stays null on success and is filled only on the two failure paths below.
            erro = null;

            var response = _client.Execute(CriarRequisicaoDeDocumentos(pagina, limite));

            // Any status other than 200 yields null, with page, limit, status and body in the
            // message.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                erro = $"Falha ao obter documentos (página {pagina}, limit {limite}). HTTP {(int)response.StatusCode} – {response.StatusDescription}. Conteúdo: {response.Content}";
                return null;
            }

            // The "as" cast turns a non-object body, such as a JSON array, into null instead of an
            // exception.
            var root = RestSharp.SimpleJson.DeserializeObject(response.Content) as IDictionary<string, object>;

            if (root == null)
            {
                erro = $"Falha ao obter documentos (página {pagina}, limit {limite}). Resposta em formato inesperado. Conteúdo: {response.Content}";
            }

            return root;
        }

        /// <summary>
        /// Lê o campo data da resposta. Quando a paginação não achou documentos, a API ainda devolve data: null e
        /// count: 0, o que significa que não tem documentos para a consulta, não que a resposta está no formato errado.
        /// </summary>
        private static IList<object> ObterDocumentosDaResposta(IDictionary<string, object> root)
        {
            // A null or non-array data field returns an empty list, which callers treat as "no
            // documents".
            if (root.TryGetValue("data", out var dataObj) && dataObj is IList<object> dataList)
            {
                return dataList;
            }

            return new List<object>();
        }

        /// <summary>
        /// Quantidade de documentos que a página anterior a página informada cobre.
        /// </summary>
        private static int DocumentosAntesDaPagina(int pagina)
        {
            // Page 1 gives 0, and page 4 gives (4 - 1) * 50 = 150.
            return (pagina - 1) * LimiteDeDocumentosPorPagina;
        }

        /// <summary>
        /// Indica se a própria resposta da pribeDex informa mais documentos depois da página atual.
        /// Quando o total não vem na resposta, a página cheia é a única forma de saber que pode haver outra página.
        /// </summary>
        private static bool ExisteProximaPagina(int pagina, int totalDePaginas, int documentosLidos, int totalDeDocumentos, int documentosNaPagina, int limiteDaPagina)
        {
            // The reported page total is checked first: page 2 of 5 has a next page.
            if (totalDePaginas > 0 && pagina < totalDePaginas)
            {
                return true;
            }

            // Then the document total: 180 read of 200 reported means another page.
            if (totalDeDocumentos > 0 && documentosLidos < totalDeDocumentos)
            {
                return true;
            }

            // Only when neither total is reported does a full page suggest more. With limit 50, a
            // 50-document page gives true and a 49-document page gives false; a limit of 0 or
            // missing falls back to 50.
            if (totalDePaginas == 0 && totalDeDocumentos == 0)
            {
                return documentosNaPagina >= (limiteDaPagina > 0 ? limiteDaPagina : LimiteDeDocumentosPorPagina);
            }

            // Totals are known and already reached, so paging ends.
            return false;
        }

        /// <summary>
        /// O documento devolvido pela pribeDex é um json de formato variável, então o id é lido direto do documento.
        /// </summary>
        private static string ObterIdDoDocumento(object documento)
        {
            // A document that is not a JSON object, or has no "id" key, yields null and is handled
            // as id-less.
            if (!(documento is IDictionary<string, object> propriedades) || !propriedades.TryGetValue("id", out var id))
            {
                return null;
            }

            return id?.ToString();
        }

        /// <summary>
        /// A documentação atual da Go4Unity descreve os parâmetros withRelations, page e limit, mas não descreve se o
        /// corpo da requisição aceita o campo filter junto com a paginação.
        ///
        /// Por isso os parâmetros de paginação ficam na URL de forma explícita, que é como o endpoint é citado na
        /// própria documentação, e sem o corpo da requisição, para manter o formato que a API já usa em produção.
        /// </summary>
        private RestRequest CriarRequisicaoDeDocumentos(int pagina, int limite)
        {
            // A GET with paging in the query string and no body, for example
            // documents?withRelations=true&page=2&limit=50.
            var restRequest = new RestRequest($"/partnerportalservice/api/documents", Method.GET);

            restRequest.AddHeader("token", _token);
            restRequest.AddHeader("x-api-key", _api_key);
            restRequest.AddHeader("Content-Type", "application/json");

            restRequest.AddParameter("withRelations", "true", ParameterType.QueryString);
            restRequest.AddParameter("page", pagina, ParameterType.QueryString);
            restRequest.AddParameter("limit", limite, ParameterType.QueryString);

            return restRequest;
        }

        /// <summary>
        /// Lê um campo inteiro do json, devolvendo 0 quando o campo não existe ou não é um número.
        /// </summary>
        private static int ObterInteiro(IDictionary<string, object> root, string campo)
        {
            // Parses the field's text: 3 gives 3, while a missing field, null or "3.5" all give 0.
            if (!root.TryGetValue(campo, out var valor) || !int.TryParse(valor?.ToString(), out var inteiro))
            {
                return 0;
            }

            return inteiro;
        }

        #endregion
    }
}
