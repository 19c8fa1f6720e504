/*
 * Root procEventoNFe element holding evento and retEvento, with versao written as an attribute.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("procEventoNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TProcEvento
    {
        public TEvento evento { get; set; }
        public TRetEvento retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
