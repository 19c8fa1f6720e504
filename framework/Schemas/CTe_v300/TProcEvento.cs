/*
 * Pairs a sent CTe event with its return, both unqualified, and adds a versao attribute.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(Namespace = "")]
    public class TProcEvento
    {
        public TEvento eventoCTe { get; set; }
        public TRetEvento retEventoCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
