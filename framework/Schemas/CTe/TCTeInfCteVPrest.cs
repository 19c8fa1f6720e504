/*
 * XmlSerializer shapes for a value block that holds two text amounts and its list of Comp
 * name/value components.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteVPrest
    {
        public string vTPrest { get; set; }
        public string vRec { get; set; }
        /// <summary>
        /// Each array element is written as one Comp element with no wrapper, and a null array
        /// writes none.
        /// </summary>
        [XmlElement("Comp")]
        public TCTeInfCteVPrestComp[] Comp { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteVPrestComp
    {
        public string xNome { get; set; }
        public string vComp { get; set; }
    }
}
