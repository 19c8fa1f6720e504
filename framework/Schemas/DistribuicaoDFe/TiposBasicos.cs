/*
 * The resNFe versao attribute must read as "1.01"; any other text fails deserialization.
 */
using System.Xml.Serialization;

namespace DistribuicaoDFe
{
    [XmlType(Namespace = "")]
    public enum TVerResNFe
    {
        [XmlEnum("1.01")]
        Item101
    }
}
