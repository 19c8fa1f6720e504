/*
 * Maps one listaEmails text element, which is left out when the string is null.
 */
using System.Xml.Serialization;

namespace Nfe200
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TEmailCopia
    {
        public string listaEmails { get; set; }
    }
}
