using System;
using System.Linq;
using InvoiceOne.DI.Events.Schemes.CCe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class LetterCorrectionReturnXml
    {
        /// <summary>
        /// Obtém o retorno do evento.
        /// </summary>
        /// <param name="retEvento">Retorno do evento.</param>
        /// <param name="xml">O arquivo xml do retorno da SEFAZ.</param>
        /// <returns>Retorna um objeto com as informações do evento retornado pela SEFAZ.</returns>
        public EventProcessHistNfe GetEventReturn(TRetEvento retEvento, string xml)
        {
            CheckIfLoteExists(retEvento.infEvento.idLote);

            var histEvent = DBInvOne.CreateObject<EventProcessHistNfe>();

            var evento = ObterEventoPorLote(retEvento.infEvento.idLote);
            var stateIbge = DBInvOne.GetByKey<StateIbgeCode>(retEvento.infEvento.cOrgao.ToString().Replace("Item", ""));
            
            histEvent.State = stateIbge.State;
            histEvent.EventId = evento.Id;
            histEvent.BatchId = retEvento.infEvento.idLote.To<long>();
            histEvent.EnviromentId = retEvento.infEvento.tpAmb == 0 ? 1 : 2;
            histEvent.ReturnId = retEvento.infEvento.cStat.To<int>();
            histEvent.Hist = retEvento.infEvento.xMotivo;
            histEvent.DateAdd = DateTime.Now;
            histEvent.ProtocolNumber = retEvento.infEvento.nProt ?? string.Empty;
            histEvent.XmlDeRetorno = xml.ZipStr();
            histEvent.DateHourRegEvent = retEvento.infEvento.dhRegEvento?.To<DateTime>() ?? DateTime.Now;
            histEvent.Machine = Environment.MachineName;
            histEvent.UserName = Connection.Instance.ConnectionParameter.UserName;
            histEvent.StatusIdEnum = GetMessageOrAdd(histEvent.ReturnId, histEvent.Hist);

            return histEvent;
        }

        /// <summary>
        /// Retorna o evento de histórico de retorno do evento de carta de correção
        /// </summary>
        /// <returns>Retorna o histórico do evento</returns>
        public EventProcessHistNfe GetEventByProceNfe(string conteudo, long lote, int enventId)
        {
            var procEventoNfe = serializaer.Deserialize(conteudo);
            var histEvent = DBInvOne.CreateObject<EventProcessHistNfe>();

            var retEvento = procEventoNfe.retEvento;
            var stateIbge = DBInvOne.GetByKey<StateIbgeCode>(procEventoNfe.evento.infEvento.cOrgao.ToString().Replace("Item", ""));

            histEvent.State = stateIbge.State;
            histEvent.EventId = enventId;
            histEvent.BatchId = lote;
            histEvent.EnviromentId = retEvento.infEvento.tpAmb == 0 ? 1 : 2;
            histEvent.ReturnId = retEvento.infEvento.cStat.To<int>();
            histEvent.Hist = retEvento.infEvento.xMotivo;
            histEvent.DateAdd = DateTime.Now;
            histEvent.ProtocolNumber = retEvento.infEvento.nProt ?? string.Empty;
            histEvent.DateHourRegEvent = retEvento.infEvento.dhRegEvento?.To<DateTime>() ?? DateTime.Now;
            histEvent.Machine = Environment.MachineName;
            histEvent.UserName = Connection.Instance.ConnectionParameter.UserName;
            histEvent.StatusIdEnum = GetMessageOrAdd(histEvent.ReturnId, histEvent.Hist);

            return histEvent;
        }

        /// <summary>
        /// Checa se o arquivo de retorno do evento possui evento lote nisso quando que o evento não exista emite exception.
        /// </summary>
        /// <param name="idLote">Identificador do evento</param>
        private void CheckIfLoteExists(string idLote)
        {
            var evento = ObterEventoPorLote(idLote);
            if (evento == null)
                throw new Exception("Arquivo de Retorno de Carta de Correção com lote inexistente.");
        }

        /// <summary>
        /// Obtém um evento pelo seu Id do Lote.
        /// </summary>
        /// <param name="idLote">Id do lote do eventos.</param>
        /// <returns>
        /// Retorna o evento referente ao evento.
        /// </returns>
        private EventProcessNfe ObterEventoPorLote(string idLote)
        {
            var model = DBInvOne.CreateObject<EventProcessNfe>();
            var tableQuery = new TableQuery(model) {Where = {new QueryParam(model.Collumns[EventProcessNfe.FieldsName.BatchId], idLote)}};

            return model.FillCollection<EventProcessNfe>(tableQuery).FirstOrDefault();
        }

        private readonly XmlSerializer<CCe_NT2011_003_v100.TProcEvento> serializaer = new XmlSerializer<CCe_NT2011_003_v100.TProcEvento>();

        /// <summary>
        /// Atualiza o status do evento que foi enviado.
        /// </summary>
        /// <param name="pEventId">Id do evento.</param>
        /// <param name="pReturnId">Tipo de retorno.</param>
        public void UpdateEventStatus(int pEventId, int pReturnId, string message, TRetEvento retEvent = null)
        {
            var evt = DBInvOne.GetByKey<EventProcessNfe>(pEventId);

            if (retEvent != null)
            {
                if (retEvent.infEvento?.dhRegEvento != null)
                    evt.DateHourEvent = retEvent?.infEvento?.dhRegEvento?.To<DateTime>() ?? DateTime.Now;
            }

            var returnMensage = GetMessageOrAdd(pReturnId, message);

            evt.StatusEnum = returnMensage;

            evt.Update();
        }

        /// <summary>
        /// Checa se existe a mensagem de retorno no banco de dados. Caso não exista e a mensagem seja de rejeição, ela é inserida.
        /// </summary>
        /// <returns>Retorna o status de retorno da carta de correção.</returns>
        public ProcessStatusEnum GetMessageOrAdd(int pMessageId, string pMessage)
        {
            var completeMessage = DBInvOne.CreateObject<EventMessageReturn>();
            completeMessage.Id = pMessageId;

            if (!completeMessage.GetByKey())
            {
                if (String.IsNullOrEmpty(pMessage))
                    completeMessage.StatusId = ProcessStatusEnum.None;
                else if ((pMessage.IndexOf("Rejeição", StringComparison.Ordinal) > -1) || (pMessage.IndexOf("Rejeicao", StringComparison.Ordinal) > -1))
                {
                    var message = DBInvOne.CreateObject<EventMessageReturn>();
                    message.Id = pMessageId;
                    message.Message = pMessage;
                    completeMessage.StatusId = message.StatusId = ProcessStatusEnum.ErrorInternal;
                    message.Add();
                }
            }

            return completeMessage.StatusId;
        }

    }
}
