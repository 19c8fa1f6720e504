/*
 * Runs a manual, batch-by-batch retransmission of fiscal events and reports its progress through a
 * caller-supplied BackgroundWorker. IniciaEnvioManualEmLote groups the events by company and loads
 * each company's setting. For each event it skips authorized ones, sends through EnviarParaSefaz
 * when the company's API is enabled, and otherwise only flags the event for later retransmission.
 * EnviarParaSefaz re-reads the event once a second, resending while its status calls for it, until
 * the status reaches a stopping state. Cancellation on the worker is checked per company and
 * around every polling pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    public class ServicoDeRetransmicaoDoPagamentoIntegralCreditoPresumido
    {
        /// <summary>
        /// Shared with the caller: its CancellationPending halts the work, and ReportProgress
        /// carries status messages back to it.
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        public ServicoDeRetransmicaoDoPagamentoIntegralCreditoPresumido(BackgroundWorker controleDeEnvioManualWorker) =>
            _controleDeEnvioManualWorker = controleDeEnvioManualWorker;

        public void IniciaEnvioManualEmLote(List<EventProcessNfe> events)
        {
            // Kept in input order so AnuncieProgressso can turn a batch id into a position. First
            // throws on an empty list.
            var brachIds = events.Select(c => c.BatchId).ToList();
            var primeiroBatchId = brachIds.First();

            foreach (var empresaEventos in events.GroupBy(x => x.CompanyId))
            {
                // Returning here also skips the final progress message.
                if (_controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                // A company without a setting throws and stops the rest of the run. Events handled
                // earlier keep their changes.
                var settingCompany = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, empresaEventos.Key))
                                                .FirstOrDefault() ?? throw new Exception($"Não encontrado Configuração da Empresa com o código [{empresaEventos.Key}]");

                foreach (var retransmitirEvento in empresaEventos)
                {
                    // Authorized events are never resent; the historic entry records why.
                    if (retransmitirEvento.StatusEnum == ProcessStatusEnum.Authorized)
                    {
                        var message = $"A retransmissão do lote [{retransmitirEvento.BatchId}] não é possível pois este evento já foi autorizado";
                        _eventProcessService.AddHistoric(retransmitirEvento, message);
                        continue;
                    }

                    if (settingCompany.ApiEnabled)
                    {
                        EnviarParaSefaz(retransmitirEvento, brachIds);
                        continue;
                    }

                    retransmitirEvento.SetAwaitingRetransmission();
                }
            }

            // The position reported is always that of the first batch, whichever batch finished
            // last.
            AnuncieProgressso(!_controleDeEnvioManualWorker.CancellationPending ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", primeiroBatchId, brachIds);
        }

        private void EnviarParaSefaz(EventProcessNfe evento, List<long> brachIds)
        {
            try
            {
                // Counts polling passes. Each pass sleeps 1000 ms, so the count is shown as
                // seconds, e.g. "[3 Segundos]" on the third pass.
                var inspecionaSeEevento = 0;

                // Statuses that cause a send on the current pass.
                var aguardandoRetransmissao = new[] { ProcessStatusEnum.AwaitingRetransmission, ProcessStatusEnum.Process,
                                                        ProcessStatusEnum.SomenteSaida, ProcessStatusEnum.IssueSefaz, ProcessStatusEnum.ErroXmlEnvio,
                                                        ProcessStatusEnum.ProntoParaAssinar, ProcessStatusEnum.ProntoParaEnviar, ProcessStatusEnum.EnviandoParaSefaz,
                                                        ProcessStatusEnum.Cancelando, ProcessStatusEnum.ConsultandoLote, ProcessStatusEnum.None };

                // Statuses that end the loop. Some also appear in the send list, such as None or
                // ProntoParaEnviar. An event in one of these is sent once and then stops if its
                // status is unchanged after the re-read. Statuses in neither list are polled
                // without being sent.
                var statusPermitido = new[] { ProcessStatusEnum.ProcessarCancelamento, ProcessStatusEnum.Cancelando, ProcessStatusEnum.Authorized, ProcessStatusEnum.ProntoParaAssinar,
                    ProcessStatusEnum.EnviandoParaSefaz, ProcessStatusEnum.Rejected, ProcessStatusEnum.ProntoParaEnviar, ProcessStatusEnum.Denegaded, ProcessStatusEnum.None};

                // Re-read from the database so the loop starts from the stored status, not the
                // caller's copy.
                var retransmitirEvento = ObterEvento(evento.Id);

                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(evento.CompanyId);
                var settingCompany = _fabricaDeServicos.GetSettingByCompanyId(retransmitirEvento.CompanyId);

                var serviceWrapper = new ServicoDeComunicacaoDaSefazWebService();

                AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", retransmitirEvento.BatchId, brachIds);

                do
                {
                    inspecionaSeEevento++;

                    if (_controleDeEnvioManualWorker.CancellationPending)
                    {
                        return;
                    }

                    if (aguardandoRetransmissao.Contains(retransmitirEvento.StatusEnum))
                    {
                        AnuncieProgressso($"[{inspecionaSeEevento} Segundos] Enviando para a SEFAZ ... ", retransmitirEvento.BatchId, brachIds);

                        // Each send gets its own transaction. Complete is reached only when the
                        // send returns without throwing.
                        using (var transacao = TransManager.GetTrans("default", true))
                        {
                            if (!EventoReformaTributariaTipos.Contem(retransmitirEvento.EventTypeEnum))
                            {
                                // Only ThreadAbortException is caught below, so this propagates
                                // out of IniciaEnvioManualEmLote and ends the whole batch run.
                                throw new Exception($"Retransmissão não implementada para o evento [{retransmitirEvento.EventTypeEnum}].");
                            }

                            serviceWrapper.EnvioDeEventoReformaTributaria(retransmitirEvento.BatchId, retransmitirEvento.Id, settingCompany, retransmitirEvento.EventTypeEnum);
                            transacao.Complete();
                        }
                    }

                    Thread.Sleep(1000);
                    // The fresh status decides both the next send and the loop exit.
                    retransmitirEvento = ObterEvento(evento.Id);

                    if (_controleDeEnvioManualWorker.CancellationPending)
                    {
                        return;
                    }

                } while (!statusPermitido.Contains(retransmitirEvento.StatusEnum));
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// Primary-key read, used for the initial load and for every poll.
        /// </summary>
        private static EventProcessNfe ObterEvento(int eventId)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(eventId);
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // IndexOf returns the first match, and adding 1 makes the position 1-based. With lotes
            // [10, 20, 30] and process 20, this reports 2 of 3. An id not in the list gives 0.
            var indiceDoLoteCorrente = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            // BackgroundWorker throws InvalidOperationException here unless WorkerReportsProgress
            // is true.
            _controleDeEnvioManualWorker.ReportProgress(indiceDoLoteCorrente,
                                                        new StatusDoProgressoDeEnvio
                                                        {
                                                            LoteCorrente = process,
                                                            IndiceDoLoteCorrente = indiceDoLoteCorrente,
                                                            Mensagem = mensagem,
                                                            TotalDeLotes = totalDeLotes
                                                        });
        }
    }
}
