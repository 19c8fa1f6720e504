/*
 * Maps the compra group: three optional strings, each written only when non-null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeCompra
    {
        public string xNEmp { get; set; }
        public string xPed { get; set; }
        public string xCont { get; set; }
    }
}
