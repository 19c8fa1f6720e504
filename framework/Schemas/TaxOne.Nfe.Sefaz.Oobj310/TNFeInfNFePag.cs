/*
 * Describes one pag entry and its optional card details for XmlSerializer. tPag is always written,
 * and vPag stays text, so the caller controls its decimal formatting. card is left out when null.
 * Inside card, tpIntegra and tBand are written only when their Specified flags are true, while
 * CNPJ and cAut are omitted when null.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePag
    {
        /// <summary>
        /// There is no Specified flag, so an unset tPag is written as 01, the first member.
        /// </summary>
        public TNFeInfNFePagTPag tPag { get; set; }
        public string vPag { get; set; }
        public TNFeInfNFePagCard card { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePagCard
    {
        public TNFeInfNFePagCardTpIntegra tpIntegra { get; set; }
        [XmlIgnore]
        public bool tpIntegraSpecified { get; set; }
        public string CNPJ { get; set; }
        public TNFeInfNFePagCardTBand tBand { get; set; }
        [XmlIgnore]
        public bool tBandSpecified { get; set; }
        public string cAut { get; set; }
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagTPag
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
        /// <summary>
        /// The codes jump from 05 to 10 and from 13 to 99; any other text value fails to
        /// deserialize.
        /// </summary>
        [XmlEnum("99")]
        Item99
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagCardTpIntegra
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagCardTBand
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04,
        [XmlEnum("99")]
        Item99
    }
}
