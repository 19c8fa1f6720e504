/*
 * Single-member enum, so versao reads and writes only "1.01", and any other text throws.
 */
using System.Xml.Serialization;

namespace DistribuicaoDFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TVerResNFe
    {
        [XmlEnum("1.01")]
        Item101
    }
}
