/*
 * Reply mapping. TretEvento wraps one TretEventoInfEvento with status fields, a
 * CNPJDest-or-CPFDest choice and an Id attribute.
 */
using System.Xml.Serialization;

namespace CartaDeCorrecaoNFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TretEvento
    {
        public TretEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TretEventoInfEvento
    {
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        public TCOrgaoIBGE cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        /// <summary>
        /// Reading sets ItemElementName from whichever element was found. When writing, an unset
        /// ItemElementName is its first member, so Item goes out as CNPJDest.
        /// </summary>
        [XmlElement("CNPJDest", typeof(string))]
        [XmlElement("CPFDest", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
