/*
 * One autXML entry holding a single identifier. Both alternatives are strings, so ItemElementName
 * decides whether Item is written as CNPJ or CPF.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeAutXML
    {
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType6 ItemElementName { get; set; }
    }
}
