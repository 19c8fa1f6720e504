/*
 * Maps the tax group, in which exactly one ICMS variant element is chosen by the runtime type of
 * Item. Each variant class carries a CST enum with one or a few fixed codes, so the code written
 * depends only on which variant and member are used. On reading, the serializer creates the
 * variant class that matches the element name it finds.
 */
using System.Xml.Serialization;

namespace CTe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImp
    {
        /// <summary>
        /// XmlSerializer takes the element name from Item's runtime type, so a TImpICMS20 is
        /// written as ICMS20. Any type not listed here fails serialization, and null writes no
        /// element.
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

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS00
    {
        public TImpICMS00CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS20
    {
        public TImpICMS20CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS45
    {
        public TImpICMS45CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS60
    {
        public TImpICMS60CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMS90
    {
        public TImpICMS90CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMSOutraUF
    {
        public TImpICMSOutraUFCST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TImpICMSSN
    {
        public TImpICMSSNCST CST { get; set; }
        /// <summary>
        /// Both single-member enums here are always written, so an ICMSSN element always carries
        /// CST 90 and indSN 1.
        /// </summary>
        public TImpICMSSNIndSN indSN { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMS00CST
    {
        [XmlEnum("00")]
        Item00
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMS20CST
    {
        [XmlEnum("20")]
        Item20
    }

    /// <summary>
    /// This is the only variant with a choice of codes, and its default member, used when CST is
    /// never set, writes 40.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMS45CST
    {
        [XmlEnum("40")]
        Item40,
        [XmlEnum("41")]
        Item41,
        [XmlEnum("51")]
        Item51
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMS60CST
    {
        [XmlEnum("60")]
        Item60
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMS90CST
    {
        [XmlEnum("90")]
        Item90
    }

    /// <summary>
    /// It has the same text 90 as TImpICMS90CST and TImpICMSSNCST, but it is a separate type, so
    /// each variant keeps its own CST.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMSOutraUFCST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMSSNCST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpICMSSNIndSN
    {
        [XmlEnum("1")]
        Item1
    }
}
