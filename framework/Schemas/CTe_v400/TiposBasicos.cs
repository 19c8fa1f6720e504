/*
 * Shared code lists whose XmlEnum text is what appears in the XML while the ItemNN names exist
 * only in C#. Reading text that no member lists throws, and a field left unset writes the first
 * member. The two UF enums differ only in whether EX is present.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModCT
    {
        [XmlEnum("57")]
        Item57
    }

    /// <summary>
    /// Two allowed codes, "1" and "2"; unset fields write "1".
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
    /// Codes "0", "1" and "3" only; "2" has no member, so reading it fails.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TFinCTe
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// 28 members with no XmlEnum, so each is written by its own name; the last member is EX.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TUf
    {
        AC,
        AL,
        AM,
        AP,
        BA,
        CE,
        DF,
        ES,
        GO,
        MA,
        MG,
        MS,
        MT,
        PA,
        PB,
        PE,
        PI,
        PR,
        RJ,
        RN,
        RO,
        RR,
        RS,
        SC,
        SE,
        SP,
        TO,
        EX
    }

    /// <summary>
    /// Six modal codes, "01" to "06", used by the regular CTe.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModTransp
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05,
        [XmlEnum("06")]
        Item06
    }

    /// <summary>
    /// The same 27 codes as TUf minus EX, used for the emitter address.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TUF_sem_EX
    {
        AC,
        AL,
        AM,
        AP,
        BA,
        CE,
        DF,
        ES,
        GO,
        MA,
        MG,
        MS,
        MT,
        PA,
        PB,
        PE,
        PI,
        PR,
        RJ,
        RN,
        RO,
        RR,
        RS,
        SC,
        SE,
        SP,
        TO
    }

    /// <summary>
    /// Only "01" and "04" are accepted for infNF models.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModNF
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("04")]
        Item04
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModCTOS
    {
        [XmlEnum("67")]
        Item67
    }

    /// <summary>
    /// OS modal codes "01" to "04"; the regular CTe's "05" and "06" do not exist here.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TModTranspOS
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04
    }
}
