/*
 * Class mapped to infUnidTransp entries; it declares no members, so it is written as an empty
 * element.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TUnidadeTransp
    {
    }
}
