/*
 * Holds the intermediary block as two strings, each omitted when null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfIntermed
    {
        public string CNPJ { get; set; }
        public string idCadIntTran { get; set; }
    }
}
