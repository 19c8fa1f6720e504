/*
 * Root procEventoNFe element that pairs an evento with its retEvento under one versao attribute,
 * all in the NF-e namespace.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.PL_009
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("procEventoNFe", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class procEventoNFe
    {
        public TEvento evento { get; set; }
        public TRetEvento retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
