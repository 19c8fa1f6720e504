/*
 * Maps an address whose country code and country name are fixed enums, each of which can be left
 * out through its Specified flag.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEnderEmi
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public TUfEmi UF { get; set; }
        public string CEP { get; set; }
        public TEnderEmiCPais cPais { get; set; }
        /// <summary>
        /// While false, cPais is not written; reading a document sets it to true only if a cPais
        /// element was present.
        /// </summary>
        [XmlIgnore]
        public bool cPaisSpecified { get; set; }
        public TEnderEmiXPais xPais { get; set; }
        [XmlIgnore]
        public bool xPaisSpecified { get; set; }
        public string fone { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEnderEmiCPais
    {
        [XmlEnum("1058")]
        Item1058
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEnderEmiXPais
    {
        /// <summary>
        /// Member names are the XML text and are case-sensitive, so Brasil and BRASIL are both
        /// accepted and round-trip unchanged.
        /// </summary>
        Brasil,
        BRASIL
    }
}
