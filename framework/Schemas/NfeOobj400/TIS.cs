/*
 * Seven strings written in order from CSTIS through vIS; none is parsed, so codes keep any leading
 * zeros exactly as supplied.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TIS
    {
        public string CSTIS { get; set; }
        public string cClassTribIS { get; set; }
        public string vBCIS { get; set; }
        public string pIS { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vIS { get; set; }
    }
}
