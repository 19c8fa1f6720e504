using System.Xml.Serialization;

namespace CCe_NT2011_003_v100
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("procEventoNFe", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TProcEvento
    {
        public TEvento evento { get; set; }
        public TretEvento retEvento { get; set; }
    }
}
