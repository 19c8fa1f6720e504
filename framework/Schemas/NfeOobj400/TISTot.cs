/*
 * A single vIS string, written verbatim and omitted when null.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TISTot
    {
        public string vIS { get; set; }
    }
}
