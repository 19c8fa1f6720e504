/*
 * Carries a single qrCode string, which is omitted from the XML when null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeSupl
    {
        public string qrCode { get; set; }
    }
}
