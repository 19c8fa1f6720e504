/*
 * Code lists used by the schema classes in this namespace, each an enum that XmlSerializer reads
 * and writes as text. A member with XmlEnum is written as that text, so TMod.Item65 becomes "65".
 * Members without it, as in TUfEmi and TUf, are written by their own name. Reading text that
 * matches no member throws, so each enum is also the set of accepted values. An unassigned field
 * of any of these types holds its first member, which is written unless a Specified flag
 * suppresses it.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    /// <summary>
    /// Only the 27 two-digit codes listed here parse; each member name is the code with an Item
    /// prefix.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TCodUfIBGE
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
        Item53
    }

    /// <summary>
    /// Only two values; default(TMod) is Item55, which is written as "55".
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TMod
    {
        [XmlEnum("55")]
        Item55,
        [XmlEnum("65")]
        Item65
    }

    /// <summary>
    /// An unassigned TAmb field serializes as "1", its first member.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TAmb
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    /// <summary>
    /// Accepts the values 1 to 6; any other text fails to parse.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TFinNFe
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// Accepts the values 0 to 4; the default member Item0 writes "0".
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TProcEmi
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    /// <summary>
    /// Four codes, 1 to 4; an unassigned field writes "1".
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TEnteGov
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    /// <summary>
    /// The declaration order sets the default. Item1 comes first, so an unassigned TOperCompraGov
    /// writes "1", not "0", even though "0" is a valid value.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TOperCompraGov
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("0")]
        Item0,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    /// <summary>
    /// Written by member name, so SP is written as "SP". There are 27 members and no EX.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TUfEmi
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
    /// The same 27 names as TUfEmi plus EX, so a field of this type also accepts "EX", which TUfEmi
    /// rejects.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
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
    /// Nine single-digit codes, 0 to 8.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum Torig
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6,
        [XmlEnum("7")]
        Item7,
        [XmlEnum("8")]
        Item8
    }

    /// <summary>
    /// A single member, so any written value is "1"; in TTribNFe the field of this type is paired
    /// with a Specified flag to make the element optional.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TIndDoacao
    {
        [XmlEnum("1")]
        Item1
    }

    /// <summary>
    /// Two-digit codes with gaps: 06 to 09 and 23 to 89 are not listed and fail to parse. The
    /// leading zero is part of the text, so "1" does not match Item01.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagTPag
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
        [XmlEnum("10")]
        Item10,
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
        [XmlEnum("18")]
        Item18,
        [XmlEnum("19")]
        Item19,
        [XmlEnum("20")]
        Item20,
        [XmlEnum("21")]
        Item21,
        [XmlEnum("22")]
        Item22,
        [XmlEnum("90")]
        Item90,
        [XmlEnum("91")]
        Item91,
        [XmlEnum("99")]
        Item99
    }

    /// <summary>
    /// Brand names map to two-digit codes; for example, Elo is written as "06" and Outros as "99".
    /// The member name itself never appears in the XML.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFePagDetPagCardTBand
    {
        [XmlEnum("01")]
        Visa,
        [XmlEnum("02")]
        MasterCard,
        [XmlEnum("03")]
        AmericanExpress,
        [XmlEnum("04")]
        Sorocred,
        [XmlEnum("05")]
        DinersClub,
        [XmlEnum("06")]
        Elo,
        [XmlEnum("07")]
        Hipercard,
        [XmlEnum("08")]
        Aura,
        [XmlEnum("09")]
        Cabal,
        [XmlEnum("10")]
        Alelo,
        [XmlEnum("11")]
        BanesCard,
        [XmlEnum("12")]
        CalCard,
        [XmlEnum("13")]
        Credz,
        [XmlEnum("14")]
        Discover,
        [XmlEnum("15")]
        GoodCard,
        [XmlEnum("16")]
        GreenCard,
        [XmlEnum("17")]
        Hiper,
        [XmlEnum("18")]
        JcB,
        [XmlEnum("19")]
        Mais,
        [XmlEnum("20")]
        MaxVan,
        [XmlEnum("21")]
        Policard,
        [XmlEnum("22")]
        RedeCompras,
        [XmlEnum("23")]
        Sodexo,
        [XmlEnum("24")]
        ValeCard,
        [XmlEnum("25")]
        Verocheque,
        [XmlEnum("26")]
        VR,
        [XmlEnum("27")]
        Ticket,
        [XmlEnum("99")]
        Outros
    }
}
