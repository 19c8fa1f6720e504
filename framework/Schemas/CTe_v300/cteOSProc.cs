/*
 * Root element that pairs a CTeOS document with its protCTe element under a cteOSProc element,
 * with a versao attribute.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    [XmlRoot("cteOSProc", Namespace = "http://www.portalfiscal.inf.br/cte", IsNullable = false)]
    public class cteOSProc
    {
        public TCTeOS CTeOS { get; set; }
        public TProtCTeOS protCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
