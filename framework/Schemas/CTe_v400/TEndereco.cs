using System.Xml.Serialization;

namespace CTe_v400
{
    // Sem namespace próprio: o do elemento que o contém (o cteProc lido com o namespace, o cteOSProc sem ele).
    [XmlType]
    public class TEndereco
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public TUf UF { get; set; }
        public string cPais { get; set; }
        public string xPais { get; set; }
    }
}
