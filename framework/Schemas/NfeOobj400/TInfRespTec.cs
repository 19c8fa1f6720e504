/*
 * Contact strings followed by idCSRT and hashCSRT; the hash bytes are only base64-encoded on write
 * and are never computed here.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TInfRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
        public string idCSRT { get; set; }
        [XmlElement(DataType = "base64Binary")]
        public byte[] hashCSRT { get; set; }
    }
}
