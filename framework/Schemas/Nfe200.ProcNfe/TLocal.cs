/*
 * Maps a location whose party identifier is either CNPJ or CPF, held in one string plus a
 * selector.
 */
using System.Xml.Serialization;

namespace Nfe200.ProcNfe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TLocal
    {
        /// <summary>
        /// ItemElementName decides whether Item is written as CNPJ or CPF, and on read it records
        /// which one appeared. Its default is CNPJ.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType4 ItemElementName { get; set; }
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public TUf UF { get; set; }
    }
}
