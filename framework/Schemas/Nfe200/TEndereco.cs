/*
 * Maps an address with a free-text country name; cPais is the only member with a Specified flag.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEndereco
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public TUf UF { get; set; }
        public string CEP { get; set; }
        public Tpais cPais { get; set; }
        /// <summary>
        /// cPais is written only while this is true, whatever value cPais holds.
        /// </summary>
        [XmlIgnore]
        public bool cPaisSpecified { get; set; }
        public string xPais { get; set; }
        public string fone { get; set; }
    }
}
