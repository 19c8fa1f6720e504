/*
 * XmlSerializer mapping, without a namespace, of the reply to a CTe event: environment, status
 * code cStat, CTe key and event type, with versao as an attribute.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(Namespace = "")]
    public class TRetEvento
    {
        public TRetEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TRetEventoInfEvento
    {
        public TAmb tpAmb { get; set; }
        public string cStat { get; set; }
        public string chCTe { get; set; }
        public string tpEvento { get; set; }
    }
}
