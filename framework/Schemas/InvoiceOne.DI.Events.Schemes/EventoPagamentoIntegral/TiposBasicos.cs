/*
 * Defines the code enums behind cOrgao, cOrgaoAutor and tpAmb for this event; each member is
 * written and read as its XmlEnum text.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoPagamentoIntegral
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TCOrgaoIBGE
        {
            /// <summary>
            /// Thirty codes from 11 to 92, with gaps; any other text makes Deserialize throw, and
            /// an unset property writes the first member, 11.
            /// </summary>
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
            [XmlEnum("28")]
            Item28,
            [XmlEnum("29")]
            Item29,
            [XmlEnum("31")]
            Item31,
            [XmlEnum("32")]
            Item32,
            [XmlEnum("33")]
            Item33,
            [XmlEnum("35")]
            Item35,
            [XmlEnum("41")]
            Item41,
            [XmlEnum("42")]
            Item42,
            [XmlEnum("43")]
            Item43,
            [XmlEnum("50")]
            Item50,
            [XmlEnum("51")]
            Item51,
            [XmlEnum("52")]
            Item52,
            [XmlEnum("53")]
            Item53,
            [XmlEnum("90")]
            Item90,
            [XmlEnum("91")]
            Item91,
            /// <summary>
            /// Member order only sets the default; the text written comes from XmlEnum, not from
            /// the numeric value.
            /// </summary>
            [XmlEnum("92")]
            Item92
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TAmb
        {
            /// <summary>
            /// Only 1 or 2; tpAmb is a value type with no Specified flag, so it is always written
            /// and sends 1 when left unset.
            /// </summary>
            [XmlEnum("1")]
            Item1,
            [XmlEnum("2")]
            Item2
        }
    }
}
