/*
 * Holds pRedAliq and pAliqEfet as strings, and each is omitted from the XML when null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TRed
    {
        public string pRedAliq { get; set; }
        public string pAliqEfet { get; set; }
    }
}
