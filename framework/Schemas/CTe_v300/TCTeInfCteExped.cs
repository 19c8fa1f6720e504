/*
 * Expedidor party, using the same CNPJ-or-CPF choice pattern as the other parties, with its own
 * tag enum.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteExped
    {
        /// <summary>
        /// Set ItemElementName to CPF before serializing a CPF value; the default tag writes it as
        /// CNPJ.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType8 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string fone { get; set; }
        public TEndereco enderExped { get; set; }
        public string email { get; set; }
    }
}
