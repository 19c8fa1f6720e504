/*
 * Reads and builds history rows for batches and NF-e events, and sets up the SEFAZ service
 * bindings. The two lookups by batch and status return the latest row by DateAdd that carries a
 * protocol, with an empty fallback instead of null. The event-history builders fill an unsaved
 * EventProcessHistNfe from a SEFAZ reply and take its status from whether a protocol number came
 * back. They save the related failure or payment records themselves and leave the history row for
 * the caller to persist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Xml;
using System.Xml.Serialization;
using Nampula.DI;
using Nampula.DI.B1;
using InvoiceOne.DI.Models;
using SAPbobsCOM;
using TaxOne.Cte.Sefaz;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Tipos;
using Ninject;
using Ninject.Modules;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Events;
using TaxOne.Nfe.Sefaz;
using System.Security.Cryptography.X509Certificates;
using InvoiceOne.DI;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using InvoiceOne.DI.Settings;
using System.Linq;
using System.Timers;

using Newtonsoft.Json.Linq;
using static System.DateTime;
using OpenPop.Mime;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Rows missing a protocol number or key are skipped, so a newer incomplete row never hides
        /// an older complete one. With no match, a new row with an empty KeyNfe is returned, which
        /// ExisteHistoricoDeAutorizacao reads as no authorization.
        /// </summary>
        private ProcessHist ObterUltimoHistorico(long batchId, ProcessStatusEnum status)
        {
            var history = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(history)
            {
                Where =
                {
                    new QueryParam(history.Collumns[ProcessHist.FieldsName.BatchId], batchId),
                    new QueryParam(history.Collumns[ProcessHist.FieldsName.StatusId], status)
                }
            };
            var historico = history.FillCollection<ProcessHist>(query);

            ProcessHist result = historico.OrderBy(c => c.DateAdd).LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber) && !string.IsNullOrWhiteSpace(c.KeyNfe)) ?? null;

            if (result == null)
            {
                result = new ProcessHist()
                {
                    KeyNfe = string.Empty
                };
            }

            return result;
        }

        /// <summary>
        /// Same search as ObterUltimoHistorico, but only the protocol number must be present; no
        /// rows and no numbered row both give an empty string.
        /// </summary>
        private string ObterUltimoProtocolo(long batchId, ProcessStatusEnum status)
        {
            var history = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(history)
            {
                Where =
                {
                    new QueryParam(history.Collumns[ProcessHist.FieldsName.BatchId], batchId),
                    new QueryParam(history.Collumns[ProcessHist.FieldsName.StatusId], status)
                }
            };
            var historico = history.FillCollection<ProcessHist>(query);
            if (!historico.Any())
            {
                return string.Empty;
            }
            var processo = historico.OrderBy(c => c.DateAdd).LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber)) ?? new ProcessHist();
            return processo.ProtocolNumber ?? string.Empty;
        }

        /// <summary>
        /// Returns the unzipped return XML of the newest Authorized history of the event whose
        /// XmlDeRetorno is not null, or an empty string when there is none.
        /// </summary>
        public string ConsultarRetornoXmlCartaCorrecao(int eventId, SettingCompany setting)
        {
            var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
            var eventHistory = DBInvOne.CreateObject<EventProcessHistNfe>();

            var query = new TableQuery(eventHistory)
            {
                Where =
                {
                    new QueryParam(eventHistory.Collumns[EventProcessHistNfe.FieldsName.EventId],
                        eventProcess.Id),
                    new QueryParam(eventHistory.Collumns[EventProcessHistNfe.FieldsName.StatusId],
                        ProcessStatusEnum.Authorized),
                    new QueryParam(eventHistory.Collumns[EventProcessHistNfe.FieldsName.XmlDeRetorno],
                        eCondition.IsNotNull)
                }
            };

            var eventHistoryXmlRetorno = eventHistory.FillCollection<EventProcessHistNfe>(query);
            if (!eventHistoryXmlRetorno.Any())
            {
                return string.Empty;
            }

            var eventHistoryOrdered = eventHistoryXmlRetorno.OrderByDescending(c => c.DateAdd).FirstOrDefault();
            if (eventHistoryOrdered == null)
            {
                return string.Empty;
            }

            return eventHistoryOrdered.XmlDeRetorno.UnZipStr();
        }

        /// <summary>
        /// Only the first event return is used. ReturnId and the text fall back to the envelope
        /// cStat when there is no event return. The protocol falls back to the one already on the
        /// failure record, then to empty. The failure record is saved here; the returned history is
        /// not.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoInsucessoEntrega(EventProcessNfe processEvent, RetornoInsucessoEntrega retornoInsucessoEntrega, EventProcessFailureDelivery eventProcessFailure, bool cancelamento = false)
        {
            var retorno = retornoInsucessoEntrega.RetornosDosEventos.FirstOrDefault();
            var eventHistory = DBInvOne.CreateObject<EventProcessHistNfe>();
            eventHistory.EventId = processEvent.Id;
            eventHistory.BatchId = processEvent.BatchId;
            eventHistory.ProvedorSefazId = 1;
            var nprot = retorno?.nProt;
            eventHistory.ReturnId = retorno?.cStat ?? retornoInsucessoEntrega.cStat;
            eventHistory.Hist = $"{retorno?.cStat ?? retornoInsucessoEntrega.cStat} - {retornoInsucessoEntrega?.xMotivo} - {retorno?.xMotivo} - \n{retornoInsucessoEntrega.url}";
            eventHistory.DateHourRegEvent = retorno?.dhRegEvento ?? DateTime.Now;
            eventHistory.DateAdd = DateTime.Now;
            // The chained assignment gives the failure record and the history the same protocol,
            // e.g. a null nprot with a stored NProt of "X" keeps "X" in both.
            eventProcessFailure.NProt = eventHistory.ProtocolNumber = nprot ?? eventProcessFailure?.NProt ?? string.Empty;
            // The status uses the reply's nprot, not the fallback, so a reply without a protocol
            // is Rejected even when an older protocol was kept.
            eventHistory.StatusIdEnum = ObterStatusDeRetornoParaEvento(nprot, cancelamento);

            if (!string.IsNullOrEmpty(retornoInsucessoEntrega.XmlEnvio))
            {
                eventHistory.XmlDeEnvio = retornoInsucessoEntrega.XmlEnvio.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoInsucessoEntrega.XmlRetorno))
            {
                eventHistory.XmlDeRetorno = retornoInsucessoEntrega.XmlRetorno.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoInsucessoEntrega.XmlProcEvento))
            {
                eventHistory.XmlProcEvento = retornoInsucessoEntrega.XmlProcEvento.ZipStr();
            }

            eventProcessFailure.Update();

            return eventHistory;
        }

        /// <summary>
        /// A non-empty protocol means success: Canceled when cancel is set, otherwise Authorized; a
        /// null or empty protocol gives Rejected.
        /// </summary>
        private ProcessStatusEnum ObterStatusDeRetornoParaEvento(string nprot, bool cancel = false)
        {
            if (!string.IsNullOrEmpty(nprot))
            {
                if (cancel)
                {
                    return ProcessStatusEnum.Canceled;
                }

                return ProcessStatusEnum.Authorized;
            }

            return ProcessStatusEnum.Rejected;
        }


        /// <summary>
        /// Builds the history from the single event return; with none, ReturnId is 0 and the text
        /// is " - ". Every payment gets the new protocol or keeps its own and is marked for update.
        /// All payments are saved before the unsaved history is returned.
        /// </summary>
        private EventProcessHistNfe ObterHistoricoEconf(EventProcessNfe processEvent, RetornoEconf retornoEconf, List<EventProcessEconfPag> ListProcessPag, bool cancelamento = false)
        {
            var retorno = retornoEconf.RetornoDoEvento;
            var processPag = ListProcessPag.FirstOrDefault();
            var eventHistory = DBInvOne.CreateObject<EventProcessHistNfe>();
            eventHistory.EventId = processEvent.Id;
            eventHistory.BatchId = processEvent.BatchId;
            eventHistory.ProvedorSefazId = 1;
            var nprot = retorno?.nProt;
            eventHistory.ReturnId = retorno?.cStat ?? default;
            eventHistory.Hist = $"{retorno?.cStat} - {retorno?.xMotivo}";
            eventHistory.DateHourRegEvent = retorno?.dhRegEvento ?? DateTime.Now;
            eventHistory.DateAdd = DateTime.Now;
            ListProcessPag.ForEach(x =>
            {
                x.ProtocolNumber = nprot ?? x.ProtocolNumber;
                x.StateRecord = eState.Update;
            });
            // processPag is the first list item, read after the loop, so this fallback equals
            // nprot whenever nprot is set.
            eventHistory.ProtocolNumber = nprot ?? processPag?.ProtocolNumber ?? string.Empty;
            eventHistory.StatusIdEnum = ObterStatusDeRetornoParaEvento(nprot, cancelamento);

            if (!string.IsNullOrEmpty(retornoEconf.XmlEnvio))
            {
                eventHistory.XmlDeEnvio = retornoEconf.XmlEnvio.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoEconf.XmlRetorno))
            {
                eventHistory.XmlDeRetorno = retornoEconf.XmlRetorno.ZipStr();
            }

            DBInvOne.Save(ListProcessPag);

            return eventHistory;
        }

        private static readonly XmlDocument _xmlDoc = new XmlDocument();
        private static readonly XmlDocument _xmlItem = new XmlDocument();

        public void LeiaORetornoDaCartaDeCorrecaoDaSefaz(int eventId, SettingCompany setting)
        {
        }

        /// <summary>
        /// Creates a new Ninject kernel from the XML converter module and binds each SEFAZ service
        /// interface to its implementation; calling it again replaces the kernel with earlier
        /// bindings discarded.
        /// </summary>
        private void LoadServices()
        {
            _kernel = new StandardKernel(new TaxOne.Nfe.Sefaz.Conversores.ModuloDeConversorDeXml());

            _kernel.Bind<IAssinador>().To<Assinador>();
            _kernel.Bind<IComunicadorDaSefazDaNotaFiscal>().To<ComunicadorDaSefazDaNotaFiscal>();
            _kernel.Bind<IComunicadorBaseDaSefaz>().To<ComunicadorBaseDaSefaz>();
            _kernel.Bind<IValidadorDeXmlDaNotaFiscal>().To<ValidadorDeXmlDaNotaFiscal>();
            _kernel.Bind<IUrlDosServicos>().To<UrlDoServicos>();
            _kernel.Bind<TaxOne.Dominio.Nfe.Impressoes.IImpressaoDeDanfeDaNfe>().To<TaxOne.Nfe.Sefaz.Danfe.ImpressaoDeDanfeDaNfe>();

            _kernel.Bind<IComunicadorReceitaWS>().To<ComunicadorReceitaWS>();
            _kernel.Bind<IValidadorDeSchema>().To<ValidadorDeSchema>();
            _kernel.Bind<IGeradorDeChaveDeAcesso>().To<GeradorDeChaveDeAcesso>();
            _kernel.Bind<IServicoDeAutorizacaoDeNotaFiscalEletronica>().To<TaxOne.Nfe.Sefaz.Servicos.ServicoDeAutorizacaoDeNotaFiscalEletronica>();
        }
    }
}
