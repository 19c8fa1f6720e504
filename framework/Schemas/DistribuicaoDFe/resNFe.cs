using System.Xml.Serialization;

namespace DistribuicaoDFe
{
    // O resNFe sem namespaces, como o ResNfe400Xml o lê (ele os remove do XML antes); tipo não anônimo: o XmlSerializer<T> do 003 também monta o de List<T>.
    [XmlType(Namespace = "")]
    [XmlRoot("resNFe", Namespace = "", IsNullable = false)]
    public class resNFe
    {
        public string chNFe { get; set; }
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string xNome { get; set; }
        public string IE { get; set; }
        public string dhEmi { get; set; }
        public string vNF { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        [XmlAttribute]
        public TVerResNFe versao { get; set; }
    }
}
