/*
 * Maps the XML digital signature element tree onto plain classes so XmlSerializer can read and
 * write it inside the documents that embed a Signature. SignatureType nests SignedInfo,
 * SignatureValue and KeyInfo in that element order. SignedInfo in turn holds the canonicalization
 * and signature method URIs plus one Reference with its transforms and digest. No member computes
 * or checks anything: digests, signature bytes and the certificate must be filled in by the caller
 * before writing, and on reading they are only decoded from base64.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    /// <summary>
    /// Every type here declares the xmldsig namespace, so child elements are written in it even
    /// when the parent document uses another namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType
    {
        public SignedInfoType SignedInfo { get; set; }
        public SignatureValueType SignatureValue { get; set; }
        public KeyInfoType KeyInfo { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoType
    {
        public SignedInfoTypeCanonicalizationMethod CanonicalizationMethod { get; set; }
        public SignedInfoTypeSignatureMethod SignatureMethod { get; set; }
        /// <summary>
        /// A single property, so at most one Reference element is written per SignedInfo.
        /// </summary>
        public ReferenceType Reference { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoTypeCanonicalizationMethod
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoTypeSignatureMethod
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class ReferenceType
    {
        /// <summary>
        /// XmlArray plus XmlArrayItem give a Transforms wrapper element holding one Transform
        /// element per array entry; a null array writes no wrapper.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Transform", IsNullable = false)]
        public TransformType[] Transforms { get; set; }
        public ReferenceTypeDigestMethod DigestMethod { get; set; }
        /// <summary>
        /// Holds raw digest bytes, which the serializer base64-encodes as element text.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] DigestValue { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string URI { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Type { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class TransformType
    {
        /// <summary>
        /// Written as repeated XPath children directly under Transform, one per string, with no
        /// wrapper.
        /// </summary>
        [XmlElement("XPath")]
        public string[] XPath { get; set; }
        [XmlAttribute]
        public string Algorithm { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class ReferenceTypeDigestMethod
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureValueType
    {
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
        /// <summary>
        /// XmlText makes the base64 of these bytes the element's own content, alongside the Id
        /// attribute.
        /// </summary>
        [XmlText(DataType = "base64Binary")]
        public byte[] Value { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class KeyInfoType
    {
        public X509DataType X509Data { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class X509DataType
    {
        [XmlElement(DataType = "base64Binary")]
        public byte[] X509Certificate { get; set; }
    }
}
