/*
 * Maps the authorization protocol of a CTe OS, read without namespaces; infProt keeps environment,
 * CTe key, receipt time and status code, all as text except tpAmb.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "")]
    public class TProtCTeOS
    {
        public TProtCTeOSInfProt infProt { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TProtCTeOSInfProt
    {
        public TAmb tpAmb { get; set; }
        public string chCTe { get; set; }
        public string dhRecbto { get; set; }
        public string cStat { get; set; }
    }
}
