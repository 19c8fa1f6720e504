/*
 * Builds the envEvento request for the NF-e financial reconciliation event and its cancellation in
 * the portalfiscal nfe namespace: TEnvEvento wraps one TEvento, whose infEvento carries organ,
 * environment, issuer, key, time and sequence, and whose detEvento carries payment lines or the
 * protocol being cancelled. The enums fix tpEvento, descEvento, the detail versao and cOrgao to
 * set texts, so a value outside them can be neither written nor read.
 */
using System.Xml.Serialization;

// Evento de Conciliação Financeira (ECONF) da NF-e, tpEvento 110750 / cancelamento 110751, leiaute 1.00 (NT 2024.002).
namespace TaxOne.Nfe.Sefaz.EventoEconfSefaz
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("envEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class TEnvEvento
    {
        public string idLote { get; set; }
        public TEvento evento { get; set; }
        /// <summary>
        /// The initializer also runs when the serializer constructs the object, so versao stays
        /// "1.00" on read if the attribute is absent, and it is written unless set to null.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; } = "1.00";
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; } = "1.00";
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEvento
    {
        public TCOrgaoIBGE cOrgao { get; set; }
        /// <summary>
        /// tpAmb is plain text here, written exactly as given with no check.
        /// </summary>
        public string tpAmb { get; set; }
        /// <summary>
        /// ItemElementName decides the element name: left at its default CNPJ (the enum's first
        /// member), a CPF number would be written inside a CNPJ element.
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
        public detEvento detEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class detEvento
    {
        public detEventoDescEvento descEvento { get; set; }
        public string verAplic { get; set; }
        /// <summary>
        /// No wrapper element: each array entry becomes a detPag element directly inside detEvento,
        /// reading gathers all of them into the array, and a null array writes none.
        /// </summary>
        [XmlElement("detPag")]
        public detEventoDetPag[] detPag { get; set; }
        // Protocolo do evento ECONF que o cancelamento (110751) cancela.
        public string nProtEvento { get; set; }
        [XmlAttribute]
        public detEventoVersao versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class detEventoDetPag
    {
        public string indPag { get; set; }
        public string tPag { get; set; }
        public string xPag { get; set; }
        public string vPag { get; set; }
        public string dPag { get; set; }
        public string CNPJPag { get; set; }
        public string UFPag { get; set; }
        public string CNPJIF { get; set; }
        public string tBand { get; set; }
        public string cAut { get; set; }
        public string CNPJReceb { get; set; }
        public string UFReceb { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoTpEvento
    {
        /// <summary>
        /// Member names are positional: Item0 is written as "110750" and Item1 as "110751".
        /// </summary>
        [XmlEnum("110750")]
        Item0,
        [XmlEnum("110751")]
        Item1
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoDescEvento
    {
        /// <summary>
        /// The member name differs from the text: ConfirmacaoPagtoIntegral is written as "ECONF",
        /// and reading must match each text exactly, accents included.
        /// </summary>
        [XmlEnum("ECONF")]
        ConfirmacaoPagtoIntegral,
        [XmlEnum("Cancelamento Conciliação Financeira")]
        CancelamentoConciliacaoFinanceira
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }

    /// <summary>
    /// Codes are written as two-digit text taken from XmlEnum, e.g. Item35 as "35"; since the enum
    /// starts at Item11, a cOrgao never set is written as "11".
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TCOrgaoIBGE
    {
        [XmlEnum("11")]
        Item11,
        [XmlEnum("12")]
        Item12,
        [XmlEnum("13")]
        Item13,
        [XmlEnum("14")]
        Item14,
        [XmlEnum("15")]
        Item15,
        [XmlEnum("16")]
        Item16,
        [XmlEnum("17")]
        Item17,
        [XmlEnum("21")]
        Item21,
        [XmlEnum("22")]
        Item22,
        [XmlEnum("23")]
        Item23,
        [XmlEnum("24")]
        Item24,
        [XmlEnum("25")]
        Item25,
        [XmlEnum("26")]
        Item26,
        [XmlEnum("27")]
        Item27,
        [XmlEnum("28")]
        Item28,
        [XmlEnum("29")]
        Item29,
        [XmlEnum("31")]
        Item31,
        [XmlEnum("32")]
        Item32,
        [XmlEnum("33")]
        Item33,
        [XmlEnum("35")]
        Item35,
        [XmlEnum("41")]
        Item41,
        [XmlEnum("42")]
        Item42,
        [XmlEnum("43")]
        Item43,
        [XmlEnum("50")]
        Item50,
        [XmlEnum("51")]
        Item51,
        [XmlEnum("52")]
        Item52,
        [XmlEnum("53")]
        Item53,
        [XmlEnum("90")]
        Item90,
        [XmlEnum("91")]
        Item91,
        [XmlEnum("92")]
        Item92
    }
}
