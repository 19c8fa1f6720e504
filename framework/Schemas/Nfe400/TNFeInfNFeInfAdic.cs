/*
 * Describes additional invoice information for XmlSerializer: two free-text strings plus repeated
 * obsCont entries.
 */
using System.Xml.Serialization;

namespace Nfe400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdic
    {
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
        [XmlElement("obsCont")]
        public TNFeInfNFeInfAdicObsCont[] obsCont { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdicObsCont
    {
        public string xTexto { get; set; }
        /// <summary>
        /// Written as an attribute of each obsCont element, while xTexto becomes its child element.
        /// </summary>
        [XmlAttribute]
        public string xCampo { get; set; }
    }
}
