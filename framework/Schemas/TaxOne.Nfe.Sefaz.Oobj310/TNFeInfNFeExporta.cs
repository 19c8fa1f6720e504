/*
 * Holds the exporta block as a mixed list. Items carries TUfEmi or string values, and
 * ItemsElementName gives, index by index, the element each entry is written as: UFSaidaPais,
 * xLocExporta or xLocDespacho.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeExporta
    {
        [XmlElement("UFSaidaPais", typeof(TUfEmi))]
        [XmlElement("xLocExporta", typeof(string))]
        [XmlElement("xLocDespacho", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        [XmlIgnore]
        public ItemsChoiceType8[] ItemsElementName { get; set; }
    }
}
