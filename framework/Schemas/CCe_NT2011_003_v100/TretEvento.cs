using System.Xml.Serialization;

namespace CCe_NT2011_003_v100
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TretEvento
    {
        public TretEventoInfEvento infEvento { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TretEventoInfEvento
    {
        public TAmb tpAmb { get; set; }
        public TCOrgaoIBGE cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        [XmlElement("CNPJDest", typeof(string))]
        [XmlElement("CPFDest", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
        public string dhRegEvento { get; set; }
        public string nProt { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
