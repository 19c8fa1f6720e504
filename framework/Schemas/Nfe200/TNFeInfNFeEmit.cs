/*
 * Maps the issuer block to XML. Item holds one identifier string, written as CNPJ or CPF according
 * to ItemElementName. It is followed by the name, address, registration fields and a coded CRT
 * value.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeEmit
    {
        /// <summary>
        /// Both choices are strings, so the value alone cannot tell which element to write.
        /// ItemElementName must be set to match before serializing; if it is never set, it keeps
        /// its enum default.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEnderEmi enderEmit { get; set; }
        public string IE { get; set; }
        public string IEST { get; set; }
        public string IM { get; set; }
        public string CNAE { get; set; }
        public TNFeInfNFeEmitCRT CRT { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeEmitCRT
    {
        /// <summary>
        /// Written as the bare digits 1, 2 or 3.
        /// </summary>
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }
}
