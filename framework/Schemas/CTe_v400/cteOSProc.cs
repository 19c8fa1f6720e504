using System.Xml.Serialization;

namespace CTe_v400
{
    // O cteOSProc sem namespaces, como o CteOs400Xml o lê (ele os remove do XML antes); tipo não anônimo: o XmlSerializer<T> do 003 também monta o de List<T>.
    [XmlType(Namespace = "")]
    [XmlRoot("cteOSProc", Namespace = "", IsNullable = false)]
    public class cteOSProc
    {
        public TCTeOS CTeOS { get; set; }
        public TProtCTeOS protCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
