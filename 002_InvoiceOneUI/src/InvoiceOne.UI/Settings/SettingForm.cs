/*
 * A Windows Forms settings window, built on Nampula.UI.Form, that loads one Setting record and
 * shows it across many tabs, grids and controls. The constructor first checks the SettingGeneral
 * read-and-write permission, then builds the controls and the bindings. It then loads the existing
 * Setting or creates a new one, which also chooses update or add mode, fills the controls, and
 * finally hides or shows the fields that depend on context. The methods share state through the
 * _setting object, the per-company sequence code map and the _binds map. Any change in a bound
 * control goes back to the form mode through one shared handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Settings;
using Nampula.UI;
using Nampula.UI.Helpers;
using InvoiceOne.DI.Impressao.Impressora;
using Nampula.DI.B1.Documents;
using Nampula.UI.Permissions;
using TaxOne.UI.Permissoes;
using Setting = InvoiceOne.DI.Settings.Setting;
using Nampula.DI.B1.UserPermissions;
using InvoiceOne.DI.ApiRest.Cloud;
using DevExpress.XtraGrid.Columns;
using Nampula.UI.Helpers.Extentions;

namespace InvoiceOne.UI.Settings
{
    public partial class SettingForm : Nampula.UI.Form
    {
        #region Controles

        /// <summary>
        /// Component container of the kind Windows Forms generates, for the non-visual components
        /// the form creates.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Confirm and cancel buttons for the whole settings window, as opposed to buttons that act
        /// on a single tab.
        /// </summary>
        private Nampula.UI.Button cmdOk;
        private Nampula.UI.Button cmdCancel;
        /// <summary>
        /// Top-level tab control that holds the tab pages declared below, such as company,
        /// directory, sequence code, email, API, printing and tax reform pages.
        /// </summary>
        private Nampula.UI.TabControl ctlSetting;
        private DevExpress.XtraTab.XtraTabPage tabCompany;
        /// <summary>
        /// Company grid and its DevExpress GridView; _companyGridCheckBox pairs SettingCompany rows
        /// with CompanySource entries for this view.
        /// </summary>
        private Nampula.UI.DataGrid grdCompany;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCompany;
        private Nampula.UI.Button cmdUpdateCompany;
        private Nampula.UI.StaticText lblCompanies;
        /// <summary>
        /// Inner tab control for editing the company selected in the company grid, with its own
        /// data and configuration pages.
        /// </summary>
        private Nampula.UI.TabControl tblCompanyEdit;
        private DevExpress.XtraTab.XtraTabPage tblCompanyEditData;
        private DevExpress.XtraTab.XtraTabPage directoryPage;
        private Nampula.UI.StaticText lblPathToSend;
        /// <summary>
        /// Folder path fields, each an EditText paired with a ChooseButton for picking the folder;
        /// these pairs continue below for DANFE, import, SEFAZ and XML viewing paths.
        /// </summary>
        private Nampula.UI.EditText txtPathToSend;
        private Nampula.UI.ChooseButton cmdPathToSend;
        private Nampula.UI.ChooseButton cmdPathToReturn;
        private Nampula.UI.StaticText lblPathToReturn;
        private Nampula.UI.EditText txtPathToReturn;
        private DevExpress.XtraTab.XtraTabPage tabSeqCodes;
        /// <summary>
        /// Sequence code grid and its view; _seqCodeGridCheckBox pairs SettingCompanySeqCode rows
        /// with NotaFiscalSequence entries for it.
        /// </summary>
        private Nampula.UI.DataGrid grdSeqCode;
        private DevExpress.XtraGrid.Views.Grid.GridView ViewSeqCode;
        private Nampula.UI.EditText txtPathToDanfe;
        private Nampula.UI.StaticText staticText1;
        private Nampula.UI.ChooseButton chsPathToDanfe;
        private Nampula.UI.ChooseButton pathToDanfeButton;
        private Nampula.UI.StaticText pathToNfeImportStatic;
        private Nampula.UI.EditText pathToNfeImportEdit;
        private Nampula.UI.ChooseButton pathToSefazButton;
        private Nampula.UI.StaticText pathToSefazStatic;
        private Nampula.UI.EditText pathToSefazEdit;
        /// <summary>
        /// Second inner tab control whose pages (tblConfCompany, tblParams, other2Page and onward)
        /// split the many per-company options into groups.
        /// </summary>
        private Nampula.UI.TabControl tblOutros;
        private DevExpress.XtraTab.XtraTabPage tblConfCompany;
        private Nampula.UI.StaticText lblCompanyName;
        private Nampula.UI.EditText txtCompanyName;
        private Nampula.UI.StaticText lblEnviroment;
        /// <summary>
        /// Combo boxes for environment and tax regime within the company configuration page.
        /// </summary>
        private Nampula.UI.ComboBox cboEnviroment;
        private Nampula.UI.StaticText lblTaxRegime;
        private Nampula.UI.ComboBox cboTaxRegime;
        private Nampula.UI.StaticText lblCompanyDb;
        private Nampula.UI.EditText txtCompanyDb;
        private DevExpress.XtraTab.XtraTabPage tblParams;
        private Nampula.UI.CheckBox IsSendMailToSalesCheckBox;
        private Nampula.UI.CheckBox getItemFromMasterDataCheckBox;
        private Nampula.UI.CheckBox isSendManualCheckBox;
        private Nampula.UI.StaticText textTimeChargeBack;
        private Nampula.UI.EditText timeChargeBackEdit;
        private Nampula.UI.CheckBox nfeGenerateChargebackCheckBox;
        private Nampula.UI.EditTextButton transporterCardNameEdit;
        private Nampula.UI.CheckBox chkCreateBatchTag;
        private Nampula.UI.LinkedButton transporterCardCodeLinked;
        private Nampula.UI.EditText transporterCardCodeEdit;
        private Nampula.UI.CheckBox codeBarFromLineCheckBox;
        private Nampula.UI.CheckBox useDecimalFromSboCheckBox;
        private Nampula.UI.CheckBox useClientAsTransporterCheckBox;
        private Nampula.UI.CheckBox useDocForPartnerCheckBox;
        private Nampula.UI.CheckBox codeBarSourceCheckBox;
        private Nampula.UI.EditText codeBarSourceFieldNameEditText;
        private Nampula.UI.CheckBox chkCreateDateOutTag;
        private Nampula.UI.CheckBox IsSendMailToContactCheckBox;
        private Nampula.UI.Button objDocsButton;
        private Nampula.UI.CheckBox NotGenerateTagExTipiCheckBox;
        private Nampula.UI.CheckBox chkUseSuppCatNumForItem;
        private Nampula.UI.CheckBox IsSendMailToCarrierCheckBox;
        private Nampula.UI.CheckBox chkUseSuppCatNumForItemOnlyCredit;
        private DevExpress.XtraTab.XtraTabPage other2Page;
        private Nampula.UI.CheckBox useDescUsageForNatOpCheckBox;
        private Nampula.UI.CheckBox setCommentSerialCheckBox;
        private Nampula.UI.CheckBox setCommentBatchCheckBox;
        private Nampula.UI.CheckBox highlightTaxForAllCustomersCheckBox;
        private Nampula.UI.CheckBox considerDiscountDocumentLineCheckBox;
        private Nampula.UI.CheckBox printBaseCalcCheckBox;
        private Nampula.UI.CheckBox createEventHourTagCheckBox;
        private Nampula.UI.CheckBox generateCancelNfeEventCheckBox;
        private Nampula.UI.Button xPedNItemValidateButton;
        private Nampula.UI.StaticText tagNItemPedFieldNameStatic;
        private Nampula.UI.EditText tagNItemPedFieldNameEdit;
        private Nampula.UI.StaticText tagXPedFieldNameStatic;
        private Nampula.UI.EditText tagXPedFieldNameEdit;
        private Nampula.UI.CheckBox generateTagXPedAndNItemPedCheckBox;
        private DevExpress.XtraTab.XtraTabPage other3Page;
        private Nampula.UI.Button telefoneEmailEnderecoValidateButton;
        private Nampula.UI.StaticText emailNomeCampoStatic;
        private Nampula.UI.EditText emailNomeCampoEdit;
        private Nampula.UI.StaticText telefoneNomeCampoStatic;
        private Nampula.UI.EditText telefoneNomeCampoEdit;
        private Nampula.UI.StaticText dddNomeCampoStatic;
        private Nampula.UI.EditText dddNomeCampoEdit;
        private Nampula.UI.CheckBox permitirInformarTelefoneEmailEnderecoCheckBox;
        private Nampula.UI.Button codigoAnttValidateButton;
        private Nampula.UI.EditText codigoAnttFieldName;
        private Nampula.UI.CheckBox permitirInformarCodigoAnttCheckBox;
        private Nampula.UI.CheckBox naoRealizarEscapeXmlCheckBox;
        private Nampula.UI.CheckBox CancelarDocAtravesDevolucaoChk;
        private Nampula.UI.CheckBox chkNotCreateCobrtag;
        private DevExpress.XtraTab.XtraTabPage tblConfEmissao;
        /// <summary>
        /// Contingency date-time and justification inputs; AlteraVisibilidadeCamposContingencia
        /// runs at the end of the constructor, after the values are filled, to set whether they can
        /// be seen.
        /// </summary>
        private Nampula.UI.EditDateTime dataHoraContingenciaEdit;
        private Nampula.UI.EditMemo justificativaContingenciaEdit;
        private Nampula.UI.StaticText justificativaContingenciaStatic;
        private Nampula.UI.StaticText dataHoraContingenciaStatic;
        private Nampula.UI.ComboBox tipoEmissaoNfceCombo;
        private Nampula.UI.StaticText tipoEmissaoNfceStatic;
        private Nampula.UI.ComboBox tipoLayoutCombo;
        private Nampula.UI.StaticText versaoLayoutStatic;
        private Nampula.UI.ComboBox tipoEmissaoCombo;
        private Nampula.UI.StaticText tipoEmissaoStatic;
        private DevExpress.XtraTab.XtraTabPage other4Page;
        private Nampula.UI.Button TagCompraValidateButton;
        private Nampula.UI.EditText tagCompraXContFieldNameEdit;
        private Nampula.UI.EditText tagCompraXNEmpFieldNameEdit;
        private Nampula.UI.CheckBox generateTagCompraCheckBox;
        private Nampula.UI.EditText tagCompraXPedFieldNameEdit;
        private Nampula.UI.CheckBox chkTagCompraXPedFieldNameStatic;
        private Nampula.UI.CheckBox chkTagCompraXContFieldNameStatic;
        private Nampula.UI.CheckBox chkTagCompraXNEmpFieldNameStatic;
        private Nampula.UI.CheckBox checkGerarEnquadramentoIPI;
        private Nampula.UI.Button btnLog;
        private Nampula.UI.CheckBox localPadraoRetiradaMercadoriaCheckBox;
        private Nampula.UI.ComboBox localPadraoRetiradaMercadoriaComboBox;
        private Nampula.UI.CheckBox vendasVeiculosNovosCheckbox;
        private Nampula.UI.Button criarCamposVeiculosNovosButton;
        private Nampula.UI.ChooseButton pathToViewXmlButton;
        private Nampula.UI.StaticText pathToViewXmlStatic;
        private Nampula.UI.EditText pathToViewXmlEdit;
        private Nampula.UI.CheckBox tipoDeEmissaocheck;
        private Nampula.UI.CheckBox contadorIdentificacaoFiscalAutorizadoCheckbox;
        private Nampula.UI.CheckBox alterarDestinoOperacaoSapCheckbox;
        /// <summary>
        /// Email tab: the mailEnabledCheckBox, SMTP address, port, user, password, SSL flag and
        /// test-address fields that follow, along with the test button, hold the mail settings.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabEmailPage;
        private Nampula.UI.CheckBox mailEnabledCheckBox;
        private Nampula.UI.CheckBox mailSmtpSslEnabledCheckBox;
        private Nampula.UI.EditText mailSmtpPortEdit;
        private Nampula.UI.StaticText mailSmtpMailStatic;
        private Nampula.UI.EditText mailSmtpMailEdit;
        private Nampula.UI.StaticText mailSmtpAddressStatic;
        private Nampula.UI.EditText mailSmtpAddressEdit;
        private Nampula.UI.StaticText mailCcoStatic;
        private Nampula.UI.EditText mailCcoEdit;
        private Nampula.UI.StaticText mailTestAddressStatic;
        private Nampula.UI.EditText mailTestAddressEdit;
        private Nampula.UI.StaticText mailSmtpPasswordStatic;
        private Nampula.UI.EditText mailSmtpPasswordEdit;
        private Nampula.UI.StaticText mailSmtpUserStatic;
        private Nampula.UI.EditText mailSmtpUserEdit;
        private Nampula.UI.Button mailTestMailButton;
        private Nampula.UI.CheckBox GenerateTagDevolutionIpiCheckBox;
        private Nampula.UI.Button casasDecimaisFixasButton;
        private Nampula.UI.CheckBox usarCasasDecimaisFixasCheckBox;
        private Nampula.UI.CheckBox VerificarStatusDocumentoAntesCancelarChk;
        private Nampula.UI.CheckBox rastreabilidadeProdutocheckBox;
        /// <summary>
        /// REST API tab: token and secret entries, a test-URL check box and a test button.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabApiRest;
        private Nampula.UI.Button apiTestButton;
        private Nampula.UI.StaticText apiTokenStatic;
        private Nampula.UI.EditText apiTokenEdit;
        private Nampula.UI.StaticText apiSecretStatic;
        private Nampula.UI.EditText apiSecretEdit;
        private Nampula.UI.CheckBox apiTestUrlCheckBox;
        private Nampula.UI.Button criarDiretorioPadroesButton;
        private Nampula.UI.CheckBox cancelForServiceCheckBox;
        private DevExpress.XtraTab.XtraTabPage tbpObsFisco;
        private Nampula.UI.CheckBox infVlIcmsDiferimentoCheck;
        private Nampula.UI.CheckBox infVlIcmsDesoneradoCheck;
        private Nampula.UI.CheckBox InfVlIcmsFcpCheck;
        private Nampula.UI.CheckBox InfVlIcmsFcpStCheck;
        private Nampula.UI.ComboBox tipoLayoutNfceCombo;
        private Nampula.UI.StaticText staticText2;
        private Nampula.UI.CheckBox infVlIcmsUfRemetenteCheck;
        private Nampula.UI.CheckBox infVlIcmsDestinoCheck;
        private Nampula.UI.CheckBox infVlIcmsFcpDestinoCheck;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Nampula.UI.CheckBox generateTagPagPurchasesCheckBox;
        private Nampula.UI.CheckBox InfVlIcmsFcpStLineCheck;
        private Nampula.UI.CheckBox InfVlIcmsFcpLineCheck;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private Nampula.UI.CheckBox infVlIpiDevolucaoCheck;
        private Nampula.UI.CheckBox RequestCancelOfCanceledDocCheckBox;
        private Nampula.UI.CheckBox calcApportionmentTaxWithheldCheckBox;
        private Nampula.UI.CheckBox considerarNotaTecnica2018005;
        private Nampula.UI.CheckBox naoAtribuirQuantidadeCheckBox;
        private Nampula.UI.CheckBox naoAtribuirValidadeCheckBox;
        private Nampula.UI.CheckBox naoAtribuirNumeroDoLotecheckBox;
        private Nampula.UI.CheckBox infIcmsStRetidoCheckBox;
        private Nampula.UI.CheckBox infTagsNfeComplementoValorCheckBox;
        private Nampula.UI.CheckBox infBcIcmsStRetidoCheckBox;
        private Nampula.UI.StaticText staticTextSelectedEntityNomeFantasia;
        private Nampula.UI.EditText editTextSelectedEntityNomeFantasia;
        private Nampula.UI.StaticText staticTextSelectedEntityCNPJ;
        private Nampula.UI.EditText editTextSelectedEntityCNPJ;
        private Nampula.UI.CheckBox naoRealizarEscapeOnsItemCheckBox;
        private Nampula.UI.CheckBox naoGerarTagvTotTribCheckBox;
        private Nampula.UI.CheckBox rastreabilidadeProdutoSerieCheckBox;
        private Nampula.UI.StaticText tentativasDeConsultaStatic;
        private Nampula.UI.ComboBox tentativasDeConsultasCombo;
        private Nampula.UI.CheckBox indSincCheckBox;
        private Nampula.UI.CheckBox naoEnviarDataNfceCheckBox;
        private Nampula.UI.StaticText tempoDeEsperaStatic;
        private Nampula.UI.ComboBox combotempoDeEspera;
        private Nampula.UI.CheckBox itensPorUnidadeLinhaCheckBox;
        private Nampula.UI.CheckBox naoGerarTagDePagamentoNfeChecBox;
        private Nampula.UI.CheckBox descCustomizadaFcpStRetidoDheckBox;
        private Nampula.UI.CheckBox atribuirDataDeFabricacaoDoLoteCheckBox;
        private Nampula.UI.CheckBox considerarNotaTecnica2020006CheckBox;
        private Nampula.UI.CheckBox considerarObservacoesDoImpostoCheckBox;
        private Nampula.UI.StaticText regTribIssStatic;
        private Nampula.UI.ComboBox regTribCombo;
        private Nampula.UI.CheckBox considerarMeioPagAdiantamentoClienteCheckBox;
        private Nampula.UI.CheckBox itensPorUnidadeLinhaExCheckBox;
        private Nampula.UI.CheckBox enviarRespTecNfceCheckBox;
        private Nampula.UI.CheckBox enviarRespTecNfeCheckBox;
        private Nampula.UI.CheckBox considerarInfoCartaoDasParcelasCheckBox;
        private Nampula.UI.CheckBox considerarNotaTecnica2020005v1;
        private Nampula.UI.CheckBox infVlIcmsDesoneradoStCheck;
        private Nampula.UI.CheckBox setDadosExportacaoSapCheckBox;
        private Nampula.UI.CheckBox cancelarInutilizarNfeNfceSapCheckbox;
        private Nampula.UI.CheckBox desconsiderarKitModeloNfeCheckBox;
        /// <summary>
        /// These two check boxes are hidden by AlteraVisibilidadeConfNfeEntFutura when the SAP
        /// version check fails; on other versions they keep the visibility given at design time.
        /// </summary>
        private Nampula.UI.CheckBox setRetiradaSapCheckBox;
        private Nampula.UI.CheckBox setEntregaSapCheckBox;
        private Nampula.UI.CheckBox valorIcmsSubstituidoCheckBox;
        private Nampula.UI.CheckBox valorFcpEfetivoCheckBox;
        private Nampula.UI.CheckBox valorFcpDiferidoCheckBox;
        private Nampula.UI.CheckBox indSincNfceCheckBox;
        private Nampula.UI.CheckBox desabilitarTagSemPagamentoCheckBox;
        private DevExpress.XtraTab.XtraTabPage other5Page;
        private Nampula.UI.CheckBox considerarAtributoDoLoteCheckBox;
        private Nampula.UI.CheckBox destacarImpRetidoComoOutrosCheckBox;
        private Nampula.UI.Button resumoNfeBtn;
        private Nampula.UI.CheckBox resumoMovimentoNfeCheckBox;
        private Nampula.UI.StaticText ultimoResumoStr;
        private Nampula.UI.EditText ultimoResumoEdit;
        private Nampula.UI.StaticText emailCopiaEmitenteStr;
        private Nampula.UI.EditText emailCopiaEmitenteEdit;
        private Nampula.UI.CheckBox checkGerarDesoneracao;
        private Nampula.UI.CheckBox chkDesconsiderarEmailCadastros;
        private Nampula.UI.StaticText staticUrlApiCloud;
        private Nampula.UI.EditText editTextUrlApiCloud;
        private Nampula.UI.ChooseButton danfeSimplificadoChoose;
        private Nampula.UI.StaticText danfeSimplificadoStatic;
        private Nampula.UI.EditText danfeSimplificadoEdit;
        private Nampula.UI.CheckBox habilitarDanfeSimplificadoCheckBox;
        private Nampula.UI.CheckBox considerarBeneficioPorGrupoCheckBox;
        private Nampula.UI.CheckBox RemoverQuebraLinhaRetornoDocCheckBox;
        private Nampula.UI.CheckBox checkBoxUsarDanfeCustomizado;
        private Nampula.UI.CheckBox checkBoxConsiderarLogomarcaDoUsuario;
        private Nampula.UI.StaticText staticApiTokenCanhotoDigital;
        private Nampula.UI.EditText editTextUrlApiCanhotoDigital;
        private Nampula.UI.EditText editTextApiTokenCanhotoDigital;
        private Nampula.UI.StaticText staticUrlApiCanhotoDigital;
        private Nampula.UI.StaticText staticApiSecretCanhotoDigital;
        private Nampula.UI.EditText editTextApiSecretCanhotoDigital;
        private Nampula.UI.Button CanhotoDigitalTestButton;
        private Nampula.UI.CheckBox ConsiderarLoteNotaFuturacheckBox;
        private Nampula.UI.Button buttonCadastrarAtualizarEmpresa;
        private Nampula.UI.StaticText apiSefazStatic;
        private Nampula.UI.ComboBox apiSefazComboBox;
        private Nampula.UI.StaticText urlApiConfiguradaTesteStatic;
        private Nampula.UI.EditText urlApiConfiguradaTesteEdit;
        private Nampula.UI.StaticText urlApiConfiguradaStatic;
        private Nampula.UI.EditText urlApiConfiguradaEdit;
        private Nampula.UI.Button emailCustomizadoBtn;
        private Nampula.UI.CheckBox licencaAtivaCheckBox;
        private Nampula.UI.StaticText dtUltimaConsultaStr;
        private Nampula.UI.EditText dataLicenciamentoEdit;
        private Nampula.UI.Button licenciamentoBtn;
        private Nampula.UI.StaticText licenciamentoStaticTex;
        private Nampula.UI.CheckBox PaginaDanfeSimplificadoCheckBox;
        private Nampula.UI.CheckBox ConsiderarIndFinalDestCheck;
        private Nampula.UI.CheckBox ConsiderarIndIeDestCheck;
        private Nampula.UI.CheckBox emailAutomaticoCheckBox;
        private Nampula.UI.CheckBox exigirSenhaDoDanfeCheckBox;
        private Nampula.UI.CheckBox enviarArquivosEmFormatoZipCheckBox;
        private Nampula.UI.CheckBox naoOcultarEmailDoPnCheckBox;
        private Nampula.UI.CheckBox naoEnviarXmlAutorizadoCheckBox;
        private Nampula.UI.StaticText cscIdStatic;
        private Nampula.UI.EditText cscIdEdit;
        private Nampula.UI.StaticText cscStatic;
        private Nampula.UI.EditText cscEdit;
        private Nampula.UI.StaticText enviarComoZipStr;
        private Nampula.UI.StaticText pdfComSenhaStr;
        private Nampula.UI.Button btnReplicarConfig;
        private Nampula.UI.CheckBox checkBoxUsarCanhotoDigital;
        private Nampula.UI.CheckBox SomarVNfEmRecebimentoSeImportacaoCheckBox;
        private Nampula.UI.CheckBox GerarTagCobrEmDevolCheckbox;
        private Nampula.UI.CheckBox NaoIncluirDesonDescontoNoXmlCheckBox;
        private Nampula.UI.CheckBox considerarNT2023004CheckBox;
        /// <summary>
        /// Its name gives no hint of its role, and nothing in this part of the class reads it.
        /// </summary>
        private Nampula.UI.CheckBox checkBox1;
        private Nampula.UI.ComboBox cboLayoutQrCode;
        private Nampula.UI.CheckBox chckLateralLayoutQrCode;
        private Nampula.UI.CheckBox ConsiderarNcmRastroCheckBox;
        /// <summary>
        /// Tab control inside the email page that separates SMTP configuration from the email
        /// parameter options.
        /// </summary>
        private Nampula.UI.TabControl EmailActiveTabPage;
        private DevExpress.XtraTab.XtraTabPage SmtpConfigTabPage;
        private DevExpress.XtraTab.XtraTabPage ParamEmailTabPage;
        private Nampula.UI.CheckBox gerarDanfeManualmenteCheck;
        private Nampula.UI.CheckBox GerarCobrInfDocCheckBox;
        private Nampula.UI.CheckBox NaoAplicarArrendondamentoDifCheckBox;
        private Nampula.UI.CheckBox ConsiderarPrecoUnitarioSAPCheckBox;
        private Nampula.UI.CheckBox considerarValorZeroPmcCheckbox;
        private Nampula.UI.ComboBox servicosCombo;
        private Nampula.UI.StaticText servicosStatic;
        private Nampula.UI.CheckBox checkBoxAjustarDpiNoPdf;
        private Nampula.UI.Button uploadWebClientSefazButton;
        private Nampula.UI.CheckBox PermitirAlterarStatusDocumentoFinalizadocheckBox;
        private Nampula.UI.CheckBox onsiderarNotaTecnica2024003Check;
        private Nampula.UI.CheckBox naoEnviarDanfeAutorizadaChck;
        private Nampula.UI.CheckBox CsrtResponsavelTecCheckBox;
        private DevExpress.XtraTab.XtraTabPage ImpressaoTab;
        /// <summary>
        /// Printing configuration grid with its view, add and remove buttons, and the one
        /// GridColumn field declared here; FormatarGridImpressora runs in the constructor before
        /// the controls are filled.
        /// </summary>
        private Nampula.UI.DataGrid ImpressaoGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView ImpressaoView;
        private Nampula.UI.Button AddConfigImpressaoBtn;
        private Nampula.UI.Button RemoverImpressaoBtn;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private Nampula.UI.CheckBox considerarCargaIbptChk;
        /// <summary>
        /// Tax reform page: IBS, CBS and IS value check boxes, the validity date, and the license
        /// button.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage reformaTribPage;
        private Nampula.UI.CheckBox considerarNotaTecnica2025002RTCCheck;
        private Nampula.UI.CheckBox definicaoModBCSTAutomaticoCheck;
        private Nampula.UI.CheckBox criarDanfeViaDownloadCheckBox;
        private Nampula.UI.CheckBox chckHabilitarImpressaoAuto;
        private System.Windows.Forms.Label infoComplRtLbl;
        private System.Windows.Forms.Label refTribLblRt;
        private Nampula.UI.CheckBox considerarValorDoIBSCheck;
        private Nampula.UI.CheckBox considerarValorDoCBSCheck;
        private Nampula.UI.CheckBox considerarValorDoISCheck;
        private Nampula.UI.StaticText staticText3;
        private Nampula.UI.EditText pathExportacaoLoteDanfeEdit;
        private Nampula.UI.ChooseButton chsPathToDanfeLote;
        private Nampula.UI.CheckBox chckConsiderarNt2025001;
        private Nampula.UI.CheckBox informarTagValorTrocoCheckBox;
        private Nampula.UI.CheckBox chckEnviarEmailSeparadoTransportadora;
        private DevExpress.XtraTab.XtraTabPage other6Page;
        private Nampula.UI.CheckBox chckHabilitarVcide;
        private Nampula.UI.ComboBox qrCodeNfceEdit;
        private Nampula.UI.StaticText qrCodeNfceStr;
        private Nampula.UI.CheckBox naoDestacarTagPcVcPresumidoCheckBox;
        private Nampula.UI.CheckBox GerarCreditoPresumidoCheck;
        private Nampula.UI.CheckBox alterarStatusBoletoBankCheckBox;
        private Nampula.UI.CheckBox bloquearCancelamentoBankCheckBox;
        private Nampula.UI.CheckBox validarBoletosBankPlusCheckBox;
        private Nampula.UI.CheckBox chckPreencherIncotermSeVazio;
        private Nampula.UI.StaticText autenticacaoStr;
        /// <summary>
        /// Authentication mode combo followed by tenant, client id, client secret and refresh token
        /// entries.
        /// </summary>
        private Nampula.UI.ComboBox autenticacaoCombo;
        private Nampula.UI.EditText tenantIdEdit;
        private Nampula.UI.StaticText tenantIdStr;
        private Nampula.UI.EditText clientSecretEdit;
        private Nampula.UI.StaticText clientSecretStr;
        private Nampula.UI.EditText clientIdEdit;
        private Nampula.UI.StaticText clientIdStr;
        private Nampula.UI.EditText refreshTokenEdit;
        private Nampula.UI.StaticText refreshTokenStr;
        private Nampula.UI.CheckBox chckExibirFCPsemPercentualTributado;
        private Nampula.UI.StaticText validarPrazoDeCancelamentoStr;
        private Nampula.UI.EditText validarPrazoDeCancelamentoEdit;
        private Nampula.UI.CheckBox validarPrazoDeCancelamentoCheckBox;
        private Nampula.UI.CheckBox ajustarCabecalhoXmlAutorizadoChck;
        private Nampula.UI.CheckBox hablitarDeterminacaoCstCheckBox;
        private Nampula.UI.Button reformaFastLicensaBtn;
        private Nampula.UI.CheckBox NaoCancelForaPrazoCheckBox;
        private Nampula.UI.EditDateTime vigenciaRtEdit;
        private Nampula.UI.StaticText vigenciaRtStr;
        private Nampula.UI.CheckBox gerarTagPagMarketingDevolucaoCheckBox;
        private Nampula.UI.CheckBox validarExistenciaCclassCheckBox;
        private Nampula.UI.CheckBox HabilitarNaoEnviaEmailDeDevolucaoChck;
        private Nampula.UI.CheckBox RemoveCaracteresEspeciaischeckBox;
        private Nampula.UI.CheckBox somarVafrmmAoTotalNfEntradaCheckBox;
        private Nampula.UI.CheckBox naoPermiteEnviarDocCanceladoNoSapCheckBox;
        private Nampula.UI.CheckBox naoGerarImpostosNotasDebitoCreditoCheckBox;
        private Nampula.UI.CheckBox importarDanfeParaAnexoCheckBox;
        private Nampula.UI.CheckBox importarXmlParaAnexoCheckBox;
        private Nampula.UI.CheckBox RemoveCaractEspItemcheckBox;
        private Nampula.UI.CheckBox manterCaracteresEspeciaisLogradouroXmlCheckBox;
        private Nampula.UI.CheckBox naoConsiderarDescontoItemGratisCheckBox;
        private Nampula.UI.ComboBox cboDanfeSimplificada;
        private Nampula.UI.StaticText lblVersaoDanfeSimplificada;

        #endregion

        #region Variáveis

        #region Services

        /// <summary>
        /// Settings data service; LoadSettingObj uses it to check whether a Setting exists and to
        /// fetch it. It is created once per form instance.
        /// </summary>
        readonly InvoiceOne.DI.Settings.SettingService _settService = new InvoiceOne.DI.Settings.SettingService();
        /// <summary>
        /// Company source service; LoadSettingObj refreshes its company settings each time it runs,
        /// before the Setting is read.
        /// </summary>
        readonly InvoiceOne.DI.Companies.CompanySourceService _compService = new InvoiceOne.DI.Companies.CompanySourceService();

        #endregion

        #region Dicionários

        /// <summary>
        /// Map from a string key to the control bound to it. InitializeForm attaches the change
        /// handler to it right after SetBinds, so every entry present at that point reports edits
        /// back to the form mode.
        /// </summary>
        readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        /// <summary>
        /// Second string-to-control map with the same key and value types as _binds; the methods
        /// here do not attach a change handler to it.
        /// </summary>
        readonly Dictionary<string, Control> _bindsEdid = new Dictionary<string, Control>();

        /// <summary>
        /// Printing helper and entity upload service, each created when the form is constructed and
        /// kept for its lifetime.
        /// </summary>
        private readonly AuxiliarDeImpressao _AuxiliarDeImpressao = new AuxiliarDeImpressao();
        private readonly ServicoDeUploadDaEntidade _servicoDaEmpresa = new ServicoDeUploadDaEntidade();

        #endregion

        #region Objetos

        /// <summary>
        /// The Setting being edited. LoadSettingObj assigns it either from the service or, when
        /// none exists, as a new object from DBInvOne.CreateObject, and the form mode follows that
        /// choice.
        /// </summary>
        private Setting _setting;
        /// <summary>
        /// Sequence code lists keyed by an int. LoadSettingObj clears it before reloading, so lists
        /// from an earlier load do not mix with the new Setting.
        /// </summary>
        private readonly Dictionary<int, List<SettingCompanySeqCode>> _companySeqCodes = new Dictionary<int, List<SettingCompanySeqCode>>();
        /// <summary>
        /// Check-box helpers for the two grids; each generic pair joins a settings row type with
        /// the source type it is picked from.
        /// </summary>
        private GridViewCheckBox<SettingCompany, CompanySource> _companyGridCheckBox;
        private GridViewCheckBox<SettingCompanySeqCode, NotaFiscalSequence> _seqCodeGridCheckBox;

        #endregion

        #endregion

        #region Construtor

        /// <summary>
        /// Builds the window in a fixed order. The permission check comes first, then
        /// InitializeComponent creates the controls that InitializeForm binds. LoadSettingObj sets
        /// _setting and the form mode before FillControls and FillValuesProvedores run. The
        /// visibility adjustments come last so they act on controls that are already filled.
        /// </summary>
        public SettingForm()
        {

            // Checks ReadAndWrite access to SettingGeneral before any control is created; the
            // third argument is passed as true.
            Permission.HasPermission(PermissoesNfe.SettingGeneral, PermissionType.ReadAndWrite, true);
            InitializeComponent();
            // Must follow InitializeComponent: it registers the controls in _binds and attaches
            // the change handler, which needs those controls to exist.
            InitializeForm();

            // Runs before the fill steps, so the controls are filled from a Setting that has
            // already been loaded or created. It also fixes add or update mode before any bound
            // change can call SetUpdateModeIfNoAdd.
            LoadSettingObj();
            FormatarGridImpressora();
            FillControls();
            FillValuesProvedores();

            // Visibility steps run after filling, so they act on the values just loaded rather
            // than on designer defaults.
            AlteraVisibilidadeCamposContingencia();
            AlteraVisibilidadeConfNfeEntFutura();

        }

        /// <summary>
        /// Hides the delivery and export-data check boxes when Nampula's SAP version check
        /// EqualOrMoreThenSap10PL04 returns false. It never makes them visible again, so on
        /// versions that pass the check they keep their designer visibility.
        /// </summary>
        private void AlteraVisibilidadeConfNfeEntFutura()
        {

            if (!Nampula.DI.B1.Version.SboVersion.EqualOrMoreThenSap10PL04())
            {
                // Chained assignment: both Visible properties receive the same false value in one
                // statement.
                setEntregaSapCheckBox.Visible = setDadosExportacaoSapCheckBox.Visible = false;
            }
        }

        /// <summary>
        /// Loads or creates the Setting and picks the form mode. If the service reports that a
        /// Setting exists, it is fetched and the mode stays fm_UPDATE_MODE. Otherwise a new Setting
        /// is created and the mode becomes fm_ADD_MODE. For example, on a database with no saved
        /// Setting the form opens in add mode with a blank object.
        /// </summary>
        private void LoadSettingObj()
        {
            // Clears the sequence code cache first, so a reload starts from an empty map whichever
            // branch is taken below.
            _companySeqCodes.Clear();
            // Update mode is the default and is replaced only in the branch where no Setting
            // exists.
            var formMode = BoFormMode.fm_UPDATE_MODE;
            // Refreshes company settings before the existence check, as the first service call of
            // each load.
            _compService.RefreshCompanySetting();
            if (_settService.Exists())
            {
                _setting = _settService.GetSetting();
            }
            else
            {
                // New Setting created through DBInvOne's factory rather than with new; the switch
                // to add mode goes with it.
                _setting = DBInvOne.CreateObject<Setting>();
                formMode = BoFormMode.fm_ADD_MODE;

            }

            // Applied once, after the branch, so the form mode always matches how _setting was
            // obtained.
            SetFormMode(formMode);
        }
        #endregion

        #region Inicializadores

        /// <summary>
        /// Prepares control bindings and formatting before any data is loaded. The constructor
        /// calls it right after InitializeComponent and before LoadSettingObj.
        /// </summary>
        private void InitializeForm()
        {
            // Fills _binds; this must come before OnChangeValue, which attaches the handler to the
            // entries present at that point.
            SetBinds();

            // Each change notification from a bound control calls SetUpdateModeIfNoAdd; the sender
            // and event arguments are ignored, so every bound control is handled the same way.
            _binds.OnChangeValue((sender, e) => SetUpdateModeIfNoAdd());

            // Control formatting runs after binding and before the constructor loads and fills
            // values.
            FormatControls();

        }

        #endregion

    }
}
