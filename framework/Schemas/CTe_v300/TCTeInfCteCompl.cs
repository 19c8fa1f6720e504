/*
 * XmlSerializer mapping for the compl block of a CTe in the portalfiscal CTe namespace. It holds
 * the free-text observation xObs and repeated ObsCont entries, each a text paired with its field
 * name in the xCampo attribute.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteCompl
    {
        [XmlElement("xObs")]
        public TCTeInfCteComplXObs xobs { get; set; }
        [XmlElement("ObsCont")]
        public TCTeInfCteComplObsCont[] ObsCont { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteComplXObs
    {
        /// <summary>
        /// XmlText puts Value in xObs's own text, next to any nested ObsCont elements.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
        [XmlElement("ObsCont")]
        public TCTeInfCteComplObsCont[] ObsCont { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteComplObsCont
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }
}
