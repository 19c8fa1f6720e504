/*
 * Empty anonymous type, so it serializes as an element with no content.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCteAnu
    {
    }
}
