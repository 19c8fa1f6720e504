/*
 * Root NFe element: infNFe, then infNFeSupl, then a Signature in the xmldsig namespace, each left
 * out when null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("NFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TNFe
    {
        public TNFeInfNFe infNFe { get; set; }
        public TNFeInfNFeSupl infNFeSupl { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
    }
}
