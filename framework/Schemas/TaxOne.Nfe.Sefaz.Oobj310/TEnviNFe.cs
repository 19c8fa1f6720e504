/*
 * Root enviNFe request that carries one TNFe. tpAmb and tpEmis are optional enums controlled by
 * their Specified flags, and versao is omitted until it is assigned.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("enviNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TEnviNFe
    {
        public string idLote { get; set; }
        public TAmb tpAmb { get; set; }
        /// <summary>
        /// Leave this false to keep tpAmb out of the XML; when it is true, an unassigned tpAmb
        /// writes "1".
        /// </summary>
        [XmlIgnore]
        public bool tpAmbSpecified { get; set; }
        public TEnviNFeTpEmis tpEmis { get; set; }
        /// <summary>
        /// The same rule applies to tpEmis; its default member writes "1".
        /// </summary>
        [XmlIgnore]
        public bool tpEmisSpecified { get; set; }
        public TNFe NFe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    /// <summary>
    /// Eight accepted codes, 1 to 7 and 9; text such as "8" fails to parse.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TEnviNFeTpEmis
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6,
        [XmlEnum("7")]
        Item7,
        [XmlEnum("9")]
        Item9
    }
}
