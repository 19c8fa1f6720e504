/*
 * Sends electronic invoice documents, their events, cancellations, rejections and number
 * disablings to a cloud service over a REST client, then writes the outcome to the local record
 * and to the log. Most sync methods first replace the shared _listParaSincronizacao batch. They
 * then build one DadosParaSincronizacaoCloudNfe from the company's entity data and the stored XML
 * and add it, and SincronizarCloud serializes the whole batch to JSON and posts it with a client
 * built from the company settings. SincronizarDocumentoComEventos is the entry point for documents
 * and sends disabled, canceled and rejected ones to their own methods before the normal path.
 * Exceptions inside each try block are logged with message, inner exception and stack trace, then
 * stored as a WebClient status and message instead of being rethrown.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using FastReport.Utils.Json.Serialization;
using InvoiceOne.DI.ApiRest.Cloud;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using StringExtentions = TaxOne.Tipos.StringExtentions;

namespace InvoiceOne.DI.ApiRest.WebClient
{
    /// <summary>
    /// Keeps one pending batch in _listParaSincronizacao between building and sending, so an
    /// instance carries state from one step to the next within a sync call.
    /// </summary>
    public class SincronizadorCloudService
    {
        private readonly ILog _log = LogFactory.GetLog<ServicoAuxiliarDeComunicacao>();
        private readonly SettingService _settingService = new SettingService();
        public readonly AuxiliarParaSincronizadorCloud AuxiliarCloud = new AuxiliarParaSincronizadorCloud();
        /// <summary>
        /// Each batch-building method replaces this with a fresh instance, so the JSON sent by
        /// SincronizarCloud holds only the entry added in that call. Without the reset, entries
        /// from earlier calls on the same instance would be sent again.
        /// </summary>
        private ListaDadosParaSincronizacaoCloud _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();

        /// <summary>
        /// Looks up the WebClient event DTO for this event by its Id and hands it to the
        /// two-argument overload.
        /// </summary>
        public void SincronizarEventoComDocumento(EventProcessNfe eventProcess)
        {
            // Event types flagged by IgnoraSincronizacaoWebClient are skipped before any lookup.
            // The other overload repeats this check for callers that reach it directly.
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(eventProcess.EventTypeEnum))
            {
                return;
            }
            // FirstOrDefault yields null when no DTO matches the Id, and that value is passed on
            // unchanged as the only item of the Eventos list.
            var evento = AuxiliarCloud.ObterEventosWebClientPorIdEvento(new[] { eventProcess.Id }).FirstOrDefault();
            this.SincronizarEventoComDocumento(eventProcess, evento);
        }

        /// <summary>
        /// Downloads the DANFE bytes for the document's access key through a client built from the
        /// company settings; conteudo is forwarded as is.
        /// </summary>
        public byte[] ObterDanfePorDownload(Process process, string conteudo, SettingCompany setting)
        {
            return ObterApiParaCanhotoDigital(setting).ObterDanfePorDownload(conteudo, process.KeyNfe);
        }

        /// <summary>
        /// The order of the branches matters. A Disabled or SendDisabling status is checked first,
        /// then IsCanceled, then Rejected, and only the remaining documents take the normal path
        /// that sends the document XML with every event of its batch.
        /// </summary>
        public void SincronizarDocumentoComEventos(Process process)
        {
            // Disabling is rebuilt from the return XML stored in history and does not use the
            // batch list or the entity lookup.
            if (process.StatusIdEnum == ProcessStatusEnum.Disabled || process.StatusIdEnum == ProcessStatusEnum.SendDisabling)
            {
                SincronizarInutilizacaoDaNota(process);
                return;
            }
            _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();
            var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
            var entidade = AuxiliarCloud.ObterEntidadeById(setting.CompanyId);

            if (process.IsCanceled)
            {
                SincronizarEventoCancelamentoComDocumento(process);
                return;
            }
            if (process.StatusIdEnum == ProcessStatusEnum.Rejected)
            {
                SincronizarComRetornoSefazQuandoRejeitado(process);
                return;
            }
            try
            {
                var xml = AuxiliarCloud.ObterOXmlDoDocumento(process);
                // A single lookup yields both the status stored on success and the process type
                // sent in the payload.
                var (webClientEnum, tipoProcesso) = AuxiliarCloud.ObterWebClientEnumParaDocumento(process);
                var dados = new DadosParaSincronizacaoCloudNfe
                {
                    CNPJ = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF : entidade.CNPJ,
                    InscricaoEstadual = entidade.IE,
                    Chave = process.KeyNfe,
                    XmlNfe = xml,
                    TipoProcesso = tipoProcesso,
                    Eventos = AuxiliarCloud.ObterEventosWebClientPorBatchIdProcess(new[] { process.BatchId })
                };

                AddParaSinc(dados);

                // The access key identifies the document in the API call, and the success update
                // below runs only if this call returns without throwing.
                SincronizarCloud(setting, process.KeyNfe);

                var mensagem = $"Documento com BatchId: {process.BatchId} sincronizado com sucesso";
                AuxiliarCloud.AtualizarDocumento(process, setting, mensagem, (webClientEnum));
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar a nota para o ambiente WebClient. Erro: [{ex.Message}]\n  [{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                // If PendingDocumentWebClient reports the document as still pending it is marked
                // Erro; otherwise its current WebClient status is kept and only the message is
                // written.
                var status = AuxiliarCloud.PendingDocumentWebClient(process) ? StatusWebClientEnum.Erro : process.StatusWebClientIdEnum;
                AuxiliarCloud.AtualizarDocumento(process, setting, erroSincronizador, status);
            }
        }

        /// <summary>
        /// Reads the first serie, nNFIni, nNFFin and xJust elements found anywhere in the latest
        /// Disabled return XML of the batch, and forwards that XML to
        /// SincronizarInutilizacaoPelaNota.
        /// </summary>
        private void SincronizarInutilizacaoDaNota(Process process)
        {
            var retorno = ObterHistoricoDeRetorno(process.BatchId, ProcessStatusEnum.Disabled);
            // sem o XML de retorno: um ProcessHist vazio, sem série nem faixa (o XmlSerializer não serializa o ProcessHist sob o Mono)
            var xml = retorno?.XmlDeRetorno?.Length > 0 ? StringExtentions.UnZipStr(retorno.XmlDeRetorno) : "<ProcessHist />";

            var xmlObj = new XmlDocument();
            xmlObj.LoadXml(xml);
            // XmlNodeList's indexer returns null when no element matches, so a missing tag becomes
            // an empty string instead of an exception.
            var serie = xmlObj.GetElementsByTagName("serie")[0]?.InnerText ?? string.Empty;
            var numIni = xmlObj.GetElementsByTagName("nNFIni")[0]?.InnerText ?? string.Empty;
            var numFim = xmlObj.GetElementsByTagName("nNFFin")[0]?.InnerText ?? string.Empty;
            var xJust = xmlObj.GetElementsByTagName("xJust")[0]?.InnerText ?? string.Empty;
            var inut = new DisablingProcess()
            {
                CompanyId = process.CompanyId,
                ModelId = process.ModelId.To<int>(),
                Year = retorno.DateReturn.Year,
                SerieStr = serie,
                SerialFrom = numIni.To<int>(),
                SerialTo = numFim.To<int>(),
                Reason = xJust,
                StatusEnum = ProcessStatusEnum.Authorized
            };

            // The callee reads only CompanyId from inut, to choose the settings. What it sends is
            // the XML and the document's key.
            SincronizarInutilizacaoPelaNota(inut, xml, process);
        }

        /// <summary>
        /// Returns the newest history row by DateAdd for the batch that has the given status and a
        /// non-null return XML. When no row matches it returns a new ProcessHist, never null.
        /// </summary>
        private ProcessHist ObterHistoricoDeRetorno(long batchId, ProcessStatusEnum processStatusEnum)
        {
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(processHist, true, "T0")
            {
                Where =
                {
                    new QueryParam(processHist.Collumns[ProcessHist.FieldsName.BatchId], batchId),
                    new QueryParam(processHist.Collumns[ProcessHist.FieldsName.StatusId], processStatusEnum),
                    new QueryParam(processHist.Collumns[ProcessHist.FieldsName.XmlDeRetorno], eCondition.IsNotNull)
                }
            };
            var retorno = processHist.FillCollection<ProcessHist>(query);
            if (!retorno.Any())
            {
                return new ProcessHist();
            }
            return retorno.OrderByDescending(c => c.DateAdd).First();
        }

        /// <summary>
        /// Sends one event together with its parent document's XML. The parent is loaded by the
        /// event's ProcessBatchId, and the given DTO becomes the only item of Eventos.
        /// </summary>
        public void SincronizarEventoComDocumento(EventProcessNfe eventProcess, EventosWebClientDto evento)
        {
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(eventProcess.EventTypeEnum))
            {
                return;
            }
            _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();
            var documento = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");
            var setting = _settingService.GetSettingByCompanyId(documento.CompanyId);
            var entidade = AuxiliarCloud.ObterEntidadeById(setting.CompanyId);
            try
            {
                var xml = AuxiliarCloud.ObterOXmlDoDocumento(documento);
                // The event type Id, converted to a string, selects both the process type in the
                // payload and the status stored on success.
                var retorno = AuxiliarCloud.ObterWebClientComTipoProcessoParaEvento(eventProcess.EventTypeId.ToString());
                var dados = new DadosParaSincronizacaoCloudNfe
                {
                    CNPJ = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF : entidade.CNPJ,
                    InscricaoEstadual = entidade.IE,
                    Chave = documento.KeyNfe,
                    XmlNfe = xml,
                    TipoProcesso = retorno.TipoProcessoWebClient,
                    Eventos = new List<EventosWebClientDto>
                    {
                        evento
                    }
                };
               
                AddParaSinc(dados);

                SincronizarCloud(setting, documento.KeyNfe);

                var mensagem = $"Evento com lote: {eventProcess.BatchId} sincronizado com sucesso";
                AuxiliarCloud.AtualizarEventoProcess(eventProcess, setting, mensagem, retorno.StatusWebClientEnum);
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar a evento para o ambiente WebClient. Erro: [{ex.Message}]\n  [{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                // A failure here always stores Erro on the event record, unlike the document path,
                // which may keep the current status.
                AuxiliarCloud.AtualizarEventoProcess(eventProcess, setting, erroSincronizador, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Sends a disabling record. There is no document key, so the payload has no Chave or
        /// XmlNfe and carries the events recorded for this disabling's Id.
        /// </summary>
        public void SincronizarInutilizacao(DisablingProcess inutilizacao, List<EventosWebClientDto> listaEventos = null)
        {
            _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();
            var setting = _settingService.GetSettingByCompanyId(inutilizacao.CompanyId);
            var entidade = AuxiliarCloud.ObterEntidadeById(setting.CompanyId);
            try
            {
                // Fixed event type code, used only to look up the WebClient process type and the
                // status stored on success.
                const string tipoEvento = "110011";
                var retorno = AuxiliarCloud.ObterWebClientComTipoProcessoParaEvento(tipoEvento);
                var dados = new DadosParaSincronizacaoCloudNfe
                {
                    TipoProcesso = retorno.TipoProcessoWebClient,
                    CNPJ = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF : entidade.CNPJ,
                    InscricaoEstadual = entidade.IE,
                    Eventos = AuxiliarCloud.ObterEventoWebClientPorIdInutilizacao(inutilizacao.Id)
                };
                AddParaSinc(dados);
                // Takes the place of an access key in the API call. For example, serie "1" with
                // numbers 10 to 20 gives "1 - 10 - 20".
                var chaveAcesso = $"{inutilizacao.SerieStr} - {inutilizacao.SerialFrom} - {inutilizacao.SerialTo}";
                SincronizarCloud(setting, chaveAcesso);

                var mensagem = $"Inutilização com Id: {inutilizacao.Id} sincronizado com sucesso";
                AuxiliarCloud.AtualizarDisablingProcess(inutilizacao, setting, mensagem, retorno.StatusWebClientEnum);
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar a inutilização para o ambiente WebClient. Erro: [{ex.Message}]\n  [{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                AuxiliarCloud.AtualizarDisablingProcess(inutilizacao, setting, erroSincronizador, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Bypasses the JSON batch and posts the raw disabling XML through the events import call,
        /// keyed by the document's access key. The result goes on the document record, with
        /// SincronizadoInutilizacao on success and Erro on failure.
        /// </summary>
        public void SincronizarInutilizacaoPelaNota(DisablingProcess inutilizacao, string xml, Process process)
        {
            var setting = _settingService.GetSettingByCompanyId(inutilizacao.CompanyId);
            try
            {
                const string tipoEvento = "110011";
                var retorno = AuxiliarCloud.ObterWebClientComTipoProcessoParaEvento(tipoEvento);

                var api = ObterApiParaCanhotoDigital(setting);
                api.EnviarXmlParaImportacaoDeEventos(xml, process.KeyNfe);

                var mensagem = $"Inutilização do Documento com BatchId : {process.BatchId} sincronizada com sucesso";
                AuxiliarCloud.AtualizarDocumento(process, setting, mensagem, StatusWebClientEnum.SincronizadoInutilizacao);
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar a inutilização para o ambiente WebClient. Erro: [{ex.Message}]\n  [{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                AuxiliarCloud.AtualizarDocumento(process, setting, erroSincronizador, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Sends a canceled document as two parts: its XmlSefaz, unzipped, as the document body,
        /// and one event holding the XML stored for the Canceled status.
        /// </summary>
        public void SincronizarEventoCancelamentoComDocumento(Process process)
        {
            _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();
            var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
            var entidade = AuxiliarCloud.ObterEntidadeById(setting.CompanyId);

            try
            {
                // The result supplies both the event's Tipo and the payload's TipoProcesso, so the
                // two get the same value here.
                const string tipoEvento = "110111";
                var retorno = AuxiliarCloud.ObterWebClientComTipoProcessoParaEvento(tipoEvento);
                var xmlCancelamento = AuxiliarCloud.ObterXmlDoc(process, ProcessStatusEnum.Canceled);
                var evento = new EventosWebClientDto
                {
                    Tipo = retorno.TipoProcessoWebClient,
                    Xml = xmlCancelamento
                };

                var dados = new DadosParaSincronizacaoCloudNfe
                {
                    Chave = process.KeyNfe,
                    CNPJ = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF : entidade.CNPJ,
                    InscricaoEstadual = entidade.IE,
                    TipoProcesso = retorno.TipoProcessoWebClient,
                    XmlNfe = StringExtentions.UnZipStr(process.XmlSefaz),
                    Eventos = new List<EventosWebClientDto>
                    {
                        evento
                    }
                };
                AddParaSinc(dados);
                SincronizarCloud(setting, process.KeyNfe);

                var mensagem = "Documento de cancelamento sincronizado com sucesso";
                AuxiliarCloud.AtualizarDocumento(process, setting, mensagem, retorno.StatusWebClientEnum);
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar o cancelamento para o ambiente WebClient. Erro: [{ex.Message}]\n  [{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                AuxiliarCloud.AtualizarDocumento(process, setting, erroSincronizador, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Sends a rejected document with no events. The XML that was sent goes in XmlNfe and the
        /// rejection return XML goes in XmlRetorno, and success stores the fixed status
        /// SincronizadoRejeicao.
        /// </summary>
        public void SincronizarComRetornoSefazQuandoRejeitado(Process process)
        {
            _listParaSincronizacao = new ListaDadosParaSincronizacaoCloud();
            var setting = _settingService.GetSettingByCompanyId(process.CompanyId);
            var entidade = AuxiliarCloud.ObterEntidadeById(setting.CompanyId);

            try
            {
                var xmlEnvio = AuxiliarCloud.ObterXmlEnvio(process);
                var xmlRetorno = AuxiliarCloud.ObterXmlDoc(process, ProcessStatusEnum.Rejected);
                var dados = new DadosParaSincronizacaoCloudNfe
                {
                    Chave = process.KeyNfe,
                    CNPJ = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF : entidade.CNPJ,
                    InscricaoEstadual = entidade.IE,
                    TipoProcesso = "1",
                    XmlNfe = xmlEnvio,
                    XmlRetorno = xmlRetorno,
                    Eventos = new List<EventosWebClientDto>()
                };

                AddParaSinc(dados);
                SincronizarCloud(setting, process.KeyNfe);

                var mensagem = "Documento rejeitado sincronizado com sucesso";
                AuxiliarCloud.AtualizarDocumento(process, setting, mensagem, StatusWebClientEnum.SincronizadoRejeicao);
                AddLog(mensagem);
            }
            catch (Exception ex)
            {
                var erroSincronizador = $"Erro ao enviar a rejeição para o ambiente WebClient. Erro: [{ex.Message}]\n[{ex.InnerException}] [{ex.StackTrace}]";
                AddLog(erroSincronizador);
                AuxiliarCloud.AtualizarDocumento(process, setting, erroSincronizador, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Serializes the whole current batch and posts it keyed by chaveAcesso. Callers must reset
        /// and fill _listParaSincronizacao before calling, or the entries left from earlier calls
        /// are sent.
        /// </summary>
        private void SincronizarCloud(SettingCompany setting, string chaveAcesso)
        {
            var json = ObjectToJson();
            var api = ObterApiParaCanhotoDigital(setting);
            api.SincronizarDocumentoComWebClient(json, chaveAcesso);
        }

        private void AddParaSinc(DadosParaSincronizacaoCloudNfe dados)
        {
            _listParaSincronizacao.DadosParaSincronicao.Add(dados);
        }

        /// <summary>
        /// Creates a new client on each call from the company's URL, token and secret, so changed
        /// settings take effect on the next sync.
        /// </summary>
        private ApiRestCloudInvent ObterApiParaCanhotoDigital(SettingCompany setting)
        {
            return new ApiRestCloudInvent(setting.UrlApiCanhotoDigital, setting.TokenApiCanhotoDigital, setting.SecretApiCanhotoDigital);
        }

        /// <summary>
        /// Serializes the list wrapper with the JsonConverter from the imported FastReport JSON
        /// namespace.
        /// </summary>
        private String ObjectToJson()
        {
            return JsonConverter.Serialize(_listParaSincronizacao);
        }

        /// <summary>
        /// Successes and errors alike are logged at Info level.
        /// </summary>
        private void AddLog(string message)
        {
            _log.InfoFormat(message);
        }
    }
}
