/*
 * Maps a batch: idLote, a versao attribute, and the notes as repeated NFe elements with no
 * wrapper.
 */
using System.Xml.Serialization;

namespace Nfe200.ProcNfe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEnviNFe
    {
        public string idLote { get; set; }
        [XmlElement("NFe")]
        public TNFe[] NFe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
