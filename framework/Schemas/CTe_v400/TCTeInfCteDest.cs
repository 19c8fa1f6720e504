/*
 * dest party with one tax identifier that is written as either CNPJ or CPF, followed by IE, name,
 * phone, address and email.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteDest
    {
        /// <summary>
        /// One string serialized under two possible names; ItemElementName picks which. For
        /// example, Item = "123" with ItemElementName = CPF writes &lt;CPF&gt;123&lt;/CPF&gt;.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// Not an element itself; it is set from the element name on reading and read back on
        /// writing.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType5 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string fone { get; set; }
        public TEndereco enderDest { get; set; }
        public string email { get; set; }
    }
}
