/*
 * Holds vIBS and vCBS as strings, and a null value is omitted.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TTransfCred
    {
        public string vIBS { get; set; }
        public string vCBS { get; set; }
    }
}
