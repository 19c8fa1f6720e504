/*
 * Builds the follow-up screen for fiscal documents. It has a process grid (ViewNfe) and a history
 * grid (ViewHist), whose lookups, captions and row colors come from the database and from a
 * translator. The parameterless constructor checks view permission and that a company exists,
 * creates the designer controls, and then runs translation, grid formatting and filter reset in
 * that order, because formatting also reads the translator. Each action service is given its own
 * designer BackgroundWorker. A batch id stored by the one-argument constructor in a static field
 * is loaded by the next parameterless construction and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using InvoiceOne.UI.FollowUp;
using BoLinkedObject = Nampula.UI.BoLinkedObject;
using Process = InvoiceOne.DI.Processes.Process;

namespace InvoiceOne.UI.FollowUp
{
    public partial class FollowUpForm : Nampula.UI.Form
    {
        readonly SettingService _settService = new SettingService();
        readonly ProcessFollowUpService _followUpService = new ProcessFollowUpService();
        readonly ProcessService _procService = new ProcessService();
        readonly ViewDanfe _viewDanfe = new ViewDanfe();
        /// <summary>
        /// Each of these services wraps one designer BackgroundWorker and is assigned in the
        /// parameterless constructor, after FormatControls and ClearFilter have run.
        /// </summary>
        readonly ServicoDeRetransmicaoEmLoteDaNfe _controleDeEnioManualEmLoteDaNfe;
        readonly ServicoDeCancelamentoManualDaNfe _controleDeCancelamento;
        readonly ServicoDeInutilizacaoManualDaNfe _controleDeInutilizacao;
        readonly ServicoDeEnvioPorXml _controleDeEnvioPorXml;
        readonly ServicoDeEnvioDeEmail _controleDeEnvioDeEmail;
        readonly ServicoDeImpressaoPdf _controleDeImpressao;
        readonly ServicoDeExigibilidadeDeImpressao _controleDeExImpressao;
        readonly ServicoDeResumoPorEmail _controleDeResumoPorEmail;
        readonly ServicoDeConsultaNfeViaApi _servicoDeConsultaNfeViaApi;
        readonly ServicoDeSincronizacaoWebClient _servicoDeSincronizacaoWebClient;
        StatusDoProgressoForm _formularioStatusDoProgresso;
        /// <summary>
        /// Static, so it is shared by every instance. It carries a batch id from the one-argument
        /// constructor to the next parameterless construction, and 0 means there is nothing to
        /// preload.
        /// </summary>
        static long _batchId;

        /// <summary>
        /// Fixed set of four process statuses: authorized, canceled, not processed by Sefaz, and
        /// authorized with charge back.
        /// </summary>
        readonly ProcessStatusEnum[] _completedDocumentStatus =
        {
            ProcessStatusEnum.Authorized,
            ProcessStatusEnum.Canceled,
            ProcessStatusEnum.NotProcessSefaz,
            ProcessStatusEnum.AuthorizedChargeBack
        };

        /// <summary>
        /// Translator scoped to "FollowUpForm". It must exist before ApplyTranslation,
        /// FormatControls and AplicarTraducaoColunas run, because all of them call it.
        /// </summary>
        Tradutor _t;
        /// <summary>
        /// Pairs each status id with its translated description. It is built in FormatControls from
        /// the same lookup that feeds the status combo and both grids.
        /// </summary>
        List<KeyValuePair<object, string>> _statusTraduzido;
        /// <summary>
        /// Loaded once in the constructor and read by ViewNfe_RowStyle for every painted row, so
        /// color changes saved later show up only when the form is opened again.
        /// </summary>
        List<StatusConfigNfe> _colorConfig;

        private System.ComponentModel.IContainer components;

        public FollowUpForm()
        {
            // Checked first, before any control is created or any lookup is read.
            Nampula.UI.Permissions.Permission.HasPermission(TaxOne.UI.Permissoes.PermissoesNfe.FollowUp, Nampula.DI.B1.UserPermissions.PermissionType.View, true);
         
            //Verifica se pelo menos uma empresa foi configurada
            Program.CheckIfExistAnyCompany();

            // The designer controls must exist before the translation and formatting steps below
            // set their texts and columns.
            InitializeComponent();

            // Only Brazilian Portuguese in the SAP client selects the Portuguese texts; any other
            // client language passes false.
            bool isPtBr = ApplicationSAP.GetInstance().SAPApp.Language == SAPbouiCOM.BoLanguages.ln_Portuguese_Br;
            _t = TradutorFactory.Criar("FollowUpForm", isPtBr);

            // Loaded before FormatControls subscribes ViewNfe_RowStyle, so the first paint already
            // finds the color table.
            _colorConfig = DBInvOne.GetAll<StatusConfigNfe>();

            ApplyTranslation();

            FormatControls();

            ClearFilter();

            // Every service receives a different worker component, so each action reports through
            // its own worker.
            _controleDeCancelamento = new ServicoDeCancelamentoManualDaNfe(sendCancelWorker);
            _controleDeEnioManualEmLoteDaNfe = new ServicoDeRetransmicaoEmLoteDaNfe(sendBatchWorker);
            _controleDeInutilizacao = new ServicoDeInutilizacaoManualDaNfe(sendDisablingWorker);
            _controleDeEnvioPorXml = new ServicoDeEnvioPorXml(sendXmlWorker);
            _controleDeEnvioDeEmail = new ServicoDeEnvioDeEmail(sendEmailWorker);
            _controleDeImpressao = new ServicoDeImpressaoPdf(printPdfWorker);
            _controleDeExImpressao = new ServicoDeExigibilidadeDeImpressao(atualizarImprecaoWorker);
            _controleDeResumoPorEmail = new ServicoDeResumoPorEmail(enviarResumoPorEmailWorker);
            _servicoDeConsultaNfeViaApi = new ServicoDeConsultaNfeViaApi(consultarNfeApiWorker);
            _servicoDeSincronizacaoWebClient = new ServicoDeSincronizacaoWebClient(sincronizarWebClientWorker);

            // Example: new FollowUpForm(42) followed by new FollowUpForm() loads batch 42 here.
            // The reset below makes a third opening start empty.
            if (_batchId > 0)
            {
                FillNfes(_batchId);
            }

            _batchId = 0;
        }

        /// <summary>
        /// Stores the id in the shared static field and does nothing else. The next parameterless
        /// construction reads it and clears it.
        /// </summary>
        public FollowUpForm(long batchId)
        {
            _batchId = batchId;
        }

        /// <summary>
        /// Sets label, button and window texts, each looked up by a key that mostly matches the
        /// control name. Grid column captions are translated separately by AplicarTraducaoColunas.
        /// </summary>
        void ApplyTranslation()
        {
            lblBusinessPartner.Text = _t.T("lblBusinessPartner");
            lblDate.Text = _t.T("lblDate");
            lblDateEnd.Text = _t.T("lblDateEnd");
            lblDocSerie.Text = _t.T("lblDocSerie");
            lblBatch.Text = _t.T("lblBatch");
            lblStatus.Text = _t.T("lblStatus");
            lblSerieStr.Text = _t.T("");
            lblTitular.Text = _t.T("lblTitular");
            lblUF.Text = _t.T("");
            lblChaveAcesso.Text = _t.T("lblChaveAcesso");
            lblValorTotalMin.Text = _t.T("lblValorTotalMin");
            lblValorTotalMax.Text = _t.T("lblValorTotalMax");
            staticText1.Text = _t.T("strRota");
            lblCompany.Text = _t.T("lblCompany");
            exigeNfeImpressa.Text = _t.T("ExigeImpressao");

            // The group panel texts are the hints shown above each grid's grouping area.
            ViewNfe.GroupPanelText = _t.T("GroupPanelTextViewNfe");
            ViewHist.GroupPanelText = _t.T("GroupPanelTextViewHist");

            cmdOk.Text = _t.T("");
            cmdList.Text = _t.T("cmdList");
            cmdClearFilter.Text = _t.T("cmdClearFilter");
            cmdClearList.Text = _t.T("cmdClearList");
            cmdUf.Text = _t.T("");

            // Botões Principais
            danfeButton.Text = _t.T("danfeButton");           
            cancelButton.Text = _t.T("cancelButton");
            chargeBackButton.Text = _t.T("chargeBackButton");
            retransmitButton.Text = _t.T("retransmitButton");
            viewXmlButton.Text = _t.T("viewXmlButton");

            emailButton.Text = _t.T("emailButton");
            disablingButton.Text = _t.T("disablingButton");
            eventosButton.Text = _t.T("eventosButton");
            maisAcoesButton.Text = _t.T("maisAcoesButton");

            // Traduz o título da janela
            this.Text = _t.T("FollowUpForm.Text");
        }

        /// <summary>
        /// Prepares the lookups, menus and both grids. Lookup parameters are built once and shared:
        /// the status, provider, email-status and web-client lookups feed both the process grid and
        /// the history grid.
        /// </summary>
        void FormatControls()

        {
            // Anchoring on all four sides makes the split container grow and shrink with the form.
            spliContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            FormatCompany();

            FormatBusinessPartner();

            var dbinv = new DBInvOne();
            // Fills the status filter from the ProcessStatus table through the DBInvOne adapter.
            // PreencherComboBoxTraduzido below then feeds the same combo from the status lookup
            // through the translator.
            cboStatus.FillValues<ProcessStatus, ProcessStatusEnum>((DataBaseAdapter)dbinv, ProcessStatusEnum.None);

            CreateMenu();
            CreateMenuDanfe();
            CreateMenuMaisAcoes();
            CreateMenuEventos();
            FormatTitular();

            // Prepara formatação dia tabela
            var resultHeader = GridViewExtension.CreateFormatGridParam<DocObjType>((DataBaseAdapter)dbinv, Process.FieldsName.DocType, DocObjType.FieldsName.Id, DocObjType.FieldsName.Description);
            // Each CreateFormatGridParam pairs a grid field name with an id-to-description lookup
            // read from its domain table, so that the grid shows descriptions instead of raw ids.
            var resultStatus = GridViewExtension.CreateFormatGridParam<ProcessStatus>((DataBaseAdapter)dbinv, ProcessHist.FieldsName.StatusId, TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID, TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description);
            TraducaoExtensions.PreencherComboBoxTraduzido(resultStatus, cboStatus, _t);
            // ToList materializes the pairs, so each description is translated once here rather
            // than on every enumeration.
            _statusTraduzido = resultStatus.Value.Select(kvp => new KeyValuePair<object, string>(kvp.Key, _t.T(kvp.Value))).ToList();
            var resultProvedor = GridViewExtension.CreateFormatGridParam<ProvedorSefaz>((DataBaseAdapter)dbinv, Process.FieldsName.ProvedorSefazId, TableAdapterDomain<ProvedorSefazEnum>.FieldsName.ID, TableAdapterDomain<ProvedorSefazEnum>.FieldsName.Description);
            var resultTipoEmissao = GridViewExtension.CreateFormatGridParam<TipoDeEmissaoNfeNfce>((DataBaseAdapter)dbinv, Process.FieldsName.TipoDeEmissaoId, TableAdapterDomain<TipoDeEmissaoNfeNfceEnum>.FieldsName.ID, TableAdapterDomain<TipoDeEmissaoNfeNfceEnum>.FieldsName.Description);
            var resultEmailStatus = GridViewExtension.CreateFormatGridParam<EnvioDeEmailStatus>((DataBaseAdapter)dbinv, Process.FieldsName.EmailStatusId, TableAdapterDomain<EnvioDeEmailStatusEnum>.FieldsName.ID, TableAdapterDomain<EnvioDeEmailStatusEnum>.FieldsName.Description);
            // Translates the email-status descriptions in place before this lookup is handed to
            // both FormatGrid calls, so both grids show the translated texts.
            resultEmailStatus.TraduzirValoresDeGrid(_t);
            var resultStatusEpecIndec = GridViewExtension.CreateFormatGridParam<StatusEpec>((DataBaseAdapter)dbinv, Process.FieldsName.StatusEpecId, TableAdapterDomain<StatusEpecEnum>.FieldsName.ID, TableAdapterDomain<StatusEpecEnum>.FieldsName.Description);
            var resultStatusWebClient = GridViewExtension.CreateFormatGridParam<StatusWebClient>((DataBaseAdapter)dbinv, Process.FieldsName.StatusWebClientId, TableAdapterDomain<StatusWebClientEnum>.FieldsName.ID, TableAdapterDomain<StatusWebClientEnum>.FieldsName.Description);
            var resultStatusImpressao=GridViewExtension.CreateFormatGridParam<ImpressaoStatus>((DataBaseAdapter)dbinv, Process.FieldsName.StatusImpressao, TableAdapterDomain<StatusImpressaoEnum>.FieldsName.ID, TableAdapterDomain<StatusImpressaoEnum>.FieldsName.Description);
            // The column set comes from the follow-up service for the current company database.
            // The lookups passed here decide how coded columns are displayed.
            ViewNfe.FormatGrid(_followUpService.GetCollumns(Program.GetCompanyDb(), false), resultStatus, resultHeader, resultProvedor, resultTipoEmissao, resultEmailStatus, resultStatusEpecIndec, resultStatusWebClient, resultStatusImpressao);
            ((GridView)ViewNfe).Columns[Process.FieldsName.CreateDate].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";

            ((GridView)ViewNfe).Columns[Process.FieldsName.DataDeAutorizacao].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";

            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.Document.FieldsName.CardCode].SetLinkedButton(BoLinkedObject.lf_BusinessPartner);
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.Document.FieldsName.DocEntry].SetLinkedButton(ViewNfeDocEntryLinkedClick, false);
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.Document.FieldsName.CANCELED].Visible = false;
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.Document.FieldsName.DocStatus].Visible = false;
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.DocumentTaxExtension.FieldsName.State].Visible = false;
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.DocumentTaxExtension.FieldsName.TaxId0].Visible = false;
            ((GridView)ViewNfe).Columns[Nampula.DI.B1.Documents.DocumentTaxExtension.FieldsName.TaxId4].Visible = false;
            ((GridView)ViewNfe).Columns[InvoiceOne.DI.Processes.Process.FieldsName.KeyNfe].OptionsColumn.AllowEdit = true;
            ((GridView)ViewNfe).Columns[InvoiceOne.DI.Processes.Process.FieldsName.KeyNfe].OptionsColumn.ReadOnly = true;
            ((GridView)ViewNfe).Columns[InvoiceOne.DI.Processes.Process.FieldsName.BatchId].OptionsColumn.AllowEdit = true;
            ((GridView)ViewNfe).Columns[InvoiceOne.DI.Processes.Process.FieldsName.BatchId].OptionsColumn.ReadOnly = true;

            ((GridView)ViewNfe).Columns[InvoiceOne.DI.Processes.Process.FieldsName.StatusImpressao].Caption = _t.T("StatusImpressao");
            // Attached after the grid has its columns, because the handler reads the StatusId
            // column of each row.
            ViewNfe.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(ViewNfe_RowStyle);

            // Adds a count summary on the BatchId column.
            AddCountSummary(ViewNfe, InvoiceOne.DI.Processes.Process.FieldsName.BatchId);

            var resultEnv = GridViewExtension.CreateFormatGridParam<ProcessEnviroment>((DataBaseAdapter)dbinv, ProcessHist.FieldsName.EnviromentId, TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.ID, TableAdapterDomain<ProcessEnviromentEnum>.FieldsName.Description);
            var resultEventType = GridViewExtension.CreateFormatGridParam<EventType>((DataBaseAdapter)dbinv, ProcessHist.FieldsName.EventType, TableAdapterDomain<EventTypeEnum>.FieldsName.ID, TableAdapterDomain<EventTypeEnum>.FieldsName.Description);
            var resultStatusImpressaoH = GridViewExtension.CreateFormatGridParam<ImpressaoStatus>((DataBaseAdapter)dbinv, InvoiceOne.DI.Processes.ProcessHist.FieldsName.StatusImpressao, TableAdapterDomain<StatusImpressaoEnum>.FieldsName.ID, TableAdapterDomain<StatusImpressaoEnum>.FieldsName.Description);
            // The history grid reuses the status, provider, email-status and web-client lookups.
            // It adds the environment and event-type lookups and a print-status lookup keyed on
            // the ProcessHist field.
            ViewHist.FormatGrid(_procService.GetProcessHistColumns(), resultStatus, resultEnv, resultEventType, resultProvedor, resultEmailStatus, resultStatusWebClient, resultStatusImpressaoH);
            // Hist and NumSeq are hidden as columns. Because Hist is also set as PreviewFieldName,
            // its text still appears in the preview area under each history row.
            ViewHist.SetVisible(new List<string>() { ProcessHist.FieldsName.Hist }, false);
            ViewHist.SetVisible(new List<string>() { ProcessHist.FieldsName.NumSeq }, false);
            ViewHist.PreviewFieldName = ProcessHist.FieldsName.Hist;
            ((GridView)ViewHist).Columns[ProcessHist.FieldsName.ProvedorSefazId].Caption = _t.T("ViewHist_Provedor");
            ((GridView)ViewHist).Columns[ProcessHist.FieldsName.tpEmis].Caption = _t.T("ViewHist_TipoEmissao");
            ((GridView)ViewHist).Columns[ProcessHist.FieldsName.DateAdd].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            ((GridView)ViewHist).Columns[ProcessHist.FieldsName.DateReturn].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
           
            ((GridView)ViewHist).Columns[InvoiceOne.DI.Processes.ProcessHist.FieldsName.KeyNfe].OptionsColumn.AllowEdit = true;
            ((GridView)ViewHist).Columns[InvoiceOne.DI.Processes.ProcessHist.FieldsName.KeyNfe].OptionsColumn.ReadOnly = true;
            ((GridView)ViewHist).Columns[InvoiceOne.DI.Processes.ProcessHist.FieldsName.ProtocolNumber].OptionsColumn.AllowEdit = true;
            ((GridView)ViewHist).Columns[InvoiceOne.DI.Processes.ProcessHist.FieldsName.ProtocolNumber].OptionsColumn.ReadOnly = true;
            // The column is unbound, and its FieldName is the translated caption, so it depends on
            // the active language. The cell holds only the button defined below.
            var xmlButtonColumn = new GridColumn()
            {
                Caption = _t.T("XmlEnvio"),    // exibe o conteúdo string simples
                FieldName = _t.T("XmlEnvio"), // destino nos dados
                Visible = true
               
            };

            // apenas o botão na coluna, sem conteúdo adicional
            var xmlButton = new RepositoryItemButtonEdit();
            // A new RepositoryItemButtonEdit starts with one default button, and Buttons[0] is
            // switched here to a glyph showing the request XML image.
            xmlButton.Buttons[0].Kind = ButtonPredefines.Glyph;
            xmlButton.Buttons[0].Image = InvoiceOne.UI.Properties.Resources.xml_requisicao;
            // HideTextEditor removes the text box, so clicking the cell acts only on the button.
            xmlButton.TextEditStyle = TextEditStyles.HideTextEditor;
           

            // Both the handler and the editor are set before the column is added, so the button
            // works from the first row shown.
            xmlButton.ButtonClick += xmlButtonColumn_ButtonClick;
            xmlButtonColumn.ColumnEdit = xmlButton;
            // adiciona ao final da grade
            ViewHist.Columns.Add(xmlButtonColumn);

            //Coluna xml de retorno
            var xmlButtonColumnReturn = new GridColumn()
            {
                Caption = _t.T("XmlRetorno"),     // exibe o conteúdo string simples   
                FieldName = _t.T("XmlRetorno"),  // destino nos dados
                Visible = true                   
            };

            // apenas o botão na coluna, sem conteúdo adicional
            var xmlButtonReturn = new RepositoryItemButtonEdit();
            // Mirrors the request-XML button, but shows the return XML image and raises its own
            // click handler.
            xmlButtonReturn.Buttons[0].Kind = ButtonPredefines.Glyph;
            xmlButtonReturn.Buttons[0].Image = InvoiceOne.UI.Properties.Resources.xml_retorno;
            xmlButtonReturn.TextEditStyle = TextEditStyles.HideTextEditor;
          
            xmlButtonReturn.ButtonClick += xmlRetButtonColumn_ButtonClick;
            xmlButtonColumnReturn.ColumnEdit = xmlButtonReturn;
            // adiciona ao final da grade
            ViewHist.Columns.Add(xmlButtonColumnReturn);
            //Multiselect
            ViewNfe.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            // Adds the export menu to the process grid.
            ViewNfe.CreateMenuExport();
            // Runs last, so the captions are translated after every column exists, including both
            // XML button columns added above.
            AplicarTraducaoColunas(ViewNfe);
            AplicarTraducaoColunas(ViewHist);
        }

        /// <summary>
        /// Tints each process row by its status. The status id is matched against _colorConfig. A
        /// match with a nonzero color sets the background, and no match or a color of 0 leaves the
        /// grid's own appearance.
        /// </summary>
        void ViewNfe_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            try
            {
                // Stops early when the handle does not point to a row in the view.
                if (!ViewNfe.IsValidRowHandle(e.RowHandle)) return;
                var row = ViewNfe.GetDataRow(e.RowHandle);
                // GetDataRow gives null when the handle has no DataRow behind it, and such rows
                // keep their default style.
                if (row == null) return;

                // Field<int> throws when StatusId is DBNull, so that row falls into the catch
                // below.
                int statusId = row.Field<int>(Process.FieldsName.StatusId);
                // When several configurations share a status id, the first one in load order wins.
                var config = _colorConfig.FirstOrDefault(c => c.StatusId == statusId);

                // A stored color of 0 means no tint is configured for this status.
                if (config == null || config.Color == 0) return;

                // The value 16777215 is mapped to default(Color), which is Color.Empty, so the row
                // keeps the view's normal background instead of a color built from that integer.
                if (config.Color == 16777215)
                {
                    e.Appearance.BackColor = default(System.Drawing.Color);
                }
                else
                {
                    // FromArgb(int) takes alpha, red, green and blue from the four bytes of the
                    // stored integer, with alpha in the highest byte.
                    e.Appearance.BackColor = System.Drawing.Color.FromArgb(config.Color);
                }
            }
            catch (Exception ex)
            {
                // Errors raised while styling a row are shown through ShowMessageError, with false
                // as its second argument.
                ShowMessageError(ex, false);
            }
        }

    }
}
