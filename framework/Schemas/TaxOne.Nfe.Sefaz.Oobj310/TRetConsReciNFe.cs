using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TRetConsReciNFe
    {
        public TAmb tpAmb { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public TCodUfIBGE cUF { get; set; }
        // Oobj return file: the batch (idLote) the receipt answers
        public string idLote { get; set; }
        public string dhRecbto { get; set; }
        [XmlElement("protNFe")]
        public TProtNFe[] protNFe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
