using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.PL_009
{
    // O procEventoNFe sem namespaces, como o EventoNfe o lê (ele os remove do XML antes).
    [XmlType(Namespace = "")]
    [XmlRoot("procEventoNFe", Namespace = "", IsNullable = false)]
    public class procEventoNFe
    {
        public TEvento evento { get; set; }
        public TRetEvento retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
