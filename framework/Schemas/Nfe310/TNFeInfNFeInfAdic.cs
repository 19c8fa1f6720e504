/*
 * Carries two optional free-text fields, infAdFisco and infCpl, each left out of the XML when
 * null.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeInfAdic
    {
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
    }
}
