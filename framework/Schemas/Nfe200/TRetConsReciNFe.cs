/*
 * Maps a receipt-query reply to XML. It holds status and lot fields, an optional state code, and
 * any number of protNFe entries, each written as its own element.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TRetConsReciNFe
    {
        public TAmb tpAmb { get; set; }
        public string idLote { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public TCodUfIBGE cUF { get; set; }
        /// <summary>
        /// cUF is written only when cUFSpecified is true. On reading, the flag is true only if cUF
        /// was present.
        /// </summary>
        [XmlIgnore]
        public bool cUFSpecified { get; set; }
        /// <summary>
        /// Unlike dhRecbto in TProtNFeInfProt, this field is a string and is not parsed.
        /// </summary>
        public string dhRecbto { get; set; }
        [XmlElement("protNFe")]
        public TProtNFe[] protNFe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
