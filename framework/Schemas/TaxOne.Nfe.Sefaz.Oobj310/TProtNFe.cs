/*
 * Holds versao as an attribute and infProt as the content. Id is an attribute with the xsd ID data
 * type. dhRecbto is a DateTime, so the serializer writes and parses it in xsd dateTime form rather
 * than as raw text.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TProtNFe
    {
        public TProtNFeInfProt infProt { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TProtNFeInfProt
    {
        public TAmb tpAmb { get; set; }
        public string chNFe { get; set; }
        public System.DateTime dhRecbto { get; set; }
        public string nProt { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
