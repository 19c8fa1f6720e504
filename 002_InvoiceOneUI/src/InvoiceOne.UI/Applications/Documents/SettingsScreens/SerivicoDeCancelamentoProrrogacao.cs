/*
 * Sends NFe events to the SEFAZ web service on a BackgroundWorker thread, polling and reporting
 * progress until each one settles. The public entry first checks that the first event's company
 * has a SettingCompany row. It then walks the events: status 36 only gets a history entry, and
 * statuses 35 and 43 enter a send-and-poll loop. Each pass emits inside a transaction, waits a
 * second, reads the newest history message and reports it through the worker. Cancellation is
 * checked before every step.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.ApiRest;
using Nampula.DI;
using System.Data;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System;

namespace InvoiceOne.UI.Services
{
    public class SerivicoDeCancelamentoProrrogacao
    {
        /// <summary>
        /// Supplied by the caller and used both for CancellationPending checks and ReportProgress,
        /// so it needs WorkerReportsProgress enabled or ReportProgress throws.
        /// </summary>
        private readonly BackgroundWorker _controleDeCancelamentoWorker;
        private readonly EventoProrrogacaoServico _eventoProrrogacao = new();
        private readonly ServicoDeComunicacaoDaSefazWebService _servicoDeComunicacaoWebService = new();

        /// <summary>
        /// AnuncieProgressso numbers progress from this list; it starts empty.
        /// </summary>
        private List<EventProcessNfe> _eventos = new();

        public SerivicoDeCancelamentoProrrogacao(BackgroundWorker backgroundWorker)
        {
            _controleDeCancelamentoWorker = backgroundWorker;
        }

        public void IniciarCancelmentoProrroga(List<EventProcessNfe> pEventos)
        {
            var ids = pEventos.Select(e => e.Id).ToList();
            var docEntrys = pEventos.Select(e => e.DocEntry).ToList();
            // First throws on an empty list, and only the first event's company is checked for
            // settings, so a mixed-company list is validated against one company.
            int companyId = pEventos.Select(e => e.CompanyId).First();

            _ = ObterEventos(ids, docEntrys);

            if (DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId))
                .FirstOrDefault() is null)
            {
                throw new Exception("Nenhuma configuração foi encontrada");
            }


            // Stops before any event is touched if cancellation was requested during the settings
            // lookup.
            if (_controleDeCancelamentoWorker.CancellationPending)
            {
                return;
            }

            foreach (var evento in pEventos)
            {

                if (_controleDeCancelamentoWorker.CancellationPending)
                {
                    return;
                }

                // A status-36 event is only recorded in its history and is not sent; it does not
                // match the condition below.
                if (evento.StatusId == 36)
                {
                    var hist = $"O pedido de prorrogacao de número [{evento.Id}] não foi possível pois este evento já foi indeferido";
                    _eventoProrrogacao.AddHistoric(evento, hist);
                }

                // Events with any status other than 35, 36 or 43 are skipped without a message.
                if (evento.StatusId == 35 || evento.StatusId == 43)
                {
                    IniciarCancelamentoProrroga(evento);
                }
            }
        }

        private List<EventProcessNfe> ObterEventos(List<int> idProrrogacao, List<int> numeroDoc)
        {
            var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();

            var query = new TableQuery(eventProcess);
            query.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.DocEntry], eCondition.In, numeroDoc));
            query.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.Id], eCondition.In, idProrrogacao));

            return eventProcess.FillCollection<EventProcessNfe>(query, null);
        }



        private void IniciarCancelamentoProrroga(EventProcessNfe evento)
        {
            try
            {
                int etapa = 0;
                evento.EhEnvioCancel = true;
                // ProcessarCancelamento is in both arrays, so reaching it ends the loop, and the
                // loop otherwise repeats only while the status is PendenteDeCancelamento or
                // AgProcessamentoCancelar.
                var cancelamentoPendente = new ProcessStatusEnum[] { ProcessStatusEnum.PendenteDeCancelamento, ProcessStatusEnum.AgProcessamentoCancelar, ProcessStatusEnum.ProcessarCancelamento };
                var finalizadas = new ProcessStatusEnum[] { ProcessStatusEnum.CartaCorrecaoCancelada, ProcessStatusEnum.ProcessarCancelamento };

                _servicoDeComunicacaoWebService.VerificaSeEnviarApiEstaHabilitado(evento.ProcessBatchId);

                AnuncieProgressso("... Iniciando processo ...", evento);
                // As a do-while it runs once even when the status is not pending; then nothing is
                // emitted and the condition ends it after one pass.
                do
                {
                    etapa++;

                    if (_controleDeCancelamentoWorker.CancellationPending)
                    {
                        return;
                    }

                    AnuncieProgressso($"[{etapa} Segundos] Enviando para a SEFAZ ... ", evento);

                    // The transaction is completed on every pass, including passes where nothing
                    // was emitted.
                    using (var trans = TransManager.GetTrans())
                    {
                        if (cancelamentoPendente.Contains(evento.StatusEnum))
                        {
                            _servicoDeComunicacaoWebService.EmitirEventoDeProrrogacaoIcms(evento);
                        }

                        trans.Complete();
                    }

                    AnuncieProgressso($"[{etapa} Verificando retorno do evento na SEFAZ ...  ", evento);
                    // The one-second pause makes etapa roughly the number of seconds spent
                    // polling.
                    Thread.Sleep(1000);

                    if (_controleDeCancelamentoWorker.CancellationPending)
                    {
                        return;
                    }

                    var ultimoHistorico = ObterUltimosHistorico(evento);

                    AnuncieProgressso($"[{etapa}] Mensagem retornada ... [{ultimoHistorico}] ", evento);

                } while (cancelamentoPendente.Contains(evento.StatusEnum) && !finalizadas.Contains(evento.StatusEnum));
            }
            catch (ThreadAbortException)
            {
                // sem mensagem 
            }
        }

        /// <summary>
        /// Sorts this event's history rows by DateAdd and takes the last, so the newest message is
        /// returned; with no rows it returns null, shown as empty brackets.
        /// </summary>
        private string ObterUltimosHistorico(EventProcessNfe evento)
        {
            return DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, evento.Id)).OrderBy(c => c.DateAdd).LastOrDefault()?.Hist;
        }

        private void AnuncieProgressso(string mensagem, EventProcessNfe evento)
        {
            // An event at index 2 of a five-item list reports 3 of 5; an event not in the list
            // gets IndexOf -1 and reports 0.
            var process = _eventos.IndexOf(evento) + 1;
            var totalDeLotes = _eventos.Count;

            _controleDeCancelamentoWorker.ReportProgress(process, new StatusDoProgressoDeEnvio()
            {
                LoteCorrente = evento.ProcessBatchId,
                IndiceDoLoteCorrente = process,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }
    }
}
