/*
 * Resends delivery-receipt events to SEFAZ one at a time on a BackgroundWorker, which also carries
 * cancellation and progress. IniciaEnvioManualEmLote groups events by company, requires a settings
 * row for each company, logs and skips events already authorized, and passes the rest to
 * EnviarParaSefaz. That method sends or cancels inside a transaction according to the stored
 * status, waits a second, rereads the event and repeats until the status reaches an exit state.
 * AnuncieProgressso reports each batch by its 1-based position in the full list.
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

    public class ServicoDeRetransmicaoDoComprovanteDeEntrega
    {
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        public ServicoDeRetransmicaoDoComprovanteDeEntrega(BackgroundWorker controleDeEnvioManualWorker)
        {
            _controleDeEnvioManualWorker = controleDeEnvioManualWorker;
        }
        
        public void IniciaEnvioManualEmLote(List<EventProcessNfe> events)
        {
            // One batch id per event in input order, with duplicates kept, used only for progress
            // positions; First() throws on an empty list before anything is sent.
            var todosOsLotes = (from c in events
                let brachId = c.BatchId
                select brachId).ToList();
            var loteCorrente = todosOsLotes.First();

            //agrupar os lotes por Empresa
            var empresasGroup = events.GroupBy(x => x.CompanyId);
            // GroupBy keeps companies in order of first appearance, so events A (company 1), B
            // (company 2), C (company 1) are sent A, C, B.
            foreach (var eventos in empresasGroup)
            {
                if(_controleDeEnvioManualWorker.CancellationPending)
                    return ;

                var company = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, eventos.Key)).FirstOrDefault();
                // The settings row only gates the run: a missing one throws and stops everything,
                // after earlier companies were already sent.
                if(company == null)
                    throw new Exception(String.Format("Não encontrado Configuração da Empresa com o código [{0}]", eventos.Key));
                
                foreach (var evento in eventos)
                {
                    // Checks the status on the list item as passed in, not a fresh read.
                    if (evento.StatusEnum == ProcessStatusEnum.Authorized)
                    {
                        const string mensagem = "A retransmissão do lote [{0}] não é possível pois este evento já foi autorizado";
                        _eventProcessService.AddHistoric(evento, string.Format(mensagem, evento.BatchId));
                        continue;
                    }

                    EnviarParaSefaz(evento, todosOsLotes);
                    // Updated after the send returns, so the closing report names the last batch
                    // sent, or the first batch if every event was skipped.
                    loteCorrente = evento.BatchId;
                }
            }
            AnuncieProgressso(!_controleDeEnvioManualWorker.CancellationPending ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...",
                              loteCorrente, todosOsLotes);
        }
        
        private void EnviarParaSefaz(EventProcessNfe evento, List<long> brachIds)
        {
            try
            {
                var count = 0;
                var statusDeEnvio = new[] { ProcessStatusEnum.DadosComProblemas, ProcessStatusEnum.AssinandoXML, ProcessStatusEnum.ErroFatal, ProcessStatusEnum.ErroRejeicao, ProcessStatusEnum.ErroRejeicaoPrecisaReenviar, ProcessStatusEnum.EnviadoParaSefaz,
                    ProcessStatusEnum.RecebidoRetorno, ProcessStatusEnum.RecebidoRetornoValidado, ProcessStatusEnum.ValidandoRetorno, ProcessStatusEnum.Novo, ProcessStatusEnum.ErrorInternal};
                // The loop ends when the reread status is in this list. Some statuses are in both
                // lists, so an event still at Novo after the wait stops after one send, while
                // AssinandoXML, ErroFatal, ErroRejeicao, ValidandoRetorno and ErrorInternal are
                // only in the send list and get resent a second later.
                var statusParaSair = new[] { ProcessStatusEnum.Canceled, ProcessStatusEnum.RecebidoRetornoValidado,
                    ProcessStatusEnum.Authorized, ProcessStatusEnum.ErroRejeicaoPrecisaReenviar, ProcessStatusEnum.RecebidoRetorno, ProcessStatusEnum.EnviadoSefazFS,
                    ProcessStatusEnum.EnviadoParaSefaz, ProcessStatusEnum.Denegaded, ProcessStatusEnum.Novo, ProcessStatusEnum.DadosComProblemas, ProcessStatusEnum.Rejected, ProcessStatusEnum.CancelRejected};
                var evt = ObterEvento(evento.Id);
                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(evento.CompanyId);
                var company = _fabricaDeServicos.GetSettingByCompanyId(evt.CompanyId);

                var servicoDeComunicacao = new ServicoDeComunicacaoDaSefazWebService();
                AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", evt.BatchId, brachIds);
                // The first pass runs whatever the status, so an event that already reads
                // Authorized still waits one second and is reread before the loop ends.
                do
                {
                    count++;
                    if(_controleDeEnvioManualWorker.CancellationPending)
                        return;
                    
                    if (statusDeEnvio.Contains(evt.StatusEnum))
                    {
                        AnuncieProgressso(string.Format("[{0} Segundos] Enviando para a SEFAZ ... ", count), evt.BatchId, brachIds);
                        // Complete runs only when the send returns; an exception skips it and
                        // propagates out of the method, ending the batch.
                        using (var trans = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacao.EnvioDeEventoComprovanteDeEntrega(evt.BatchId, evt.Id, company);
                            trans.Complete();
                        }
                    }
                    if (evt.StatusEnum == ProcessStatusEnum.WaitingCancel)
                    {
                        AnuncieProgressso(string.Format("[{0} Segundos] Enviando cancelamento para a SEFAZ ... ", count), evt.BatchId, brachIds);
                        using (var trans = TransManager.GetTrans("default", true))
                        {
                            servicoDeComunicacao.CancelamentoDeEventoComprovanteDeEntrega(evt.BatchId, evt.Id, company);
                            trans.Complete();
                        }
                    }

                    Thread.Sleep(1000);
                    evt = ObterEvento(evento.Id);
                    
                    if(_controleDeEnvioManualWorker.CancellationPending)
                        return;
                    
                } while (!statusParaSair.Contains(evt.StatusEnum));
            }
            catch (ThreadAbortException)
            {
            }
        }

        private static EventProcessNfe ObterEvento(int eventId)
        {
            return DBInvOne.GetByKey<EventProcessNfe>(eventId);
        }
        
        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // The position is 1-based and goes out as ProgressPercentage: for batches [10, 20, 30]
            // and process 20, IndexOf gives 1, so the report is 2 of 3; an id not in the list
            // reports 0.
            var indiceDoProcessCorrente = (todosOsLotes.IndexOf(process) + 1);
            var totalDeLotes = todosOsLotes.Count;
            _controleDeEnvioManualWorker.ReportProgress(indiceDoProcessCorrente,
                new StatusDoProgressoDeEnvio
                    {
                        LoteCorrente = process,
                        IndiceDoLoteCorrente = indiceDoProcessCorrente,
                        Mensagem = mensagem,
                        TotalDeLotes = totalDeLotes,
                    }
                );
        }        
    }
}
