/*
 * Three strings, competApur, tpCredPresIBSZFM and vCredPresIBSZFM, written in that order and never
 * parsed.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCredPresIBSZFM
    {
        public string competApur { get; set; }
        public string tpCredPresIBSZFM { get; set; }
        public string vCredPresIBSZFM { get; set; }
    }
}
