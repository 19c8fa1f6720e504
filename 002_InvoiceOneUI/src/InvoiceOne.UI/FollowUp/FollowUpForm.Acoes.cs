/*
 * Action handlers for the NF-e follow-up grid in FollowUpForm. Most of them turn the selected grid
 * rows into batch ids through GetBatchesSelecteds, check a permission, and ask the user to
 * confirm. They then either call _procService directly or start a BackgroundWorker with a
 * parameter object and wrap it in StatusDoProgressoForm. CreateMenu, CreateMenuMaisAcoes and
 * CreateMenuDanfe build the context menus that route clicks to these handlers. Each handler
 * catches its own exceptions and shows them, so a failed check stops that action but leaves the
 * form open.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using Nampula.DI.B1;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TaxOne.Tipos;
using TaxOne.UI;
using TaxOne.UI.Permissoes;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Sbo;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using InvoiceOne.UI.Services;
using InvoiceOne.UI.Settings.Resumo;

namespace InvoiceOne.UI.FollowUp
{
    public partial class FollowUpForm : Nampula.UI.Form
    {
        /// <summary>
        /// Opens the SAP document behind the focused row through the application's linked-button
        /// mechanism.
        /// </summary>
        private void ViewNfeDocEntryLinkedClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                // When no valid row is focused, the click is ignored without a message.
                if (!ViewNfe.IsValidRowHandle(ViewNfe.FocusedRowHandle)) return;
                var row = ViewNfe.GetFocusedDataRow();
                var docEntry = row[Process.FieldsName.DocEntry].To<int>();
                var companyId = row[Process.FieldsName.CompanyId].To<int>();
                var docType = row[Process.FieldsName.DocType].To<int>();
                // The row's company settings must name the same company database as the current
                // session, otherwise the action is refused.
                if (_settService.GetSettingByCompanyId(companyId).CompanyDb != Program.GetCompanyDb())
                    throw new Exception(_t.T("EmpresaDiferenteDoDocumento"));

                // Math.Abs maps a negative DocType to the same linked object type as its positive
                // value; for example, -13 and 13 both become 13.
                var param = new LinkedButtonEventArgs
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(docType),
                    Values = new List<object>
                    {
                        docEntry
                    }
                };

                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, param);
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void ChangeStatusButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The return value is not used, so the action stops here only if the call throws.
                Permission.HasPermission(PermissoesNfe.FollowUpChangeStatus, PermissionType.ReadAndWrite);

                var bacthes = GetBatchesSelecteds();
                ProcessStatusEnum newStatus;
                // The current status passed to the dialog is the one picked in the status filter
                // combo, not read from the selected rows.
                var currentStatus = (ProcessStatusEnum)cboStatus.Selected.Value.To<int>();

                using (var frm = new FollowUpStatusForm(_statusTraduzido, currentStatus))
                {
                    if (frm.ShowDialog(this) != DialogResult.OK) return;
                    newStatus = frm.NfeStatus;
                }

                // The confirmation comes after the new status is chosen, so cancelling either
                // dialog leaves everything unchanged.
                if (!Confirm(_t.T("ConfirmarAlteracaoStatusNfe"))) return;
                AtualizarStatus(bacthes, newStatus);

                ShowSucessfullMessage("Operação realizada com sucesso.");

                // The grid is reloaded so the rows show their new status.
                FillNfes();
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Loads the selected processes and refuses the whole change when CheckStatusToChange
        /// blocks it. Otherwise it writes the new status with the manual-change description for
        /// each process and then calls AtualizarEnvioManual on it.
        /// </summary>
        private void AtualizarStatus(IEnumerable<long> bacthes, ProcessStatusEnum newStatus)
        {
            var selectedProcess = _procService.GetProcessByIds(bacthes);

            // The rule is checked before any update, so a blocked selection changes no process.
            if (CheckStatusToChange(selectedProcess))
                throw new Exception(_t.T("NaoAlterarStatusFinalizado"));

            selectedProcess.ForEach(process =>
            {
                _procService.UpdateStatus(process.BatchId, newStatus, _t.T("DescricaoAlteracaoStatusManual"));
                _procService.AtualizarEnvioManual(process);
            });
        }

        /// <summary>
        /// Returns true, meaning blocked, only when at least one process has a completed status and
        /// at least one of the involved companies disallows changing finalized documents. For
        /// example, a completed process from company A plus another from company B, where only A
        /// allows the change: TrueForAll is false, so the result is true. Every involved company is
        /// checked, not only the company of the completed process.
        /// </summary>
        private bool CheckStatusToChange(List<Process> selectedProcess)
        {
            // When no selected process is completed, company settings are not read at all.
            if (!selectedProcess.Exists(x => _completedDocumentStatus.Contains(x.StatusIdEnum)))
                return false;

            return !_settService
                .GetSettingByCompanyIds(selectedProcess.Select(x => x.CompanyId))
                .TrueForAll(x => x.PermitirAlterarStatusDeDocumetosFinalizados);
        }

        private bool Confirm(string message)
        {
            return MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void DanfeButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The DANFe actions live in the menu built by CreateMenuDanfe; the button only
                // pops that menu up at its own top-left corner.
                danfeButton.ContextMenuStrip.Show(danfeButton, new Point(0, 0));
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Throws when the grid has no selection, so callers never receive an empty list from here.
        /// ToList fixes the ids at call time instead of re-reading the grid on each enumeration.
        /// </summary>
        private IEnumerable<long> GetBatchesSelecteds()
        {
            var selectedData = ViewNfe.GetSelectedData();
            if (selectedData.IsEmpty()) throw new Exception(_t.T("LinhaNaoSelecionada"));

            return (selectedData.AsEnumerable() ?? throw new InvalidOperationException()).Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();
        }

        private void RetransmitButtonClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpRetransmission, PermissionType.ReadAndWrite);

                // The progress form is built around the worker before it starts. This worker gets
                // no argument, unlike the others below.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendBatchWorker);
                sendBatchWorker.RunWorkerAsync();
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void ChargeBackButtonClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpChargeBack, PermissionType.ReadAndWrite);

                var batches = GetBatchesSelecteds();

                // GetProcessAutorized throws on the first process that fails the authorized check,
                // before any deadline is examined.
                var processAutorized = GetProcessAutorized(batches).ToList();

                foreach (var process in processAutorized)
                {
                    // Every process must pass the chargeback deadline check before the user is
                    // asked anything.
                    _procService.ValidateChargebackTime(process);
                }

                if (!Confirm(_t.T("ConfirmarEstorno")))
                    return;

                // Uses the same dialog class as cancellation and disabling, here with the first
                // flag set.
                using (var frm = new FollowUpCancelForm(true, false))
                {
                    if (frm.ShowDialog(this) != DialogResult.OK) return;
                    // SendToChargeBack runs directly on the UI thread with the whole list and the
                    // typed reason; the dialog is still open while it runs.
                    _procService.SendToChargeBack(processAutorized.ToList(), frm.Reason);
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");

                FillNfes();
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Lazily loads each batch with DBInvOne.GetByKey. Nothing is read until the sequence is
        /// enumerated, so callers materialize it with ToList.
        /// </summary>
        private IEnumerable<Process> GetProcessBy(IEnumerable<long> batches)
        {
            foreach (var batchId in batches)
            {
                yield return DBInvOne.GetByKey<Process>(batchId, _t.T("Processo"));
            }
        }

        private IEnumerable<Process> GetProcessAutorized(IEnumerable<long> batches)
        {
            // Materializing once makes the checks and the returned list share the same loaded
            // objects, rather than reloading them on each enumeration.
            var processs = GetProcessBy(batches).ToList();

            foreach (var process in processs)
            {
                _procService.CheckAutorizedProcess(process);
            }

            return processs;
        }

        /// <summary>
        /// Order of steps: permission, authorized check, optional fiscal warning, general
        /// confirmation, deadline warning, CheckToCancel for each process, reason dialog, then the
        /// cancel worker with ParametrosDeEventos.
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpCancel, PermissionType.ReadAndWrite);

                var batches = GetBatchesSelecteds();
                var processAutorized = GetProcessAutorized(batches).ToList();

                var alertaCancelamentoFiscal = _t.T("AvisoCancelamentoFiscal");
                // The fiscal warning appears only when the service reports such a document; thanks
                // to short-circuiting, otherwise only the general confirmation is shown.
                if (_procService.HasAnyDocumentInSAP8WhtiEnabledToCancel(processAutorized) &&
                    !Confirm(alertaCancelamentoFiscal))
                    return;

                if (!Confirm(_t.T("ConfirmarCancelamento")))
                    return;

                // A non-empty result is shown as a yes/no question, and an empty one means no
                // deadline warning.
                var strPrazo = _procService.ValidarPrazoDeCancelamento(processAutorized);
                if (!string.IsNullOrEmpty(strPrazo) && !Confirm(strPrazo))
                    return;

                processAutorized.ForEach(c =>
                {
                    _procService.CheckToCancel(c);
                });

                var parametros = new ParametrosDeEventos();

                using (var frm = new FollowUpCancelForm(false, false))
                {
                    if (frm.ShowDialog(this) != DialogResult.OK) return;

                    // For an extemporaneous cancellation, the typed reason is replaced by a fixed
                    // translated text before it is validated.
                    if (frm.IsExtemporaneous)
                    {
                        frm.Reason = _t.T("RazaoCancelamentoExtemporaneo");
                    }

                    // An invalid reason throws here, so the worker is never started.
                    CheckReasonIsValid(frm.Reason);
                    parametros.Motivo = frm.Reason;

                    parametros.Protocolo = frm.Protocol;
                    parametros.IsExtemporaneous = frm.IsExtemporaneous;
                }

                // The processes are attached only after the dialog is accepted, so an earlier
                // return sends nothing.
                parametros.Processes = processAutorized;

                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendCancelWorker);
                sendCancelWorker.RunWorkerAsync(parametros);
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Unlike cancellation and chargeback, disabling loads the processes with GetProcessBy and
        /// skips the authorized check and CheckToCancel.
        /// </summary>
        private void DisablingButtonClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.Disabling, PermissionType.ReadAndWrite);

                var batches = GetBatchesSelecteds();
                var processAutorized = GetProcessBy(batches).ToList();

                if (!Confirm(_t.T("ConfirmarInutilizacao")))
                    return;

                var parametros = new ParametrosDeEventos();

                using (var frm = new FollowUpCancelForm(false, true))
                {
                    if (frm.ShowDialog(this) != DialogResult.OK) return;
                    CheckReasonIsValid(frm.Reason);
                    parametros.Motivo = frm.Reason;
                }

                parametros.Processes = processAutorized;

                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendDisablingWorker);
                sendDisablingWorker.RunWorkerAsync(parametros);
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Builds the view-XML button's menu, where each item routes to its own handler.
        /// </summary>
        private void CreateMenu()
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(_t.T("XmlEnvio"), null, MnuViewXmlClick);
            cms.Items.Add(_t.T("XmlCancelamento"), null, MnuViewXmlCancelClick);
            cms.Items.Add(_t.T("XmlEstorno"), null, MnuViewXmlChargeBackClick);
            cms.Items.Add(_t.T("XmlSefaz"), null, MnuViewXmlSefazClick);
            cms.Items.Add(_t.T("XmlInutilizacao"), null, MnuViewXmlInutilizacaoClick);
            viewXmlButton.ContextMenuStrip = cms;
        }

        /// <summary>
        /// Builds the extra-actions menu; the handlers follow below in this file.
        /// </summary>
        private void CreateMenuMaisAcoes()
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(_t.T("Resumo"), null, ResumoNfe);
            cms.Items.Add(_t.T("RetransmitirXml"), null, RetransmitirViaXml);
            cms.Items.Add(_t.T("AtualizarExigibilidade"), null, AtualizarExigibilidadeDeImpressao);
            cms.Items.Add(_t.T("EnviarConsultaApi"), null, EnviarConsultaNfeApi);
            cms.Items.Add(_t.T("EnviarResumoNfe"), null, EnviarResumoNfe);
            cms.Items.Add(_t.T("ExportarZip"), null, SalvarPdfeXmlAutorizadoZIP);
            cms.Items.Add(_t.T("AtualizarDanfeCancelado"), null, SalvarDocumentoCancelado);
            cms.Items.Add(_t.T("XmlAssinado"), null, VisualizarXmlAssinado);
            cms.Items.Add(_t.T("SincronizarWebClient"), null, SincronizarWebClient);
            cms.Items.Add(_t.T("VisualizarXmlBomCancelamento"), null, VisualizarXmlBomCancel);

            maisAcoesButton.ContextMenuStrip = cms;
        }
        /// <summary>
        /// Writes the cancellation XML from SboDocumentCancel for each selected authorized process.
        /// Every process must pass CheckToCancel and the user must pick a path before any file is
        /// written.
        /// </summary>
        private void VisualizarXmlBomCancel(object sender, EventArgs e)
        {
            try
            {
                var batches = GetBatchesSelecteds();
                var processAutorized = GetProcessAutorized(batches).ToList();

                processAutorized.ForEach(c =>
                {
                    _procService.CheckToCancel(c);
                });

                string pathFilename;
                // The suffix is day, month, year, hour, minute and second with no separators, so
                // names differ from second to second.
                var fileName = "LoteCancel_SAPBOM" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                using (var sfd = new SaveFileDialog())
                {
                    sfd.OverwritePrompt = true;
                    sfd.RestoreDirectory = true;
                    sfd.Filter = _t.T("FiltroXml");
                    if (!string.IsNullOrWhiteSpace(fileName))
                        sfd.FileName = fileName;


                    if (sfd.ShowDialog() != DialogResult.OK)
                        return;
                    pathFilename = sfd.FileName;
                }

                var sboCancel = new SboDocumentCancel();
                var xmlFile = pathFilename;
                foreach (var process in processAutorized)
                {
                    var setting = _settService.GetSettingByCompanyId(process.CompanyId);
                    var xml = sboCancel.ViewXmlBomCancel(setting, process.DocEntry, process.DocTypeEnum, false);
                    // With more than one process, each file gets "_" plus its BatchId before the
                    // extension; for example, Lote.xml with batch 42 becomes Lote_42.xml in the
                    // same folder. A single process uses the chosen path as is.
                    xmlFile = processAutorized.Count > 1
                        ? Path.Combine(Path.GetDirectoryName(pathFilename) ?? string.Empty, Path.GetFileNameWithoutExtension(pathFilename) + "_" + process.BatchId + Path.GetExtension(pathFilename))
                        : pathFilename;
                    File.WriteAllText(xmlFile, xml);
                }

                // Only the last file written is opened, since xmlFile ends holding that path.
                System.Diagnostics.Process.Start(xmlFile);
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void SincronizarWebClient(object sender, EventArgs e)
        {
            try
            {
                var bacthes = GetBatchesSelecteds();
                if (bacthes.IsEmpty())
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));

                var message = _t.T("ConfirmarSincronizacao");
                if (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // The batch ids are passed as a list in BatchesImpressao, so the worker does not
                // read the grid.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sincronizarWebClientWorker);
                sincronizarWebClientWorker.RunWorkerAsync(new BatchesImpressao { Batches = bacthes.ToList() });
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void VisualizarXmlAssinado(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml, PermissionType.ReadAndWrite);
                string path = string.Empty;
                using (var fdlg = new FolderBrowserDialog())
                {
                    // Only Cancel aborts here; any other result goes on to the empty-path check
                    // below.
                    if (fdlg.ShowDialog(this) == DialogResult.Cancel) return;
                    path = fdlg.SelectedPath;
                }
                if (string.IsNullOrEmpty(path)) throw new Exception(_t.T("ErroCaminhoXmlNaoInformado"));
                // Batches are read after the folder is chosen, so an empty selection is reported
                // only then.
                ViewXml.ViewXmlAssinado(GetBatchesSelecteds(), path);
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void SalvarDocumentoCancelado(object sender, EventArgs e)
        {
            try
            {
                var bacthes = GetBatchesSelecteds();
                if (bacthes.IsEmpty())
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));

                var message = _t.T("ConfirmarAtualizacaoDanfe");
                if (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // -- Salva PDF Cancelamento 
                _viewDanfe.TenteSalvarDanfeCancelado(bacthes.ToList());
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void EnviarResumoNfe(object sender, EventArgs e)
        {
            try
            {
                // The dates are declared outside the using so that they outlive the dialog.
                DateTime dataInicio = new DateTime(), dataFim = new DateTime();
                using (var form = new PeriodoResumoForm())
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;

                    dataInicio = form.DataInicio;
                    dataFim = form.DataFim;
                }

                var message = _t.T("ConfirmarEnvioResumo");
                if (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                _formularioStatusDoProgresso = new StatusDoProgressoForm(enviarResumoPorEmailWorker);
                enviarResumoPorEmailWorker.RunWorkerAsync(new InformacoesDoResumo { DataInicio = dataInicio, DataFim = dataFim });
                // The success message is shown as soon as the worker starts, not when it finishes.
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        public void RetransmitirViaXml(object sender, EventArgs e)
        {
            try
            {
                // The company comes from the txtCompanyId field, not from the selected row; 0 or a
                // negative value counts as none selected.
                var companyId = txtCompanyId.Text.To<int>();
                if (companyId <= 0)
                    throw new Exception(_t.T("ErroEmpresaNaoSelecionada"));

                var setting = _settService.GetSettingByCompanyId(companyId);
                if (!setting.ApiEnabled)
                    throw new Exception(_t.T("ErroApiSefazDesabilitada"));

                var bacthes = GetBatchesSelecteds();
                var enumerable = bacthes as long[] ?? bacthes.ToArray();
                // Exactly one row is accepted, because the chosen XML file is sent for a single
                // batch, the first and only one.
                if (enumerable.Length > 1)
                    throw new Exception(_t.T("ErroUmaNfePorVez"));


                string fileXml;
                using (var opendlg = new OpenFileDialog())
                {
                    if (opendlg.ShowDialog() != DialogResult.OK) return;
                    fileXml = opendlg.FileName;
                }
                if (string.IsNullOrEmpty(fileXml))
                    throw new Exception(_t.T("ErroXmlNaoInformado"));

                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendXmlWorker);
                sendXmlWorker.RunWorkerAsync(new DadosDeEnvioXml { Setting = setting, BatchId = enumerable.First(), CaminhoXml = fileXml });
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        public void AtualizarExigibilidadeDeImpressao(object sender, EventArgs e)
        {
            try
            {
                var bacthes = GetBatchesSelecteds();
                var message = _t.T("ConfirmarAlteracaoExigibilidade");
                if (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                _formularioStatusDoProgresso = new StatusDoProgressoForm(atualizarImprecaoWorker);
                // The list is handed to the worker, which does the update in the background.
                atualizarImprecaoWorker.RunWorkerAsync(new BatchesImpressao { Batches = bacthes.ToList() });
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// Unallocates each selected batch in order, so a failure stops the remaining ones. Errors
        /// here go to the status bar instead of a message box.
        /// </summary>
        public void DesalocarDocumento(object sender, EventArgs e)
        {
            try
            {
                var bacthes = GetBatchesSelecteds();

                if (MessageBox("Deseja alterar exigibilidade de impressão?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                foreach (var batchId in bacthes)
                {
                    _procService.DesalocarDocumento(batchId);
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex) { SetTextOnStatusBar(ex.Message); }
        }

        public void SalvarPdfeXmlAutorizadoZIP(object sender, EventArgs e)
        {
            try
            {
                var batches = GetBatchesSelecteds();
                if (batches.IsEmpty()) throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));

                string path;
                var fileName = "Lote_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                using (var sfd = new SaveFileDialog())
                {
                    sfd.OverwritePrompt = true;
                    sfd.RestoreDirectory = true;
                    sfd.Filter = _t.T("FiltroZip");
                    if (!string.IsNullOrWhiteSpace(fileName))
                        sfd.FileName = fileName;

                    if (sfd.ShowDialog(this) != DialogResult.OK)
                        return;
                    path = sfd.FileName;
                }

                // CompressorNfe gets the batch ids and the chosen path, and the saved path is
                // shown in the message.
                _viewDanfe.CompressorNfe(batches, path);
                ShowSucessfullMessage(string.Format(_t.T("MensagemArquivoSalvoEm"), path));
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        private void EnviarConsultaNfeApi(object sender, EventArgs e)
        {
            try
            {
                var bacthes = GetBatchesSelecteds();

                if (bacthes.IsEmpty())
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));

                var message = _t.T("ConfirmarConsultaDocumentos");
                if (MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                _formularioStatusDoProgresso = new StatusDoProgressoForm(consultarNfeApiWorker);
                consultarNfeApiWorker.RunWorkerAsync(new BatchesImpressao { Batches = bacthes.ToList() });
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// The summary uses every row loaded in the grid's DataTable, not just the selected ones.
        /// </summary>
        public void ResumoNfe(object sender, EventArgs e)
        {
            try
            {
                var data = grdNfe.DataSource as DataTable;

                // A grid bound to something other than a DataTable also lands here as "no rows".
                if (data == null || data.Rows.Count == 0)
                    throw new Exception(_t.T("ErroNenhumaLinhaCarregada"));

                var resumo = new ResumoForm(data);
                resumo.ShowDialog(this);
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }

        /// <summary>
        /// The DANFe menu holds three direct items, a batch-export submenu, a preview item, and
        /// submenus for simplified and recreated DANFe.
        /// </summary>
        private void CreateMenuDanfe()
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(_t.T("MenuDanfeVisualizarRetrato"), null, MnuViewDanfeRetratoClick);
            cms.Items.Add(_t.T("MenuDanfeVisualizarPaisagem"), null, MnuViewDanfePaisagemClick);
            cms.Items.Add(_t.T("MenuDanfeImprimir"), null, MnuPrintDanfeClick);

            var loteMenuItem = cms.Items.Add("Exportar DANFe em Lote", null) as ToolStripDropDownItem;
            loteMenuItem.DropDownItems.Add("Lote (Configuração)", null, ExportarPdfEmLotePorConfig);
            loteMenuItem.DropDownItems.Add("Lote (Seleção de Pasta)", null, ExportarPdfEmLote);

            cms.Items.Add("Pré-visualizar DANFe", null, PreVisualizarDanfe);

            var viewSimple = cms.Items.Add(_t.T("MenuDanfeSimplificada"), null) as ToolStripDropDownItem;
            viewSimple.DropDownItems.Add(_t.T("MenuDanfeSimplificadaVisualizar"), null, VisualizarDanfSimplificada);
            viewSimple.DropDownItems.Add(_t.T("MenuDanfeSimplificadaImprimir"), null, ImprimirDanfSimplificada);
            viewSimple.DropDownItems.Add(_t.T("MenuDanfeSimplificadaExportarLote"), null, ExportarDanfSimplificada);
            cms.Items.Add(viewSimple);

            var recreateMenuItem = cms.Items.Add(_t.T("MenuDanfeRecriar"), null) as ToolStripDropDownItem;
            recreateMenuItem.DropDownItems.Add(_t.T("MenuDanfeRecriarPorUsuario"), null, CriarDanfePorUsuario);
            recreateMenuItem.DropDownItems.Add(_t.T("MenuDanfeRecriarPorServico"), null, CriarDanfePorServico);
            cms.Items.Add(recreateMenuItem);

            danfeButton.ContextMenuStrip = cms;
        }

        /// <summary>
        /// true selects landscape in ViewDanfe.
        /// </summary>
        private void MnuViewDanfePaisagemClick(object sender, EventArgs e)
        {
            ViewDanfe(true);
        }

        /// <summary>
        /// false selects portrait in ViewDanfe.
        /// </summary>
        private void MnuViewDanfeRetratoClick(object sender, EventArgs e)
        {
            ViewDanfe(false);
        }


    }
}
