using System.Xml.Serialization;

namespace CCe_NT2011_003_v100
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEvento
    {
        public TCOrgaoIBGE cOrgao { get; set; }
        public TAmb tpAmb { get; set; }
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
