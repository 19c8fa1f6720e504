/*
 * Models retInutNFe for XmlSerializer as an infInut block, an optional Signature in the XML
 * Digital Signature namespace, and a token-typed versao attribute. ano, serie, nNFIni and nNFFin
 * are strings, written exactly as supplied, so the serializer does no numeric checks on them.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("retInutNFe", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TRetInutNFe
    {
        public TRetInutNFeInfInut infInut { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute(DataType = "token")]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TRetInutNFeInfInut
    {
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        /// <summary>
        /// cUF has no Specified flag and always appears, so a new instance writes "11". By
        /// contrast, mod appears only when modSpecified is true.
        /// </summary>
        public TCodUfIBGE cUF { get; set; }
        public string ano { get; set; }
        public string CNPJ { get; set; }
        public TMod mod { get; set; }
        [XmlIgnore]
        public bool modSpecified { get; set; }
        public string serie { get; set; }
        public string nNFIni { get; set; }
        public string nNFFin { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
