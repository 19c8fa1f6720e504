/*
 * Runs manual NF-e transmission and manual cancellation for the document open in a SAP Business
 * One form, each as a polling loop on a background thread. The click handlers check the permission
 * and create the status label and cancel button once. They then abort any running worker and start
 * a new thread. Each worker hides the form's usual controls and re-reads the current process from
 * the shared DocumentFormSystem on every pass, acting according to its status until it reaches a
 * finishing status, times out or is aborted. Both workers share one thread field, so starting
 * either one stops the other, and CancelSendNfseClick aborts whichever is running.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using SAPbouiCOM;
using TaxOne.UI.Permissoes;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI.Permissions;
using TaxOne.DI.Sbo;
using InvoiceOne.DI.Settings;


namespace InvoiceOne.UI.SboForms
{
    public class TelaDeDocumentoDoSapParaEnvioManualDaNfe
    {
        public TelaDeDocumentoDoSapParaEnvioManualDaNfe(DocumentFormSystem documentFormSystem)
        {
            _documentFormSystem = documentFormSystem;
        }

        private readonly DocumentFormSystem _documentFormSystem;
        private Thread _threadOfSendManual;
        readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        readonly ProcessService _procService = new ProcessService();
        readonly ServicoAuxiliarDoProcesso _servicoAuxiliar = new ServicoAuxiliarDoProcesso();

        /// <summary>
        /// Método de evento ativado por botão de envio manual para facilitar contingência.
        /// </summary>
        public void SendManualClick()
        {
            try
            {
                // Runs before anything else, so if it throws, the catch below reports it and no
                // controls are created and no thread is started.
                Permission.HasPermission(PermissoesNfe.FollowUpSendManual, PermissionType.ReadAndWrite, true);

                CreateSendControls();
                // Called on the click's thread and its result discarded; if it throws, the error
                // is shown and the worker never starts.
                _documentFormSystem.GetCurrentProcess();

                // Stops an earlier worker before the field is overwritten, so no loop keeps
                // running without a reference that Cancel could abort.
                AborThreadOfSend();
                _threadOfSendManual = new Thread(SendManual);
                _threadOfSendManual.Start();
            }
            catch (Exception excp)
            {
                _documentFormSystem.ShowMessageError(excp);
            }
        }

        /// <summary>
        /// Instancia os blocos de texto e cancelar para controle do envio manual de documentos do SAP Business One
        /// </summary>
        private void CreateSendControls()
        {
            try
            {
                // Freezing batches the layout changes; the finally unfreezes and refreshes even
                // when the early return below is taken.
                _documentFormSystem.FormBind.Freeze(true);

                // The controls are added once per form; later clicks reuse them. Only the label is
                // checked, so the button is assumed to exist whenever the label does.
                if (ExistSendLabel()) return;

                // Placement is relative to item "38": with its Top at 100 and Left at 50, the
                // label sits at Top 90 and Left 60 with Height 30, and the button at Top 130 (90 +
                // 30 + 10) and Left 60.
                Item item = _documentFormSystem.GetItem("38");
                Item txtSendStatus = _documentFormSystem.AddItem("itmSedNLbl", BoFormItemTypes.it_STATIC);
                StaticText txtSendStatusSpecific = (StaticText)txtSendStatus.Specific;
                // With FromPane and ToPane both 29, the label is shown only on pane 29.
                txtSendStatus.FromPane = 29;
                txtSendStatus.ToPane = 29;
                txtSendStatus.Top = item.Top - 10;
                txtSendStatus.Left = item.Left + 10;
                txtSendStatus.Width = item.Width;
                txtSendStatus.Height = 30;
                txtSendStatus.FontSize = 14;
                txtSendStatus.ForeColor = Color.Red.ToArgb();
                // Not affecting form mode keeps these runtime controls from switching the form
                // into update mode when they change.
                txtSendStatus.AffectsFormMode = false;
                // Starts hidden; ShowSendStatus reveals it only while a worker runs.
                txtSendStatus.Visible = false;
                txtSendStatusSpecific.Caption = "Comunicação ....";

                Item btnCancelarEnvio = _documentFormSystem.AddItem("itmSedNCnl", BoFormItemTypes.it_BUTTON);
                Button btnCancelarEnvioSpecific = (Button)btnCancelarEnvio.Specific;
                btnCancelarEnvio.FromPane = 29;
                btnCancelarEnvio.ToPane = 29;
                btnCancelarEnvio.Top = txtSendStatus.Top + txtSendStatus.Height + 10;
                btnCancelarEnvio.Left = txtSendStatus.Left;
                btnCancelarEnvioSpecific.Caption = "Cancelar";
                btnCancelarEnvio.AffectsFormMode = false;
                btnCancelarEnvio.Visible = false;
            }
            finally
            {
                _documentFormSystem.FormBind.Freeze(false);
                _documentFormSystem.FormBind.Refresh();
            }
        }

        /// <summary>  
        /// Método auxiliar que verifica se bloco de comunicação NF-e está instanciado.
        /// </summary>
        private bool ExistSendLabel()
        {
            try
            {
                // Any exception from GetItem is taken to mean the item is absent, so the existence
                // test relies on the catch below.
                _documentFormSystem.GetItem("itmSedNLbl");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método de evento ativado por botão de cancelamento de envio manual. 
        /// Uma das formas que faz o cancelar para todas as threads. 
        /// </summary>
        public void CancelSendNfseClick()
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpSendManual, PermissionType.ReadAndWrite, true);

                // Aborting raises ThreadAbortException in the worker, whose catch swallows it and
                // whose finally also restores the controls; the two calls below restore them here
                // as well.
                if (_threadOfSendManual != null && _threadOfSendManual.IsAlive)
                    _threadOfSendManual.Abort();

                ShowAllControls();
                HideSendStatus();
            }
            catch (Exception excp)
            {
                _documentFormSystem.ShowMessageError(excp);
                // Reloads the form's values after a failure so the screen reflects the stored
                // process.
                _documentFormSystem.FillControls();
            }
        }

        /// <summary>
        /// Método de envio manual para a SEFAZ.
        /// </summary>
        public void SendManual()
        {
            try
            {
                // Incremented twice per pass, each time next to a one-second sleep, so it roughly
                // counts elapsed seconds: pass one shows 1 then 2, pass two shows 3 then 4.
                int cont = 0;
                int tentativasRetorno = 0;

                HideAllControls();

                // Relies on CreateSendControls having added the label; if it is missing, GetItem
                // fails and the general catch below reports it.
                StaticText txtSendStatusSpecific = (StaticText)_documentFormSystem.GetItem("itmSedNLbl").Specific;
                txtSendStatusSpecific.Caption = "... Iniciando comunicação com a SEFAZ ...";
                ShowSendStatus();

                // Statuses that trigger a send attempt. Several of them (Authorized, Generated,
                // Signed, Error, None and the EPEC ones) are also finishing statuses, so for those
                // the loop makes one attempt and then ends in the same pass unless the status
                // changes.
                var procStatusToSendEnum = new[]
                {
                    ProcessStatusEnum.ProcessApproved, ProcessStatusEnum.ProcessSent, ProcessStatusEnum.ValidSchema, ProcessStatusEnum.ValidSchemaCont, 
                    ProcessStatusEnum.ValidSchemaSync, ProcessStatusEnum.Authorized, ProcessStatusEnum.Generated, ProcessStatusEnum.Signed, 
                    ProcessStatusEnum.Error, ProcessStatusEnum.XSignError, ProcessStatusEnum.None, ProcessStatusEnum.Lote, ProcessStatusEnum.ZipFile,
                    ProcessStatusEnum.NfeInEpecGenerated, ProcessStatusEnum.GenerateXmlEpec, ProcessStatusEnum.SignedEpec
                };
                // Statuses for which the SEFAZ return is read instead of sending again.
                var procStatusToReadEnum = new[]
                {
                    ProcessStatusEnum.Sent, ProcessStatusEnum.AwaitingProcessing, ProcessStatusEnum.Received, ProcessStatusEnum.None,
                    ProcessStatusEnum.Sefaz, ProcessStatusEnum.InContigencia
                };
                // Statuses that end the loop; without one, it keeps polling until the thread is
                // aborted.
                var finishStatus = new[]
                {
                    ProcessStatusEnum.Refused, ProcessStatusEnum.Error, ProcessStatusEnum.ProcessInvalidated, ProcessStatusEnum.Authorized,
                    ProcessStatusEnum.Signed, ProcessStatusEnum.ProcessCanceled, ProcessStatusEnum.Generated, ProcessStatusEnum.Disable,
                    ProcessStatusEnum.None, ProcessStatusEnum.NfeInEpecGenerated, ProcessStatusEnum.InEpecSent, ProcessStatusEnum.SefazRetryTimeout,
                    ProcessStatusEnum.GenerateXmlEpec, ProcessStatusEnum.SignedEpec
                };

                Process proc = _documentFormSystem.GetCurrentProcess();

                // Settings come from the process's company, and the SEFAZ service is chosen from
                // those settings, so both stay fixed for the whole loop.
                var settings = _fabricaDeServicos.GetSettingByCompanyId(proc.CompanyId);
                var servicoDeComunicacaoDaSefaz = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settings);

                while (true)
                {
                    cont++;

                    txtSendStatusSpecific.Caption = string.Format("[{0}] Processando ... ", cont);
                    // The process is re-read every pass because sending and reading change its
                    // status in storage.
                    proc = _documentFormSystem.GetCurrentProcess();
                    _procService.AtualizarEnvioManual(proc, true);

                    if (procStatusToSendEnum.Contains(proc.StatusIdEnum))
                    {
                        txtSendStatusSpecific.Caption = string.Format("[{0} Segundos] Enviando para a SEFAZ ... ", cont);

                        // A null result means the batch could not be reserved for sending. The
                        // message is shown for three seconds and the loop ends without sending.
                        var reservou = _servicoAuxiliar.ReservarDocumentoParaEnvio(proc.BatchId);
                        if (reservou == null)
                        {
                            txtSendStatusSpecific.Caption = string.Format("Documento {0} já está em transmissão via Serviço.", proc.BatchId);
                            Thread.Sleep(3000);
                            break;
                        }

                        // A send error is shown but does not stop the loop; the finally still runs
                        // AtualizarEnvio, and the next status check decides what happens.
                        try
                        {
                            servicoDeComunicacaoDaSefaz.EnvioParaSefaz(proc.BatchId, settings);
                        }
                        catch (Exception exc)
                        {
                            _documentFormSystem.ShowMessageError(exc);
                        }
                        finally
                        {
                            AtualizarEnvio(proc.BatchId, settings);
                        }

                    }

                    cont++;
                    Thread.Sleep(1000);
                    // Re-read after the pause so the read step sees the status left by the send.
                    proc = _documentFormSystem.GetCurrentProcess();

                    if (procStatusToReadEnum.Contains(proc.StatusIdEnum))
                    {
                        txtSendStatusSpecific.Caption = string.Format("[{0}] Verificando retorno da nota na SEFAZ ... ", cont);

                        // The read runs inside a ConnTrans. Its errors are caught inside the
                        // block, so the commit is reached even when the read failed.
                        using (var transaction = new ConnTrans())
                        {
                            try
                            {
                                servicoDeComunicacaoDaSefaz.LeiaORetornoDaSefaz(proc.BatchId, settings);
                            }
                            catch (Exception exc)
                            {
                                _documentFormSystem.ShowMessageError(exc);
                            }
                            transaction.Commit();
                        }
                        tentativasRetorno++;

                        // Shows the latest history text for the batch, so the user sees what SEFAZ
                        // or the service recorded.
                        var ultimoHistorico = _documentFormSystem.ObterUltimoHistoricoDoProcesso(proc.BatchId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        txtSendStatusSpecific.Caption = string.Format("[{0}] Mensagem retornada ... [{1}] ", cont, ultimoHistorico.Hist);
                    }

                    proc = _documentFormSystem.GetCurrentProcess();
                    // Checked on a fresh read so that a status reached by the send or read step
                    // ends the loop in the same pass.
                    if (finishStatus.Contains(proc.StatusIdEnum)) break;

                    Thread.Sleep(1000);
                }

                // Reached only after a finishing status or a failed reservation; reloads the
                // document so the form shows the final result.
                _documentFormSystem.FillControls();
                _documentFormSystem.ReloadCurrentDocument();
            }
            catch (ThreadAbortException)
            {
                //não faz nada, é eperado que a thread abortar com o botão de Cancelar.
            }
            catch (Exception excp)
            {
                _documentFormSystem.ShowMessageError(excp);
            }
            finally
            {
                // Runs on normal exit, error and abort alike, putting the form back to its normal
                // layout; FillControls therefore runs twice after a normal exit.
                ShowAllControls();
                HideSendStatus();
                _documentFormSystem.FillControls();
            }
        }

        /// <summary>
        /// Has an effect only for the Da4i provider. It loads the process fresh by key and resets
        /// its transmission status to None after each send attempt.
        /// </summary>
        private void AtualizarEnvio(long batchId, SettingCompany setting)
        {
            if (setting.ProvedorSefazIdEnum != ProvedorSefazEnum.Da4i) return;
            var proc = DBInvOne.GetByKey<Process>(batchId, null);
            proc.StatusDeTransmissaoIdEnum = ProcessStatusEnum.None;
            proc.Update();
        }

        private void HideSendStatus()
        {
            SetVisibledOfSendControls(false);
        }

        private void ShowSendStatus()
        {
            SetVisibledOfSendControls(true);
        }

        /// <summary>
        /// Método que esconde ou não os blocos de status de envio manual e de cancelamento
        /// </summary>
        private void SetVisibledOfSendControls(bool visible)
        {
            // Both items must exist; GetItem failing here propagates to the caller.
            Item txtSendStatus = _documentFormSystem.GetItem("itmSedNLbl");
            Item btnCancel = _documentFormSystem.GetItem("itmSedNCnl");
            txtSendStatus.Visible = btnCancel.Visible = visible;
        }

        private void HideAllControls()
        {
            SetVisibleOfAllControls(false);
        }

        private void ShowAllControls()
        {
            SetVisibleOfAllControls(true);
        }

        private void SetVisibleOfAllControls(bool visibled)
        {
            try
            {
                // Gives focus to item "16" before the other items are hidden, so focus is not left
                // on one of them.
                var matrix = (EditText)_documentFormSystem.GetItem("16").Specific;
                if (matrix != null) matrix.Active = true;

                _documentFormSystem.FormBind.Freeze(true);

                // Every id must exist on the form; a missing one throws and skips the rest, while
                // the finally still unfreezes.
                var itensId = new[] {
                    "lblRe1", "cmdRef", "txtRef", "lbStatus", "cmbStatus", "lblkeyNfe", "txtKeyNfe", "lblSefaz", "txtSefaz",
                    "lblProtoc", "txtProto1", 
                    "lblbatch", "txtBatch", "endEntLbl", "endEntT", "endEntBt", "lblRetirad", "cmbRetirad", "cmdRefresh",
                    "cmdDanfe", "lblAmb", "txtAmb", "btnFup", "btnCnc", "btnRsd", "cmdDisable", "cmdEstorn",
                    "cmdTpEmis", "btnEmail", "cmdViewXml", "lblOperac", "cmbOperac", "itmCC"
                };

                // Exporter documents carry extra export fields that must be hidden and shown
                // together with the others.
                if (_documentFormSystem.IsExporter())
                {
                    itensId = itensId.Concat(new[] { "lblExpP", "txtExpP", "lblExpPUf", "txtExpPUf", "lblExpDesp", "txtExpDesp" }).ToArray();
                }

                foreach (var item in itensId)
                    _documentFormSystem.GetItem(item).Visible = visibled;
            }
            finally
            {
                _documentFormSystem.FormBind.Freeze(false);
            }
        }

        public void AborThreadOfSend()
        {
            // Same guard as in CancelSendNfseClick: only a live worker is aborted, and nothing
            // happens when none was started.
            if (_threadOfSendManual != null && _threadOfSendManual.IsAlive)
                _threadOfSendManual.Abort();
        }

        /// <summary>
        /// Método de evento ativado por botão de envio manual do cancelamento.
        /// </summary>
        public void SendCancelManualClick()
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpSendManual, PermissionType.ReadAndWrite, true);

                // Unlike SendManualClick, the current process is not read here; the worker reads
                // it itself.
                CreateSendControls();

                AborThreadOfSend();
                _threadOfSendManual = new Thread(SendCancelManual);
                _threadOfSendManual.Start();
            }
            catch (Exception excp)
            {
                _documentFormSystem.ShowMessageError(excp);
            }
        }

        public void SendCancelManual()
        {
            try
            {
                HideAllControls();
                int cont = 0;
                StaticText txtSendStatusSpecific = (StaticText)_documentFormSystem.GetItem("itmSedNLbl").Specific;
                txtSendStatusSpecific.Caption = "... Iniciando Processo de Cancelamento ...";

                ShowSendStatus();

                // Cancellation work is driven by the event status rather than the process status;
                // only Enable starts it.
                var procStatusToCancelEnum = new[] { ProcessStatusEnum.Enable };
                // Event statuses that end the cancellation loop after one status update.
                var procStatusRead = new[]
                {
                    ProcessStatusEnum.Refused, ProcessStatusEnum.Error, ProcessStatusEnum.Authorized, ProcessStatusEnum.Signed, ProcessStatusEnum.ProcessCanceled,
                    ProcessStatusEnum.Generated, ProcessStatusEnum.Disable, ProcessStatusEnum.None
                };

                Process proc = _documentFormSystem.GetCurrentProcess();
                // Start time for the 60-second limit checked at the end of each pass.
                var initalDate = DateTime.Now;

                while (true)
                {
                    DateTime now = DateTime.Now;
                    var totalDate = now.Subtract(initalDate);
                    // Elapsed time is taken at the start of the pass, before its two one-second
                    // sleeps. A pass starting at 59.5 s does not time out; the next, starting near
                    // 61.5 s, does.
                    var totalS = totalDate.TotalSeconds;
                    cont++;
                    txtSendStatusSpecific.Caption = string.Format("[{0}] Verificando retorno da NF-e ... ", cont);
                    proc = _documentFormSystem.GetCurrentProcess();

                    if (procStatusToCancelEnum.Contains(proc.StatusEventoIdEnum))
                    {
                        txtSendStatusSpecific.Caption = string.Format("[{0}] Início do cancelamento no SAP ... ", cont);
                        bool isCanceled = false;
                        // The batch's history is what the process service uses to test, perform
                        // and record the cancellation.
                        ProcessHist hist = _procService.GetProcessHist(proc.BatchId);

                        using (var transaction = new ConnTrans())
                        {
                            try
                            {
                                // If the document is already canceled, only the statuses are
                                // updated; otherwise CancelSboDocument is tried, and the same
                                // updates follow only if it succeeds.
                                if (_procService.DocWasCanceled(hist))
                                {
                                    _procService.SetUpdateDisablingOrCanceledStatus(hist);
                                    isCanceled = true;
                                }

                                if (isCanceled)
                                {
                                    _procService.UpdateStatus(hist, false, false);
                                }
                                else
                                {
                                    isCanceled = _procService.CancelSboDocument(hist, false);
                                    if (isCanceled)
                                    {
                                        _procService.SetUpdateDisablingOrCanceledStatus(hist);
                                        _procService.UpdateStatus(hist, false, false);
                                    }
                                }

                            }
                            catch (Exception exc)
                            {
                                _documentFormSystem.ShowMessageError(exc);
                                // Leaves the loop without reaching Commit; the using block still
                                // disposes the ConnTrans, and the document is then reloaded below.
                                break;
                            }
                            proc = _documentFormSystem.GetCurrentProcess();
                            // Copies the process status into the event status inside the same
                            // transaction, after the process is re-read.
                            _procService.SetStatusDoEvento(proc, proc.StatusIdEnum);
                            transaction.Commit();
                        }
                    }

                    cont++;
                    Thread.Sleep(1000);
                    proc = _documentFormSystem.GetCurrentProcess();

                    // Any of these event statuses gets one last status update and then ends the
                    // loop.
                    if (procStatusRead.Contains(proc.StatusEventoIdEnum))
                    {
                        ProcessHist hist = _procService.GetProcessHist(proc.BatchId);
                        using (var transaction = new ConnTrans())
                        {
                            try
                            {
                                _procService.UpdateStatus(hist, false, false);
                            }
                            catch (Exception exc)
                            {
                                _documentFormSystem.ShowMessageError(exc);
                            }
                            // Committed even if UpdateStatus failed, because that error is caught
                            // and only shown.
                            transaction.Commit();
                        }
                        break;
                    }

                    proc = _documentFormSystem.GetCurrentProcess();
                    // Times out only while the event status is still unresolved; the timeout is
                    // written to the process history and the loop stops.
                    if (!procStatusRead.Contains(proc.StatusEventoIdEnum) && totalS >= 60)
                    {
                        string msgErro = string.Format(
                            "Tentativa de cancelamento/inutilização do lote: {0} excedeu o tempo limite.\nVerifique se os serviços estão ativos.",
                            proc.BatchId);

                        _procService.AddHistorico(proc, msgErro, ProcessStatusEnum.InvoiceOneWS);
                        break;
                    }

                    Thread.Sleep(1000);
                }

                // Reached after a read status, a cancellation error or the timeout, so the form
                // always reloads the document's final state.
                _documentFormSystem.FillControls();
                _documentFormSystem.ReloadCurrentDocument();
            }
            catch (ThreadAbortException)
            {
                //não faz nada, é eperado que a thread abortar com o botão de Cancelar.
            }
            catch (Exception excp)
            {
                _documentFormSystem.ShowMessageError(excp);
            }
            finally
            {
                // Restores the normal layout after success, error or abort.
                ShowAllControls();
                HideSendStatus();
                _documentFormSystem.FillControls();
            }
        }
    }
}
