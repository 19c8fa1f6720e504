/*
 * Two strings, vIBSEstCred then vCBSEstCred, written verbatim when non-null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TEstornoCred
    {
        public string vIBSEstCred { get; set; }
        public string vCBSEstCred { get; set; }
    }
}
