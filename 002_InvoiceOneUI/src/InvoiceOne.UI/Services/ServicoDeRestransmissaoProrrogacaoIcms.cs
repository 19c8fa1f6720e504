/*
 * Retransmits ICMS extension (prorrogação) events to SEFAZ one at a time on a BackgroundWorker.
 * IniciarEnvioManualLote keeps the event list for progress indices, checks the company setting,
 * skips events already registered and hands each remaining event to EnviarParaSefaz.
 * EnviarParaSefaz emits through the web service inside a transaction and repeats once a second
 * until the event's status is in a stop set or cancellation is requested. Each pass reports the
 * newest history text for the event.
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
using Nampula.DI;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeRestransmissaoProrrogacaoIcms
    {
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        private readonly EventoProrrogacaoServico _eventoProrrogacao = new EventoProrrogacaoServico();
        /// <summary>
        /// Replaced on each IniciarEnvioManualLote call and read by AnuncieProgressso to turn an
        /// event into its position in the batch.
        /// </summary>
        private List<EventProcessNfe> _eventos = new List<EventProcessNfe>();
        private readonly ServicoDeComunicacaoDaSefazWebService _servicoDeComunicacaoWebService = new ServicoDeComunicacaoDaSefazWebService();

        public ServicoDeRestransmissaoProrrogacaoIcms(BackgroundWorker backgroundWorker)
        {
            _controleDeEnvioManualWorker = backgroundWorker;
        }

        /// <summary>
        /// Cancellation is checked once here, before the loop, and again inside each
        /// EnviarParaSefaz pass. Exceptions other than ThreadAbortException reach the caller and
        /// stop the remaining events; these include the missing-setting one and any raised while
        /// sending.
        /// </summary>
        public void IniciarEnvioManualLote(List<EventProcessNfe> events)
        {
            try
            {
                if (_controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                _eventos = events;
                // The setting is looked up only for the first event's company and reused for every
                // event. An empty list yields no setting but never throws, since the null check is
                // inside the loop.
                var companyId = events.Select(c => c.CompanyId).FirstOrDefault();
                var setting = DBInvOne.GetAll<DI.Settings.SettingCompany>(new KeyValuePair<string, object>(DI.Settings.SettingCompany.FieldsName.CompanyId, companyId)).FirstOrDefault();
                foreach (var item in events)
                {
                    if (setting == null)
                        throw new Exception($"Não encontrado Configuração da Empresa com o código [{item.CompanyId}]");
                    // Events waiting for cancel or for cancel undo go through SetWaitForReturn
                    // before the registered check and the send.
                    if (item.StatusId == (int)ProcessStatusEnum.WaitingCancel
                        || item.StatusId == (int)ProcessStatusEnum.WaitForCancelUndo)
                        item.SetWaitForReturn();

                    if (item.StatusId == (int)ProcessStatusEnum.Registrado)
                    {
                        var historico = $"A retransmissão de número [{item.Id}] não foi possível pois este evento já foi deferido";
                        _eventoProrrogacao.AddHistoric(item, historico);
                        continue;
                    }

                    EnviarParaSefaz(item);
                }
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// The loop condition reads StatusEnum on the evento object passed in, and nothing in this
        /// method reloads it. The loop therefore ends only when that object's status reaches a stop
        /// value. Otherwise it repeats every second until cancellation, and it does not send while
        /// the status is outside allowStatus.
        /// </summary>
        private void EnviarParaSefaz(EventProcessNfe evento)
        {
            var count = 0;
            var allowStatus = new[]
            {
                ProcessStatusEnum.WaitForCancelDisabling,
                ProcessStatusEnum.NotSend,
                ProcessStatusEnum.AwaintingReturn,
                ProcessStatusEnum.Exception,
                ProcessStatusEnum.WaitingCancel,
                ProcessStatusEnum.WaitForCancelUndo
            };
            var statusParaAbort = new[]
            {
                ProcessStatusEnum.NotCompleted,
                ProcessStatusEnum.WaitingCancel,
                ProcessStatusEnum.WaitForCancelUndo,
                ProcessStatusEnum.Registrado,
                ProcessStatusEnum.RenewalFailed,
                ProcessStatusEnum.RenewalRejected,
                ProcessStatusEnum.Exception,
                ProcessStatusEnum.Authorized
            };
            
            AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", evento);

            do
            {
                count++;
                if (_controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                if (allowStatus.Contains(evento.StatusEnum))
                {
                    AnuncieProgressso($"[{count} Segundos] Enviando evento para a SEFAZ ... ", evento);
                    // Complete is called only if the emit call returns; an exception leaves the
                    // scope uncompleted and propagates out, since nothing in this method catches
                    // it.
                    using (var scope = TransManager.GetTrans("default", true))
                    {
                        _servicoDeComunicacaoWebService.EmitirEventoDeProrrogacaoIcms(evento);
                        scope.Complete();
                    }

                    AnuncieProgressso($"[{count}] Verificando retorno do evento na SEFAZ ... ", evento);
                }

                // Pausa de 1 segundo para o banco de dados se recuperar!
                Thread.Sleep(1000);

                if (_controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                // Yields null when the event has no history, which shows up as empty brackets in
                // the message.
                var historico = ObterUltimosHistorico(evento);
                AnuncieProgressso($"[{count}] Mensagem retornada ... [{historico}] ", evento);
            }
            while (!statusParaAbort.Contains(evento.StatusEnum));
        }

        private string ObterUltimosHistorico(EventProcessNfe evento)
        {
            var lista = DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, evento.Id));
            return lista.OrderBy(c => c.DateAdd).LastOrDefault()?.Hist;
        }

        /// <summary>
        /// One-based position of the event in the last list given to IniciarEnvioManualLote; the
        /// reported lot is the event's ProcessBatchId, not the event id.
        /// </summary>
        private void AnuncieProgressso(string mensagem, EventProcessNfe evento)
        {
            var currentIndex = _eventos.IndexOf(evento) + 1;
            var totalDeLotes = _eventos.Count;

            _controleDeEnvioManualWorker.ReportProgress(currentIndex, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = evento.ProcessBatchId,
                IndiceDoLoteCorrente = currentIndex,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }
    }
}
