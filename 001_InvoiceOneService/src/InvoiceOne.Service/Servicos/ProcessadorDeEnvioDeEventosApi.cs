/*
 * Drives the send-and-poll exchange of an NF-e event with SEFAZ through caller-supplied delegates,
 * with the three status sets deciding what each cycle does. ProcessarComunicacaoComSefaz reloads
 * the event by id through obterEvento after every action, so the stored status, not a return
 * value, picks the next step. ObterEvento is one loader that fits that delegate. Cancellation is
 * checked before sending and after each one-second pause.
 */
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal static partial class ProcessadorDeEnvioDeEventosApi
    {
        /// <summary>
        /// With the one-second sleep per cycle, 120 cycles bound one exchange to roughly two
        /// minutes plus the time spent inside the delegates.
        /// </summary>
        private const int MaximoDeCiclosDeComunicacao = 120;
        /// <summary>
        /// Statuses for which a cycle calls enviarParaSefaz; a status in none of the three sets
        /// makes a cycle only wait and reload.
        /// </summary>
        private static readonly ProcessStatusEnum[] StatusDeEnvio = { ProcessStatusEnum.SimulationInitiated, ProcessStatusEnum.Sending, ProcessStatusEnum.ReexpeditionRequested };
        private static readonly ProcessStatusEnum[] StatusDeRetorno = { ProcessStatusEnum.Waiting, ProcessStatusEnum.NotConcluded };
        private static readonly ProcessStatusEnum[] StatusDeConclusao = { ProcessStatusEnum.Authorized, ProcessStatusEnum.Denied, ProcessStatusEnum.DeniedMalFormed };

        public static void ProcessarEvento(BackgroundWorker backgroundWorker, EventProcessNfe processEventService, ILog log, EventTypeEnum tipoEvento, Action<EventProcessNfe, List<long>> processadorEvento)
        {
            // Both public entry points forward to the six-parameter overload and differ only in
            // the final flag: true here, false in the reforma tributaria variant.
            ProcessarEvento(backgroundWorker, processEventService, log, tipoEvento, processadorEvento, true);
        }

        public static void ProcessarEventoReformaTributaria(BackgroundWorker backgroundWorker, EventProcessNfe processEventService, ILog log, EventTypeEnum tipoEvento, Action<EventProcessNfe, List<long>> processadorEvento)
        {
            ProcessarEvento(backgroundWorker, processEventService, log, tipoEvento, processadorEvento, false);
        }

        public static void ProcessarComunicacaoComSefaz(BackgroundWorker backgroundWorker, Func<int, EventProcessNfe> obterEvento, EventProcessNfe evento, List<long> batchIds, ILog log, Func<bool> enviarParaSefaz, Func<bool> lerRetornoDaSefaz, bool verificarRetorno = true)
        {
            var ciclo = 0;
            var evt = obterEvento(evento.Id);
            var enviado = false;

            // Trace: an event in Sending is sent in cycle 1; if the reload shows Waiting, the
            // return is read, and Authorized then ends the loop, while a remaining Waiting makes
            // cycle 2 skip sending and only read again.
            do
            {
                ciclo++;
                if (backgroundWorker.CancellationPending)
                    return;

                if (StatusDeEnvio.Contains(evt.StatusEnum))
                {
                    try
                    {
                        log.DebugFormat("[{0}] Enviando evento [{1}] do lote [{2}] para a SEFAZ ...", ciclo, evt.Id, evt.BatchId);
                        // A false result from either delegate ends the exchange with no warning
                        // logged.
                        if (!enviarParaSefaz())
                            return;

                        enviado = true;
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(ex.Message);
                    }
                }

                Thread.Sleep(1000);
                if (backgroundWorker.CancellationPending)
                    return;

                // Reloaded after the pause so the return check sees the status written by the
                // send, not the one read before it.
                evt = obterEvento(evento.Id);

                if (verificarRetorno && StatusDeRetorno.Contains(evt.StatusEnum))
                {
                    log.DebugFormat("[{0}] Verificando retorno do evento [{1}] na SEFAZ ...", ciclo, evt.Id);
                    if (!lerRetornoDaSefaz())
                        return;

                    evt = obterEvento(evento.Id);
                }

                if (StatusDeConclusao.Contains(evt.StatusEnum))
                {
                    var ultimoHistorico = evt.ObterUltimoHistoricoDoProcesso();
                    log.DebugFormat("Evento [{0}] do lote [{1}] concluído com status [{2}]. Retorno: [{3}]", evt.Id, evt.BatchId, evt.StatusEnum, ultimoHistorico);
                    return;
                }

                // Once a send has happened, a status outside the send, return and final sets stops
                // polling early; before any send, the loop instead runs to the cycle limit.
                if (enviado && !StatusDeEnvio.Contains(evt.StatusEnum) && !StatusDeRetorno.Contains(evt.StatusEnum))
                {
                    log.WarnFormat("Evento [{0}] do lote [{1}] permaneceu com status [{2}] após o envio. Encerrando ciclo.", evt.Id, evt.BatchId, evt.StatusEnum);
                    return;
                }
            } while (ciclo < MaximoDeCiclosDeComunicacao);

            log.WarnFormat("Evento [{0}] do lote [{1}] atingiu o limite de {2} ciclos de comunicação. Status atual: [{3}].", evt.Id, evt.BatchId, MaximoDeCiclosDeComunicacao, evt.StatusEnum);
        }

        public static EventProcessNfe ObterEvento(int eventId)
        {
            return InvoiceOne.DI.DBInvOne.GetByKey<EventProcessNfe>(eventId, null);
        }
    }
}
