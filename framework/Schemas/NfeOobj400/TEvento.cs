/*
 * An event element with infEvento content, then an optional Signature and a versao attribute.
 * Inside infEvento, one string is written as CNPJ or CPF depending on ItemElementName. It is
 * followed by chNFe, nSeqEvento and a detEvento that holds only xCorrecao.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
        /// <summary>
        /// The explicit namespace is needed because child elements otherwise take the containing
        /// type's namespace.
        /// </summary>
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TEventoInfEvento
    {
        public TCOrgaoIBGE cOrgao { get; set; }
        public TAmb tpAmb { get; set; }
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType9 ItemElementName { get; set; }
        public string chNFe { get; set; }
        public string nSeqEvento { get; set; }
        public TEventoInfEventoDetEvento detEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TEventoInfEventoDetEvento
    {
        public string xCorrecao { get; set; }
    }
}
