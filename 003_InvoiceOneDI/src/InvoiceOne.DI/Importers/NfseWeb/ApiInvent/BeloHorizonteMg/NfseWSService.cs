/*
 * Wraps the Belo Horizonte NFS-e SOAP endpoint and the XML classes for its range query. A caller
 * serializes a cabecalho and a ConsultarNfseFaixaEnvio to text and passes both to
 * ConsultarNfsePorFaixa. It then deserializes the returned text as ConsultarNfseFaixaResposta,
 * whose single Item is either a message list or a list of notes. The tc types keep unread content
 * in Outros and Atributos, so a note can be written back out intact.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg
{
    // Cliente do web service de NFS-e de Belo Horizonte (BHISS, ABRASF 1.00 sobre SOAP): as notas emitidas por um
    // prestador numa faixa de números (ConsultarNfsePorFaixa), cabeçalho e dados como texto XML, resposta como texto XML.
    // O endereço vem da configuração do programa (appSettings) quando ela informa um.
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = NfseWSService.Ns)]
    public class NfseWSService : SoapHttpClientProtocol
    {
        public const string Ns = "http://ws.bhiss.pbh.gov.br";

        /// <summary>
        /// The appSettings key overrides the built-in endpoint; the fixed address is used only when
        /// the key is absent.
        /// </summary>
        public NfseWSService()
        {
            Url = ConfigurationManager.AppSettings["InvoiceOne_DI_BeloHorizonteMg_NfseWSService"] ?? "https://bhissdigital.pbh.gov.br/bhiss-ws/nfse";
        }

        /// <summary>
        /// Uses the document/literal wrapped style. The two strings travel as unqualified child
        /// elements of ConsultarNfsePorFaixaRequest, and the answer is read from the unqualified
        /// outputXML element.
        /// </summary>
        [SoapDocumentMethod(Ns + "/ConsultarNfsePorFaixa", RequestElementName = "ConsultarNfsePorFaixaRequest", RequestNamespace = Ns, ResponseElementName = "ConsultarNfsePorFaixaResponse", ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorFaixa([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Invoke returns one object per return value, and element 0 is the outputXML string.
            return (string)Invoke("ConsultarNfsePorFaixa", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }
    }

    // Leiaute ABRASF 1.00 de Belo Horizonte (http://www.abrasf.org.br/nfse.xsd): só o que a consulta por faixa usa.
    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class cabecalho
    {
        /// <summary>
        /// versao is written as an attribute of cabecalho, while versaoDados is written as a child
        /// element.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
        public string versaoDados { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class ConsultarNfseFaixaEnvio
    {
        public tcIdentificacaoPrestador Prestador { get; set; }
        public ConsultarNfseFaixaEnvioFaixa Faixa { get; set; }
        /// <summary>
        /// Numbers are held as strings under the nonNegativeInteger schema type, so callers set and
        /// read them as text.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Pagina { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    public class ConsultarNfseFaixaEnvioFaixa
    {
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumeroNfseInicial { get; set; }
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumeroNfseFinal { get; set; }
    }

    [XmlType(Namespace = Abrasf.Ns)]
    public class tcIdentificacaoPrestador
    {
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class ConsultarNfseFaixaResposta
    {
        /// <summary>
        /// Two XmlElement choices share one object. Deserialization fills Item with a
        /// ListaMensagemRetorno or a ConsultarNfseFaixaRespostaListaNfse, depending on which
        /// element is present, so callers test its type before using it.
        /// </summary>
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class ListaMensagemRetorno
    {
        /// <summary>
        /// Repeated MensagemRetorno elements sit directly under ListaMensagemRetorno and map to
        /// this array with no extra wrapper element.
        /// </summary>
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno { get; set; }
    }

    [XmlType(Namespace = Abrasf.Ns)]
    public class tcMensagemRetorno
    {
        public string Codigo { get; set; }
        public string Mensagem { get; set; }
        public string Correcao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    public class ConsultarNfseFaixaRespostaListaNfse
    {
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse { get; set; }
    }

    // Uma nota é gravada de novo como este XML (GetXmlByObject): o que o código não lê é levado como está.
    [XmlType(Namespace = Abrasf.Ns)]
    [XmlRoot("CompNfse", Namespace = Abrasf.Ns)]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
        /// <summary>
        /// XmlAnyElement collects every child not mapped to a property, so writing the object back
        /// keeps those elements. Only Nfse is read by name.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = Abrasf.Ns)]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
        /// <summary>
        /// Likewise keeps attributes of the element that no property maps, so they survive
        /// reserialization.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] Atributos { get; set; }
    }

    [XmlType(Namespace = Abrasf.Ns)]
    public class tcInfNfse
    {
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
        [XmlAnyAttribute]
        public XmlAttribute[] Atributos { get; set; }
    }

    /// <summary>
    /// Shared namespace for every ABRASF type here, separate from the SOAP service namespace Ns on
    /// NfseWSService.
    /// </summary>
    internal static class Abrasf
    {
        public const string Ns = "http://www.abrasf.org.br/nfse.xsd";
    }
}
