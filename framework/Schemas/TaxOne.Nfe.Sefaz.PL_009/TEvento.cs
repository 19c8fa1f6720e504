/*
 * Maps the event part of an NF-e event record read without namespaces, keeping only environment,
 * NF-e key and event type; other elements are skipped.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.PL_009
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
        public string chNFe { get; set; }
        public string tpEvento { get; set; }
    }
}
