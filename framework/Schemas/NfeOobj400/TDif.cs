/*
 * Two strings, pDif then vDif, written verbatim when non-null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TDif
    {
        public string pDif { get; set; }
        public string vDif { get; set; }
    }
}
