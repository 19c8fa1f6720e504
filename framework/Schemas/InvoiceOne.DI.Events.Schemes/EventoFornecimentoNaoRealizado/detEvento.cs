/*
 * Describes the detEvento body for a supply not carried out, as its descEvento text states: header
 * fields, then one gItemNaoFornecido group per item. Each group carries IBS and CBS values and an
 * optional gControleEstoque block. Values are strings, and the enums pin the fixed fields.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoFornecimentoNaoRealizado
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
            /// One gItemNaoFornecido element per array entry, with no wrapper; a null or empty
            /// array writes nothing.
            /// </summary>
            [XmlElement("gItemNaoFornecido")]
            public detEventogItemNaoFornecido[] gItemNaoFornecido { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// If this is left false, versao is not written, even though its value defaults to the
            /// only member.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventogItemNaoFornecido
        {
            public string vIBS { get; set; }
            public string vCBS { get; set; }
            public detEventogItemNaoFornecidogControleEstoque gControleEstoque { get; set; }
            /// <summary>
            /// nItem is an attribute on each gItemNaoFornecido element.
            /// </summary>
            [XmlAttribute]
            public string nItem { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventogItemNaoFornecidogControleEstoque
        {
            public string qNaoFornecida { get; set; }
            public string uNaoFornecida { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            [XmlEnum("Fornecimento não realizado com pagamento antecipado")]
            Fornecimentonãorealizadocompagamentoantecipado
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpAutor
        {
            /// <summary>
            /// Sole accepted tpAutor, written as 1; an unset property still writes 1.
            /// </summary>
            [XmlEnum("1")]
            Item1
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoVersao
        {
            [XmlEnum("1.00")]
            _2
        }
    }
}
