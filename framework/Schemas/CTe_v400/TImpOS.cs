/*
 * Holds the ICMS group of a CTe OS tax block, read without namespaces, keeping only each group's
 * CST code: the serializer picks one of six element names from the runtime type of Item, and each
 * CST enum limits the codes allowed in that group.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "")]
    public class TImpOS
    {
        /// <summary>
        /// The runtime type of Item sets the element name: a TImpOSICMS45 is written as ICMS45, and
        /// reading ICMSSN yields a TImpOSICMSSN; an object of any other type fails on write.
        /// </summary>
        [XmlElement("ICMS00", typeof(TImpOSICMS00))]
        [XmlElement("ICMS20", typeof(TImpOSICMS20))]
        [XmlElement("ICMS45", typeof(TImpOSICMS45))]
        [XmlElement("ICMS90", typeof(TImpOSICMS90))]
        [XmlElement("ICMSOutraUF", typeof(TImpOSICMSOutraUF))]
        [XmlElement("ICMSSN", typeof(TImpOSICMSSN))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMS00
    {
        public TImpOSICMS00CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMS20
    {
        public TImpOSICMS20CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMS45
    {
        public TImpOSICMS45CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMS90
    {
        public TImpOSICMS90CST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMSOutraUF
    {
        public TImpOSICMSOutraUFCST CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TImpOSICMSSN
    {
        public TImpOSICMSSNCST CST { get; set; }
    }

    /// <summary>
    /// Only the XmlEnum text is written, so "00" is the single value this group accepts.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMS00CST
    {
        [XmlEnum("00")]
        Item00
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMS20CST
    {
        [XmlEnum("20")]
        Item20
    }

    /// <summary>
    /// The only group here with several codes: text "41" is read as Item41, while a code outside
    /// 40, 41 and 51 makes the read fail.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMS45CST
    {
        [XmlEnum("40")]
        Item40,
        [XmlEnum("41")]
        Item41,
        [XmlEnum("51")]
        Item51
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMS90CST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMSOutraUFCST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TImpOSICMSSNCST
    {
        [XmlEnum("90")]
        Item90
    }
}
