/*
 * Address-shaped block that TNFeInfNFe reuses for both retirada and entrega. It begins with one
 * identifier element, followed by address strings and UF.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TLocal
    {
        /// <summary>
        /// Both alternatives are strings, so ItemElementName alone decides whether Item is written
        /// as CNPJ or CPF. On read it is set from the element that was found.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType5 ItemElementName { get; set; }
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public TUf UF { get; set; }
    }
}
