/*
 * Mapping for one event, nested in AtorInteressadoNfe. TEvento holds infEvento, which carries
 * cOrgao, tpAmb, an identifier choice, chNFe, dhEvento, a fixed tpEvento, nSeqEvento and
 * detEvento. detEvento adds fixed descEvento and versao values, a verAplic string, one autXML
 * entry with its own CNPJ-or-CPF choice, and an optional xCondUso text. Every fixed text is a
 * single-member enum, so XmlSerializer accepts only that exact literal when reading.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.AtorInteressado
{
    public partial class AtorInteressadoNfe
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class TEvento
        {
            public TEventoInfEvento infEvento { get; set; }
            [XmlAttribute]
            public string versao { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class TEventoInfEvento
        {
            public TCOrgaoIBGE cOrgao { get; set; }
            public TAmb tpAmb { get; set; }
            /// <summary>
            /// This choice uses ItemChoiceType1 while autXML uses ItemChoiceType2, so each Item
            /// needs its own ItemElementName set.
            /// </summary>
            [XmlElement("CNPJ", typeof(string))]
            [XmlElement("CPF", typeof(string))]
            [XmlChoiceIdentifier("ItemElementName")]
            public string Item { get; set; }
            [XmlIgnore]
            public ItemChoiceType1 ItemElementName { get; set; }
            /// <summary>
            /// chNFe, dhEvento and nSeqEvento are strings, so their format is whatever the caller
            /// supplies.
            /// </summary>
            public string chNFe { get; set; }
            public string dhEvento { get; set; }
            /// <summary>
            /// tpEvento is a non-nullable enum with one member, so every serialized event writes
            /// 110150 here, even when left unset. descEvento and versao behave the same way.
            /// </summary>
            public TEventoInfEventoTpEvento tpEvento { get; set; }
            public string nSeqEvento { get; set; }
            public TEventoInfEventoDetEvento detEvento { get; set; }
            [XmlAttribute(DataType = "ID")]
            public string Id { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class TEventoInfEventoDetEvento
        {
            public TEventoInfEventoDetEventoDescEvento descEvento { get; set; }
            public string verAplic { get; set; }
            public TEventoInfEventoDetEventoAutXML autXML { get; set; }
            public TEventoInfEventoDetEventoXCondUso xCondUso { get; set; }
            /// <summary>
            /// xCondUsoSpecified controls xCondUso. When false, the element is omitted on write;
            /// reading sets it true when the element is present. Without it, the enum would always
            /// be emitted.
            /// </summary>
            [XmlIgnore]
            public bool xCondUsoSpecified { get; set; }
            [XmlAttribute]
            public TEventoInfEventoDetEventoVersao versao { get; set; }
        }

        [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public class TEventoInfEventoDetEventoAutXML
        {
            /// <summary>
            /// autXML holds one identifier, and its ItemElementName chooses CNPJ or CPF as the
            /// element name.
            /// </summary>
            [XmlElement("CNPJ", typeof(string))]
            [XmlElement("CPF", typeof(string))]
            [XmlChoiceIdentifier("ItemElementName")]
            public string Item { get; set; }
            [XmlIgnore]
            public ItemChoiceType2 ItemElementName { get; set; }
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TEventoInfEventoTpEvento
        {
            [XmlEnum("110150")]
            Item110150
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TEventoInfEventoDetEventoDescEvento
        {
            [XmlEnum("Ator interessado na NF-e")]
            AtorinteressadonaNFe
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TEventoInfEventoDetEventoXCondUso
        {
            [XmlEnum("O emitente ou destinatário da NF-e, declara que permite o transportador declarado no campo CNPJ/CPF deste evento a autorizar os transportadores subcontratados ou redespachados a terem acesso ao download da NF-e")]
            OemitenteoudestinatáriodaNFedeclaraquepermiteotransportadordeclaradonocampoCNPJCPFdesteeventoaautorizarostransportadoressubcontratadosouredespachadosateremacessoaodownloaddaNFe
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public enum TEventoInfEventoDetEventoVersao
        {
            [XmlEnum("1.00")]
            Item100
        }
    }
}
