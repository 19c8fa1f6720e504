/*
 * Processed event: the eventoCTe request paired with its retEventoCTe response, plus a versao
 * attribute.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TProcEvento
    {
        public TEvento eventoCTe { get; set; }
        public TRetEvento retEventoCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
