/*
 * Describes the ide block and its list of NFref entries for XmlSerializer. TNFeInfNFeIde holds
 * codes, series and number as strings, enum codes, the dhEmi and dhSaiEnt choice members, and
 * repeated NFref entries. Each NFref carries one of five reference forms, picked by its
 * ItemElementName. The enums map members to the literal text the XML carries, so Item0 is written
 * as 0 and Item2B as 2B. Members with a companion Specified flag are written only when that flag
 * is true.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeIde
    {
        public TCodUfIBGE cUF { get; set; }
        public string natOp { get; set; }
        public TNFeInfNFeIdeIndPag indPag { get; set; }
        public TMod mod { get; set; }
        /// <summary>
        /// Must be true for mod to be serialized; when false, mod is left out even if it holds a
        /// value. On reading, the serializer sets it true only when mod was present.
        /// </summary>
        [XmlIgnore]
        public bool modSpecified { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        /// <summary>
        /// dhEmi is the only element allowed for Item, but ItemElementName must still name it,
        /// because the choice identifier decides the element written.
        /// </summary>
        [XmlElement("dhEmi", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        /// <summary>
        /// Written as repeated dhSaiEnt elements with no wrapper. ItemsElementName needs one entry
        /// per Items entry, in the same order. A null Items writes no dhSaiEnt at all.
        /// </summary>
        [XmlElement("dhSaiEnt", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
        public TNFeInfNFeIdeTpNF tpNF { get; set; }
        /// <summary>
        /// Same pattern as modSpecified: when false, tpNF is left out of the output.
        /// </summary>
        [XmlIgnore]
        public bool tpNFSpecified { get; set; }
        /// <summary>
        /// idDest, tpImp, tpEmis, tpAmb and finNFe have no Specified flag, so they are always
        /// written. An unset one falls back to its enum's first member; for idDest that is Item1,
        /// written as 1.
        /// </summary>
        public TNFeInfNFeIdeIdDest idDest { get; set; }
        public string cMunFG { get; set; }
        public TNFeInfNFeIdeTpImp tpImp { get; set; }
        public TNFeInfNFeIdeTpEmis tpEmis { get; set; }
        public TAmb tpAmb { get; set; }
        public TFinNFe finNFe { get; set; }
        public TNFeInfNFeIdeIndFinal indFinal { get; set; }
        [XmlIgnore]
        public bool indFinalSpecified { get; set; }
        public TNFeInfNFeIdeIndPres indPres { get; set; }
        [XmlIgnore]
        public bool indPresSpecified { get; set; }
        public string dhCont { get; set; }
        public string xJust { get; set; }
        public TEmailCopia emailCopia { get; set; }
        /// <summary>
        /// Each array entry becomes one NFref sibling element directly under this block; a null or
        /// empty array writes none.
        /// </summary>
        [XmlElement("NFref")]
        public TNFeInfNFeIdeNFref[] NFref { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeIdeNFref
    {
        /// <summary>
        /// Item is typed object because it may hold a string (refNFe, refCTe) or one of three
        /// classes. ItemElementName tells the serializer which name to use, which is needed because
        /// refNFe and refCTe share the string type.
        /// </summary>
        [XmlElement("refNFe", typeof(string))]
        [XmlElement("refNF", typeof(TNFeInfNFeIdeNFrefRefNF))]
        [XmlElement("refNFP", typeof(TNFeInfNFeIdeNFrefRefNFP))]
        [XmlElement("refCTe", typeof(string))]
        [XmlElement("refECF", typeof(TNFeInfNFeIdeNFrefRefECF))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefNF
    {
        public TCodUfIBGE cUF { get; set; }
        public string AAMM { get; set; }
        public string CNPJ { get; set; }
        public TNFeInfNFeIdeNFrefRefNFMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefNFP
    {
        public TCodUfIBGE cUF { get; set; }
        public string AAMM { get; set; }
        /// <summary>
        /// CNPJ and CPF are both strings, so only ItemElementName tells them apart.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
        public string IE { get; set; }
        public TNFeInfNFeIdeNFrefRefNFPMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefECF
    {
        public TNFeInfNFeIdeNFrefRefECFMod mod { get; set; }
        public string nECF { get; set; }
        public string nCOO { get; set; }
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeIndPag
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeTpNF
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeIdDest
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeTpImp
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
        Item5
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeTpEmis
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
        Item6,
        [XmlEnum("7")]
        Item7,
        /// <summary>
        /// The codes go from 7 to 9 with no member for 8, so an input value of 8 cannot be read
        /// into this enum and deserialization fails.
        /// </summary>
        [XmlEnum("9")]
        Item9
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeIndFinal
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeIndPres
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
        [XmlEnum("9")]
        Item9
    }

    /// <summary>
    /// One-member enum: any mod other than 01 in refNF fails to deserialize, and an unset value
    /// writes 01.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefNFMod
    {
        [XmlEnum("01")]
        Item01
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefNFPMod
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("04")]
        Item04
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefECFMod
    {
        [XmlEnum("2B")]
        Item2B,
        [XmlEnum("2C")]
        Item2C,
        [XmlEnum("2D")]
        Item2D
    }
}
