/*
 * Sends an NF-e summary by email to each company whose settings have EnviarResumoNfe set to true,
 * running on a BackgroundWorker that the caller supplies. IniciarEnvioDoResumo loads those
 * companies, then for each one checks for cancellation, reports progress and passes the company
 * and the summary's date range to ServicoDoResumoNfe. A failure for one company is reported
 * through the worker with the exception attached, and the loop goes on to the next company.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeResumoPorEmail
    {
        private BackgroundWorker _enviarResumoPorEmailWorker;
        private readonly InvoiceOne.DI.Processes.ServicoDoResumoNfe _servicoDoResumoNfe = new InvoiceOne.DI.Processes.ServicoDoResumoNfe();

        /// <summary>
        /// The worker must have WorkerReportsProgress enabled, because both progress methods call
        /// ReportProgress, which throws otherwise.
        /// </summary>
        public ServicoDeResumoPorEmail(BackgroundWorker enviarResumoPorEmailWorker)
        {
            _enviarResumoPorEmailWorker = enviarResumoPorEmailWorker;
        }

        internal void IniciarEnvioDoResumo(InformacoesDoResumo resumo)
        {
            var empresas = DBInvOne.GetAll<SettingCompany>(new KeyValuePair <string, object>(SettingCompany.FieldsName.EnviarResumoNfe, true)).ToList();
            // Progress positions come from a company's place in this id list; if two companies
            // share an id, IndexOf finds the first one.
            var todasAsEmpresas = empresas.Select( c => c.CompanyId.To<long>()).ToList();
            
            var todosOsLotes = empresas.Count;
            
            foreach (var empresa in empresas)
            {

                try
                {
                    // Cancellation is checked only before each company, so a send already under
                    // way finishes; returning skips all remaining companies.
                    if(_enviarResumoPorEmailWorker.CancellationPending)
                        return;

                    AnuncieProgressso(String.Format("... Enviando resumo para a empresa [{0}] - [{1}] ...", empresa.CompanyId, empresa.CompanyName), empresa.CompanyId, todasAsEmpresas);
                    EnviarResumo(empresa, resumo);
                }
                catch (Exception ex)
                {
                    AnunceProgressso(ex, empresa.CompanyId, todasAsEmpresas);
                }
            }
        }

        private void EnviarResumo(SettingCompany entidade, InformacoesDoResumo resumo)
        {
            _servicoDoResumoNfe.EnviarResumoNfe(entidade, resumo.DataInicio, resumo.DataFim);
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // The position is one-based: the third of five companies reports 3 with a total of 5.
            var indiceDoProcessCorrente = (todosOsLotes.IndexOf(process) + 1);
            var totalDeLotes = todosOsLotes.Count;
            _enviarResumoPorEmailWorker.ReportProgress(indiceDoProcessCorrente,
                new StatusDoProgressoDeEnvio
                    {
                        LoteCorrente = process,
                        IndiceDoLoteCorrente = indiceDoProcessCorrente,
                        Mensagem = mensagem,
                        TotalDeLotes = totalDeLotes,
                    }
                );
        }


        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // This position is IndexOf with no added offset, so a failure on the third company
            // reports 2.
            var indiceDoProcessCorrente = todosOsLotes.IndexOf(process);
            var totalDeLotes = todosOsLotes.Count;
            _enviarResumoPorEmailWorker.ReportProgress(indiceDoProcessCorrente,
                new StatusDoProgressoDeEnvio
                    {
                        LoteCorrente = process,
                        IndiceDoLoteCorrente = indiceDoProcessCorrente,
                        Mensagem = exception.Message,
                        Excecao = exception,
                        TotalDeLotes = totalDeLotes,
                    }
                );
        }        
    }

    /// <summary>
    /// Both dates are passed unchanged to EnviarResumoNfe for every company.
    /// </summary>
    public class InformacoesDoResumo
    {
        public DateTime DataInicio { get; set; }

        public DateTime DataFim { get; set; }
    }

}
