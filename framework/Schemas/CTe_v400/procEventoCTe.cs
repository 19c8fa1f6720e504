/*
 * Adds only the procEventoCTe root name to TProcEvento, which supplies eventoCTe, retEventoCTe and
 * versao.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    [XmlRoot("procEventoCTe", Namespace = "http://www.portalfiscal.inf.br/cte", IsNullable = false)]
    public class procEventoCTe : TProcEvento
    {
    }
}
