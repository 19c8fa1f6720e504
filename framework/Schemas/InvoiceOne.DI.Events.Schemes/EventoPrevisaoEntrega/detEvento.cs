/*
 * Describes the detEvento body that updates the expected delivery date, as its descEvento text
 * states. It holds a fixed description and author type, the author code, verAplic and
 * dPrevEntrega, plus the optional versao attribute.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoPrevisaoEntrega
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
            /// dPrevEntrega is plain text; no date format is enforced on either side of
            /// serialization.
            /// </summary>
            public string dPrevEntrega { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// Must be true for versao to appear in the output.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            [XmlEnum("Atualização da Data de Previsão de Entrega")]
            AtualizaçãodaDatadePrevisãodeEntrega
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpAutor
        {
            /// <summary>
            /// Only value, written as 1.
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
