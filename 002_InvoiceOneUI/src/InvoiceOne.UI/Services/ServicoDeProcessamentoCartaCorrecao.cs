/*
 * Retransmits correction-letter events to the SEFAZ on a BackgroundWorker thread and reports
 * progress through that worker. IniciaEnvioManualEmLote groups the events by company and loads
 * each company's settings. For each event it then does one of three things: it records a history
 * note if the event is already authorized, runs the send-and-poll loop in EnviarParaSefaz if the
 * API is enabled, or marks the event as awaiting retransmission. EnviarParaSefaz reloads the event
 * from the database at every step and uses its current status to decide between sending and
 * reading the return. It sleeps one second per round until a final status appears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;


namespace InvoiceOne.UI.Services
{
    public class ServicoDeRetransmicaoDaCartaDeCorrecao
    {
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        /// <summary>
        /// Supplied by the caller. Its CancellationPending flag stops the loops between steps, and
        /// ReportProgress carries every message, so the worker must be set to report progress.
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        public ServicoDeRetransmicaoDaCartaDeCorrecao(BackgroundWorker controleDeEnvioManualWorker)
        {
            _controleDeEnvioManualWorker = controleDeEnvioManualWorker;
        }

        public void IniciaEnvioManualEmLote(List<EventProcessNfe> events)
        {
            // Batch ids in input order, used as the reference list for every progress index.
            // First() throws on an empty list, so at least one event is required.
            var todosOsLotes = events.Select(c => c.BatchId).ToList();
            var loteInicial = todosOsLotes.First();
            // Events are processed company by company rather than in list order, so each company's
            // settings are read once.
            foreach (var agrupandoPorEmpresa in events.GroupBy(x => x.CompanyId))
            {
                
                // Here cancellation is checked only between companies. Inside a company,
                // EnviarParaSefaz checks it between its own steps.
                if (_controleDeEnvioManualWorker.CancellationPending)
                    return;

                var setting = DBInvOne.GetAll<SettingCompany>(
                    new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, agrupandoPorEmpresa.Key))
                    .FirstOrDefault();

                // A company without settings throws and aborts the whole run, so later companies
                // are never reached.
                if (setting == null)
                {
                    throw new Exception("Não encontrado Configuração da Empresa com o código [" + agrupandoPorEmpresa.Key + "]");
                }

                foreach (var evento in agrupandoPorEmpresa)
                {
                    // Authorized events are never resent; only a history entry is appended.
                    if (evento.StatusEnum == ProcessStatusEnum.Authorized)
                    {
                        var message = $"A retransmissão do lote [{evento.BatchId}] não é possível pois este evento já foi autorizado";
                        _eventProcessService.AddHistoric(evento, message);

                    }
                    else if (setting.ApiEnabled)
                    {
                        EnviarParaSefaz(evento, todosOsLotes);
                    }
                    else
                    {
                        evento.SetAwaitingRetransmission();
                    }
                }
            }
            // The closing message is reported against the first batch, so its progress index is 1.
            AnuncieProgressso(!_controleDeEnvioManualWorker.CancellationPending ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", loteInicial, todosOsLotes);
        }

        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")]
        private void EnviarParaSefaz(EventProcessNfe evento, List<long> brachIds)
        {
            try
            {
                var tick = 0;

                // Statuses that trigger a send. Exclude appears in all three arrays, so an event
                // left in Exclude is sent, its return is read, and the loop ends after that one
                // round.
                var statusDeProcessamento = new[] { ProcessStatusEnum.WaittAssinature, ProcessStatusEnum.SignatureError, ProcessStatusEnum.SendSefaz, ProcessStatusEnum.Canceled, ProcessStatusEnum.ServiceUnavailable, ProcessStatusEnum.ServiceSefazOut, ProcessStatusEnum.ErrorServic, ProcessStatusEnum.SendQueue, ProcessStatusEnum.AwaitSend, ProcessStatusEnum.Denegaded, ProcessStatusEnum.Exclude };
                var statusDeEspera = new[] { ProcessStatusEnum.Sended, ProcessStatusEnum.RecSefaz, ProcessStatusEnum.NoAuthor, ProcessStatusEnum.Exclude };
                // The loop stops on any of these. A status in none of the three arrays makes the
                // loop poll every second with no action and no time limit.
                var statusFinais = new[] { ProcessStatusEnum.WaittSendSefaz, ProcessStatusEnum.AwaitSend, ProcessStatusEnum.Authorized, ProcessStatusEnum.ServiceSefazOut, ProcessStatusEnum.SendQueue, ProcessStatusEnum.ErrorStructXml, ProcessStatusEnum.ErrorServic, ProcessStatusEnum.AuthRetrans, ProcessStatusEnum.Exclude };

                

                // Reloaded by id so the loop acts on the stored status, not on the object that was
                // passed in.
                var eventoDaFila = ObterEvento(evento.Id);

                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(evento.CompanyId);

                var configuracaoDaEmpresa = _fabricaDeServicos.GetSettingByCompanyId(eventoDaFila.CompanyId);

                var servicoDeComunicacaoDaSefaz = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(configuracaoDaEmpresa);

                AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", eventoDaFila.BatchId, brachIds);
                do
                {
                    // One tick per round. With the one-second sleep, the tick roughly matches the
                    // seconds shown in the message.
                    tick++;
                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                    if (statusDeProcessamento.Contains(eventoDaFila.StatusEnum))
                    {
                        AnuncieProgressso(
                            $"[{tick} Segundos] Enviando para a SEFAZ ... ",
                            eventoDaFila.BatchId,
                            brachIds);

                        // Complete is reached only if the send returns normally. Any exception
                        // other than ThreadAbortException leaves this method and ends the whole
                        // batch run.
                        using (var trans = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacaoDaSefaz.EnvioDeCartaDeCorrecaoParaSefaz(eventoDaFila.BatchId, eventoDaFila.Id, configuracaoDaEmpresa);
                            trans.Complete();
                        }
                    }

                    Thread.Sleep(1000);
                    // Reloaded after the pause so the wait check sees the status the send left
                    // behind.
                    eventoDaFila = ObterEvento(evento.Id);

                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                    if (statusDeEspera.Contains(eventoDaFila.StatusEnum))
                    {
                        AnuncieProgressso(
                            $"[{tick}] Verificando retorno da nota na SEFAZ ... ",
                            eventoDaFila.BatchId,
                            brachIds);
                        using (var trans = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacaoDaSefaz.LeiaORetornoDaCartaDeCorrecaoDaSefaz(eventoDaFila.Id, configuracaoDaEmpresa);
                            trans.Complete();
                        }

                        // Reloaded after the return is read, so the history shown is the one that
                        // read recorded.
                        eventoDaFila = ObterEvento(evento.Id);
                        var historico = eventoDaFila.ObterUltimoHistoricoDoProcesso();
                        AnuncieProgressso($"[{tick}] Mensagem retornada ... [{historico}] ", eventoDaFila.BatchId, brachIds);
                    }
                    // A fresh read for the loop condition. The status may have changed since the
                    // last reload even when neither branch ran.
                    eventoDaFila = ObterEvento(evento.Id);
                }
                while (!statusFinais.Contains(eventoDaFila.StatusEnum));
            }
            catch (ThreadAbortException)
            {
                //When user cancel task
            }
        }

        /// <summary>
        /// Reads the event by key from the database on every call; nothing is cached.
        /// </summary>
        private EventProcessNfe ObterEvento(int eventId)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(eventId, null);
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // A 1-based position. IndexOf finds the first match, so for the list [10,20,30] batch
            // 20 gives 2 of 3. An id missing from the list gives 0.
            var loteAtualIndex = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            // The percentage argument carries the batch position, not a percentage, so listeners
            // must read the StatusDoProgressoDeEnvio state object.
            _controleDeEnvioManualWorker.ReportProgress(
                loteAtualIndex, //Processamento, não há como saber uma percentual.
                new StatusDoProgressoDeEnvio
                {
                    LoteCorrente = process,
                    IndiceDoLoteCorrente = loteAtualIndex,
                    Mensagem = mensagem,
                    TotalDeLotes = totalDeLotes
                });
        }
    }
}
