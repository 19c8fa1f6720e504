/*
 * Root of the serialized document: an NFe element wrapping a single infNFe, with no nil form
 * allowed for the root.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("NFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TNFe
    {
        public TNFeInfNFe infNFe { get; set; }
    }
}
