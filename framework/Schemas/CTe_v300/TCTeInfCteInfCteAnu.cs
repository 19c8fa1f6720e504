/*
 * Cancellation variant: holds only a chCte key.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCteAnu
    {
        public string chCte { get; set; }
    }
}
