/*
 * Holds placa and RNTC strings, plus a UF that is written only when UFSpecified is true.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TVeiculo
    {
        public string placa { get; set; }
        public TUf UF { get; set; }
        [XmlIgnore]
        public bool UFSpecified { get; set; }
        public string RNTC { get; set; }
    }
}
