/*
 * Root type of an nfeProc document, pairing the NF-e with its protocol reply and carrying the
 * version as an attribute on the root element.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("nfeProc", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TNfeProc
    {
        public TNFe NFe { get; set; }
        public TProtNFe protNFe { get; set; }
        /// <summary>
        /// Written as an attribute of nfeProc, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
    }
}
