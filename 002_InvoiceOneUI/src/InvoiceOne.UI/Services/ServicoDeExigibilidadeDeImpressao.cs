/*
 * Runs ProcessService.AtualizarExImpressao for each batch id of a BatchesImpressao on the
 * BackgroundWorker given to the constructor, reporting progress through that worker. The public
 * method announces the start, checks for cancellation before each batch and delegates to the
 * private per-batch overload. That overload reports the start, then either success or the caught
 * error. A failing batch does not stop the others, and progress indices come from the batch's
 * position in the full list.
 */
namespace InvoiceOne.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using InvoiceOne.DI.Processes;

    public class ServicoDeExigibilidadeDeImpressao
    {
        #region Constants and Fields

        /// <summary>
        ///     Worker do background process
        /// </summary>
        private readonly BackgroundWorker _controleDeImpressao;

        private readonly ProcessService _processService = new ProcessService();

        #endregion

        #region Constructors and Destructors

        public ServicoDeExigibilidadeDeImpressao(BackgroundWorker controleDeImpressao)
        {
            this._controleDeImpressao = controleDeImpressao;
        }

        #endregion

        #region Public Methods and Operators
        
        /// <summary>
        ///     Inicio do envio para SEFAZ
        /// </summary>
        /// <param name="impressao">
        /// The dados De Impressao.
        /// </param>
        public void IniciarAtualizacao(BatchesImpressao impressao)
        {
            List<long> batches = impressao.Batches;
            // First throws on an empty list, so at least one batch id is required.
            long primeiroDaLista = batches.First();

            this.AnuncieProgressso("... Iniciando processo ...", primeiroDaLista, batches);

            int tick = 1;
            foreach (long batchId in batches)
            {
                // Checked only between batches; returning here skips the closing message.
                if (this._controleDeImpressao.CancellationPending)
                {
                    return;
                }

                this.IniciarAtualizacao(batchId, batches, tick);
                tick++;
            }

            // A full run leaves tick at batches.Count + 1, so the finished message is reported.
            this.AnuncieProgressso(tick > batches.Count ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", primeiroDaLista, batches);
        }
        
        private void IniciarAtualizacao(long batchId, List<long> batches, int tick)
        {
            try
            {
                this.AnuncieProgressso($"[{tick}] Iniciando atualização ...", batchId, batches);

                try
                {
                    // No ConnTrans scope is opened around this update.
                    this._processService.AtualizarExImpressao(batchId);

                    this.AnuncieProgressso($"[{tick}] Atualização finalizada ...", batchId, batches);
                }
                catch (Exception exception)
                {
                    // The error is reported and swallowed, so the next batch still runs.
                    this.AnunceProgressso(exception, batchId, batches);
                }
            }
            catch (ThreadAbortException)
            {
                // Thread do processo foi finalizada
            }
            catch (Exception ex)
            {
                // The caller gets a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region Methods

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // A 1-based index: for [5, 7], batch 7 reports 2 of 2; an absent id reports 0.
            var indice = todosOsLotes.IndexOf(process) + 1;
            var total = todosOsLotes.Count;
            this._controleDeImpressao.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = mensagem, TotalDeLotes = total });
        }

        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // No one is added here, so an error on batch 7 in [5, 7] reports 1.
            var indice = todosOsLotes.IndexOf(process);
            var total = todosOsLotes.Count; 
            this._controleDeImpressao.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = exception.Message, Excecao = exception, TotalDeLotes = total });
        }

        #endregion
    }
}
