/*
 * Free-text observation plus a list of ObsCont entries, each with its text as a child element and
 * its field name as the xCampo attribute.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteCompl
    {
        public string xObs { get; set; }
        /// <summary>
        /// Written as repeated ObsCont elements directly under compl, with no wrapper; a null array
        /// writes none.
        /// </summary>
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
