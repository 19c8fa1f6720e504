/*
 * Describes the emitter block for XmlSerializer. One choice value is written as either a CNPJ or a
 * CPF element, followed by name and registration strings, an address object and a CRT code. The
 * CRT enum is written as the digit text on each XmlEnum attribute, not as its member name.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeEmit
    {
        /// <summary>
        /// Both element names carry a string, so ItemElementName alone decides which one wraps
        /// Item. Set it together with Item whenever the value changes.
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
        /// <summary>
        /// CRT has no Specified flag, so it is always written. Left unset it holds Item1 and
        /// serializes as "1".
        /// </summary>
        public TNFeInfNFeEmitCRT CRT { get; set; }
        public string ISUFEmit { get; set; }
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeEmitCRT
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }
}
