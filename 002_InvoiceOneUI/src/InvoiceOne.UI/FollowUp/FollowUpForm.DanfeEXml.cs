/*
 * Runs the follow-up grid's actions on the selected invoice batches: viewing, exporting and
 * printing DANFE documents, opening submission, cancellation, disabling and chargeback XML files,
 * and the BackgroundWorker handlers for batch sending, cancellation, disabling, XML submission and
 * e-mail. A typical click handler checks a permission or a non-empty grid selection, asks for
 * confirmation, reads the BatchId column of ViewNfe's selected rows, and then calls _viewDanfe,
 * ViewXml or a mapper once per batch. Each handler catches its own exceptions and shows them
 * instead of letting them propagate. Long-running work is handed to a worker after
 * _formularioStatusDoProgresso is bound to that worker. The completion handlers clear that
 * reference and reload the grid with ClearList and FillNfes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1.UserPermissions;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Permissions;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;
using System.Linq;
using Form = Nampula.UI.Form;
using Button = Nampula.UI.Button;
using System.Data.SqlTypes;

namespace InvoiceOne.UI.FollowUp
{
    public partial class FollowUpForm : Form
    {
        #region Ações de clique de botão

        /// <summary>
        /// Opens the DANFE of each selected batch, passing paisagem as the orientation flag and
        /// false as the third argument of VisualizeDanfe. Unlike the other handlers, it reports
        /// errors on the status bar rather than in a dialog.
        /// </summary>
        private void ViewDanfe(bool paisagem = false)
        {
            try
            {
                // The return value is ignored, so the action goes on unless this call throws.
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe);

                foreach (var batchId in GetBatchesSelecteds())
                {
                    // If one batch throws, the remaining batches are skipped and no success
                    // message appears, but the batches already handled stay done.
                    _viewDanfe.VisualizeDanfe(batchId, paisagem, false);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                SetTextOnStatusBar(error.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Same loop as ViewDanfe, but always in portrait and with true as the third argument of
        /// VisualizeDanfe. Errors are shown in a dialog.
        /// </summary>
        private void CriarDanfePorUsuario(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe);

                foreach (var batchId in GetBatchesSelecteds())
                {
                    _viewDanfe.VisualizeDanfe(batchId, false, true);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Produces no file here; it only flags each selected batch through _procService, so
        /// success means every flag update returned without throwing.
        /// </summary>
        private void CriarDanfePorServico(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe);

                foreach (var batchId in GetBatchesSelecteds())
                {
                    //Reseta a visualização da danfe existente para ser recriada pelo serviço
                    _procService.AtualizarRecriacaoDanfe(batchId, true);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// The order is selection check, confirmation, BatchId collection, save dialog, and then
        /// one call that writes every selected batch into a single simplified PDF.
        /// </summary>
        private void ExportarDanfSimplificada(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty())
                {
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));
                }
                if (MessageBox(_t.T("ConfirmarImpressaoNfe"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                // Field<long> requires the BatchId column to hold long values; a DBNull cell makes
                // this throw InvalidCastException, which the catch shows.
                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();
                // The suggested name is "Lote_" followed by the day, month, four-digit year,
                // 24-hour hour, minutes and seconds with no separators. A cancelled dialog returns
                // quietly with no message.
                if (!ObterCaminhoDoArquivo(out string nomeDoArquivo, "Lote_" + DateTime.Now.ToString("ddMMyyyyHHmmss"))) { return; }

                // ObterCaminhoDoArquivo returns true only with the dialog's FileName, so this
                // guards the case where that name is still empty.
                if (string.IsNullOrEmpty(nomeDoArquivo))
                {
                    throw new Exception(_t.T("ErroNomeArquivoNaoInformado"));
                }
                // The path returned by the export, not the chosen name, is the value inserted into
                // the translated saved-file message.
                var arquivoGerado = _viewDanfe.ExportarSimplificadoEmLote(selecteds, nomeDoArquivo);
                ShowSucessfullMessage(string.Format(_t.T("MensagemArquivoSalvo"), arquivoGerado));
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Prints the simplified DANFE of the selected batches on a background worker, after the
        /// user picks a printer.
        /// </summary>
        private void ImprimirDanfSimplificada(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty())
                {
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));
                }
                if (MessageBox(_t.T("ConfirmarImpressaoVariasCopias"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();

                // The dialog object outlives this block because its PrinterSettings travel to the
                // worker inside DadosDeImpressao.
                PrintDialog printDialog = new PrintDialog();
                {
                    if (printDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }

                // The extra warning appears only when both conditions hold, because &&
                // short-circuits before MessageBox. For example, 2 copies of 3 batches asks again,
                // while 2 copies of 1 batch prints without asking.
                if (printDialog.PrinterSettings.Copies > 1 && selecteds.Count > 1 && MessageBox(string.Format(_t.T("ConfirmarImpressaoVariasCopias"), printDialog.PrinterSettings.Copies), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }

                // The progress form is bound to printPdfWorker before the work starts, so it
                // exists while the worker runs.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(printPdfWorker);
                // RunWorkerAsync throws InvalidOperationException if the worker is still busy, and
                // the catch below shows that error.
                printPdfWorker.RunWorkerAsync(new DadosDeImpressao
                {
                    Batches = selecteds,
                    PrintDialog = printDialog,
                    Simplificada = true
                });
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Exports each selected batch as a simplified DANFE into the chosen folder and opens each
        /// generated file with Process.Start, which uses the shell's associated program.
        /// </summary>
        private void VisualizarDanfSimplificada(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe);

                string nomeArquivo = GetFolderPathOrNull();
                // A cancelled folder dialog returns null here, and the method returns without any
                // message.
                if (string.IsNullOrEmpty(nomeArquivo))
                {
                    return;
                }

                // ToList takes a snapshot of the selection before the loop, so any file opened
                // inside the loop works from that fixed list.
                foreach (var batchId in GetBatchesSelecteds().ToList())
                {
                    var localDesalvamento = _viewDanfe.ExportSimplificadoPadraoOrQntEmbalagem(batchId, nomeArquivo);

                    System.Diagnostics.Process.Start(localDesalvamento);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Asks for a folder and calls PreVisualizeDanfe for each selected batch with false and
        /// that folder.
        /// </summary>
        private void PreVisualizarDanfe(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe);

                string nomeArquivo = GetFolderPathOrNull();
                if (string.IsNullOrEmpty(nomeArquivo))
                {
                    return;
                }

                foreach (var batchId in GetBatchesSelecteds())
                {
                    _viewDanfe.PreVisualizeDanfe(batchId, false, nomeArquivo);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Same flow as ExportarDanfSimplificada, but calls ExportarEmLote to write the full DANFE
        /// of every selected batch into one chosen file.
        /// </summary>
        private void ExportarPdfEmLote(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty())
                {
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));
                }
                if (MessageBox(_t.T("ConfirmarImpressaoNfe"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();
                if (!ObterCaminhoDoArquivo(out string nomeDoArquivo, "Lote_" + DateTime.Now.ToString("ddMMyyyyHHmmss"))) { return; }

                if (string.IsNullOrEmpty(nomeDoArquivo))
                {
                    throw new Exception(_t.T("ErroNomeArquivoNaoInformado"));
                }

                var arquivoGerado = _viewDanfe.ExportarEmLote(selecteds, nomeDoArquivo);
                ShowSucessfullMessage(string.Format(_t.T("MensagemArquivoSalvo"), arquivoGerado));
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Exports the selected batches to one PDF without a save dialog, taking the target
        /// directory from the selected company's settings.
        /// </summary>
        private void ExportarPdfEmLotePorConfig(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty()) { throw new Exception("Não há linhas selecionadas."); }

                // A company id that converts to 0 is treated as no company selected.
                int emp = txtCompanyId.EditValue.To<int>();

                if (emp == 0)
                {
                    throw new Exception("Selecione uma empresa");
                }

                // The setting is loaded before the confirmation, so a lookup failure is reported
                // before the user is asked anything.
                SettingCompany setting = _settService.GetSettingByCompanyId(emp);

                if (MessageBox("Deseja realmente imprimir as NFe´s selecionadas? ", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) { return; }

                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();

                // The directory is checked only after the user confirms, so an unconfigured
                // company still shows the question first.
                if (string.IsNullOrEmpty(setting.DiretorioExportacaoLoteDanfe))
                {
                    throw new Exception("Diretório de exportação não configurado.");
                }

                // The name is built by plain concatenation: a directory value Dir gives
                // Dir\Lote_<timestamp>.pdf, with the same timestamp format as the save-dialog
                // exports.
                var nomeDoArquivo = setting.DiretorioExportacaoLoteDanfe + @"\Lote_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".pdf";

                var arquivoGerado = _viewDanfe.ExportarEmLote(selecteds, nomeDoArquivo);
                ShowSucessfullMessage("Arquivo salvo em: " + arquivoGerado);
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Returns false with an empty name when the user cancels, and true with the chosen full
        /// path otherwise. The dialog is disposed by the using block in both cases.
        /// </summary>
        private bool ObterCaminhoDoArquivo(out string nomeDoArquivo, string nomePadrao = "")
        {
            nomeDoArquivo = string.Empty;

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // OverwritePrompt makes the dialog ask before an existing file is replaced, and
                // RestoreDirectory puts the process's current directory back after it closes.
                dialog.OverwritePrompt = true;
                dialog.RestoreDirectory = true;
                // The translated text must be a valid filter string such as description|pattern,
                // or the Filter setter throws ArgumentException.
                dialog.Filter = _t.T("FiltroArquivoPdf");
                if (!string.IsNullOrWhiteSpace(nomePadrao)) { dialog.FileName = nomePadrao; }

                if (dialog.ShowDialog(this) != DialogResult.OK) { return false; }

                nomeDoArquivo = dialog.FileName;
            }

            return true;
        }

        /// <summary>
        /// Same flow as ImprimirDanfSimplificada, but it sends Simplificada = false so the worker
        /// prints the full DANFE.
        /// </summary>
        private void MnuPrintDanfeClick(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty())
                {
                    throw new Exception(_t.T("ErroNenhumaLinhaSelecionada"));
                }
                if (MessageBox(_t.T("ConfirmarImpressaoNfe"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();

                PrintDialog printDialog = new PrintDialog();
                {
                    if (printDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }

                if (printDialog.PrinterSettings.Copies > 1 && selecteds.Count > 1 && MessageBox(string.Format(_t.T("ConfirmarImpressaoVariasCopias"), printDialog.PrinterSettings.Copies), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }

                _formularioStatusDoProgresso = new StatusDoProgressoForm(printPdfWorker);
                printPdfWorker.RunWorkerAsync(new DadosDeImpressao
                {
                    Batches = selecteds,
                    PrintDialog = printDialog,
                    Simplificada = false,
                });
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Unlike the loops elsewhere, this passes the whole selection to ViewXml.ViewXmlSefaz in
        /// one call.
        /// </summary>
        private void MnuViewXmlSefazClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml);
                ViewXml.ViewXmlSefaz(GetBatchesSelecteds());
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Requires the cancel permission, not the XML-view permission. Every selected process must
        /// be cancelled or being cancelled, and the first one that is not throws; files already
        /// opened for earlier processes stay open.
        /// </summary>
        public void MnuViewXmlCancelClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpCancel);
                string folderPath = GetFolderPathOrNull();
                // Null is what GetFolderPathOrNull returns when the folder dialog is cancelled.
                if (folderPath == null) { return; }
                IEnumerable<long> batchesSelecteds = GetBatchesSelecteds();

                foreach (var process in GetProcessBy(batchesSelecteds))
                {
                    if (!process.IsCanceledProcess())
                    {
                        throw new Exception("Nota Fiscal selecionada não está cancelada ou em processo de cancelamento.");
                    }

                    var invoiceCancel = new InvoiceMapperCancel(process);
                    //equivale ao status de NFE autorizado e cancelado
                    if (process.StatusIdEnum == ProcessStatusEnum.AUTORIZADO_CANCELADO)
                    {
                        // For an authorized-then-cancelled note, it first tries to get the
                        // existing cancellation XML into the folder; only when no name comes back
                        // is a cancellation XML generated from the process.
                        var nomeXml = new InvoiceMapperEventCancel(process).ObterXmlCancelado(folderPath);
                        if (string.IsNullOrEmpty(nomeXml))
                        {
                            nomeXml = invoiceCancel.CreateXml(folderPath);
                        }
                        ViewXml.ViewfileName(nomeXml);
                    }
                    else
                    {
                        ViewXml.ViewfileName(invoiceCancel.CreateXml(folderPath));
                    }
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Loads a Process object for every selected row and passes the list and the chosen folder
        /// to ViewXml.VisualizarXmlDeEnvio.
        /// </summary>
        public void MnuViewXmlClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml);

                var folderPath = GetFolderPathOrNull();
                if (folderPath == null) { return; }
                List<Process> processesSelecteds = GetBatchListSelecteds();

                if (processesSelecteds.Count() > 0)
                {
                    ViewXml.VisualizarXmlDeEnvio(processesSelecteds, folderPath);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Every selected process must be flagged IsDisabling, and the first one that is not
        /// throws. For each process, the file name returned for its BatchId is opened.
        /// </summary>
        public void MnuViewXmlInutilizacaoClick(object sender, EventArgs e)
        {
            try
            {
                IEnumerable<long> batchesSelecteds = GetBatchesSelecteds();
                if (batchesSelecteds == null)
                {
                    throw new Exception(_t.T("ErroLinhasNaoSelecionadas"));
                }
                foreach (var proc in GetProcessBy(batchesSelecteds))
                {
                    if (!proc.IsDisabling)
                    {
                        throw new Exception("Nota Fiscal selecionada não esta como Inutilização.");
                    }
                    ViewXml.ViewfileName(new DisablingMapperReturn().ObterArquivosRetornoInut(proc.BatchId));
                }
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Makes one GetByKey database read per selected row, using the row's BatchId value and the
        /// key "Lote". It throws when nothing is selected.
        /// </summary>
        private List<Process> GetBatchListSelecteds()
        {
            var selecteds = ViewNfe.GetSelectedData();

            if (selecteds.IsEmpty())
            {
                throw new Exception(_t.T("ErroLinhasNaoSelecionadas"));
            }

            return selecteds.AsEnumerable().Select(c => InvoiceOne.DI.DBInvOne.GetByKey<Process>(c[Process.FieldsName.BatchId], "Lote")).ToList();
        }

        /// <summary>
        /// Requires the chargeback XML permission. Each selected process must pass
        /// IsSendChargeBack, and then an XML for its BatchId is generated in the chosen folder and
        /// opened.
        /// </summary>
        public void MnuViewXmlChargeBackClick(object sender, EventArgs e)
        {
            try
            {
                Permission.HasPermission(PermissoesNfe.FollowUpViewXmlChargeBack);

                string folderPath = GetFolderPathOrNull();
                if (folderPath == null) { return; }
                IEnumerable<long> batchesSelecteds = GetBatchesSelecteds();

                foreach (var process in GetProcessBy(batchesSelecteds))
                {
                    // The status is read for every process, but it is used only to put its
                    // Description into the error message through Fmt's {0} placeholder.
                    var status = InvoiceOne.DI.DBInvOne.GetByKey<ProcessStatus>(process.StatusId, "Status");
                    if (!process.IsSendChargeBack())
                    {
                        throw new Exception("Não é possível criar a visualização de Nf-e de estorno com status[{0}].".Fmt(status.Description));
                    }
                    string nomceXml = new InvoiceMapper().CreateXml(process.BatchId, folderPath);
                    ViewXml.ViewfileName(nomceXml);
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Returns the chosen folder only when the dialog ends with OK; any other result returns
        /// null, and the using block disposes the dialog in both cases.
        /// </summary>
        private string GetFolderPathOrNull()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            return null;
        }

        private void ViewXmlButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Point (0, 0) is in the button's own coordinates, so the menu opens at the
                // button's top-left corner. If no ContextMenuStrip is assigned, the
                // NullReferenceException is caught and shown.
                viewXmlButton.ContextMenuStrip.Show(viewXmlButton, new Point(0, 0));

            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }
        /// <summary>
        /// A null, empty or whitespace reason passes. Otherwise the trimmed text must have at least
        /// 15 characters: for example, "  abc  " trims to 3 and throws, while a 15-character text
        /// passes.
        /// </summary>
        private static void CheckReasonIsValid(string pReason)
        {
            if (!string.IsNullOrWhiteSpace(pReason) && pReason.Trim().Length < 15)
            {
                throw new Exception("A justificativa deve conter pelo menos 15 caracteres.");
            }
        }

        /// <summary>
        /// With YesNo buttons, anything other than No proceeds. The BatchId list is the worker
        /// argument, and sendEmailWorker_DoWork casts it back to List&lt;long&gt;.
        /// </summary>
        private void emailButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (ViewNfe.GetSelectedData().IsEmpty())
                {
                    throw new Exception(_t.T("ErroLinhasNaoSelecionadas"));
                }
                if (MessageBox("Deseja realmente enviar e-mail da NFe selecionada? ", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                List<long> selecteds = ViewNfe.GetSelectedData().AsEnumerable().Select(c => c.Field<long>(Process.FieldsName.BatchId)).ToList();
                _formularioStatusDoProgresso = new StatusDoProgressoForm(sendEmailWorker);
                sendEmailWorker.RunWorkerAsync(selecteds);
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        #endregion

        #region Envio de Nfe manual em lote
        /// <summary>
        /// Runs on the worker thread and reads the grid selection itself. For example, with 3
        /// selected and 1 of them CANCELADA_SEFAZ, declining the first question drops that one and
        /// the second question covers the other 2. If all are CANCELADA_SEFAZ and the first
        /// question is accepted, the second question is skipped.
        /// </summary>
        private void sendBatchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IEnumerable<long> batchesSelecteds = GetBatchesSelecteds();

            var processes = GetProcessBy(batchesSelecteds).ToList();
            if (processes.Any(c => c.StatusIdEnum == ProcessStatusEnum.CANCELADA_SEFAZ) && !Confirm("Existem documentos cancelados/inutilizados na SEFAZ aguardando cancelamento no SAP.\nDeseja cancelá-los?"))
            {
                processes = processes.Where(c => c.StatusIdEnum != ProcessStatusEnum.CANCELADA_SEFAZ).ToList();
            }

            if (processes.Any(c => c.StatusIdEnum != ProcessStatusEnum.CANCELADA_SEFAZ) && !Confirm("Deseja realmente transmitir/retransmitir as NFe's selecionadas? "))
            {
                // Returning without setting e.Cancel leaves Cancelled false, so the completion
                // handler reports the run as finished.
                return;
            }

            _controleDeEnioManualEmLoteDaNfe.IniciaEnvioManualEmLote(processes.ToList());
        }

        /// <summary>
        /// Clears the progress form reference and reloads the grid, then reports the outcome. The
        /// generic success message is shown first, whatever the outcome.
        /// </summary>
        private void sendBatchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }

                ClearList();
                FillNfes();
                ShowSucessfullMessage("Operação realizada com sucesso.");

                // Cancelled is true only when DoWork sets e.Cancel, and an exception thrown in
                // DoWork arrives as e.Error.
                if (e.Cancelled)
                {
                    MessageBox("O pedido de retransmissão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error, false);
                }
                else
                {
                    ShowSucessfullMessage("Processo de retransmissão foi finalizado");
                }
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }
        #endregion

        #region Envio de Cancelamento manual

        /// <summary>
        /// The as cast yields null for any argument that is not ParametrosDeEventos. The next line
        /// then throws NullReferenceException, which reaches the completion handler as e.Error.
        /// </summary>
        private void sandCancelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parametros = e.Argument as ParametrosDeEventos;
            _controleDeCancelamento.IniciaCancelamento(parametros.Processes, parametros.Motivo, parametros.Protocolo, parametros.IsExtemporaneous);
        }

        /// <summary>
        /// Same completion sequence as the batch-send worker: clear the progress reference, reload
        /// the grid, then report cancelled, error or finished.
        /// </summary>
        private void sandCancelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }

                ClearList();
                FillNfes();
                ShowSucessfullMessage("Operação realizada com sucesso.");

                if (e.Cancelled)
                {
                    MessageBox("O pedido de cancelamento foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error, false);
                }
                else
                {
                    ShowSucessfullMessage("Processo de cancelamento foi finalizado");
                }
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        #endregion

        #region Envio de solicitação de inutilização

        /// <summary>
        /// Only Processes and Motivo are taken from ParametrosDeEventos for the disabling request.
        /// </summary>
        private void sendDisablingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parametros = e.Argument as ParametrosDeEventos;
            _controleDeInutilizacao.IniciaInutilizacao(parametros.Processes, parametros.Motivo);
        }

        /// <summary>
        /// Same completion sequence as the cancellation worker, including its cancellation-worded
        /// messages.
        /// </summary>
        private void sendDisablingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }

                ClearList();
                FillNfes();
                ShowSucessfullMessage("Operação realizada com sucesso.");

                if (e.Cancelled)
                {
                    MessageBox("O pedido de cancelamento foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error, false);
                }
                else
                {
                    ShowSucessfullMessage("Processo de cancelamento foi finalizado");
                }
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }
        #endregion

        /// <summary>
        /// Opens the events menu at the button's top-left corner, in the same way as
        /// ViewXmlButtonClick.
        /// </summary>
        private void eventoButton_Click(object sender, EventArgs e)
        {
            try
            {
                eventosButton.ContextMenuStrip.Show(eventosButton, new Point(0, 0));
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Opens the more-actions menu at the button's top-left corner; a missing menu is caught
        /// and shown.
        /// </summary>
        private void maisAcoesButton_Click(object sender, EventArgs e)
        {
            try
            {
                maisAcoesButton.ContextMenuStrip.Show(maisAcoesButton, new Point(0, 0));
            }
            catch (Exception error)
            {
                ShowMessageError(error, false);
            }
        }

        #region Envio de NFEs por Xml

        /// <summary>
        /// Exceptions are caught inside DoWork, so they never reach e.Error in
        /// sendXmlWorker_RunWorkerCompleted, which then reports the run as finished.
        /// </summary>
        private void sendXmlWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var dados = e.Argument as DadosDeEnvioXml;
                _controleDeEnvioPorXml.IniciarEnvioPorXml(dados);
            }
            catch (Exception error)
            {
                _formularioStatusDoProgresso = null;
                ShowMessageError(error, false);
            }
        }

        /// <summary>
        /// Clears the progress reference, reloads the grid, and reports the outcome. The catch also
        /// clears the reference, so it is reset even if reloading fails.
        /// </summary>
        private void sendXmlWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }

                ClearList();
                FillNfes();
                ShowSucessfullMessage("Operação realizada com sucesso.");

                if (e.Cancelled)
                {
                    MessageBox("O pedido de envio foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (e.Error != null)
                {
                    ShowMessageError(e.Error, false);
                }
                else
                {
                    ShowSucessfullMessage("Processo de envio foi finalizado");
                }
            }
            catch (Exception error)
            {
                _formularioStatusDoProgresso = null;
                ShowMessageError(error, false);
            }
        }

        #endregion

        #region Envio de e-mail

        /// <summary>
        /// Casts the argument back to the List&lt;long&gt; built in emailButton_Click. As in the
        /// XML worker, exceptions are caught here and also clear the progress form reference.
        /// </summary>
        private void sendEmailWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var processes = e.Argument as List<long>;
                _controleDeEnvioDeEmail.IniciarEnvioDeEmail(processes);

            }
            catch (Exception error)
            {

                _formularioStatusDoProgresso = null;
                ShowMessageError(error, false);
            }
        }
        #endregion

    }
}
