/*
 * Pairs a CTe event as sent (eventoCTe) with its return (retEventoCTe) under one versao attribute.
 */
using System.Xml.Serialization;

namespace CTe_v400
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
