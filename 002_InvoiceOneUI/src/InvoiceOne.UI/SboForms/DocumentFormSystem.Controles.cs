/*
 * Handles the follow-up controls that this add-on places on SAPbouiCOM marketing-document forms.
 * It opens the event-list windows, sends the e-mail, shows the different XML files for the
 * document's process, and fills the FCI code for a line. It also lays out the extra items and
 * loads or clears the user data sources that show the document's status, key, pickup entity and
 * export data. Most handlers read the DocEntry from the form and turn it into a Process through
 * the company settings. Failures are shown through ShowMessageError and are not passed back to the
 * UI event loop.
 */
using log4net;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Events;
using InvoiceOne.UI.Language;
using InvoiceOne.UI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Permissions;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using ComboBox = SAPbouiCOM.ComboBox;

namespace InvoiceOne.UI.SboForms
{
    public abstract partial class DocumentFormSystem : FormSystem
    {
        /// <summary>
        /// Maps the value chosen in the events combo to one EventListForm tab; any other value does
        /// nothing.
        /// </summary>
        private void VerificarOpcoesEventos(string opcaoSelecionada)
        {
            switch (opcaoSelecionada)
            {
                case COMB_BOX_VALUE_CARTA_CORRECAO:
                    IniciarFormCartaCorrecao();
                    break;
                case COMB_BOX_VALUE_PRORROGACAO:
                    IniciarFormPedidoProrrogacao();
                    break;
                case COMB_BOX_VALUE_ATOR_INTERESSADO:
                    IniciarFormPedidoAtorInteressado();
                    break;
                case COMB_BOX_VALUE_INSUCESSO_ENTREGA:
                    IniciarFormInsucessoEntrega();
                    break;
                case COMB_BOX_VALUE_ECONF:
                    IniciarFormEconf();
                    break;
                case COMB_BOX_VALUE_CANHOTO:
                    IniciarFormCanhotoDigital();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Each event window gets the current process's BatchId, or 0 when _process is null. Show()
        /// is not modal, so the Sleep/DoEvents loop keeps the WinForms window responsive and holds
        /// the caller until the window is hidden.
        /// </summary>
        private void IniciarFormPedidoProrrogacao()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.ExtensionIcms)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            frm.BringToFront();
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }

            var result = frm.DialogResult;
        }

        /// <summary>
        /// Same open-and-wait pattern, opened on the Econf tab.
        /// </summary>
        private void IniciarFormEconf()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.Econf)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            frm.BringToFront();
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }

            var result = frm.DialogResult;
        }

        /// <summary>
        /// Same open-and-wait pattern, opened on the ProofDelivery tab.
        /// </summary>
        private void IniciarFormCanhotoDigital()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.ProofDelivery)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            frm.BringToFront();
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }

            var result = frm.DialogResult;
        }

        /// <summary>
        /// Same open-and-wait pattern, opened on the AtorInteressado tab.
        /// </summary>
        private void IniciarFormPedidoAtorInteressado()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.AtorInteressado)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            frm.BringToFront();
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Same open-and-wait pattern, opened on the DeliveryFailure tab.
        /// </summary>
        private void IniciarFormInsucessoEntrega()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.DeliveryFailure)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };

            frm.BringToFront();
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Same open-and-wait pattern, opened on the LetterCorrection tab.
        /// </summary>
        private void IniciarFormCartaCorrecao()
        {
            var frm = new EventListForm(_process?.BatchId ?? 0, TabSelectEventEnum.LetterCorrection)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            frm.Show();
            while (frm.Visible)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
        }


        [FormSystemEvent(ItemID = "btnEmail", EventType = Nampula.UI.BoEventTypes.et_ITEM_PRESSED)]
        public void btnSendEmail_Click(Nampula.UI.ItemEvent pEvent, bool bubleevent)
        {
            // The handler still receives presses while the button is disabled, so the Enabled
            // check is what stops the send.
            try
            {
                if (!GetItem("btnEmail").Enabled)
                {
                    return;
                }
                Permission.HasPermission(PermissoesNfe.FollowUpSendMail, Nampula.DI.B1.UserPermissions.PermissionType.View);
                var messages = _t.T("ConfirmacaoEnvioEmail");
                // Button 1 is the first caption ("Sim"); any other answer cancels before the
                // process is looked up.
                if (SboApp.MessageBox(messages, 2, _t.T("Sim"), _t.T("Nao")) != 1) return;

                var setting = GetCompany();
                var docEntry = GetDocFieldValue<int>(Nampula.DI.B1.Documents.Line.FieldsName.DocEntry);

                // Resolves the Process for this DocEntry under the current company settings; its
                // BatchId is what the mail service sends.
                var process = ObterProcessOuException(docEntry, setting);

                // The send and the success status-bar message run inside the waiting helper, which
                // shows the waiting text meanwhile; an exception from SendMail skips the success
                // message and reaches the catch below.
                WaitingStatusHelper.WaintigFor(() =>
                {
                    _sendMailService.SendMail(process.BatchId, false, false);
                    Nampula.UI.Application.GetInstance().SetTextOnStatusBar(_t.T("EmailEnviadoSucesso"),
                        Nampula.UI.BoMessageTime.bmt_Short, Nampula.UI.BoStatusBarMessageType.smt_Success);
                }, _t.T("MensagemAguardandoEnvioEmail"));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        [FormSystemEvent(ItemID = "cmdViewXml", EventType = Nampula.UI.BoEventTypes.et_ITEM_PRESSED)]
        public void cmdVisualizarXml_Click(Nampula.UI.ItemEvent pEvent, bool bubleevent)
        {
            // The button combo carries the XML type to show in its selected value; a press with
            // nothing selected changes nothing except the finally block.
            var cmdVisualizarXml = (ButtonCombo)GetItem("cmdViewXml").Specific;
            if (!cmdVisualizarXml.Item.Enabled)
            {
                return;
            }

            // Caption to restore in finally, so the button never stays on the "generating" text
            // after success or failure.
            var defaultValue = _t.T("VisualizarXmlCaptionOriginal");
            try
            {

                if (cmdVisualizarXml.Selected != null)
                {
                    var visualizarXmlCode = cmdVisualizarXml.Selected.Value;
                    // The temporary caption is the localized format with the chosen code inserted
                    // as its argument.
                    cmdVisualizarXml.Caption = string.Format(_t.T("GerandoXmlCaption"), visualizarXmlCode);

                    // GetPath already throws when the company has no view path, so the empty check
                    // below only guards a path that arrives empty some other way.
                    var folderPath = GetPath();
                    if (string.IsNullOrEmpty(folderPath))
                    {
                        throw new Exception(_t.T("CaminhoNaoInformado"));
                    }

                    var setting = GetCompany();
                    var docEntry = GetDocFieldValue<int>(Nampula.DI.B1.Documents.Line.FieldsName.DocEntry);

                    var process = ObterProcessOuException(docEntry, setting);

                    VisualizarXml(process, folderPath, visualizarXmlCode);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
            finally
            {
                // Restores the caption and locks the read-only fields again whatever the outcome.
                cmdVisualizarXml.Caption = defaultValue;
                DisableFields();
            }
        }
        /// <summary>
        /// Each XML type first checks its own permission and status rule, then opens the file. A
        /// code matching no case shows nothing.
        /// </summary>
        private void VisualizarXml(Process process, string folderPath,
            string visualizarXmlCode)
        {
            switch (visualizarXmlCode)
            {
                case COMB_BOX_VALUE_XML_ENVIO:
                    Permission.HasPermission(PermissoesNfe.FollowUpViewXml, Nampula.DI.B1.UserPermissions.PermissionType.View);
                    // The send-XML viewer takes a list, so the single process is wrapped in one.
                    ViewXml.VisualizarXmlDeEnvio(new List<Process> { process }, folderPath);

                    break;
                case COMB_BOX_VALUE_XML_CANCELAMENTO:
                {
                    Permission.HasPermission(PermissoesNfe.FollowUpCancel, Nampula.DI.B1.UserPermissions.PermissionType.View);
                    // Cancellation XML is only offered for processes reported as cancelled;
                    // otherwise a localized error is thrown and shown by the caller.
                    if (!process.IsCanceledProcess())
                        throw new Exception(_t.T("NotaNaoCancelada"));

                    var mapper =
                        new InvoiceMapperCancel(process);
                    // For cancellation by event, the stored event XML is tried first, and a new
                    // file is generated by the cancel mapper only when none is found in the
                    // folder.
                    if (process.StatusIdEnum == ProcessStatusEnum.CanceladoEvento)
                    {
                        var cancelado =
                            new InvoiceMapperEventCancel(process).ObterXmlCancelado(
                                folderPath);
                        if (string.IsNullOrEmpty(cancelado))
                        {
                            cancelado = mapper.CreateXml(folderPath);
                        }

                        ViewXml.ViewfileName(cancelado);
                    }
                    else
                    {
                        ViewXml.ViewfileName(mapper.CreateXml(folderPath));
                    }
                    break;
                }
                case COMB_BOX_VALUE_XML_ESTORNO:
                {
                    Permission.HasPermission(PermissoesNfe.FollowUpViewXmlChargeBack, Nampula.DI.B1.UserPermissions.PermissionType.View);
                    // The status is loaded only so its description can go into the error message
                    // when the process is not a chargeback.
                    var processStatus = DBInvOne.GetByKey<ProcessStatus>(process.StatusId, "Status");
                    if (!process.IsSendChargeBack())
                        throw new Exception(_t.T("NaoEhEstornoStatus").Fmt(processStatus.Description));

                    var mapper = new InvoiceMapper();
                    ViewXml.ViewfileName(mapper.CreateXml(process.BatchId,
                            folderPath));
                    break;
                }
                case COMB_BOX_VALUE_XML_SEFAZ:
                    // On a draft, when drafts are excluded, this option returns silently without
                    // an error.
                    if (DontCreateItemsForDraft()) return;
                    Permission.HasPermission(PermissoesNfe.FollowUpViewXml, Nampula.DI.B1.UserPermissions.PermissionType.View);
                    var companySetting = GetCompany();
                    if (process == null)
                        throw new Exception(_t.T("SemXmlParaEmpresa").Fmt(companySetting.CompanyId,
                            companySetting.CompanyName));

                    ViewXml.ViewXmlSefaz(new List<long> { process.BatchId });

                    break;
                case COMB_BOX_VALUE_XML_INUTILIZACAO:
                    // The disabling return files are fetched by BatchId only after the process is
                    // confirmed as a disabling one.
                    if (!process.IsDisabling)
                        throw new Exception(_t.T("NotaNaoInutilizada"));


                    Permission.HasPermission(PermissoesNfe.FollowUpViewXml, Nampula.DI.B1.UserPermissions.PermissionType.View);
                    var company = GetCompany();
                    if (process == null)
                        throw new Exception(_t.T("SemXmlParaEmpresa").Fmt(company.CompanyId,
                            company.CompanyName));

                    var mapperDisable = new DisablingMapperReturn();

                    ViewXml.ViewfileName(mapperDisable.ObterArquivosRetornoInut(process.BatchId));

                    break;
            }
        }

        /// <summary>
        /// Returns the company's configured XML view folder, throwing a localized exception when it
        /// is not set.
        /// </summary>
        public string GetPath()
        {
            var company = GetCompany();
            if (string.IsNullOrEmpty(company.PathToViewXml))
            {
                throw new Exception(_t.T("ExceptionDiretorioVisualizarXmlNaoConfigurado"));
            }
            return company.PathToViewXml;
        }

        /// <summary>
        /// True only when the WhitoutDraft setting is on and the form shows a draft; handlers use
        /// it to skip their work.
        /// </summary>
        private bool DontCreateItemsForDraft()
        {
            return WhitoutDraft && IsDraft();
        }

        private bool IsDraft()
        {
            // Reads combo item "81"; if the item is not a ComboBox the cast gives null and the
            // method returns false.
            var txtStatus2 = GetItem("81").Specific as ComboBox;
            return txtStatus2?.Value == "6";
        }

        /// <summary>
        /// Lines up four 100x19 items in one row right under the line grid, each placed from the
        /// one before it, right to left, 10 px apart, and on the same panes as the grid. Example:
        /// grid Left 10, Width 500 gives Lefts 410, 300, 190 and 80.
        /// </summary>
        private static void SetLocationForDi(Item lineGridItem, Item itmDiLine, Item itmDiDoc,
            Item itmExport, Item itmFci)
        {
            itmDiLine.Top = lineGridItem.Top + lineGridItem.Height;
            itmDiLine.Left = lineGridItem.Left + lineGridItem.Width - 100;
            itmDiLine.Width = 100;
            itmDiLine.Height = 19;
            itmDiLine.FromPane = lineGridItem.FromPane;
            itmDiLine.ToPane = lineGridItem.ToPane;

            itmDiDoc.Top = itmDiLine.Top;
            itmDiDoc.Left = itmDiLine.Left - itmDiLine.Width - 10;
            itmDiDoc.Width = 100;
            itmDiDoc.Height = 19;
            itmDiDoc.FromPane = lineGridItem.FromPane;
            itmDiDoc.ToPane = lineGridItem.ToPane;

            itmExport.Top = itmDiDoc.Top;
            itmExport.Left = itmDiDoc.Left - itmDiDoc.Width - 10;
            itmExport.Width = 100;
            itmExport.Height = 19;
            itmExport.FromPane = lineGridItem.FromPane;
            itmExport.ToPane = lineGridItem.ToPane;


            itmFci.Top = itmExport.Top;
            itmFci.Left = itmExport.Left - itmExport.Width - 10;
            itmFci.Width = 100;
            itmFci.Height = 19;
            itmFci.FromPane = lineGridItem.FromPane;
            itmFci.ToPane = lineGridItem.ToPane;
        }

        /// <summary>
        /// Stretches each item so its right edge ends 10 px before the given x. Example: left 400
        /// and item.Left 150 give Width 240.
        /// </summary>
        private void SetLocationForNFE(int left, params Item[] items)
        {
            foreach (var item in items)
            {
                item.Width = left - item.Left - 10;
            }
        }

        [FormSystemEvent(ItemID = "btTFci2", EventType = Nampula.UI.BoEventTypes.et_ITEM_PRESSED)]
        public void cmdFci_Click(Nampula.UI.ItemEvent pEvent, bool bubleevent)
        {
            // The FCI window is opened from a thread-pool thread, so this handler returns at once;
            // ShowFciForm catches its own exceptions.
            try
            {
                if (DontCreateItemsForDraft()) return;
                System.Threading.ThreadPool.QueueUserWorkItem(ShowFciForm);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// The window is kept in _formFci and waited on with the poll loop. Only an OK result
        /// writes the chosen FCI code to the form and, for a saved document, stores it.
        /// </summary>
        private void ShowFciForm(object pTest)
        {
            try
            {
                if (!CanShowOption()) return;

                var company = GetCompany();
                var line = GetLine();
                _formFci = new frmFci(line, company);
                _formFci.Show();
                _formFci.TopLevel = true;
                _formFci.TopMost = true;
                while (_formFci.Visible)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }

                if (_formFci.DialogResult != System.Windows.Forms.DialogResult.OK)
                    return;

                var matrix = GetItem("38").Specific as Matrix;
                // The code goes to the next selected row of matrix "38", or row 0 when the item is
                // not a Matrix; in that case no cell is written.
                var rowIndex = matrix?.GetNextSelectedRow() ?? 0;
                if (matrix != null)
                    matrix.SetCellWithoutValidation(rowIndex, "U_TX_CodFci", _formFci.ArquivoFciSelecionado.CodigoFci);

                // A line with DocEntry 0 belongs to an unsaved document, so the code is only
                // stored in the matrix cell for now.
                if (line.DocEntry != 0)
                {
                    new FciServiceData(company.CompanyId, line.ItemCode, line.DocDate)
                        .SetOrUpdateCodeFci(line, company, _formFci.ArquivoFciSelecionado.CodigoFci);
                }

                _formFci.ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        internal bool IsExporter()
        {
            // Export documents are recognised by the transaction type linked to this form's
            // DocType.
            return DocumentObjectType.GetDocTransactionType(DocType) == Nampula.DI.B1.Documents.eTransactionType.Exportation;
        }

        /// <summary>
        /// Clears the status controls and reloads them for the current document, with the form
        /// frozen during the update.
        /// </summary>
        internal void FillControls()
        {
            try
            {
                if (DontCreateItemsForDraft()) return;
                // Fields are disabled and cleared before the early returns below, so a new, draft
                // or non-NFe document is left with empty, locked controls.
                FormBind.Freeze(true);
                DisableFields();
                ClearControls();
                var docEntry = GetDocFieldValue<int>(Nampula.DI.B1.Documents.Document.FieldsName.DocEntry);
                var seqCode = GetDocFieldValue<int>(Nampula.DI.B1.Documents.Document.FieldsName.SeqCode);
                if (docEntry == 0 || seqCode == 0) return;
                if (IsDraft()) return;

                var document = GetDocument();

                if (!IsModelNfeOrNfce()) return;

                SettingCompany company;
                // Any failure to read the company settings is replaced by an empty SettingCompany,
                // so the fill methods below still run with default values.
                try
                {
                    company = GetCompany();
                }
                catch
                {
                    company = new SettingCompany();
                }
                FillTaxComp(docEntry, company);
                FillKeyNfe(docEntry, company, document);
                FillLocalRetirada(docEntry, company);
                if (IsExporter())
                {
                    FillExporter(docEntry, company);
                }
            }
            finally
            {
                // Always unfreezes, including after the draft return that happens before
                // Freeze(true).
                FormBind.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the pickup-entity combo and selects the entity saved on the process. It does
        /// nothing when the company does not use pickup location or no process exists.
        /// </summary>
        private void FillLocalRetirada(int docEntry, SettingCompany company)
        {
            if (!company.InformarLocalRetirada)
            {
                return;
            }

            var process = _docService.GetProcess(docEntry, company, DocType);
            if (process == null)
            {
                return;
            }

            // The list is built only once per combo; later calls only change the selection.
            if (keyRetiradaEditText.ValidValues.Count == 0)
            {
                _entidades ??= _docService.GetEntidades(Program.GetCompanyDb());

                // entidadeAtual is the same list object as _entidades, so removing the company's
                // own entity also removes it from the cached list.
                var entidadeAtual = _entidades;
                entidadeAtual.RemoveAll(v => v.ID == company.CompanyId);
                // "-1" is the "none" entry, and it is selected when the process has no
                // EntidadeRetiradaId above zero.
                keyRetiradaEditText.ValidValues.Add("-1", _t.T("ComboNenhum"));
                foreach (var entidade in entidadeAtual)
                {
                    keyRetiradaEditText.ValidValues.Add(entidade.ID.ToString(), entidade.RazaoSocial);
                }
            }

            if (process.EntidadeRetiradaId > 0)
            {
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_retirad")).ValueEx =
                    process.EntidadeRetiradaId.ToString();
            }
            else
            {
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_retirad")).ValueEx = "-1";
            }
        }

        /// <summary>
        /// Entry point that needs no arguments. A saved document (DocEntry above 0) uses the
        /// process-based fill. A new document gets the list, with the company's default pickup
        /// entity preselected, but only when the list is still empty.
        /// </summary>
        private void FillLocalRetirada()
        {
            SettingCompany company;
            try
            {
                company = GetCompany();
            }
            catch
            {
                company = new SettingCompany { CompanyDb = Program.GetCompanyDb() };
                //objeto vazio nao carrega nada
            }

            if (!company.InformarLocalRetirada)
            {
                return;
            }

            var docEntry = GetDocFieldValue<int>(Nampula.DI.B1.Documents.Document.FieldsName.DocEntry);
            if (docEntry > 0)
            {
                FillLocalRetirada(docEntry, company);
            }
            else
            {
                if (keyRetiradaEditText.ValidValues.Count == 0)
                {
                    _entidades ??= _docService.GetEntidades(Program.GetCompanyDb());

                    var entidadeAtual = _entidades;
                    entidadeAtual.RemoveAll(v => v.ID == company.CompanyId);
                    keyRetiradaEditText.ValidValues.Add("-1", _t.T("ComboNenhum"));
                    foreach (var entidade in entidadeAtual)
                    {
                        keyRetiradaEditText.ValidValues.Add(entidade.ID.ToString(), entidade.RazaoSocial);
                    }
                    ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_retirad")).ValueEx =
                        company.EntidadeIdLocalRetirada.ToString();
                }
            }
        }

        /// <summary>
        /// Resets every status data source to empty (the two reference flags to "0") and forgets
        /// the cached export declaration. The export fields are only touched on export documents,
        /// where they exist.
        /// </summary>
        private void ClearControls()
        {
            try
            {
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_ref")).Value = "0";
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_refOb")).Value = "0";
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_keyNfe")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_batch")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_Sefaztxt")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_protocol")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("dtStatus")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_retirad")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_lOpera")).ValueEx = string.Empty;
                ((UserDataSource)FormBind.DataSources.UserDataSources.Item("endEntDts")).ValueEx = string.Empty;

                if (IsExporter())
                {
                    ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExp")).ValueEx = string.Empty;
                    ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExpUf")).ValueEx = string.Empty;
                    ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExpDesp")).ValueEx = string.Empty;
                }

                _declaracaoExportacao = null;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// The model field is trimmed before the lookup, so padded values still match the
        /// configured NFe/NFCe model ids.
        /// </summary>
        private bool IsModelNfeOrNfce()
        {
            var model = GetDocFieldValue<string>(Nampula.DI.B1.Documents.Document.FieldsName.Model);
            return SettingService.GetModelIdListForNFeOrNfce().ToList().Contains(model.Trim());
        }

        private void DisableFields()
        {
            var form = GetItem("txtProto1");
            var lote = GetItem("txtBatch");
            var sefaz = GetItem("txtSefaz");
            var chave = GetItem("txtKeyNfe");
            var ambiente = GetItem("txtAmb");
            var status = GetItem("cmbStatus");

            // The chained assignment sets all six status items to disabled at once;
            // DisableTargetOperation then handles the target-operation controls.
            ambiente.Enabled =
                status.Enabled =
                    chave.Enabled =
                        sefaz.Enabled =
                            lote.Enabled =
                                form.Enabled =
                                    false;
            DisableTargetOperation();
        }

        /// <summary>
        /// Writes the place, its state and the customs office of the document's export data into
        /// the three export fields. When no exporter record exists, empty strings are written so
        /// that old values are cleared.
        /// </summary>
        private void FillExporter(int docEntry, SettingCompany company)
        {
            var exporter = _docService.GetExporter(docEntry, company, DocType);

            var place = string.Empty;
            var placeState = string.Empty;
            var ctOffice = string.Empty;
            if (exporter != null)
            {
                place = exporter.Place;
                placeState = exporter.PlaceState;
                ctOffice = exporter.CustOffice;
            }

            ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExp")).ValueEx =
                place;
            ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExpUf")).ValueEx =
                placeState;
            ((UserDataSource)FormBind.DataSources.UserDataSources.Item("m_pExpDesp")).ValueEx =
                ctOffice;
        }
    }
}
