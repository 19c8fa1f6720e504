/*
 * Maps the export block to XML: the boarding state as a TUf value and the boarding place as free
 * text.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeExporta
    {
        public TUf UFEmbarq { get; set; }
        public string xLocEmbarq { get; set; }
    }
}
