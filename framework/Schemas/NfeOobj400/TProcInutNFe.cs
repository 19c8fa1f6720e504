/*
 * Root ProcInutNFe element wrapping one retInutNFe. Its versao attribute is typed as xs:token.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("ProcInutNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TProcInutNFe
    {
        public TRetInutNFe retInutNFe { get; set; }
        [XmlAttribute(DataType = "token")]
        public string versao { get; set; }
    }
}
