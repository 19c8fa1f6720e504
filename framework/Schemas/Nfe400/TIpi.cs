/*
 * Models the IPI tax group. Its single Item is either a taxed block or a non-taxed block, chosen
 * by the object's runtime type when writing and by the element name when reading. The taxed block
 * lists its base and rate values through a parallel choice array. Each CST enum limits the code to
 * the listed values.
 */
using System.Xml.Serialization;

namespace Nfe400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TIpi
    {
        [XmlElement("IPITrib", typeof(TIpiIPITrib))]
        [XmlElement("IPINT", typeof(TIpiIPINT))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TIpiIPITrib
    {
        public TIpiIPITribCST CST { get; set; }
        /// <summary>
        /// All four names map to string, so the serializer cannot tell them apart by type.
        /// ItemsElementName must hold one entry per Items entry, in the same order. For example,
        /// Items {"100.00","10.00"} with {vBC, pIPI} writes vBC and then pIPI.
        /// </summary>
        [XmlElement("vBC", typeof(string))]
        [XmlElement("pIPI", typeof(string))]
        [XmlElement("qUnid", typeof(string))]
        [XmlElement("vUnid", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
        public string vIPI { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TIpiIPINT
    {
        public TIpiIPINTCST CST { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TIpiIPITribCST
    {
        [XmlEnum("00")]
        Item00,
        [XmlEnum("49")]
        Item49,
        [XmlEnum("50")]
        Item50,
        [XmlEnum("99")]
        Item99
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TIpiIPINTCST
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
        [XmlEnum("51")]
        Item51,
        [XmlEnum("52")]
        Item52,
        [XmlEnum("53")]
        Item53,
        [XmlEnum("54")]
        Item54,
        [XmlEnum("55")]
        Item55
    }
}
