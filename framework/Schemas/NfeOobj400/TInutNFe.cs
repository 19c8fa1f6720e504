/*
 * Root element inutNFe wrapping infInut, an optional xmldsig Signature and a versao attribute. In
 * infInut only tpAmb has a Specified flag, so it is omitted unless that flag is set. CNPJ and CPF
 * are independent elements rather than a choice, so each non-null one is written.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("inutNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TInutNFe
    {
        public TInutNFeInfInut infInut { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute]
        public TVerInutNFe versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TInutNFeInfInut
    {
        public TAmb tpAmb { get; set; }
        [XmlIgnore]
        public bool tpAmbSpecified { get; set; }
        public TCodUfIBGE cUF { get; set; }
        public string ano { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public TMod mod { get; set; }
        public string serie { get; set; }
        public string nNFIni { get; set; }
        public string nNFFin { get; set; }
        public string xJust { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
