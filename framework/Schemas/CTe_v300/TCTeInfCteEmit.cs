/*
 * Issuer party. Unlike the other parties it has a plain CNPJ field with no CPF choice, and it uses
 * the TEndeEmi address type.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEndeEmi enderEmit { get; set; }
    }
}
