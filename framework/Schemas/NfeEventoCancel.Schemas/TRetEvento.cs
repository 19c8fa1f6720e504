/*
 * Describes one event reply for XmlSerializer: retEvento wraps infEvento, which holds status, key
 * and protocol strings plus an optional CNPJDest or CPFDest identifier.
 */
using System.Xml.Serialization;

namespace NfeEventoCancel.Schemas
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TRetEvento
    {
        public TRetEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TRetEventoInfEvento
    {
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        public TCOrgaoIBGE cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        /// <summary>
        /// A plain string here rather than an enum, so any event code in a reply is read without
        /// failing.
        /// </summary>
        public string tpEvento { get; set; }
        public string nSeqEvento { get; set; }
        [XmlElement("CNPJDest", typeof(string))]
        [XmlElement("CPFDest", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// Reports which of CNPJDest or CPFDest was read; when writing, the default CNPJDest names
        /// the element unless changed.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
        public string dhRegEvento { get; set; }
        public string nProt { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
