/*
 * Click handlers for a document form in SAP Business One, tied to screen items by the
 * FormSystemEvent attribute on each method. Most handlers first return if DontCreateItemsForDraft
 * is true. The action buttons check that their item is enabled and that the user has permission,
 * then load the Process for the current DocEntry. After a Sim/Nao confirmation they do their work
 * on a background thread: open a Windows Forms dialog, poll it with Sleep(100) and DoEvents until
 * it is hidden, call ProcService and refresh the screen with FillControls. GetDocFieldValue and
 * GetLineFieldValue read values from the form's DB data sources. The dialogs share the fields
 * _formImportIsOpen, _formImport, _formExport and _declaracaoExportacao.
 */
namespace InvoiceOne.UI.SboForms
{
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using TaxOne.DI.DeclaracaoExportacoes;
    using TaxOne.Tipos;
    using TaxOne.UI.DeclaracaoExportacoes;
    using TaxOne.UI.Permissoes;
    using InvoiceOne.DI;
    using InvoiceOne.DI.Disabling;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;
    using InvoiceOne.UI.FollowUp;
    using InvoiceOne.UI.Language;
    using Nampula.DI;
    using Nampula.UI;
    using Nampula.UI.Helpers;
    using Nampula.UI.Permissions;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.UserPermissions;
    using System.Windows.Forms;
    using Application = System.Windows.Forms.Application;
    using FormStartPosition = System.Windows.Forms.FormStartPosition;
    using ItemEvent = Nampula.UI.ItemEvent;
    using BoEventTypes = Nampula.UI.BoEventTypes;
    using BoFormMode = SAPbouiCOM.BoFormMode;
    using BoMessageTime = SAPbouiCOM.BoMessageTime;
    using BoStatusBarMessageType = SAPbouiCOM.BoStatusBarMessageType;
    using EditText = SAPbouiCOM.EditText;

    public abstract partial class DocumentFormSystem : FormSystem
    {
        /// <summary>
        /// Fluxo de exibição dos itens caso o documento seja tipo folha de pagamento.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "Inv_Nfe")]
        public void PayFolder_click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // DontCreateItemsForDraft is the same guard the other handlers use; when it
                // returns true the click does nothing.
                if (DontCreateItemsForDraft())
                    return;
                // The pane switch runs in every form mode, but PreencherTela only runs outside add
                // and update mode. In those two modes the user only sees the pane change.
                FormBind.PaneLevel = 29;
                if (FormBind.Mode != BoFormMode.fm_ADD_MODE && FormBind.Mode != BoFormMode.fm_UPDATE_MODE)
                    this.PreencherTela();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento Click no item 'Selecionar Documento'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdRef")]
        public void cmdSel_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                // The selection dialog runs on a thread-pool thread. Its wait loop keeps that
                // thread busy, so the SAP click handler can return right away.
                ThreadPool.QueueUserWorkItem(this.ShowSelectDocument);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento Click no item 'TextBox com chave de acesso da nota fiscal'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "txtKeyNfe", BeforeAction = true)]
        public void KeyNfe_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                // Focus moves to txtRef before DisableFields runs, so the clicked field is no
                // longer the active item when fields are disabled. The click event is handled
                // before it happens (BeforeAction).
                this.GetItem("txtRef").Click(BoCellClickType.ct_Regular);
                this.DisableFields();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento Click no item 'TextBox com número da nota fiscal'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "txtSefaz", BeforeAction = true)]
        public void itmRefSeFaz_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                // The permission check runs before the focus change. If HasPermission throws, the
                // catch reports it and txtRef is never clicked.
                Permission.HasPermission(PermissoesNfe.FollowUpViewXml, PermissionType.View, true);
                this.GetItem("txtRef").Click(BoCellClickType.ct_Regular);
                this.DisableFields();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento Click no item 'TextBox com número do lote'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "txtBatch", BeforeAction = true)]
        public void tmRefBatch_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                this.GetItem("txtRef").Click(BoCellClickType.ct_Regular);
                this.DisableFields();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento Click no item 'TextBox com número do protocolo'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "txtProto1", BeforeAction = true)]
        public void itmRefProtocol_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                this.GetItem("txtRef").Click(BoCellClickType.ct_Regular);
                this.DisableFields();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do evento de tecla no item 'TextBox com referência da nota fiscal'.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_KEY_DOWN, ItemID = "txtRef", BeforeAction = true)]
        public void itmRefNfe_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;
                // On a key press in txtRef, focus is reset and fields are disabled only in update
                // mode. In every other mode the key passes through untouched.
                if (this.FormBind.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    this.GetItem("txtRef").Click(BoCellClickType.ct_Regular);
                    this.DisableFields();
                }
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private void ShowSelectDocument(object pObj)
        {
            try
            {
                SettingCompany company = this.GetCompany();
                // A company id of 0 means no company is set, so the method stops with a translated
                // exception before any query is built.
                if (company.CompanyId == 0)
                    throw new Exception(this._t.T("ExceptionCodigoEmpresaNaoDefinido"));
                // The main query reads DocEntry, Serial, SeriesStr, CardCode, CardName, DocTotal
                // and ObjType from the table for this form's DocType. The same seven fields are
                // later made visible in the list.
                Document document = new Document(company.CompanyDb, this.DocType);
                TableQuery queryDosDocumentos = new TableQuery();
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.DocEntry]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.Serial]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.SeriesStr]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.CardCode]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.CardName]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.DocTotal]);
                queryDosDocumentos.Fields.Add(document.Collumns[Document.FieldsName.ObjType]);
                queryDosDocumentos.Alias = "T_AL";
                // Each document type in _complementDocs adds its own Document query to
                // InternalQuery under the same company database. An empty _complementDocs leaves
                // only the main query.
                foreach (eDocumentObjectType complementDoc in this._complementDocs)
                {
                    TableQuery queryDoComplemento = new TableQuery(new Document(company.CompanyDb, complementDoc), false);
                    queryDosDocumentos.InternalQuery.Add(queryDoComplemento);
                }
                ChooseFromListForm listForm = new ChooseFromListForm() { Query = queryDosDocumentos, Text = "Documentos" };
                listForm.VisbleColumns.Add(Document.FieldsName.DocEntry);
                listForm.VisbleColumns.Add(Document.FieldsName.Serial);
                listForm.VisbleColumns.Add(Document.FieldsName.SeriesStr);
                listForm.VisbleColumns.Add(Document.FieldsName.CardCode);
                listForm.VisbleColumns.Add(Document.FieldsName.CardName);
                listForm.VisbleColumns.Add(Document.FieldsName.DocTotal);
                listForm.VisbleColumns.Add(Document.FieldsName.ObjType);
                listForm.Show();
                // _formImportIsOpen stays true for as long as the chooser is visible, and the same
                // flag is set by ShowImportForm.
                this._formImportIsOpen = true;
                // The loop checks every 100 ms and calls DoEvents, so the Windows Forms dialog
                // keeps handling messages while this thread waits for it to close.
                do
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                while (listForm.Visible);
                this._formImportIsOpen = false;
                if (listForm.DialogResult == DialogResult.OK)
                {
                    // A txtRef that is not an EditText throws before any data source is written.
                    EditText txtRefEdt = this.GetItem("txtRef").Specific as EditText;
                    if (txtRefEdt == null)
                        throw new Exception(this._t.T("RetornounuloitmItemSpecificasEditText"));
                    // The chosen DocEntry goes both into txtRef and the m_ref user data source.
                    // ObjType goes into m_refOb, so the stored reference also records which
                    // document type the number belongs to.
                    string docEntry = listForm.Record[Document.FieldsName.DocEntry].ToString();
                    string objType = listForm.Record[Document.FieldsName.ObjType].ToString();
                    txtRefEdt.Value = docEntry;
                    this.FormBind.DataSources.UserDataSources.Item((object)"m_ref").ValueEx = docEntry;
                    this.FormBind.DataSources.UserDataSources.Item((object)"m_refOb").ValueEx = objType;
                }
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão de visualização de danfe
        /// </summary>
        /// <param name="pEvent"></param>
        /// <param name="bubleevent"></param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdDanfe")]
        public void cmdDanfe_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // A disabled button can still raise the click event, so its Enabled state is
                // checked before the permission check or any lookup.
                if (!this.GetItem("cmdDanfe").Enabled)
                    return;
                if (this.DontCreateItemsForDraft())
                    return;
                Permission.HasPermission(PermissoesNfe.FollowUpViewDanfe, PermissionType.View, true);

                var settingCompany = this.GetCompany();
                // DocEntry comes from row 0 of the header data source. ObterProcessOuException
                // turns it into the Process whose BatchId opens the DANFE view.
                var docEntry = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntry, settingCompany);
                this._viewDanfe.VisualizeDanfe(process.BatchId, false, false);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão de inutilização.
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdDisable")]
        public void cmdDisablingForm_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!this.GetItem("cmdDisable").Enabled)
                    return;
                if (DontCreateItemsForDraft())
                    return;
                // Every check before the confirmation runs on the SAP event thread, so a missing
                // permission or a missing Process is reported before the user is asked anything.
                Permission.HasPermission(PermissoesNfe.Disabling, PermissionType.View, true);
                SettingCompany company = this.GetCompany();
                var docEntry = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntry, company);
                // SAP's MessageBox returns the 1-based index of the button pressed. Only 1 ("Sim")
                // continues, and button 2 ("Nao") is the default.
                var result = this.SboApp.MessageBox(this._t.T("MensagemConfirmacaoInutilizarDocumento"), 2,
                    this._t.T("Sim"), this._t.T("Nao"));
                if (result != 1)
                    return;
                ThreadPool.QueueUserWorkItem(startThread =>
                {
                    try
                    {
                        DisablingProcess newDisablingProcess = DBInvOne.CreateObject<DisablingProcess>();
                        newDisablingProcess.CompanyId = company.CompanyId;
                        // SerialFrom and SerialTo both take the document's Serial, so the range
                        // covers a single number. For example, serial 1520 gives 1520 to 1520.
                        newDisablingProcess.ModelId = this.GetDocFieldValue<int>(Document.FieldsName.SeqCode);
                        newDisablingProcess.SerieStr = this.GetDocFieldValue<string>(Document.FieldsName.SeriesStr);
                        newDisablingProcess.SerialFrom = this.GetDocFieldValue<int>(Document.FieldsName.Serial);
                        newDisablingProcess.SerialTo = this.GetDocFieldValue<int>(Document.FieldsName.Serial);
                        // A process counts as a duplicate when it has the same CompanyId, SerieStr
                        // and SerialFrom. ModelId and SerialTo are not compared.
                        var disablingProcess = DBInvOne.GetAll<DisablingProcess>()
                            .Any(c => c.CompanyId == newDisablingProcess.CompanyId
                                      && c.SerieStr == newDisablingProcess.SerieStr
                                      && c.SerialFrom == newDisablingProcess.SerialFrom);
                        if (disablingProcess)
                        {
                            throw new Exception(string.Format(this._t.T("MensagemProcessoInutilizacaoEmAndamento"),
                                company.CompanyId,
                                company.CompanyName));
                        }
                        // FollowUpCancelForm is built with (false, true) here and with (false,
                        // false) in cmdCancel_Click. The reason typed in this dialog goes to
                        // SendToDisabling.
                        FollowUpCancelForm disableDoc = new FollowUpCancelForm(false, true) { StartPosition = FormStartPosition.Manual };
                        disableDoc.BringToFront();
                        disableDoc.Show();
                        do
                        {
                            Thread.Sleep(100);
                            Application.DoEvents();
                        } while (disableDoc.Visible);

                        // Closing the dialog with any result other than OK stops the flow before
                        // anything reaches ProcService.
                        if (disableDoc.DialogResult != DialogResult.OK)
                            return;
                        // After SendToDisabling, which path runs depends on the company settings.
                        // SandCancelForService skips the manual send. Otherwise ApiEnabled picks
                        // SendManualClick and any other setting picks SendCancelManualClick. Every
                        // path shows the success message and calls FillControls.
                        ProcService.SendToDisabling(new List<Process> { process }, disableDoc.Reason);
                        if (company.SandCancelForService)
                        {
                            disableDoc.ShowSucessfullMessage("Operação realizada com sucesso.");
                            this.FillControls();
                            return;
                        }
                        if (company.ApiEnabled)
                        {
                            _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendManualClick();
                            disableDoc.ShowSucessfullMessage("Operação realizada com sucesso.");
                            this.FillControls();
                        }
                        else
                        {
                            _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendCancelManualClick();
                            disableDoc.ShowSucessfullMessage("Operação realizada com sucesso.");
                            this.FillControls();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ShowMessageError(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Fluxo de análise do processo seguinte de cancelamento.
        /// </summary>
        /// <param name="pEvent">Objeto de evento.</param>
        /// <param name="bubleevent">Evento de preenchimento.</param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "btnCnc")]
        public void cmdCancel_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!this.GetItem("btnCnc").Enabled)
                    return;
                if (DontCreateItemsForDraft())
                    return;
                Permission.HasPermission(PermissoesNfe.FollowUpCancel, PermissionType.View, true);
                var settingCompany = this.GetCompany();
                var docEntry = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntry, settingCompany);
                // CheckToCancel runs before the user is asked to confirm, so a process that cannot
                // be cancelled is reported without any prompt.
                ProcService.CheckToCancel(process, settingCompany);
                string message = this._t.T("ConfirmacaoCancelarDocumentoAtual");
                var result = this.SboApp.MessageBox(message, 2, this._t.T("Sim"), this._t.T("Nao"));
                if (result != 1)
                    return;
                // A non-empty result from ValidarPrazoDeCancelamento becomes a second Sim/Nao
                // question. An empty or null result skips it.
                var msgPrazo = ProcService.ValidarPrazoDeCancelamento(new List<Process> { process });
                if (!string.IsNullOrEmpty(msgPrazo))
                {
                    var confirmation = this.SboApp.MessageBox(msgPrazo, 2, this._t.T("Sim"), this._t.T("Nao"));
                    if (confirmation != 1)
                        return;
                }
                ThreadPool.QueueUserWorkItem(startThread =>
                {
                    try
                    {
                        FollowUpCancelForm followUpCancelForm = new FollowUpCancelForm(false, false) { StartPosition = FormStartPosition.Manual };
                        followUpCancelForm.BringToFront();
                        followUpCancelForm.Show();
                        do
                        {
                            Thread.Sleep(100);
                            Application.DoEvents();
                        } while (followUpCancelForm.Visible);

                        if (followUpCancelForm.DialogResult != DialogResult.OK)
                            return;

                        // For an extemporaneous cancellation, the reason typed in the dialog is
                        // replaced by the translated fixed text before validation.
                        if (followUpCancelForm.IsExtemporaneous)
                            followUpCancelForm.Reason = this._t.T("MotivoCancelamentoExtemporaneo");

                        DocumentFormSystem.CheckReasonIsValid(followUpCancelForm.Reason, this._t);

                        // Here FillControls runs right after SendToCancel, before the manual send.
                        // When SandCancelForService is set, the method returns with no manual send
                        // at all.
                        ProcService.SendToCancel(process, settingCompany, followUpCancelForm.Reason,
                            followUpCancelForm.Protocol, followUpCancelForm.IsExtemporaneous);
                        followUpCancelForm.ShowSucessfullMessage("Operação realizada com sucesso.");
                        this.FillControls();
                        if (settingCompany.SandCancelForService)
                            return;

                        if (settingCompany.ApiEnabled)
                        {
                            _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendManualClick();
                        }
                        else
                        {
                            _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendCancelManualClick();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ShowMessageError(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Shared by the cancel flow to enforce a minimum reason length of 15 characters after
        /// SafeTrim. For example, "  sem motivo  " trims to 10 characters and throws. A null, empty
        /// or whitespace-only reason does not throw, because the IsNullOrWhiteSpace test must fail
        /// first.
        /// </summary>
        private static void CheckReasonIsValid(string pReason, Language.Tradutor t)
        {
            int tamanhoDaJustificativa = pReason.SafeTrim().Length;
            if (!string.IsNullOrWhiteSpace(pReason) && tamanhoDaJustificativa < 15)
                throw new Exception(t.T("ExceptionJustificativaMinCaracteres"));
        }

        /// <summary>
        /// Manipula o evento do botão reenvio de cancelamento.
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "btnRsd")]
        public void cmdResend_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!this.GetItem("btnRsd").Enabled)
                    return;
                if (this.DontCreateItemsForDraft())
                    return;
                Permission.HasPermission(PermissoesNfe.FollowUpRetransmission, PermissionType.View, true);
                SettingCompany company = this.GetCompany();
                var docEntry = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntry, company);
                var result = this.SboApp.MessageBox(this._t.T("MessageDesejaTransmitirDocAtual"), 2, this._t.T("Sim"), this._t.T("Nao"));
                if (result != 1)
                    return;

                // With ApiEnabled, only SendManualClick runs: ProcService.ReSend is not called and
                // FillControls is not called.
                if (company.ApiEnabled)
                {
                    _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendManualClick();
                }
                else
                {
                    if (!company.SandCancelForService)
                    {
                        // The Process is loaded again after ReSend because the status test needs
                        // the stored status after the resend, not the copy read before it.
                        // SendCancelManualClick follows only for SendCancel or WaitingCancel.
                        ProcService.ReSend(process);
                        process = this.ObterProcessOuException(docEntry, company);
                        if (process.StatusIdEnum == ProcessStatusEnum.SendCancel ||
                            process.StatusIdEnum == ProcessStatusEnum.WaitingCancel)
                        {
                            _telaDeDocumentoDoSapParaEnvioManualDaNfe.SendCancelManualClick();
                        }
                        this.FillControls();
                    }
                    else
                    {
                        // With SandCancelForService, the resend is only handed to ProcService and
                        // the screen is refreshed.
                        ProcService.ReSend(process);
                        this.FillControls();
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão 'Atualizar'
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdRefresh")]
        public void CmdRefresh(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // The same Enabled and draft guards as the other buttons; after them the refresh
                // is just FillControls.
                if (!this.GetItem("cmdRefresh").Enabled)
                    return;

                if (this.DontCreateItemsForDraft())
                    return;

                this.FillControls();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão de extra
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "btnIpDoc")]
        public void cmdImportDoc_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;

                // Both import buttons use the thread pool. This one opens the form for all lines;
                // btnImpTax uses ShowImportForm for the single line returned by GetLine.
                ThreadPool.QueueUserWorkItem(this.ShowImportFormForAllLines);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão de imposto
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "btnImpTax")]
        public void cmdImport_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;

                ThreadPool.QueueUserWorkItem(this.ShowImportForm);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Manipula o evento do botão de adicionar ou atualizar declaração de exportação.
        /// </summary>
        /// <param name="pEvent"> Objeto de evento. </param>
        /// <param name="bubleevent"> Evento de preenchimento. </param>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "btnExDoc")]
        public void cmdExport_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (this.DontCreateItemsForDraft())
                    return;

                // Thread-pool threads are MTA and cannot change apartment, so the export form gets
                // a new thread. SetApartmentState must be called before Start, or it throws.
                var t = new Thread(() =>
                {
                    this.ShowExportForm();
                });

                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Método responsável pela recuperação dos campos da janela atual do SAP Business One.
        /// </summary>
        /// <typeparam name="T"> Tipo que será preenchido o conteúdo do campo. </typeparam>
        /// <param name="pFieldName"> Nome do campo a ser retornado. </param>
        /// <returns> Conteúdo do campo que foi retornado. </returns>
        private T GetDocFieldValue<T>(string pFieldName)
        {
            // Reads row 0 of the header data source, whose name is "O" plus the DocType's table
            // suffix. For example, suffix INV gives OINV. The value is converted with To<T>.
            return ((IDBDataSource)this.FormBind.DataSources.DBDataSources
                .Item((object)("O" + DocumentObjectType.GetTableNameSufix(this.DocType))))
                .GetValue(pFieldName, 0).To<T>();
        }

        /// <summary>
        /// Método responsável por recuperar campos das linhas da janela atual do SAP Business One.
        /// </summary>
        /// <typeparam name="T"> Tipo que será preenchido o conteúdo do campo. </typeparam>
        /// <param name="pFieldName"> Nome do campo a ser retornado. </param>
        /// <param name="pSel"> Seleção da linha a ser retornada. </param>
        /// <returns> Conteúdo do campo que foi retornado. </returns>
        private T GetLineFieldValue<T>(string pFieldName, int pSel)
        {
            // Reads the line data source, named suffix plus "1" (INV gives INV1). pSel is 1-based
            // and becomes a 0-based offset, so pSel 1 reads offset 0.
            return ((IDBDataSource)this.FormBind.DataSources.DBDataSources
                .Item((object)(DocumentObjectType.GetTableNameSufix(this.DocType) + "1")))
                .GetValue(pFieldName, pSel - 1).To<T>();
        }

        private void ShowImportForm(object pTest)
        {
            try
            {
                // CanShowOption gates both the import and export forms; when it is false the
                // method returns without showing anything.
                if (!CanShowOption())
                    return;

                SettingCompany settingCompany = this.GetCompany();
                Line line = this.GetLine();
                this._formImport = new frmImporter(line, settingCompany.CompanyId);
                this._formImport.Show();
                // TopLevel and TopMost are set after Show so the importer stays above the SAP
                // client window while the loop waits.
                this._formImport.TopLevel = true;
                this._formImport.TopMost = true;
                this._formImportIsOpen = true;
                do
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                while (this._formImport.Visible);

                this._formImportIsOpen = false;
                var result = this._formImport.DialogResult;
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private void ShowExportForm()
        {
            try
            {
                if (!CanShowOption())
                    return;
                // Export needs a DocEntry already saved. If there is none, the method shows a
                // short warning on the SAP status bar and stops.
                if (!DocumentoAdicionadoNoSap())
                {
                    this.SboApp.StatusBar.SetText(this._t.T("StatusBarDocumentoNaoAdicionadoExportacao"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return;
                }

                SettingCompany settingCompany = this.GetCompany();
                List<Line> lines = this.GetLines();
                Document documentoDoSAP = ObterDocumentoDoSAP();

                // The document is built before the empty-lines test, but an empty line list still
                // stops the method with an error on the status bar.
                if (lines.IsEmpty())
                {
                    this.SboApp.StatusBar.SetText(this._t.T("StatusBarSemLinhasDocumento"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (!this.IsDraft())
                {
                    this.GetDocument();
                }
                else
                {
                    this.GetDocDraft();
                }
                // CreateOrUpdateDeclaracaoExportacao prepares _declaracaoExportacao, which is
                // passed to the export form along with the header's BPLId.
                CreateOrUpdateDeclaracaoExportacao(settingCompany, documentoDoSAP);
                var bplId = this.GetDocFieldValue<int>(Document.FieldsName.BPLId);
                this._formExport = new frmDeclaracaoExportacao(this._declaracaoExportacao, true, bplId);
                this._formExport.Show();
                this._formExport.TopLevel = true;
                this._formExport.TopMost = true;
                do
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                while (this._formExport.Visible);
                // The form reference is kept when the dialog closed with OK or when
                // _declaracaoExportacao.FillClass is true; otherwise it is set to null.
                if (this._formExport.DialogResult != DialogResult.OK && !this._declaracaoExportacao.FillClass)
                    this._formExport = (frmDeclaracaoExportacao)null;
                // Only a kept form with _isUpdate set counts as a change. A change moves the SAP
                // form from OK mode to update mode, so the document shows as modified.
                var declaracaoAlterada = this._formExport != null && this._formExport._isUpdate;
                if (this.FormBind.Mode == BoFormMode.fm_OK_MODE & declaracaoAlterada)
                    this.FormBind.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        private bool DocumentoAdicionadoNoSap()
        {
            var docEntryStr = this.GetDocFieldValue<string>(Document.FieldsName.DocEntry);
            // Both tests must pass: the DocEntry text is not blank and IsZeroOrNull rejects it. An
            // unsaved document has an empty DocEntry and returns false.
            return !string.IsNullOrWhiteSpace(docEntryStr) && !docEntryStr.IsZeroOrNull();
        }

        private Document ObterDocumentoDoSAP()
        {
            var docEntryStr = this.GetDocFieldValue<string>(Document.FieldsName.DocEntry);
            Document document = new Document();

            // With a DocEntry present, the stored draft or document is loaded and returned if its
            // DocEntry is not 0. Otherwise the document is built from what is on the screen.
            if (!string.IsNullOrEmpty(docEntryStr))
            {
                document = this.IsDraft() ? this.GetDocDraft() : this.GetDocument();
                if (document.DocEntry != 0)
                    return document;
            }

            // Matrix item "38" supplies the row count for the lines. If it is not a Matrix, a
            // translated exception is thrown.
            Matrix matrix = (this.GetItem("38").Specific as Matrix) ?? throw new Exception(this._t.T("ExceptionMetodoRetornouNuloGetItemMatrix"));
            List<Line> lineList = new List<Line>();
            var viewDate = GetDocFieldValue<string>(Document.FieldsName.DocDate);
            try
            {
                // The header date is parsed only in yyyyMMdd form with the invariant culture. If
                // parsing fails, DocDate is left unchanged.
                document.DocDate = DateTime.ParseExact(viewDate, "yyyyMMdd",
                    (IFormatProvider)CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            // Index runs from 1 to RowCount-1, and GetLineFieldValue subtracts 1. So with RowCount
            // 4, offsets 0, 1 and 2 are read and the matrix's last row is skipped.
            for (int index = 1; index < matrix.RowCount; ++index)
            {
                Line line = new Line(Program.GetCompanyDb(), this.DocType)
                {
                    DocEntry = this.GetLineFieldValue<int>(Line.FieldsName.DocEntry, index),
                    LineNum = this.GetLineFieldValue<int>(Line.FieldsName.LineNum, index),
                    ItemCode = this.GetLineFieldValue<string>(Line.FieldsName.ItemCode, index).Trim(),
                    Dscription = this.GetLineFieldValue<string>(Line.FieldsName.Dscription, index).Trim(),
                    LineTotal = this.GetLineFieldValue<decimal>(Line.FieldsName.LineTotal, index),
                    Quantity = this.GetLineFieldValue<decimal>(Line.FieldsName.Quantity, index)
                };
                try
                {
                    // Line total and quantity read from the data source are divided by 1,000,000.
                    // For example, a raw 25000000 becomes 25.
                    line.LineTotal /= new decimal(1000000);
                    line.Quantity /= new decimal(1000000);
                }
                catch (Exception)
                {
                }

                lineList.Add(line);
            }
            document.Lines = lineList;
            return document;
        }
    }
}
