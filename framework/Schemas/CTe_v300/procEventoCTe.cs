using System.Xml.Serialization;

namespace CTe_v300
{
    // O procEventoCTe sem namespaces, como o EventoCte o lê (ele os remove do XML antes); tipo não anônimo: o XmlSerializer<T> do 003 também monta o de List<T>.
    [XmlType(Namespace = "")]
    [XmlRoot("procEventoCTe", Namespace = "", IsNullable = false)]
    public class procEventoCTe : TProcEvento
    {
    }
}
