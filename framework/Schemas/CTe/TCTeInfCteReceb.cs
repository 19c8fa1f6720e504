/*
 * Anonymous CT-e type for receb. Item is written as a CNPJ or CPF element, and ItemElementName,
 * set before serializing, decides which. The remaining properties become child elements.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteReceb
    {
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType4 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string fone { get; set; }
        public TEndereco enderReceb { get; set; }
        public string email { get; set; }
    }
}
