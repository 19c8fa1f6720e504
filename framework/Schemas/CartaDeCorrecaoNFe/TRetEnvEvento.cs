/*
 * Root retEnvEvento reply: status fields followed by zero or more TretEvento results.
 */
using System.Xml.Serialization;

namespace CartaDeCorrecaoNFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("retEnvEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TRetEnvEvento
    {
        public string idLote { get; set; }
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        public TCOrgaoIBGE cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        /// <summary>
        /// Entries appear as repeated retEvento siblings with no wrapper element, and a null array
        /// writes nothing.
        /// </summary>
        [XmlElement("retEvento")]
        public TretEvento[] retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
