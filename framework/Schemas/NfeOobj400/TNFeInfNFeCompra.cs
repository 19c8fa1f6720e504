/*
 * Maps a purchase-information element whose three children are plain strings, each left out of the
 * XML when null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeCompra
    {
        public string xNEmp { get; set; }
        public string xPed { get; set; }
        public string xCont { get; set; }
    }
}
