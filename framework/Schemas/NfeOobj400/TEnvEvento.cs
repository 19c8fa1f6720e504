/*
 * Root element envEvento wrapping idLote, one TEvento and a versao attribute; a null evento writes
 * no element.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("envEvento", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TEnvEvento
    {
        public string idLote { get; set; }
        public TEvento evento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
