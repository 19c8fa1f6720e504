/*
 * Runs a manual NF-e cancellation for a list of processes on a BackgroundWorker thread and reports
 * each step to the UI through ReportProgress. IniciaCancelamento goes through the batches in
 * order. For each one it re-reads the process, submits it for cancellation when needed, and then
 * picks a follow-up path from the company settings. It can stop there, poll the database through
 * SendCancel, or talk to SEFAZ through SendCancelApi. Both polling loops check CancellationPending
 * between steps and sleep about a second between reads. A loop ends when the status reaches one of
 * its listed statuses, or, after about 60 seconds, with a TimeOut history entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.DI.Sbo;

namespace InvoiceOne.UI.Services
{
	public class ServicoDeCancelamentoManualDaNfe
	{
		/// <summary>
		/// Shared by every method here: CancellationPending is polled between steps, and every
		/// progress message goes through ReportProgress, which throws unless the caller created the
		/// worker with WorkerReportsProgress set.
		/// </summary>
		private readonly BackgroundWorker _controleDeCancelamentoWorker;
		private readonly ProcessService _procService = new ProcessService();
		private readonly SettingService _settingService = new SettingService();
		private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

		public ServicoDeCancelamentoManualDaNfe(BackgroundWorker controleDeCancelamentoWorker)
		{
			_controleDeCancelamentoWorker = controleDeCancelamentoWorker;
		}

		public void IniciaCancelamento(List<Process> processes, string reason, string protocol, bool isExtemporaneos)
		{
			// Only the batch IDs are kept, because each process is re-read inside the loop to get
			// its current status; First() below throws when the list is empty.
			var todosOsLotesEnvolvidos = processes.Select(c => c.BatchId).ToList();

			// Updated after each batch finishes, and compared with the list's last entry to choose
			// the closing message.
			long ultimoLoteProcessado = todosOsLotesEnvolvidos.First();
			AnuncieProgressso("... Iniciando processo ...", ultimoLoteProcessado, todosOsLotesEnvolvidos);

			foreach (var batchId in todosOsLotesEnvolvidos)
			{
				// A pending cancellation returns at once and skips the closing progress message.
				if (_controleDeCancelamentoWorker.CancellationPending) return;
				var processStr = _procService.GetProcess(batchId);

				// A batch that is already waiting for cancellation is not submitted again; it goes
				// straight to polling.
				if (processStr.StatusEventoIdEnum == ProcessStatusEnum.WaitingForCancelation)
				{
					SendCancel(batchId, todosOsLotesEnvolvidos);
					ultimoLoteProcessado = batchId;
					continue;
				}

				var company = _settingService.GetSettingByCompanyId(processStr.CompanyId);

				// SendToCancel takes a list, so the single process is wrapped; reason, protocol
				// and isExtemporaneos pass through unchanged.
				_procService.SendToCancel(new List<Process> { processStr }, company, reason, protocol, isExtemporaneos);

				// With this company flag set, nothing is polled here and the batch is counted as
				// processed right after submission.
				if (company.SandCancelForService)
				{
					ultimoLoteProcessado = batchId;
					continue;
				}

				if (company.ApiEnabled)
				{
					SendCancelApi(batchId, todosOsLotesEnvolvidos);
					ultimoLoteProcessado = batchId;
				}
				else
				{
					SendCancel(batchId, todosOsLotesEnvolvidos);
					ultimoLoteProcessado = batchId;
				}
			}

			AnuncieProgressso(
				ultimoLoteProcessado == todosOsLotesEnvolvidos.Last() ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...",
				ultimoLoteProcessado, todosOsLotesEnvolvidos);
		}

		/// <summary>
		/// Polls one batch until its event status reaches a listed status or about 60 seconds pass.
		/// Each round reads the process; if it is WaitingForCancelation, the round does the
		/// SAP-side cancellation and resets the event status. It then sleeps, re-reads the process,
		/// and ends the loop on a listed status (committing a status update) or on timeout (writing
		/// a TimeOut history entry).
		/// </summary>
		public void SendCancel(long batchId, List<long> batches)
		{
			try
			{
				var tick = 0;
				// Statuses that trigger the SAP cancellation step in a round.
				ProcessStatusEnum[] stsStarCancelamento =
				{
					ProcessStatusEnum.WaitingForCancelation
				};

				//Aguarda confirmação do cancelando do item
				ProcessStatusEnum[] itensQueAindaNaoForamProcessados =
				{
					ProcessStatusEnum.CancelaSAP,
					ProcessStatusEnum.CancelaInutilizacao,
					ProcessStatusEnum.CancelaInutilizando,
					ProcessStatusEnum.Disabled,
					ProcessStatusEnum.CancelamentoOk,
					ProcessStatusEnum.CancelamentoNegado,
					ProcessStatusEnum.DisablingErrorSAP,
					ProcessStatusEnum.Erro
				};

				var inicioDoEnvio = DateTime.Now;
				while (true)
				{
					var fimDoCiclo = DateTime.Now;
					// Elapsed time is taken at the start of the round, before the two one-second
					// sleeps, so the timeout check at the end sees a value about two seconds old.
					var ts = fimDoCiclo.Subtract(inicioDoEnvio);

					var emSegundos = ts.TotalSeconds;
					// tick is incremented again later in the round, so the counter shown to the
					// user goes 1, 3, 5 and so on.
					tick++;

					var msg = $"[{tick}] Verificando retorno da NF-e ... ";
					AnuncieProgressso(msg, batchId, batches);
					var processStr = _procService.GetProcess(batchId);
					if (_controleDeCancelamentoWorker.CancellationPending) return;
					if (stsStarCancelamento.Contains(processStr.StatusEventoIdEnum))
					{
						var canceled = false;
						// Verifica histórico do lote
						var batchProcessoHist = _procService.GetProcessHist(processStr.BatchId);

						try
						{
							msg = $"[{tick}] Início do cancelamento no SAP ... ";
							AnuncieProgressso(msg, batchId, batches);

							// Checking the history first means a document already cancelled is not
							// cancelled again in SAP; only its status is updated.
							if (_procService.DocWasCanceled(batchProcessoHist))
							{
								_procService.SetUpdateDisablingOrCanceledStatus(batchProcessoHist);
								canceled = true;
							}

							if (canceled)
							{
								_procService.UpdateStatus(batchProcessoHist, false, false);
							}
							else
							{
								//Faz o cancelamento no SAP
								canceled = _procService.CancelSboDocument(batchProcessoHist);
								if (canceled)
								{
									_procService.SetUpdateDisablingOrCanceledStatus(batchProcessoHist);
									_procService.UpdateStatus(batchProcessoHist, false, false);
								}
							}
						}
						catch (Exception ex)
						{
							// A failure in the SAP step is reported as progress, and the loop goes
							// on to the status checks.
							AnunceProgressso(ex, batchId, batches);
						}

						// Atualiza o status do documento
						processStr = _procService.GetProcess(processStr.BatchId);
						// The process is re-read above because the SAP calls may have changed it;
						// this copies its StatusIdEnum into the event status.
						_procService.SetStatusDoEvento(processStr, processStr.StatusIdEnum);
					}

					tick++;

					//Aguarda um segundo para dar oportunidade para a thread de progresso responder!
					Thread.Sleep(1000);

					if (_controleDeCancelamentoWorker.CancellationPending) return;

					processStr = _procService.GetProcess(processStr.BatchId);
					if (itensQueAindaNaoForamProcessados.Contains(processStr.StatusEventoIdEnum))
					{
						var batchProcessoHist = _procService.GetProcessHist(processStr.BatchId);
						// The transaction is committed even when UpdateStatus failed, because the
						// exception is caught inside the scope; break then ends polling for this
						// batch.
						using (var scope = new ConnTrans())
						{
							try
							{
								_procService.UpdateStatus(batchProcessoHist, false, false);
							}
							catch (Exception ex)
							{
								AnunceProgressso(ex, batchId, batches);
							}

							scope.Commit();
							break;
						}
					}

					// The timeout applies only while the status is outside the final list. For
					// example, a status that is still unchanged in a round that started 60 seconds
					// or more after the start gets a history entry and ends the loop.
					if (!itensQueAindaNaoForamProcessados.Contains(processStr.StatusEventoIdEnum) && emSegundos >= 60)
					{
						const ProcessStatusEnum level = ProcessStatusEnum.TimeOut;
						var hist = $"Tentativa de cancelamento do lote: {processStr.BatchId} excedeu o tempo limite." +
							"\nO cancelamento do documento deve ser realizado pelo SAP." +
							"\nVerifique se os serviços estão ativos.";

						_procService.AddHistorico(processStr, hist, level);
						break;
					}
					Thread.Sleep(1000);
				}
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception exc)
			{
				// Only the message is carried into the new exception; the original type and stack
				// trace are dropped.
				throw new Exception(exc.Message);
			}
		}

		/// <summary>
		/// Drives the cancellation through the SEFAZ communication service that the factory builds
		/// from the company settings. Each round first checks the timeout. It then sends the batch
		/// if its status is in the send list, waits a second, and reads the SEFAZ return if the
		/// status shows the query is still pending. Polling stops once StatusIdEnum reaches the
		/// final list.
		/// </summary>
		public void SendCancelApi(long batchId, List<long> batches)
		{
			try
			{
				var tick = 0;
				ProcessStatusEnum[] itensQueDevemSerEnviados =
				{
					ProcessStatusEnum.WaitingForAshx,
					ProcessStatusEnum.Disabling,
					ProcessStatusEnum.CancelamentoManualPreparado,
					ProcessStatusEnum.CancelamentoErroSAP,
					ProcessStatusEnum.Canceled,
					ProcessStatusEnum.CancelaInutilizando,
					ProcessStatusEnum.CancelamentoNegado,
					ProcessStatusEnum.Disabled,
					ProcessStatusEnum.CancelaInutilizacao,
					ProcessStatusEnum.CancelamentoSefazEnviado,
					ProcessStatusEnum.Erro
				};

				ProcessStatusEnum[] itensQueConsultaAindaNaoFoiEfetivada =
				{
					ProcessStatusEnum.EnviadoDeAshx,
					ProcessStatusEnum.DisablingWaitSAP,
					ProcessStatusEnum.Authorized,
					ProcessStatusEnum.CancelamentoWaitingSAP,
					ProcessStatusEnum.Erro
				};

				ProcessStatusEnum[] itensQueAindaNaoForamProcessados =
				{
					ProcessStatusEnum.CancelaSAP,
					ProcessStatusEnum.CancelaInutilizacao,
					ProcessStatusEnum.Authorized,
					ProcessStatusEnum.CancelaInutilizando,
					ProcessStatusEnum.Disabled,
					ProcessStatusEnum.CancelamentoOk,
					ProcessStatusEnum.CancelamentoNegado,
					ProcessStatusEnum.DisablingErrorSAP,
					ProcessStatusEnum.Erro
				};

				var inicioDoEnvio = DateTime.Now;
				while (true)
				{
					tick++;
					AnuncieProgressso($"[{tick}] Iniciando comunicação com a SEFAZ ...", batchId, batches);
					var lote = _procService.GetProcess(batchId);
					// The timeout is checked at the top of each round, on StatusIdEnum rather than
					// the event status used in SendCancel, and before any send in that round.
					if (!itensQueAindaNaoForamProcessados.Contains(lote.StatusIdEnum) && DateTime.Now.Subtract(inicioDoEnvio).TotalSeconds >= 60)
					{
						var hist = $"Tentativa de cancelamento do lote: {lote.BatchId} excedeu o tempo limite." +
							"\nO cancelamento do documento deve ser realizado pelo SAP." +
							"\nVerifique se os serviços estão ativos.";

						_procService.AddHistorico(lote, hist, ProcessStatusEnum.TimeOut);
						break;
					}
					// Settings and the communication service are rebuilt every round, so changes
					// to the company configuration apply to the next round.
					var settingsCompany = _fabricaDeServicos.GetSettingByCompanyId(lote.CompanyId);

					var comunicacao = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingsCompany);

					// Erro appears in all three lists. If the status stays Erro, one round sends
					// the batch, reads the return, and then leaves the loop at the final-status
					// check.
					if (itensQueDevemSerEnviados.Contains(lote.StatusIdEnum))
					{
						try
						{
							AnuncieProgressso($"[{tick} Segundos] Enviando para a SEFAZ ... ", batchId, batches);
							comunicacao.EnvioParaSefaz(lote.BatchId, settingsCompany);
						}
						catch (Exception ex)
						{
							AnunceProgressso(ex, batchId, batches);
						}
					}

					Thread.Sleep(1000);

					var lote2 = _procService.GetProcess(lote.BatchId);
					if (itensQueConsultaAindaNaoFoiEfetivada.Contains(lote2.StatusIdEnum))
					{
						// The read runs inside a transaction that is committed even when the read
						// throws, since the exception is caught and reported.
						using (var scope = new ConnTrans())
						{
							try
							{
								AnuncieProgressso($"[{tick}] Verificando retorno da nota na SEFAZ ... ", batchId, batches);
								comunicacao.LeiaORetornoDaSefaz(lote2.BatchId, settingsCompany);
							}
							catch (Exception ex)
							{
								AnunceProgressso(ex, batchId, batches);
							}

							scope.Commit();
						}

						// The newest history entry supplies the SEFAZ message shown to the user;
						// the batch ID is converted with the invariant culture for the lookup.
						var procHist = ObterUltimoHistoricoDoProcesso(lote.BatchId.ToString(CultureInfo.InvariantCulture));

						AnuncieProgressso($"[{tick}] Mensagem retornada ... [{procHist.Hist}] ", batchId, batches);

						// A latest history status of Disabled after the fourth round skips the
						// final-status check. The next round then starts after one extra second,
						// and the timeout check still applies.
						if (procHist.StatusIdEnum == ProcessStatusEnum.Disabled && tick > 4)
						{
							Thread.Sleep(1000);
							continue;
						}
					}

					lote = _procService.GetProcess(lote.BatchId);
					if (itensQueAindaNaoForamProcessados.Contains(lote.StatusIdEnum))
					{
						break;
					}

					Thread.Sleep(1000);
				}
			}
			catch (ThreadAbortException)
			{
				// Do nothing!
			}
			catch (Exception exc)
			{
				throw new Exception(exc.Message);
			}
		}

		/// <summary>
		/// Reports a one-based position. For batches [10, 20, 30] and process 20 the index is 2 of
		/// 3; a process that is not in the list gives 0.
		/// </summary>
		private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
		{
			var loteCorrente = todosOsLotes.IndexOf(process) + 1;
			var totalDeLotes = todosOsLotes.Count;

			_controleDeCancelamentoWorker.ReportProgress(loteCorrente, new StatusDoProgressoDeEnvio
			{
				LoteCorrente = process,
				IndiceDoLoteCorrente = loteCorrente,
				Mensagem = mensagem,
				TotalDeLotes = totalDeLotes
			});
		}

		/// <summary>
		/// Unlike the message variant, this reports the zero-based IndexOf, so process 20 in [10,
		/// 20, 30] gives 1, and the exception object goes to the UI along with its message.
		/// </summary>
		private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
		{
			var loteCorrente = todosOsLotes.IndexOf(process);
			var totalDeLotes = todosOsLotes.Count;

			_controleDeCancelamentoWorker.ReportProgress(loteCorrente, new StatusDoProgressoDeEnvio
			{
				LoteCorrente = process,
				IndiceDoLoteCorrente = loteCorrente,
				Mensagem = exception.Message,
				Excecao = exception,
				TotalDeLotes = totalDeLotes
			});
		}

		/// <summary>
		/// Loads every history row for the batch, sorts by DateAdd ascending and takes the last,
		/// which is the newest. When there are none, it returns a placeholder with a fixed text and
		/// an empty protocol, so callers can read Hist without checking for null.
		/// </summary>
		public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
		{
			var procHist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
				.OrderBy(c => c.DateAdd).LastOrDefault();

			if (procHist == null)
			{
				procHist = new ProcessHist();
				procHist.Hist = "Não existe histórico";
				procHist.ProtocolNumber = string.Empty;
			}

			return procHist;
		}
	}
}
