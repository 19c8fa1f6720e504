/*
 * rem party with a CNPJ-or-CPF identifier, IE, name, trade name, phone, TEndereco address and
 * email.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteRem
    {
        /// <summary>
        /// Serialized as CNPJ or CPF according to ItemElementName; for example, ItemElementName =
        /// CNPJ with Item = "1" writes &lt;CNPJ&gt;1&lt;/CNPJ&gt;.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public string fone { get; set; }
        public TEndereco enderReme { get; set; }
        public string email { get; set; }
    }
}
