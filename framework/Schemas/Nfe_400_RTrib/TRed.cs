/*
 * Two string values, written exactly as set and left out of the XML when null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TRed
    {
        public string pRedAliq { get; set; }
        public string pAliqEfet { get; set; }
    }
}
