/*
 * Describes the detEvento body of the notice of full payment named by its descEvento text.
 * descEvento, tpAutor and indQuitacao each allow one value, cOrgaoAutor takes a TCOrgaoIBGE code,
 * and verAplic is free text.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoPagamentoIntegral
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
            /// indQuitacao is a value type, so it is always written, as 1.
            /// </summary>
            public detEventoIndQuitacao indQuitacao { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// Set this true with versao, or the attribute is omitted.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            /// <summary>
            /// Only this exact text is accepted when reading descEvento.
            /// </summary>
            [XmlEnum("Informação de efetivo pagamento integral para liberar crédito presumido do adquirente")]
            Item0
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpAutor
        {
            /// <summary>
            /// Contribuinte is written as 1.
            /// </summary>
            [XmlEnum("1")]
            Contribuinte
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoIndQuitacao
        {
            [XmlEnum("1")]
            Total
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoVersao
        {
            [XmlEnum("1.00")]
            Item100
        }
    }
}
