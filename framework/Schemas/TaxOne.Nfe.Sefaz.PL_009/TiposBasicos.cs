/*
 * tpAmb accepts only "1" or "2"; other text fails the read.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.PL_009
{
    [XmlType(Namespace = "")]
    public enum TAmb
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }
}
