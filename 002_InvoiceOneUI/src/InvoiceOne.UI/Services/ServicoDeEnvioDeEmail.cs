/*
 * Sends e-mail for each batch id in a list on the BackgroundWorker given to the constructor,
 * reporting progress through that worker. The list overload announces the start, checks for
 * cancellation before each batch and hands each id to the per-batch overload, which calls
 * SendMailService inside a ConnTrans scope. A failed send is reported as progress and does not
 * stop the remaining batches. Each progress payload is a StatusDoProgressoDeEnvio whose index
 * comes from the batch's position in the full list.
 */
namespace InvoiceOne.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using InvoiceOne.DI.Processes;

    using TaxOne.DI.Sbo;

    public class ServicoDeEnvioDeEmail
    {
        #region Constants and Fields

        /// <summary>
        ///     Worker do background process
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioDeEmail;

        private readonly SendMailService _sendMailService = new SendMailService();

        #endregion

        #region Constructors and Destructors

        public ServicoDeEnvioDeEmail(BackgroundWorker controleDeEnvioDeEmail)
        {
            this._controleDeEnvioDeEmail = controleDeEnvioDeEmail;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Inicia o envio de emails
        /// </summary>
        /// <param name="batches">
        ///     Lista de Lote para processamento
        /// </param>
        public void IniciarEnvioDeEmail(List<long> batches)
        {
            // First throws on an empty list, so at least one batch id is required; the first id
            // places the opening and closing messages at index 1.
            long primeiroDaLista = batches.First();
            this.AnuncieProgressso("... Iniciando processo ...", primeiroDaLista, batches);

            int tick = 1;
            foreach (long batchId in batches)
            {
                // Cancellation is checked only between batches, so a send already under way
                // finishes; returning here skips the closing message.
                if (this._controleDeEnvioDeEmail.CancellationPending)
                {
                    return;
                }

                this.IniciarEnvioDeEmail(batchId, batches, tick);
                tick++;
            }

            // When the loop runs to the end, tick is batches.Count + 1 (4 for three batches), so
            // the finished message is reported.
            this.AnuncieProgressso(tick > batches.Count ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", primeiroDaLista, batches);
        }

        /// <summary>
        ///     Inicia o envio de email
        /// </summary>
        /// <param name="batchId">
        ///     Lote de Id do processo
        /// </param>
        /// <param name="batches">
        ///     Lista com todos os Lotes a ser processado
        /// </param>
        /// <param name="tick">
        ///     Indice do processo [1/...]
        /// </param>
        public void IniciarEnvioDeEmail(long batchId, List<long> batches, int tick)
        {
            try
            {
                this.AnuncieProgressso($"[{tick}] Iniciando envio de e-mail ...", batchId, batches);
                using (ConnTrans conn = new ConnTrans())
                {
                    try
                    {
                        // Envio de e-mail
                        _sendMailService.SendMail(batchId, false, false, InvoiceOne.DI.Settings.EnvioDeEmailStatusEnum.Nenhum);
                        this.AnuncieProgressso($"[{tick}] E-mail enviado ...", batchId, batches);
                    }
                    catch (Exception exception)
                    {
                        // The failure is reported and swallowed, so the caller's loop goes on to
                        // the next batch.
                        this.AnunceProgressso(exception, batchId, batches);
                    }

                    // Commit runs after both a successful and a failed send, because the inner
                    // catch absorbs the send's exception.
                    conn.Commit();

                }
            }
            catch (ThreadAbortException)
            {
                // Thread do processo foi finalizada
            }
            catch (Exception ex)
            {
                // Only the message is carried over: the caller gets a plain Exception without the
                // original type, stack trace or inner exception.
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reports a 1-based index found by IndexOf: for [10, 20, 30], batch 20 gives 2 of 3. A
        /// duplicate id reports its first position, and an absent id gives 0.
        /// </summary>
        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            var indice = todosOsLotes.IndexOf(process) + 1;
            var total = todosOsLotes.Count;
            this._controleDeEnvioDeEmail.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = mensagem, TotalDeLotes = total });
        }

        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // No one is added here, so a failure on batch 20 in [10, 20, 30] reports 1. The
            // exception itself travels in Excecao.
            var indice = todosOsLotes.IndexOf(process);
            var total = todosOsLotes.Count;
            this._controleDeEnvioDeEmail.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = exception.Message, Excecao = exception, TotalDeLotes = total });
        }

        #endregion
    }
}
