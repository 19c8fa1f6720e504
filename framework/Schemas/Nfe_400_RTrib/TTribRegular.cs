/*
 * Eight string fields written verbatim as child elements; a null field is omitted rather than
 * written as an empty element.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TTribRegular
    {
        public string CSTReg { get; set; }
        public string cClassTribReg { get; set; }
        public string pAliqEfetRegIBSUF { get; set; }
        public string vTribRegIBSUF { get; set; }
        public string pAliqEfetRegIBSMun { get; set; }
        public string vTribRegIBSMun { get; set; }
        public string pAliqEfetRegCBS { get; set; }
        public string vTribRegCBS { get; set; }
    }
}
