/*
 * One string, listaEmails, written as given and omitted when null.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TEmailCopia
    {
        public string listaEmails { get; set; }
    }
}
