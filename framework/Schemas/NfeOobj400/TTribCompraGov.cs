/*
 * Holds three rate-and-value pairs as strings, written as child elements in declared order. Any
 * null value is left out.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TTribCompraGov
    {
        public string pAliqIBSUF { get; set; }
        public string vTribIBSUF { get; set; }
        public string pAliqIBSMun { get; set; }
        public string vTribIBSMun { get; set; }
        public string pAliqCBS { get; set; }
        public string vTribCBS { get; set; }
    }
}
