/*
 * Describes the detEvento body of a presumed-credit request: fixed header fields, then one
 * gCredPresOper group per item. Each group holds a base value, a credit code and optional IBS and
 * CBS credit groups. Amounts and rates stay strings, so formatting them is the caller's job, and
 * the enums pin the fixed fields to their listed text.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoCreditoPresumido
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
            /// Serialized as repeated gCredPresOper elements without a wrapper; a null or empty
            /// array writes none.
            /// </summary>
            [XmlElement("gCredPresOper")]
            public detEventoGCredPresOper[] gCredPresOper { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            /// <summary>
            /// Must be set true alongside versao, otherwise the attribute is not written.
            /// </summary>
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventoGCredPresOperGIBSCredPres
        {
            public string pCredPres { get; set; }
            public string vCredPres { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventoGCredPresOperGCBSCredPres
        {
            /// <summary>
            /// Same shape as the IBS group; null strings are omitted rather than written empty.
            /// </summary>
            public string pCredPres { get; set; }
            public string vCredPres { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventoGCredPresOper
        {
            public string vBCCredPres { get; set; }
            public string cCredPres { get; set; }
            public detEventoGCredPresOperGIBSCredPres gIBSCredPres { get; set; }
            public detEventoGCredPresOperGCBSCredPres gCBSCredPres { get; set; }
            /// <summary>
            /// nItem goes out as an attribute of gCredPresOper.
            /// </summary>
            [XmlAttribute]
            public string nItem { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoDescEvento
        {
            [XmlEnum("Solicitação de Apropriação de crédito presumido")]
            SolicitaçãodeApropriaçãodecréditopresumido
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoTpAutor
        {
            /// <summary>
            /// Accepts only 1 or 2; tpAutor is always written and defaults to 1 when unset.
            /// </summary>
            [XmlEnum("1")]
            Item1,
            [XmlEnum("2")]
            Item2
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum detEventoVersao
        {
            [XmlEnum("1.00")]
            _100
        }
    }
}
