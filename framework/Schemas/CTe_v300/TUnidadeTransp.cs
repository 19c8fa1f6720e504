/*
 * Has no members, so an instance serializes as an empty infUnidTransp element.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TUnidadeTransp
    {
    }
}
