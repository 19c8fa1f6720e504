/*
 * Describes the transport block of the invoice for XmlSerializer: modFrete, the carrier, a mixed
 * sequence of veicTransp, reboque, vagao or balsa entries, and vol entries with nested lacres.
 */
using System.Xml.Serialization;

namespace Nfe400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTransp
    {
        public TNFeInfNFeTranspModFrete modFrete { get; set; }
        public TNFeInfNFeTranspTransporta transporta { get; set; }
        /// <summary>
        /// Items and ItemsElementName are parallel arrays: entry i of Items is written under the
        /// element name at index i, so both must have the same length and order. veicTransp and
        /// reboque take TVeiculo objects; vagao and balsa take strings.
        /// </summary>
        [XmlElement("veicTransp", typeof(TVeiculo))]
        [XmlElement("reboque", typeof(TVeiculo))]
        [XmlElement("vagao", typeof(string))]
        [XmlElement("balsa", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        [XmlIgnore]
        public ItemsChoiceType5[] ItemsElementName { get; set; }
        /// <summary>
        /// Each vol becomes a repeated sibling element, with its lacres likewise repeated without a
        /// wrapper.
        /// </summary>
        [XmlElement("vol")]
        public TNFeInfNFeTranspVol[] vol { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTranspTransporta
    {
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType7 ItemElementName { get; set; }
        public string xNome { get; set; }
        public string IE { get; set; }
        public string xMun { get; set; }
        public TUf UF { get; set; }
        /// <summary>
        /// UF is written only when this flag is true, since an enum cannot be null; deserializing
        /// sets it when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool UFSpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTranspVol
    {
        public string qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public string pesoL { get; set; }
        public string pesoB { get; set; }
        [XmlElement("lacres")]
        public TNFeInfNFeTranspVolLacres[] lacres { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTranspVolLacres
    {
        public string nLacre { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeTranspModFrete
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
}
