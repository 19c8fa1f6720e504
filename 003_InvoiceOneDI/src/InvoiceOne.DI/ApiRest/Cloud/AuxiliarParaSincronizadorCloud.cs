/*
 * Reads and updates the state used to sync invoice processes, disabling processes and invoice
 * events with a web client. It loads zipped XML from process history rows and returns it unzipped,
 * picking the row by status and date. It turns event history rows into type-plus-XML pairs, and
 * maps document statuses and event type codes to web-client sync statuses. The update methods
 * re-read the entity, set its web-client status, save it, and add a history row stamped with the
 * time, the machine and the connection user. Requests are carried by the DTO classes at the end of
 * the file.
 */
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest.Cloud
{
#pragma warning disable IDE1006 // Estilos de Nomenclatura
    public class AuxiliarParaSincronizadorCloud
#pragma warning restore IDE1006 // Estilos de Nomenclatura
    {
        /// <summary>
        /// Gets the history rows that match both the batch and the given status; if there are none,
        /// it returns an empty string. For Canceled it takes the first row whose XmlProcEvento is
        /// non-empty and returns an empty string if no row has one. For every other status it takes
        /// the newest row by DateAdd and unzips its XmlDeRetorno.
        /// </summary>
        public string ObterXmlDoc(Process process, ProcessStatusEnum statusEnum)
        {
            var processNoEncoding = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(processNoEncoding);
            query.Where.Add(new QueryParam(processNoEncoding.Collumns[ProcessHist.FieldsName.BatchId], process.BatchId));
            query.Where.Add(new QueryParam(processNoEncoding.Collumns[ProcessHist.FieldsName.StatusId], statusEnum));

            List<ProcessHist> histProcess = processNoEncoding.FillCollection<ProcessHist>(query);
            if (!histProcess.Any()) { return string.Empty; }
            if (statusEnum == ProcessStatusEnum.Canceled)
            {
                var histCancelavo = histProcess.FirstOrDefault(x => x.XmlProcEvento.Length > 0);
                return histCancelavo?.XmlProcEvento.UnZipStr() ?? string.Empty;
            }
            return histProcess.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();
        }
        /// <summary>
        /// Gets all history rows for the batch, whatever their status, and returns the newest
        /// non-null, non-empty XmlDeEnvio, unzipped. It returns an empty string when no row
        /// qualifies.
        /// </summary>
        public string ObterXmlEnvio(Process process)
        {
            var processNoEncoding = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(processNoEncoding);
            query.Where.Add(new QueryParam(processNoEncoding.Collumns[ProcessHist.FieldsName.BatchId], process.BatchId));
            List<ProcessHist> histProcess = processNoEncoding.FillCollection<ProcessHist>(query);
            if (!histProcess.Any()) { return string.Empty; }
            return histProcess.Where(h => h.XmlDeEnvio != null && h.XmlDeEnvio.Length > 0).OrderByDescending(h => h.DateAdd).FirstOrDefault()?.XmlDeEnvio.UnZipStr() ?? string.Empty;
        }
        /// <summary>
        /// The process is re-read with GetByKey before its web-client status is set and saved. Then
        /// a ProcessHist row with the same status and message is added under the process's BatchId,
        /// so the history keeps a trail of each status change.
        /// </summary>
        public void AtualizarDocumento(Process process, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var hist = DBInvOne.CreateObject<ProcessHist>();
            process.GetByKey();
            hist.BatchId = process.BatchId;
            hist.StatusWebClientIdEnum = statusWebClientEnum;
            hist.Hist = mensagem;

            process.StatusWebClientIdEnum = statusWebClientEnum;
            process.Update();
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.EnviromentId = setting.EnviromentId;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();
        }
        /// <summary>
        /// Works like AtualizarDocumento for a disabling process. The history row's BatchId takes
        /// the disabling process Id, because this entity has no batch of its own here.
        /// </summary>
        public void AtualizarDisablingProcess(DisablingProcess processInutilizacao, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var hist = DBInvOne.CreateObject<DisablingProcessHist>();
            processInutilizacao.GetByKey();
            hist.BatchId = processInutilizacao.Id;
            hist.StatusWebClientIdEnum = statusWebClientEnum;
            hist.Hist = mensagem;

            processInutilizacao.StatusWebClientIdEnum = statusWebClientEnum;
            processInutilizacao.Update();
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.EnviromentId = setting.EnviromentId;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();
        }

        /// <summary>
        /// The history row is linked to the event by EventId and also carries the event's BatchId,
        /// so it can be found by either key; ObterEventosWebClientPorBatchIdProcess looks rows up
        /// by batch.
        /// </summary>
        public void AtualizarEventoProcess(EventProcessNfe process, SettingCompany setting, string mensagem, StatusWebClientEnum statusWebClientEnum)
        {
            var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            process.GetByKey();
            hist.StatusWebClientIdEnum = statusWebClientEnum;
            hist.Hist = mensagem;

            process.StatusWebClientIdEnum = statusWebClientEnum;
            process.Update();
            hist.EventId = process.Id;
            hist.BatchId = process.BatchId;
            hist.EnviromentId = setting.EnviromentId;
            hist.DateAdd = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();
        }
        /// <summary>
        /// True only for Nenhum or Erro, the two states from which a document is sent again.
        /// </summary>
        public bool ReprocessWebClient(Process process)
            => process.StatusWebClientIdEnum == StatusWebClientEnum.Nenhum ||
                    process.StatusWebClientIdEnum == StatusWebClientEnum.Erro;

        /// <summary>
        /// True for the eight Pendente states listed; any other state, including Nenhum and Erro,
        /// returns false.
        /// </summary>
        public bool PendingDocumentWebClient(Process process)
            => process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteCancelamento ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteInutilizacao ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteCartaDeCorrecao ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteAutorizacao ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteInsucessoEntrega ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteEconf ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteProrrogacao ||
                        process.StatusWebClientIdEnum == StatusWebClientEnum.PendenteAtorInteressado;

        /// <summary>
        /// Authorized and any unlisted status use the XML stored on the process itself. Canceled,
        /// Disabled and Rejected read the history through ObterXmlDoc with the same status, which
        /// returns an empty string when no matching row exists.
        /// </summary>
        public string ObterOXmlDoDocumento(Process process)
        {
            switch (process.StatusIdEnum)
            {
                case ProcessStatusEnum.Authorized:
                    return process.XmlSefaz.UnZipStr();
                case ProcessStatusEnum.Canceled:
                    return ObterXmlDoc(process, ProcessStatusEnum.Canceled);
                case ProcessStatusEnum.Disabled:
                    return ObterXmlDoc(process, ProcessStatusEnum.Disabled);
                case ProcessStatusEnum.Rejected:
                    return ObterXmlDoc(process, ProcessStatusEnum.Rejected);
                default:
                    return process.XmlSefaz.UnZipStr();
            }
        }
        public List<EventosWebClientDto> ObterEventosWebClientPorIdEvento(params int[] eventId)
        {
            var eventos = _eventService.ObterHistsAutorizadosCanceladosPorIdEvento(eventId);
            return ConverterParaEventoWebClient(eventos);
        }
        public List<EventosWebClientDto> ObterEventosWebClientPorBatchIdProcess(params long[] batchIdProcess)
        {
            var eventos = _eventService.ObterHistsAutorizadosCanceladosPorBatchId(batchIdProcess);
            return ConverterParaEventoWebClient(eventos);
        }
        public List<EventosWebClientDto> ObterEventoWebClientPorIdInutilizacao(int idInutilizacao)
        {
            // Takes the first authorized disabling history row and returns it as one DTO typed
            // "110011", the code that ObterWebClientComTipoProcessoParaEvento maps to
            // SincronizadoInutilizacao.
            var hist = _eventService.ObterHistInutilizacaoAutorizadaPorIdInut(idInutilizacao).FirstOrDefault();
            return new List<EventosWebClientDto>
            {
                new EventosWebClientDto{ Tipo = "110011", Xml = hist.XmlDeRetorno.UnZipStr() }
            };
        }
        /// <summary>
        /// A null sequence gives an empty list. For each event the stored XmlProcEvento is used
        /// when it has bytes; when it is empty, the XML is rebuilt from the zipped send and return
        /// XML through ObterXmlProcEvent.
        /// </summary>
        private List<EventosWebClientDto> ConverterParaEventoWebClient(IEnumerable<EventProcessHistNfe> eventos)
        {
            if (eventos is null)
            {
                return new List<EventosWebClientDto>();
            }

            return eventos.Select(c => new EventosWebClientDto
            {
                Tipo = c.TipoEvento.To<string>(),
                Xml = c.XmlProcEvento.Length == 0 ?
                ObterXmlProcEvent(c.XmlDeEnvio.UnZipStr(), c.XmlDeRetorno.UnZipStr()) :
                c.XmlProcEvento.UnZipStr()
            }).ToList();
        }
        /// <summary>
        /// Builds an event-plus-return document by text replacement. It adds an XML declaration,
        /// swaps the envEvento opening tag for a procEventoNFe tag, drops the closing envEvento,
        /// and appends a retEvento element holding the inner XML of the first retEvento in the
        /// return. The opening tag is replaced only when the send XML has exactly that tag text.
        /// </summary>
        private string ObterXmlProcEvent(string xmlEnvio, string xmlRetorno)
        {
            var xml = xmlEnvio;

            var xmlDocRetorno = new XmlDocument();
            xmlDocRetorno.LoadXml(xmlRetorno);

            xml = $@"<?xml version=""1.0"" encoding=""UTF-8""?>{xml
                .Replace(@"<envEvento versao=""1.00"" xmlns=""http://www.portalfiscal.inf.br/nfe"">", @"<procEventoNFe versao=""1.00"" xmlns=""http://www.portalfiscal.inf.br/nfe"">")
                .Replace(@"</envEvento>", "")}";

            //XML Do Retorno Do Evento
            XmlNodeList xmlNoEventoRetorno = xmlDocRetorno.GetElementsByTagName("retEvento");
            // Only the inner XML of the return's retEvento is copied; the element is written again
            // with its own attributes and then closes the procEventoNFe root.
            xml += $@"	<retEvento versao=""1.00"" xmlns:ns0=""http://www.w3.org/2000/09/xmldsig#"">{xmlNoEventoRetorno[0].InnerXml}</retEvento></procEventoNFe>";

            return xml;
        }

        /// <summary>
        /// Codes that parse as an integer and pass EventoReformaTributariaTipos.Contem are handled
        /// first and return SincronizadoEvento with the input code, so the switch is never reached
        /// for them. Otherwise each known code maps to a fixed status and echoes the code back. For
        /// example, "111502" gives (SincronizadoProrrogacao, "111502"), as do the three
        /// neighbouring codes with their own values. Unknown text gives (Nenhum, empty string).
        /// </summary>
        public (StatusWebClientEnum StatusWebClientEnum, string TipoProcessoWebClient) ObterWebClientComTipoProcessoParaEvento(string TipoProcesso)
        {
            if (int.TryParse(TipoProcesso, out int tipoEvento) && EventoReformaTributariaTipos.Contem(tipoEvento))
                return (StatusWebClientEnum.SincronizadoEvento, TipoProcesso);

            switch (TipoProcesso)
            {
                case "100001":
                    return (StatusWebClientEnum.SincronizadoAutorizacao, "100001");
                case "1":
                    return (StatusWebClientEnum.SincronizadoRejeicao, "1");
                case "110111":
                    return (StatusWebClientEnum.SincronizadoCancelamento, "110111");
                case "110110":
                    return (StatusWebClientEnum.SincronizadoCartaDeCorrecao, "110110");
                case "111500":
                    return (StatusWebClientEnum.SincronizadoProrrogacao, "111500");
                case "111501":
                    return (StatusWebClientEnum.SincronizadoProrrogacao, "111501");
                case "111502":
                    return (StatusWebClientEnum.SincronizadoProrrogacao, "111502");
                case "111503":
                    return (StatusWebClientEnum.SincronizadoProrrogacao, "111503");
                case "110150":
                    return (StatusWebClientEnum.SincronizadoAtorInteressado, "110150");
                case "110192":
                    return (StatusWebClientEnum.SincronizadoInsucessoEntrega, "110192");
                case "110011":
                    return (StatusWebClientEnum.SincronizadoInutilizacao, "110011");
                case "110750":
                    return (StatusWebClientEnum.SincronizadoEconf, "110750");
                default:
                    return (StatusWebClientEnum.Nenhum, string.Empty);
            }
        }
        /// <summary>
        /// Each pair returned here, passed to ObterWebClientComTipoProcessoParaEvento, hits a
        /// switch case that gives the same status. For example, Canceled gives
        /// (SincronizadoCancelamento, "110111"). Other statuses give Nenhum and an empty code.
        /// </summary>
        public (StatusWebClientEnum, string) ObterWebClientEnumParaDocumento(Process process)
        {
            switch (process.StatusIdEnum)
            {
                case ProcessStatusEnum.Authorized:
                    return (StatusWebClientEnum.SincronizadoAutorizacao, "100001");
                case ProcessStatusEnum.Canceled:
                    return (StatusWebClientEnum.SincronizadoCancelamento, "110111");
                case ProcessStatusEnum.Disabled:
                    return (StatusWebClientEnum.SincronizadoInutilizacao, "110011");
                case ProcessStatusEnum.Rejected:
                    return (StatusWebClientEnum.SincronizadoRejeicao, "1");
                default:
                    return (StatusWebClientEnum.Nenhum, string.Empty);
            }
        }
        public Entidade ObterEntidadeById(int idEntidade)
        {
            return DBTaxOne.GetByKey<Entidade>(idEntidade);
        }
        public void AtualizarProcessParaSincCloud(Process process)
        {
            // Reassigning the parameter means the caller's Process instance is not the one that
            // gets changed; only the freshly loaded copy gets PendenteAutorizacao and is saved.
            process = DBInvOne.GetByKey<Process>(process.BatchId, "Processo");
            process.StatusWebClientIdEnum = StatusWebClientEnum.PendenteAutorizacao;
            process.Update();
        }
        public void AtualizarEventProcessParaSincCloud(EventProcessNfe eventProcess)
        {
            eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventProcess.Id, "Processo");

            // Event types that EventoReformaTributariaTipos says to skip leave the stored event
            // untouched; all others are marked PendenteEvento.
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(eventProcess.EventTypeEnum))
                return;

            eventProcess.StatusWebClientIdEnum = StatusWebClientEnum.PendenteEvento;
            eventProcess.Update();
        }

        /// <summary>
        /// Shared lookup object used by the three public event query methods.
        /// </summary>
        private readonly EventProcessSearch _eventService = new EventProcessSearch();
        /// <summary>
        /// Public mutable array of the three rejection statuses. Callers can replace or change its
        /// entries, because it is neither readonly nor a copy.
        /// </summary>
        public ProcessStatusEnum[] StatusRejeitado =
        {
            ProcessStatusEnum.RejectedEpec,
            ProcessStatusEnum.Rejected,
            ProcessStatusEnum.DisablingRejected
        };
    }

    /// <summary>
    /// Sync payload for one document. TipoProcesso takes the code string produced by the mapping
    /// methods above, and Eventos takes the DTO lists they build.
    /// </summary>
    public class DadosParaSincronizacaoCloudNfe
    {
        public string CNPJ { get; set; }
        public string InscricaoEstadual { get; set; }
        public string TipoProcesso { get; set; }
        public string XmlNfe { get; set; }
        public string XmlRetorno { get; set; }
        public string Chave { get; set; }
        public List<EventosWebClientDto> Eventos { get; set; }
    }
    public class ListaDadosParaSincronizacaoCloud
    {
        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller sets it to null.
        /// </summary>
        public List<DadosParaSincronizacaoCloudNfe> DadosParaSincronicao { get; set; } = new List<DadosParaSincronizacaoCloudNfe>();
    }
    /// <summary>
    /// One event sent to the web client: Tipo is the event type code as text and Xml is the
    /// unzipped XML.
    /// </summary>
    public class EventosWebClientDto
    {
        public string Tipo { get; set; }
        public string Xml { get; set; }
    }
}
