/*
 * Runs manual disabling (inutilização) of NF-e batches on a BackgroundWorker. It walks a list of
 * batch ids in order. For each batch it either hands the batch to a resend call or runs a polling
 * loop that sends to SEFAZ, reads the return and re-reads the stored status until that status
 * lands in a stop set. Every step reports progress through the shared worker, and each loop checks
 * CancellationPending so the user can stop between steps. Send and read calls run inside ConnTrans
 * and are committed even when they throw; the failure is reported as progress instead.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using TaxOne.DI.Sbo;

namespace InvoiceOne.UI.Services
{
    /// <summary>
    /// Keeps no batch state between calls: each method reloads the process from the database on
    /// every step, so status changes written elsewhere are seen on the next pass.
    /// </summary>
    internal class ServicoDeInutilizacaoManualDaNfe
    {
        /// <summary>
        /// Supplied by the caller and used both to report progress and to observe cancellation;
        /// BackgroundWorker.ReportProgress throws InvalidOperationException unless
        /// WorkerReportsProgress is set on this worker.
        /// </summary>
        private readonly BackgroundWorker _controleDeInutilizacaoWorker;
        private readonly ProcessService _procService = new ProcessService();
        private readonly SettingService _settingService = new SettingService();
        /// <summary>
        /// Resolves company settings and the SEFAZ communication service used inside the polling
        /// loops.
        /// </summary>
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        public ServicoDeInutilizacaoManualDaNfe(BackgroundWorker controleDeInutilizacaoWorker)
        {
            _controleDeInutilizacaoWorker = controleDeInutilizacaoWorker;
        }

        /// <summary>
        /// Entry point for DisablingProcess batch ids. batchIds must be non-empty, since First
        /// throws on an empty list. Batches run strictly one after another, and a cancellation
        /// request returns at the next batch boundary without sending the closing message.
        /// </summary>
        public void IniciaInutilizacao(List<int> batchIds)
        {
            var currentBath = batchIds.First();
            AnuncieProgressso("... Iniciando processo ...", currentBath, batchIds);

            foreach (var batchId in batchIds)
            {
                if (_controleDeInutilizacaoWorker.CancellationPending)
                {
                    return;
                }

                // Loaded here only to reach the company settings; SendDisablingProcess reloads the
                // same record itself.
                var proccess = DBInvOne.GetByKey<DisablingProcess>(batchId, "Intutilização");
                var setting = _settingService.GetSettingByCompanyId(proccess.CompanyId);
                // Without the API the batch is only marked through ReSend and nothing is polled
                // here; with the API the call blocks until that batch reaches a stop status or
                // cancellation is requested.
                if (!setting.ApiEnabled) proccess.ReSend();
                else
                {
                    SendDisablingProcess(batchId, batchIds);
                }

                currentBath = batchId;
            }

            // After the loop runs to the end, currentBath holds the last id visited, and the
            // closing text is chosen by comparing it with the list's last element.
            AnuncieProgressso(currentBath == batchIds.Last() ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", currentBath, batchIds);
        }

        /// <summary>
        /// Polls one DisablingProcess batch. Each pass reloads it and sends it if its status is in
        /// allowStatus. After waiting a second it reads the SEFAZ return if the status is in
        /// notAllowStatus, then reloads it and stops on statusParaAbort. NotCompleted is in all
        /// three sets and Disabled is in both allow and stop sets, so a batch in either state is
        /// sent once and the loop ends if the status stays unchanged.
        /// </summary>
        private void SendDisablingProcess(int batchId, List<int> batchIds)
        {
            try
            {
                var count = 0;
                var notAllowStatus = new[]
                {
                    ProcessStatusEnum.AwaintingReturn,
                    ProcessStatusEnum.DisablingAlreadyOnQueue,
                    ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.CancellationAlreadyOnQueue,
                    ProcessStatusEnum.NotCompleted
                };
                var allowStatus = new[]
                {
                    ProcessStatusEnum.NotSend,
                    ProcessStatusEnum.WaitingDisabling,
                    ProcessStatusEnum.WaitForResend,
                    ProcessStatusEnum.Contingency,
                    ProcessStatusEnum.WaitForSend,
                    ProcessStatusEnum.WaitingCancel,
                    ProcessStatusEnum.RetentionOrDenegation,
                    ProcessStatusEnum.Exception,
                    ProcessStatusEnum.Disabled,
                    ProcessStatusEnum.ValidationError,
                    ProcessStatusEnum.NotCompleted
                };
                var statusParaAbort = new[]
                {
                    ProcessStatusEnum.NotDisabled,
                    ProcessStatusEnum.Disabled,
                    ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.WaitingCancel,
                    ProcessStatusEnum.Exception,
                    ProcessStatusEnum.Rejected,
                    ProcessStatusEnum.RetentionOrDenegation,
                    ProcessStatusEnum.Canceled,
                    ProcessStatusEnum.NotCompleted
                };

                var proccess = DBInvOne.GetByKey<DisablingProcess>(batchId, "Intutilização");
                
                // Runs once, before polling starts, with the company of the freshly loaded batch;
                // any exception it raises goes to the outer catch before any SEFAZ progress
                // message.
                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(proccess.CompanyId);
                
                while (true)
                {
                    count++;

                    if (_controleDeInutilizacaoWorker.CancellationPending)
                    {
                        return;
                    }

                    AnuncieProgressso($"[{count}] Iniciando comunicação com a SEFAZ ...", batchId, batchIds);

                    // Settings and service are fetched again on every pass, so a settings change
                    // made between passes takes effect on the next one.
                    proccess = DBInvOne.GetByKey<DisablingProcess>(batchId, "Intutilização");
                    var setting = _fabricaDeServicos.GetSettingByCompanyId(proccess.CompanyId);
                    var servico = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting);

                    if (allowStatus.Contains(proccess.StatusEnum))
                        using (var trans = new ConnTrans())
                        {
                            try
                            {
                                AnuncieProgressso($"[{count} Segundos] Enviando para a SEFAZ ... ", batchId, batchIds);
                                servico.EnvioInutilizacaoParaSefaz(proccess, setting);
                            }
                            catch (Exception e)
                            {
                                AnunceProgressso(e, batchId, batchIds);
                            }

                            // Reached whether or not the send succeeded, because the catch above
                            // only reports the exception; writes made before a failure are
                            // therefore kept.
                            trans.Commit();
                        }

                    // Pausa de 1 segundo para o banco de dados se recuperar.
                    Thread.Sleep(1000);

                    var busyProccess = DBInvOne.GetByKey<DisablingProcess>(batchId, "Intutilização");
                    if (notAllowStatus.Contains(busyProccess.StatusEnum))
                        using (var trans = new ConnTrans())
                        {
                            try
                            {
                                // The return is read only when the service is a
                                // ServicoDeComunicacaoDaSefazApi; for any other service the
                                // null-conditional call does nothing, and only the status check
                                // below decides the next step.
                                AnuncieProgressso($"[{count}] Verificando retorno na SEFAZ ... ", batchId, batchIds);
                                (servico as ServicoDeComunicacaoDaSefazApi)?.LeiaORetornoDaSefaz(busyProccess, setting);
                            }
                            catch (Exception e)
                            {
                                AnunceProgressso(e, batchId, batchIds);
                            }

                            trans.Commit();
                        }

                    proccess = DBInvOne.GetByKey<DisablingProcess>(batchId, "Intutilização");

                    // The only normal exit from the loop. A status that never reaches this set
                    // keeps the loop running until cancellation, at roughly two seconds per pass.
                    if (statusParaAbort.Contains(proccess.StatusEnum)) break;

                    // Pausa de 1 segundo para o banco de dados se recuperar.
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exception)
            {
                // Any other failure is rethrown as a plain Exception holding only the message, so
                // the caller sees neither the original type nor its stack trace;
                // ThreadAbortException is swallowed above.
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Entry point for Process records with a shared disabling reason; processes must be
        /// non-empty for First. A process whose event status is already OkResendDisabled skips
        /// SendToDisabling and goes straight to SendDisabling.
        /// </summary>
        public void IniciaInutilizacao(List<Process> processes, string reason)
        {
            var processIds = processes.Select(c => c.BatchId).ToList();

            var currentBath = processIds.First();
            AnuncieProgressso("... Iniciando processo ...", currentBath, processIds);

            foreach (var process in processIds)
            {
                if (_controleDeInutilizacaoWorker.CancellationPending)
                {
                    return;
                }

                var proccess = _procService.GetProcess(process);
                if (proccess.StatusEventoIdEnum == ProcessStatusEnum.OkResendDisabled)
                {
                    SendDisabling(process, processIds);
                    currentBath = process;
                    continue;
                }

                var setting = _settingService.GetSettingByCompanyId(proccess.CompanyId);
                // Each process is submitted on its own, in a one-element list, with the same
                // reason.
                _procService.SendToDisabling(new List<Process>(){proccess}, reason);

                // When this setting is on, the batch is left as submitted and nothing is polled
                // for it here.
                if (setting.SandCancelForService)
                {
                    currentBath = process;
                    continue;
                }

                // API-enabled companies poll through SendDisablingApi. Others go through
                // SendDisabling, which waits for OkResendDisabled and then cancels the document.
                if (setting.ApiEnabled)
                {
                    SendDisablingApi(process, processIds);
                    currentBath = process;
                }
                else
                {
                    SendDisabling(process, processIds);
                    currentBath = process;
                }
            }

            AnuncieProgressso(currentBath == processIds.Last() ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", currentBath, processIds);
        }

        /// <summary>
        /// API variant of the polling loop, keyed by Process batch id. It runs the same send, wait,
        /// read and stop cycle as SendDisablingProcess, and after each read it also shows the
        /// newest history message for the batch.
        /// </summary>
        public void SendDisablingApi(long batchId, List<long> batches)
        {
            try
            {
                var count = 0;
                var notAllowStatus = new[]
                {
                    ProcessStatusEnum.AwaintingReturn,
                    ProcessStatusEnum.DisablingAlreadyOnQueue,
                    ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.CancellationAlreadyOnQueue,
                    ProcessStatusEnum.NotCompleted
                };
                var allowStatus = new[]
                {
                    ProcessStatusEnum.NotSend,
                    ProcessStatusEnum.WaitingDisabling,
                    ProcessStatusEnum.WaitForResend,
                    ProcessStatusEnum.Contingency,
                    ProcessStatusEnum.WaitForSend,
                    ProcessStatusEnum.WaitingCancel,
                    ProcessStatusEnum.RetentionOrDenegation,
                    ProcessStatusEnum.Exception,
                    ProcessStatusEnum.Disabled,
                    ProcessStatusEnum.ValidationError,
                    ProcessStatusEnum.NotCompleted
                };
                var statusParaAbort = new[]
                {
                    ProcessStatusEnum.NotDisabled,
                    ProcessStatusEnum.Disabled,
                    ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.WaitingCancel,
                    ProcessStatusEnum.Exception,
                    ProcessStatusEnum.Rejected,
                    ProcessStatusEnum.RetentionOrDenegation,
                    ProcessStatusEnum.Canceled,
                    ProcessStatusEnum.NotCompleted
                };

                // Called once with the batch id before the loop; an exception here leaves the
                // method through the outer catch before any progress message is sent.
                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitado(batchId);
                
                while (true)
                {
                    count++;

                    if (_controleDeInutilizacaoWorker.CancellationPending)
                    {
                        return;
                    }

                    AnuncieProgressso($"[{count}] Iniciando comunicação com a SEFAZ ...", batchId, batches);

                    var proccess = _procService.GetProcess(batchId);
                    var setting = _fabricaDeServicos.GetSettingByCompanyId(proccess.CompanyId);
                    var servico = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting);

                    if (allowStatus.Contains(proccess.StatusIdEnum))
                        using (var trans = new ConnTrans())
                        {
                            try
                            {
                                AnuncieProgressso($"[{count} Segundos] Enviando para a SEFAZ ... ", batchId, batches);
                                servico.EnvioParaSefaz(proccess.BatchId, setting);
                            }
                            catch (Exception e)
                            {
                                AnunceProgressso(e, batchId, batches);
                            }

                            trans.Commit();
                        }

                    // Pausa de 1 segundo para o banco de dados se recuperar.
                    Thread.Sleep(1000);

                    var busyProccess = _procService.GetProcess((proccess.BatchId));
                    if (notAllowStatus.Contains(busyProccess.StatusIdEnum))
                    {
                        using (var trans = new ConnTrans())
                        {
                            try
                            {
                                AnuncieProgressso($"[{count}] Verificando retorno da nota na SEFAZ ... ", batchId, batches);
                                servico.LeiaORetornoDaSefaz(busyProccess.BatchId, setting);
                            }
                            catch (Exception e)
                            {
                                AnunceProgressso(e, batchId, batches);
                            }

                            trans.Commit();
                        }

                        // The batch id is passed as an invariant-culture string to match the
                        // history lookup; the placeholder row is returned when no history exists,
                        // so Hist can be shown without a null check.
                        var ultimaMensagemRetornada = ObterUltimoHistoricoDoProcesso(proccess.BatchId.ToString(CultureInfo.InvariantCulture));
                        AnuncieProgressso($"[{count}] Mensagem retornada ... [{ultimaMensagemRetornada.Hist}] ", batchId, batches);
                        // Gives early Exception results another try. On passes 1 to 4, an
                        // Exception in the newest history entry makes the loop wait one more
                        // second and skip the stop check, even though Exception is a stop status.
                        // On pass 5 the check runs, so an Exception still on the process then ends
                        // the loop. This applies only when the notAllowStatus branch ran.
                        if (ultimaMensagemRetornada.StatusIdEnum == ProcessStatusEnum.Exception && count <= 4)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                    }

                    proccess = _procService.GetProcess((proccess.BatchId));

                    if (statusParaAbort.Contains(proccess.StatusIdEnum)) break;

                    // Pausa de 1 segundo para o banco de dados se recuperar.
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Waits for the batch's event status to become OkResendDisabled, then cancels the matching
        /// document or records that it was already cancelled. It stops on a stop status or after
        /// about 60 seconds. Progress indices are above zero only when batchId is in batches.
        /// </summary>
        public void SendDisabling(long batchId, List<long> batches)
        {
            try
            {
                var count = 0;
                var allowStatus = new[] { ProcessStatusEnum.OkResendDisabled };
                var statusParaAbort = new[]
                {
                    ProcessStatusEnum.NotDisabled,
                    ProcessStatusEnum.Disabled,
                    ProcessStatusEnum.WaitingCancel,
                    ProcessStatusEnum.Exception,
                    ProcessStatusEnum.Rejected,
                    ProcessStatusEnum.RetentionOrDenegation,
                    ProcessStatusEnum.Canceled,
                    ProcessStatusEnum.NotCompleted
                };

                // Start time for the 60-second limit that is checked at the end of each pass.
                DateTime timeAtStart = DateTime.Now;
                while (true)
                {
                    DateTime timeAfter = DateTime.Now;
                    TimeSpan dif = timeAfter.Subtract(timeAtStart);
                    // Measured at the top of the pass, so the limit check further down uses the
                    // elapsed time from before this pass's work and sleeps. For example, a pass
                    // starting at 59.5 s does not time out, and the next one, starting near 61.5
                    // s, does.
                    var seconds = dif.TotalSeconds;

                    count++;
                    var text = $"[{count}] Verificando retorno da NF-e ... ";
                    AnuncieProgressso(text, batchId, batches);

                    var proccess = _procService.GetProcess(batchId);
                    if (_controleDeInutilizacaoWorker.CancellationPending)
                    {
                        return;
                    }
                    
                    if (allowStatus.Contains(proccess.StatusEventoIdEnum))
                    {
                        var canceled = false;
                        var processHist = _procService.GetProcessHist(proccess.BatchId);
                        try
                        {
                            text = $"[{count}] Início do cancelamento no SAP ... ";
                            AnuncieProgressso(text, batchId, batches);

                            // If the document is already cancelled, only the statuses are updated.
                            // Otherwise a cancellation is attempted, and the statuses are updated
                            // only when that attempt returns true.
                            if (_procService.DocWasCanceled(processHist))
                            {
                                _procService.SetUpdateDisablingOrCanceledStatus(processHist);
                                canceled = true;
                            }

                            if (canceled)
                            {
                                _procService.UpdateStatus(processHist, false, false);
                            }
                            else
                            {
                                canceled = _procService.CancelSboDocument(processHist);

                                // Atualiza o status da Inutilização pois o timer não faz está tarefa!
                                if (canceled)
                                {
                                    _procService.SetUpdateDisablingOrCanceledStatus(processHist);
                                    _procService.UpdateStatus(processHist, false, false);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            AnunceProgressso(e, batchId, batches);
                        }

                        proccess = _procService.GetProcess(proccess.BatchId);
                        // Copies the process's main status into its event status, so the stop
                        // check below, which reads the event status, sees the outcome of the
                        // cancellation step.
                        _procService.SetStatusDoEvento(proccess, proccess.StatusIdEnum);
                    }
                    
                    // Second increment in the same pass, so the attempt numbers shown in the
                    // progress text run 1, 3, 5 and so on.
                    count++;
                    // Pausa de 1 segundo para o banco de dados se recuperar!
                    Thread.Sleep(1000);

                    if (_controleDeInutilizacaoWorker.CancellationPending)
                    {
                        return;
                    }

                    proccess = _procService.GetProcess(proccess.BatchId);
                    // On a stop status the status update is written inside a ConnTrans that is
                    // committed even if UpdateStatus throws, and then the loop ends.
                    if (statusParaAbort.Contains(proccess.StatusEventoIdEnum))
                    {
                        var processHist = _procService.GetProcessHist(proccess.BatchId);
                        using (var trans = new ConnTrans())
                        {
                            try
                            {
                                _procService.UpdateStatus(processHist, false, false);
                            }
                            catch (Exception e)
                            {
                                AnunceProgressso(e, batchId, batches);
                            }

                            trans.Commit();
                        }

                        break;
                    }

                    // With no stop status after 60 seconds, the batch gets a TimeLimitExceeded
                    // history entry and polling ends. The text tells the user to cancel the
                    // document directly and to check that the services are running.
                    if (!statusParaAbort.Contains(proccess.StatusEventoIdEnum) && seconds >= 60)
                    {
                        var newText = $"Tentativa de inutilização do lote: {proccess.BatchId} excedeu o tempo limite." +
                                      $"\nO cancelamento do documento deve ser realizado pelo SAP." +
                                      $"\nVerifique se os serviços estão ativos.";
                        _procService.AddHistorico(proccess, newText, ProcessStatusEnum.TimeLimitExceeded);
                        break;
                    }

                    // Pausa de 1 segundo para o banco de dados se recuperar.
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Reports a one-based position: for lots [10, 20, 30] and process 20, IndexOf gives 1, so
        /// index 2 of 3 is sent, both as the percentProgress argument and inside the status object.
        /// A process not in the list reports 0.
        /// </summary>
        private void AnuncieProgressso(string mensagem, int process, List<int> todosOsLotes)
        {
            var currentIndex = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            _controleDeInutilizacaoWorker.ReportProgress(currentIndex, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = currentIndex,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }

        /// <summary>
        /// Same as the int overload, for the long batch ids used by the Process-based paths.
        /// </summary>
        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            var currentIndex = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;

            _controleDeInutilizacaoWorker.ReportProgress(currentIndex, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = currentIndex,
                Mensagem = mensagem,
                TotalDeLotes = totalDeLotes
            });
        }

        /// <summary>
        /// Error report that uses IndexOf without adding one, so for [10, 20, 30] and process 20
        /// the index sent is 1. The exception object travels along with its message.
        /// </summary>
        private void AnunceProgressso(Exception exception, int process, List<int> todosOsLotes)
        {
            var currentIndex = todosOsLotes.IndexOf(process);
            var totalDeLotes = todosOsLotes.Count;

            _controleDeInutilizacaoWorker.ReportProgress(currentIndex, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = currentIndex,
                Mensagem = exception.Message,
                Excecao = exception,
                TotalDeLotes = totalDeLotes
            });
        }

        /// <summary>
        /// long counterpart of the error report, using the same IndexOf value without the added
        /// one.
        /// </summary>
        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            var currentIndex = todosOsLotes.IndexOf(process);
            var totalDeLotes = todosOsLotes.Count;

            _controleDeInutilizacaoWorker.ReportProgress(currentIndex, new StatusDoProgressoDeEnvio
            {
                LoteCorrente = process,
                IndiceDoLoteCorrente = currentIndex,
                Mensagem = exception.Message,
                Excecao = exception,
                TotalDeLotes = totalDeLotes
            });
        }

        /// <summary>
        /// Picks the newest history row for a batch by DateAdd. When none exists it returns a new
        /// ProcessHist with placeholder text and an empty protocol number, so it never returns
        /// null.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            var lista = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch));
            var ultimo = lista.OrderBy(c => c.DateAdd).LastOrDefault() ?? new ProcessHist
            {
                Hist = "Não existe histórico",
                ProtocolNumber = string.Empty
            };

            return ultimo;
        }
    }
}
