/*
 * Maps the recipient, whose identifier is one of CNPJ, CPF or idEstrangeiro, followed by name,
 * address and registrations.
 */
using System.Xml.Serialization;

namespace Nfe200.ProcNfe
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDest
    {
        /// <summary>
        /// ItemElementName picks which of the three names Item is written under. Its default is
        /// CNPJ, so it must be set for a CPF or a foreign id.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idEstrangeiro", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType3 ItemElementName { get; set; }
        public string xNome { get; set; }
        public TEndereco enderDest { get; set; }
        public string IE { get; set; }
        public string ISUF { get; set; }
        public string IM { get; set; }
        public string email { get; set; }
    }
}
