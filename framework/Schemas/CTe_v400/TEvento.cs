/*
 * Maps the event part of a CTe event record read without namespaces, keeping only environment,
 * issuer (CNPJ or CPF, named by ItemElementName), CTe key and event type; other child elements are
 * skipped on read.
 */
using System.Xml.Serialization;

namespace CTe_v400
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
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType10 ItemElementName { get; set; }
        public string chCTe { get; set; }
        public string tpEvento { get; set; }
    }
}
