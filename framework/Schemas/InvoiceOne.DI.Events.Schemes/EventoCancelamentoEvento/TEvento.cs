/*
 * Nested types for an NF-e event in the portalfiscal nfe namespace whose tpEvento can only be
 * 110111; infEvento carries organ, environment, issuer as CNPJ or CPF, key, time, sequence,
 * version and detail, with Id as an XML ID attribute.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoCancelamentoEvento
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
            /// ItemElementName picks whether Item is written as CNPJ or CPF and records which of
            /// the two was read.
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
            public string verEvento { get; set; }
            public detEvento detEvento { get; set; }
            [XmlAttribute(DataType = "ID")]
            public string Id { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TEventoInfEventoTpEvento
        {
            /// <summary>
            /// The enum has a single member, so reading any other tpEvento text fails.
            /// </summary>
            [XmlEnum("110111")]
            _110111
        }
    }
}
