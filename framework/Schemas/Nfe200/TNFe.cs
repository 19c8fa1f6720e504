/*
 * Maps the NFe root element around a single infNFe child; a null infNFe gives an empty NFe
 * element.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("NFe", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TNFe
    {
        public TNFeInfNFe infNFe { get; set; }
    }
}
