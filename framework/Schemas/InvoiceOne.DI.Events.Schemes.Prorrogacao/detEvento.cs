/*
 * Root-capable detEvento holding a description, optional idPedidoCancelado and nProt strings, a
 * repeated itemPedido list and an optional versao attribute.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.Prorrogacao
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlRoot("detEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
    public class detEvento
    {
        public detEventoDescEvento descEvento { get; set; }
        public string idPedidoCancelado { get; set; }
        public string nProt { get; set; }
        /// <summary>
        /// Each detEventoItemPedido becomes a repeated itemPedido element, with numItem as an
        /// attribute and qtdeItem as a child element. Both are unvalidated strings.
        /// </summary>
        [XmlElement("itemPedido")]
        public detEventoItemPedido[] itemPedido { get; set; }
        [XmlAttribute]
        public detEventoVersao versao { get; set; }
        /// <summary>
        /// versaoSpecified controls the versao attribute. Left false, no versao is written; reading
        /// sets it true when the attribute is present.
        /// </summary>
        [XmlIgnore]
        public bool versaoSpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class detEventoItemPedido
    {
        public string qtdeItem { get; set; }
        [XmlAttribute]
        public string numItem { get; set; }
    }

    /// <summary>
    /// Accented and unaccented spellings are separate members, so both are read, and the member
    /// assigned fixes which spelling is written. An unset descEvento writes the first literal.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoDescEvento
    {
        [XmlEnum("Pedido de Prorrogação")]
        PedidodeProrrogacao,
        [XmlEnum("Pedido de Prorrogacao")]
        PedidodeProrrogacao1,
        [XmlEnum("Cancelamento de Pedido de Prorrogação")]
        CancelamentodePedidodeProrrogacao1Prazo,
        [XmlEnum("Cancelamento de Pedido de Prorrogacao")]
        CancelamentodePedidodeProrrogacao2Prazo
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum detEventoVersao
    {
        [XmlEnum("1.00")]
        Item100
    }
}
