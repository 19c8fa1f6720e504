using System.Xml.Serialization;

namespace CTe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTe
    {
        public TCTeInfCte infCte { get; set; }
    }
}
