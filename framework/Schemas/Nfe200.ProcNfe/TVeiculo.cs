/*
 * Maps a placa text element followed by a UF element, with placa left out when null.
 */
using System.Xml.Serialization;

namespace Nfe200.ProcNfe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TVeiculo
    {
        public string placa { get; set; }
        public TUf UF { get; set; }
    }
}
