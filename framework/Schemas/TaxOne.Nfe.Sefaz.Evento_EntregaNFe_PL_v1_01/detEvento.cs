/*
 * Detail of one event in this namespace, which can also be serialized as its own root element.
 * descEvento chooses between two fixed phrases, while tpAutor and versao each have a single
 * possible value.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("detEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class detEvento
    {
        public detEventoDescEvento descEvento { get; set; }
        public TCOrgaoIBGE cOrgaoAutor { get; set; }
        /// <summary>
        /// A single member, so tpAutor is always written as "1".
        /// </summary>
        public detEventoTpAutor tpAutor { get; set; }
        public string verAplic { get; set; }
        public string dhEntrega { get; set; }
        public string nDoc { get; set; }
        public string xNome { get; set; }
        public string latGPS { get; set; }
        public string longGPS { get; set; }
        /// <summary>
        /// Raw bytes, written as base64 text; null omits the element.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] hashComprovante { get; set; }
        public string dhHashComprovante { get; set; }
        /// <summary>
        /// Stays null, and is then left out, unless the caller sets it.
        /// </summary>
        public string nProtEvento { get; set; }
        [XmlAttribute]
        public detEventoVersao versao { get; set; }
    }

    /// <summary>
    /// The default member writes the first phrase; the second member writes the phrase that starts
    /// with "Cancelamento".
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoDescEvento
    {
        [XmlEnum("Comprovante de Entrega da NF-e")]
        ComprovanteentregadeNFedetransporte,
        [XmlEnum("Cancelamento Comprovante de Entrega da NF-e")]
        Cancelamentodecomprovanteentregadeno
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoTpAutor
    {
        [XmlEnum("1")]
        Remetente_Motorista
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
