/*
 * Wraps a single vIS total string, which is omitted when null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TISTot
    {
        public string vIS { get; set; }
    }
}
