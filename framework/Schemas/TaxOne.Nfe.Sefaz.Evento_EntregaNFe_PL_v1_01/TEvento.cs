/*
 * Maps an NF-e event in the portalfiscal nfe namespace limited to tpEvento 110130 or 110131, with
 * organ, environment, issuer as CNPJ or CPF, key, time, sequence and detail, and Id as an XML ID
 * attribute.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01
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
        /// ItemElementName names the element written for Item and records which one was read.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string chNFe { get; set; }
        public string dhEvento { get; set; }
        public TEventoInfEventoTpEvento tpEvento { get; set; }
        public string nSeqEvento { get; set; }
        public detEvento detEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoTpEvento
    {
        /// <summary>
        /// These members carry their code in the name: Item110130 is written as "110130", and a
        /// value never set also writes "110130".
        /// </summary>
        [XmlEnum("110130")]
        Item110130,
        [XmlEnum("110131")]
        Item110131
    }
}
