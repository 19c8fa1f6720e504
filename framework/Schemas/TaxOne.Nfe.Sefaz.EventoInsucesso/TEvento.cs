/*
 * Maps an NF-e event in the portalfiscal nfe namespace whose description text is "Insucesso na
 * Entrega da NF-e": infEvento carries organ, environment, issuer, key, time, sequence and detail,
 * and TEventoInfEventoDetEvento describes a delivery attempt with its time, count, reason, GPS
 * position and hash.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.EventoInsucesso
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
        /// ItemElementName chooses whether Item is written as CNPJ or CPF and is set from the
        /// element met on read.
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

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEventoInfEventoDetEvento
    {
        public TEventoInfEventoDetEventoDescEvento descEvento { get; set; }
        public TCOrgaoIBGE cOrgaoAutor { get; set; }
        public string verAplic { get; set; }
        public string dhTentativaEntrega { get; set; }
        public string nTentativa { get; set; }
        public TEventoInfEventoDetEventoTpMotivo tpMotivo { get; set; }
        public string xJustMotivo { get; set; }
        public string latGPS { get; set; }
        public string longGPS { get; set; }
        /// <summary>
        /// The hash is held as raw bytes and written as base64 text; reading decodes the text back
        /// and fails on text that is not base64.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] hashTentativaEntrega { get; set; }
        public string dhHashTentativaEntrega { get; set; }
        [XmlAttribute]
        public TEventoInfEventoDetEventoVersao versao { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoTpEvento
    {
        /// <summary>
        /// Item0 maps to "110192" and Item1 to "110193"; any other code fails on read.
        /// </summary>
        [XmlEnum("110192")]
        Item0,
        [XmlEnum("110193")]
        Item1
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoDescEvento
    {
        [XmlEnum("Insucesso na Entrega da NF-e")]
        InsucessonaEntregadaNFe
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoTpMotivo
    {
        /// <summary>
        /// tpMotivo is written as the digit alone, e.g. Item3 as "3"; a motivo never set is written
        /// as "1".
        /// </summary>
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TEventoInfEventoDetEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
