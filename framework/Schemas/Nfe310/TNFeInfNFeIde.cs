/*
 * Holds the ide group and its references to other documents. The enum-typed fields cUF, mod, tpAmb
 * and indFinal are value types with no Specified flags, so they are always written. Strings such
 * as dhEmi and xJust are left out when null and written as given otherwise. Each NFref carries one
 * reference whose element name is set through a choice identifier.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIde
    {
        public TCodUfIBGE cUF { get; set; }
        public string natOp { get; set; }
        public TMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string dhEmi { get; set; }
        public TAmb tpAmb { get; set; }
        /// <summary>
        /// Defaults to Item0, which is written as 0.
        /// </summary>
        public TNFeInfNFeIdeIndFinal indFinal { get; set; }
        public string xJust { get; set; }
        /// <summary>
        /// Each entry becomes a separate NFref element after xJust. A null array writes none.
        /// </summary>
        [XmlElement("NFref")]
        public TNFeInfNFeIdeNFref[] NFref { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIdeNFref
    {
        /// <summary>
        /// refNFe and refCTe are both strings, so the type alone cannot choose between them.
        /// Because a choice identifier is present, ItemElementName must name the element for every
        /// choice, including the object ones, and must match Item's type for serialization to
        /// succeed.
        /// </summary>
        [XmlElement("refNFe", typeof(string))]
        [XmlElement("refNF", typeof(TNFeInfNFeIdeNFrefRefNF))]
        [XmlElement("refNFP", typeof(TNFeInfNFeIdeNFrefRefNFP))]
        [XmlElement("refCTe", typeof(string))]
        [XmlElement("refECF", typeof(TNFeInfNFeIdeNFrefRefECF))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefNF
    {
        public TCodUfIBGE cUF { get; set; }
        public string CNPJ { get; set; }
        public TNFeInfNFeIdeNFrefRefNFMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefNFP
    {
        public TCodUfIBGE cUF { get; set; }
        /// <summary>
        /// CNPJ and CPF share the string type, and ItemElementName picks which one is written.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string IE { get; set; }
        public TNFeInfNFeIdeNFrefRefNFPMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIdeNFrefRefECF
    {
        public TNFeInfNFeIdeNFrefRefECFMod mod { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeIdeIndFinal
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefNFMod
    {
        [XmlEnum("01")]
        Item01
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefNFPMod
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("04")]
        Item04
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeIdeNFrefRefECFMod
    {
        /// <summary>
        /// Codes such as 2B start with a digit, so each member uses an Item prefix and XmlEnum
        /// holds the real text.
        /// </summary>
        [XmlEnum("2B")]
        Item2B,
        [XmlEnum("2C")]
        Item2C,
        [XmlEnum("2D")]
        Item2D
    }
}
