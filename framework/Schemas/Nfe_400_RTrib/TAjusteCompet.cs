/*
 * Holds competApur, vIBS and vCBS as strings, and each is omitted from the XML when null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TAjusteCompet
    {
        public string competApur { get; set; }
        public string vIBS { get; set; }
        public string vCBS { get; set; }
    }
}
