/*
 * Asks SEFAZ, through the API-based communication service, for the return of each NF-e batch in
 * turn and reports progress to a BackgroundWorker. For each batch it checks that the API is
 * enabled, loads the process and its company settings, and calls LeiaORetornoDaSefazApi. A failure
 * in one batch is reported and the loop moves on to the next batch. A pending cancellation stops
 * before the next batch and skips the closing message.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeConsultaNfeViaApi
    {
        private readonly BackgroundWorker _servicoDeConsultaNfeViaApi;
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        public ServicoDeConsultaNfeViaApi(BackgroundWorker controleDeEnvioManualWorker)
        {
            _servicoDeConsultaNfeViaApi = controleDeEnvioManualWorker;
        }

        internal void IniciarConsultaNfe(BatchesImpressao batchesImpressao)
        {
            // The list comes straight from batchesImpressao; First() throws when it is empty.
            List<long> todosOsLotesEnvolvidos = batchesImpressao.Batches;
            long ultimoLoteProcessado = todosOsLotesEnvolvidos.First(); // Primeiro Lote Processado
            AnuncieProgressso("... Iniciando processo ...", ultimoLoteProcessado, todosOsLotesEnvolvidos);

            // Counts batches from 1 and is used only as a label in the messages.
            int tick = 1;
            foreach (var batchId in todosOsLotesEnvolvidos)
            {
                if (_servicoDeConsultaNfeViaApi.CancellationPending) return;
                IniciarConsulta(batchId, todosOsLotesEnvolvidos, tick);
                ultimoLoteProcessado = batchId;
                tick++;
            }

            AnuncieProgressso(ultimoLoteProcessado == todosOsLotesEnvolvidos.Last() ?
                "... Processo Finalizado ..." :
                "... Alguns lotes não foram processados ...", ultimoLoteProcessado, todosOsLotesEnvolvidos);
        }

        private void IniciarConsulta(long batchId, List<long> batches, int tick)
        {
            try
            {
                AnuncieProgressso($"[{tick}] Iniciando consulta ...", batchId, batches);

                try
                {
                    // This check runs before the process is loaded; if it throws, the catch below
                    // reports it and the batch is skipped.
                    _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitado(batchId);
                    var procss = DBInvOne.GetByKey<Process>(batchId, "Processo da NF-e");
                    var companyConfig = _fabricaDeServicos.GetSettingByCompanyId(procss.CompanyId);
                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(companyConfig).LeiaORetornoDaSefazApi(batchId, companyConfig);

                    AnuncieProgressso($"[{tick}] Consulta finalizada ...", batchId, batches);
                }
				catch (Exception ex)
				{
					// The error is reported with the zero-based index, and control returns to the
					// batch loop.
					AnunceProgressso(ex, batchId, batches);
				}
			}
			catch (ThreadAbortException)
			{
				// Do nothing!
			}
			catch (Exception exc)
			{
				// Only the message is carried into the new exception; the original type and stack
				// trace are dropped.
				throw new Exception(exc.Message);
			}
		}

        /// <summary>
        /// Reports a one-based position, for example 2 of 3 for the second batch.
        /// </summary>
        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            var loteCorrente = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            _servicoDeConsultaNfeViaApi.ReportProgress(loteCorrente, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = loteCorrente,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }

		/// <summary>
		/// Reports the zero-based IndexOf together with the exception object, so the second batch
		/// shows as 1.
		/// </summary>
		private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
		{
			var loteCorrente = todosOsLotes.IndexOf(process);
			var totalDeLotes = todosOsLotes.Count;

			_servicoDeConsultaNfeViaApi.ReportProgress(loteCorrente, new StatusDoProgressoDeEnvio
			{
				LoteCorrente = process,
				IndiceDoLoteCorrente = loteCorrente,
				Mensagem = exception.Message,
				Excecao = exception,
				TotalDeLotes = totalDeLotes
			});
		}
	}
}
