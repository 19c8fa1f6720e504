/*
 * Describes the payment block: a list of payment details, each optionally carrying card data, plus
 * a change amount. Amounts and dates are strings that are written exactly as assigned.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePag
    {
        /// <summary>
        /// Each list entry becomes its own detPag element directly under the block. A null list
        /// writes no detPag elements.
        /// </summary>
        [XmlElement("detPag")]
        public System.Collections.Generic.List<TNFeInfNFePagDetPag> detPag { get; set; }
        public string vTroco { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePagDetPag
    {
        public TNFeInfNFePagDetPagIndPag indPag { get; set; }
        /// <summary>
        /// indPag is an enum and always holds a value. It is written only when this flag is true,
        /// and reading sets the flag when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool indPagSpecified { get; set; }
        public string tPag { get; set; }
        public string xPag { get; set; }
        public string vPag { get; set; }
        public string dPag { get; set; }
        public string CNPJPag { get; set; }
        public string UFPag { get; set; }
        /// <summary>
        /// Leave card null to omit the card element entirely.
        /// </summary>
        public TNFeInfNFePagDetPagCard card { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFePagDetPagCard
    {
        /// <summary>
        /// tpIntegra has no Specified flag, so whenever card is present it is written. An unset
        /// value comes out as "1".
        /// </summary>
        public TNFeInfNFePagDetPagCardTpIntegra tpIntegra { get; set; }
        public string CNPJ { get; set; }
        public string tBand { get; set; }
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
}
