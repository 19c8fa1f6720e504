/*
 * Holds pCredPres and one value written as either vCredPres or vCredPresCondSus, with the name
 * taken from ItemElementName, which must be set before writing and is filled in on reading.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCredPres
    {
        public string pCredPres { get; set; }
        [XmlElement("vCredPres", typeof(string))]
        [XmlElement("vCredPresCondSus", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType8 ItemElementName { get; set; }
    }
}
