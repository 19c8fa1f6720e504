/*
 * Maps the recipient element: a three-way identifier choice, a name, an address block, an optional
 * coded indicator and several string fields. TNFeInfNFeDestIndIEDest supplies the fixed codes the
 * indicator may take.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDest
    {
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idEstrangeiro", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// Must name CNPJ, CPF or idEstrangeiro before writing, because all three are strings and
        /// the serializer reads the tag from this value; reading sets it to whichever tag was
        /// found.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType3 ItemElementName { get; set; }
        public string xNome { get; set; }
        public TEndereco enderDest { get; set; }
        public TNFeInfNFeDestIndIEDest indIEDest { get; set; }
        /// <summary>
        /// indIEDest is a value type, so it is written only when this flag is true; deserialization
        /// sets the flag when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool indIEDestSpecified { get; set; }
        public string IE { get; set; }
        public string ISUF { get; set; }
        public string IM { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// The XmlEnum text, not the member name, appears in the XML. The default value, Item1, writes
    /// 1, though only when indIEDestSpecified is true.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDestIndIEDest
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("9")]
        Item9
    }
}
