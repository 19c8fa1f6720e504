/*
 * Exposes the stored settings of a configuration record as typed properties on a TableAdapter
 * subclass. Each scalar property wraps an m_ field object. Its getter converts that field's stored
 * value with GetBool, GetBoolean, GetInt32, GetInt64, GetString or GetDateTime, and its setter
 * writes the raw value back to the field's Value without any check. The exceptions are the three
 * enum-typed properties, which are second views over an int property and share its field, so
 * writing either view changes both. The List properties are plain auto-properties that hold child
 * collections on the instance and never pass through a field object.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using TaxOne.Comum.Email.Modelo;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public partial class ReceiptSetting : TableAdapter
    {
        #region Propriedades
        /// <summary>
        /// This flag is read through GetBool, while many flags below use GetBoolean. How a missing
        /// or non-boolean stored value becomes true or false is decided by whichever helper is
        /// called, so keep the same helper if this property is moved or copied.
        /// </summary>
        public bool ItemEspecificoPedagio
        {
            get { return m_ItemEspecificoPedagio.GetBool(); }
            set { m_ItemEspecificoPedagio.Value = value; }
        }

        /// <summary>
        /// The three expense ids are read with GetInt32. The setter stores the int exactly as
        /// given, so zero or a negative id is kept and reaches readers unchanged.
        /// </summary>
        public int ExpnsFreightId
        {
            get { return m_ExpnsFreightId.GetInt32(); }
            set { m_ExpnsFreightId.Value = value; }
        }

        public int ExpnsOthersId
        {
            get { return m_ExpnsOthersId.GetInt32(); }
            set { m_ExpnsOthersId.Value = value; }
        }

        public int ExpnsInsuranceId
        {
            get { return m_ExpnsInsuranceId.GetInt32(); }
            set { m_ExpnsInsuranceId.Value = value; }
        }

        /// <summary>
        /// Each ProductBy flag is an independent switch in its own field. Nothing here makes them
        /// mutually exclusive, so several can be true at once, and what their combination means is
        /// left to the code that reads them.
        /// </summary>
        public bool ProductByBarCode
        {
            get { return m_ProductByBarCode.GetBoolean(); }
            set { m_ProductByBarCode.Value = value; }
        }

        public bool ProductByCatalogPartner
        {
            get { return m_ProductByCatalogPartner.GetBoolean(); }
            set { m_ProductByCatalogPartner.Value = value; }
        }

        public bool ProductByCatalogManufacturer
        {
            get { return m_ProductByCatalogManufacturer.GetBoolean(); }
            set { m_ProductByCatalogManufacturer.Value = value; }
        }

        public bool ProductByItemCode
        {
            get { return m_ProductByItemCode.GetBoolean(); }
            set { m_ProductByItemCode.Value = value; }
        }

        /// <summary>
        /// Set and read like every other flag here. No other property depends on this value.
        /// </summary>
        public bool GroupItemDocBase
        {
            get { return m_GroupItemDocBase.GetBoolean(); }
            set { m_GroupItemDocBase.Value = value; }
        }

        public bool BaseWhsToDestination
        {
            get { return m_BaseWhsToDestination.GetBoolean(); }
            set { m_BaseWhsToDestination.Value = value; }
        }

        /// <summary>
        /// The purchase-unit and sales-unit quantity flags are stored separately. Both can be true
        /// together, and nothing in these properties resolves that.
        /// </summary>
        public bool QuantidadeItemPorUnidadeCompra
        {
            get { return m_QuantidadeItemPorUnidadeCompra.GetBoolean(); }
            set { m_QuantidadeItemPorUnidadeCompra.Value = value; }
        }

        public bool QuantidadeItemPorUnidadeVenda
        {
            get { return m_QuantidadeItemPorUnidadeVenda.GetBoolean(); }
            set { m_QuantidadeItemPorUnidadeVenda.Value = value; }
        }

        /// <summary>
        /// This value is kept and read as a bare int. Unlike the purchase-order counterpart further
        /// down, it has no enum-typed view, so callers compare the raw number.
        /// </summary>
        public int MaisDeUmPedidoDeVendaUsarId { get => m_MaisDeUmPedidoDeVendaUsarId.GetInt32(); set => m_MaisDeUmPedidoDeVendaUsarId.Value = value; }
        public bool ProductFoundByAdvanced {
            get { return m_ProductFoundByAdvanced.GetBoolean(); }
            set { m_ProductFoundByAdvanced.Value = value; }
        }

        public bool ProductByItensChaveAcesso { 
            get { return m_ProductByItensChaveAcesso.GetBoolean(); }
            set { m_ProductByItensChaveAcesso.Value = value; }
        }

        /// <summary>
        /// PreencherTagCte and TagCte live in different fields. Setting the flag neither fills nor
        /// clears the string, and the string keeps its value whether the flag is on or off.
        /// </summary>
        public bool PreencherTagCte { 
            get { return m_PreencherTagCte.GetBoolean(); }
            set { m_PreencherTagCte.Value = value; }
        }

        /// <summary>
        /// Returns whatever GetString produces from the stored value. The setter accepts null or
        /// empty text without complaint.
        /// </summary>
        public string TagCte { 
            get { return m_TagCte.GetString(); }
            set { m_TagCte.Value = value; }
        }

        public bool GerarInformacoesDocReferenciado {
            get { return m_GerarInformacoesDocReferenciado.GetBoolean(); }
            set { m_GerarInformacoesDocReferenciado.Value = value; }
        }

        public bool GerarDespesasFrete {
            get { return m_GerarDespesasFrete.GetBoolean(); }
            set { m_GerarDespesasFrete.Value = value; }
        }

        /// <summary>
        /// This flag is independent of the ModelosHabilitados and ModelosFiscais lists below.
        /// Changing it does not add to or remove from either list.
        /// </summary>
        public bool Modelo57 { 
            get { return m_Modelo57.GetBoolean(); }
            set { m_Modelo57.Value = value; }
        }


        /// <summary>
        /// These collections are ordinary auto-properties holding references on the instance. They
        /// do not go through an m_ field, so reading one returns exactly the list last assigned,
        /// and changing them has no effect on the field-backed values.
        /// </summary>
        public List<TaxReceiptSetting> TaxSettings { get; set; }
        public List<ReceiptSettingCfop> Cfops { get; set; }
        public List<ModeloDocumentoDfe> ModelosHabilitados { get; set; }
        public List<ReceiptSettingUsage> Usages { get; set; }
        public List<ReceiptSettingProductFoundBy> ListsOfFoundBy { get; set; }
        public List<ReceiptSettingUserField> UserFields { get; set; }
        public List<ReceiptSettingModel> ModelosFiscais { get; set; }
        public List<ReceiptSettingModelCstXml> ModelosFiscaisParaCst { get; set; }
        /// <summary>
        /// This flag has the same getter and setter shape as the others, reading through
        /// GetBoolean.
        /// </summary>
        public bool CapturarAnexoExtensoesDesconhecidas { 
            get { return m_CapturarAnexoExtensoesDesconhecidas.GetBoolean(); }
            set { m_CapturarAnexoExtensoesDesconhecidas.Value = value; }
        }

        /// <summary>
        /// Whether to use the purchase order's installments and the fallback for installments that
        /// differ from the XML are two separate fields. Both can be set, and their precedence is
        /// decided by the code that reads them.
        /// </summary>
        public bool UsarParcelasDoPedidoDeCompra {
            get { return m_UsarParcelasDoPedidoDeCompra.GetBoolean(); }
            set { m_UsarParcelasDoPedidoDeCompra.Value = value; }
        }

        public bool QuandoParcelasDiferenteDoXmlUsarPedidoDeCompra {
            get { return m_QuandoParcelasDiferenteDoXmlUsarPedidoDeCompra.GetBoolean(); }
            set { m_QuandoParcelasDiferenteDoXmlUsarPedidoDeCompra.Value = value; }
        }

        /// <summary>
        /// This int field is the single storage behind the enum view that follows.
        /// </summary>
        public int MaisDeUmPedidoDeCompraUsarId {
            get { return m_MaisDeUmPedidoDeCompraUsarId.GetInt32(); }
            set { m_MaisDeUmPedidoDeCompraUsarId.Value = value; }
        }
        /// <summary>
        /// The getter casts the stored int to the enum, and the setter casts back and writes
        /// through MaisDeUmPedidoDeCompraUsarId, so both views share one field. The cast never
        /// fails: a stored 7 with no matching member comes back as an enum value of 7 that matches
        /// no named case.
        /// </summary>
        public MaisDeUmPedidoDeCompraUsarEnum MaisDeUmPedidoDeCompraUsarEnum {
            get { return (MaisDeUmPedidoDeCompraUsarEnum)MaisDeUmPedidoDeCompraUsarId; }
            set { MaisDeUmPedidoDeCompraUsarId = (int)value; }
        }

        /// <summary>
        /// The NFS-e input settings, and the output settings starting at DocNfseOutputEnabled, form
        /// two parallel groups. Each group has its own enable flag, folder path, document type,
        /// warehouse, usage and draft flag, all in separate fields.
        /// </summary>
        public bool DocNfseInputEnabled { get => m_DocNfseInputEnabled.GetBoolean(); set => m_DocNfseInputEnabled.Value = value; }
        public string FolderXmlNfsePathEntry { get => m_FolderXmlNfsePathEntry.GetString(); set => m_FolderXmlNfsePathEntry.Value = value; }
        public int DocInputDocTypeNfseId { get => m_DocInputDocTypeNfseId.GetInt32(); set => m_DocInputDocTypeNfseId.Value = value; }
        /// <summary>
        /// Despite the Id suffix this value is a string read with GetString. The neighbouring
        /// document-type and usage ids are ints.
        /// </summary>
        public string DocInputWhsCodeNfseId { get => m_DocInputWhsCodeNfseId.GetString(); set => m_DocInputWhsCodeNfseId.Value = value; }
        public int DocInputUsageNfseId { get => m_DocInputUsageNfseId.GetInt32(); set => m_DocInputUsageNfseId.Value = value; }
        /// <summary>
        /// The input and output draft flags read through GetBool, while the enable flags beside
        /// them use GetBoolean.
        /// </summary>
        public bool DocInputDocDraftNfse { get => m_DocInputDocDraftNfse.GetBool(); set => m_DocInputDocDraftNfse.Value = value; }
        public bool DocNfseOutputEnabled { get => m_DocNfseOutputEnabled.GetBoolean(); set => m_DocNfseOutputEnabled.Value = value; }
        public string FolderXmlNfsePathOutPut { get => m_FolderXmlNfsePathOutPut.GetString(); set => m_FolderXmlNfsePathOutPut.Value = value; }
        public int DocOutputDocTypeNfseId { get => m_DocOutputDocTypeNfseId.GetInt32(); set => m_DocOutputDocTypeNfseId.Value = value; }
        public string DocOutputWhsCodeNfseId { get => m_DocOutputWhsCodeNfseId.GetString(); set => m_DocOutputWhsCodeNfseId.Value = value; }
        public int DocOutputUsageIdNfseId { get => m_DocOutputUsageIdNfseId.GetInt32(); set => m_DocOutputUsageIdNfseId.Value = value; }
        public bool DocOutputDocDraftNfse { get => m_DocOutputDocDraftNfse.GetBool(); set => m_DocOutputDocDraftNfse.Value = value; }
        /// <summary>
        /// These folder switches are separate fields from DocNfseInputEnabled and
        /// DocNfseOutputEnabled, so the two kinds of switch can hold different values at the same
        /// time.
        /// </summary>
        public bool FolderNfseInputEnabled { get => m_FolderNfseInputEnabled.GetBool(); set => m_FolderNfseInputEnabled.Value = value; }
        public bool FolderNfseOutputEnabled { get => m_FolderNfseOutputEnabled.GetBool(); set => m_FolderNfseOutputEnabled.Value = value; }
        /// <summary>
        /// This flag is stored like any other flag. No amount is computed in this property.
        /// </summary>
        public bool ConsiderarValorTagVLiq { get => m_ConsiderarValorTagVLiq.GetBool(); set => m_ConsiderarValorTagVLiq.Value = value; }
        public bool ItemUpdateCodProdAnvisa {
            get { return m_ItemUpdateCodProdAnvisa.GetBoolean(); }
            set { m_ItemUpdateCodProdAnvisa.Value = value; }
        }
        public bool BindPurchaseOrderByInternalNum {
            get { return m_BindPurchaseOrderByInternalNum.GetBool(); }
            set { m_BindPurchaseOrderByInternalNum.Value = value; }
        }
        public bool NaoAtribuirUnidadeMedidaXML {
            get { return m_NaoAtribuirUnidadeMedidaXML.GetBool(); }
            set { m_NaoAtribuirUnidadeMedidaXML.Value = value; }
        }
        /// <summary>
        /// Read with GetDateTime and written as the DateTime passed in. No time-zone or kind
        /// conversion happens inside this property.
        /// </summary>
        public DateTime DateLastDownload {
            get { return m_DateLastDownload.GetDateTime(); }
            set { m_DateLastDownload.Value = value; }
        }
        public bool BindPurchaseOrderByDocLine {
            get { return m_BindPurchaseOrderByDocLine.GetBool(); }
            set { m_BindPurchaseOrderByDocLine.Value = value; }
        }
        /// <summary>
        /// The XML attachment flag here and the PDF attachment flag further down are separate
        /// fields, so either one can be on alone.
        /// </summary>
        public bool AttachAuthorizedXml { get => m_AttachAuthorizedXml.GetBool(); set => m_AttachAuthorizedXml.Value = value; }

        #region Sefaz
        public bool DocDraftService {
            get => m_DocDraftService.GetBool(); set => m_DocDraftService.Value = value; 
        }
        /// <summary>
        /// The Sefaz group holds one set of NF-e settings and one set of CT-e settings. Each set
        /// has an enable flag, an environment, a version, an NSU code, an inclusion flag, an
        /// archive flag and an archive folder. Only the NF-e set also has CienciaAposConsultaNsu.
        /// </summary>
        public bool SefazEnabled {
            get => m_SefazEnabled.GetBool(); set => m_SefazEnabled.Value = value;
        }
        /// <summary>
        /// The environment and version are stored as raw ints. They have no enum view, so any int
        /// is accepted and returned.
        /// </summary>
        public int AmbienteDfeSefaz {
            get => m_AmbienteDfeSefaz.GetInt32(); set => m_AmbienteDfeSefaz.Value = value;
        }
        public int VersaoDfeSefaz {
            get => m_VersaoDfeSefaz.GetInt32(); set => m_VersaoDfeSefaz.Value = value;
        }
        /// <summary>
        /// The NSU is held as a string, so no numeric parsing or comparison happens here. Ordering
        /// or incrementing NSU values is up to the caller.
        /// </summary>
        public string CodigoNsu {
            get => m_CodigoNsu.GetString(); set => m_CodigoNsu.Value = value;
        }
        public bool IncluirDocAposCiencia {
            get => m_IncluirDocAposCiencia.GetBool(); set => m_IncluirDocAposCiencia.Value = value;
        }
        /// <summary>
        /// This flag is separate from IncluirDocAposCiencia, and the two can be combined freely.
        /// </summary>
        public bool CienciaAposConsultaNsu {
            get => m_CienciaAposConsultaNsu.GetBool(); set => m_CienciaAposConsultaNsu.Value = value;
        }
        public bool ArquivarXmlNsu {
            get => m_ArquivarXmlNsu.GetBool(); set => m_ArquivarXmlNsu.Value = value;
        }
        /// <summary>
        /// The archive folder is stored independently of ArquivarXmlNsu. Turning archiving off
        /// leaves the path in place.
        /// </summary>
        public string ArquivoXmlNsuPath {
            get => m_ArquivoXmlNsuPath.GetString(); set => m_ArquivoXmlNsuPath.Value = value;
        }
        public bool SefazCteEnabled {
            get => m_SefazCteEnabled.GetBool(); set => m_SefazCteEnabled.Value = value;
        }
        public int AmbienteCteDaSefaz {
            get => m_AmbienteCteDaSefaz.GetInt32(); set => m_AmbienteCteDaSefaz.Value = value;
        }
        public int VersaoCteDfeSefaz {
            get => m_VersaoCteDfeSefaz.GetInt32(); set => m_VersaoCteDfeSefaz.Value = value;
        }
        /// <summary>
        /// This is the CT-e counterpart of CodigoNsu, kept in its own field, so NF-e and CT-e
        /// queries do not share one NSU value.
        /// </summary>
        public string CodigoNsuCte {
            get => m_CodigoNsuCte.GetString(); set => m_CodigoNsuCte.Value = value;
        }
        public bool IncluirDocAposDowloadCte {
            get => m_IncluirDocAposDowloadCte.GetBool(); set => m_IncluirDocAposDowloadCte.Value = value;
        }
        public bool ArquivarXmlNsuCte {
            get => m_ArquivarXmlNsuCte.GetBool(); set => m_ArquivarXmlNsuCte.Value = value;
        }
        public string ArquivoXmlNsuCtePath {
            get => m_ArquivoXmlNsuCtePath.GetString(); set => m_ArquivoXmlNsuCtePath.Value = value;
        }
        #endregion Sefaz
        /// <summary>
        /// The last-query timestamps for NF-e and CT-e sit outside the Sefaz region but follow the
        /// same split. Each has its own field and is read with GetDateTime.
        /// </summary>
        public DateTime UltimaConsultaNfePorNsu {
            get => m_UltimaConsultaNfePorNsu.GetDateTime(); set => m_UltimaConsultaNfePorNsu.Value = value;
        }
        public DateTime UltimaConsultaCtePorNsu {
            get => m_UltimaConsultaCtePorNsu.GetDateTime(); set => m_UltimaConsultaCtePorNsu.Value = value;
        }
        /// <summary>
        /// The two query-duration values are the only properties here read with GetInt64. Values
        /// beyond the int range therefore survive a round trip.
        /// </summary>
        public long TempoDeConsultaNfePorNsu {
            get => m_TempoDeConsultaNfePorNsu.GetInt64(); set => m_TempoDeConsultaNfePorNsu.Value = value;
        }
        public long TempoDeConsultaCtePorNsu {
            get => m_TempoDeConsultaCtePorNsu.GetInt64(); set => m_TempoDeConsultaCtePorNsu.Value = value;
        }
        /// <summary>
        /// Not assigning weights and filling weights automatically are separate flags. Both can be
        /// true, and nothing here decides which one wins.
        /// </summary>
        public bool NaoAtribuirPesoLiquidoEPesoBruto {
            get => m_NaoAtribuirPesoLiquidoEPesoBruto.GetBool(); set => m_NaoAtribuirPesoLiquidoEPesoBruto.Value = value;
        }
        public bool PreencherPesoBrutoLiquidoAutomatico {
            get => m_PreencherPesoBrutoLiquidoAutomatico.GetBool(); set => m_PreencherPesoBrutoLiquidoAutomatico.Value = value;
        }
        public bool ConsiderarDataDoDocumento {
            get => m_ConsiderarDataDoDocumento.GetBool(); set => m_ConsiderarDataDoDocumento.Value = value;
        }
        public bool FazerReteioDasParcelas {
            get => m_FazerReteioDasParcelas.GetBool(); set => m_FazerReteioDasParcelas.Value = value;
        }
        /// <summary>
        /// Including a document by CFOP and including it by product origin are independent switches
        /// stored in separate fields.
        /// </summary>
        public bool IncluirDocNoSapPorCfop {
            get => m_IncluirDocNoSapPorCfop.GetBool(); set => m_IncluirDocNoSapPorCfop.Value = value;
        }
        public bool IncluirDocNoSapPorOrigemProd {
            get => m_IncluirDocNoSapPorOrigemProd.GetBool(); set => m_IncluirDocNoSapPorOrigemProd.Value = value;
        }
        public bool IdentificarEnderecoPnPorIe {
            get => m_IdentificarEnderecoPnPorIe.GetBool(); set => m_IdentificarEnderecoPnPorIe.Value = value;
        }
        public bool NaoProcurarProdutoInativo {
            get => m_NaoProcurarProdutoInativo.GetBool(); set => m_NaoProcurarProdutoInativo.Value = value;
        }
        /// <summary>
        /// Validating the base document and validating its address or IE are separate flags. Either
        /// can be enabled without the other.
        /// </summary>
        public bool ValidarDocumentoBase {
            get => m_ValidarDocumentoBase.GetBool(); set => m_ValidarDocumentoBase.Value = value;
        }
        public bool ValidarEndIeDocBase {
            get => m_ValidarEndIeDocBase.GetBool(); set => m_ValidarEndIeDocBase.Value = value;
        }
        public bool IncluirCodTransportadora {
            get => m_IncluirCodTransportadora.GetBool(); set => m_IncluirCodTransportadora.Value = value;
        }
        public bool ValidarIeDoPn {
            get => m_ValidarIeDoPn.GetBool(); set => m_ValidarIeDoPn.Value = value;
        }
        public bool AtribuirAdiantamentoVinculado {
            get => m_AtribuirAdiantamentoVinculado.GetBool(); set => m_AtribuirAdiantamentoVinculado.Value = value;
        }
        public bool PermitirAlterarItem {
            get => m_PermitirAlterarItem.GetBool(); set => m_PermitirAlterarItem.Value = value;
        }
        public bool ConsiderarTodosCamposUsuarioSapB1 {
            get => m_ConsiderarTodosCamposUsuarioSapB1.GetBool(); set => m_ConsiderarTodosCamposUsuarioSapB1.Value = value;
        }
        /// <summary>
        /// This int field is the single storage behind ProvedorDeEmailIdEnum.
        /// </summary>
        public int ProvedorDeEmailId {
            get => m_ProvedorDeEmailId.GetInt32(); set => m_ProvedorDeEmailId.Value = value;
        }
        /// <summary>
        /// The getter is a plain cast. The setter converts through the To&lt;int&gt; extension
        /// instead of a cast, then stores through ProvedorDeEmailId, so both properties read and
        /// write one field.
        /// </summary>
        public ProvedorDeEmailEnum ProvedorDeEmailIdEnum { get => (ProvedorDeEmailEnum)ProvedorDeEmailId; set => ProvedorDeEmailId = value.To<int>(); }
        /// <summary>
        /// The email client, secret, tenant and refresh-token values are stored as plain strings
        /// through GetString and Value, like every other setting. Nothing in these properties
        /// transforms them on read or write.
        /// </summary>
        public string ClientIdEmail {
            get => m_ClientIdEmail.GetString(); set => m_ClientIdEmail.Value = value;
        }
        public string SecretIdEmail {
            get => m_SecretIdEmail.GetString(); set => m_SecretIdEmail.Value = value;
        }
        public string TenantIdEmail {
            get => m_TenantIdEmail.GetString(); set => m_TenantIdEmail.Value = value;
        }
        public string RefreshTokenEmailTk {
            get => m_RefreshTokenEmailTk.GetString(); set => m_RefreshTokenEmailTk.Value = value;
        }
        public bool ValidExistDocPorCfop {
            get => m_ValidExistDocPorCfop.GetBool(); set => m_ValidExistDocPorCfop.Value = value;
        }
        /// <summary>
        /// This property has the same GetBoolean-and-Value shape as the flags above it.
        /// </summary>
        public bool FolderOnlyTaxIdEqualEntity { get => m_FolderOnlyTaxIdEqualEntity.GetBoolean(); set => m_FolderOnlyTaxIdEqualEntity.Value = value; }
        /// <summary>
        /// The setter stores the int as given. A zero or negative number of minutes is not rejected
        /// here.
        /// </summary>
        public int WaitingMinutesTryToCaptureFile {
            get => m_WaitingMinutesTryToCaptureFile.GetInt32(); set => m_WaitingMinutesTryToCaptureFile.Value = value;
        }
        /// <summary>
        /// The flag and the journal text in ObservacoesDoDiario are separate fields. Clearing the
        /// flag keeps the text.
        /// </summary>
        public bool InformarObservacoesDoDiario {
            get => m_InformarObservacoesDoDiario.GetBoolean(); set => m_InformarObservacoesDoDiario.Value = value;
        }
        public string ObservacoesDoDiario {
            get => m_ObservacoesDoDiario.GetString(); set => m_ObservacoesDoDiario.Value = value;
        }
        /// <summary>
        /// The PDF archive flag and its folder mirror the XML pair ArquivarXmlNsu and
        /// ArquivoXmlNsuPath, each in its own field.
        /// </summary>
        public bool ArquivarPdfNsu {
            get => m_ArquivarPdfNsu.GetBool(); set => m_ArquivarPdfNsu.Value = value;
        }
        public string ArquivoPdfNsuPath {
            get => m_ArquivoPdfNsuPath.GetString(); set => m_ArquivoPdfNsuPath.Value = value;
        }
        public bool AttachAuthorizedPdf {
            get => m_AttachAuthorizedPdf.GetBool(); set => m_AttachAuthorizedPdf.Value = value;
        }
        public bool NaoEnviarObservacoesFiscais {
            get => m_NaoEnviarObservacoesFiscais.GetBool(); set => m_NaoEnviarObservacoesFiscais.Value = value;
        }
        public bool PermitirQuantidadeDoXmlMaiorQueDoPedido {
            get => m_PermitirQuantidadeDoXmlMaiorQueDoPedido.GetBool(); set => m_PermitirQuantidadeDoXmlMaiorQueDoPedido.Value = value;
        }
        public bool PermitirAlterarQtDeParcelas {
            get => m_PermitirAlterarQtDeParcelas.GetBool(); set => m_PermitirAlterarQtDeParcelas.Value = value;
        }
        /// <summary>
        /// The NF-e and CT-e cancellation flags are stored separately, so each document kind can be
        /// switched on its own.
        /// </summary>
        public bool DeveCanelarNfeNoSapViaEventoSefaz {
            get => m_DeveCanelarNfeNoSapViaEventoSefaz.GetBool(); set => m_DeveCanelarNfeNoSapViaEventoSefaz.Value = value;
        }
        public bool DeveCanelarCteNoSapViaEventoSefaz {
            get => m_DeveCanelarCteNoSapViaEventoSefaz.GetBool(); set => m_DeveCanelarCteNoSapViaEventoSefaz.Value = value;
        }
        public bool CalcularQuantidadeDoLote {
            get => m_CalcularQuantidadeDoLote.GetBool(); set => m_CalcularQuantidadeDoLote.Value = value;
        }
        /// <summary>
        /// Saving XML from the REST API and the folder in CaminhoDoXmlApiRest are independent
        /// fields. The path is kept even when saving is off.
        /// </summary>
        public bool SalvarXmlApiRest {
            get => m_SalvarXmlApiRest.GetBool(); set => m_SalvarXmlApiRest.Value = value;
        }
        public string CaminhoDoXmlApiRest {
            get => m_CaminhoDoXmlApiRest.GetString(); set => m_CaminhoDoXmlApiRest.Value = value;
        }
        public bool HabilitarModeloFiscal {
            get => m_HabilitarModeloFiscal.GetBool(); set => m_HabilitarModeloFiscal.Value = value;
        }
        /// <summary>
        /// This flag covers documents received through the API and is separate from
        /// IncluirNoSapAposIntegracaoNfse further down.
        /// </summary>
        public bool IncluirNoSapAposRecebimentoApi {
            get => m_IncluirNoSapAposRecebimentoApi.GetBool(); set => m_IncluirNoSapAposRecebimentoApi.Value = value;
        }
        public bool EnviarObservacoesParaComments {
            get => m_EnviarObservacoesParaComments.GetBool(); set => m_EnviarObservacoesParaComments.Value = value;
        }
        /// <summary>
        /// The NF-e order search by total and partner code is a separate field from the two NFS-e
        /// search flags near the end.
        /// </summary>
        public bool ProcurarPedidoPorTotalECodigoPn {
            get => m_ProcurarPedidoPorTotalECodigoPn.GetBool(); set => m_ProcurarPedidoPorTotalECodigoPn.Value = value;
        }
        public bool ProductByBarCodeTrib {
            get => m_ProductByBarCodeTrib.GetBool(); set => m_ProductByBarCodeTrib.Value = value;
        }
        public bool FecharPedidoComDespesa {
            get => m_FecharPedidoComDespesa.GetBool(); set => m_FecharPedidoComDespesa.Value = value;
        }
        public bool InformarLogDfe {
            get => m_InformarLogDfe.GetBool(); set => m_InformarLogDfe.Value = value;
        }
        public bool AtualizarEntidadePorDocBase {
            get => m_AtualizarEntidadePorDocBase.GetBool(); set => m_AtualizarEntidadePorDocBase.Value = value;
        }
        public bool ConsiderarCstIcmsDoXml {
            get => m_ConsiderarCstIcmsDoXml.GetBool(); set => m_ConsiderarCstIcmsDoXml.Value = value;
        }
        /// <summary>
        /// The NFTS enable flag and TokenNfts are stored separately. The token stays in place when
        /// the flag is off.
        /// </summary>
        public bool HabilitarNfts {
            get => m_HabilitarNfts.GetBool(); set => m_HabilitarNfts.Value = value;
        }
        public string TokenNfts {
            get => m_TokenNfts.GetString(); set => m_TokenNfts.Value = value;
        }
        /// <summary>
        /// Obtaining NFS-e XML from the API, saving it, and the save folder are three independent
        /// fields.
        /// </summary>
        public bool ObterXmlNfseApi {
            get => m_ObterXmlNfseApi.GetBool(); set => m_ObterXmlNfseApi.Value = value;
        }
        public bool SalvarXmlNfseApi {
            get => m_SalvarXmlNfseApi.GetBool(); set => m_SalvarXmlNfseApi.Value = value;
        }
        public string CaminhoXmlNfseApi {
            get => m_CaminhoXmlNfseApi.GetString(); set => m_CaminhoXmlNfseApi.Value = value;
        }
        /// <summary>
        /// This property is read with GetDateTime like the other timestamps, and it has its own
        /// field apart from the NF-e and CT-e query times.
        /// </summary>
        public DateTime UltimaIntegracaoNfst {
            get => m_UltimaIntegracaoNfst.GetDateTime(); set => m_UltimaIntegracaoNfst.Value = value;
        }
        public bool IncluirNoSapAposIntegracaoNfse {
            get => m_IncluirNoSapAposIntegracaoNfse.GetBool(); set => m_IncluirNoSapAposIntegracaoNfse.Value = value;
        }
        /// <summary>
        /// Saving the zip file and the folder in DiretorioArquivoZip are separate fields. The
        /// folder is kept when saving is off.
        /// </summary>
        public bool SalvarArquivoZip {
            get => m_SalvarArquivoZip.GetBool(); set => m_SalvarArquivoZip.Value = value;
        }
        public string DiretorioArquivoZip {
            get => m_DiretorioArquivoZip.GetString(); set => m_DiretorioArquivoZip.Value = value;
        }
        /// <summary>
        /// The last-document dates for NF-e and CT-e have their own fields, distinct from the
        /// last-query timestamps above.
        /// </summary>
        public DateTime DataDoUltimoDocNfe {
            get => m_DataDoUltimoDocNfe.GetDateTime(); set => m_DataDoUltimoDocNfe.Value = value;
        }
        public DateTime DataDoUltimoDocCte {
            get => m_DataDoUltimoDocCte.GetDateTime(); set => m_DataDoUltimoDocCte.Value = value;
        }
        /// <summary>
        /// The NFS-e document-date flag is a separate field from ConsiderarDataDoDocumento.
        /// </summary>
        public bool ConsiderarDataDoDocumentoNfse {
            get => m_ConsiderarDataDoDocumentoNfse.GetBoolean(); set => m_ConsiderarDataDoDocumentoNfse.Value = value;
        }
        public bool ProcurarPedidoNfsePorTotalECodigoPn {
            get => m_ProcurarPedidoNfsePorTotalECodigoPn.GetBoolean(); set => m_ProcurarPedidoNfsePorTotalECodigoPn.Value = value;
        }
        /// <summary>
        /// The two NFS-e order-search flags are independent, so both searches can be enabled
        /// together.
        /// </summary>
        public bool ProcurarPedidoNfsePorPnItemEValorLinha {
            get => m_ProcurarPedidoNfsePorPnItemEValorLinha.GetBoolean(); set => m_ProcurarPedidoNfsePorPnItemEValorLinha.Value = value;
        }
        /// <summary>
        /// The setter stores the int as given. Zero or a negative maximum is accepted by this
        /// property.
        /// </summary>
        public int MaxRegistroEmail {
            get => m_MaxRegistroEmail.GetInt32(); set => m_MaxRegistroEmail.Value = value;
        }
        /// <summary>
        /// This raw int field is also exposed as TipoEndEnum further down, and both properties read
        /// and write this same field.
        /// </summary>
        public int TipoEnd {
            get => m_TipoEnd.GetInt32(); set => m_TipoEnd.Value = value;
        }
        public bool ConsiderarUmComercialDoXmlNaNota {
            get => m_ConsiderarUmComercialDoXmlNaNota.GetBool(); set => m_ConsiderarUmComercialDoXmlNaNota.Value = value;
        }
        public bool ConsiderarDescricaoDoItemDoXmlNaNota {
            get => m_ConsiderarDescricaoDoItemDoXmlNaNota.GetBool(); set => m_ConsiderarDescricaoDoItemDoXmlNaNota.Value = value;
        }
        /// <summary>
        /// The NFC-e customer is a string, and ValidarClienteNfce is stored separately from it.
        /// </summary>
        public string ClienteNfce {
            get => m_ClienteNfce.GetString(); set => m_ClienteNfce.Value = value;
        }
        public bool ValidarClienteNfce {
            get => m_ValidarClienteNfce.GetBool(); set => m_ValidarClienteNfce.Value = value;
        }
        /// <summary>
        /// The getter casts TipoEnd to the enum and the setter casts back through TipoEnd. An int
        /// with no matching member still casts and comes back unnamed.
        /// </summary>
        public TipoEnderecoEnum TipoEndEnum { get => (TipoEnderecoEnum)TipoEnd; set => TipoEnd = (int)value; }
        public bool ConsiderarDtLancRecebimento {
            get => m_ConsiderarDtLancRecebimento.GetBool(); set => m_ConsiderarDtLancRecebimento.Value = value;
        }
        public bool ValidarCodigoNcm {
            get => m_ValidarCodigoNcm.GetBool(); set => m_ValidarCodigoNcm.Value = value;
        }
        public bool CadastrarPnXmlAutomatico {
            get => m_CadastrarPnXmlAutomatico.GetBool(); set => m_CadastrarPnXmlAutomatico.Value = value;
        }
        /// <summary>
        /// The delivery and billing address values are plain strings. Neither is checked against
        /// the other or against TipoEnd here.
        /// </summary>
        public string EnderecoEntregaPN {
            get => m_EnderecoEntregaPN.GetString(); set => m_EnderecoEntregaPN.Value = value;
        }
        public string EnderecoCobrancaPN {
            get => m_EnderecoCobrancaPN.GetString(); set => m_EnderecoCobrancaPN.Value = value;
        }
        /// <summary>
        /// The customer series and the supplier series are independent strings. Each is read with
        /// GetString.
        /// </summary>
        public string SerieDoCliente {
            get => m_SerieDoCliente.GetString(); set => m_SerieDoCliente.Value = value;
        }
        public string SerieDoFornecedor {
            get => m_SerieDoFornecedor.GetString(); set => m_SerieDoFornecedor.Value = value;
        }
        public bool ListarTodosOsPedidosDaBaseLogada {
            get => m_ListarTodosOsPedidosDaBaseLogada.GetBool(); set => m_ListarTodosOsPedidosDaBaseLogada.Value = value;
        }
        public bool NaoVincularMaiDeUmEsbocoNoPedido {
            get => m_NaoVincularMaiDeUmEsbocoNoPedido.GetBool(); set => m_NaoVincularMaiDeUmEsbocoNoPedido.Value = value;
        }
        /// <summary>
        /// The sales-order installment pair mirrors the purchase-order pair above, with the same
        /// two separate fields and no precedence defined in these properties.
        /// </summary>
        public bool UsarParcelasDoPedidoDeVenda {
            get => m_UsarParcelasDoPedidoDeVenda.GetBoolean(); set => m_UsarParcelasDoPedidoDeVenda.Value = value;
        }

        public bool QuandoParcelasDiferenteDoXmlUsarPedidoDeVenda {
            get => m_QuandoParcelasDiferenteDoXmlUsarPedidoDeVenda.GetBoolean(); set => m_QuandoParcelasDiferenteDoXmlUsarPedidoDeVenda.Value = value;
        }
        #endregion
    }
}
