/*
 * XmlSerializer mappings for the CT-e Simplificado ICMS group and for the simple enum types that
 * it and cteSimpProc use. Every type sits in the portalfiscal cte namespace, so elements in that
 * namespace bind to it.
 */
using System.Xml.Serialization;

// Grupo de ICMS (TImp) e os tipos simples do leiaute do CT-e Simplificado 4.00 (cteTiposBasico_v4.00.xsd), nomes do xsd.exe.
namespace InvoiceOne.DI.Importers.Xmls.CTeSimp
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImp
    {
        /// <summary>
        /// Choice element: whichever of the seven ICMS child elements appears decides the runtime
        /// type stored in Item. Readers therefore test its type (for example TImpICMS20 when the
        /// XML has ICMS20) before reading CST.
        /// </summary>
        [XmlElement("ICMS00", typeof(TImpICMS00))]
        [XmlElement("ICMS20", typeof(TImpICMS20))]
        [XmlElement("ICMS45", typeof(TImpICMS45))]
        [XmlElement("ICMS60", typeof(TImpICMS60))]
        [XmlElement("ICMS90", typeof(TImpICMS90))]
        [XmlElement("ICMSOutraUF", typeof(TImpICMSOutraUF))]
        [XmlElement("ICMSSN", typeof(TImpICMSSN))]
        public object Item { get; set; }
    }

    /// <summary>
    /// Each ICMS variant keeps only CST; XmlSerializer skips the group's other child elements, so
    /// no amounts are read from here.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS00
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS20
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS45
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS60
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS90
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMSOutraUF
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMSSN
    {
        public string CST { get; set; }
    }

    /// <summary>
    /// XmlEnum maps the text "1" to Item1 and "2" to Item2; any other text makes deserialization
    /// throw.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TAmb
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    /// <summary>
    /// Only "57" is accepted, so a document with another mod value fails to deserialize.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModCT
    {
        [XmlEnum("57")]
        Item57
    }

    /// <summary>
    /// Maps each two-digit code text to the member with the same digits, e.g. "35" to Item35; codes
    /// not listed fail deserialization.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TCOrgaoIBGE
    {
        [XmlEnum("11")] Item11, [XmlEnum("12")] Item12, [XmlEnum("13")] Item13, [XmlEnum("14")] Item14,
        [XmlEnum("15")] Item15, [XmlEnum("16")] Item16, [XmlEnum("17")] Item17, [XmlEnum("21")] Item21,
        [XmlEnum("22")] Item22, [XmlEnum("23")] Item23, [XmlEnum("24")] Item24, [XmlEnum("25")] Item25,
        [XmlEnum("26")] Item26, [XmlEnum("27")] Item27, [XmlEnum("28")] Item28, [XmlEnum("29")] Item29,
        [XmlEnum("31")] Item31, [XmlEnum("32")] Item32, [XmlEnum("33")] Item33, [XmlEnum("35")] Item35,
        [XmlEnum("41")] Item41, [XmlEnum("42")] Item42, [XmlEnum("43")] Item43, [XmlEnum("50")] Item50,
        [XmlEnum("51")] Item51, [XmlEnum("52")] Item52, [XmlEnum("53")] Item53, [XmlEnum("90")] Item90,
        [XmlEnum("91")] Item91, [XmlEnum("93")] Item93, [XmlEnum("94")] Item94, [XmlEnum("95")] Item95,
        [XmlEnum("96")] Item96
    }

    /// <summary>
    /// Tells which element filled a CNPJ/CPF choice and is used by emit's ItemElementName.
    /// IncludeInSchema = false keeps it out of any generated schema, and ItemChoiceType1 plays the
    /// same role for toma.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJ,
        CPF
    }
}
