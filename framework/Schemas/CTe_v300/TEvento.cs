/*
 * XmlSerializer mapping, without an XML namespace, of a CTe event: environment, issuer CNPJ, CTe
 * key and event type, under a versao attribute.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(Namespace = "")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TEventoInfEvento
    {
        public TAmb tpAmb { get; set; }
        public string CNPJ { get; set; }
        public string chCTe { get; set; }
        public string tpEvento { get; set; }
    }
}
