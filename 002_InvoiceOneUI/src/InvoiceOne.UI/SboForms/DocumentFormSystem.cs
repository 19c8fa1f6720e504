/*
 * Base for SAP Business One document forms that adds NFe-related controls to the standard screen
 * and drives them from form events. The constructor stores the document type as the first entry of
 * a complement-type list. It also creates a manual-send helper bound to this form, whose send
 * thread is aborted when the form closes. Form load creates the items while the form is frozen and
 * inside the "default" transaction, data load refills them only on pane level 29, and resize
 * repositions them once _createitems is true. Draft forms skip all three steps through
 * DontCreateItemsForDraft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DevExpress.Pdf;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using SAPbouiCOM;
using ItemEvent = Nampula.UI.ItemEvent;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.DI.Entidades;
using TaxOne.Dominio;
using TaxOne.UI.DeclaracaoExportacoes;

namespace InvoiceOne.UI.SboForms
{
    public abstract partial class DocumentFormSystem : FormSystem
    {
        protected eDocumentObjectType DocType;

        private readonly InvoiceOne.DI.Settings.SettingService _serviceService = new InvoiceOne.DI.Settings.SettingService();
        private readonly InvoiceOne.DI.Processes.DocumentFormService _docService = new InvoiceOne.DI.Processes.DocumentFormService();

        private const string COMB_BOX_VALUE_XML_ENVIO = "Xml de Envio";
        private const string COMB_BOX_VALUE_XML_CANCELAMENTO = "Xml de Cancelamento";
        private const string COMB_BOX_VALUE_XML_ESTORNO = "Xml de Estorno";
        private const string COMB_BOX_VALUE_XML_SEFAZ = "Xml de SEFAZ";
        private const string COMB_BOX_VALUE_XML_INUTILIZACAO = "Xml de Inutilização";
        private const string MENU_DE_ATUALIZAR_REGISTRO = "1304";
        /// <summary>
        /// Starts with the form's own document type from the constructor; AddComplement appends
        /// further types without duplicates.
        /// </summary>
        private readonly List<eDocumentObjectType> _complementDocs = new List<eDocumentObjectType>();
        private const string MENU_FOLLOW_UP = "mnuLIvOn2";
        private const string COMB_BOX_VALUE_CARTA_CORRECAO = "Carta de Correção";
        private const string COMB_BOX_VALUE_PRORROGACAO = "Pedido de Prorrogação";
        private const string COMB_BOX_VALUE_ATOR_INTERESSADO = "Pedido de Ator Interessado";
        private const string COMB_BOX_VALUE_INSUCESSO_ENTREGA = "Insucesso de entrega";
        private const string COMB_BOX_VALUE_ECONF = "Conciliação Financeira - ECONF";
        private const string COMB_BOX_VALUE_CANHOTO = "Comprovante de entrega / Canhoto Digital";
        private bool _formImportIsOpen;
        private frmFci _formFci;
        private frmImporter _formImport;
        private frmImporterAllLines _formImportAllLines;
        private DeclaracaoExportacao _declaracaoExportacao;
        private frmDeclaracaoExportacao _formExport;
        private frmTipoEmissao _formTipoEmissao;
        private const string FORM_CAMPO_DE_USUARIOS = "133";
        private const string ENDE_ENTREGA_US = "U_TX_LPres";
        private readonly InvoiceOne.DI.Processes.SendMailService _sendMailService = new InvoiceOne.DI.Processes.SendMailService();
        private Dictionary<string, SettingCompany> companyCached = new Dictionary<string, SettingCompany>();
        private readonly ViewDanfe _viewDanfe = new ViewDanfe();
        private SettingTypeOfEmission _typeOfEmission;
        private Process _process;
        private SAPbouiCOM.ComboBox keyRetiradaEditText;
        private SAPbouiCOM.ComboBox _targetOperationComboBox;
        private SAPbouiCOM.ComboBox _statusComboBox;
        /// <summary>
        /// Built in the constructor with this form as its owner; OnFormClose aborts its send thread
        /// and CancelNfseManual_Click forwards to it.
        /// </summary>
        private readonly TelaDeDocumentoDoSapParaEnvioManualDaNfe _telaDeDocumentoDoSapParaEnvioManualDaNfe;
        private List<Entidade> _entidades;
        private Language.Tradutor _t;

        /// <summary>
        /// The translator language follows the SAP client: Brazilian Portuguese gives the
        /// Portuguese texts, and any other client language gives the non-Portuguese ones.
        /// ApplicationSAP must already be initialised when the form is constructed.
        /// </summary>
        protected DocumentFormSystem(eDocumentObjectType pObjType, int pFormId)
            : base(pFormId)
        {
            DocType = pObjType;
            _complementDocs.Add(pObjType);
            this._telaDeDocumentoDoSapParaEnvioManualDaNfe = new TelaDeDocumentoDoSapParaEnvioManualDaNfe(this);

            bool isPortuguese = ApplicationSAP.GetInstance().SAPApp.Language == BoLanguages.ln_Portuguese_Br;
            _t = TradutorFactory.Criar("DocumentForm", isPortuguese);
        }

        public bool WhitoutDraft { get; set; }

        /// <summary>
        /// Linear duplicate check over the list, so the order of first insertion is kept. For
        /// example, on a form built with type X the list is [X]; calling AddComplement(X) leaves it
        /// unchanged, while adding Y gives [X, Y].
        /// </summary>
        protected void AddComplement(eDocumentObjectType eDocumentObjectType)
        {
            if (_complementDocs.All(c => c != eDocumentObjectType))
                _complementDocs.Add(eDocumentObjectType);
        }

        private string CardeCode { get; set; }

        #region Eventos da FormSystem
        /// <summary>
        /// Runs before the close is processed. Any exception from aborting the send thread is shown
        /// to the user as a message rather than propagated to the event dispatcher.
        /// </summary>
        [FormSystemEvent(EventType = Nampula.UI.BoEventTypes.et_FORM_CLOSE, BeforeAction = true)]
        public void OnFormClose(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                _telaDeDocumentoDoSapParaEnvioManualDaNfe.AborThreadOfSend();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Has no try/catch, so an exception from the helper reaches whatever dispatches the event.
        /// </summary>
        [FormSystemEvent(ItemID = "itmSedNCnl", EventType = Nampula.UI.BoEventTypes.et_CLICK, BeforeAction = false)]
        public void CancelNfseManual_Click(ItemEvent pEvent, bool bubleevent)
        {
            _telaDeDocumentoDoSapParaEnvioManualDaNfe.CancelSendNfseClick();
        }

        [FormSystemEvent(EventType = Nampula.UI.BoEventTypes.et_FORM_LOAD, BeforeAction = false)]
        public void FormLoad(ItemEvent pEvent, bool bubleevent)
        {
            // Address partner forms raise the same load event but get no extra items.
            if (pEvent.FormType == DocumentUniqueIDType.AddressPartner) return;
            try
            {
                IniciarTela();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Freezing stops the form from redrawing while items are created, and the finally block
        /// unfreezes it even when a step throws. trans.Complete is reached only when
        /// InitializeItems, FormatTargetOperation and FormatComboStatus all succeed.
        /// </summary>
        private void IniciarTela()
        {
            if (DontCreateItemsForDraft()) return;

            try
            {
                FormBind.Freeze(true);
                using (Nampula.DI.TransManager trans = Nampula.DI.TransManager.GetTrans("default", true))
                {
                    InitializeItems();
                    FormatTargetOperation();
                    FormatComboStatus();
                    trans.Complete();
                }
            }
            finally
            {
                FormBind.Freeze(false);
            }
        }

        /// <summary>
        /// Refills the controls only when the form shows pane level 29. Unlike IniciarTela it does
        /// not freeze the form while it works.
        /// </summary>
        private void PreencherTela()
        {
            if (DontCreateItemsForDraft()) return;
            if (FormBind.PaneLevel != 29) return;

            using (Nampula.DI.TransManager trans = Nampula.DI.TransManager.GetTrans("default", true))
            {
                InitializeItems();
                FillControls();
                trans.Complete();
            }
        }

        [FormSystemEvent(EventType = Nampula.UI.BoEventTypes.et_FORM_DATA_LOAD, BeforeAction = false)]
        public void FormDataLoad(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                PreencherTela();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Guards FormResize: while this is false, resizes do not touch the NFe items.
        /// </summary>
        private bool _createitems;

        /// <summary>
        /// Evento chamado após cada redimensionamento da Form principal do formulário de NFe no SAP, utilizado para alterar a posição dos campos de Eventos da NFe no SAP
        /// </summary>
        [FormSystemEvent(EventType = Nampula.UI.BoEventTypes.et_FORM_RESIZE, BeforeAction = false)]
        public void FormResize(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // The draft check comes after the _createitems check, so a draft form with items
                // not yet created returns at the first test.
                if (!_createitems) return;
                if (DontCreateItemsForDraft()) return;

                #region Coletando Items do formulário da NFe no SAP
                GetItem("btTFci2");
                GetItem("btnImpTax");

                GetItem("btnIpDoc");
                GetItem("btnExDoc");
                GetItem("38");
                SAPbouiCOM.Item txtSefaz = GetItem("txtSefaz");
                SAPbouiCOM.Item txtKeyNfe = GetItem("txtKeyNfe");
                SAPbouiCOM.Item btnCnc = GetItem("btnCnc");
                // txtSefaz and txtKeyNfe are placed using the current Left of btnCnc, so they
                // follow that button after every resize.
                SetLocationForNFE(btnCnc.Left, txtSefaz, txtKeyNfe);
                #endregion
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        #endregion
    }
}
