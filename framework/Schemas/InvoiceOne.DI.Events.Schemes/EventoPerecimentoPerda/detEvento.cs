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
            public TCodUfIBGE cOrgaoAutor { get; set; }
            public detEventoTpAutor tpAutor { get; set; }
            public string verAplic { get; set; }
            [XmlElement("gPerecimento")]
            public detEventoGPerecimento[] gPerecimento { get; set; }
            [XmlAttribute]
            public detEventoVersao versao { get; set; }
            [XmlIgnore]
            public bool versaoSpecified { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventoGPerecimento
        {
            public string vIBS { get; set; }
            public string vCBS { get; set; }
            public detEventoGPerecimentoGControleEstoque gControleEstoque { get; set; }
            [XmlAttribute]
            public string nItem { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class detEventoGPerecimentoGControleEstoque
        {
            public string qPerecimento { get; set; }
            public string uPerecimento { get; set; }
            public string vIBS { get; set; }
            public string vCBS { get; set; }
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
