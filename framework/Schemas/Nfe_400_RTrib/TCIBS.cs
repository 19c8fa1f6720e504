/*
 * Describes, for XmlSerializer, a tax group made of a shared vBC, gIBSUF and gIBSMun sub-groups, a
 * vIBS string, a gCBS sub-group, and optional gTribRegular and gTribCompraGov groups. Each
 * non-null property is written as a child element in declaration order, and a null one is left
 * out, so reordering the properties changes the output. The three nested classes have the same
 * shape: a rate string, optional gDif and gRed groups, then a value string.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCIBS
    {
        public string vBC { get; set; }
        public TCIBSGIBSUF gIBSUF { get; set; }
        public TCIBSGIBSMun gIBSMun { get; set; }
        public string vIBS { get; set; }
        public TCIBSGCBS gCBS { get; set; }
        public TTribRegular gTribRegular { get; set; }
        public TTribCompraGov gTribCompraGov { get; set; }
    }

    /// <summary>
    /// AnonymousType gives these nested classes no named schema type of their own, so they are
    /// described inline under the property that uses them.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TCIBSGIBSUF
    {
        public string pIBSUF { get; set; }
        public TDif gDif { get; set; }
        public TRed gRed { get; set; }
        public string vIBSUF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TCIBSGIBSMun
    {
        public string pIBSMun { get; set; }
        public TDif gDif { get; set; }
        public TRed gRed { get; set; }
        public string vIBSMun { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TCIBSGCBS
    {
        public string pCBS { get; set; }
        public TDif gDif { get; set; }
        public TRed gRed { get; set; }
        public string vCBS { get; set; }
    }
}
