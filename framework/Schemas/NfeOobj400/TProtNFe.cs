/*
 * Models protNFe for XmlSerializer as an infProt block, an optional Signature placed in the XML
 * Digital Signature namespace, and a versao attribute.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TProtNFe
    {
        public TProtNFeInfProt infProt { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TProtNFeInfProt
    {
        /// <summary>
        /// tpAmb has no Specified flag, so it is always written, and a new instance writes "1".
        /// </summary>
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        public string chNFe { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        /// <summary>
        /// digVal holds raw bytes, which the serializer writes and reads as base64 text.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] digVal { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
