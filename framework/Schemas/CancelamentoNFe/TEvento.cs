/*
 * Maps the event XML for XmlSerializer. TEvento wraps one TEventoInfEvento, which holds the cOrgao
 * and tpAmb codes, a CNPJ-or-CPF identifier, an Id attribute and a detEvento. That detEvento
 * carries an xJust text and a versao attribute that is fixed to a single value.
 */
using System.Xml.Serialization;

namespace CancelamentoNFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEvento
    {
        public TEventoInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEvento
    {
        public TCOrgaoIBGE cOrgao { get; set; }
        public TAmb tpAmb { get; set; }
        /// <summary>
        /// XmlSerializer writes Item under the element name chosen by ItemElementName, so set both
        /// together. Reading a CPF element fills Item and sets ItemElementName to its CPF member.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
        public TEventoInfEventoDetEvento detEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEventoDetEvento
    {
        public string xJust { get; set; }
        [XmlAttribute]
        public TEventoInfEventoDetEventoVersao versao { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
