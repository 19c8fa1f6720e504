/*
 * Maps a document record from a JSON payload onto nested classes through Json.NET property names.
 * It also supplies in-memory implementations of the NFS-e item and document interfaces. Documento
 * is the root, and holds steps, partners, additional data, service taxes and purchase orders as
 * child objects or lists. XmlNfseFromJson gets its values through property setters. Its
 * constructor fixes the root tag and an empty item array, IsValidXml accepts it only with a key, a
 * number and a positive total, and ObterXml returns whatever XML text was stored.
 */
namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Tipos
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using InvoiceOne.DI.Importers.Xmls;
    using InvoiceOne.DI.Importers.Xmls.NFSe;

    /// <summary>
    /// Root of the JSON document. Json.NET leaves any property whose key is absent at its default,
    /// so every nullable field may be null. Steps, Partners and the other lists are not created up
    /// front, so callers must check them before iterating.
    /// </summary>
    public class Documento
    {
        [Newtonsoft.Json.JsonProperty("active")]
        public bool? Active { get; set; }

        /// <summary>
        /// Nullable so that a JSON null or a missing key gives null instead of a conversion error,
        /// which a plain DateTime would raise on null; a present string is parsed as a date.
        /// </summary>
        [JsonProperty("inactivation_date")]
        public DateTime? InactivationDate { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        [JsonProperty("created_by_name")]
        public string CreatedByName { get; set; }

        [JsonProperty("created_by_email")]
        public string CreatedByEmail { get; set; }

        [JsonProperty("updated_by_name")]
        public string UpdatedByName { get; set; }

        [JsonProperty("updated_by_email")]
        public string UpdatedByEmail { get; set; }

        [JsonProperty("tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("emission_date")]
        public DateTime? EmissionDate { get; set; }

        [JsonProperty("commercial_name_sender")]
        public string CommercialNameSender { get; set; }

        [JsonProperty("fiscal_id_number_sender")]
        public string FiscalIdNumberSender { get; set; }

        [JsonProperty("commercial_name_recipient")]
        public string CommercialNameRecipient { get; set; }

        [JsonProperty("fiscal_id_number_recipient")]
        public string FiscalIdNumberRecipient { get; set; }

        [JsonProperty("status")]
        public int? Status { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Amounts are kept as text, and Json.NET fills a string property from either a JSON string
        /// or a number. Any conversion to decimal, with its format and culture rules, happens
        /// wherever the value is read. The same holds for NetValue, DiscountValue and the TaxesNfse
        /// amounts.
        /// </summary>
        [JsonProperty("gross_value")]
        public string GrossValue { get; set; }

        [JsonProperty("net_value")]
        public string NetValue { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("document_type")]
        public string DocumentType { get; set; }

        [JsonProperty("read")]
        public bool? Read { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever the key holds: a primitive becomes its CLR
        /// value (string, long, double or bool), an object or array becomes a JObject or JArray,
        /// and null stays null. The other object-typed members here behave the same way.
        /// </summary>
        [JsonProperty("access_key")]
        public object AccessKey { get; set; }

        [JsonProperty("url_pdf")]
        public string UrlPdf { get; set; }

        [JsonProperty("url_xml")]
        public object UrlXml { get; set; }

        [JsonProperty("url_csv")]
        public object UrlCsv { get; set; }

        [JsonProperty("invoice_category_id")]
        public object InvoiceCategoryId { get; set; }

        [JsonProperty("xml_completed")]
        public bool? XmlCompleted { get; set; }

        [JsonProperty("operation_science")]
        public bool? OperationScience { get; set; }

        [JsonProperty("ignorance_operation")]
        public bool? IgnoranceOperation { get; set; }

        [JsonProperty("operation_not_performed")]
        public bool? OperationNotPerformed { get; set; }

        [JsonProperty("operation_confirmation")]
        public bool? OperationConfirmation { get; set; }

        [JsonProperty("process")]
        public bool? Process { get; set; }

        [JsonProperty("last_execution")]
        public object LastExecution { get; set; }

        [JsonProperty("discount_value")]
        public string DiscountValue { get; set; }

        [JsonProperty("source")]
        public object Source { get; set; }

        [JsonProperty("reason")]
        public object Reason { get; set; }

        [JsonProperty("key_nfse_national")]
        public object KeyNfseNational { get; set; }

        [JsonProperty("invoice_number_nf3e")]
        public object InvoiceNumberNf3e { get; set; }

        [JsonProperty("series")]
        public object Series { get; set; }

        /// <summary>
        /// List order follows the JSON array; each step carries its own Sequential number, and
        /// nothing here sorts by it.
        /// </summary>
        [JsonProperty("steps")]
        public List<Step> Steps { get; set; }

        /// <summary>
        /// The element type is object, so each entry is kept as a raw JSON token rather than a
        /// typed class; the same applies to Attachments and Events.
        /// </summary>
        [JsonProperty("payments")]
        public List<object> Payments { get; set; }

        [JsonProperty("attachments")]
        public List<object> Attachments { get; set; }

        /// <summary>
        /// Each entry links the document to a partner through PartnerId and PartnerType and repeats
        /// its parent's DocumentId.
        /// </summary>
        [JsonProperty("partners")]
        public List<PartnerXML> Partners { get; set; }

        [JsonProperty("additional_information")]
        public AdditionalInformation AdditionalInformation { get; set; }

        [JsonProperty("taxes_nfse")]
        public TaxesNfse TaxesNfse { get; set; }

        [JsonProperty("events")]
        public List<object> Events { get; set; }

        /// <summary>
        /// May be null or empty; each entry pairs an order number with an order item, both as text.
        /// </summary>
        [JsonProperty("purchase_orders")]
        public List<PurchaseOrders> PurchaseOrders { get; set; }
    }

    public class PartnerXML
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("document_id")]
        public string DocumentId { get; set; }

        [JsonProperty("partner_type")]
        public string PartnerType { get; set; }

        [JsonProperty("partner_id")]
        public string PartnerId { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

    }

    /// <summary>
    /// One step of a document; Completed, Sequential and Status are nullable, so a missing field
    /// reads as null rather than false or zero.
    /// </summary>
    public class Step
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("document_id")]
        public string DocumentId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("execution_date")]
        public DateTime? ExecutionDate { get; set; }

        [JsonProperty("completed")]
        public bool? Completed { get; set; }

        [JsonProperty("sequential")]
        public int? Sequential { get; set; }

        [JsonProperty("status")]
        public int? Status { get; set; }

        [JsonProperty("description")]
        public object Description { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }
    }

    /// <summary>
    /// Secondary attributes of a document, received as a single nested object; most members are
    /// object-typed and stay as raw tokens until a reader converts them.
    /// </summary>
    public class AdditionalInformation
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("document_id")]
        public string DocumentId { get; set; }

        [JsonProperty("national_simple")]
        public bool? NationalSimple { get; set; }

        [JsonProperty("cpom")]
        public object Cpom { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        [JsonProperty("series")]
        public object Series { get; set; }

        [JsonProperty("verification_code")]
        public string VerificationCode { get; set; }

        [JsonProperty("item_code_service")]
        public string ItemCodeService { get; set; }

        [JsonProperty("cnae_code")]
        public object CnaeCode { get; set; }

        [JsonProperty("observation")]
        public object Observation { get; set; }

        [JsonProperty("discrimination_service")]
        public object DiscriminationService { get; set; }

        [JsonProperty("additional_informations")]
        public object AdditionalInformations { get; set; }

        [JsonProperty("city_code_service_provision")]
        public string CityCodeServiceProvision { get; set; }

        [JsonProperty("uf_service_provision")]
        public string UfServiceProvision { get; set; }

        [JsonProperty("type_cte")]
        public object TypeCte { get; set; }

        [JsonProperty("type_service")]
        public object TypeService { get; set; }

        [JsonProperty("cfop")]
        public object Cfop { get; set; }

        [JsonProperty("service_authorization_protocol")]
        public object ServiceAuthorizationProtocol { get; set; }

        [JsonProperty("carry_document_type")]
        public object CarryDocumentType { get; set; }

        [JsonProperty("carry_document_key")]
        public object CarryDocumentKey { get; set; }

    }

    /// <summary>
    /// Tax amounts, each held as text for the reason given on GrossValue; a missing key leaves the
    /// value null, not zero.
    /// </summary>
    public class TaxesNfse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("document_id")]
        public string DocumentId { get; set; }

        [JsonProperty("value_deductions")]
        public string ValueDeductions { get; set; }

        [JsonProperty("pis_value")]
        public string PisValue { get; set; }

        [JsonProperty("cofins_value")]
        public string CofinsValue { get; set; }

        [JsonProperty("inss_value")]
        public string InssValue { get; set; }

        [JsonProperty("ir_value")]
        public string IrValue { get; set; }

        [JsonProperty("csll_value")]
        public string CsllValue { get; set; }

        [JsonProperty("base_calc_iss")]
        public string BaseCalcIss { get; set; }

        [JsonProperty("iss_rate")]
        public string IssRate { get; set; }

        [JsonProperty("iss_value")]
        public string IssValue { get; set; }

        [JsonProperty("iss_withheld_value")]
        public string IssWithheldValue { get; set; }

        [JsonProperty("discount_value")]
        public string DiscountValue { get; set; }

        [JsonProperty("other_retention_value")]
        public string OtherRetentionValue { get; set; }
    }

    public class PurchaseOrders
    {
        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }

        [JsonProperty("order_item")]
        public string OrderItem { get; set; }
    }

    public class XmlItem : IXmlItem
    {
        #region IXmlItem Members

        public string CodigoServico { get; set; }
        public string DescricaoServico { get; set; }
        public decimal QuantidadeUnidade { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal ValorDeducao { get; set; }
        public decimal ValorTributavel { get; set; }
        public decimal AliquotaServico { get; set; }
        public decimal ValorIssrf { get; set; }
        public string LocalPrestacaoServico { get; set; }
        public string SituacaoTributaria { get; set; }
        public string TributadoMunPrestador { get; set; }
        public string CodigoUnidade { get; set; }
        public bool ObterItemPeloCodAtividade { get; set; }

        /// <summary>
        /// Explicit implementation of the interface's int QuantidadeUnidade. It is a separate
        /// auto-property from the public decimal one above, so code holding an IXmlItem sees this
        /// value and code holding an XmlItem sees the decimal one. Setting one leaves the other
        /// unchanged. For example, after item.QuantidadeUnidade = 2.5m, reading
        /// ((IXmlItem)item).QuantidadeUnidade gives 0.
        /// </summary>
        int IXmlItem.QuantidadeUnidade { get; set; }

        #endregion
    }

    public class XmlNfseFromJson : IXmlNfse
    {

        /// <summary>
        /// RootTag has a private setter, so the value set here holds for the object's lifetime.
        /// Items starts as the cached empty array, so loops over it run zero times instead of
        /// throwing.
        /// </summary>
        public XmlNfseFromJson()
        {
            RootTag = "NFSe";

            Items = Array.Empty<IXmlItem>();
        }

        #region IXmlNfse Members
        public string ID { get; set; }
        public string RootTag { get; private set; }
        public string ChaveNfse { get; set; }
        public string ChaveDaIntegracao { get; set; }
        public string LinkPDF { get; set; }
        public string CpfCnpjPrestador { get; set; }
        public string SimplesNacionalPrestador { get; set; }
        public string IePrestador { get; set; }
        public string CidadePrestador { get; set; }
        public string XmlString { get; set; }
        public string NumeroNfse { get; set; }
        public string SerieNfse { get; set; }
        /// <summary>
        /// Non-nullable dates: DataDeVencimento and DataNfse stay at DateTime.MinValue unless a
        /// caller sets them.
        /// </summary>
        public DateTime DataDeVencimento { get; set; }
        public string SubStr { get; set; }
        public DateTime DataNfse { get; set; }
        public string HoraNfse { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorIr { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorContribuicaoSocial { get; set; }
        public decimal ValorRps { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorCsll { get; set; }
        public string Observacao { get; set; }
        public string LocalPrestacao { get; set; }
        public string CpfCnpjTomador { get; set; }
        public string IeTomador { get; set; }
        public string RazaoSocialTomador { get; set; }
        public string NomeFantasiaTomador { get; set; }
        public string SimplesNacionalTomador { get; set; }
        public string LogradouroTomador { get; set; }
        public string EmailTomador { get; set; }
        public string ComplementoTomador { get; set; }
        public string PontoReferenciaTomador { get; set; }
        public string BairroTomador { get; set; }
        public string CidadeTomador { get; set; }
        public string CepTomador { get; set; }
        public string DddComercialTomador { get; set; }
        public string TelefoneComercialTomador { get; set; }
        public string DddResidencialTomador { get; set; }
        public string TelefoneResidencialTomador { get; set; }
        public string DddFaxTomador { get; set; }
        public string FaxTomador { get; set; }
        public string InscricaoMunicipalPrestador { get; set; }
        public string RazaoSocialPrestador { get; set; }
        public string NomeFantasiaPrestador { get; set; }
        public string TelefonePrestador { get; set; }
        public string PaisPrestador { get; set; }
        public string UfPrestador { get; set; }
        public string CodigoIbgePrestador { get; set; }
        public string BairroPrestador { get; set; }
        public string CepPrestador { get; set; }
        public string ComplementoPrestador { get; set; }
        public string LougradoroNumeroTomador { get; set; }
        public string UfTomador { get; set; }
        public decimal ValorReembolsado { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, unlike the other string members apart from
        /// RootTag.
        /// </summary>
        public string TipoIdentificacaoTomador { get; set; } = string.Empty;

        /// <summary>
        /// Always NfSe, whatever the field values, and reachable only through an IXmlNfse reference
        /// because it is implemented explicitly.
        /// </summary>
        XmlTypeEnum IXmlNfse.XmlType => XmlTypeEnum.NfSe;

        public int BaseDocumento { get; set; }

        public IXmlItem[] Items { get; set; }
        /// <summary>
        /// Requires ChaveNfse and NumeroNfse to be non-null and non-empty, and ValorTotal to be
        /// above zero. For example, with key and number set, a ValorTotal of 0 returns false and
        /// 150.00 returns true. A negative total fails too, while a whitespace-only key counts as
        /// non-empty.
        /// </summary>
        public bool IsValidXml()
        {
            return !string.IsNullOrEmpty(ChaveNfse) && !string.IsNullOrEmpty(NumeroNfse) && ValorTotal > decimal.Zero;
        }

        public void Deserializer() { }

        /// <summary>
        /// Returns the stored XmlString, or an empty string when none was set, so callers never get
        /// null from it.
        /// </summary>
        public string ObterXml() => XmlString ?? string.Empty;

        #endregion

    }
}
