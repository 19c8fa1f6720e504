/*
 * Prints the DANFE of each batch id in a DadosDeImpressao on the BackgroundWorker given to the
 * constructor. Its PrintDialog supplies the printer and copy count, and its Simplificada flag the
 * document type. For each batch, the private overload prints every copy through ViewDanfe, records
 * the outcome as a print status through AuxiliarDeImpressao and commits a ConnTrans scope. Errors
 * are recorded as print errors, reported as worker progress and also shown on the application's
 * status bar. Cancellation is checked between batches.
 */
namespace InvoiceOne.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    using InvoiceOne.DI.Impressao.Impressora;
    using InvoiceOne.DI.Processes;

    using Nampula.UI;

    using TaxOne.DI.Sbo;

    public class ServicoDeImpressaoPdf
    {
        #region Constants and Fields

        /// <summary>
        ///     Worker do background process
        /// </summary>
        private readonly BackgroundWorker _controleDeImpressao;

        private readonly AuxiliarDeImpressao _auxiliarDeImpressao = new AuxiliarDeImpressao();

        private readonly ViewDanfe _viewDanfe = new ViewDanfe();

        #endregion

        #region Constructors and Destructors

        public ServicoDeImpressaoPdf(BackgroundWorker controleDeImpressao)
        {
            this._controleDeImpressao = controleDeImpressao;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Inicio do envio para SEFAZ
        /// </summary>
        /// <param name="dadosDeImpressao">
        /// The dados De Impressao.
        /// </param>
        public void IniciarImpressao(DadosDeImpressao dadosDeImpressao)
        {
            List<long> batches = dadosDeImpressao.Batches;
            PrintDialog printDialog = dadosDeImpressao.PrintDialog;
            bool simplificada = dadosDeImpressao.Simplificada;
            // First throws on an empty list, so at least one batch id is required.
            long primeiroDaLista = batches.First();

            this.AnuncieProgressso("... Iniciando processo ...", primeiroDaLista, batches);

            int tick = 1;
            foreach (long batchId in batches)
            {
                if (this._controleDeImpressao.CancellationPending)
                {
                    return;
                }

                this.IniciarImpressao(batchId, batches, printDialog, simplificada, tick);
                tick++;
            }

            // After a full run, tick - 1 equals batches.Count, so the finished message is
            // reported; cancellation returns earlier without it.
            this.AnuncieProgressso(tick - 1 == batches.Count ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", primeiroDaLista, batches);
        }
        
        private void IniciarImpressao(long batchId, List<long> batches, PrintDialog printDialog, bool simplificada, int tick)
        {
            try
            {
                this.AnuncieProgressso($"[{tick}] Iniciando impressão ...", batchId, batches);

                using (ConnTrans conn = new ConnTrans())
                {
                    try
                    {
                        bool impresso = true;

                        // PrintDanfe is called once per requested copy. With Copies at 0 the loop
                        // does not run, impresso stays true and the batch is recorded as printed.
                        for (int i = 0; i < printDialog.PrinterSettings.Copies; i++)
                        {
                            // &= does not short-circuit, so every copy is attempted. One false
                            // result, e.g. true, false, true for three copies, leaves impresso
                            // false.
                            impresso &= this._viewDanfe.PrintDanfe(batchId, printDialog, simplificada);
                        }

                        this.RegistrarStatusDeImpressao(batchId, printDialog, simplificada, impresso);

                        this.AnuncieProgressso($"[{tick}] Impressão finalizada ...", batchId, batches);
                    }
                    catch (Exception exception)
                    {
                        // The error is recorded before it is reported. If recording itself throws,
                        // the outer handler rewraps that exception and Commit is skipped.
                        this.RegistrarErroDeImpressao(batchId, printDialog, simplificada, exception);
                        this.AnunceProgressso(exception, batchId, batches);
                    }

                    // Commit runs after both success and a caught print error.
                    conn.Commit();
                }
            }
            catch (ThreadAbortException)
            {
                // Thread do processo foi finalizada
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// A false result is recorded as ErroImpressao with a file-not-found text. A true result is
        /// recorded as Impresso with the printer name and copy count.
        /// </summary>
        private void RegistrarStatusDeImpressao(long batchId, PrintDialog printDialog, bool simplificada, bool enviadoParaImpressora)
        {
            if (enviadoParaImpressora is false)
            {
                this._auxiliarDeImpressao.AtualizarStatusProcesso(batchId, StatusImpressaoEnum.ErroImpressao, "Arquivo do " + this.ObterNomeDoDocumento(simplificada) + " não encontrado para impressão.");
                return;
            }

            this._auxiliarDeImpressao.AtualizarStatusProcesso(
                batchId,
                StatusImpressaoEnum.Impresso,
                "Impressão manual do " + this.ObterNomeDoDocumento(simplificada) + " realizada. Impressora: "
                + printDialog.PrinterSettings.PrinterName + ", " + $"Cópias: {printDialog.PrinterSettings.Copies}");
        }

        /// <summary>
        /// The status text names the document type, the printer and the exception's message.
        /// </summary>
        private void RegistrarErroDeImpressao(long batchId, PrintDialog printDialog, bool simplificada, Exception exception)
        {
            this._auxiliarDeImpressao.AtualizarStatusProcesso(
                batchId,
                StatusImpressaoEnum.ErroImpressao,
                "Erro na impressão manual do " + this.ObterNomeDoDocumento(simplificada) + ". Impressora: " + printDialog.PrinterSettings.PrinterName + ". Erro: " + exception.Message);
        }

        private string ObterNomeDoDocumento(bool simplificada)
        {
            return simplificada ? "DANFE Simplificada" : "DANFE";
        }

        private void ExibirMsgDeErro(Exception exception)
        {
            // The null-conditional chain yields null when either inner exception is missing, and
            // the text then ends with " :: ".
            string mensagemDeErro = exception.Message + " :: " + exception.InnerException?.InnerException?.Message;
            this.SetTextOnStatusBar(mensagemDeErro, true);
        }

        private void SetTextOnStatusBar(string mensagem, bool error)
        {
            // The error flag chooses between error and success styling; the message is shown for
            // the medium duration.
            BoStatusBarMessageType tipoDeMensagem = error ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Success;

            //Exibe mensagem na Status Bar do Sap
            Nampula.UI.Application.GetInstance().SetTextOnStatusBar(mensagem, BoMessageTime.bmt_Medium, tipoDeMensagem);
        }

        #endregion

        #region Methods

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            var indice = todosOsLotes.IndexOf(process) + 1;
            var total = todosOsLotes.Count;
            this._controleDeImpressao.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = mensagem, TotalDeLotes = total });
        }

        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // No one is added, so the index is zero-based. Unlike the success overload, this one
            // also puts the error on the status bar.
            var indice = todosOsLotes.IndexOf(process);
            var total = todosOsLotes.Count; 
            this._controleDeImpressao.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = exception.Message, Excecao = exception, TotalDeLotes = total });
            this.ExibirMsgDeErro(exception);
        }

        #endregion
    }
}
