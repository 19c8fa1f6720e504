using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg
{
    // Client of the NFS-e web service of Belo Horizonte (BHISS, ABRASF 1.00 over SOAP): the notes issued by a
    // provider within a number range (ConsultarNfsePorFaixa), header and data as XML text, answer as XML text.
    // The address comes from the program's configuration (appSettings) when it names one.
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = NfseWSService.Ns)]
    public class NfseWSService : SoapHttpClientProtocol
    {
        public const string Ns = "http://ws.bhiss.pbh.gov.br";

        public NfseWSService()
        {
            Url = ConfigurationManager.AppSettings["InvoiceOne_DI_BeloHorizonteMg_NfseWSService"] ?? "https://bhissdigital.pbh.gov.br/bhiss-ws/nfse";
        }

        [SoapDocumentMethod(Ns + "/ConsultarNfsePorFaixa", RequestElementName = "ConsultarNfsePorFaixaRequest", RequestNamespace = Ns, ResponseElementName = "ConsultarNfsePorFaixaResponse", ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorFaixa([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Invoke("ConsultarNfsePorFaixa", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }
    }

    // ABRASF 1.00 layout of Belo Horizonte (http://www.abrasf.org.br/nfse.xsd): only what the query by range uses.
    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class cabecalho
    {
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
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Abrasf.Ns)]
    [XmlRoot(Namespace = Abrasf.Ns, IsNullable = false)]
    public class ListaMensagemRetorno
    {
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

    // A note is saved as this XML again (GetXmlByObject): what the code does not read is carried as is.
    [XmlType(Namespace = Abrasf.Ns)]
    [XmlRoot("CompNfse", Namespace = Abrasf.Ns)]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
    }

    [XmlType(Namespace = Abrasf.Ns)]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
        [XmlAnyElement]
        public XmlElement[] Outros { get; set; }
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

    internal static class Abrasf
    {
        public const string Ns = "http://www.abrasf.org.br/nfse.xsd";
    }
}
