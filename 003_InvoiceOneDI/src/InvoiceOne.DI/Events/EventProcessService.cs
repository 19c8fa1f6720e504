/*
 * Saves fiscal events for invoices, builds the XML sent for each event type and keeps a history
 * row for every status change. Each Add* method saves an event header, stamps its detail rows with
 * the header's Id (and often its BatchId), and appends a history row, all inside one TransManager
 * scope. The Obter* methods later read those stored rows back by event id and pass them to a
 * type-specific builder whose GetSendingEvent yields a schema object. The Obter*Xml methods
 * serialize that object, and the CreateXml* methods write the result to a batch file. UpdateStatus
 * and RegistrarCancelamentoNoEventoCancelado change an event's status and add a history row for
 * the change. The static services are shared by every instance, and an event must be saved before
 * any Obter* or CreateXml* call can find its rows.
 */
using InvoiceOne.DI.Events.Schemes.CCe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using TaxOne.DI.Sbo;
using TaxOne.Nfe.Sefaz;
using EventoInsucesso = TaxOne.Nfe.Sefaz.EventoInsucesso;
using EventoEconfSefaz = TaxOne.Nfe.Sefaz.EventoEconfSefaz;

namespace InvoiceOne.DI.Events
{
    public partial class EventProcessService
    {
        private static readonly ILog Log = LogFactory.GetLog<EventProcessService>();

        /// <summary>
        /// Used only by AddHistoric, which reads the company's environment and provider id from it.
        /// </summary>
        private static readonly SettingService SettService = new SettingService();

        /// <summary>
        /// Writes every XML file produced here. Callers get back the path returned by WriteFile,
        /// not the path built by Path.Combine.
        /// </summary>
        private static readonly FileService FileService = new FileService();

        /// <summary>
        /// Event types whose history rows record provider id 1 instead of the company's configured
        /// provider. See EmissaoWebServiceSefaz and AddHistoric.
        /// </summary>
        private static readonly List<EventTypeEnum> TipoEventoEmissaoSefaz = new List<EventTypeEnum> { EventTypeEnum.FailureDelivery
                                                                                                     , EventTypeEnum.AtorInteressadoNfe };

        /// <summary>
        /// A single static searcher that loads the type-specific detail rows of an event by its id
        /// for the Get* and Obter* methods.
        /// </summary>
        private static readonly EventProcessSearch EventSearch = new EventProcessSearch();

        /// <summary>
        /// Adds one history row that records the event's current status, along with the environment
        /// from company settings, the machine name, the connected user and the current time. Every
        /// Add* method calls it inside its transaction after saving the header, so pEventProces.Id
        /// and BatchId are already set. ProtocolNumber and ReturnId are left empty here;
        /// UpdateStatus and RegistrarCancelamentoNoEventoCancelado are the paths that fill them.
        /// </summary>
        public void AddHistoric(EventProcessNfe pEventProces, string message = null)
        {
            var setting = SettService.GetSettingByCompanyId(pEventProces.CompanyId);
            var eventHist = DBInvOne.CreateObject<EventProcessHistNfe>();
            SettingCompany settingCompany = SettService.GetSettingByCompanyId(pEventProces.CompanyId);

            eventHist.EventId = pEventProces.Id;
            eventHist.BatchId = pEventProces.BatchId;
            eventHist.EnviromentId = setting.EnviromentId;
            eventHist.DateAdd = DateTime.Now;
            eventHist.Machine = Environment.MachineName;
            eventHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            eventHist.StatusIdEnum = pEventProces.StatusEnum;
            // A null or blank message is stored as an empty string. Any other text goes through
            // MaxLength, with the size declared for the Hist column as the limit.
            eventHist.Hist = string.IsNullOrWhiteSpace(message) ? string.Empty : message.MaxLength(eventHist.Collumns[EventProcessHistNfe.FieldsName.Hist].Size);
            // Events of type FailureDelivery or AtorInteressadoNfe record provider 1. Every other
            // type copies ProvedorSefazId from the company settings. For example, a
            // correction-letter event for a company configured with provider 3 is recorded with 3.
            eventHist.ProvedorSefazId = EmissaoWebServiceSefaz(pEventProces) ? 1 : settingCompany.ProvedorSefazId;
             
            eventHist.Add();
        }

        /// <summary>
        /// True only when the event's type is one of the two entries in TipoEventoEmissaoSefaz.
        /// </summary>
        private static bool EmissaoWebServiceSefaz(EventProcessNfe pEventProces)
        {
            return TipoEventoEmissaoSefaz.Contains(pEventProces.EventTypeEnum);
        }

        /// <summary>
        /// Writes the correction-letter XML for one event to "loteEvento-{batchId}.xml" in
        /// pathToSend. The name carries only the batch id, so two events of the same batch written
        /// to the same folder get the same combined path. The newer event types below add the event
        /// id to the name.
        /// </summary>
        public string CreateXml(long batchId
                              , int eventiId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar a carta de correção [{0}] no caminho [{1}]", batchId, pathToSend);

            // The XML is built completely before anything is written. An exception while loading
            // or serializing the letter therefore leaves no file behind.
            string xml = ObterXmlDeCartaDeCorrecao(eventiId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEvento-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;

        }

        /// <summary>
        /// Loads the letter rows with EventSearch.GetProcessLetter, lets LetterCorrectionXml build
        /// the CCe TEnvEvento and serializes it. ObterEventoDaCartaDeCorrecao runs the same steps
        /// but returns the object without serializing it.
        /// </summary>
        internal string ObterXmlDeCartaDeCorrecao(int eventId)
        {
            var letter = new LetterCorrectionXml(EventSearch.GetProcessLetter(eventId));
            var evento = letter.GetSendingEvent();

            // The serializer's type argument must be the exact schema type returned by
            // GetSendingEvent. Each event type below pairs its builder with its own schema
            // namespace in the same way.
            XmlSerializer<Events.Schemes.CCe.TEnvEvento> xmlSerializer = new XmlSerializer<Events.Schemes.CCe.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }

        /// <summary>
        /// Same flow as CreateXml, but for the interested-actor event and with the prefix
        /// "loteEventoAtor-".
        /// </summary>
        public string CreateXmlAtorInteressado(long batchId
                              , int eventiId    
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar o evento Ator Interessado [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlDeInteresseNfe(eventiId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoAtor-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        /// <summary>
        /// Serializes the proof-of-delivery event and writes it as
        /// "loteEventoSucessoEntrega-{batchId}.xml".
        /// </summary>
        public string CreateXmlSucessoEntrega(long batchId
                            , int eventiId
                            , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar o evento de sucesso de entrega [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlDeSucessoEntregaNfe(eventiId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoSucessoEntrega-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        /// <summary>
        /// Builds the interested-actor event from the rows returned by GetProcessAtorInteressado
        /// and serializes it with the AtorInteressadoNfe schema type.
        /// </summary>
        internal string ObterXmlDeInteresseNfe(int eventId)
        {
            var atorInteressado = new EventServiceAtorInteressadoNfe(EventSearch.GetProcessAtorInteressado(eventId));
            var evento = atorInteressado.GetSendingEvent();

            XmlSerializer<Events.Schemes.AtorInteressado.AtorInteressadoNfe.TEnvEvento> xmlSerializer = new XmlSerializer<Events.Schemes.AtorInteressado.AtorInteressadoNfe.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }

        /// <summary>
        /// Reads the same proof-of-delivery rows as ObterEventoComprovanteEntrega and serializes
        /// them with the EntregaNFe schema type from TaxOne.
        /// </summary>
        internal string ObterXmlDeSucessoEntregaNfe(int eventId)
        {
            var sucessoEntrega = new EventServiceComprovanteDeEntrega(EventSearch.GetProcessProofDelivery(eventId));
            var evento = sucessoEntrega.GetSendingEvent();

            XmlSerializer<TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01.TEnvEvento> xmlSerializer = new XmlSerializer<TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }

        /// <summary>
        /// Each method in this group builds and returns the schema object for one event type
        /// without serializing it. Callers can then work with the object before it becomes XML.
        /// </summary>
        internal Events.Schemes.AtorInteressado.AtorInteressadoNfe.TEnvEvento ObterEventoDoInteresseAtor(int eventId)
        {
            var atorInteressado = new EventServiceAtorInteressadoNfe(EventSearch.GetProcessAtorInteressado(eventId));
            return atorInteressado.GetSendingEvent();
        }

        internal TaxOne.Nfe.Sefaz.EventoInsucesso.TEnvEvento ObterEventoInsucessoEntrega(int eventId)
        {
            var evento = new EventServiceInsucessoDeEntrega(EventSearch.GetProcessFailureDelivery(eventId));
            return evento.GetSendingEvent();
        }

        /// <summary>
        /// GetProcessEconf returns a list, so the Econf builder receives every payment row stored
        /// for the event.
        /// </summary>
        internal TaxOne.Nfe.Sefaz.EventoEconfSefaz.TEnvEvento ObterEventoEconf(int eventId)
        {
            var evento = new EventServiceEconf(EventSearch.GetProcessEconf(eventId));
            return evento.GetSendingEvent();
        }

        internal TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01.TEnvEvento ObterEventoComprovanteEntrega(int eventId)
        {
            var evento = new EventServiceComprovanteDeEntrega(EventSearch.GetProcessProofDelivery(eventId));
            return evento.GetSendingEvent();
        }

        internal Events.Schemes.CCe.TEnvEvento ObterEventoDaCartaDeCorrecao(int eventId)
        {
            var letter = new LetterCorrectionXml(EventSearch.GetProcessLetter(eventId));
            var evento = letter.GetSendingEvent();
            return evento;
        }

        /// <summary>
        /// Queries the company settings table directly by CompanyId and returns null when no row
        /// matches. UpdateStatus uses it to read the environment id.
        /// </summary>
        public SettingCompany GetSettingCompany(int companiId)
        {
            return DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companiId)).FirstOrDefault();
        }

        /// <summary>
        /// Builds the field list for an event query. Each TableQuery tags its fields with an alias:
        /// the event table is T0, Document is T1 and BusinessPartnerFiscalID is T2. The order of
        /// the Add calls is the order of the returned fields.
        /// </summary>
        public TableAdapterFieldCollection GetEventColumns()
        {
            var mainTable = new TableQuery(new EventProcessNfe(), true, "T0");
            var document = new TableQuery(new Document(), true, "T1");
            var BusinessPartner = new TableQuery(new BusinessPartnerFiscalID(), true, "T2");

            var retorno = new TableAdapterFieldCollection();
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.Id]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.BatchId]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.StatusId]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.CompanyId]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.EventTypeId]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.DateHourEvent]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.NumSeqEvent]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.ProcessBatchId]);
            retorno.Add(document.Fields[Document.FieldsName.CardCode]);
            retorno.Add(document.Fields[Document.FieldsName.CardName]);
            retorno.Add(BusinessPartner.Fields[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            retorno.Add(document.Fields[Document.FieldsName.ObjType]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.Serial]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.DocEntry]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.EmailStatusId]);
            retorno.Add(mainTable.Fields[EventProcessNfe.FieldsName.StatusWebClientId]);


            return retorno;
        }

        /// <summary>
        /// Starts from the same field list as GetEventColumns and appends the Process KeyNfe field
        /// under alias T3 at the end, so the base fields keep their positions.
        /// </summary>
        public TableAdapterFieldCollection GetEventColumnsReformaTributaria()
        {
            var responseList = GetEventColumns();
            var process = new TableQuery(new Process(), true, "T3");
            responseList.Add(process.Fields[Process.FieldsName.KeyNfe]);
            return responseList;
        }

        /// <summary>
        /// Field list for the history table, all under alias T0. It includes the protocol, provider
        /// and status fields filled by AddHistoric and UpdateStatus.
        /// </summary>
        public TableAdapterFieldCollection GetEventHistColumns()
        {
            var mainTable = new TableQuery(new EventProcessHistNfe(), true, "T0");

            var retorno = new TableAdapterFieldCollection();
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.Id]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.BatchId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.EnviromentId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.StatusId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.ReturnId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.Hist]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.DateAdd]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.UserName]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.Machine]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.State]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.DateHourRegEvent]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.ProtocolNumber]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.ProvedorSefazId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.EmailStatusId]);
            retorno.Add(mainTable.Fields[EventProcessHistNfe.FieldsName.StatusWebClientId]);
            return retorno;
        }

        /// <summary>
        /// Saves a correction-letter event. The order is header, then letter row, then history. The
        /// letter's EventId is copied from the header only after the header's Save, so that Save
        /// must have set eventProcess.Id.
        /// </summary>
        public void AddEvento(EventProcessNfe eventProcess
                            , EventProcessLetterCorrectionNfe eventProcessLetter)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                eventProcessLetter.EventId = eventProcess.Id;
                DBInvOne.Save(eventProcessLetter);

                AddHistoric(eventProcess);
                // Reached only if every save and the history row succeeded without throwing.
                // Otherwise the scope is disposed without Complete being called.
                trans.Complete();
            }
        }

        /// <summary>
        /// Same order as AddEvento: header first, then the interested-actor row linked by the
        /// header's Id, then a history row, all in one scope.
        /// </summary>
        public void AddEventoAtorInteressado(EventProcessNfe eventProcess
                                           , EventProcessAtorInteressado eventAtor)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                eventAtor.EventId = eventProcess.Id;
                DBInvOne.Save(eventAtor);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        /// <summary>
        /// Pass-through to EventSearch. The Get* methods below it follow the same pattern for their
        /// event types.
        /// </summary>
        public EventProcessAtorInteressado GetEventAtorInteressado(int eventId)
        {
            return EventSearch.GetProcessAtorInteressado(eventId);
        }

        public EventProcessFailureDelivery GetInsucessoDeEntrega(int eventId)
        {
            return EventSearch.GetProcessFailureDelivery(eventId);
        }

        public List<EventProcessEconfPag> GetProcessEconf(int eventId)
        {
            return EventSearch.GetProcessEconf(eventId);
        }

        /// <summary>
        /// Unlike the other getters, this one queries the proof-of-delivery table directly by
        /// EventId. It returns the first match, or null when the event has none.
        /// </summary>
        public EventProcessProofDelivery GetComprovanteDeEntrega(int eventId)
        {
            return DBInvOne.GetAll<EventProcessProofDelivery>(new KeyValuePair<string, object>(EventProcessProofDelivery.FieldsName.EventId, eventId)).FirstOrDefault();
        }

        /// <summary>
        /// Writes XML that the caller has already built, using the same "loteEvento-{batchId}.xml"
        /// name as CreateXml. The path returned is the one from WriteFile.
        /// </summary>
        public string SaveXml(string xml, string path, long batchId)
        {

            Log.InfoFormat("Tentando salvar evento [{0}] no caminho [{1}]", batchId, path);

            string filePath = Path.Combine(path, string.Format("loteEvento-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        /// <summary>
        /// Saves a delivery-failure event. The header is saved first, and the failure row gets the
        /// header's Id before it is saved.
        /// </summary>
        public void AddEventFailureDelivery(EventProcessNfe eventProcess
                                          , EventProcessFailureDelivery eventFailure)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                eventFailure.EventId = eventProcess.Id;
                DBInvOne.Save(eventFailure);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        /// <summary>
        /// Unlike the other Add* methods, this one saves the header only when its Id is 0. An event
        /// that already exists keeps its row, and the payment rows are attached to its current Id.
        /// </summary>
        public void AddEventEconf(EventProcessNfe eventProcess
                                          , List<EventProcessEconfPag> econfPag)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                if (eventProcess.Id == 0)
                    DBInvOne.Save(eventProcess);

                // Every payment row in the list gets the header's Id. An empty list still saves
                // the header when it is new and still adds a history row.
                econfPag.ForEach(econf => econf.EventId = eventProcess.Id);
                DBInvOne.Save(econfPag);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        /// <summary>
        /// Serializes the delivery-failure event and writes it as
        /// "loteEventoInsucesso-{batchId}.xml".
        /// </summary>
        public string CreateXmlInsucessoEntrega(long batchId
                              , int eventId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar a evento Insucesso [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlDeInsucesso(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoInsucesso-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        /// <summary>
        /// Builds the failure event from GetProcessFailureDelivery's row and serializes it with the
        /// EventoInsucesso schema type.
        /// </summary>
        internal string ObterXmlDeInsucesso(int eventId)
        {
            var insucesso = new EventServiceInsucessoDeEntrega(EventSearch.GetProcessFailureDelivery(eventId));
            var evento = insucesso.GetSendingEvent();

            XmlSerializer<EventoInsucesso.TEnvEvento> xmlSerializer = new XmlSerializer<EventoInsucesso.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }

        /// <summary>
        /// Serializes the Econf event, which carries all of the event's payment rows, and writes it
        /// as "loteEventoEconf-{batchId}.xml".
        /// </summary>
        public string CreateXmlEconf(long batchId
                              , int eventId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar a evento Insucesso [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlEconf(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoEconf-{0}.xml", batchId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlEconf(int eventId)
        {
            var econf = new EventServiceEconf(EventSearch.GetProcessEconf(eventId));
            var evento = econf.GetSendingEvent();

            XmlSerializer<EventoEconfSefaz.TEnvEvento> xmlSerializer = new XmlSerializer<EventoEconfSefaz.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }

        #region Pagamento de transação sujeita a credito presumido
        /// <summary>
        /// This event type has no detail rows. Only the header and its history row are saved.
        /// </summary>
        public void AddEventoPagamentoIntegralCreditoPresumido(EventProcessNfe eventProcess)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        internal Schemes.EventoPagamentoIntegral.TEnvEvento ObterEventoPagamentoIntegralCreditoPresumido(int eventId)
        {
            // The builder receives only the header loaded by key from the "Evento" table, matching
            // the header-only save above.
            var evento_eventoPI = new EventServicePagamentoIntegralCreditoPresumido(DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento"));
            return evento_eventoPI.GetSendingEvent();
        }

        public string CreateXmlPagamentoIntegralCreditoPresumido(long batchId
                              , int eventId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Pagamento Integral [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlPagamentoIntegralCreditoPresumido(eventId);

            // The file name carries both ids, so events sharing a batch get separate files. For
            // example, batch 12 and event 7 give "loteEventoPagamentoIntegral-12_Evt7.xml".
            string filePath = Path.Combine(pathToSend, string.Format("loteEventoPagamentoIntegral-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlPagamentoIntegralCreditoPresumido(int eventId)
        {
            var evento = ObterEventoPagamentoIntegralCreditoPresumido(eventId);

            XmlSerializer<Schemes.EventoPagamentoIntegral.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoPagamentoIntegral.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Pagamento de transação sujeita a credito presumido
        #region Importação ALC/ZFM não convertida em isenção

        /// <summary>
        /// Saves the header, then every item row with both EventId and BatchId copied from the
        /// saved header, then the history row, all in one scope.
        /// </summary>
        public void AddEventoImportacaoAlcZfmNaoConvertidaIsencao(EventProcessNfe eventProcess
                                                                , List<EventProcessImportacaoAlcZfmItem> itens)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);

                itens.ForEach(item => { 
                    item.EventId = eventProcess.Id;
                    item.BatchId = eventProcess.BatchId;
                });
                // The whole item list is saved in a single Save call after every item has been
                // stamped.
                DBInvOne.Save(itens);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        public List<EventProcessImportacaoAlcZfmItem> GetProcessImportacaoAlcZfmItens(int eventId)
        {
            return EventSearch.GetProcessImportacaoAlcZfmItens(eventId);
        }

        internal Schemes.EventoImportacaoAlcZfm.TEnvEvento ObterEventoImportacaoAlcZfmNaoConvertidaIsencao(int eventId)
        {
            // The builder needs both the header loaded by key and the item rows found by the same
            // event id.
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var eventoItens = GetProcessImportacaoAlcZfmItens(eventId);

            var cls_evento = new EventServiceImportacaoAlcZfmNaoConvertidaIsencao(evento, eventoItens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlImportacaoAlcZfmNaoConvertidaIsencao(long batchId
                              , int eventId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Importação ALC/ZFM [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlImportacaoAlcZfmNaoConvertidaIsencao(eventId);

            // Same naming pattern as the other batch-and-event files. For example, batch 5 and
            // event 40 give "loteEventoImportacaoAlcZfm-5_Evt40.xml".
            string filePath = Path.Combine(pathToSend, string.Format("loteEventoImportacaoAlcZfm-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlImportacaoAlcZfmNaoConvertidaIsencao(int eventId)
        {
            var evento = ObterEventoImportacaoAlcZfmNaoConvertidaIsencao(eventId);

            XmlSerializer<Schemes.EventoImportacaoAlcZfm.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoImportacaoAlcZfm.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Importação ALc/ZFM não Convertida em isenção

        #region Perda/Perecimento no transporte por responsabilidade do fornecedor

        /// <summary>
        /// Same header, items and history sequence as the ALC/ZFM import event, with perishment and
        /// loss items.
        /// </summary>
        public void AddEventoPerecimentoPerdaTransporteFornecedor(EventProcessNfe eventProcess
                                                                , List<EventProcessPerecimentoPerdaItem> itens)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);

                itens.ForEach(item => {
                    item.EventId = eventProcess.Id;
                    item.BatchId = eventProcess.BatchId;
                });
                DBInvOne.Save(itens);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        public List<EventProcessPerecimentoPerdaItem> GetProcessPerecimentoPerdaItens(int eventId)
        {
            return EventSearch.GetProcessPerecimentoPerdaItens(eventId);
        }

        /// <summary>
        /// Combines the header with the perishment and loss items for the event's builder.
        /// </summary>
        internal Schemes.EventoPerecimentoPerda.TEnvEvento ObterEventoPerecimentoPerdaTransporteFornecedor(int eventId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var eventoItens = GetProcessPerecimentoPerdaItens(eventId);

            var cls_evento = new EventServicePerecimentoPerdaTransporteFornecedor(evento, eventoItens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlPerecimentoPerdaTransporteFornecedor(long batchId
                              , int eventId
                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Perecimento/Perda [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlPerecimentoPerdaTransporteFornecedor(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoPerecimentoPerda-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlPerecimentoPerdaTransporteFornecedor(int eventId)
        {
            var evento = ObterEventoPerecimentoPerdaTransporteFornecedor(eventId);

            XmlSerializer<Schemes.EventoPerecimentoPerda.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoPerecimentoPerda.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Perda/Perecimento no transporte por responsabilidade do fornecedor

        #region Fornecimento não realizado

        /// <summary>
        /// Same sequence again, for the unfulfilled-supply items.
        /// </summary>
        public void AddEventoFornecimentoNaoRealizadoPagamentoAntecipado(EventProcessNfe eventProcess
                                                                , List<EventProcessFornecimentoNaoRealizadoItem> itens)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);

                itens.ForEach(item => {
                    item.EventId = eventProcess.Id;
                    item.BatchId = eventProcess.BatchId;
                });
                DBInvOne.Save(itens);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        public List<EventProcessFornecimentoNaoRealizadoItem> GetProcessFornecimentoNaoRealizadoItens(int eventId)
        {
            return EventSearch.GetProcessFornecimentoNaoRealizadoItens(eventId);
        }

        /// <summary>
        /// Combines the header with the unfulfilled-supply items. The builder receives the list
        /// even when it is empty.
        /// </summary>
        internal Schemes.EventoFornecimentoNaoRealizado.TEnvEvento ObterEventoFornecimentoNaoRealizadoPagamentoAntecipado(int eventId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var eventoItens = GetProcessFornecimentoNaoRealizadoItens(eventId);

            var cls_evento = new EventServiceFornecimentoNaoRealizadoPagamentoAntecipado(evento, eventoItens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlFornecimentoNaoRealizadoPagamentoAntecipado(long batchId
                                                              , int eventId
                                                              , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Fornecimento não realizado [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlFornecimentoNaoRealizadoPagamentoAntecipado(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoFornecimentoNaoRealizado-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlFornecimentoNaoRealizadoPagamentoAntecipado(int eventId)
        {
            var evento = ObterEventoFornecimentoNaoRealizadoPagamentoAntecipado(eventId);

            XmlSerializer<Schemes.EventoFornecimentoNaoRealizado.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoFornecimentoNaoRealizado.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Fornecimento não realizado

        #region Previsão de entrega
        /// <summary>
        /// Saves the header and a single delivery-forecast row carrying the header's EventId and
        /// BatchId, then the history row.
        /// </summary>
        public void AddEventoPrevisaoEntrega(EventProcessNfe eventProcess
                                           , EventProcessPrevisaoEntrega dados)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                dados.EventId = eventProcess.Id;
                dados.BatchId = eventProcess.BatchId;
                DBInvOne.Save(dados);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        public EventProcessPrevisaoEntrega GetProcessPrevisaoEntrega(int eventId)
        {
            return EventSearch.GetProcessPrevisaoEntrega(eventId);
        }

        /// <summary>
        /// The builder receives one forecast row rather than a list, because
        /// GetProcessPrevisaoEntrega returns a single record.
        /// </summary>
        internal Schemes.EventoPrevisaoEntrega.TEnvEvento ObterEventoPrevisaoEntrega(int eventId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var eventoItens = GetProcessPrevisaoEntrega(eventId);

            var cls_evento = new EventServicePrevisaoEntrega(evento, eventoItens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlPrevisaoEntrega(long batchId
                                            , int eventId
                                            , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Previsão de entrega [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlPrevisaoEntrega(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoPrevisaoEntrega-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlPrevisaoEntrega(int eventId)
        {
            var evento = ObterEventoPrevisaoEntrega(eventId);

            XmlSerializer<Schemes.EventoPrevisaoEntrega.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoPrevisaoEntrega.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Previsão de entrega

        #region Cancelamento de Evento
        /// <summary>
        /// Saves a cancellation event and its single detail row. The detail's EventIdAut names the
        /// event being cancelled and is read later by RegistrarCancelamentoNoEventoCancelado.
        /// </summary>
        public void AddEventoCancelamentoDeEvento(EventProcessNfe eventProcess
                                                , EventProcessCancelamentoEvento dados)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                dados.EventId = eventProcess.Id;
                dados.BatchId = eventProcess.BatchId;
                DBInvOne.Save(dados);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        /// <summary>
        /// Looks up the detail row by the cancellation event's own id.
        /// </summary>
        public EventProcessCancelamentoEvento GetProcessCancelamentoDeEvento(int eventId)
        {
            return EventSearch.GetProcessCancelamentoDeEvento(eventId);
        }
        /// <summary>
        /// Looks up by the id of the event being cancelled, so the result can hold several
        /// cancellation attempts for one target.
        /// </summary>
        public List<EventProcessCancelamentoEvento> GetProcessCancelamentosDoEvento(int eventIdAut)
        {
            return EventSearch.GetProcessCancelamentosDoEvento(eventIdAut);
        }

        /// <summary>
        /// Runs after a cancellation event gets a response. When that response's history row is
        /// Authorized, it marks the targeted event as Canceled and adds a history row to the
        /// target. The new row reuses the cancellation's protocol, return id, dates, environment,
        /// provider, state and XMLs. Any other status returns without change.
        /// </summary>
        public void RegistrarCancelamentoNoEventoCancelado(EventProcessNfe cancelamento
                                                         , EventProcessHistNfe historico)
        {
            // Registra cancelamento se o cancelamento do evento foi Authorizado
            if (historico.StatusIdEnum != ProcessStatusEnum.Authorized)
                return;
            EventProcessCancelamentoEvento cancelamentoEvento = GetProcessCancelamentoDeEvento(cancelamento.Id);
            // An EventIdAut of 0 means no target event is recorded, so nothing is marked.
            if (cancelamentoEvento.EventIdAut == 0)
                return;
            using (TransManager trans = TransManager.GetTrans())
            {
                EventProcessNfe eventoCancelado = DBInvOne.GetByKey<EventProcessNfe>(cancelamentoEvento.EventIdAut, "Evento");
                // The target's header status is updated before its history row is written, both
                // inside the same scope.
                eventoCancelado.StatusEnum = ProcessStatusEnum.Canceled;
                eventoCancelado.Update();
                EventProcessHistNfe hist = DBInvOne.CreateObject<EventProcessHistNfe>();
                hist.EventId = eventoCancelado.Id;
                hist.BatchId = eventoCancelado.BatchId;
                hist.StatusIdEnum = ProcessStatusEnum.Canceled;
                hist.ReturnId = historico.ReturnId;
                // The text is the fixed prefix with the protocol, followed by the cancellation's
                // own history text, limited by MaxLength to the Hist column size. For protocol 123
                // and text "ok", the text reads "Evento cancelado pelo Cancelamento de Evento,
                // protocolo [123]. ok".
                hist.Hist = ("Evento cancelado pelo Cancelamento de Evento, protocolo [" + historico.ProtocolNumber + "]. " + historico.Hist).MaxLength(hist.Collumns[EventProcessHistNfe.FieldsName.Hist].Size);
                hist.ProtocolNumber = historico.ProtocolNumber;
                hist.DateHourRegEvent = historico.DateHourRegEvent;
                hist.EnviromentId = historico.EnviromentId;
                hist.ProvedorSefazId = historico.ProvedorSefazId;
                hist.State = historico.State;
                // The target's history keeps copies of the cancellation's sent, returned and
                // processed XMLs, so the target's history alone shows what cancelled it.
                hist.XmlDeEnvio = historico.XmlDeEnvio;
                hist.XmlDeRetorno = historico.XmlDeRetorno;
                hist.XmlProcEvento = historico.XmlProcEvento;
                hist.DateAdd = DateTime.Now;
                hist.Machine = Environment.MachineName;
                hist.UserName = Connection.Instance.ConnectionParameter.UserName;
                hist.Add();
                trans.Complete();
            }
        }

        internal Schemes.EventoCancelamentoEvento.TEnvEvento ObterEventoCancelamentoDeEvento(int eventId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var eventoItens = GetProcessCancelamentoDeEvento(eventId);

            var cls_evento = new EventServiceCancelamentoDeEvento(evento, eventoItens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlCancelamentoDeEvento(long batchId
                                                  , int eventId
                                                  , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Cancelamento de evento [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlCancelamentoDeEvento(eventId);

            string filePath = Path.Combine(pathToSend, string.Format("loteEventoCancelamentoEvento-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlCancelamentoDeEvento(int eventId)
        {
            var evento = ObterEventoCancelamentoDeEvento(eventId);

            XmlSerializer<Schemes.EventoCancelamentoEvento.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoCancelamentoEvento.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Cancelamento de Evento

        #region Crédito Presumido

        /// <summary>
        /// Items here are saved one by one inside the loop rather than through a single list Save.
        /// Each item is stamped with EventId and BatchId before its own Save, all within the same
        /// scope.
        /// </summary>
        public void AddEventoApropriacaoCreditoPresumido(EventProcessNfe eventProcess
                                                       , List<EventProcessCreditoPresumidoItem> itens)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);

                foreach(EventProcessCreditoPresumidoItem item in itens)
                {
                    item.EventId = eventProcess.Id;
                    item.BatchId = eventProcess.BatchId;
                    DBInvOne.Save(item);
                }
                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        public List<EventProcessCreditoPresumidoItem> GetProcessCreditoPresumidoItens(int eventId)
        {
            return EventSearch.GetProcessCreditoPresumidoItens(eventId);
        }

        /// <summary>
        /// Combines the header with the presumed-credit items for the builder.
        /// </summary>
        internal Schemes.EventoCreditoPresumido.TEnvEvento ObterEventoApropriacaoCreditoPresumido(int eventId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var itens = GetProcessCreditoPresumidoItens(eventId);

            var cls_evento = new EventServiceApropriacaoCreditoPresumido(evento, itens);
            return cls_evento.GetSendingEvent();
        }

        public string CreateXmlApropriacaoCreditoPresumido(long batchId
                                                         , int eventId
                                                         , string pathToSend)
        {
            Log.InfoFormat("Tentando salvar evento Crédito presumido [{0}] no caminho [{1}]", batchId, pathToSend);

            string xml = ObterXmlApropriacaoCreditoPresumido(eventId);

            // For example, batch 9 and event 2 give "loteEventoCreditoPresumido-9_Evt2.xml".
            string filePath = Path.Combine(pathToSend, string.Format("loteEventoCreditoPresumido-{0}_Evt{1}.xml", batchId, eventId));

            filePath = FileService.WriteFile(filePath, xml);

            Log.InfoFormat("Lote [{0}] salvo.", batchId);

            return filePath;
        }

        internal string ObterXmlApropriacaoCreditoPresumido(int eventId)
        {
            var evento = ObterEventoApropriacaoCreditoPresumido(eventId);

            XmlSerializer<Schemes.EventoCreditoPresumido.TEnvEvento> xmlSerializer = new XmlSerializer<Schemes.EventoCreditoPresumido.TEnvEvento>();
            string xml = xmlSerializer.Serialize(evento);
            return xml;
        }
        #endregion Crédito Presumido

        /// <summary>
        /// Saves a proof-of-delivery event. The header is saved first so that its Id can be copied
        /// to the detail row.
        /// </summary>
        public void AddEventProofDelivery(EventProcessNfe eventProcess, EventProcessProofDelivery eventFailure)
        {
            using (TransManager trans = TransManager.GetTrans())
            {
                DBInvOne.Save(eventProcess);
                eventFailure.EventId = eventProcess.Id;
                DBInvOne.Save(eventFailure);

                AddHistoric(eventProcess);
                trans.Complete();
            }
        }

        /// <summary>
        /// Builds a history row from the given values and delegates to the overload below, which
        /// updates the event header and fills the environment, machine, user and time.
        /// </summary>
        public void UpdateStatus(long bathId
                               , int eventId
                               , ProcessStatusEnum newStatus
                               , string pText
                               , string protocolEx = null)
        {
            // The outer ConnTrans wraps the inner one opened by the overload. The outer Commit
            // runs only after the overload has returned.
            using (ConnTrans trans = new ConnTrans())
            {
                var hist = DBInvOne.CreateObject<EventProcessHistNfe>();
                hist.EventId = eventId;
                hist.BatchId = bathId;
                hist.StatusIdEnum = newStatus;
                hist.Hist = pText;
                hist.ProtocolNumber = protocolEx;

                UpdateStatus(hist);

                trans.Commit();
            }
        }

        /// <summary>
        /// Changes the event's status to the one in eventHist and adds eventHist as a new history
        /// row. The header must exist: it is loaded by EventId from the "Evento" table before
        /// anything else.
        /// </summary>
        public void UpdateStatus(EventProcessHistNfe eventHist)
        {
            using (ConnTrans trans = new ConnTrans())
            {
                var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventHist.EventId, "Evento");
                // Reads the environment from the settings table via GetSettingCompany, not through
                // SettService.
                var setting = GetSettingCompany(eventProcess.CompanyId);

                // The header takes the history row's status, so the header always shows the latest
                // status recorded through this method.
                eventProcess.StatusEnum = eventHist.StatusIdEnum;
                eventProcess.Update();

                // The timestamp, environment, machine and user are overwritten here, so any values
                // the caller set in these fields are replaced.
                eventHist.DateAdd = DateTime.Now;
                eventHist.EnviromentId = setting.EnviromentId;
                eventHist.Machine = Environment.MachineName;
                eventHist.UserName = Connection.Instance.ConnectionParameter.UserName;
                eventHist.Add();

                trans.Commit();
            }
        }
    }
}
