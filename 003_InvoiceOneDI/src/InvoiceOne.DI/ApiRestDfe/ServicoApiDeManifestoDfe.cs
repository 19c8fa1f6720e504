/*
 * Exposes two API operations over received fiscal documents. RegistrarManifesto parses a JSON
 * request, validates it and sends a recipient manifest event for one stored document.
 * ConsultarManifesto reports a document's status and its latest manifest event. Both fill a
 * RetornoDeManifestoDfe step by step and answer with an HTTP code plus that object serialized to
 * JSON; ErroDaApiDeManifesto supplies its own HTTP code and any other exception becomes 500.
 * Registering runs in a fixed order: parse, check identification, map the event code, load the
 * document, validate, send the event, then reload the status.
 */
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using Nampula.DI;
using Nampula.DI.B1;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRestDfe
{
    /// <summary>
    /// Serviço da API de manifestação do destinatário do TaxPlus DF-e.
    /// Registra eventos (manifestações) firmados em documentos recebidos na SEFAZ
    /// a partir de uma requisição JSON do cliente.
    /// </summary>
    public class ServicoApiDeManifestoDfe
    {
        private const string MODELO_NFE = "55";
        private const string MODELO_CTE = "57";
        private const string MODELO_CTE_OS = "67";
        /// <summary>
        /// Counted after the characters in CARACTERES_INVALIDOS_DA_JUSTIFICATIVA are removed, so
        /// those characters never help reach the minimum.
        /// </summary>
        private const int MINIMO_DE_CARACTERES_DA_JUSTIFICATIVA = 15;
        private const string CARACTERES_INVALIDOS_DA_JUSTIFICATIVA = "><&'\"";
        /// <summary>
        /// Removed from both ends of the request body before parsing, since a leading byte order
        /// mark would break deserialization.
        /// </summary>
        private const char MARCA_DE_ORDEM_DE_BYTES = '\uFEFF';
        /// <summary>
        /// Sample body quoted in every parsing error message so the client sees the expected shape.
        /// </summary>
        private const string FORMATO_ESPERADO = "{ \"documentoId\": 0, \"chave\": \"\", \"evento\": 210200, \"justificativa\": \"\" }";

        private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ServicoApiDeManifestoDfe");
        /// <summary>
        /// The reception service and the three distribution services below are static, so one
        /// instance of each is shared by every ServicoApiDeManifestoDfe.
        /// </summary>
        private static readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        private static ServicoDistribuicaoDfeNfe _servicoDistribuicaoNfe;
        private static ServicoDistribuicaoDfeCte _servicoDistribuicaoCte;
        private static ServicoDistribuicaoDfeProvedorExterno _servicoDistribuicaoProvedorExterno;

        /// <summary>
        /// Events that ValidarModelo accepts only for MODELO_NFE documents; any other mapped event
        /// must be on a CT-e model.
        /// </summary>
        private static readonly DocReceivedEventEnum[] EventosDaNfe = new[] {
            DocReceivedEventEnum.CienciaDaOperacao,
            DocReceivedEventEnum.ConfirmacaoDaOperacao,
            DocReceivedEventEnum.DesconhecimentoDaOperacao,
            DocReceivedEventEnum.OperacaoNaoRealizada };

        /// <summary>
        /// Codes the client may send in evento, parsed from text with To&lt;int&gt;. It is read in
        /// both directions: ObterEvento looks up by code, ObterCodigoDoEventoNaSefaz turns a stored
        /// event back into its code, and its values also filter the history queried by
        /// ConsultarManifesto.
        /// </summary>
        private static readonly Dictionary<int, DocReceivedEventEnum> EventosPorCodigoDaSefaz = new Dictionary<int, DocReceivedEventEnum> {
            { "210210".To<int>(),  DocReceivedEventEnum.CienciaDaOperacao},
            { "210200".To<int>(),  DocReceivedEventEnum.ConfirmacaoDaOperacao},
            { "210220".To<int>(),  DocReceivedEventEnum.DesconhecimentoDaOperacao},
            { "210240".To<int>(),  DocReceivedEventEnum.OperacaoNaoRealizada},
            { "610110".To<int>(),  DocReceivedEventEnum.DesacordoDoCte} };

        /// <summary>
        /// Only these events go through the justification checks; for the others the justificativa
        /// field is ignored during validation.
        /// </summary>
        private static readonly DocReceivedEventEnum[] EventosComJustificativa = new[] {
            DocReceivedEventEnum.OperacaoNaoRealizada,
            DocReceivedEventEnum.DesacordoDoCte };

        /// <summary>
        /// Statuses that count as already imported when the company's receipt setting blocks events
        /// for imported documents.
        /// </summary>
        private static readonly DocReceivedStatusEnum[] StatusDeDocumentoImportado = new[] {
            DocReceivedStatusEnum.Imported,
            DocReceivedStatusEnum.DraftImported };

        /// <summary>
        /// Used both to parse the request body and to serialize every response.
        /// </summary>
        private readonly JavaScriptSerializer _jsonSerializer = new JavaScriptSerializer();

        /// <summary>
        /// Registra o manifesto do destinatário (evento) de um documento recebido
        /// na SEFAZ com base nos dados de uma requisição JSON do cliente.
        /// </summary>
        public ResultadoDaApiDeManifesto RegistrarManifesto(string json)
        {
            // Starts empty with HTTP 200 and is filled as each step succeeds, so an error response
            // still echoes whatever was known before the failure.
            var retorno = new RetornoDeManifestoDfe();
            var codigoHttp = 200;

            try
            {
                var manifesto = DesserializarManifesto(json);

                // Echoes the request values before any validation, so even a rejected request
                // returns the id, key and event it was sent with.
                retorno.DocumentoId = manifesto.documentoId;
                retorno.Chave = string.IsNullOrEmpty(manifesto.chave) ? string.Empty : manifesto.chave;
                retorno.Evento = manifesto.evento;

                // The event is resolved before the document is loaded, so an unsupported event
                // code is reported even when the document does not exist.
                ValidarIdentificacaoDoDocumento(manifesto);

                var evento = ObterEvento(manifesto.evento);
                retorno.DescricaoDoEvento = ObterDescricaoDoEvento(evento);

                var doc = ObterDocumento(manifesto);
                // Replaces the echoed values with the stored ones; a request that gave only the
                // key gets the document id back, and vice versa.
                retorno.DocumentoId = doc.Id;
                retorno.Chave = doc.KeyNfe;

                // All three validations run before RegistrarEvento, so a failing check leaves
                // nothing sent for the document.
                ValidarModelo(doc, evento);
                ValidarJustificativa(manifesto.justificativa, evento);
                ValidarBloqueioDeEventoParaDocumentoImportado(doc);

                Log.Info($"Registrando o evento [{retorno.Evento} - {retorno.DescricaoDoEvento}] do documento [{doc.Id}] - [{doc.KeyNfe}] pela API.");

                var retornoDoEvento = RegistrarEvento(doc, evento, manifesto.justificativa);

                retorno.Mensagem = retornoDoEvento.xMotivo;
                retorno.CodigoDoRetorno = retornoDoEvento.cStat;
                retorno.Protocolo = retornoDoEvento.Protocolo;

                // The document is reloaded because sending the event can change its status.
                AtualizarSituacaoDoDocumento(retorno, doc.Id);

                // The HTTP code comes from the event result: 422 when Sucesso is false, 202 when
                // the document is left awaiting the manifest return, otherwise 200.
                codigoHttp = ObterCodigoHttpDoEvento(retornoDoEvento);
                // Must run after AtualizarSituacaoDoDocumento, because the explanation it appends
                // quotes retorno.Status.
                ExplicarEventoRegistradoSemVinculo(retorno, retornoDoEvento);
            }
            catch (ErroDaApiDeManifesto ex)
            {
                // Validation and lookup errors carry their own HTTP code, such as bad request, not
                // found or conflict.
                Log.Error($"Manifesto recusado pela API.\n{ex.Message}", ex);
                codigoHttp = ex.CodigoHttp;
                retorno.Mensagem = ex.Message;
            }
            catch (Exception ex)
            {
                Log.Error($"Erro ao registrar o manifesto pela API.\n{ex.Message}", ex);
                // Any other failure, including ones raised while sending the event, is answered as
                // 500 with the exception message.
                codigoHttp = 500;
                retorno.Mensagem = ex.Message;
            }

            return new ResultadoDaApiDeManifesto { CodigoHttp = codigoHttp, Json = _jsonSerializer.Serialize(retorno) };
        }

        /// <summary>
        /// Consulta o status de um documento e o último manifesto registrado para ele.
        /// </summary>
        public ResultadoDaApiDeManifesto ConsultarManifesto(int documentoId, string chave)
        {
            var retorno = new RetornoDeManifestoDfe();
            var codigoHttp = 200;

        try
            {
                // Wraps the query parameters in a ManifestoDfe so the same identification check
                // and document lookup used for registration apply here.
                var manifesto = new ManifestoDfe { documentoId = documentoId, chave = chave };

                retorno.DocumentoId = documentoId;
                retorno.Chave = string.IsNullOrEmpty(chave) ? string.Empty : chave;

                ValidarIdentificacaoDoDocumento(manifesto);

                var doc = ObterDocumento(manifesto);
                retorno.DocumentoId = doc.Id;
                retorno.Chave = doc.KeyNfe;

                retorno.StatusId = doc.StatusId;
                retorno.Status = ObterDescricaoDoStatus(doc.StatusEnum);

                // When the document has no manifest history, Evento keeps its default value and
                // only the message explains it.
                PreencherUltimoManifesto(retorno, doc);
            }
            catch (ErroDaApiDeManifesto ex)
            {
                Log.Error($"Consulta de manifesto recusada pela API.\n{ex.Message}", ex);
                codigoHttp = ex.CodigoHttp;
                retorno.Mensagem = ex.Message;
            }
            catch (Exception ex)
            {
                Log.Error($"Erro ao consultar o manifesto pela API.\n{ex.Message}", ex);
                codigoHttp = 500;
                retorno.Mensagem = ex.Message;
            }

            return new ResultadoDaApiDeManifesto { CodigoHttp = codigoHttp, Json = _jsonSerializer.Serialize(retorno) };
        }

        /// <summary>
        /// Copies the latest manifest event of the document into the response, converting the
        /// stored event back to its code and formatting its date as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        private void PreencherUltimoManifesto(RetornoDeManifestoDfe retorno, DocReceived doc)
        {
            var ultimoHistorico = ObterUltimoHistoricoDeManifesto(doc.Id);
            if (ultimoHistorico == null)
            {
                retorno.Mensagem = "Nenhum manifesto registrado para este documento.";
                return;
            }

            retorno.Evento = ObterCodigoDoEventoNaSefaz(ultimoHistorico.EventIdEnum);
            retorno.DescricaoDoEvento = ObterDescricaoDoEvento(ultimoHistorico.EventIdEnum);
            retorno.DataDoEvento = ultimoHistorico.DateAdd.ToString("yyyy-MM-dd HH:mm:ss");
            retorno.Protocolo = ultimoHistorico.ProtocoloEvento;
            retorno.Mensagem = ultimoHistorico.Hist;
        }

        private DocReceivedEventHist ObterUltimoHistoricoDeManifesto(int docReceivedId)
        {
            // Builds the IN filter from every event in EventosPorCodigoDaSefaz, converted with
            // To<int>, so other events in the history table are left out.
            var eventosDeManifesto = EventosPorCodigoDaSefaz.Values.Select(c => c.To<int>()).ToArray();

            var tabela = DBInvOne.CreateObject<DocReceivedEventHist>();
            var query = new TableQuery(tabela, false);
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], docReceivedId));
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.EventId], eCondition.In, eventosDeManifesto));
            query.OrderBy.Add(new OrderBy(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.DateAdd])));

            var historicos = tabela.FillCollection<DocReceivedEventHist>(query, null);

            // Takes the last row by the DateAdd ordering above, or null when the document has no
            // manifest history.
            return historicos.LastOrDefault();
        }

        /// <summary>
        /// Reverse lookup of EventosPorCodigoDaSefaz; for example DesacordoDoCte gives 610110, and
        /// an event not in the map gives 0, the default for int.
        /// </summary>
        private int ObterCodigoDoEventoNaSefaz(DocReceivedEventEnum evento)
        {
            return EventosPorCodigoDaSefaz
                .Where(c => c.Value == evento)
                .Select(c => c.Key)
                .FirstOrDefault();
        }

        /// <summary>
        /// Rejects the common malformed bodies with specific messages before handing the text to
        /// the deserializer.
        /// </summary>
        private ManifestoDfe DesserializarManifesto(string json)
        {
            // A null body becomes empty; otherwise whitespace and then byte order marks are
            // stripped from both ends.
            json = string.IsNullOrEmpty(json) ? string.Empty : json.Trim().Trim(MARCA_DE_ORDEM_DE_BYTES);

            if (string.IsNullOrEmpty(json))
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"Corpo da requisição vazio. Informe o manifesto no formato {FORMATO_ESPERADO}.");
            }

            // Any occurrence of this field name, in any letter case, rejects the body, because
            // this API takes the manifest itself as the body rather than wrapped in that field.
            if (json.IndexOf("ArquivoJason", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    "Esta API recebe o JSON diretamente no corpo da requisição, sem o campo [ArquivoJason]. " +
                    $"Informe o manifesto no formato {FORMATO_ESPERADO}.");
            }

            // Checked on the trimmed text so a JSON array gets a clear message instead of a
            // deserialization error.
            if (json.StartsWith("["))
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"Envie um manifesto por requisição, sem lista. Informe o manifesto no formato {FORMATO_ESPERADO}.");
            }

            try
            {
                var manifesto = _jsonSerializer.Deserialize<ManifestoDfe>(json);

                if (manifesto == null)
                {
                    throw ErroDaApiDeManifesto.RequisicaoInvalida(
                        $"Manifesto não informado. Informe o manifesto no formato {FORMATO_ESPERADO}.");
                }

                return manifesto;
            }
            catch (Exception ex) when (!(ex is ErroDaApiDeManifesto))
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"JSON inválido. Informe o manifesto no formato {FORMATO_ESPERADO}. Erro: {ex.Message}");
            }
        }

        /// <summary>
        /// Maps the result of the event to the HTTP status returned by RegistrarManifesto.
        /// </summary>
        private int ObterCodigoHttpDoEvento(RetornoDoEventoDoDfe retornoDoEvento)
        {
            if (retornoDoEvento.Sucesso == false)
            {
                return 422;
            }

            return retornoDoEvento.StatusEnum == DocReceivedStatusEnum.AwaitingReturnManifest ? 202 : 200;
        }

        private void ExplicarEventoRegistradoSemVinculo(RetornoDeManifestoDfe retorno, RetornoDoEventoDoDfe retornoDoEvento)
        {
            // Only return code 136 gets the extra explanation; provider results are built with
            // code 0 and never get it.
            if (retornoDoEvento.cStat != 136)
            {
                return;
            }

            // The protocol phrase is added only when a protocol was returned.
            var protocolo = string.IsNullOrEmpty(retorno.Protocolo) ? string.Empty : $" sob o protocolo [{retorno.Protocolo}]";

            retorno.Mensagem += ". O evento foi registrado na Sefaz" + protocolo + ", mas sem vínculo com a NF-e, e por isso o " +
                $"documento permanece como [{retorno.Status}] no TaxPlus DF-e. O manifesto é reenviado quando a NF-e passar a " +
                "constar na base da Sefaz.";
        }

        /// <summary>
        /// Reloads the document by id after the event; when it is no longer found, StatusId and
        /// Status stay unset.
        /// </summary>
        private void AtualizarSituacaoDoDocumento(RetornoDeManifestoDfe retorno, int docReceivedId)
        {
            var doc = ObterDocumentoPorId(docReceivedId);
            if (doc == null)
            {
                return;
            }

            retorno.StatusId = doc.StatusId;
            retorno.Status = ObterDescricaoDoStatus(doc.StatusEnum);
        }

        private DocReceivedEventEnum ObterEvento(int codigoDoEventoNaSefaz)
        {
            // A missing evento deserializes as 0, so zero and negative values are reported as not
            // informed rather than as unsupported.
            if (codigoDoEventoNaSefaz <= 0)
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"Evento do manifesto não informado. Eventos permitidos: {ObterEventosPermitidos()}.");
            }

            if (!EventosPorCodigoDaSefaz.TryGetValue(codigoDoEventoNaSefaz, out var evento))
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"O evento [{codigoDoEventoNaSefaz}] não é atendido pela API de manifestos. Eventos permitidos: {ObterEventosPermitidos()}.");
            }

            return evento;
        }

        /// <summary>
        /// Lists every supported code with its description, for example "210200 - " followed by
        /// that event's description, in the order the dictionary enumerates them.
        /// </summary>
        private string ObterEventosPermitidos()
        {
            var eventos = EventosPorCodigoDaSefaz.Select(c => $"{c.Key} - {ObterDescricaoDoEvento(c.Value)}");

            return string.Join(", ", eventos);
        }

        /// <summary>
        /// Passes when either the id is positive or the key is non-empty; only when both are absent
        /// is the request rejected.
        /// </summary>
        private void ValidarIdentificacaoDoDocumento(ManifestoDfe manifesto)
        {
            if (manifesto.documentoId > 0 || !string.IsNullOrEmpty(manifesto.chave))
            {
                return;
            }

            throw ErroDaApiDeManifesto.RequisicaoInvalida(
                "Id do documento no TaxPlus DF-e ou chave de acesso do documento deve ser informado.");
        }

        /// <summary>
        /// A positive id takes precedence and the key is then only cross-checked,
        /// case-insensitively; without an id the document is looked up by the trimmed key.
        /// </summary>
        private DocReceived ObterDocumento(ManifestoDfe manifesto)
        {
            var chave = string.IsNullOrEmpty(manifesto.chave) ? string.Empty : manifesto.chave.Trim();

            if (manifesto.documentoId <= 0)
            {
                return ObterDocumentoPorChave(chave);
            }

            var doc = ObterDocumentoPorId(manifesto.documentoId);

            if (doc == null)
            {
                throw ErroDaApiDeManifesto.NaoEncontrado(
                    $"Não encontrado documento com o id [{manifesto.documentoId}] no TaxPlus DF-e.");
            }

            if (!string.IsNullOrEmpty(chave) && !string.Equals(doc.KeyNfe, chave, StringComparison.InvariantCultureIgnoreCase))
            {
                throw ErroDaApiDeManifesto.Conflito(
                    $"A chave de acesso [{chave}] não corresponde ao documento [{manifesto.documentoId}] do TaxPlus DF-e.");
            }

            return doc;
        }

        /// <summary>
        /// Returns the first document ObterDocumentos gives for the id, or null when it gives none.
        /// </summary>
        private DocReceived ObterDocumentoPorId(int docReceivedId)
        {
            return _servicoDeRecebimento.ObterDocumentos(new[] { docReceivedId }).FirstOrDefault();
        }

        /// <summary>
        /// The key must match exactly one document: none raises not found, and more than one raises
        /// a conflict asking the client to send the id instead.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(string chave)
        {
            var tabela = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(tabela, false);
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceived.FieldsName.KeyNfe], chave));

            var docs = tabela.FillCollection<DocReceived>(query, null).ToList();

            if (docs.Any() == false)
            {
                throw ErroDaApiDeManifesto.NaoEncontrado(
                    $"Não encontrado documento com a chave de acesso [{chave}] no TaxPlus DF-e.");
            }

            if (docs.Count > 1)
            {
                throw ErroDaApiDeManifesto.Conflito(
                    $"Foram encontrados {docs.Count} documentos com a chave de acesso [{chave}] no TaxPlus DF-e. " +
                    $"Informe o id do documento.");
            }

            return docs.First();
        }

        /// <summary>
        /// NF-e events require MODELO_NFE; every other mapped event, which leaves only
        /// DesacordoDoCte, requires MODELO_CTE or MODELO_CTE_OS.
        /// </summary>
        private void ValidarModelo(DocReceived doc, DocReceivedEventEnum evento)
        {
            if (EventosDaNfe.Contains(evento))
            {
                if (doc.Modelo != MODELO_NFE)
                {
                    throw ErroDaApiDeManifesto.Conflito(
                        $"O documento [{doc.Id}] é do modelo [{doc.Modelo}]. " +
                        $"O evento [{ObterDescricaoDoEvento(evento)}] é permitido somente para a NF-e (modelo {MODELO_NFE}).");
                }

                return;
            }

            if (doc.Modelo != MODELO_CTE && doc.Modelo != MODELO_CTE_OS)
            {
                throw ErroDaApiDeManifesto.Conflito(
                    $"O documento [{doc.Id}] é do modelo [{doc.Modelo}]. " +
                    $"O evento [{ObterDescricaoDoEvento(evento)}] é permitido somente para o CT-e (modelos {MODELO_CTE} e {MODELO_CTE_OS}).");
            }
        }

        /// <summary>
        /// Runs only for events in EventosComJustificativa. The text is trimmed, rejected if empty,
        /// then counted without the invalid characters; for example a 16-character text containing
        /// two of them counts 14 and is rejected.
        /// </summary>
        private void ValidarJustificativa(string justificativa, DocReceivedEventEnum evento)
        {
            if (EventosComJustificativa.Contains(evento) == false)
            {
                return;
            }

            justificativa = string.IsNullOrEmpty(justificativa) ? string.Empty : justificativa.Trim();

            if (string.IsNullOrEmpty(justificativa))
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"Deve ser informada uma justificativa para o evento [{ObterDescricaoDoEvento(evento)}].");
            }

            var justificativaSemCaracteresInvalidos = justificativa.RemoveCharacter(CARACTERES_INVALIDOS_DA_JUSTIFICATIVA, String.Empty);

            if (justificativaSemCaracteresInvalidos.Length < MINIMO_DE_CARACTERES_DA_JUSTIFICATIVA)
            {
                throw ErroDaApiDeManifesto.RequisicaoInvalida(
                    $"Deve ser informada uma justificativa com a quantidade mínima de {MINIMO_DE_CARACTERES_DA_JUSTIFICATIVA} caracteres válidos.");
            }
        }

        /// <summary>
        /// Blocks the event only when the company has a receipt setting, that setting enables the
        /// block, and the document status is Imported or DraftImported; any missing piece lets the
        /// event through.
        /// </summary>
        private void ValidarBloqueioDeEventoParaDocumentoImportado(DocReceived doc)
        {
            var configuracaoRecebimento = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId, null);
            if (configuracaoRecebimento == null || configuracaoRecebimento.BloquearEnvioDeEventosParaImportados == false)
            {
                return;
            }

            var foiImportado = StatusDeDocumentoImportado.Contains(doc.StatusEnum);
            if (foiImportado == false)
            {
                return;
            }

            throw ErroDaApiDeManifesto.Conflito(
                $"O documento [{doc.Id}] já foi importado e a configuração de recebimento da empresa [{doc.CompanyId}] " +
                "bloqueia o envio de eventos para documentos importados.");
        }

        /// <summary>
        /// DesacordoDoCte always goes to the CT-e service, even when the external provider is
        /// enabled; the other events go to the external provider when the general setting enables
        /// it, otherwise to the matching NF-e service call.
        /// </summary>
        private RetornoDoEventoDoDfe RegistrarEvento(DocReceived doc, DocReceivedEventEnum evento, string justificativa)
        {
            if (evento == DocReceivedEventEnum.DesacordoDoCte)
            {
                return ServicoDistribuicaoCte.RegistrarDesacordoCte(doc.Id, justificativa);
            }

            if (GeneralSetting.GetSettingCurrent().HabilitarProvedorExterno)
            {
                return RegistrarEventoPeloProvedorExterno(doc, evento);
            }

            // Only OperacaoNaoRealizada passes the justification to the NF-e service; the other
            // NF-e events send only the document id.
            return evento == DocReceivedEventEnum.CienciaDaOperacao
                ? ServicoDistribuicaoNfe.CienciaDaEmissao(doc.Id)
                : evento == DocReceivedEventEnum.ConfirmacaoDaOperacao
                    ? ServicoDistribuicaoNfe.ConfirmacaoDaOperacao(doc.Id)
                    : evento == DocReceivedEventEnum.DesconhecimentoDaOperacao
                        ? ServicoDistribuicaoNfe.DesconhecimentoDaOperacao(doc.Id)
                        : evento == DocReceivedEventEnum.OperacaoNaoRealizada
                            ? ServicoDistribuicaoNfe.OperacaoNaoRealizada(doc.Id, justificativa)
                            : throw ErroDaApiDeManifesto.RequisicaoInvalida(
                                $"O evento [{ObterDescricaoDoEvento(evento)}] não é atendido pela API de manifestos.");
        }

        /// <summary>
        /// After transmitting, the outcome is read back from the stored data: the reloaded
        /// document's status decides success, and the latest history row of this event supplies the
        /// message and protocol.
        /// </summary>
        private RetornoDoEventoDoDfe RegistrarEventoPeloProvedorExterno(DocReceived doc, DocReceivedEventEnum evento)
        {
            ValidarConfiguracaoDoProvedorExterno(doc);

            ServicoDistribuicaoProvedorExterno.TransmitirManifesto(doc, evento);

            // Falls back to the document already in hand if the reload finds nothing.
            var docAtualizado = ObterDocumentoPorId(doc.Id) ?? doc;
            var ultimoHistorico = ObterUltimoHistoricoDoEvento(doc.Id, evento);
            var descricao = ultimoHistorico == null ? string.Empty : ultimoHistorico.Hist;
            var protocolo = ultimoHistorico == null ? string.Empty : ultimoHistorico.ProtocoloEvento;

            // A document awaiting the manifest return counts as success, so the caller answers
            // 202.
            if (docAtualizado.StatusEnum == DocReceivedStatusEnum.AwaitingReturnManifest)
                return RetornoDoEventoDoDfe.Criar(evento, docAtualizado.StatusEnum, true, 0, descricao, protocolo);

            // The provider service's error status for this event counts as a refused event,
            // answered with 422 through Sucesso being false.
            if (docAtualizado.StatusEnum == ServicoDistribuicaoDfeProvedorExterno.StatusDeErroPorEvento[evento])
                return RetornoDoEventoDoDfe.Criar(evento, docAtualizado.StatusEnum, false, 0, descricao, protocolo);

            // Any other resulting status becomes a plain exception, which RegistrarManifesto
            // answers as 500.
            throw new Exception(string.IsNullOrEmpty(descricao)
                ? "Não foi possível transmitir o manifesto ao provedor externo."
                : descricao);
        }

        /// <summary>
        /// Chooses the test URL when the company enables the provider test mode, otherwise the
        /// production URL; a missing setting or a blank URL is reported as a conflict before
        /// anything is transmitted.
        /// </summary>
        private void ValidarConfiguracaoDoProvedorExterno(DocReceived doc)
        {
            var configuracaoRecebimento = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId, null);
            if (configuracaoRecebimento == null)
            {
                throw ErroDaApiDeManifesto.Conflito(
                    $"Não encontrada a configuração de recebimento da empresa [{doc.CompanyId}].");
            }

            var homologacao = configuracaoRecebimento.HabilitarProvedorExternoTeste;
            var url = homologacao
                ? configuracaoRecebimento.UrlDeTesteDoProvedorExterno
                : configuracaoRecebimento.UrlDeProducaoDoProvedorExterno;

            if (!string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            throw ErroDaApiDeManifesto.Conflito(
                $"O provedor externo está habilitado nos parâmetros gerais, mas a URL " +
                $"{(homologacao ? "de teste" : "de produção")} não está configurada para a empresa [{doc.CompanyId}]. " +
                $"Configure a URL do provedor na configuração de recebimento da empresa ou desabilite o provedor externo.");
        }

        /// <summary>
        /// Same query as ObterUltimoHistoricoDeManifesto but limited to one event, so the row read
        /// after transmission belongs to the event just sent.
        /// </summary>
        private DocReceivedEventHist ObterUltimoHistoricoDoEvento(int docReceivedId, DocReceivedEventEnum evento)
        {
            var tabela = DBInvOne.CreateObject<DocReceivedEventHist>();
            var query = new TableQuery(tabela, false);
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], docReceivedId));
            query.Where.Add(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.EventId], evento));
            query.OrderBy.Add(new OrderBy(new QueryParam(tabela.Collumns[DocReceivedEventHist.FieldsName.DateAdd])));

            var historicos = tabela.FillCollection<DocReceivedEventHist>(query, null);

            return historicos.LastOrDefault();
        }

        /// <summary>
        /// Reads every DocReceivedEvent row on each call and matches by ID, falling back to the
        /// enum name when no row matches.
        /// </summary>
        private string ObterDescricaoDoEvento(DocReceivedEventEnum evento)
        {
            var descricao = DBInvOne.GetAll<DocReceivedEvent>().FirstOrDefault(c => c.ID == evento);
            return descricao == null ? evento.ToString() : descricao.Description;
        }

        /// <summary>
        /// Works like ObterDescricaoDoEvento but over DocReceivedStatus rows, falling back to the
        /// status enum name.
        /// </summary>
        private string ObterDescricaoDoStatus(DocReceivedStatusEnum status)
        {
            var descricao = DBInvOne.GetAll<DocReceivedStatus>().FirstOrDefault(c => c.ID == status);
            return descricao == null ? status.ToString() : descricao.Description;
        }

        /// <summary>
        /// Each distribution service is created on first use and kept in its static field, so later
        /// calls from any instance reuse it.
        /// </summary>
        private ServicoDistribuicaoDfeNfe ServicoDistribuicaoNfe => _servicoDistribuicaoNfe ?? (_servicoDistribuicaoNfe = new ServicoDistribuicaoDfeNfe());

        private ServicoDistribuicaoDfeCte ServicoDistribuicaoCte => _servicoDistribuicaoCte ?? (_servicoDistribuicaoCte = new ServicoDistribuicaoDfeCte());

        private ServicoDistribuicaoDfeProvedorExterno ServicoDistribuicaoProvedorExterno => _servicoDistribuicaoProvedorExterno ?? (_servicoDistribuicaoProvedorExterno = new ServicoDistribuicaoDfeProvedorExterno());
    }
}
