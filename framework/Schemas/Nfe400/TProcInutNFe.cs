/*
 * Root ProcInutNFe element wrapping a single retInutNFe reply, with versao written as an attribute
 * typed xs:token.
 */
using System.Xml.Serialization;

namespace Nfe400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("ProcInutNFe", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TProcInutNFe
    {
        public TRetInutNFe retInutNFe { get; set; }
        [XmlAttribute(DataType = "token")]
        public string versao { get; set; }
    }
}
