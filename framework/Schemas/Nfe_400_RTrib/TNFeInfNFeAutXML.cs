/*
 * Maps one autXML entry, which holds a single identifier.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeAutXML
    {
        /// <summary>
        /// Both names map to string, so Item is written as CNPJ or CPF according to
        /// ItemElementName. On reading, the selector records which of the two was present.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType5 ItemElementName { get; set; }
    }
}
