/*
 * Describes the detEvento body for loss or theft during transport, as its descEvento text states.
 * It holds header fields, then one gPerecimento group per item with IBS and CBS values and an
 * optional gControleEstoque block. That block reuses the element names vIBS and vCBS for its own
 * values, mapped to differently named properties.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoPerecimentoPerda
    {
        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        [XmlRoot("detEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
        public class detEvento
        {
            public detEventoDescEvento descEvento { get; set; }
            public TCOrgaoIBGE cOrgaoAutor { get; set; }
            public detEventoTpAutor tpAutor { get; set; }
            public string verAplic { get; set; }
            /// <summary>
            /// Repeated gPerecimento elements, with no wrapper; a null array writes none.
            /// </summary>
            [XmlElement("gPerecimento")]
            public detEventogPerecimento[] gPerecimento { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// versao is written only while this is true.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventogPerecimento
        {
            public string vIBS { get; set; }
            public string vCBS { get; set; }
            public detEventogPerecimentogControleEstoque gControleEstoque { get; set; }
            [XmlAttribute]
            public string nItem { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventogPerecimentogControleEstoque
        {
            public string qPerecimento { get; set; }
            public string uPerecimento { get; set; }
            /// <summary>
            /// Serialized as vIBS inside gControleEstoque, so it shares only its name with the
            /// outer group's vIBS, not its position.
            /// </summary>
            [XmlElement("vIBS")]
            public string vIBSEstorno { get; set; }
            /// <summary>
            /// Likewise written as vCBS.
            /// </summary>
            [XmlElement("vCBS")]
            public string vCBSEstorno { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            [XmlEnum("Perecimento, perda, roubo ou furto durante o transporte contratado pelo fornecedor")]
            Perecimentoperdaroubooufurtoduranteotransportecontratadopelofornecedor
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpAutor
        {
            /// <summary>
            /// tpAutor is always written; its only value is 1.
            /// </summary>
            [XmlEnum("1")]
            Item1
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoVersao
        {
            [XmlEnum("1.00")]
            _
        }
    }
}
