/*
 * Root document element cteProc, pairing a CTe element with its protCTe; versao is written as an
 * attribute of the root, not as a child element.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    [XmlRoot("cteProc", Namespace = "http://www.portalfiscal.inf.br/cte", IsNullable = false)]
    public class cteProc
    {
        public TCTe CTe { get; set; }
        public TProtCTe protCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
