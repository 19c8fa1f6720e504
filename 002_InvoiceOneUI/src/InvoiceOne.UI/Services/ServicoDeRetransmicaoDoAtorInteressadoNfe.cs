/*
 * Retransmits NF-e interested-party events to SEFAZ in a manual batch run driven by a caller-owned
 * BackgroundWorker. IniciaEnvioManualEmLote groups events by company, loads each company's
 * settings, and then skips, marks or sends each event. Sending goes through EnviarParaSefaz, which
 * polls the event's stored status about once per second and resends while that status calls for
 * it. Progress messages and cancellation checks both go through the shared worker, whose
 * ReportProgress throws unless progress reporting is enabled on it.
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
using TaxOne.Tipos; 

namespace InvoiceOne.UI.Services
{
    public class ServicoDeRetransmicaoDoAtorInteressadoNfe
    {
        /// <summary>
        /// Cancellation is checked before each company group and before and after each poll, so a
        /// cancel takes effect between sends, not during one.
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        public ServicoDeRetransmicaoDoAtorInteressadoNfe(BackgroundWorker controleDeEnvioManualWorker)
        {
            _controleDeEnvioManualWorker = controleDeEnvioManualWorker;
        }

        public void IniciaEnvioManualEmLote(List<EventProcessNfe> events)
        {
            // Batch ids keep input order and number the progress reports; First throws on an empty
            // list, so at least one event is required.
            var todosOsLotes = events.Select(c => c.BatchId).ToList();
            var primeiroLote = todosOsLotes.First();

            foreach (var grupoPorEmpresa in events.GroupBy(x => x.CompanyId))
            {
                if (_controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                // A missing company setting throws and stops the whole run, leaving events of
                // companies already handled as they are.
                var item = DBInvOne.GetAll<SettingCompany>(
                    new KeyValuePair<string, object>(
                        SettingCompany.FieldsName.CompanyId,
                        grupoPorEmpresa.Key))
                    .FirstOrDefault();

                if (item == null)
                {
                    throw new Exception($"Não encontrado Configuração da Empresa com o código [{grupoPorEmpresa.Key}]");
                }

                foreach (var evento in grupoPorEmpresa)
                {
                    // An already authorized event is only logged to its history and never resent.
                    if (evento.StatusEnum == ProcessStatusEnum.Finalizado_Integracao)
                    {
                        var message = $"A retransmissão do lote [{evento.BatchId}] não é possível pois este evento já foi autorizado";
                        _eventProcessService.AddHistoric(evento, message);
                        continue;
                    }

                    // With the company API disabled, the event is marked for later retransmission
                    // instead of contacting SEFAZ.
                    if (!item.ApiEnabled)
                    {
                        evento.SetAwaitingRetransmission();
                        continue;
                    }

                    EnviarParaSefaz(evento, todosOsLotes);
                }
            }

            // Reported against the first batch, so the final report shows index 1.
            AnuncieProgressso(!_controleDeEnvioManualWorker.CancellationPending ? $"... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", primeiroLote, todosOsLotes);
        }

        private void EnviarParaSefaz(EventProcessNfe evento, List<long> brachIds)
        {
            try
            {
                int tentativas = 0;

                // A send happens on an iteration only when the reloaded status is one of these.
                var processseDeEnvio = new[]
                {
                    ProcessStatusEnum.AwaitingRetransmission,
                    ProcessStatusEnum.Analise,
                    ProcessStatusEnum.AguardandoRetornoAutomaticoSefaz,
                    ProcessStatusEnum.FalhaNaComunicacao,
                    ProcessStatusEnum.Erro,
                    ProcessStatusEnum.Finalizado,
                    ProcessStatusEnum.Rejected,
                    ProcessStatusEnum.RejeicaoPorDuplicidadeSerial,
                    ProcessStatusEnum.NaoFoiPossivelEnviar,
                    ProcessStatusEnum.Process,
                    ProcessStatusEnum.Nulo
                };

                // Polling ends once the status is one of these. Several statuses, such as Rejected
                // or Finalizado, are in both lists, so after a send a Rejected reload stops the
                // loop; a status in neither list keeps polling without resending.
                var processosRetransmissao = new[]
                {
                    ProcessStatusEnum.CancelRejected,
                    ProcessStatusEnum.NaoFoiPossivelEnviar,
                    ProcessStatusEnum.Finalizado_Integracao,
                    ProcessStatusEnum.Finalizado,
                    ProcessStatusEnum.RejeicaoPorDuplicidadeSerial,
                    ProcessStatusEnum.UsuarioSemPermissao,
                    ProcessStatusEnum.Rejected,
                    ProcessStatusEnum.AguardandoCancelamentoProcessamentoSap,
                    ProcessStatusEnum.Nulo
                };

                // The event is reloaded by id so its status reflects the stored record rather than
                // the passed instance.
                var evento_comApi = ObterEvento(evento.Id);
                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(evento.CompanyId);

                var dadosDeAcessoWebServices = _fabricaDeServicos.GetSettingByCompanyId(evento_comApi.CompanyId);
                var _servico = new ServicoDeComunicacaoDaSefazWebService();

                AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", evento_comApi.BatchId, brachIds);

                do
                {
                    // Counts loop iterations; each waits one second, so the message shows the
                    // count as seconds.
                    tentativas++;

                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                    if (processseDeEnvio.Contains(evento_comApi.StatusEnum))
                    {
                        AnuncieProgressso($"[{tentativas} Segundos] Enviando para a SEFAZ ... ", evento_comApi.BatchId, brachIds);
                        // Complete is reached only if the send returns without throwing.
                        using (var conexao = TransManager.GetTrans("default", true))
                        {
                            _servico.EnvioDeEventoAtorInteressadoNfe(evento_comApi.BatchId, evento_comApi.Id, dadosDeAcessoWebServices);
                            conexao.Complete();
                        }
                    }

                    // The one-second wait spaces the polls; the reload then picks up whatever
                    // status the send or another process stored.
                    Thread.Sleep(1000);
                    evento_comApi = ObterEvento(evento.Id);

                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                } while (!processosRetransmissao.Contains(evento_comApi.StatusEnum));
            }
            catch (ThreadAbortException)
            {
            }
        }

        private static EventProcessNfe ObterEvento(int eventId)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(eventId, null);
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // Position is one-based: with batches [10, 20, 30] and process 20 this gives 2 of 3;
            // an absent id gives 0, and a repeated id reports its first position.
            var indiceDoLoteCorrente = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            _controleDeEnvioManualWorker.ReportProgress(indiceDoLoteCorrente, new StatusDoProgressoDeEnvio() { LoteCorrente = process, IndiceDoLoteCorrente = indiceDoLoteCorrente, Mensagem = mensagem, TotalDeLotes = totalDeLotes });
        }
    }
}
