/*
 * Synchronizes NF-e batches one at a time through SincronizadorCloudService on a BackgroundWorker
 * thread. IniciarSincronizacaoWebClient loops over the ids and checks cancellation before each
 * one. IniciarSincronizacao checks the API setting for the batch, loads its Process and
 * synchronizes the document with its events, reporting start, end or the exception through the
 * worker. A failing batch is reported and the loop moves on to the next one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Processes;


namespace InvoiceOne.UI.Services
{
    public class ServicoDeSincronizacaoWebClient
    {
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly BackgroundWorker _servicoDeConsultaNfeViaApi;
        private readonly SincronizadorCloudService _ServicoAuxiliar = new SincronizadorCloudService();

        public ServicoDeSincronizacaoWebClient(BackgroundWorker controleDeEnvioManualWorker)
        {
            _servicoDeConsultaNfeViaApi = controleDeEnvioManualWorker;
        }

        internal void IniciarSincronizacaoWebClient(List<long> batchaIds)
        {
            var todosOsLotes = batchaIds;
            // First() throws on an empty list. The list passed in is used directly as the progress
            // reference.
            var loteInicial = todosOsLotes.First();
            AnuncieProgressso("... Iniciando processo ...", loteInicial, todosOsLotes);
            // A 1-based round number that also labels each batch's messages. After a full pass it
            // equals Count + 1.
            var tick = 1;
            foreach (var batchIdEnum in todosOsLotes)
            {
                // Cancelling returns before the closing message is reported.
                if (_servicoDeConsultaNfeViaApi.CancellationPending)
                    return;
                
                IniciarSincronizacao(batchIdEnum, todosOsLotes, tick);
                tick++;
            }
            // Example: with three ids all handled, tick ends at 4, and 4 > 3 selects the finished
            // message.
            AnuncieProgressso(tick > todosOsLotes.Count ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", loteInicial, todosOsLotes);
        }

        private void IniciarSincronizacao(long batchId, List<long> batches, int tick)
        {
            try
            {
                AnuncieProgressso($"[{tick}] Iniciando sincronização ...", batchId, batches);
                // This catch reports any failure for the current batch without rethrowing, so the
                // loop continues with the next batch.
                try
                {
                    _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitado(batchId);

                    var process = DBInvOne.GetByKey<Process>(batchId, "Processo da NF-e");
                    
                    _ServicoAuxiliar.SincronizarDocumentoComEventos(process);

                    AnuncieProgressso($"[{tick}] sincronização finalizada ...", batchId, batches);
                }
                catch (Exception exception)
                {
                    AnunceProgressso(exception, batchId, batches);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //When user cancel task
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // A 1-based position. For [10,20,30], batch 10 gives 1 of 3. An id missing from the
            // list gives 0.
            var loteAtualIndex = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            _servicoDeConsultaNfeViaApi.ReportProgress(
                loteAtualIndex, //Processamento, não há como saber uma percentual.
                new StatusDoProgressoDeEnvio
                {
                    LoteCorrente = process,
                    IndiceDoLoteCorrente = loteAtualIndex,
                    Mensagem = mensagem,
                    TotalDeLotes = totalDeLotes
                });
        }

        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // Not incremented, so an error reports one less than a message for the same batch
            // does. A missing id gives -1.
            var loteAtualIndex = todosOsLotes.IndexOf(process);
            var totalDeLotes = todosOsLotes.Count;

            _servicoDeConsultaNfeViaApi.ReportProgress(
                loteAtualIndex, //Processamento, não há como saber uma percentual.
                new StatusDoProgressoDeEnvio
                {
                    LoteCorrente = process,
                    IndiceDoLoteCorrente = loteAtualIndex,
                    Mensagem = exception.Message,
                    Excecao = exception,
                    TotalDeLotes = totalDeLotes
                });
        }
    }
}
