/*
 * Carries the vIBSEstCred and vCBSEstCred strings, written in that order when non-null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TEstornoCred
    {
        public string vIBSEstCred { get; set; }
        public string vCBSEstCred { get; set; }
    }
}
