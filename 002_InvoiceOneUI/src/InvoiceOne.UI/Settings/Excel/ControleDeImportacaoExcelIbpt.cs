/*
 * Imports IBPT tax-burden CSV files on a BackgroundWorker thread. IniciarImportacao walks each
 * file path, ObterArquivoDoExcel turns that file's rows into CargaTributariaIbpt objects, and
 * InserirCargasIbpt saves them one by one while reporting progress through the worker.
 * Cancellation is checked before the run, before each file and before each row, and simply
 * returns. A failure is reported as progress carrying the exception, shown on the status bar, and
 * then rethrown to end the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using System.Threading;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.UI;
using TaxOne.DI.Excel;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.Excel
{
    public class ControleDeImportacaoExcelIbpt
    {
        /// <summary>
        /// The worker that runs the import, used for every progress report and cancellation check;
        /// ReportProgress on it throws unless its WorkerReportsProgress is true.
        /// </summary>
        private readonly BackgroundWorker _controleDeImportacaoExel;

        public ControleDeImportacaoExcelIbpt(BackgroundWorker controleDeImportacaoExel)
        {
            _controleDeImportacaoExel = controleDeImportacaoExel;
        }

        public void IniciarImportacao(DadosDeImportacao dadosDeImportacao)
        {
            // total and tick feed the "[tick - total]" progress text. tick is the 1-based number
            // of the file being processed, so the second of three paths shows [2 - 3].
            int total = dadosDeImportacao.Diretorios.Count();
            int tick = 1;


            if (_controleDeImportacaoExel.CancellationPending)
                return;

            try
            {

                foreach (var item in dadosDeImportacao.Diretorios)
                {
                    if (_controleDeImportacaoExel.CancellationPending)
                        return;

                    var proximasCargasIbpt = new List<InvoiceOne.DI.Settings.CargaTributariaIbpt>();
                    // Takes the first UF code that appears anywhere in the path text. If none
                    // does, uf is null and every row of that file gets a null UF.
                    var uf = dadosDeImportacao.Ufs.Where(c => item.Contains(c)).FirstOrDefault();
                    proximasCargasIbpt = ObterArquivoDoExcel(item, uf);
                    InserirCargasIbpt(proximasCargasIbpt, tick, total);
                    tick++;
                }
            }
            catch (Exception exception)
            {
                // tick still holds the number of the file that failed, because it is only
                // incremented after a file has been fully saved.
                AnunceProgressso(exception, tick, total);
                Thread.Sleep(3000);
                // a falha chega ao fim do trabalho (RunWorkerCompleted), que a mostra no lugar do sucesso
                throw;
            }
        }

        private void InserirCargasIbpt(List<InvoiceOne.DI.Settings.CargaTributariaIbpt> novasConfiguracoes, int tick, int total)
        {
            var process = 1;

            // Rows are saved one at a time with Add. A cancel or a failure partway through leaves
            // the earlier rows of this file, and all earlier files, already stored.
            foreach (var configuracaoEspecifica in novasConfiguracoes)
            {

                // Progress is sent before the cancellation check, so the row shown may be one that
                // is then skipped. For example, the third row of file 2 of 3, where that file has
                // 50 rows, reports process 3, LoteCorrente 2 and TotalDeLotes 50.
                AnuncieProgressso($"[{tick} - {total}] Inserindo novas cargas tributárias do IBPT ...", process, tick,
                    novasConfiguracoes.Count);

                if (_controleDeImportacaoExel.CancellationPending)
                    return;

                configuracaoEspecifica.Add();
                process++;
            }
        }


        /// <summary>
        /// Reads the CSV at diretorio into a DataTable and maps each row by column position, 0 to
        /// 11, into a new, unsaved CargaTributariaIbpt tagged with uf. The column order must match
        /// the file layout exactly, and the text fields fall back to empty strings.
        /// </summary>
        public List<InvoiceOne.DI.Settings.CargaTributariaIbpt> ObterArquivoDoExcel(string diretorio, string uf)
        {

            var updloadDeArquivos = new ImportadorDeExcel();
            var _excelExportService = new ImportadorCargaTribIbpt();
            var dtTableExterno = _excelExportService.LerArquivoCsvCargaIbpt(diretorio);


            var novasconfiguracoesIpbt = new List<InvoiceOne.DI.Settings.CargaTributariaIbpt>();


            foreach (DataRow row in dtTableExterno.Rows)
            {
                var cargaIbpt = InvoiceOne.DI.DBInvOne.CreateObject<InvoiceOne.DI.Settings.CargaTributariaIbpt>();

                cargaIbpt.Codigo = row.ItemArray[0].To<int>();
                cargaIbpt.UF = uf;
                cargaIbpt.Ex = row.ItemArray[1].To<int>();
                cargaIbpt.Tipo = row.ItemArray[2].To<int>();
                cargaIbpt.Descricao = row.ItemArray[3].To<string>() ?? string.Empty;
                cargaIbpt.TribFedNacionais = row.ItemArray[4].To<decimal>().FormatPorcentagem(4);
                cargaIbpt.TribFedImportado = row.ItemArray[5].To<decimal>().FormatPorcentagem(4);
                cargaIbpt.TribEstadual = row.ItemArray[6].To<decimal>().FormatPorcentagem(4);
                cargaIbpt.TribMunicipal = row.ItemArray[7].To<decimal>().FormatPorcentagem(4);
                cargaIbpt.VigenciaInicio = row.ItemArray[8].To<DateTime>();
                cargaIbpt.VigenciaFim = row.ItemArray[9].To<DateTime>();
                cargaIbpt.Chave = row.ItemArray[10].To<string>() ?? string.Empty;
                cargaIbpt.Versao = row.ItemArray[11].To<string>() ?? string.Empty;

                novasconfiguracoesIpbt.Add(cargaIbpt);


            }
            return novasconfiguracoesIpbt;
        }

        /// <summary>
        /// The row index is passed both as the percentage argument and as IndiceDoLoteCorrente.
        /// TotalDeLotes gets whatever count the caller passes, which here is the row count of the
        /// current file.
        /// </summary>
        private void AnuncieProgressso(string mensagem, int process, int loteCorrente, int totalDeLotes)
        {
            _controleDeImportacaoExel.ReportProgress(process,
            new StatusDoProgressoDeEnvio
            {
                LoteCorrente = loteCorrente,
                IndiceDoLoteCorrente = process,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }

        private void AnunceProgressso(Exception exception, int process, int totalDeLotes)
        {
            _controleDeImportacaoExel.ReportProgress(process,
            new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = process,
                Mensagem = exception.Message,
                Excecao = exception,
                TotalDeLotes = totalDeLotes
            });
            ExibirMsgDeErro(exception);
        }

        private void ExibirMsgDeErro(Exception exception)
        {
            // If the exception has no inner exception two levels down, the null-conditional yields
            // null and the text simply ends with " :: ".
            var mensagem = exception.Message + " :: " + exception.InnerException?.InnerException?.Message;
            SetTextOnStatusBar(mensagem, true);
        }

        private void SetTextOnStatusBar(string mensagem, bool error)
        {
            // Errors use the error message type and everything else uses none; both are shown for
            // the medium duration.
            var typeErro = error ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_None;
            Application.GetInstance().SetTextOnStatusBar(mensagem, BoMessageTime.bmt_Medium, typeErro);
        }

    }
}
