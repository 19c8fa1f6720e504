/*
 * Anonymous CT-e XML type holding an ICMS value of type TImp and an infAdFisco text.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteImp
    {
        public TImp ICMS { get; set; }
        public string infAdFisco { get; set; }
    }
}
