/*
 * Manually retransmits NF-e processes on a BackgroundWorker thread. IniciaEnvioManualEmLote walks
 * the batch ids in order. It reloads each process, skips service processes and flags the rest as
 * manual. Each remaining process then goes down one of three paths: the cancellation loop for
 * IsCancelled, the SEFAZ send-and-poll loop when the company's API is enabled, or a hand-back to
 * automatic sending followed by an e-mail. SendManualApi and SendCancelManual both poll the
 * database once per second and use the current status to decide whether to send, read the return,
 * cancel the SBO document or stop. Messages and caught exceptions go through the worker's
 * ReportProgress, and CancellationPending is checked between steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.DI.Sbo;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeRetransmicaoEmLoteDaNfe
    {
        private readonly ProcessService _procService = new ProcessService();
        private readonly SettingService _settingService = new SettingService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly BackgroundWorker _controleDeEnvioManualWorker;
        /// <summary>
        /// Reserves a document before each send round, so that a batch already being transmitted is
        /// not sent twice.
        /// </summary>
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar = new ServicoAuxiliarDoProcesso();

        public ServicoDeRetransmicaoEmLoteDaNfe(BackgroundWorker controleDeEnvioManualWorker)
        {
            _controleDeEnvioManualWorker = controleDeEnvioManualWorker;
        }
        public void IniciaEnvioManualEmLote(List<Process> processes)
        {
            // Only the ids of the passed processes are used; each process is reloaded below.
            // First() throws on an empty list.
            var todosOsLotes = processes.Select(c => c.BatchId).ToList();
            var loteInicial = todosOsLotes.First();
            AnuncieProgressso("... Iniciando processo ...", loteInicial, todosOsLotes);
            foreach (var batchId in todosOsLotes)
            {
                // Cancelling returns at once, so the closing message at the end of this method is
                // not reported.
                if(_controleDeEnvioManualWorker.CancellationPending)
                    return;

                var process = _procService.GetProcess(batchId);
                // Service processes are left untouched. They only get a progress message and do
                // not update loteInicial.
                if (process.IsService)
                {
                    AnuncieProgressso("... Iniciando processo ...", process.BatchId, todosOsLotes);
                    continue;
                }

                _procService.AtualizarEnvioManual(process, true);

                // Flagged for manual sending both through the service call and on this loaded
                // copy, before any of the branches below read it.
                process.IsManual = true;
                // IsCancelled processes go straight to the cancellation loop, skipping the
                // settings lookup, the resend and the API path.
                if (process.StatusIdEnum == ProcessStatusEnum.IsCancelled)
                {
                    SendCancelManual(batchId, todosOsLotes);
                    loteInicial = batchId;
                    continue;
                }

                var setting = _settingService.GetSettingByCompanyId(process.CompanyId);

                // ReSend runs for every status except Sended, SysQueue and WaittAssinature.
                if (process.StatusIdEnum != ProcessStatusEnum.Sended && process.StatusIdEnum != ProcessStatusEnum.SysQueue && process.StatusIdEnum != ProcessStatusEnum.WaittAssinature)
                {
                    _procService.ReSend(process);
                }

                _procService.AtualizarEnvioAutomatico(process);
                if (setting.ApiEnabled)
                {
                    SendManualApi(batchId, todosOsLotes);
                    loteInicial = batchId;
                }
                else
                {
                    // sem a API, quem transmite é o serviço de envio da fila: o processo volta ao envio automático
                    _procService.AtualizarEnvioManual(process);
                    // When the company leaves cancellation to the service, the batch ends here: no
                    // cancellation loop and no e-mail.
                    if (setting.SandCancelForService && !setting.ApiEnabled)
                    {
                        loteInicial = batchId;
                        continue;
                    }
                    
                    // Reloaded because the resend and update calls above may have changed the
                    // stored status.
                    process = _procService.GetProcess(batchId);
                    if (process.StatusIdEnum == ProcessStatusEnum.Cancelled || process.StatusIdEnum == ProcessStatusEnum.Inutilized)
                    {
                        SendCancelManual(batchId, todosOsLotes);
                    }

                    var sendMail = new SendMailService();
                    sendMail.SendMail(process.BatchId, true, false, process.EmailStatusIdEnum);

                    loteInicial = batchId;
                }
            }
            // The run reports "finished" only if the last batch handled is the last id in the
            // list. Example: for ids [5,6,7] where 7 is a service process, loteInicial stays 6, so
            // the message says some batches were not processed.
            AnuncieProgressso(loteInicial == todosOsLotes.Last() ? "... Processo Finalizado ..." : "... Alguns lotes não foram processados ...", loteInicial, todosOsLotes);
        }
        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")]
        public void SendManualApi(long batchId, List<long> batches)
        {
            try
            {
                // tick is incremented twice per round but the round sleeps only once, so the
                // number shown grows by two about every second.
                var tick = 0;
                var tickhist = 1;

                // Statuses that trigger a send. ServiceSefazOut, ErrorServic, SendQueue,
                // AwaitSend, Exclude, UnableUpdateVatRegFederal, SysQueue and
                // WaitingForResponseToAssignment are also final statuses, so for these a single
                // send attempt ends the loop if the status does not change.
                var statusDeProcessamento = new[] { ProcessStatusEnum.WaittAssinature, ProcessStatusEnum.SignatureError, ProcessStatusEnum.SendSefaz, ProcessStatusEnum.Cancelled, ProcessStatusEnum.Inutilized, ProcessStatusEnum.ServiceUnavailable, ProcessStatusEnum.ServiceSefazOut, ProcessStatusEnum.ErrorServic, ProcessStatusEnum.SendQueue, ProcessStatusEnum.AwaitSend, ProcessStatusEnum.Denied, ProcessStatusEnum.CanceledSended, ProcessStatusEnum.EventAuthor, ProcessStatusEnum.Exclude, ProcessStatusEnum.UnableUpdateVatRegFederal, ProcessStatusEnum.SysQueue, ProcessStatusEnum.WaitingForResponseToAssignment };
                var statusDeEspera = new[] { ProcessStatusEnum.Sended, ProcessStatusEnum.RecSefaz, ProcessStatusEnum.NoAuthor, ProcessStatusEnum.Exclude, ProcessStatusEnum.CancelledNotHomolog, ProcessStatusEnum.InutilizatedNotHomolog };
                // Any status outside this list keeps the loop polling with a one-second sleep and
                // no time limit; only cancellation or a failed reservation stops it otherwise.
                var statusFinais = new[] { ProcessStatusEnum.WaittSendSefaz, ProcessStatusEnum.WaittCancel, ProcessStatusEnum.AwaitSend, ProcessStatusEnum.Author, ProcessStatusEnum.ServiceSefazOut, ProcessStatusEnum.SendQueue, ProcessStatusEnum.ErrorStructXml, ProcessStatusEnum.ErrorServic, ProcessStatusEnum.AuthRetrans, ProcessStatusEnum.Exclude, ProcessStatusEnum.UnableUpdateVatRegFederal, ProcessStatusEnum.RejectUpDateVatRegFederal, ProcessStatusEnum.WaitingConsultMdfeSefaz, ProcessStatusEnum.SysQueue, ProcessStatusEnum.WaitingForResponseToAssignment };
                
                _fabricaDeServicos.VerificaSeEnviarApiEstaHabilitado(batchId);
                do
                {
                    tick++;
                    AnuncieProgressso($"[{tick}] Iniciando comunicação com a SEFAZ ...", batchId, batches);

                    // The process, company settings and communication service are rebuilt every
                    // round, so a settings change takes effect on the next round.
                    var process = _procService.GetProcess(batchId);
                    var configuracaoDaEmpresa = _fabricaDeServicos.GetSettingByCompanyId(process.CompanyId);
                    var servicoDeComunicacaoDaSefaz = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(configuracaoDaEmpresa);

                    // A null reservation ends the loop for this batch without any send.
                    if (_servicoAuxiliar.ReservarDocumentoParaEnvio(process.BatchId) == null)
                    {
                        AnuncieProgressso($"Documento {process.BatchId} já está em transmissão.", batchId, batches);
                        break;
                    }

                    if (statusDeProcessamento.Contains(process.StatusIdEnum))
                    {
                        // A send exception is reported but not rethrown. AtualizarEnvio runs
                        // either way, and the loop goes on to check the status.
                        try
                        {
                            AnuncieProgressso(
                                $"[{tick} Segundos] Enviando para a SEFAZ ... ",
                                batchId,
                                batches);

                            servicoDeComunicacaoDaSefaz.EnvioParaSefaz(process.BatchId, configuracaoDaEmpresa);
                        }
                        catch (Exception exception)
                        {
                            AnunceProgressso(exception, batchId, batches);
                        }
                        finally
                        {
                            AtualizarEnvio(process.BatchId, configuracaoDaEmpresa);
                        }
                    }
                    tick++;
                    // Re-read after the send step so the wait check sees the status the send left
                    // behind.
                    var process2 = _procService.GetProcess(process.BatchId);

                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                    if (statusDeEspera.Contains(process2.StatusIdEnum))
                    {
                        // The commit is reached even when reading the return throws, because that
                        // exception is caught and reported inside the block.
                        using (var connTrans = new ConnTrans())
                        {
                            try
                            {
                                AnuncieProgressso(
                                    $"[{tick}] Verificando retorno da nota na SEFAZ ... ",
                                    batchId,
                                    batches);

                                servicoDeComunicacaoDaSefaz.LeiaORetornoDaSefaz(process2.BatchId, configuracaoDaEmpresa);
                            }
                            catch (Exception exception)
                            {
                                AnunceProgressso(exception, batchId, batches);
                            }
                            connTrans.Commit();
                        }
                        tickhist++;
                        // The history lookup uses the batch id as an invariant-culture string, the
                        // form the history query filters on.
                        var histo = ObterUltimoHistoricoDoProcesso(process.BatchId.ToString(CultureInfo.InvariantCulture));
                        AnuncieProgressso($"[{tick}] Mensagem retornada ... [{histo.Hist}] ", batchId, batches);
                    }
                    
                    process = _procService.GetProcess(process.BatchId);

                    // Checked before the sleep, so reaching a final status ends the loop without
                    // waiting again.
                    if(statusFinais.Contains(process.StatusIdEnum))
                        break;

                    Thread.Sleep(1000);

                } while (true);
            }
            catch (ThreadAbortException)
            {
                //When user cancel task
            }
            catch (Exception exc)
            {
                // Rethrown as a plain Exception with only the message, so the caller loses the
                // original exception type and stack trace.
                throw new Exception(exc.Message);
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void AtualizarEnvio(long batchId, SettingCompany setting)
        {
            if (setting.ProvedorSefazIdEnum != ProvedorSefazEnum.TecnoSpeed)
                return;
            
            var process = DBInvOne.GetByKey<Process>(batchId, null);

            process.StatusDeTransmissaoIdEnum = ProcessStatusEnum.NoSend;

            process.Update();
        }

        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")]
        public void SendCancelManual(long batchId, List<long> batches)
        {
            try
            {
                var tick = 0;
                // Only IsCancelled triggers a cancellation attempt. Any other status just waits
                // for the status checks below.
                var statusDeCancelamento = new[] { ProcessStatusEnum.IsCancelled };
                var statusDeAguardo = new[] { ProcessStatusEnum.WaittSendSefaz, ProcessStatusEnum.AwaitSend, ProcessStatusEnum.ServiceSefazOut, ProcessStatusEnum.SendQueue, ProcessStatusEnum.ErrorStructXml, ProcessStatusEnum.ErrorServic, ProcessStatusEnum.AuthRetrans, ProcessStatusEnum.Exclude };
                // Start time for the 60-second limit checked at the end of each round.
                var datetime = DateTime.Now;
                do
                {
                    tick++;
                    var datetimenow = DateTime.Now;
                    // Measured at the start of the round, before this round's two one-second
                    // sleeps. At about two seconds per round, the limit is reached around round
                    // 31.
                    var diff = datetimenow.Subtract(datetime).TotalSeconds;

                    var message = $"[{tick}] Verificando retorno da NF-e ... ";
                    AnuncieProgressso(message, batchId, batches);

                    var process = _procService.GetProcess(batchId);
                    if (_controleDeEnvioManualWorker.CancellationPending)
                        return;

                    if (statusDeCancelamento.Contains(process.StatusIdEnum))
                    {
                        var wasCanceled = false;
                        ProcessHist context = _procService.GetProcessHist(process.BatchId);
                        using (var connTrans = new ConnTrans())
                        {
                            try
                            {
                                message = $"[{tick}] Início do cancelamento no SAP ... ";
                                AnuncieProgressso(message, batchId, batches);

                                // If the document already shows as cancelled, only the statuses
                                // are set. Otherwise CancelSboDocument is tried, and the statuses
                                // are updated only if it returns true.
                                if (_procService.DocWasCanceled(context))
                                {
                                    _procService.SetUpdateDisablingOrCanceledStatus(context);
                                    wasCanceled = true;
                                }


                                if (wasCanceled)
                                {
                                    _procService.UpdateStatus(context);
                                }
                                else
                                {

                                    wasCanceled = _procService.CancelSboDocument(context);

                                    if (wasCanceled)
                                    {
                                        _procService.SetUpdateDisablingOrCanceledStatus(context);
                                        _procService.UpdateStatus(context);
                                    }
                                }
                            }
                            catch (System.Exception exception)
                            {
                                AnunceProgressso(exception, batchId, batches);
                                // On an exception the loop ends here, so Commit is never reached
                                // for this transaction.
                                break;
                            }
                            connTrans.Commit();
                        }
                    }
                    tick++;
                    Thread.Sleep(1000);
                    if(_controleDeEnvioManualWorker.CancellationPending)
                        return;
                    process = _procService.GetProcess(process.BatchId);
                    // Reaching any of these statuses ends the loop after UpdateStatus. The commit
                    // happens even if UpdateStatus threw, since that exception is caught and
                    // reported.
                    if (statusDeAguardo.Contains(process.StatusIdEnum))
                    {
                        var context = _procService.GetProcessHist(process.BatchId);
                        using (var connTrans = new ConnTrans())
                        {
                            try
                            {

                                    _procService.UpdateStatus(context);
                            }
                            catch (System.Exception exception)
                            {
                                AnunceProgressso(exception, batchId, batches);
                            }
                            connTrans.Commit();
                            break;
                        }
                    }

                    // After 60 seconds without a waiting status, a CancelWaiting history entry is
                    // recorded and the loop gives up.
                    if (!statusDeAguardo.Contains(process.StatusIdEnum) && diff >= 60)
                    {
                        var message2 = $"Tentativa de cancelamento / inutilização do lote: {process.BatchId} excedeu o tempo limite.\nVerifique se os serviços estão ativos.";
                        _procService.AddHistorico(process, message2, ProcessStatusEnum.CancelWaiting);
                        break;
                    }

                    Thread.Sleep(1000);

                } while (true);
            }
            catch (ThreadAbortException)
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
            // A 1-based position. For [10,20,30], batch 30 gives 3 of 3. An id missing from the
            // list gives 0.
            var loteAtualIndex = todosOsLotes.IndexOf(process) + 1;
            var totalDeLotes = todosOsLotes.Count;
            
            _controleDeEnvioManualWorker.ReportProgress(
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
            // Unlike the message overload, this index is not incremented. For [10,20,30], an error
            // on 20 reports 1, while a message for 20 reports 2. A missing id gives -1.
            var loteAtualIndex = todosOsLotes.IndexOf(process);
            var totalDeLotes = todosOsLotes.Count;

            _controleDeEnvioManualWorker.ReportProgress(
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

        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            // History rows are ordered by DateAdd and the last one is taken, so the newest entry
            // wins. OrderBy is stable, so among equal dates the last row returned by the query
            // wins.
            var frist = DBInvOne.GetAll<ProcessHist>(
                    new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                    .OrderBy(c => c.DateAdd).LastOrDefault();

            // With no history, an unsaved placeholder with fixed text and an empty protocol number
            // is returned, so callers never get null.
            if (frist == null)
            {
                frist = new ProcessHist();
                frist.Hist = "Não existe histórico";
                frist.ProtocolNumber = string.Empty;
            }
            return frist;
        }
    }
}
