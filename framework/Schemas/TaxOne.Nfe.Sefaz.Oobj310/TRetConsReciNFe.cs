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
        // arquivo de retorno da Oobj: o lote (idLote) a que o recibo responde
        public string idLote { get; set; }
        public string dhRecbto { get; set; }
        [XmlElement("protNFe")]
        public TProtNFe[] protNFe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
