/*
 * Root procEventoNFe element that pairs a TEvento with its TretEvento reply, with versao as an
 * attribute. Null children are omitted.
 */
using System.Xml.Serialization;

namespace CartaDeCorrecaoNFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("procEventoNFe", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TProcEvento
    {
        public TEvento evento { get; set; }
        public TretEvento retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
