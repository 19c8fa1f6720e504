/*
 * TVeiculo backs both veicTransp and reboque. UF has no Specified flag, so it is always written.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TVeiculo
    {
        public string placa { get; set; }
        public TUf UF { get; set; }
        public string RNTC { get; set; }
    }
}
