/*
 * Describes the pag block for XmlSerializer. The block carries its own tPag, vPag and card, plus a
 * list of detPag entries that each use the same code enum and card type. Every value other than
 * the enums is a plain string, so number and date formatting must be done before assignment. Enum
 * values are written as the text given in each XmlEnum, and the bool properties marked XmlIgnore
 * decide whether an optional enum is written at all.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePag
    {
        /// <summary>
        /// An enum property is a value type and can never be null, so this element is left out
        /// unless tPagSpecified is true. When reading, the serializer sets the flag to true if tPag
        /// was present.
        /// </summary>
        public TNFeInfNFePagDetPagTPag tPag { get; set; }
        [XmlIgnore]
        public bool tPagSpecified { get; set; }
        public string vPag { get; set; }
        public TNFeInfNFePagDetPagCard card { get; set; }
        /// <summary>
        /// Each entry is written as a separate detPag element directly under this one, in array
        /// order.
        /// </summary>
        [XmlElement("detPag")]
        public TNFeInfNFePagDetPag[] detPag { get; set; }
        public string vTroco { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePagDetPag
    {
        /// <summary>
        /// indPag is written only when indPagSpecified is true. tPag below has no such flag, so it
        /// is always written, and a new object emits "01" from its first member Item01.
        /// </summary>
        public TNFeInfNFePagDetPagIndPag indPag { get; set; }
        [XmlIgnore]
        public bool indPagSpecified { get; set; }
        public TNFeInfNFePagDetPagTPag tPag { get; set; }
        public string xPag { get; set; }
        public string vPag { get; set; }
        public string dPag { get; set; }
        public string CNPJPag { get; set; }
        public string UFPag { get; set; }
        public TNFeInfNFePagDetPagCard card { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePagDetPagCard
    {
        /// <summary>
        /// tpIntegra has no Specified flag, so it is always written. A freshly created card writes
        /// "1" because Item1 is the first member of the enum.
        /// </summary>
        public TNFeInfNFePagDetPagCardTpIntegra tpIntegra { get; set; }
        public string CNPJ { get; set; }
        public TNFeInfNFePagDetPagCardTBand tBand { get; set; }
        [XmlIgnore]
        public bool tBandSpecified { get; set; }
        public string cAut { get; set; }
        public string CNPJReceb { get; set; }
        public string idTermPag { get; set; }
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagIndPag
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagCardTpIntegra
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    /// <summary>
    /// XML text must match one of these XmlEnum strings exactly, and any other value makes
    /// deserialization throw. The codes jump from "05" to "10".
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagTPag
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05,
        [XmlEnum("10")]
        Item10,
        [XmlEnum("11")]
        Item11,
        [XmlEnum("12")]
        Item12,
        [XmlEnum("13")]
        Item13,
        [XmlEnum("14")]
        Item14,
        [XmlEnum("15")]
        Item15,
        [XmlEnum("16")]
        Item16,
        [XmlEnum("17")]
        Item17,
        [XmlEnum("18")]
        Item18,
        [XmlEnum("19")]
        Item19,
        [XmlEnum("20")]
        Item20,
        [XmlEnum("21")]
        Item21,
        [XmlEnum("22")]
        Item22,
        [XmlEnum("90")]
        Item90,
        [XmlEnum("91")]
        Item91,
        [XmlEnum("99")]
        Item99
    }

    /// <summary>
    /// tBand is emitted only when tBandSpecified is true. On reading, any text outside these 28
    /// codes makes deserialization fail.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagCardTBand
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05,
        [XmlEnum("06")]
        Item06,
        [XmlEnum("07")]
        Item07,
        [XmlEnum("08")]
        Item08,
        [XmlEnum("09")]
        Item09,
        [XmlEnum("10")]
        Item10,
        [XmlEnum("11")]
        Item11,
        [XmlEnum("12")]
        Item12,
        [XmlEnum("13")]
        Item13,
        [XmlEnum("14")]
        Item14,
        [XmlEnum("15")]
        Item15,
        [XmlEnum("16")]
        Item16,
        [XmlEnum("17")]
        Item17,
        [XmlEnum("18")]
        Item18,
        [XmlEnum("19")]
        Item19,
        [XmlEnum("20")]
        Item20,
        [XmlEnum("21")]
        Item21,
        [XmlEnum("22")]
        Item22,
        [XmlEnum("23")]
        Item23,
        [XmlEnum("24")]
        Item24,
        [XmlEnum("25")]
        Item25,
        [XmlEnum("26")]
        Item26,
        [XmlEnum("27")]
        Item27,
        [XmlEnum("99")]
        Item99
    }
}
