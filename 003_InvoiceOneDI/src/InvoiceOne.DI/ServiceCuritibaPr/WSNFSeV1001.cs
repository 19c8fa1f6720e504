/*
 * Maps the ConsultarNfse call onto XmlSerializer types. The caller fills a ConsultarNfseEnvio with
 * the provider, the issue period and the taker. ConsultarNfse sends it as a SOAP document and
 * returns the deserialized ConsultarNfseResposta. The reply can hold a ListaNfse of CompNfse items
 * and a ListaMensagemRetorno with the service's messages, and either one stays null when its
 * element is absent. Every type shares the Ns namespace, so element names and that constant must
 * match the service. Catch-all XmlAnyElement and XmlAnyAttribute members hold whatever the typed
 * members do not map, which lets a CompNfse be written back whole.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace InvoiceOne.DI.ServiceCuritibaPr
{
    // Cliente do web service de NFS-e de Curitiba (ISS Curitiba, ABRASF 1.00 sobre SOAP): a consulta das notas
    // de um período (ConsultarNfse). O ApiCuritibaPr define Url, certificado e timeout.
    [WebServiceBinding(Name = "WSNFSeV1001Soap", Namespace = WSNFSeV1001.Ns)]
    public class WSNFSeV1001 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves both as the prefix of the SOAPAction value and as the XML namespace of every
        /// request, response and data element, so changing it changes all of them at once.
        /// </summary>
        public const string Ns = "http://www.e-governeapps2.com.br/";

        /// <summary>
        /// Document/literal, wrapped: the body is a ConsultarNfse element holding one child named
        /// after the parameter, so renaming the parameter changes the element sent. The result is
        /// read from ConsultarNfseResult inside the response wrapper.
        /// </summary>
        [SoapDocumentMethod(Ns + "ConsultarNfse", RequestNamespace = Ns, ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseResult")]
        public ConsultarNfseResposta ConsultarNfse(ConsultarNfseEnvio ConsultarNfseEnvio)
        {
            // Invoke posts the request synchronously and puts the return value at index 0. A SOAP
            // fault comes back as a SoapException rather than as a response object.
            return (ConsultarNfseResposta)Invoke("ConsultarNfse", new object[] { ConsultarNfseEnvio })[0];
        }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class ConsultarNfseEnvio
    {
        /// <summary>
        /// None of these is marked IsNullable, so a member left null is omitted from the request
        /// instead of being sent empty.
        /// </summary>
        public tcIdentificacaoPrestador Prestador { get; set; }
        public tcPeriodoEmissao PeriodoEmissao { get; set; }
        public tcIdentificacaoTomador Tomador { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcIdentificacaoPrestador
    {
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcPeriodoEmissao
    {
        /// <summary>
        /// DataType date writes only the calendar day, so any time of day in DataInicial or
        /// DataFinal is dropped from the request.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DataInicial { get; set; }

        [XmlElement(DataType = "date")]
        public DateTime DataFinal { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcCpfCnpj
    {
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes members in the order they are declared, here and in every type below,
    /// so keep them in the service's element order when adding or moving one.
    /// </summary>
    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class ConsultarNfseResposta
    {
        public ConsultarNfseRespostaListaNfse ListaNfse { get; set; }

        /// <summary>
        /// The array is read from a ListaMensagemRetorno wrapper element whose children are
        /// MensagemRetorno elements.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)]
        public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class ConsultarNfseRespostaListaNfse
    {
        /// <summary>
        /// XmlElement on the array places the CompNfse elements directly under ListaNfse, one per
        /// item, with no extra wrapper.
        /// </summary>
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcMensagemRetorno
    {
        public string Codigo { get; set; }
        public string Mensagem { get; set; }
        public string Correcao { get; set; }
    }

    // As notas são guardadas inteiras (XmlAutorizado é este XML de novo): o que o código não lê é levado como está.
    [XmlType(Namespace = WSNFSeV1001.Ns)]
    [XmlRoot("CompNfse", Namespace = WSNFSeV1001.Ns)]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
        public tcCancelamentoNfse NfseCancelamento { get; set; }
        /// <summary>
        /// Catches the children of CompNfse other than Nfse and NfseCancelamento, so they are
        /// written back unchanged.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
        /// <summary>
        /// Keeps the attributes of the Nfse element when it is serialized again, since no typed
        /// member maps any attribute.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] Atributos { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcCancelamentoNfse
    {
        /// <summary>
        /// The cancellation is kept only as raw elements and attributes, and nothing in it is
        /// parsed into typed members.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Conteudo { get; set; }
        [XmlAnyAttribute]
        public XmlAttribute[] Atributos { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcInfNfse
    {
        /// <summary>
        /// Kept as text under the nonNegativeInteger type, so the digits round-trip exactly with no
        /// integer size limit.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
        /// <summary>
        /// Without a DataType this is read as a full xsd dateTime, unlike the date-only fields of
        /// the period.
        /// </summary>
        public DateTime DataEmissao { get; set; }
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// A named XmlAnyElement captures that one element as raw XML, matched by name and written
        /// back without interpretation. The same pattern repeats for the other unparsed fields here
        /// and in the types below.
        /// </summary>
        [XmlAnyElement("DataEmissaoRps", Namespace = WSNFSeV1001.Ns)]
        public XmlElement DataEmissaoRps { get; set; }
        [XmlAnyElement("NaturezaOperacao", Namespace = WSNFSeV1001.Ns)]
        public XmlElement NaturezaOperacao { get; set; }
        [XmlAnyElement("RegimeEspecialTributacao", Namespace = WSNFSeV1001.Ns)]
        public XmlElement RegimeEspecialTributacao { get; set; }
        [XmlAnyElement("OptanteSimplesNacional", Namespace = WSNFSeV1001.Ns)]
        public XmlElement OptanteSimplesNacional { get; set; }
        [XmlAnyElement("IncentivadorCultural", Namespace = WSNFSeV1001.Ns)]
        public XmlElement IncentivadorCultural { get; set; }
        [XmlAnyElement("Competencia", Namespace = WSNFSeV1001.Ns)]
        public XmlElement Competencia { get; set; }
        [XmlAnyElement("NfseSubstituida", Namespace = WSNFSeV1001.Ns)]
        public XmlElement NfseSubstituida { get; set; }
        [XmlAnyElement("OutrasInformacoes", Namespace = WSNFSeV1001.Ns)]
        public XmlElement OutrasInformacoes { get; set; }
        public tcDadosServico Servico { get; set; }
        [XmlAnyElement("ValorCredito", Namespace = WSNFSeV1001.Ns)]
        public XmlElement ValorCredito { get; set; }
        public tcDadosPrestador PrestadorServico { get; set; }
        public tcDadosTomador TomadorServico { get; set; }
        /// <summary>
        /// Receives any child left unmatched by the typed and named members above.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
        [XmlAnyAttribute]
        public XmlAttribute[] Atributos { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcIdentificacaoRps
    {
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Numero { get; set; }
        public string Serie { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcDadosServico
    {
        public tcValores Valores { get; set; }
        public string ItemListaServico { get; set; }
        [XmlAnyElement("CodigoCnae", Namespace = WSNFSeV1001.Ns)]
        public XmlElement CodigoCnae { get; set; }
        public string CodigoTributacaoMunicipio { get; set; }
        public string Discriminacao { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcValores
    {
        /// <summary>
        /// ValorServicos has no Specified flag, so it is always written, as 0 when never set.
        /// </summary>
        public decimal ValorServicos { get; set; }
        public decimal ValorDeducoes { get; set; }
        /// <summary>
        /// XmlSerializer pairs each XxxSpecified flag with its value. On read the flag turns true
        /// only when the element was present, and on write a false flag leaves the element out, so
        /// setting a value without its flag does not send it.
        /// </summary>
        [XmlIgnore]
        public bool ValorDeducoesSpecified { get; set; }
        public decimal ValorPis { get; set; }
        [XmlIgnore]
        public bool ValorPisSpecified { get; set; }
        public decimal ValorCofins { get; set; }
        [XmlIgnore]
        public bool ValorCofinsSpecified { get; set; }
        public decimal ValorInss { get; set; }
        [XmlIgnore]
        public bool ValorInssSpecified { get; set; }
        public decimal ValorIr { get; set; }
        [XmlIgnore]
        public bool ValorIrSpecified { get; set; }
        public decimal ValorCsll { get; set; }
        [XmlIgnore]
        public bool ValorCsllSpecified { get; set; }
        /// <summary>
        /// IssRetido is an sbyte, so a value outside -128 to 127 fails deserialization. It has no
        /// Specified flag and is always written.
        /// </summary>
        public sbyte IssRetido { get; set; }
        public decimal ValorIss { get; set; }
        [XmlIgnore]
        public bool ValorIssSpecified { get; set; }
        [XmlAnyElement("ValorIssRetido", Namespace = WSNFSeV1001.Ns)]
        public XmlElement ValorIssRetido { get; set; }
        [XmlAnyElement("OutrasRetencoes", Namespace = WSNFSeV1001.Ns)]
        public XmlElement OutrasRetencoes { get; set; }
        [XmlAnyElement("BaseCalculo", Namespace = WSNFSeV1001.Ns)]
        public XmlElement BaseCalculo { get; set; }
        public decimal Aliquota { get; set; }
        [XmlIgnore]
        public bool AliquotaSpecified { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcDadosPrestador
    {
        public tcIdentificacaoPrestador IdentificacaoPrestador { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public tcEndereco Endereco { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    /// <summary>
    /// Unlike the provider data, this type has no catch-all member, so children of TomadorServico
    /// other than these four are not kept when the note is written again.
    /// </summary>
    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        public string RazaoSocial { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcEndereco
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        /// <summary>
        /// A missing CodigoMunicipio or Cep element leaves 0 with its Specified flag false, and the
        /// element is then omitted when written.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        [XmlIgnore]
        public bool CodigoMunicipioSpecified { get; set; }
        public string Uf { get; set; }
        public int Cep { get; set; }
        [XmlIgnore]
        public bool CepSpecified { get; set; }
    }

    /// <summary>
    /// There is no catch-all member here either, so only Telefone and Email survive a round trip.
    /// </summary>
    [XmlType(Namespace = WSNFSeV1001.Ns)]
    public class tcContato
    {
        public string Telefone { get; set; }
        public string Email { get; set; }
    }
}
