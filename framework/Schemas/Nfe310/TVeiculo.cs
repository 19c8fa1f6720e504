/*
 * Maps a vehicle element that carries only a state code, in the NF-e namespace.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TVeiculo
    {
        public TUf UF { get; set; }
    }
}
