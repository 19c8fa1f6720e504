/*
 * Maps the detEvento body of an event-cancellation request to XML through XmlSerializer. detEvento
 * supplies the child elements and the versao attribute, and three enums restrict descEvento,
 * tpEventoAut and versao to fixed text. Enum members are written and read only as their XmlEnum
 * text. descEvento and tpEventoAut are enums, so they are always written, as their first member
 * when left unset.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoCancelamentoEvento
    {
        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        [XmlRoot("detEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
        public class detEvento
        {
            public detEventoDescEvento descEvento { get; set; }
            public TCodUfIBGE cOrgaoAutor { get; set; }
            public string verAplic { get; set; }
            /// <summary>
            /// Takes one of the sixteen listed codes; reading a code that is not listed makes
            /// Deserialize throw rather than fall back to a default.
            /// </summary>
            public detEventoTpEventoAut tpEventoAut { get; set; }
            public string nProtEvento { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// XmlSerializer writes versao only while this is true, and sets it when the attribute
            /// is read, so set both together or the attribute is dropped.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            [XmlEnum("Cancelamento de Evento")]
            Cancelamento
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpEventoAut
        {
            [XmlEnum("112110")]
            Item112110,
            [XmlEnum("112120")]
            Item112120,
            [XmlEnum("112130")]
            Item112130,
            [XmlEnum("112140")]
            Item112140,
            [XmlEnum("112150")]
            Item112150,
            [XmlEnum("211110")]
            Item211110,
            [XmlEnum("211120")]
            Item211120,
            [XmlEnum("211124")]
            Item211124,
            [XmlEnum("211128")]
            Item211128,
            [XmlEnum("211130")]
            Item211130,
            [XmlEnum("211140")]
            Item211140,
            [XmlEnum("211150")]
            Item211150,
            [XmlEnum("212110")]
            Item212110,
            [XmlEnum("212120")]
            Item212120,
            [XmlEnum("412120")]
            Item412120,
            [XmlEnum("412130")]
            Item412130
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoVersao
        {
            [XmlEnum("1.00")]
            Item100
        }
    }
}
