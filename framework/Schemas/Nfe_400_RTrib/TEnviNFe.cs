/*
 * Defines the enviNFe root element, which wraps a batch: idLote, an indSinc code, then one or more
 * NFe documents, with versao written as an attribute.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("enviNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TEnviNFe
    {
        public string idLote { get; set; }
        public TEnviNFeIndSinc indSinc { get; set; }
        /// <summary>
        /// Each TNFe in the array is written as a sibling NFe element, in array order, with no
        /// wrapping element.
        /// </summary>
        [XmlElement("NFe")]
        public TNFe[] NFe { get; set; }
        /// <summary>
        /// versao is written as an attribute on enviNFe, not as a child element, and it is omitted
        /// when null.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
    }

    /// <summary>
    /// indSinc has no Specified flag, so it is always written. An unset value is Item0 and goes out
    /// as 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TEnviNFeIndSinc
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }
}
