/*
 * Holds CNPJ and idCadIntTran as child-element strings of an anonymous XML type, and a null value
 * is omitted.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfIntermed
    {
        public string CNPJ { get; set; }
        public string idCadIntTran { get; set; }
    }
}
