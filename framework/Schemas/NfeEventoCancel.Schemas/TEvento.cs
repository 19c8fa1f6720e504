/*
 * Describes one event for XmlSerializer whose description can only be Cancelamento: TEvento wraps
 * infEvento, whose single-member enums pin the event type and versions to one accepted code each,
 * and whose detEvento carries nProt and xJust.
 */
using System.Xml.Serialization;

namespace NfeEventoCancel.Schemas
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEvento
    {
        public TCOrgaoIBGE cOrgao { get; set; }
        public TAmb tpAmb { get; set; }
        /// <summary>
        /// The identifier goes in Item; ItemElementName defaults to CNPJ, the first member of
        /// ItemChoiceType, so a CPF value stored without setting it is written under a CNPJ tag.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string chNFe { get; set; }
        public string dhEvento { get; set; }
        public TEventoInfEventoTpEvento tpEvento { get; set; }
        public string nSeqEvento { get; set; }
        public TEventoInfEventoVerEvento verEvento { get; set; }
        public TEventoInfEventoDetEvento detEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEventoDetEvento
    {
        public TEventoInfEventoDetEventoDescEvento descEvento { get; set; }
        public string nProt { get; set; }
        public string xJust { get; set; }
        [XmlAttribute]
        public TEventoInfEventoDetEventoVersao versao { get; set; }
    }

    /// <summary>
    /// Single-member enums: these fields can hold only one value, so "110111" and "1.00" are the
    /// sole texts written, and reading anything else fails.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoTpEvento
    {
        [XmlEnum("110111")]
        Item110111
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoVerEvento
    {
        [XmlEnum("1.00")]
        Item100
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoDescEvento
    {
        /// <summary>
        /// Has no XmlEnum, so the text is exactly the member name Cancelamento.
        /// </summary>
        Cancelamento
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
