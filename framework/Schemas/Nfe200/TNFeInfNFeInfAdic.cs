/*
 * Maps the additional-information block to XML. It has two free-text fields and two repeatable
 * observation lists. Each observation pairs an xCampo attribute with an xTexto child element.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdic
    {
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
        /// <summary>
        /// Entries become repeated obsCont elements with no wrapper; a null array writes none.
        /// </summary>
        [XmlElement("obsCont")]
        public TNFeInfNFeInfAdicObsCont[] obsCont { get; set; }
        [XmlElement("obsFisco")]
        public TNFeInfNFeInfAdicObsFisco[] obsFisco { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdicObsCont
    {
        public string xTexto { get; set; }
        /// <summary>
        /// Written as an attribute on the entry element, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdicObsFisco
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }
}
