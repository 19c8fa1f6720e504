/*
 * Runs one event type through a caller-supplied handler. It fetches either the NF-e events or the
 * tax reform events of that type whose status is in the send or return lists. It then calls the
 * handler once per event, in order, and stops early on a cancel request. A failure on one event is
 * logged and the loop moves on.
 */
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal static partial class ProcessadorDeEnvioDeEventosApi
    {
        /// <summary>
        /// Entrega a processadorEvento cada evento do tipo ainda a enviar ou aguardando retorno, com os lotes encontrados.
        /// eventoDaNfe: eventos da NF-e (ObterEventosPorStatus); senão os eventos da reforma tributária.
        /// </summary>
        private static void ProcessarEvento(BackgroundWorker backgroundWorker, EventProcessNfe processEventService, ILog log, EventTypeEnum tipoEvento, Action<EventProcessNfe, List<long>> processadorEvento, bool eventoDaNfe)
        {
            var status = StatusDeEnvio.Concat(StatusDeRetorno).ToArray();
            var eventos = eventoDaNfe
                ? processEventService.ObterEventosPorStatus((int)tipoEvento, status)
                : processEventService.ObterEventosReformaTributariaPorStatus((int)tipoEvento, status);

            if (eventos == null || eventos.Count == 0)
            {
                return;
            }

            log.DebugFormat("Quantidade de eventos [{0}] à processar [{1}].", tipoEvento, eventos.Count);
            // Built once from all fetched events, so every handler call gets the same distinct
            // batch list, not just its own batch.
            var batchIds = eventos.Select(e => e.BatchId).Distinct().ToList();
            foreach (var evento in eventos)
            {
                // Checked before each event, so a cancel stops the loop after the current one.
                if (backgroundWorker.CancellationPending)
                {
                    log.Debug("Parado envio de eventos por que há um cancelamento.");
                    break;
                }

                try
                {
                    processadorEvento(evento, batchIds);
                }
                catch (Exception ex)
                {
                    log.Error($"Houve um erro ao processar o evento [{evento.Id}] do lote {evento.BatchId}", ex);
                }
            }
        }
    }
}
