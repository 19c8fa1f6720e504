/*
 * Holds the pDif and vDif strings, written in that order and left out when null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TDif
    {
        public string pDif { get; set; }
        public string vDif { get; set; }
    }
}
