/*
 * Event detail for the envEvento request, which can also be serialized as its own root element.
 * tpMotivo is a plain string and is written as given, descEvento chooses between two fixed
 * phrases, and versao is always "1.00".
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.EventoInsucesso
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("detEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class detEvento
    {
        public detEventoDescEvento descEvento { get; set; }
        public TCOrgaoIBGE cOrgaoAutor { get; set; }
        public string verAplic { get; set; }
        public string dhTentativaEntrega { get; set; }
        public string nTentativa { get; set; }
        /// <summary>
        /// A string, so no check against the four codes in detEventoTpMotivo happens here.
        /// </summary>
        public string tpMotivo { get; set; }
        public string xJustMotivo { get; set; }
        public string latGPS { get; set; }
        public string longGPS { get; set; }
        /// <summary>
        /// Raw bytes, written as base64 text.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] hashTentativaEntrega { get; set; }
        public string dhHashTentativaEntrega { get; set; }
        /// <summary>
        /// Null by default, and then left out of the XML.
        /// </summary>
        public string nProtEvento { get; set; }
        [XmlAttribute]
        public detEventoVersao versao { get; set; }
    }

    /// <summary>
    /// The default, Item0, writes the first phrase; choose Cancelamento to write the second.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoDescEvento
    {
        [XmlEnum("Insucesso na Entrega da NF-e")]
        Item0,
        [XmlEnum("Cancelamento Insucesso na Entrega da NF-e")]
        Cancelamento
    }

    /// <summary>
    /// The same four codes as TEventoInfEventoDetEventoTpMotivo, declared as a separate type.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoTpMotivo
    {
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
    public enum detEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
