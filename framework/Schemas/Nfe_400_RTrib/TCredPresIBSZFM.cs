/*
 * Maps the competApur, tpCredPresIBSZFM and vCredPresIBSZFM strings, written in that order.
 * XmlSerializer copies the text as it is and does not check its format or range.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCredPresIBSZFM
    {
        public string competApur { get; set; }
        public string tpCredPresIBSZFM { get; set; }
        public string vCredPresIBSZFM { get; set; }
    }
}
