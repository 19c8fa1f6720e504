/*
 * Complement variant: holds only a chCTe key.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCteComp
    {
        public string chCTe { get; set; }
    }
}
